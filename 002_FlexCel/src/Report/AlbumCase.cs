/*
 * Map from rich strings to cell values whose Dispose disposes each non-null stored value; the keys
 * are left untouched.
 */
using System;
using System.Collections.Generic;


using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Report
{
	internal class AlbumCase : Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		#region IDisposable Members

		public void Dispose()
		{
			foreach (TOneCellValue ic in Values)
			{
				if (ic != null) ic.Dispose();
			}
			
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
