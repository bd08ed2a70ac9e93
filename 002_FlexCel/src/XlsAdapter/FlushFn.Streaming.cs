/*
 * Holds a pivot cache's worksheet source: a cell range, a defined-name string and a sheet string.
 * DivideTest reads them as attributes, and AddToLookup writes them back inside "worksheetSource".
 * RequiresHttps and CreateString pass range notifications to FakeEngine, but only when a range
 * exists and the current sheet matches SourceSheet. EvaluateArray and PopAllColors act only on
 * SourceName.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FlexCel.XlsAdapter
{
    #region WorkSheet Source
    [System.Runtime.InteropServices.ComVisible(false)]
	internal class FlushFn
	{
        /// <summary>
        /// Defines the range in the spreadsheet to use for this pivot cache.
        /// </summary>
        private TXlsCellRange SourceRange;

        /// <summary>
        /// Name of the defined name (of type defined name) that defines the range.
        /// </summary>
        private string SourceName;

        /// <summary>
        /// The worksheet source can reference another worksheet. "null" if the range is directly on this spreadsheet
        /// </summary>
        private string SourceSheet;
        
        /// <summary>
        /// Creates a new Source Data  object.
        /// </summary>
		public FlushFn()
		{
		}

        /// <summary>
        /// WriteAttributes writes only the attributes; this method wraps them in the scope.
        /// </summary>
        internal void AddToLookup(MethodInput xtw)
        {
            xtw.OpenScope("worksheetSource");
            WriteAttributes(xtw);
            xtw.Diagnostics();

        }

        internal void WriteAttributes(MethodInput xtw)
        {
            xtw.OnValueChanged("ref", SourceRange, false);
            xtw.CopyTo("name", SourceName);
            xtw.CopyTo("sheet", SourceSheet);
        }

        internal void DivideTest(NodeData xtr)
        {
            ReadAttributes(xtr);
            xtr.EvenModTwoPow();
        }


        internal void ReadAttributes(NodeData xtr)
        {
            // SourceRange can end up null, and RequiresHttps and CreateString return early in that
            // case.
            SourceRange = xtr.ApplyFilter("ref", false);
            SourceName = xtr.GetAttribute("name");
            SourceSheet = xtr.GetAttribute("sheet");
        }


        internal void RequiresHttps(TXlsCellRange range, int row, int col, MvxImageCache ctx)
        {
            if (SourceRange == null) return;
            // The comparer treats two nulls as equal and null against text as different. A null
            // SourceSheet therefore matches only when WriteChunk also returns null. "Sheet1" and
            // "SHEET1" match.
            if(!StringComparer.OrdinalIgnoreCase.Equals(ctx.BaseClass.WriteChunk(ctx.NamespaceStack), SourceSheet)) return;

            // The last argument is 0 here, where ReadAllEvents passes 1.
            FakeEngine.CloseBrace(SourceRange, range, row, col, 0);           
        }


        internal void CreateString(TXlsCellRange range, int row, int col, MvxImageCache ctx)
        {
            if (SourceRange == null) return;
            if (!StringComparer.OrdinalIgnoreCase.Equals(ctx.BaseClass.WriteChunk(ctx.NamespaceStack), SourceSheet)) return;

            FakeEngine.GetModifiers(SourceRange, range, row, col);
        }

        internal void EvaluateArray(string SheetName, string oldSheetName)
        {
            // The match is against SourceName, and a hit replaces it. For example, SourceName
            // "Data" with SheetName "DATA" and oldSheetName "Old" leaves SourceName as "Old".
            if (!StringComparer.OrdinalIgnoreCase.Equals(SheetName, SourceName)) return;
            SourceName = oldSheetName;
        }

        internal void PopAllColors(int oldRow, int OldCol, GcStats Xls)
        {
            if (SourceName == null) return;

            // TriggerJob is called with -1 as the sheet index. A negative result means nothing is
            // done.
            int SheetIndex = -1;
            int NameIndex = Xls.Inflight.TriggerJob(SheetIndex, SourceName);
            if (NameIndex < 0) return;

            // The lookup and calls below run only when CachedResults is false. ThrowIfFrozen runs
            // before FindNextTool, so if it throws, FindNextTool is not reached.
            if (!Xls.CachedResults)
            {
                FakeProducer DefinedName = Xls.Inflight[NameIndex];
                Xls.ThrowIfFrozen(NameIndex);
                DefinedName.FindNextTool(Xls);
            }
        }
    }
    #endregion
}
