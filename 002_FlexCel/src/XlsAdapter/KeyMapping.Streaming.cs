/*
 * Models a pivot cache definition that writes a "cacheSource" element with its type and optional
 * connection id. It delegates the worksheet source to a FlushFn and the consolidation to a DoNext,
 * and each override checks its part for null before forwarding. Type and connection id are fixed
 * at construction, and the three parts are internal fields assigned from outside.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FlexCel.Core;
using System.Runtime.InteropServices;

namespace FlexCel.XlsAdapter
{
    #region Pivot Cache Definition
    [ComVisible(false)]
	internal class KeyMapping: TwilioCallList
	{
		private readonly string SourceType;
        private readonly long ConnectionId;
        internal FlushFn CacheSource;
        internal DoNext Consolidation;
        internal ThreadScope Extensions;

		public KeyMapping(string type, long connectionId)
            : base(null)
		{
			this.SourceType = type;
            this.ConnectionId = connectionId;
		}


        internal override void WriteMetadata(MethodInput xtw)
        {
            xtw.OpenScope("cacheSource");
            xtw.CopyTo("type", SourceType);
            // connectionId is written only when it is positive, so 0 or a negative value leaves it
            // out.
            if (ConnectionId > 0) xtw.HasView("connectionId", ConnectionId, 0);

            // Inside "cacheSource", the worksheet source, the consolidation and then Extensions
            // are written in that order.
            if (CacheSource != null) CacheSource.AddToLookup(xtw);

            if (Consolidation != null) Consolidation.EnterMode(xtw); 
            xtw.ScrollIntoView(Extensions);

            xtw.Diagnostics(); 
        }

        internal override void WriteTables(TXlsCellRange range, int row, int col, MvxImageCache ctx)
        {
            if (CacheSource != null) CacheSource.RequiresHttps(range, row, col, ctx);
            if (Consolidation != null) Consolidation.EntireBuffer(range, row, col, ctx);
        }

        internal override void NotifyClosed(TXlsCellRange range, int row, int col, MvxImageCache visitor)
        {
            if (CacheSource != null) CacheSource.CreateString(range, row, col, visitor);
            if (Consolidation != null) Consolidation.GetInstruction(range, row, col, visitor);
        }

        internal override void ArrangeCore(string SheetName, string oldSheetName)
        {
            if (CacheSource != null) CacheSource.EvaluateArray(SheetName, oldSheetName);
            if (Consolidation != null) Consolidation.GetLength(SheetName, oldSheetName);
        }
        /// <summary>
        /// Only CacheSource reacts here, and Consolidation is not called.
        /// </summary>
        internal override void RemoveDotSlash(int oldRow, int OldCol, GcStats Xls)
        {
            if (CacheSource != null) CacheSource.PopAllColors(oldRow, OldCol, Xls);
        }
    }
    #endregion
}
