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
				// Each item is a key-value pair, and this test is made on the pair, not on the key
				// or the value.
				var d = (object)item as IDisposable;
				if (d != null) d.Dispose();
			}

			GC.SuppressFinalize(this);
		}
	}
}
