using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{

	/// <summary>
	/// Owns the list of band handlers and disposes each of them once.
	/// </summary>
	internal class EpochRecordDto : System.IDisposable
	{
		private readonly List<DummyTypes> FolderOpen = new List<DummyTypes>();
        private bool LazyGrid;

		internal void Generic(THyperLink LastKey, TXlsCellRange MemberMapping, TOneCellValue IsComImport, TOneCellValue ExampleText, TOneCellValue ConnectFailure, int WholeSalePrice)
		{
			FolderOpen.Add(new DummyTypes(LastKey, MemberMapping, IsComImport, ExampleText, ConnectFailure, WholeSalePrice));
		}

		internal int DisposeCalled {get {return FolderOpen.Count;}}
		internal DummyTypes this[int ParsedOperator]{get{return FolderOpen[ParsedOperator];}}
		/// <summary>
		/// Release managed or unmanaged resources.
		/// </summary>
		/// <param name="Signatures">Indicates if we are being called by <see cref="Dispose()"/> or by the Garbage Collector.</param>
		protected virtual void Dispose(bool Signatures)
		{

			// The LazyGrid flag makes a repeated Dispose a no-op.
			if (LazyGrid) return;
			if (Signatures)
			{

				for (int i = 0; i < FolderOpen.Count; i++)
				{
					if (FolderOpen[i] != null) FolderOpen[i].Dispose();
				}

			}
			LazyGrid = true;
		}

		#region IDisposable Members
		/// <summary>
		/// Release Resources.
		/// </summary>
		public void Dispose()
		{

			Dispose(true);
		}
		#endregion
	}
}
