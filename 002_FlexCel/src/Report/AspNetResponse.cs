/*
 * Maps rich strings to cell values; disposing the map disposes every stored value that implements
 * IDisposable, skips the rest and leaves all entries in place.
 */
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
			foreach (object o in Values)
			{
				System.IDisposable d = o as System.IDisposable;
				if (d != null) d.Dispose();
			}
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
