/*
 * Holds compiled cell values for ordering and grouping and, on Dispose, disposes every non-null
 * element of both arrays, skipping an array that is null.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class DualConverter: IDisposable
	{
		internal TOneCellValue[] orderBy;
		internal int notebook;
		internal TOneCellValue[] groupBy;

		public void Dispose() 
		{
			if (orderBy != null)
				foreach (TOneCellValue fun in orderBy)
				{
					if (fun != null) fun.Dispose();
				}

			if (groupBy != null)
				foreach (TOneCellValue fun in groupBy)
				{
					if (fun != null) fun.Dispose();
				}

			GC.SuppressFinalize(this);
		}
	}
}
