/*
 * Map from rich-string keys to cell values; Dispose disposes each non-null value but leaves the
 * keys and entries in place.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System;
using FlexCel.Report;


namespace FlexCel.Report
{
	internal class RemoveFlags: Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		#region IDisposable Members

		public void Dispose()
		{
			foreach(TOneCellValue vObj in Values)
			{
				if (vObj != null) vObj.Dispose();
			}
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
