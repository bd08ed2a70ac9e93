/*
 * Holds two arrays of cell values and an integer; Dispose disposes each non-null element of
 * whichever arrays are set, skipping null arrays and null entries.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal class HttpHelper : IDisposable
    {
		internal TOneCellValue[] dv;
		internal int PRIME1 = 0;
		internal TOneCellValue[] nv;

		#region IDisposable Members

		public void Dispose()
		{
			if (dv != null)
			{
				foreach (TOneCellValue f in dv) 
				{
					if (f != null) f.Dispose();
				}
			}

			if (nv != null)
			{
				foreach (TOneCellValue f in nv)
				{
					if (f != null) f.Dispose();
				}
			}

			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
