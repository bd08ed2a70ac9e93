/*
 * Renders a block of cells into an image and computes printed sizes and page scales for a
 * workbook. Each static entry point creates a new PasteAction and brackets its work between
 * GetPort and a GetFirst in finally. Image rendering draws the background first, then each visible
 * cell, then objects. Page scaling runs one pass over every page to find the smallest scale, then
 * a second pass that lays out each page with it. Hyperlink and comment areas are clipped to a
 * range and registered on the Checkpointer canvas.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class PasteAction : PinnedType
    {
        /// <summary>
        /// Registers a clickable area for each hyperlink that overlaps range, clipped to it and
        /// placed relative to bounds. Links of type CurrentWorkbook are skipped, and nothing is
        /// added when the hide flags in ReferenceId include hyperlinks.
        /// </summary>
        private void DeployElevated(FlexCel.Core.TXlsCellRange range, FlexCel.Core.TUIRectangle bounds)
        {
            if ((ReferenceId & FlexCel.Core.THidePrintObjects.Hyperlynks) != 0) return;

            ParamCount.LoopHyperLinks(range, false, (FlexCel.Core.THyperLink link, FlexCel.Core.TXlsCellRange linkRange) =>
            {
                int left = Math.Max(linkRange.Left, range.Left);
                int right = Math.Min(linkRange.Right, range.Right);
                int top = Math.Max(linkRange.Top, range.Top);
                int bottom = Math.Min(linkRange.Bottom, range.Bottom);

                // An empty intersection (left > right or top > bottom) means the link lies outside
                // the range. Example: a link over columns 2 to 6, in a range of columns 4 to 9, is
                // clipped to 4 to 6.
                if (left <= right && top <= bottom && link.LinkType != FlexCel.Core.THyperLinkType.CurrentWorkbook)
                {
                    // The link's backslashes are turned into forward slashes before it is added.
                    Checkpointer.AddHyperlink(bounds.Left + Intern(range.Left, left), bounds.Top + EndpointForNew(range.Top, top),
                        Intern(left, right + 1), EndpointForNew(top, bottom + 1), link.FullUrl.Replace('\\', '/'), link.Hint);
                }
            });
        }

        /// <summary>
        /// Registers each cell comment inside range as an area covering the cell's merged bounds,
        /// clipped to the range, unless ReferenceId hides comments.
        /// </summary>
        private void ScriptNames(FlexCel.Core.TXlsCellRange range, FlexCel.Core.TUIRectangle bounds)
        {
            if ((ReferenceId & FlexCel.Core.THidePrintObjects.Comments) != 0) return;

            // The row scan stops at CommentRowCount even when range goes further.
            int lastRow = Math.Min(range.Bottom, ParamCount.CommentRowCount());
            for (int row = range.Top; row <= lastRow; row++)
            {
                // Comment indexes within a row are 1-based.
                for (int i = 1; i <= ParamCount.CommentCountRow(row); i++)
                {
                    FlexCel.Core.TRichString comment = ParamCount.GetCommentRow(row, i);
                    int col = ParamCount.GetCommentRowCol(row, i);
                    if (col < range.Left || col > range.Right) continue;

                    // A comment on a merged cell covers the whole merge, cut back to the range.
                    FlexCel.Core.TXlsCellRange merged = ParamCount.CellMergedBounds(row, col);
                    int left = Math.Max(merged.Left, range.Left);
                    int right = Math.Min(merged.Right, range.Right);
                    int top = Math.Max(merged.Top, range.Top);
                    int bottom = Math.Min(merged.Bottom, range.Bottom);

                    if (left <= right && top <= bottom)
                    {
                        Checkpointer.AddComment(bounds.Left + Intern(range.Left, left), bounds.Top + EndpointForNew(range.Top, top),
                            Intern(left, right + 1), EndpointForNew(top, bottom + 1), comment.ToString(CultureInfo.CurrentCulture));
                    }
                }
            }
        }

        /// <summary>
        /// Returns an image with a range of cells of the excel file.
        /// </summary>
        public static TUIImage ResizeCanvas(ExcelFile workbook, int row1, int col1, int row2, int col2, bool drawBackground, double resolution, TUISmoothingMode smoothingMode, TUIInterpolationMode interpolationMode, bool antiAliased, double scale, bool transparentBackground, bool drawObjects)
        {
            // ActionType carries the scale; GetPort, with the GetFirst in finally, brackets the
            // whole render even when it throws.
            PasteAction r = new PasteAction();
            r.ActionType = scale;
            r.GetPort();
            try
            {
                return r.AskTaskIndex(workbook, row1, col1, row2, col2, drawBackground, resolution, smoothingMode, interpolationMode, antiAliased, transparentBackground, drawObjects, EraserTool.InvalidMd5);
            }
            finally
            {
                r.GetFirst();
            }
        }

        private TUIImage AskTaskIndex(FlexCel.Core.ExcelFile workbook, int row1, int col1, int row2, int col2, bool drawBackground, double resolution, FlexCel.Core.TUISmoothingMode smoothingMode, FlexCel.Core.TUIInterpolationMode interpolationMode, bool antiAliased, bool transparentBackground, bool drawObjects, EraserTool imageMode)
        {
            Surname = workbook;
            FlexCel.Core.TXlsCellRange rangeClip = new FlexCel.Core.TXlsCellRange(row1, col1, row2, col2);
            // ToGdkColor and WriteTypeID receive the range as page 0 of 1, the same argument shape
            // OnLostFocus passes for each page.
            ToGdkColor(rangeClip, 0, 1);
            WriteTypeID(rangeClip, 0);
            OnNext = workbook.PrintGridLines;
            Automatic = ParamCount.PrintBlackAndWhite;
            InputVariables = ParamCount.SheetIsRightToLeft;
            OriginalAsset = workbook.ShowFormulaText;
            // ToColor receives LightGray along with the workbook when converting the grid line
            // colour.
            CopyFailed = workbook.GridLinesColor.ToColor(Surname, FlexCel.Core.Colors.LightGray);

            // rectBounds spans col1 through col2 and row1 through row2, measured from the origin.
            FlexCel.Core.TUIRectangle rectBounds = new FlexCel.Core.TUIRectangle(0, 0, Intern(col1, col2 + 1), EndpointForNew(row1, row2 + 1));

            // Pixel size is the bounds times resolution divided by TheEncoding; a range twice
            // TheEncoding wide at resolution 96 gives 192 pixels.
            int width = (int)Math.Round(rectBounds.Width * resolution / TheEncoding);
            int height = (int)Math.Round(rectBounds.Height * resolution / TheEncoding);

            // The canvas starts white only when a background is drawn and is not transparent;
            // otherwise it starts empty.
            FlexCel.Core.TUIColor bgColor = (drawBackground && !transparentBackground) ? FlexCel.Core.Colors.White : FlexCel.Core.TUIColor.Empty;
            using (TUIGraphicsCreator gc = TUIGraphicsCreator.Create(resolution, smoothingMode, antiAliased, interpolationMode, bgColor, width, height))
            {
                Checkpointer = gc.GetCanvas();
                // CreateSFormat is paired with DestroySFormat in finally, and SdkVersion.Gather
                // with FindType, so both are undone on failure.
                Checkpointer.CreateSFormat();
                try
                {
                    // deviceSize is one unit larger than the bounds in each direction.
                    FlexCel.Core.TUIRectangle deviceSize = new FlexCel.Core.TUIRectangle(0, 0, rectBounds.Width + 1, rectBounds.Height + 1);
                    SdkVersion.Gather(rangeClip);
                    try
                    {
                        FlexCel.Core.TUIRectangle cellSize = new FlexCel.Core.TUIRectangle(0, 0, 0, 0);

                        if (drawBackground)
                        {
                            // Smoothing is off only for the background fill and is restored in
                            // finally.
                            gc.SmoothingMode = FlexCel.Core.TUISmoothingMode.None;
                            try
                            {
                                ClearBackStack(rangeClip, deviceSize);
                            }
                            finally
                            {
                                gc.SmoothingMode = smoothingMode;
                            }
                        }
                        TcpStats spans = new TcpStats();

                        for (int r = row1; r <= row2; r++)
                        {
                            // Rows with zero height are skipped without advancing Y, so they take
                            // no space in the image.
                            if (ParamCount.GetRowHeight(r, true) == 0) continue;

                            cellSize.Height = TryAction(r);

                            for (int c = col1; c <= col2; c++)
                            {
                                cellSize.Width = Capitalize(c);

                                // Cells for which TestMultiply holds are not drawn, but X still
                                // advances by their width so later columns stay aligned.
                                if (!TestMultiply(r, c))
                                    MergeTo2(c, r, c, r, cellSize, rectBounds, spans, true, false, SortBy.DisposeMe, imageMode);
                                cellSize.X += cellSize.Width;
                            }

                            cellSize.X = 0;
                            cellSize.Y += cellSize.Height;
                        }

                        if (drawObjects)
                        {
                            // The clip is reset so objects are not cut to the last cell drawn.
                            Checkpointer.ResetClip();

                            double picHeight;
                            HandleKeyPress(rangeClip, rectBounds, spans, out picHeight, out _, false);

                            // One context is shared by both BuildObject calls, which run with
                            // false first and then with true.
                            ExecutionState context = new ExecutionState(ParamCount, Checkpointer, InitialStart, ActionType, FlexCel.Core.THidePrintObjects.None, ModeKind, ReceivedEvents, this, rectBounds, LuisActions);

                            BuildObject(rangeClip, rectBounds, context, false);

                            BuildObject(rangeClip, rectBounds, context, true);
                        }
                    }
                    finally
                    {
                        SdkVersion.FindType();
                    }
                }
                finally
                {
                    Checkpointer.DestroySFormat();
                }
                // The image is taken after the formats are destroyed but before the graphics
                // creator is disposed.
                return gc.UnlockImage();
            }
        }

        /// <summary>
        /// Returns the size that a range of cells will take when printed.
        /// </summary>
        /// <param name="workbook">The excel File.</param>
        /// <param name="row1">The first row of the range.</param>
        /// <param name="col1">The first column of the range.</param>
        /// <param name="row2">The last row of the range.</param>
        /// <param name="col2">The last column of the range.</param>
        /// <param name="includeMargins">Set to true to add the print margins.</param>
        /// <returns>The width and height that the printed cells will take.</returns>
        public static FlexCel.Core.TUIRectangle ReadToEnd(ExcelFile workbook, int row1, int col1, int row2, int col2, bool includeMargins)
        {
            PasteAction pa = new PasteAction();
            using (ErrorLogger logger = new ErrorLogger())
            {
                // The logger stays alive for the whole measurement and is disposed only after
                // GetFirst has run in the inner finally.
                pa.ChainResolver(logger.ReleaseAccess);
                pa.Surname = workbook;
                pa.GetPort();
                try
                {
                    FlexCel.Core.TXlsCellRange rangeClip = new FlexCel.Core.TXlsCellRange(row1, col1, row2, col2);

                    // Only the first range CreatePoco returns for the requested block is measured.
                    FlexCel.Core.TXlsCellRange cellRange = pa.CreatePoco(rangeClip)[0];
                    pa.ToGdkColor(cellRange, 0, 1);
                    pa.WriteTypeID(cellRange, 0);
                    HslColor titles = pa.IsFalse(cellRange);

                    // Layout uses the paper size, rotated for landscape, as both the page bounds
                    // and ModifyRoutes.
                    FlexCel.Core.TUIRectangle pageBounds = PasteAction.EmitAttribute(workbook);
                    pa.ModifyRoutes = pageBounds;
                    FlexCel.Core.TUIRectangle cellbounds = pa.TestFrozenCopy(pageBounds);
                    pa.StatusMessage8(cellRange, pageBounds, cellbounds, titles);

                    double horizontalMargins = 0;
                    double verticalMargins = 0;

                    if (includeMargins)
                    {
                        FlexCel.Core.TXlsMargins m = workbook.GetPrintMargins();
                        // Margins are multiplied by TheEncoding before they are added to the cell
                        // extents; left 1 and right 1 give 2 * TheEncoding.
                        horizontalMargins = (m.Left + m.Right) * TheEncoding;
                        verticalMargins = (m.Top + m.Bottom) * TheEncoding;
                    }

                    // The result is the extent of the measured range plus any margins, placed at
                    // the origin.
                    return new FlexCel.Core.TUIRectangle(0, 0, horizontalMargins + pa.Intern(cellRange.Left, cellRange.Right + 1), verticalMargins + pa.EndpointForNew(cellRange.Top, cellRange.Bottom + 1));
                }
                finally
                {
                    pa.GetFirst();
                }
            }
        }

        /// <summary>
        /// Lays out every page of the sheet at one common scale. The first pass runs the layout for
        /// each page and keeps the smallest ActionType it produces. The second pass hands that
        /// minimum to ExitWriteLock for each page in order, with its index and the page count.
        /// </summary>
        internal static void OnLostFocus(ExcelFile workbook, int mode, FlexCel.Core.TUIRectangle paperBounds, FlexCel.Core.TUIRectangle imageBounds, int options)
        {
            PasteAction pa = new PasteAction();
            using (ErrorLogger logger = new ErrorLogger())
            {
                pa.ChainResolver(logger.ReleaseAccess);
                pa.Surname = workbook;
                pa.GetPort();
                try
                {
                    // CreatePoco is given a range of all -1 values here, and its result is used as
                    // the list of pages.
                    FlexCel.Core.TXlsCellRange[] allPages = pa.CreatePoco(new TXlsCellRange(-1, -1, -1, -1));

                    // A non-positive paper size falls back to the workbook's paper, and a
                    // non-positive image size falls back to the paper bounds.
                    if (paperBounds.Width <= 0 || paperBounds.Height <= 0) paperBounds = PasteAction.EmitAttribute(workbook);
                    if (imageBounds.Width <= 0 || imageBounds.Height <= 0) imageBounds = paperBounds;

                    int pageIndex = 0;
                    double minScale = -1;

                    foreach (FlexCel.Core.TXlsCellRange pageRange in allPages)
                    {
                        HslColor titles = pa.IsFalse(pageRange);
                        pa.ModifyRoutes = imageBounds;
                        pa.ToGdkColor(pageRange, pageIndex, allPages.Length);
                        pa.WriteTypeID(pageRange, pageIndex);

                        FlexCel.Core.TUIRectangle cellbounds = pa.TestFrozenCopy(paperBounds);
                        pa.PartialScope();
                        pa.StatusMessage8(pageRange, paperBounds, cellbounds, titles);
                        // Example: page scales 0.9, 0.75 and 0.8 leave minScale at 0.75.
                        if (minScale < 0 || pa.ActionType < minScale) minScale = pa.ActionType;

                        pageIndex++;
                    }

                    // minScale is still -1 only when the page list was empty, which is raised as
                    // an internal error.
                    if (minScale < 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);

                    pageIndex = 0;
                    foreach (FlexCel.Core.TXlsCellRange pageRange in allPages)
                    {
                        pa.ExitWriteLock(mode, paperBounds, imageBounds, options, pageRange, pageIndex, allPages.Length, minScale);
                        pageIndex++;
                    }
                }
                finally
                {
                    pa.GetFirst();
                }
            }
        }

        /// <summary>
        /// Returns the paper size, rotated when the sheet prints in landscape.
        /// </summary>
        internal static TUIRectangle EmitAttribute(ExcelFile workbook)
        {
            FlexCel.Core.TPaperDimensions dimensions = workbook.PrintPaperDimensions;

            if (workbook.PrintLandscape)
            {
                double l = dimensions.Width;
                dimensions.Width = dimensions.Height;
                dimensions.Height = l;
            }

            return new FlexCel.Core.TUIRectangle(0, 0, dimensions.Width, dimensions.Height);
        }

        internal PasteAction AddSemantic()
        {
            // MemberwiseClone makes a shallow copy, so the clone shares every reference-type field
            // with this instance.
            return (PasteAction)MemberwiseClone();
        }
    }
}
