/*
 * Holds two arrays of cell values and a counter. Dispose disposes each non-null element of both
 * arrays and skips any array that is null.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class LeafRefSym: IDisposable
	{
		internal TOneCellValue[] CompileContext;
		internal int ExecutionCount;
		internal TOneCellValue[] FdAssembly;

		#region IDisposable Members

		public void Dispose()
		{
			if (CompileContext != null)
				foreach (TOneCellValue sr in CompileContext)
				{
					if (sr != null) sr.Dispose();
				}

			if (FdAssembly != null)
				foreach (TOneCellValue sr in FdAssembly)
				{
					if (sr != null) sr.Dispose();
				}

			GC.SuppressFinalize(this);

		}

		#endregion
	}
}
