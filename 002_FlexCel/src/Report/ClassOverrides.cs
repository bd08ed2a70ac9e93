/*
 * Holds two arrays of cell values plus an index and owns the array elements: Dispose releases
 * every non-null element of both arrays.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ClassOverrides : IDisposable
	{
		#region Internal Fields

        internal TOneCellValue[] SchemaPath;
        internal int MapRegistry;
        internal TOneCellValue[] Support;

		#endregion

		#region Dispose
		#region IDisposable Members

		public void Dispose()
		{
			if (SchemaPath != null)
				foreach (TOneCellValue v in SchemaPath)
					if (v != null)
						v.Dispose();

			if (Support != null)
				foreach (TOneCellValue v in Support)
					if (v != null)
						v.Dispose();

			GC.SuppressFinalize(this);
		}

		#endregion
		#endregion
	}
}
