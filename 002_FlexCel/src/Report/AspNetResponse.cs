using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Cell values indexed by rich string.
	/// </summary>
	internal class AspNetResponse :Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		#region IDisposable Members

		public void Dispose()
		{
			// Enumerating the dictionary yields key/value pairs, so each item tested here is a
			// pair, not a key or a value.
			foreach (object o in this)
			{
				System.IDisposable d = o as System.IDisposable;
				if (d != null) d.Dispose();
			}
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
