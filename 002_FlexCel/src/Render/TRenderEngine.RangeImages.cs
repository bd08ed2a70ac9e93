/*
 * Renders a block of an ExcelFile's cells into an image, measures the point size of a print range,
 * and runs a two-pass page computation over all print ranges. Each static entry point builds a new
 * TRenderEngine, calls HasTable before the work and TryGetKey in a finally block afterwards. The
 * measuring paths first attach a TMeasuringCanvas's canvas. Drawing moves one cell rectangle
 * across rows and columns in points, then draws sheet objects, and the image size is converted to
 * pixels through resolution over PrintDpi. Small helper types hold print-title bounds, order
 * ranges, and pair a range with a rectangle.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Security.AccessControl;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region Model
	internal partial class TRenderEngine: IObjectPositionProvider
	{
        #region Rendering
#pragma warning disable CS0172
		/// <summary>
		/// Copies the sheet's print settings into engine fields and calls AsToggleValue and
		/// MapMergedCells on the range before any measuring. It then draws backgrounds, cells and,
		/// optionally, objects on a canvas that is reset before return.
		/// </summary>
		private TUIImage RenderCellsToImage(ExcelFile xls, int firstRow, int firstCol, int lastRow, int lastCol, bool drawBackground, double resolution, TUISmoothingMode smoothingMode, TUIInterpolationMode interpolationMode, bool antiAliased, bool transparent, bool drawImages, TPageBlock block)
        {
            // The xls field is set first because the measuring and drawing calls below use this
            // field rather than the parameter.
            this.xls = xls;
            TXlsCellRange range = new(firstRow, firstCol, lastRow, lastCol);
			AsToggleValue(range, 0, 1);
			MapMergedCells(range, 0);
			printGridLines = xls.PrintGridLines;
            blackAndWhite = xls.PrintBlackAndWhite;
            rightToLeft = xls.SheetIsRightToLeft;
            showFormulaText = xls.ShowFormulaText;
            gridLineColor = xls.GridLinesColor.ToColor(xls, Colors.LightGray);
            // Column and row ends are exclusive, hence lastCol + 1 and lastRow + 1. The checked
            // additions throw if the last index is int.MaxValue.
            TUIRectangle bounds = (new TUIRectangle(0.0, 0.0, SumColWidths(firstCol, checked(lastCol + 1)), GetRowOffsetInPoints(firstRow, checked(lastRow + 1))));
			// Pixel size is the bounds scaled by resolution over PrintDpi and rounded. Checked
			// casts throw when the result does not fit in an int.
			int imageWidth = checked((int)Math.Round(bounds.Width * resolution / PrintDpi));
			int imageHeight = checked((int)Math.Round(bounds.Height * resolution / PrintDpi));
			// The background is white only when backgrounds are drawn and the image is not
			// transparent. Otherwise it is empty.
			TUIColor backColor = drawBackground && !transparent ? Colors.White : TUIColor.Empty;
			using(TUIGraphicsCreator creator = TUIGraphicsCreator.Create(resolution, smoothingMode, antiAliased, interpolationMode, backColor, imageWidth, imageHeight))
			{
				canvas = creator.GetCanvas();
				canvas.CreateSFormat();
				try
				{
					// fullRect is one unit larger than bounds on each side, so DrawCellBackgrounds
					// gets slightly more than the cell area.
					TUIRectangle fullRect = new(0.0, 0.0, (bounds.Width + 1.0), (bounds.Height + 1.0));
					cellFormatCache.OnReset(range);
					try
					{
						TUIRectangle cellRect = new(0.0, 0.0, 0.0, 0.0);
						if(drawBackground)
						{
							// Smoothing is turned off only while backgrounds are drawn. The
							// finally block restores the caller's mode even if DrawCellBackgrounds
							// throws.
							creator.SmoothingMode = TUISmoothingMode.None;
							try
							{
								DrawCellBackgrounds(range, fullRect);
							}
							finally
							{
								creator.SmoothingMode = smoothingMode;
							}
						}

						// spans is shared by every ToPhysicalPath call and is later handed to
						// MakeSingular, so both see the same span state.
						TSpannedCells spans = new();
						for(int row = firstRow; row <= lastRow; row = checked(row + 1))
						{
							// A row whose height is zero is skipped before Y moves, so it takes no
							// vertical space in the image.
							if(xls.GetRowHeight(row, true) == 0)
							{
								continue;
							}

							// Height is set once per row, while width changes for each column.
							cellRect.Height = GetRowHeightInPoints(row);
							for(int col = firstCol; col <= lastCol; col = checked(col + 1))
							{
								cellRect.Width = GetColWidthInPoints(col);
								// When IsEmptyCell is true the cell is not drawn, but X still
								// advances by its width so the following columns keep their
								// positions.
								if(!IsEmptyCell(row, col))
								{
									ToPhysicalPath(col, row, col, row, cellRect, bounds, spans, true, false, AEventAccessor.HasRepeat, block);
								}

								cellRect.X += cellRect.Width;
							}

							// At the end of each row X returns to the left edge and Y moves down
							// by that row's height. For example, rows of 15 and 20 points start at
							// Y 0 and 15.
							cellRect.X = 0.0;
							cellRect.Y += cellRect.Height;
						}

						if(drawImages)
						{
							// The clip left from cell drawing is cleared, so objects are not cut
							// to the last cell.
							canvas.ResetClip();
							MakeSingular(range, bounds, spans, out _, out _, false);
							TSheetObjectRenderer drawer = new(xls, canvas, fontCache, zoomFactor, THidePrintObjects.None, printOverflow, fitToPage, this, bounds, columnCache);
							// Both DrawRangeObjects calls share one drawer and run in order, first
							// with false and then with true.
							DrawRangeObjects(range, bounds, drawer, false);
							DrawRangeObjects(range, bounds, drawer, true);
						}
					}
					finally
					{
						// This is paired with cellFormatCache.OnReset above and runs even when drawing
						// fails.
						cellFormatCache.CompareTo1();
					}
				}
				finally
				{
					canvas.DestroySFormat();
				}
                // The image is taken from the creator inside the using block, before the creator
                // is disposed.
                return creator.UnlockImage();
            }
        }
#pragma warning restore CS0172
        #endregion

        /// <summary>
        /// Each call works on a new TRenderEngine, and TryGetKey always runs after HasTable, even on an
        /// exception.
        /// </summary>
        public static TUIImage RenderCells(ExcelFile xls, int firstRow, int firstCol, int lastRow, int lastCol, bool drawBackground, double resolution, TUISmoothingMode smoothingMode, TUIInterpolationMode interpolationMode, bool antiAliased, double zoom, bool transparent, bool drawImages)
        {
            TRenderEngine model = new();
			// The zoom is stored before HasTable and before drawing, so the whole render uses it.
			model.zoomFactor = zoom;
            model.HasTable();
			try
			{

                return model.RenderCellsToImage(xls, firstRow, firstCol, lastRow, lastCol, drawBackground, resolution, smoothingMode, interpolationMode, antiAliased, transparent, drawImages, TPageBlock.STRUCT);
            }
            finally
            {
				model.TryGetKey();
            }
		}

        /// <summary>
        /// Returns a rectangle at the origin whose size is the point width and height of the first
        /// print range. When includeMargins is set, the left+right and top+bottom print margins are
        /// added.
        /// </summary>
        public static TUIRectangle RotateRight(ExcelFile xls, int firstRow, int firstCol, int lastRow, int lastCol, bool includeMargins)
		{
			TRenderEngine model = new();
			using(TMeasuringCanvas htmlConstants = new TMeasuringCanvas())
			{
				model.SetCanvas(htmlConstants.Canvas);
				model.xls = xls;
                model.HasTable();
				try
				{
					TXlsCellRange requested = new(firstRow, firstCol, lastRow, lastCol);
					// Only the first range that GetPrintRanges returns is measured.
					TXlsCellRange printRange = model.GetPrintRanges(requested)[0];
					model.AsToggleValue(printRange, 0, 1);
					model.MapMergedCells(printRange, 0);
					TPrintTitles pageIndex = model.GetPrintTitles(printRange);
					// The paper rectangle serves both as the visible page bounds and as the input
					// to GetCaretPoint for the print area.
					TUIRectangle paper = SetTabLabel(xls);
					model.pageVisibleBounds = paper;
					TUIRectangle printArea = model.GetCaretPoint(paper);
					model.ToInt64(printRange, paper, printArea, pageIndex);
					double marginWidth = 0.0;
					double marginHeight = 0.0;
					if(includeMargins)
					{
						TXlsMargins margins = xls.GetPrintMargins();
						// Margins are converted into the same units as the cell sizes by
						// multiplying by PrintDpi, just as the image size divides by it.
						marginWidth = (margins.Left + margins.Right) * PrintDpi;
						marginHeight = (margins.Top + margins.Bottom) * PrintDpi;
					}

					// The checked context covers the Right + 1 and Bottom + 1 additions, which
					// throw on overflow.
					return checked(new TUIRectangle(0.0, 0.0, (marginWidth + model.SumColWidths(printRange.Left, (printRange.Right + 1))), (marginHeight + model.GetRowOffsetInPoints(printRange.Top, (printRange.Bottom + 1)))));
				}
				finally
				{
					model.TryGetKey();
				}
			}
		}

		/// <summary>
		/// Makes two passes over all print ranges of the sheet. The first prepares each range and
		/// keeps the smallest zoomFactor left after ToInt64, and the second calls GetPoints5 for
		/// each range with that minimum. For example, zoom factors 0.8, 0.6 and 0.9 give a minScale
		/// of 0.6. Paper bounds with no positive size fall back to the sheet's paper, and visible
		/// bounds with no positive size fall back to the paper bounds.
		/// </summary>
		internal static void OnStateChanged(ExcelFile xls, int pageNumber, TUIRectangle paperBounds, TUIRectangle visibleBounds, int option)
		{
			TRenderEngine model = new();
			using(TMeasuringCanvas htmlConstants = new TMeasuringCanvas())
			{
				model.SetCanvas(htmlConstants.Canvas);
                model.xls = xls;
                model.HasTable();
				try
				{
					// A range of all -1 values is passed in place of a caller-chosen range.
					TXlsCellRange[] ranges = model.GetPrintRanges(new TXlsCellRange(-1, -1, -1, -1));
					if(paperBounds.Width <= 0 || paperBounds.Height <= 0)
					{
						paperBounds = SetTabLabel(xls);
					}

					if(visibleBounds.Width <= 0 || visibleBounds.Height <= 0)
					{
						visibleBounds = paperBounds;
					}

					int index = 0;
					double minScale = -1;
					foreach(TXlsCellRange range in ranges)
					{
						TPrintTitles pageIndex = model.GetPrintTitles(range);
						model.pageVisibleBounds = visibleBounds;
						model.AsToggleValue(range, index, ranges.Length);
						model.MapMergedCells(range, index);
						TUIRectangle printArea = model.GetCaretPoint(paperBounds);
						model.MainTeardown();
						model.ToInt64(range, paperBounds, printArea, pageIndex);
						// The -1 starting value of minScale marks no range seen yet, so the first
						// zoomFactor is always taken.
						if(minScale < 0 || model.zoomFactor < minScale)
						{
							minScale = model.zoomFactor;
						}

						index = checked(index + 1);
					}

					// minScale is still negative only when GetPrintRanges returned no ranges.
					if(minScale < 0)
					{
						FlxMessages.ThrowException(FlxErr.ErrInternal, Array.Empty<object>());
					}

					// The index restarts at zero, so the second pass numbers ranges the same way
					// as the first.
					index = 0;
					foreach(TXlsCellRange printRange in ranges)
					{
						model.GetPoints5(pageNumber, paperBounds, visibleBounds, option, printRange, index, ranges.Length, minScale);
						index = checked(index + 1);
					}
				}
				finally
				{
					model.TryGetKey();
				}
			}
		}

        /// <summary>
        /// Returns the paper size as a rectangle at the origin, with width and height swapped for
        /// landscape. For example, 100 by 200 becomes 200 by 100.
        /// </summary>
        internal static TUIRectangle SetTabLabel(ExcelFile xls)
        {
            TPaperDimensions paper = xls.PrintPaperDimensions;
			if(xls.PrintLandscape)
			{
				(paper.Width, paper.Height) = (paper.Height, paper.Width);
			}

			return new TUIRectangle(0.0, 0.0, paper.Width, paper.Height);
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so fields that hold references point to the same
        /// objects in both engines.
        /// </summary>
        internal TRenderEngine GetClassMap()
        {
            return (TRenderEngine)MemberwiseClone();

        }
	}
	#endregion

    #region Embedded
    /// <summary>
    /// Holds an inclusive row span and column span. The first constructor pair sets the rows and
    /// the second pair sets the columns.
    /// </summary>
    internal class TPrintTitles
	{
        internal int FirstRow;
		internal int LastRow;
		internal int FirstCol;
		internal int LastCol;
        internal TPrintTitles(int firstStart, int firstEnd, int secondStart, int secondEnd)
		{
			FirstRow = firstStart;
			LastRow = firstEnd;
			FirstCol = secondStart;
			LastCol = secondEnd;
		}

		/// <summary>
		/// Caps LastRow at count - 1. For example, with LastRow 10 and count 5 it returns 4.
		/// </summary>
		internal int LastRowBefore(int count)
		{
			return Math.Min(LastRow, checked(count - 1));
		}

		internal int LastColBefore(int count)
		{
			return Math.Min(LastCol, checked(count - 1));
		}

		/// <summary>
		/// Counts the title rows below count and returns zero when none remain. For example, with
		/// FirstRow 2 and LastRow 10, a count of 5 gives 4 - 2 + 1 = 3, while a count of 2 gives 0.
		/// </summary>
		internal int RowCountBefore(int count)
		{
			int last = LastRowBefore(count);
			if(last >= FirstRow)
			{
				return checked(last - FirstRow + 1);
			}

			return 0;
		}

		internal int ColCountBefore(int count)
		{
			int last = LastColBefore(count);
			if(last >= FirstCol)
			{
				return checked(last - FirstCol + 1);
			}

			return 0;
		}
	}

	/// <summary>
	/// Orders ranges with null first. A true constructor flag sorts by Left and then Top, and a
	/// false flag sorts by Top and then Left.
	/// </summary>
	internal class YammerConsumer: IComparer<TXlsCellRange>
    {
        private readonly bool FilterTextBox;

        public YammerConsumer(bool compareLeftFirst)
		{
			FilterTextBox = compareLeftFirst;
        }

        public int Compare(TXlsCellRange x, TXlsCellRange y)
		{
			if(x == null)
			{
				if(y == null)
				{
					return 0;
				}

				return -1;
			}

			if(y == null)
			{
				return 1;
			}

            if (FilterTextBox)
            {
                int retVal = x.Left.CompareTo(y.Left);
                if (retVal != 0) return retVal;
            }

            {
                int retVal = x.Top.CompareTo(y.Top);
                if (retVal != 0) return retVal;
            }

            {
                int retVal = x.Left.CompareTo(y.Left);
                return retVal;
            }
        }
    }

	/// <summary>
	/// Pairs a cell range with a rectangle, both set once in the constructor.
	/// </summary>
	internal class ProdTypeB
	{
		internal TUIRectangle AddKeywordRole;
        internal TXlsCellRange LineComment;
		public ProdTypeB(TXlsCellRange range, TUIRectangle bounds)
		{
			AddKeywordRole = bounds;
            LineComment = range;
		}
	}
	#endregion
}
