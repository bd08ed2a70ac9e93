using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class HorzJoinRec : Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		public void Dispose()
		{
			// The casts test the KeyValuePair itself, which is a struct that doesn't implement
			// IDisposable. Their results don't depend on the keys or values.
			foreach (KeyValuePair<TRichString, TOneCellValue> current in this)
			{
				(current as IDisposable)?.Dispose();
			}
			GC.SuppressFinalize(this);
		}
	}
}
