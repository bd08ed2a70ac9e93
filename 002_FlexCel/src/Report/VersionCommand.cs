/*
 * Collects PdbFileHeader entries built from hyperlink, range and cell-value arguments, with count
 * and indexed access; Dispose disposes each non-null entry once.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
using FlexCel.Pdf;


namespace FlexCel.Report
{
	internal class VersionCommand : IDisposable
	{
		private readonly List<PdbFileHeader> genHighs = new List<PdbFileHeader>();
		private bool disposed;

		#region Methods
		internal void CloneTo(THyperLink hasDestination, TXlsCellRange range, TOneCellValue filePath, TOneCellValue isEvents, TOneCellValue isInit, int lineNumber)
		{
            genHighs.Add(new PdbFileHeader(hasDestination, range, filePath, isEvents, isInit, lineNumber));
		}

		#endregion

		#region Properties
		internal int IsClass
		{
			get {return genHighs.Count;}
		}

		internal PdbFileHeader this[int index]
		{
			get {return genHighs[index];}
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// The disposed flag makes repeated calls do nothing; with disposing false, the entries are
		/// not disposed but the object is still marked as disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					for (int i = 0; i < genHighs.Count; i++)
					{
						if (genHighs[i] != null) genHighs[i].Dispose();
					}
				}
				disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
	}
}
