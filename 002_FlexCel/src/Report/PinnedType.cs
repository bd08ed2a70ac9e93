/*
 * Dictionary from rich strings to cell values; disposing it disposes every value that implements
 * IDisposable.
 */
using System;using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class PinnedType:Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		public void Dispose()
		{
			foreach (var item in this)
			{
				var d = (object)item.Value as IDisposable;
				if (d != null) d.Dispose();
			}

			GC.SuppressFinalize(this);
		}
	}
}
