using System;
using FlexCel.Core;
#if (WPF)
using System.Windows;
#endif

namespace FlexCel.Render
{
	internal class TaskStrings
	{
		int rowSampleSize;
		int colSampleSize;

		ErrorLogger[,] buckets;
		int firstRow;
		int firstCol;

		internal TaskStrings(int sampleSize, int xSampleSize, TXlsCellRange visibleRange)
		{
			this.rowSampleSize = Math.Max(sampleSize, 1);
			this.colSampleSize = Math.Max(xSampleSize, 1);
			this.buckets = new ErrorLogger[(visibleRange.RowCount - 1) / rowSampleSize + 1, (visibleRange.ColCount - 1) / colSampleSize + 1];
			this.firstRow = visibleRange.Top;
			this.firstCol = visibleRange.Left;
		}

		internal void AppendFormat(ExcelFile xls)
		{
			for (int n = xls.ObjectCount; n >= 1; n--)
			{
				var sp = xls.GetObjectProperties(n, true);
				if (sp.Print && sp.Visible && sp.ObjectType != TObjectType.Comment)
				{
					var anchor = sp.NestedAnchor;
					if (anchor != null)
					{
						int r1 = (anchor.Row1 - firstRow) / rowSampleSize;
						if (r1 < 0) r1 = 0;
						int r2 = (anchor.Row2 - firstRow) / rowSampleSize;
						if (r2 >= buckets.GetLength(0)) r2 = buckets.GetLength(0) - 1;

						int c1 = (anchor.Col1 - firstCol) / colSampleSize;
						if (c1 < 0) c1 = 0;
						int c2 = (anchor.Col2 - firstCol) / colSampleSize;
						if (c2 >= buckets.GetLength(1)) c2 = buckets.GetLength(1) - 1;


						for (int i = r1; i <= r2; i++)
							for (int j = c1; j <= c2; j++)
							{
								sp.InsertQuery = n;
								if (buckets[i, j] == null) buckets[i, j] = new ErrorLogger();
								buckets[i, j].HasTable(sp);
							}
					}
				}
			}
		}

		internal ErrorLogger ShowNode(int r1, int c1, int r2, int c2)
		{
			int rr1 = (r1 - firstRow) / rowSampleSize;
			if (rr1 < 0) rr1 = 0;
			int rr2 = (r2 - firstRow) / rowSampleSize;
			if (rr2 >= buckets.GetLength(0)) rr2 = buckets.GetLength(0) - 1;
			int cc1 = (c1 - firstCol) / colSampleSize;
			if (cc1 < 0) cc1 = 0;
			int cc2 = (c2 - firstCol) / colSampleSize;
			if (cc2 >= buckets.GetLength(1)) cc2 = buckets.GetLength(1) - 1;

			var rv = new ErrorLogger();

			for (int i = rr1; i <= rr2; i++)
				for (int j = cc1; j <= cc2; j++)
				{
					if (buckets[i, j] != null)
					{
						for (int k = buckets[i, j].HasGet - 1; k >= 0; k--)
						{
							var anchor = buckets[i, j][k].NestedAnchor;

							if (anchor.Row1 <= r2 && anchor.Row2 >= r1 && anchor.Col1 <= c2 && anchor.Col2 >= c1)
							{
								int res = rv.MarkReachable(buckets[i, j][k], noVisual);
								if (res < 0)
								{
									res = ~res;
									rv.DemandAdmin(res, buckets[i, j][k]);
								}
							}
						}
					}
				}

			return rv;
		}

		static readonly EventReaderEof noVisual = new EventReaderEof();
	}
}
