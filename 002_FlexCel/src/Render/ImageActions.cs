/*
 * Builds a grid of parts over a cell range and gathers the shapes that overlap a requested
 * rectangle of cells. The constructor sizes the grid, SetFlyValue fills it from the workbook, and
 * GetMongoQuery reads it. Until SetFlyValue runs, every part stays null and queries return an
 * empty StackAlloc.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	//This class will decide how to arrange the images so they are accessed quickly.
	//We divide the area where the images are in a number of parts, and assign each image to every part it overlaps.
	//Then when rendering a range, we find the parts that intersect it, and collect the images from there.
	class ImageActions
	{
		readonly int RowHeight;
		readonly int ColWidth;

		readonly int MinRow;
		readonly int MinCol;
		
		readonly FlexCel.Core.StackAlloc[,] actions;

		internal ImageActions(int divRows, int divCols, TXlsCellRange imagesRange)
		{
			// Math.Max keeps each part at least one row or column in size, so the divisions below
			// never divide by zero.
			RowHeight = Math.Max(divRows, 1);
			ColWidth = Math.Max(divCols, 1);

			// Rounds up: a 10-row range with RowHeight 4 gives (10-1)/4+1 = 3 row parts.
			actions = new FlexCel.Core.StackAlloc[(imagesRange.RowCount -1)/RowHeight + 1 ,(imagesRange.ColCount -1)/ColWidth + 1];

			MinRow = imagesRange.Top;
			MinCol = imagesRange.Left;
		}

		internal void SetFlyValue(FlexCel.Core.ExcelFile xls)
		{
			for (int i = xls.ObjectCount ; i >= 1; i--)
			{
				FlexCel.Core.TShapeProperties sh = xls.GetObjectProperties(i, true);
				// Shapes that don't print, are hidden, or are comments never enter the grid.
				if (!sh.Print || !sh.Visible || sh.ObjectType == FlexCel.Core.TObjectType.Comment) continue;
				TClientAnchor anchor = sh.NestedAnchor;
                if (anchor == null) continue;
				
				// The part index is the offset from MinRow divided by RowHeight: Row1 = MinRow+5
				// with RowHeight 4 lands in part 1. Indexes that fall outside the grid are clamped
				// to its edges.
				int minDrawRow = (anchor.Row1 - MinRow) / RowHeight;
				if (minDrawRow < 0) minDrawRow = 0;
				int maxDrawRow = (anchor.Row2 - MinRow) / RowHeight;
				if (maxDrawRow >= actions.GetLength(0)) maxDrawRow = actions.GetLength(0) - 1;

				int minDrawCol = (anchor.Col1 - MinCol) / ColWidth;
				if (minDrawCol < 0) minDrawCol = 0;
				int maxDrawCol = (anchor.Col2 - MinCol) / ColWidth;
				if (maxDrawCol >= actions.GetLength(1)) maxDrawCol = actions.GetLength(1) - 1;

				for (int i2 = minDrawRow; i2 <= maxDrawRow; i2++)
				{
					for (int j = minDrawCol; j <= maxDrawCol; j++)
					{
						// Stores the object index i on the properties before they are added to
						// each part the anchor spans.
						sh.TargetRole = i;
						if (actions[i2, j] == null) actions[i2, j] = new FlexCel.Core.StackAlloc();
						actions[i2, j].IocConstruct(sh);
					}
				}
			}
		}


		internal FlexCel.Core.StackAlloc GetMongoQuery(int minRow, int minCol, int maxRow, int maxCol)
		{
			int minDrawRow = (minRow - MinRow) / RowHeight;
			if (minDrawRow < 0) minDrawRow = 0;
			int maxDrawRow = (maxRow - MinRow) / RowHeight;
			if (maxDrawRow >= actions.GetLength(0)) maxDrawRow = actions.GetLength(0) - 1;

			int minDrawCol = (minCol - MinCol) / ColWidth;
			if (minDrawCol < 0) minDrawCol = 0;
			int maxDrawCol = (maxCol - MinCol) / ColWidth;
			if (maxDrawCol >= actions.GetLength(1)) maxDrawCol = actions.GetLength(1) - 1;

			FlexCel.Core.StackAlloc result = new FlexCel.Core.StackAlloc();

			for (int i2 = minDrawRow; i2 <= maxDrawRow; i2++)
				for (int j = minDrawCol; j <= maxDrawCol; j++)
				{
					if (actions[i2, j] == null) continue;
					// A part holds every shape touching it, so each anchor is checked again
					// against the exact requested rectangle.
					for (int k = actions[i2, j].DataUnitType -1; k >=0 ; k--)
					{
						TClientAnchor anchor = actions[i2, j][k].NestedAnchor;
						if (anchor.Row1 <= maxRow && anchor.Row2 >= minRow && anchor.Col1 <= maxCol && anchor.Col2 >= minCol)
						{
							int index = result.ImageSections(actions[i2, j][k], StdOutWriter);
							// A negative index is complemented into the position passed to
							// OnTabPress, and a non-negative one adds nothing.
							if (index < 0)
							{
								index = ~index;
								result.OnTabPress(index, actions[i2, j][k]);
							}
						}
					}
				}

			return result;
		}

        private static readonly StubAdapter StdOutWriter = new StubAdapter();
	}
}
