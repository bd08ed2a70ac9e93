/*
 * Renders a rectangular block of cells into an image and works out page and range sizes for
 * printing, all through one NancyContext instance that carries state between helper calls. Each
 * static entry point creates a fresh context, calls Errmsg before any work and JTokenToString in a
 * finally block, so the two always run as a pair. Before anything is measured, each range goes
 * through Test2142 and then HandleCommand. SetParamProps makes two passes over the print ranges:
 * the first finds the smallest scale and the second places every range at that scale.
 * ProjectionTask clamps row counts, SYMTYPE orders ranges, and DbImage pairs a range with a
 * rectangle.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class NancyContext
    {
        /// <summary>
        /// Draws the inclusive range StartRow1..EndRow1 × StartCol1..EndCol1 into a new image and
        /// returns it. The range extent is converted to pixels with zoom and ConfigItems. Headings,
        /// cells and, optionally, objects are then drawn onto the surface that
        /// ParamModel.EmitScanField creates. Called by AsSingleton after the context has been set
        /// up.
        /// </summary>
        private FlexCel.Core.TUIImage Multiply(ExcelFile HasFile,
            int StartRow1, int StartCol1, int EndRow1, int EndCol1,
            bool ShowHeadings, double zoom,
            FlexCel.Core.TUISmoothingMode SmoothingMode,
            FlexCel.Core.TUIInterpolationMode InterpolationMode,
            bool PrintAll, bool DrawFrame, bool drawObjects, 
            AdhocOutliner selectionMode)
        {
            this.HasFile = HasFile;

            TXlsCellRange cr = new TXlsCellRange(StartRow1, StartCol1, EndRow1, EndCol1);

            // Range index 0 of a total of 1, in the same order that SetParamProps uses for each of
            // its ranges.
            Test2142(cr, 0, 1);
            HandleCommand(cr, 0);

            // Grid-line, black-and-white, right-to-left and formula-text settings are copied into
            // fields before drawing starts, so the later cell drawing reads them from the context.
            this.Filesystem = HasFile.PrintGridLines;
            this.LassoPolygon = Committing.PrintBlackAndWhite;
            this.IpLeft = Committing.SheetIsRightToLeft;
            this.UsingClauses = HasFile.ShowFormulaText;

            this.IsLocal = HasFile.GridLinesColor.ToColor(HasFile, Colors.LightGray);
            // The end arguments are one past the last column and row: for columns 1..3, LowerBound
            // receives 1 and 4.
            TUIRectangle oldPage = new TUIRectangle(0, 0, LowerBound(StartCol1, EndCol1 + 1), PrepareAsync(StartRow1, EndRow1 + 1));

            // Example: with an extent width of 150, a zoom of 2 and a divisor of 3, the image is
            // round(150*2/3) = 100 pixels wide. The checked cast throws OverflowException if the
            // result does not fit in an int.
            int imageWidth = checked((int)Math.Round(oldPage.Width * zoom / ConfigItems));
            int imageHeight = checked((int)Math.Round(oldPage.Height * zoom / ConfigItems));

            // The background is white only when headings are shown without a frame; in every other
            // case it stays empty.
            TUIColor imageBackground = ShowHeadings && !DrawFrame ? Colors.White : TUIColor.Empty;

            // The header surface lives until the end of this using block, so AcceptSession below
            // produces the result before the surface is disposed.
            using (ParamModel header = ParamModel.EmitScanField(zoom, SmoothingMode, PrintAll, InterpolationMode, imageBackground, imageWidth, imageHeight))
            {
                // ZeroPosition comes from the header and is started here. The matching GetInt32
                // runs in the finally block, so it also runs when drawing throws.
                this.ZeroPosition = header.SerializeEnum();
                ZeroPosition.ListEvents();
                try
                {
                    // One unit larger than the range extent in each direction.
                    TUIRectangle pageSize = new TUIRectangle(0, 0, oldPage.Width + 1, oldPage.Height + 1);
                    // Paired with RenameTeam in the inner finally, which always runs once
                    // GetTimestamp has returned.
                    TypedByRef.GetTimestamp(cr);
                    try
                    {
                        TUIRectangle cell = new TUIRectangle(0, 0, 0, 0);

                        if (ShowHeadings)
                        {
                            // Smoothing is turned off only while the headings are drawn. The
                            // finally block restores the caller's mode even if CountDocs throws.
                            header.CloseAll = TUISmoothingMode.None;
                            try
                            {
                                CountDocs(cr, pageSize);
                            }
                            finally
                            {
                                header.CloseAll = SmoothingMode;
                            }
                        }

                        // One NotMatcher is shared by every cell and by the objects pass below.
                        NotMatcher bgColorDrawer = new NotMatcher();

                        // A row whose height is 0 is skipped entirely and cell.Y does not advance,
                        // so hidden rows take up no vertical space.
                        for (int row = StartRow1; row <= EndRow1; row++)
                            if (Committing.GetRowHeight(row, true) != 0) //not hidden.
                            {
                                cell.Height = TranslateTake(row);
                                for (int col = StartCol1; col <= EndCol1; col++)
                                {
                                    cell.Width = ParsePaths(col);
                                    // When ReadMetadata returns true the cell is not drawn, but
                                    // cell.X still advances by its width, so later columns keep
                                    // their positions.
                                    if (!ReadMetadata(row, col))
                                    {
                                        CastTest(col, row, col, row, cell, oldPage, bgColorDrawer, true, false, TextChanged.IsExpression, selectionMode);
                                    }
                                    cell.X += cell.Width;
                                }
                                // X returns to the left edge for each new row, and Y advances only
                                // for rows that were drawn.
                                cell.X = 0;
                                cell.Y += cell.Height;
                            }

                        // Objects are handled after all cells, so they are drawn after the cell
                        // contents.
                        if (drawObjects)
                        {
                            double px, py;
                            GetMapping(cr, oldPage, bgColorDrawer, out px, out py, false);

                            OcticonImage framehash = new OcticonImage(Committing, ZeroPosition, PropertyTest, TrialsCount, THidePrintObjects.None, StatsPeriodSec, BuiltinType, this, oldPage);
                            GetHeaderSize(cr, oldPage, framehash);
                        }
                    }
                    finally
                    {
                        TypedByRef.RenameTeam();
                    }
                }
                finally
                {
                    this.ZeroPosition.GetInt32();
                }
                
                return header.AcceptSession();
            }
        }

        /// <summary>
        /// Renders the given range to an image using a fresh context. dpi is stored in TrialsCount
        /// before rendering, and AdhocOutliner.IncrementRole is passed as the selection mode.
        /// </summary>
        public static TUIImage AsSingleton(
            ExcelFile HasFile, int startRow1, int StartCol1, int endRow1, int endCol1, bool showHeadings,
            double zoom, TUISmoothingMode SmoothingMode, TUIInterpolationMode InterpolationMode, bool printAll, double dpi,
            bool drawFrame, bool drawObjects)
        {
            NancyContext an = new NancyContext();
            an.TrialsCount = dpi;

            an.Errmsg();
            try
            {
                return an.Multiply(HasFile, startRow1, StartCol1, endRow1, endCol1, showHeadings, zoom, SmoothingMode, InterpolationMode,
                    printAll, drawFrame, drawObjects, AdhocOutliner.IncrementRole);
            }
            finally
            {
                an.JTokenToString();
            }
        }

        /// <summary>
        /// Returns the size of the given range as it would be printed. This is the range extent,
        /// plus the left+right and top+bottom print margins when printHeadings is true.
        /// </summary>
        public static TUIRectangle FakePeople(ExcelFile HasFile, int startRow1, int StartCol1,
            int endRow1, int endCol1, bool printHeadings)
        {
            NancyContext ctx = new NancyContext();

            using (PowerProfiles r = new PowerProfiles())
            {
                // Takes the Breakpoints from the PowerProfiles, which stays alive for the whole
                // method because of the using block.
                ctx.NormalizeCase(r.Breakpoints);

                ctx.HasFile = HasFile;

                ctx.Errmsg();
                try
                {
                    TXlsCellRange cr = new TXlsCellRange(startRow1, StartCol1, endRow1, endCol1);

                    // Only the first range returned by GetValues is measured, so the call relies
                    // on at least one being returned.
                    TXlsCellRange sizeCr = ctx.GetValues(cr)[0];

                    ctx.Test2142(sizeCr, 0, 1);
                    ctx.HandleCommand(sizeCr, 0);

                    ProjectionTask d = ctx.Initialize(sizeCr);
                    // The paper size, with width and height swapped for landscape, becomes both
                    // Mta2sta and the target passed to RunActions and Test2142Case2.
                    TUIRectangle targetSize = HandleDrop(HasFile);
                    ctx.Mta2sta = targetSize;
                    TUIRectangle cellSize = ctx.RunActions(targetSize);
                    ctx.Test2142Case2(sizeCr, targetSize, cellSize, d);

                    double vMargins = 0;
                    double hMargins = 0;
                    // Margins only count when headings are printed. Left and right margins feed
                    // hMargins, which is added to the width, and top and bottom feed vMargins,
                    // which is added to the height.
                    if (printHeadings)
                    {
                        TXlsMargins margins = HasFile.GetPrintMargins();
                        // The margins are multiplied by ConfigItems, the same factor Multiply
                        // divides by, before they are added to the range extent.
                        hMargins = (margins.Left + margins.Right) * ConfigItems;
                        vMargins = (margins.Top + margins.Bottom) * ConfigItems;
                    }

                    return new TUIRectangle(0, 0, hMargins + ctx.LowerBound(sizeCr.Left, sizeCr.Right + 1), vMargins + ctx.PrepareAsync(sizeCr.Top, sizeCr.Bottom + 1));
                }
                finally
                {
                    ctx.JTokenToString();
                }
            }
        }

        /// <summary>
        /// Places every print range of HasFile. Empty rectangles get defaults: the paper size for
        /// the image, and the image rectangle for the selection. All ranges are measured first, and
        /// InsertNonce is then called for each one with the smallest scale found.
        /// </summary>
        internal static void SetParamProps(
            ExcelFile HasFile, int startIndex,
            TUIRectangle imageRectangle, TUIRectangle imageSelectionRectangle, int maxDeltaWidth)
        {
            NancyContext target = new NancyContext();
            using (PowerProfiles r = new PowerProfiles())
            {
                target.NormalizeCase(r.Breakpoints);

                target.HasFile = HasFile;

                target.Errmsg();
                try
                {
                    // A range of all -1 is passed to GetValues. The array it returns drives both
                    // passes below, in the same order each time.
                    TXlsCellRange[] cra = target.GetValues(new TXlsCellRange(-1, -1, -1, -1));

                    // A zero or negative width or height counts as not given.
                    if (imageRectangle.Width <= 0 || imageRectangle.Height <= 0)
                        imageRectangle = HandleDrop(HasFile);

                    if (imageSelectionRectangle.Width <= 0 || imageSelectionRectangle.Height <= 0)
                        imageSelectionRectangle = imageRectangle;

                    int i = 0;
                    // -1 means that no scale has been seen yet; any real scale replaces it.
                    double minScale = -1;
                    foreach (TXlsCellRange cr in cra)
                    {
                        ProjectionTask d = target.Initialize(cr);
                        target.Mta2sta = imageSelectionRectangle;
                        target.Test2142(cr, i, cra.Length);
                        target.HandleCommand(cr, i);
                        TUIRectangle cellSize = target.RunActions(imageRectangle);
                        target.GetOutMidColor();
                        target.Test2142Case2(cr, imageRectangle, cellSize, d);

                        // TrialsCount as left by this range's calls is compared with the minimum.
                        // For scales of 0.8, 0.6 and 1.0, minScale ends as 0.6.
                        if (minScale < 0 || target.TrialsCount < minScale)
                            minScale = target.TrialsCount;

                        i++;
                    }

                    if (minScale < 0)
                        //No sheets defined within printing ranges.
                        FlxMessages.ThrowException(FlxErr.ErrInternal);

                    // Second pass: each range is placed with the same minScale, so every range
                    // uses the scale of the range that needed the most shrinking.
                    i = 0;
                    foreach (TXlsCellRange cr in cra)
                    {
                        target.InsertNonce(startIndex, imageRectangle, imageSelectionRectangle, maxDeltaWidth, cr, i, cra.Length, minScale);
                        i++;
                    }
                }
                finally
                {
                    target.JTokenToString();
                }
            }
        }

        /// <summary>
        /// Returns the paper size as a rectangle at the origin. In landscape, width and height are
        /// swapped, so an 8.5 × 11 paper becomes 11 × 8.5.
        /// </summary>
        internal static TUIRectangle HandleDrop(ExcelFile HasFile)
        {
            TPaperDimensions ps = HasFile.PrintPaperDimensions;
            if (HasFile.PrintLandscape)
            {
                double aux = ps.Width;
                ps.Width = ps.Height;
                ps.Height = aux;
            }

            return new TUIRectangle(0, 0, ps.Width, ps.Height);
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: value fields are copied, but reference-typed
        /// fields still point to the same objects as this context.
        /// </summary>
        internal NancyContext GetSourceRange()
        {
            return (NancyContext)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Holds two pairs of bounds, Placed/MockAdapter and DocA2/TheData, and counts how many indices
    /// of each pair fall below a given row.
    /// </summary>
    internal class ProjectionTask
    {
        internal int Placed;
        internal int MockAdapter;
        internal int DocA2;
        internal int TheData;

        internal ProjectionTask(int htA, int wtA, int htB, int wtB)
        {
            this.Placed = htA;
            this.MockAdapter = wtA;
            this.DocA2 = htB;
            this.TheData = wtB;
        }

        /// <summary>
        /// The upper bound MockAdapter is capped at Row1 - 1. The checked subtraction throws if
        /// Row1 is int.MinValue.
        /// </summary>
        internal int ExactInference(int Row1)
        {
            return Math.Min(MockAdapter, checked(Row1 - 1));
        }

        internal int IsStale(int Row1)
        {
            return Math.Min(TheData, checked(Row1 - 1));
        }

        /// <summary>
        /// Counts the indices from Placed to ExactInference(Row1), inclusive. With Placed 2 and
        /// MockAdapter 5: Row1 4 gives 3-2+1 = 2, Row1 10 gives 4, and Row1 2 gives 0.
        /// </summary>
        internal int LogLevelTest(int Row1)
        {
            int completionA = ExactInference(Row1);

            if (completionA >= Placed)
                return checked(completionA - Placed + 1);
            else
                return 0;
        }

        /// <summary>
        /// Does the same for the DocA2/TheData pair through IsStale.
        /// </summary>
        internal int EndOpenWrite(int Row1)
        {
            int completionB = IsStale(Row1);

            if (completionB >= DocA2)
                return checked(completionB - DocA2 + 1);
            else
                return 0;
        }
    }

    /// <summary>
    /// A comparer to sort cell ranges. 
    /// </summary>
    internal class SYMTYPE : System.Collections.Generic.IComparer<TXlsCellRange>
    {
        /// <summary>
        /// When true, Left is compared first; when false, ranges are ordered by Top and then by
        /// Left.
        /// </summary>
        private readonly bool compareLeft;

        public SYMTYPE(bool compareLeft)
        {
            this.compareLeft = compareLeft;
        }

        #region IComparer Members

        /// <summary>
        /// Returns the first non-zero comparison in order: Left (only with compareLeft), then Top,
        /// then Left.
        /// </summary>
        public int Compare(TXlsCellRange Then, TXlsCellRange Now)
        {
            int ret;
            if (compareLeft)
            {
                ret = Then.Left.CompareTo(Now.Left);
                if (ret != 0) return ret;
            }

            ret = Then.Top.CompareTo(Now.Top);
            if (ret != 0) return ret;

            ret = Then.Left.CompareTo(Now.Left);
            return ret;
        } 
        #endregion
    }

    /// <summary>
    /// Pairs a cell range with the rectangle it was given.
    /// </summary>
    internal class DbImage
    {
        internal TUIRectangle RevealImage;
        internal TXlsCellRange Final;

        public DbImage(TXlsCellRange cr, TUIRectangle image)
        {
            this.RevealImage = image;
            this.Final = cr;
        }
    }
}
