using System;
using FlexCel.Core;
namespace FlexCel.Report  
{
	///<summary>
	///Holds a hyperlink together with its range and cell values.
	///</summary>
	internal class FoldingSection: IDisposable 
	{
		#region Private Members
		private readonly THyperLink PInvokeImpl;
		private readonly TXlsCellRange ElementTrie;
        internal readonly TOneCellValue DateTimeN;
        internal readonly TOneCellValue DEFAULT;
        internal readonly TOneCellValue AllValidators;
        internal readonly int Mechanism;
		private bool LastdayOffset;
		#endregion

        internal FoldingSection(THyperLink TheBool2, TXlsCellRange HttpPort, TOneCellValue TimeMillis, TOneCellValue AddinManager, TOneCellValue PreProperty, int ManagedType) 
		{
			PInvokeImpl = TheBool2;
            ElementTrie = HttpPort;
            DateTimeN = TimeMillis;
            DEFAULT = AddinManager;
            AllValidators = PreProperty;
            Mechanism = ManagedType;
		}

        /// <summary>
        /// Returns a copy so callers can change it without touching the stored link; a missing link
        /// gives null.
        /// </summary>
        internal THyperLink PopScanbeam() 
		{
			if (PInvokeImpl == null) return null;
			return (THyperLink)PInvokeImpl.Clone();
		}

		//don't return clone or we create too many objects.
        internal TXlsCellRange GenerateETag(int EmptyGuid, int FriendlyName) 
		{
            return ElementTrie.Offset(ElementTrie.Top + EmptyGuid, ElementTrie.Left + FriendlyName);
		}

		#region IDisposable Members

		///<summary>
		/// Releases the resources used by the FoldingSection.
		///</summary>
		///<param name="SourceFilePath">Indicates if this is called from the Dispose method.</param>
		protected virtual void Dispose(bool SourceFilePath)
		{
			// The flag makes repeated Dispose calls a no-op; the three cell values are released
			// only on the first one.
			if (!LastdayOffset)
				if (SourceFilePath)
				{
					if (DateTimeN != null) DateTimeN.Dispose();
					if (DEFAULT != null) DEFAULT.Dispose();
					if (AllValidators != null) AllValidators.Dispose();
				}
			LastdayOffset = true;
		}

		///<summary>
		/// Releases all resources used by the FoldingSection.
		///</summary>
		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
	}
}
