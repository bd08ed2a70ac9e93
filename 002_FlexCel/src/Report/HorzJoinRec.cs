/*
 * Map from rich strings to cell values; Dispose disposes every value that is IDisposable and
 * leaves the entries in place.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class HorzJoinRec : Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		public void Dispose()
		{
			foreach (KeyValuePair<TRichString, TOneCellValue> current in this)
			{
				(current.Value as IDisposable)?.Dispose();
			}
			GC.SuppressFinalize(this);
		}
	}
}
