/*
 * Measures a worksheet for drawing: it finds the last row and column that hold printable content,
 * maps each cell of a merged range to that range, and converts column widths and row heights into
 * drawing units. Widths are divided by Stepper and heights by ForKeywordRole, and both are
 * multiplied by the scale in FlagSynthetic. Column widths may come from a cache that starts at
 * column SmallInt. Merged-cell lookups read the map in MoveChain[Unrecognized], so GetJobKeys must
 * fill that slot before IsRegistered, SetUiManager or TestForEach run. BestPhoto needs a graphics
 * object from UpdateTag first, because it opens and closes a format session on it.
 */
using System;

namespace FlexCel.Render;

internal partial class PluginFixture : Conference
{
    [FlexCel.Core.Borrower]
    protected FlexCel.Core.ExcelFile BlockIdPrefix;
    /// <summary>
    /// When true, GenerateValue never treats a formula as text, even if its result is a string.
    /// </summary>
    protected bool RgbTable = false;
    /// <summary>
    /// Divisor that turns a raw column width into drawing units in ExactInference and WithCookies.
    /// </summary>
    protected double Stepper;
    /// <summary>
    /// Divisor that turns a row height into drawing units in ToUInt, EnqueueCall and CommitAsync.
    /// </summary>
    protected double ForKeywordRole;
    /// <summary>
    /// Extra factor on the heading column width; below 0.9 it makes GetDouble and DateTimeBasics
    /// return false at once.
    /// </summary>
    protected double DirectCall;

    protected FlexCel.Core.IFlxGraphics NeverVerify;
    /// <summary>
    /// Scale multiplier on every width and height; the parameterless constructor sets it to 1, and
    /// ShouldBeOfType forces it to 1 while it measures.
    /// </summary>
    protected double FlagSynthetic;
    protected FlexCel.Core.THidePrintObjects CenterThumb;
    /// <summary>
    /// One entry per format index, true when that format has a fill pattern, a border or a
    /// diagonal; FillList rebuilds it.
    /// </summary>
    private bool[] Vertical;

    protected FlexCel.Core.TUIRectangle PackagesFile;
    protected bool InMeasure;
    protected bool ValueOf;
    protected bool OuterJoined;

    [FlexCel.Core.Borrower]
    protected FlexCel.Core.OAuthReporting EncryptionKey;
    internal const double ChunkRecs = 72;
    internal const double Duration = 0.72;
    internal const double LogFile = Duration * 2;

    [FlexCel.Core.Borrower]
    protected BoundKind IpBoth;
    protected FlexCel.Core.TUIColor CommentRegEx = new();
    /// <summary>
    /// When true, horizontal positions are measured from the right edge and the alignments checked
    /// by GetDouble and DateTimeBasics are swapped.
    /// </summary>
    protected bool MdPinvokeImpl;

    private readonly System.Collections.Generic.Dictionary<int, QualifiedType> ResetUser = new();
    /// <summary>
    /// Index of the map in MoveChain that SetUiManager and IsRegistered read.
    /// </summary>
    private int Unrecognized;
    private bool NameComparer;
    /// <summary>
    /// First column held in the EmptyRuleSet width cache; entry k holds the raw width of column
    /// SmallInt + k.
    /// </summary>
    private int SmallInt;
    private int[] EmptyRuleSet;

    [FlexCel.Core.ValueBorrower]
    private BlogModel[] MoveChain;
    const double OpenSetType = 0.18;
    bool Inner;
    /// <summary>
    /// Cached heading column width, valid only while QnaInfo equals the number passed to
    /// WithCookies.
    /// </summary>
    double StateBusy;
    [FlexCel.Core.ValueBorrower]
    private RouterDialog[] StateText;
    private readonly Placemark Disposing = new(8);
    private int QnaInfo;
    protected FlexCel.Core.TXlsMargins EventId1 = null;

    /// <summary>
    /// Both values scale with FlagSynthetic; for example, at scale 2 they give 1.44 and 2.88.
    /// </summary>
    private double StringProperty => Duration * FlagSynthetic;
    private double DesiredHeight => LogFile * FlagSynthetic;

    /// <summary>
    /// Cached font-based heading row height; once it is set, CommitAsync returns it without
    /// recomputing.
    /// </summary>
    double ArrayType;

    /// <summary>
    /// Chains to the parameterless constructor first, so the scale and the format helper are set
    /// before these properties are assigned.
    /// </summary>
    public PluginFixture(FlexCel.Core.ExcelFile CityType, FlexCel.Core.THidePrintObjects CacheKey, bool ExportedTypes, bool IsExtension) : this()
    {
        EllipseOffset = CityType;
        ContentPreview = CacheKey;
        ResolvedLinkTo = ExportedTypes;
        NextActionTime = IsExtension;
    }

    public PluginFixture()
    {
        FlagSynthetic = 1;
        IpBoth = new();
    }

    public FlexCel.Core.ExcelFile EllipseOffset { get { return BlockIdPrefix; } set { BlockIdPrefix = value; } }
    /// <summary>
    /// Last row that holds printable content.
    /// </summary>
    public int TriggerKey => GetHeader();
    /// <summary>
    /// Last column that holds printable content; needs UpdateTag to have been called.
    /// </summary>
    public int BestPhoto => ShouldBeOfType();

    public void UpdateTag(FlexCel.Core.IFlxGraphics RatingSignals)
    {
        NeverVerify = RatingSignals;
    }

    public FlexCel.Core.THidePrintObjects ContentPreview { get { return CenterThumb; } set { CenterThumb = value; } }
    public bool ResolvedLinkTo { get { return ValueOf; } set { ValueOf = value; } }
    public bool NextActionTime { get { return Inner; } set { Inner = value; } }
    public bool UnknownSender { get { return NameComparer; } set { NameComparer = value; } }

    /// <summary>
    /// Walks the parsed tokens of a print-titles name. For each token that passes the filter, it
    /// stores one axis into ReadSymbols. If a range does not cover rows 0 to Max_Rows, its first
    /// and last rows plus 1 go into AnswerProperty and ReleaseExecute. Otherwise, if it does not
    /// cover every column, its columns plus 1 go into Pixels and IgnoreIfNull. For example,
    /// zero-based rows 0 to 2 are stored as 1 and 3. A token that is not a FactoryHelper, or for
    /// which BuildIntroCard is true, stops the walk and leaves what was already stored.
    /// </summary>
    protected static void CredFree(FlexCel.Core.BaseClass Participant, Friend ReadSymbols)
    {
        ref var queue = ref Participant;
        var comparer = ReadSymbols;
        // Called before the loop, so the walk starts from the first token.
        queue.NextResult();
        while (!queue.PostTaskAsync())
        {
            FlexCel.Core.CheckIdWindow aux = queue.VerifyBlobMD5();
            if (FlexCel.Core.CheckIdWindow.TryPeek(aux.IncludeLinks) != FlexCel.Core.SortHelpers.LockObject && aux is not FlexCel.Core.OutputNode)
            {
                switch (aux as FlexCel.Core.FactoryHelper)
                {
                    case null:
                        return;
                    case { } factoryHelper when factoryHelper.BuildIntroCard():
                        return;
                    case { } factoryHelper:
                        if (factoryHelper.ShouldExist(0) != 0 || factoryHelper.VerifyFileHash(0) != FlexCel.Core.FlxConsts.Max_Rows)
                        {
                            comparer.AnswerProperty = factoryHelper.ShouldExist(0) + 1;
                            comparer.ReleaseExecute = factoryHelper.VerifyFileHash(0) + 1;
                        }
                        else if (factoryHelper.FindTypeOrNull(0) != 0 || factoryHelper.AcceptJson(0) != FlexCel.Core.FlxConsts.Max_Columns)
                        {
                            comparer.Pixels = factoryHelper.FindTypeOrNull(0) + 1;
                            comparer.IgnoreIfNull = factoryHelper.AcceptJson(0) + 1;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Reads the Print_Titles name of the active sheet and turns it into a Friend. The default (2,
    /// 1, 2, 1) is returned when there is no workbook or no such name, and it also stays in place
    /// for any axis the tokens do not set.
    /// </summary>
    private Friend AsReadCommand(FlexCel.Core.TXlsCellRange LastModified)
    {
        if (BlockIdPrefix == null) return new Friend(2, 1, 2, 1);

        // IgnoreFormulaText is switched on only while the name is read, and the finally block
        // restores it even if parsing throws.
        bool oldInc = BlockIdPrefix.IgnoreFormulaText;
        try
        {
            EllipseOffset.IgnoreFormulaText = true;
            FlexCel.Core.TXlsNamedRange titles = BlockIdPrefix.GetNamedRange(FlexCel.Core.TXlsNamedRange.GetInternalName(FlexCel.Core.InternalNameRange.Print_Titles), -1, BlockIdPrefix.ActiveSheet);
            if (titles == null) return new Friend(2, 1, 2, 1);

            FlexCel.Core.BaseClass q = titles.GroupBy(EllipseOffset, 1);
            Friend comparer = new(2, 1, 2, 1);
            CredFree(q, comparer);
            return comparer;
        }
        finally
        {
            BlockIdPrefix.IgnoreFormulaText = oldInc;
        }
    }

    private FlexCel.Core.TUIColor InitObj2(FlexCel.Core.TExcelColor Underscores)
    {
        // Black is the fallback colour handed to ToColor.
        return Underscores.ToColor(EllipseOffset, FlexCel.Core.Colors.Black);
    }

    private FlexCel.Core.TFlxFormat AddLocations(int CopiedFiles, int SomeStrings, bool IsRendering, bool Widget, out FlexCel.Core.TDrawingConditionalFormat DefaultStatus)
    {
        // Format lookup is delegated to IpBoth together with the current workbook, which also
        // yields any conditional format that applies.
        return IpBoth.GetSpans8(BlockIdPrefix, CopiedFiles, SomeStrings, IsRendering, Widget, out DefaultStatus);
    }

    private FlexCel.Core.TFlxFormat RemapToken(int IsUndecided, int Humidity, bool ServiceCfg)
    {
        // Always passes true as the fourth flag and drops the conditional-format result.
        return AddLocations(IsUndecided, Humidity, ServiceCfg, true, out _);
    }

    /// <summary>
    /// True when the cell's value counts as text: a string, an Unknown cell type, or, when RgbTable
    /// is false, a formula whose cached result is a string. The value comes through OnLeave, so a
    /// cell that is not the top-left of its merged range yields null.
    /// </summary>
    private bool GenerateValue(int ProxyUri, int VirtualMember)
    {
        var aux = OnLeave(ProxyUri, VirtualMember);
        FlexCel.Core.TCellType type = FlexCel.Core.TExcelTypes.ObjectToCellType(aux);
        return type switch
        {
            FlexCel.Core.TCellType.String => true,
            FlexCel.Core.TCellType.Formula => aux is FlexCel.Core.TFormula formula && (!RgbTable && FlexCel.Core.TExcelTypes.ObjectToCellType(formula.Result) == FlexCel.Core.TCellType.String),
            FlexCel.Core.TCellType.Unknown => true,
            _ => false,
        };
    }

    /// <summary>
    /// Checks whether the cell's neighbour to the right (or to the left when MdPinvokeImpl is set)
    /// is free. It returns false at the first failing test: DirectCall below 0.9, Retrieve
    /// reporting true for the alignment, a value that is not text, the cell itself being merged, or
    /// the column at +1 being merged.
    /// </summary>
    private bool GetDouble(int Repeat, int ValueIndexes)
    {
        if (DirectCall < 0.9)
            return false;

        FlexCel.Core.THFlxAlignment halign;
        halign = MdPinvokeImpl ? FlexCel.Core.THFlxAlignment.left : FlexCel.Core.THFlxAlignment.right;

        if (EllipseOffset.Retrieve(Repeat, ValueIndexes, halign))
            return false;

        if (!GenerateValue(Repeat, ValueIndexes))
            return false;

        if (SetUiManager(Repeat, ValueIndexes))
            return false;

        if (SetUiManager(Repeat, ValueIndexes + 1))
            return false;

        return true;
    }


    /// <summary>
    /// Mirror of GetDouble: the alignments are swapped, and the column at -1 is checked for merging
    /// instead of the one at +1.
    /// </summary>
    private bool DateTimeBasics(int CatchClauses, int FoundAsset)
    {
        if (DirectCall < 0.9)
            return false;

        FlexCel.Core.THFlxAlignment halign;
        halign = MdPinvokeImpl ? FlexCel.Core.THFlxAlignment.right : FlexCel.Core.THFlxAlignment.left;

        if (EllipseOffset.Retrieve(CatchClauses, FoundAsset, halign))
            return false;

        if (!GenerateValue(CatchClauses, FoundAsset))
            return false;

        if (SetUiManager(CatchClauses, FoundAsset))
            return false;

        if (SetUiManager(CatchClauses, FoundAsset - 1))
            return false;

        return true;
    }

    private void FillList()
    {
        // Sized from FormatCount, so every format index returned by the workbook can be looked up
        // by BuildModules.
        Vertical = new bool[BlockIdPrefix.FormatCount];
        for (int i = Vertical.Length - 1; i >= 0; i--)
        {
            FlexCel.Core.TFlxFormat fmt = BlockIdPrefix.GetFormat(i);
            Vertical[i] = RotateImage180(fmt);
        }
    }

    private static bool RotateImage180(FlexCel.Core.TFlxFormat StateReason)
    {
        // True if the format has any fill pattern, any of the four border styles, or a diagonal
        // border, so a cell with it is visible even when empty.
        return (StateReason.FillPattern.Pattern != FlexCel.Core.TFlxPatternStyle.None ||
                StateReason.Borders.Top.Style != FlexCel.Core.TFlxBorderStyle.None ||
                StateReason.Borders.Left.Style != FlexCel.Core.TFlxBorderStyle.None ||
                StateReason.Borders.Right.Style != FlexCel.Core.TFlxBorderStyle.None ||
                StateReason.Borders.Bottom.Style != FlexCel.Core.TFlxBorderStyle.None ||
                StateReason.Borders.DiagonalStyle != FlexCel.Core.TFlxDiagonalBorder.None);
    }

    private bool BuildModules(int DockItem)
    {
        // Indexes outside the table, such as the -1 left in place when a cell has no format, count
        // as having no fill or border.
        if (DockItem < 0 || DockItem >= Vertical.Length) return false;

        return Vertical[DockItem];
    }

    /// <summary>
    /// Raises LearnMoreLink to the largest Right and ExtraParam to the largest Bottom over every
    /// merged range in the sheet. Callers seed one of the two with a maximum so that only the other
    /// can change.
    /// </summary>
    private void MyEquals(ref int ExtraParam, ref int LearnMoreLink)
    {
        FlexCel.Core.TCellMergedState st = FlexCel.Core.TCellMergedState.Init();
        while (true)
        {
            FlexCel.Core.TXlsCellRange r = BlockIdPrefix.CellMergedNext(ref st);
            if (r == null) break;
            if (LearnMoreLink < r.Right) LearnMoreLink = r.Right;
            if (ExtraParam < r.Bottom) ExtraParam = r.Bottom;
        }
    }

    /// <summary>
    /// Scans rows from the last to the first, skipping rows of zero height. In each row it walks
    /// the cells from the last index backwards and takes the first one that has a value or a
    /// fill/border format and lies in a visible column. That column becomes the result when it is
    /// larger than the current one. It returns 0 when no such cell exists.
    /// </summary>
    private int SetTabLabel()
    {
        int ret = 0;

        for (int i = BlockIdPrefix.RowCount; i > 0; i--)
        {
            if (BlockIdPrefix.GetRowHeight(i, true) == 0) continue;
            for (int j = BlockIdPrefix.ColCountInRow(i); j > 0; j--)
            {
                int fmt = -1;
                if (BlockIdPrefix.GetCellValueIndexed(i, j, ref fmt) == null && !BuildModules(fmt)) continue;

                int c = BlockIdPrefix.ColFromIndex(i, j);
                if (!BlockIdPrefix.GetColHidden(c) && c > ret)
                {
                    ret = c;
                    // Cells at lower indexes in the same row have smaller columns, so the rest of
                    // the row is skipped.
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Collects the anchor of a shape, or, when the shape has no anchor, recurses through its
    /// children (indexed from 1), so grouped shapes add one anchor per leaf.
    /// </summary>
    private static void CodeFor(System.Collections.Generic.List<FlexCel.Core.TClientAnchor> Editing, FlexCel.Core.TShapeProperties SegmentCount)
    {
        if (SegmentCount.Anchor != null)
        {
            Editing.Add(SegmentCount.Anchor);
            return;
        }
        for (int j = 1; j <= SegmentCount.ChildrenCount; j++)
        {
            CodeFor(Editing, SegmentCount.Children(j));
        }
    }

    /// <summary>
    /// Finds the last printable column. It starts from cell content and merged ranges, then widens
    /// the result where ParseType reports text that runs past the last column, and finally includes
    /// the anchors of printable shapes. Chart sheets always return 1.
    /// </summary>
    private int ShouldBeOfType()
    {
        if (BlockIdPrefix.SheetType == FlexCel.Core.TSheetType.Chart)
            return 1;

        NeverVerify.CreateSFormat();
        try
        {
            // The scale is forced to 1 during measuring so that widths and heights are raw, and
            // the finally block restores it.
            double oldScale = FlagSynthetic;
            try
            {
                FlagSynthetic = 1;
                GetEndPoint(new FlexCel.Core.TXlsCellRange(1, 1, 1, FlexCel.Core.FlxConsts.Max_Columns + 1), 0, 1);
                // c is the rightmost column with a non-zero width, and it is the limit beyond
                // which text overflow is not followed.
                int c = TestOneE();
                FlexCel.Core.TUIRectangle clip = NeverVerify.ClipBounds;

                FillList();
                int c2 = SetTabLabel();
                int r = FlexCel.Core.FlxConsts.Max_Rows;
                // r is seeded with Max_Rows so that only the column result can change here.
                MyEquals(ref r, ref c2);

                // The merged map is built one column past c2 so that a merge just beyond the last
                // content column is still seen.
                GetJobKeys(new FlexCel.Core.TXlsCellRange(1, 1, BlockIdPrefix.RowCount, c2 + 1), 0);

                if (c2 > 0)
                {
                    // left and right are the x edges of column c2, summed from column 1 at scale
                    // 1.
                    double left = 0;
                    for (int nc = 1; nc < c2; nc++)
                    {
                        left += ExactInference(nc);
                    }
                    double right = left + ExactInference(c2);
                    double top = 0;
                    double bottom = 0;
                    int rowCount = BlockIdPrefix.RowCount;
                    if (rowCount > 0)
                    {
                        bottom = top + BlockIdPrefix.GetRowHeight(1, true) / ForKeywordRole;
                        WithClause holder = new();
                        bool sizeFound = false;
                        for (int nr = 1; nr <= rowCount; nr++)
                        {
                            // Empty or hidden rows only move the top and bottom edges down to the
                            // next row.
                            if (BlockIdPrefix.IsEmptyRow(nr) || BlockIdPrefix.GetRowHeight(nr, true) == 0)
                            {
                                top = bottom;
                                if (nr < rowCount)
                                    bottom += BlockIdPrefix.GetRowHeight(nr + 1, true) / ForKeywordRole;
                                continue;
                            }

                            do
                            {
                                FlexCel.Core.TUIRectangle cell = FlexCel.Core.TUIRectangle.FromLTRB(left, top, right, bottom);
                                ParseType(c2, nr, c2, nr, cell, clip, holder, false, false, DtoType.RxNumber, Viewport.GlobalIgnore);
                                sizeFound = true;
                                // When ParseType leaves a key for this row and column c2 in
                                // holder, the loop moves c2 one column right and widens left and
                                // right to the new column. It then repeats the measure on that
                                // column until no key is left or c reaches its limit. c2 is not
                                // reset between rows, so a widening carries on to later rows.
                                if (c2 < c && holder.ContainsKey(FlexCel.Core.QnADialog.AppendRow(nr, c2)))
                                {
                                    //Center texted
                                    double width = 0;
                                    while (c2 < c && holder.ContainsKey(FlexCel.Core.QnADialog.AppendRow(nr, c2)))
                                    {
                                        c2++;
                                        left = right + width;
                                        width += ExactInference(c2);
                                    }
                                    right += width;
                                    sizeFound = false;
                                }
                            } while (!sizeFound);

                            top = bottom;
                            if (nr < rowCount)
                                bottom += BlockIdPrefix.GetRowHeight(nr + 1, true) / ForKeywordRole;
                        }
                    }
                }

                //find max templateCol in comments and images
                int shapeCount = BlockIdPrefix.ObjectCount;
                for (int i = 1; i <= shapeCount; i++)
                {
                    FlexCel.Core.TShapeProperties p = BlockIdPrefix.GetObjectProperties(i, false);
                    // Shapes that are not printed are skipped, and comments are skipped unless
                    // comments print as displayed.
                    if (!p.IsPrintable || !p.Visible ||
                        (p.ObjectType == FlexCel.Core.TObjectType.Comment && BlockIdPrefix.PrintComments != FlexCel.Core.TPrintComments.AsDisplayed)) continue;

                    System.Collections.Generic.List<FlexCel.Core.TClientAnchor> a = new();
                    CodeFor(a, p);

                    foreach (FlexCel.Core.TClientAnchor t in a)
                    {
                        if (t != null && t.Col2 > c2) c2 = t.Col2;
                    }
                }

                // c2 is 0 when the sheet has no content, merges or shapes.
                return c2;
            }
            finally
            {
                FlagSynthetic = oldScale;
            }
        }
        finally
        {
            NeverVerify.DestroySFormat();
        }
    }

    /// <summary>
    /// Walks down from Max_Columns + 1 to the first column with a non-zero width, and returns 0 if
    /// every column has zero width.
    /// </summary>
    private int TestOneE()
    {
        int templateRow = FlexCel.Core.FlxConsts.Max_Columns + 1;
        for (; templateRow > 0 && ExactInference(templateRow) == 0; templateRow--) { ;}
        return templateRow;
    }

    /// <summary>
    /// True when a row of non-zero height holds something printable: a row format with fill or
    /// border, or a cell in a visible column that has a value or such a format.
    /// </summary>
    private bool TestOutReduce(int MsDateLocal)
    {
        if (BlockIdPrefix.GetRowHeight(MsDateLocal, true) == 0) return false;

        //Quick return, if we have a border or a background in this row, we don't even need to look at cells.
        if (BuildModules(BlockIdPrefix.GetRowFormat(MsDateLocal))) return true;

        for (int j = BlockIdPrefix.ColCountInRow(MsDateLocal); j > 0; j--)
        {
            int fmt = -1;
            if (BlockIdPrefix.GetCellValueIndexed(MsDateLocal, j, ref fmt) == null && !BuildModules(fmt))
                continue;

            int c = BlockIdPrefix.ColFromIndex(MsDateLocal, j);
            if (!BlockIdPrefix.GetColHidden(c))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Finds the last printable row: the last row that passes TestOutReduce, raised by the bottoms
    /// of merged ranges and by the Row2 of printable shape anchors. Chart sheets always return 1.
    /// </summary>
    private int GetHeader()
    {
        if (BlockIdPrefix.SheetType == FlexCel.Core.TSheetType.Chart)
            return 1;

        //Row count
        int r = BlockIdPrefix.RowCount;
        FillList();
        // r ends at 0 when no row has printable content.
        for (; r > 0 && !TestOutReduce(r); r--) { ;}

        int c = FlexCel.Core.FlxConsts.Max_Columns;
        // c is seeded with Max_Columns so that only the row result can change.
        MyEquals(ref r, ref c);

        int shapeCount = BlockIdPrefix.ObjectCount;
        for (int i = 1; i <= shapeCount; i++)
        {
            FlexCel.Core.TShapeProperties p = BlockIdPrefix.GetObjectProperties(i, false);
            if (!p.IsPrintable || !p.Visible ||
                (p.ObjectType == FlexCel.Core.TObjectType.Comment && BlockIdPrefix.PrintComments != FlexCel.Core.TPrintComments.AsDisplayed)) continue;

            System.Collections.Generic.List<FlexCel.Core.TClientAnchor> a = new();
            CodeFor(a, p);

            foreach (FlexCel.Core.TClientAnchor t in a)
            {
                if (t != null && t.Row2 > r) r = t.Row2;
            }
        }

        return r;
    }

    private object OnLeave(int BindingCreator, int BuildNumber)
    {
        return TestForEach(BindingCreator, BuildNumber, true);
    }

    /// <summary>
    /// Returns the value of a cell only when the cell is the top-left of its range from
    /// IsRegistered. A cell in a hidden column or a zero-height row yields null unless it was found
    /// in the merged map.
    /// </summary>
    [return: FlexCel.Core.Alias("TCellValue")]
    private object TestForEach(int CryptoKey, int NumMessages, bool NewRangeStop)
    {
        FlexCel.Core.TXlsCellRange r = IsRegistered(CryptoKey, NumMessages, NewRangeStop, out bool formulaFound);

        if (CryptoKey != r.Top || NumMessages != r.Left) return null;

        if ((BlockIdPrefix.GetColHidden(NumMessages) || BlockIdPrefix.GetRowHeight(CryptoKey, true) == 0) && !formulaFound) return null;

        return BlockIdPrefix.GetCellValue(CryptoKey, NumMessages);
    }

    private bool CancelAsync(int WatermarkColor, int LongCaption)
    {
        return RemoveValue(WatermarkColor, LongCaption, true);
    }

    private bool RemoveValue(int Passives, int ErrorContext, bool AsBsonMaxKey)
    {
        // Rows and columns from 1 to one past the maximum are accepted; anything outside returns
        // false, which counts as not empty.
        if (Passives <= 0 || ErrorContext <= 0 || Passives > FlexCel.Core.FlxConsts.Max_Rows + 1 || ErrorContext > FlexCel.Core.FlxConsts.Max_Columns + 1) return false;
        object o = TestForEach(Passives, ErrorContext, AsBsonMaxKey);
        // Empty means null, or a string or rich string of length 0.
        return o == null || (o is string || o is FlexCel.Core.TRichString) && o.ToString().Length == 0;
    }

    private bool GetStreamHead(int ArrayIndex, int StartColumn)
    {
        // A cell in a zero-height row or zero-width column counts as passable, the same as one
        // aligned center-across-selection.
        if (BlockIdPrefix.GetRowHeight(ArrayIndex, true) <= 0 || BlockIdPrefix.GetColWidth(StartColumn, true) <= 0) return true;
        return EllipseOffset.StepOver(ArrayIndex, StartColumn) == FlexCel.Core.THFlxAlignment.center_across_selection;
    }

    private FlexCel.Core.TXlsCellRange KeyDown3(int TheInt1, int TargetObject, out bool RoomId)
    {
        return IsRegistered(TheInt1, TargetObject, true, out RoomId);
    }

    public bool SetUiManager(int IsInitialized, int EncodeMessage)
    {
        // True when the cell lies inside any merged range of the current map.
        return MoveChain[Unrecognized].ContainsKey(FlexCel.Core.QnADialog.AppendRow(IsInitialized, EncodeMessage));
    }

    /// <summary>
    /// Returns the range a cell belongs to: its merged range if it has one, otherwise the single
    /// cell. LabelToken reports whether a merged range was found. A row or column of 0 returns a
    /// one-cell range at those coordinates with LabelToken false.
    /// </summary>
    public FlexCel.Core.TXlsCellRange IsRegistered(int ReaderType, int BoolPrimitiveN, bool NamingStyle, out bool LabelToken)
    {
        FlexCel.Core.TXlsCellRange range = null;
        LabelToken = false;
        if (ReaderType == 0 || BoolPrimitiveN == 0)
            return new FlexCel.Core.TXlsCellRange(ReaderType, BoolPrimitiveN, ReaderType, BoolPrimitiveN);

        LabelToken = MoveChain[Unrecognized].TryGetValue(FlexCel.Core.QnADialog.AppendRow(ReaderType, BoolPrimitiveN), out range);
        if (!LabelToken)
            range = new FlexCel.Core.TXlsCellRange(ReaderType, BoolPrimitiveN, ReaderType, BoolPrimitiveN);
        else
            range = (FlexCel.Core.TXlsCellRange)range.Clone();

        // The widening runs only for a center-across-selection cell that is the top-left of its
        // range. RemoveValue passes false here, which keeps TestForEach from widening again.
        if (NamingStyle && EllipseOffset.StepOver(ReaderType, BoolPrimitiveN) == FlexCel.Core.THFlxAlignment.center_across_selection && range.Top == ReaderType && range.Left == BoolPrimitiveN)
        {
            if (RemoveValue(ReaderType, range.Left, false))
            {
                int oldLeft = range.Left;
                // The walk left moves over empty center-across-selection cells. It keeps the new
                // Left only when it stops because the next cell to the left is not empty.
                // Otherwise it restores the old Left. Reaching column 1 counts as stopping on a
                // non-empty cell, because column 0 is out of range in RemoveValue and gives false.
                bool prevEmpty = RemoveValue(ReaderType, range.Left - 1, false);
                while (range.Left > 1 && prevEmpty && RemapToken(ReaderType, range.Left - 1, LabelToken).HAlignment == FlexCel.Core.THFlxAlignment.center_across_selection)
                {
                    range.Left--;
                    prevEmpty = RemoveValue(ReaderType, range.Left - 1, false);
                }
                if (prevEmpty) range.Left = oldLeft;
            }

            int colCount = BlockIdPrefix.ColCountInRow(ReaderType);
            int lastCol = 0;
            if (colCount > 0) lastCol = BlockIdPrefix.ColFromIndex(ReaderType, colCount);

            // Grows Right over empty neighbours that are hidden or center-across-selection, but
            // not past the last used column of the row plus one.
            while (range.Right <= lastCol && RemoveValue(ReaderType, range.Right + 1, false) && GetStreamHead(ReaderType, range.Right + 1))
            {
                range.Right++;
            }
        }
        return range;
    }

    /// <summary>
    /// Heading row height in drawing units. It uses 250 when HeadingRowHeight is 0, and the given
    /// height when it is positive. When it is negative, it uses the height of the workbook's
    /// default font at 72 dpi, which is computed once and cached in ArrayType. A zero font height
    /// raises ErrFontInvalid.
    /// </summary>
    protected double CommitAsync()
    {
        double result = 250;
        if (EllipseOffset.HeadingRowHeight > 0)
        {
            result = EllipseOffset.HeadingRowHeight;
        }
        if (EllipseOffset.HeadingRowHeight < 0)
        {
            if (ArrayType > 0) return ArrayType;
            FlexCel.Core.TFlxFont fnt = BlockIdPrefix.GetDefaultFontNormalStyle;
            FlexCel.Core.TUIFont uiFnt = EncryptionKey.ImportLessFile(fnt, FlagSynthetic);
            ArrayType = uiFnt.GetHeight(72);
            if (ArrayType == 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrFontInvalid, uiFnt.Name);
            return ArrayType;
        }

        return result / ForKeywordRole * FlagSynthetic;
    }

    protected double ToUInt(int LocationsBag)
    {
        return BlockIdPrefix.GetRowHeight(LocationsBag, true) / ForKeywordRole * FlagSynthetic;
    }

    /// <summary>
    /// Signed vertical distance from the top of the first row to the top of the second. For
    /// example, (3, 5) gives h3 + h4 and (5, 3) gives -(h4 + h3). Equal rows give 0.
    /// </summary>
    protected double EnqueueCall(int DisposingField, int FormValues)
    {
        double result = 0;
        for (int r = DisposingField; r < FormValues; r++)
        {
            result += BlockIdPrefix.GetRowHeight(r, true) / ForKeywordRole * FlagSynthetic;
        }
        for (int r = DisposingField - 1; r >= FormValues; r--)
        {
            result -= BlockIdPrefix.GetRowHeight(r, true) / ForKeywordRole * FlagSynthetic;
        }
        return result;
    }

    /// <summary>
    /// Fills MoveChain[IsLastPage] with a fresh map. Each cell of a merged range that falls inside
    /// Locals maps to the whole merged range, not to the clipped part. Merges outside Locals add
    /// nothing, because their clipped loops are empty.
    /// </summary>
    protected void GetJobKeys(FlexCel.Core.TXlsCellRange Locals, int IsLastPage)
    {
        MoveChain[IsLastPage] = new BlogModel();
        FlexCel.Core.TCellMergedState mergedCellStatus = FlexCel.Core.TCellMergedState.Init();
        while (true)
        {
            FlexCel.Core.TXlsCellRange r = BlockIdPrefix.CellMergedNext(ref mergedCellStatus);
            if (null == r) break;

            int firstC = Math.Max(r.Left, Locals.Left);
            int lastC = Math.Min(r.Right, Locals.Right);
            int firstR = Math.Max(r.Top, Locals.Top);
            int lastR = Math.Min(r.Bottom, Locals.Bottom);
            for (int j = firstC; j <= lastC; j++)
                for (int i = firstR; i <= lastR; i++)
                    MoveChain[IsLastPage][FlexCel.Core.QnADialog.AppendRow(i, j)] = r;
        }
    }

    /// <summary>
    /// Grows the column width cache so that it covers the range's columns. The new array spans from
    /// the smaller of the old start and Left to the larger of Right and the old end, and every
    /// width is read again from the workbook. EmptyRuleSet must already be allocated, since its
    /// Length is read before any check.
    /// </summary>
    protected void TriggersPaused(FlexCel.Core.TXlsCellRange IsRetargetable)
    {
        int[] oldRS = EmptyRuleSet;
        int oldSmall = SmallInt;
        if (IsRetargetable.Left < SmallInt || IsRetargetable.Right > SmallInt + EmptyRuleSet.Length)
        {
            SmallInt = Math.Min(oldSmall, IsRetargetable.Left);
            int maxDig = Math.Max(IsRetargetable.Right, oldSmall + oldRS.Length);
            EmptyRuleSet = new int[maxDig - SmallInt + 1];
            for (int c = SmallInt; c < SmallInt + EmptyRuleSet.Length; c++)
            {
                EmptyRuleSet[c - SmallInt] = BlockIdPrefix.GetColWidth(c, true);
            }
        }
    }

    private void EatKeyword(int UpdateObject, FlexCel.Core.TXlsCellRange Expando, int SourceIds, int ColorReference)
    {
        // The new entry in the slot replaces any earlier one, and LastLine is given the workbook
        // right after it is created.
        StateText[UpdateObject] = new RouterDialog(SourceIds, ColorReference, Expando);
        StateText[UpdateObject].LastLine(EllipseOffset);
    }

    /// <summary>
    /// Heading column width in drawing units. It uses 920 when HeadingColWidth is 0, and the given
    /// width when it is positive. When it is negative, it measures a string of the widest digit
    /// repeated one more time than LastStatus has characters. For example, 1234 gives 5 copies. The
    /// measured width is cached per LastStatus, and a zero width raises ErrFontInvalid.
    /// </summary>
    protected double WithCookies(int LastStatus)
    {
        double result = 920;
        if (EllipseOffset.HeadingColWidth > 0)
        {
            result = EllipseOffset.HeadingColWidth;
        }
        if (EllipseOffset.HeadingColWidth < 0)
        {
            FlexCel.Core.TFlxFont fnt = BlockIdPrefix.GetDefaultFontNormalStyle;
            FlexCel.Core.TUIFont uiFnt = EncryptionKey.ImportLessFile(fnt, FlagSynthetic);

            if (StateBusy > 0 && QnaInfo == LastStatus) return StateBusy;
            StateBusy = uiFnt.GetWidth(new string(IsSpacing(uiFnt), CallNextHookEx(LastStatus) + 1), 72, FlexCel.Core.TFlxReadingOrder.LeftToRight);
            if (StateBusy == 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrFontInvalid, uiFnt.Name);
            QnaInfo = LastStatus;
            return StateBusy;
        }

        return result / Stepper * FlagSynthetic * DirectCall;
    }

    /// <summary>
    /// Returns the digit with the largest width at 72 dpi. On a tie the lower digit wins, and '0'
    /// is returned if every width is 0.
    /// </summary>
    private char IsSpacing(FlexCel.Core.TUIFont VarianceToken)
    {
        char maxD = '0';
        double maxDw = 0;
        for (char d = '0'; d <= '9'; d++)
        {
            double dw = VarianceToken.GetWidth(d.ToString(), 72, FlexCel.Core.TFlxReadingOrder.LeftToRight);
            if (dw > maxDw)
            {
                maxD = d;
                maxDw = dw;
            }
        }
        return maxD;
    }

    private int CallNextHookEx(int RunCommandFunc)
    {
        // Character count of the decimal form; for example, 65536 gives 5, and a minus sign counts
        // as one character.
        return RunCommandFunc.ToString().Length;
    }

    /// <summary>
    /// Uses the cached raw width when the column lies in the cache; otherwise it asks the workbook.
    /// Both paths apply the same divisor and scale.
    /// </summary>
    protected double ExactInference(int UncheckedToken)
    {
        if (UncheckedToken < SmallInt || UncheckedToken - SmallInt >= EmptyRuleSet.Length)
            return BlockIdPrefix.GetColWidth(UncheckedToken, true) / Stepper * FlagSynthetic;

        return EmptyRuleSet[UncheckedToken - SmallInt] / Stepper * FlagSynthetic;
    }

    /// <summary>
    /// Signed horizontal distance from the left of the first column to the left of the second,
    /// built the same way as EnqueueCall.
    /// </summary>
    protected double Append(int Identifiers, int Param1)
    {
        double result = 0;
        for (int c = Identifiers; c < Param1; c++)
        {
            result += ExactInference(c);
        }
        for (int c = Identifiers - 1; c >= Param1; c--)
        {
            result -= ExactInference(c);
        }
        return result;
    }

    /// <summary>
    /// Rectangle of one cell at the given x and y offsets from the area's corner. In mirrored mode
    /// the x offset is counted leftwards from the area's right edge, so the cell ends BeginLine
    /// before Right.
    /// </summary>
    private FlexCel.Core.TUIRectangle Rebase(int DefaultCreator, int HistorySize, double SourceFilePath, double BeginLine, ref FlexCel.Core.TUIRectangle TimeFormatDay, ref FlexCel.Core.TXlsCellRange TestMember)
    {
        if (MdPinvokeImpl)
        {
            double cellWidth = ExactInference(HistorySize);
            return new FlexCel.Core.TUIRectangle(TimeFormatDay.Right - BeginLine - cellWidth, TimeFormatDay.Top + SourceFilePath, cellWidth, ToUInt(DefaultCreator));
        }

        return new FlexCel.Core.TUIRectangle(TimeFormatDay.Left + BeginLine, TimeFormatDay.Top + SourceFilePath, ExactInference(HistorySize), ToUInt(DefaultCreator));
    }


    /// <summary>
    /// Converts an anchor into a rectangle, placing the range's top-left corner at the area's
    /// corner. Dx is read in 1024ths of the column's width and Dy in 255ths of the row's height.
    /// For example, Col1 equal to the range's Left with Dx1 = 512 puts the left edge half a column
    /// in. In mirrored mode Col2 gives the left edge, so the shape is flipped across the area.
    /// </summary>
    public FlexCel.Core.TUIRectangle FileDelete(FlexCel.Core.TXlsCellRange ModelResult, FlexCel.Core.TUIRectangle StagedEvents, FlexCel.Core.TClientAnchor RBracketToken)
    {
        if (MdPinvokeImpl)
            return FlexCel.Core.TUIRectangle.FromLTRB(
                StagedEvents.Right - (Append(ModelResult.Left, RBracketToken.Col2) + RBracketToken.Dx2 * ExactInference(RBracketToken.Col2) / 1024d), StagedEvents.Top + EnqueueCall(ModelResult.Top, RBracketToken.Row1) + RBracketToken.Dy1 * ToUInt(RBracketToken.Row1) / 255d,
                StagedEvents.Right - (Append(ModelResult.Left, RBracketToken.Col1) + RBracketToken.Dx1 * ExactInference(RBracketToken.Col1) / 1024d), StagedEvents.Top + EnqueueCall(ModelResult.Top, RBracketToken.Row2) + RBracketToken.Dy2 * ToUInt(RBracketToken.Row2) / 255d);

        return FlexCel.Core.TUIRectangle.FromLTRB(
            StagedEvents.Left + Append(ModelResult.Left, RBracketToken.Col1) + RBracketToken.Dx1 * ExactInference(RBracketToken.Col1) / 1024d, StagedEvents.Top + EnqueueCall(ModelResult.Top, RBracketToken.Row1) + RBracketToken.Dy1 * ToUInt(RBracketToken.Row1) / 255d,
            StagedEvents.Left + Append(ModelResult.Left, RBracketToken.Col2) + RBracketToken.Dx2 * ExactInference(RBracketToken.Col2) / 1024d, StagedEvents.Top + EnqueueCall(ModelResult.Top, RBracketToken.Row2) + RBracketToken.Dy2 * ToUInt(RBracketToken.Row2) / 255d);
    }

    /// <summary>
    /// Point at the right edge of column BirthYear (its left edge in mirrored mode) and the top of
    /// row JobName, measured from the range's top-left placed at the area's corner.
    /// </summary>
    public FlexCel.Core.TPointF? ValidateUrl(FlexCel.Core.TXlsCellRange ConnectionPool, FlexCel.Core.TUIRectangle OwnerName, int JobName, int BirthYear)
    {
        if (MdPinvokeImpl)
            return new FlexCel.Core.TPointF(OwnerName.Right - Append(ConnectionPool.Left, BirthYear + 1), OwnerName.Top + EnqueueCall(ConnectionPool.Top, JobName));
        
        return new FlexCel.Core.TPointF(OwnerName.Left + Append(ConnectionPool.Left, BirthYear + 1), OwnerName.Top + EnqueueCall(ConnectionPool.Top, JobName));
    }

    /// <summary>
    /// Turns a rotation code into a signed angle. 0 to 90 return the value, and 91 to 180 return 90
    /// minus the value, so 135 gives -45. The result is negated when FromAssetPath is set, except
    /// for 90 and 180. For example, 45 gives -45 and 90 stays 90. Negative codes and codes above
    /// 180 give 0, and only 255 sets RollbackCalled.
    /// </summary>
    internal static double CreateConsumer(int AdjustLocation, out bool RollbackCalled, bool FromAssetPath)
    {
        RollbackCalled = AdjustLocation == 255;
        double p = FromAssetPath && AdjustLocation != 90 && AdjustLocation != 180 ? -1 : 1;
        if (AdjustLocation < 0) return 0;
        if (AdjustLocation <= 90) return p * AdjustLocation;

        if (AdjustLocation <= 180) return p * (90 - AdjustLocation);
        return 0;
    }

}
