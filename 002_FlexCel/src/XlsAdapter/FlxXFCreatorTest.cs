/*
 * Measures text to size cells and anchored shapes, scans a cell range for a value, and keeps a
 * name-to-position index. MyRequestModel fills one font and one default width for each entry of
 * ResultsBox.ContinueKind when it is built. RenderCell lays out rich text inside a cell's merged
 * bounds to get a width. WarnTest calls AddEnumMembers repeatedly to grow an anchor around text
 * and move its shape toward a ratio. TaskStrings.MovePosition starts one cell after an address,
 * walks down columns or across rows, and passes each value to a ClassWithArray until PutAsync
 * returns true. DtoBase maps names to positions and shifts later positions on inserts and
 * removals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;
#nullable disable

/// <summary>
/// Owns InputModelOnly and must be disposed. ResultsBox is only borrowed: Dispose never touches it.
/// </summary>
internal class MyRequestModel : IDisposable
{
    [Borrower]
    private readonly Model4 ResultsBox;
    private readonly FlexCel.Render.DisposeMethod InputModelOnly;
    /// <summary>
    /// Default width for each format index, filled by TestScope. Its length sets the range of valid
    /// ActionName values in RenderCell.
    /// </summary>
    private int[] TargetAlias;
    /// <summary>
    /// Font for each format index, parallel to TargetAlias. AddEnumMembers always uses entry 0.
    /// </summary>
    private TFlxFont[] HalfDown;


    internal MyRequestModel(Model4 ShowError)
    {
        ResultsBox = ShowError;
        InputModelOnly = new FlexCel.Render.DisposeMethod();
        // Both tables must exist before RenderCell or AddEnumMembers runs, since both methods
        // index into them.
        TestScope();
    }

    private void TestScope()
    {
        TargetAlias = new int[ResultsBox.ContinueKind.RestCMD];
        HalfDown = new TFlxFont[TargetAlias.Length];

        for (int i = 0; i < TargetAlias.Length; i++)
        {
            // Each format entry resolves to an index into ResultsBox.IsUnique, and that entry
            // supplies the font the width is measured from.
            int fi = ResultsBox.ContinueKind[i].MinusEq(ResultsBox.IsUnique);
            UintParser f = ResultsBox.IsUnique[fi];
            HalfDown[i] = f.CreateEdge();
            TargetAlias[i] = ExcelMetrics.StringTest1(HalfDown[i]);
        }
    }

    /// <summary>
    /// Returns 255 for a format index outside TargetAlias. Returns the precomputed default when the
    /// text is null, or when fmt.Dropped is false, useInherited is false and the angle is zero.
    /// Otherwise the text is laid out, the sum of its line extents plus both margins is scaled by
    /// Evaluated, and the result is rounded up.
    /// </summary>
    internal int RenderCell(int MatchLength, int Splorg, TRichString ImageId, int ActionName, ExcelFile CodeSize, double Evaluated, double PhysicalPaths, NameValue SomeStrings)
    {
        if (ActionName < 0)
        {
            return 255;
        }

        if (ActionName >= TargetAlias.Length)
        {
            return 255;
        }

        int defaultWidth = TargetAlias[ActionName];
        int r = defaultWidth;
        if (ImageId == null)
        {
            return defaultWidth;
        }

        TwoSettings fmt = ResultsBox.ContinueKind[ActionName];
        bool useInherited;
        double rotation = FlexCel.Render.PluginFixture.CreateConsumer(fmt.Recover, out useInherited, CodeSize.SheetIsRightToLeft);
        // Subnormal angles become exact zero, so the rotation == 0 tests below take the unrotated
        // path.
        if (FlxUtils.IsSubnormal(rotation))
        {
            rotation = 0;
        }

        if (!fmt.Dropped && !useInherited && rotation == 0)
        {
            return defaultWidth;
        }

        TUIFont f = InputModelOnly.OrElse.ImportLessFile(HalfDown[ActionName], 1);
        TUIRectangle bounds;

        bounds = new TUIRectangle();

        TXlsCellRange cr = CodeSize.CellMergedBounds(MatchLength, Splorg);
        // The available width is the sum of every column in cr, each width divided by
        // PhysicalPaths.
        for (int col = cr.Left; col <= cr.Right; col++)
        {
            bounds.Width += CodeSize.GetColWidth(col, true) / PhysicalPaths;
        }

        FlexCel.Render.MiscExtensions attributeNames = new FlexCel.Render.MiscExtensions();
        FlexCel.Render.FirstChrome last = new FlexCel.Render.FirstChrome();
        // Example: a CellMarginFactor of 50 gives 50 * 72 / 100 = 36 on each side.
        double rightIndent = CodeSize.CellMarginFactor * 72 / 100;

        double width = 0;
        double padding = 0;
        if (fmt.BlobEndpoint != 0)
        {
            // Each indent level adds three space widths of font 0, scaled by 0.743. For example,
            // BlobEndpoint 2 gives 6 * space width * 0.743.
            padding = fmt.BlobEndpoint * 3 * ExcelMetrics.GetFont0SpaceWidth(CodeSize) * 0.743;
        }

        if (rotation == 0)
        {
            width = bounds.Right - bounds.Left - 2 * rightIndent - padding;
        }
        else
        {
            // Rotated text gets a near-unbounded width, so the cell's width does not limit the
            // layout before the angle is applied.
            width = 1000000;
        }

        TUISize textSize;

        FlexCel.Render.MonoSymbolFile.TearDown(
            InputModelOnly.LastStatement,
            InputModelOnly.OrElse, 1, new TTextAndUnicodeInfo(ImageId, (TFlxReadingOrder)fmt.IncludeDeleted),
                                        f, width,
                                        attributeNames, out textSize,
                                        useInherited, last,
                                        null);
        // When the layout produces no lines there is nothing to measure, so the default is kept.
        if (attributeNames.Count <= 0)
        {
            return defaultWidth;
        }

        double textExtent = 0;
        double maxDescend = 0;
        // Adds up Sub2ProperName over all lines and keeps the largest WordNavigator.
        for (int ls = 0; ls < attributeNames.Count; ls++)
        {
            textExtent += attributeNames[ls].Sub2ProperName;
            if (attributeNames[ls].WordNavigator > maxDescend)
            {
                maxDescend = attributeNames[ls].WordNavigator;
            }
        }

        if (rotation != 0)
        {
            double sin = Math.Sin(rotation * Math.PI / 180);
            double cos = Math.Cos(rotation * Math.PI / 180);

            // Projects the text onto the horizontal. At 90 degrees cos is 0 and |sin| is 1, so
            // only maxDescend remains; at 0 degrees the extent would be the plain sum.
            textExtent = textExtent * cos + maxDescend * Math.Abs(sin);
        }

        // checked turns an out-of-range result into an OverflowException instead of a wrapped int.
        defaultWidth = checked((int)Math.Ceiling(Evaluated * (textExtent + 2 * rightIndent)));

        // For a merged area spanning several rows, the computed width is queued in SomeStrings
        // when one is given. The precomputed default r is returned instead of the computed width.
        if (cr.RowCount > 1)
        {
            SomeStrings?.Add(new CompileSass(cr, defaultWidth));
            return r;
        }

        if (defaultWidth < 0)
        {
            defaultWidth = 0;
        }

        return defaultWidth;
    }

    /// <summary>
    /// Returns a new anchor, that has been moved acording to width and height adjustment and that if adjustRowHeight is true, has expanded the row.
    /// </summary>
    internal TClientAnchor WarnTest(
        ExcelFile HasTypes, TRichString ReplyEmails, double InLock, bool NotRequired, double MimeType, double ValidatorType,
        TClientAnchor IsInstance)
    {
        // The starting anchor's size is kept. minWidth goes to every AddEnumMembers call as its
        // lower bound, and minHeight bounds the reshaped value below.
        double minHeight = 0;
        double minWidth = 0;
        IsInstance.CalcImageCoords(ref minWidth, ref minHeight, HasTypes);
        TClientAnchor n = IsInstance;
        // Runs at most five rounds. Each round refits the text to the anchor the previous round
        // reshaped.
        for (int i = 0; i < 5; i++)
        {
            n = AddEnumMembers(HasTypes, ReplyEmails, NotRequired, MimeType, ValidatorType, n, minWidth);

            double width = 0;
            double height = 0;
            n.CalcImageCoords(ref width, ref height, HasTypes);
            if (InLock == 0) //no adjustment whatsoever
            {
                break;
            }

            if (height <= 0 || width <= 0)
            {
                break;
            }

            // Example: InLock 1, width 400 and height 100 give desiredRatio 4 and ratio 2. The
            // next anchor is then built from 400 / 2 = 200 and 100 * 2 = 200.
            double desiredRatio = (InLock * width / height);
            if (desiredRatio <= 0)
            {
                break;
            }

            double ratio = Math.Sqrt(desiredRatio);
            double gremoteGremoteWidth = height * ratio;
            // Stops when the change would be under 30 units, so a converging shape ends before the
            // five-round limit.
            if (ratio <= 0 || Math.Abs(gremoteGremoteWidth - height) < 30)
            {
                break;
            }

            // With NotRequired set, the reshaped value never drops below the original minHeight.
            if (NotRequired && gremoteGremoteWidth < minHeight)
            {
                gremoteGremoteWidth = minHeight;
            }

            n = new TClientAnchor(n.AnchorType,
                n.Row1, n.Dy1Pix(HasTypes), n.Col1, n.Dx1Pix(HasTypes), (int)(width / ratio), (int)gremoteGremoteWidth,
                HasTypes);
        }

        return n;
    }

    /// <summary>
    /// Returns a new anchor that has been expanded and derived from a to acommodate oldText.
    /// </summary>
    internal TClientAnchor AddEnumMembers(
        ExcelFile IsWarning, TRichString OhlohProject, bool Sensors, double Discriminator, double ReplicaSetName,
        TClientAnchor IsUnpausing,
        double NumberUpdated)
    {
        // Lays out OhlohProject with font HalfDown[0] in a width taken from the anchor's height.
        // Returns a new anchor at the same top-left, whose first size argument is the padded text
        // height and whose second is the old height.
        TUISize textSize;

        FlexCel.Render.MiscExtensions attributeNames = new FlexCel.Render.MiscExtensions();
        FlexCel.Render.FirstChrome last = new FlexCel.Render.FirstChrome();
        double rightIndent = IsWarning.CellMarginFactor * 72 / 100;

        TUIFont f = InputModelOnly.OrElse.ImportLessFile(HalfDown[0], 1);

        double height = 0;
        double width = 0;
        IsUnpausing.CalcImageCoords(ref width, ref height, IsWarning);

        // Example: height 192 with a 7.2 margin gives 192 * 72 / 96 - 14.4 = 129.6.
        double w = height * 72 / 96 - 2 * rightIndent;

        FlexCel.Render.MonoSymbolFile.TearDown(
            InputModelOnly.LastStatement,
            InputModelOnly.OrElse, 1, new TTextAndUnicodeInfo(OhlohProject, TFlxReadingOrder.Context),
                                        f, w,
                                        attributeNames, out textSize,
                                        false, last,
                                        null);

        // Example: text height 30, Discriminator 1 and ReplicaSetName 0 give 30 / 72 * 96 = 40,
        // then * 1.2 = 48.
        int desiredHeight = checked((int)Math.Ceiling(textSize.Height / 72 * 96 * 1.2 * Discriminator + ReplicaSetName));
        // When Sensors is set, NumberUpdated is a floor for the result.
        if (Sensors && desiredHeight < NumberUpdated)
        {
            desiredHeight = checked((int)Math.Ceiling(NumberUpdated));
        }

        // Row1, Col1 and both pixel offsets are carried over, so the anchor keeps its top-left
        // corner.
        return new TClientAnchor(
            IsUnpausing.AnchorType,
            IsUnpausing.Row1, IsUnpausing.Dy1Pix(IsWarning), IsUnpausing.Col1, IsUnpausing.Dx1Pix(IsWarning), desiredHeight, checked((int)height),
            IsWarning);
    }

    public void Dispose()
    {
        // Only InputModelOnly is released here; ResultsBox stays with whoever supplied it.
        InputModelOnly.Dispose();
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// Collects the CompileSass entries that RenderCell adds for merged areas spanning several rows.
/// </summary>
internal class NameValue : List<CompileSass>
{
    public NameValue()
    {
    }
}

internal static class TaskStrings
{
    /// <summary>
    /// With no range, the scan covers rows 1 to RowCount and columns 1 to ColCountOnlyData. With an
    /// address, it starts one row below it when FullLength is set, or one column right of it
    /// otherwise, and wraps to the next column or row at the range edge. Example: rows 1 to 10,
    /// FullLength, address row 10 column 3 gives row 11, which is past 10, so the scan restarts at
    /// row 1 of column 4.
    /// </summary>
    public static void MovePosition(
        ExcelFile PackageVersion, TXlsCellRange BoolNull, TCellAddress HasMarshalInfo, bool FullLength, ClassWithArray TotalAmount)
    {
        int rcStart = 1;
        int rcEnd = 0;
        int ccStart = 1;
        int ccEnd = 0;

        if (BoolNull != null)
        {
            rcStart = BoolNull.Top;
            rcEnd = BoolNull.Bottom;
            ccStart = BoolNull.Left;
            ccEnd = BoolNull.Right;
        }
        else
        {
            rcEnd = PackageVersion.RowCount;
            ccEnd = PackageVersion.ColCountOnlyData;
        }

        int cc = ccStart;
        int rc = rcStart;

        if (HasMarshalInfo != null)
        {
            rc = HasMarshalInfo.Row;
            if (FullLength)
            {
                rc++;
            }

            cc = HasMarshalInfo.Col;
            if (!FullLength)
            {
                cc++;
            }

            if (FullLength & rc > rcEnd)
            {
                rc = rcStart;
                cc++;
            }

            if (!FullLength && cc > ccEnd)
            {
                cc = ccStart;
                rc++;
            }
        }

        if (FullLength)
        {
            TryHandleRedo(PackageVersion, rc, rcStart, rcEnd, cc, ccEnd,
                TotalAmount);
        }
        else
        {
            TestLinqCount(PackageVersion, rc, rcEnd, cc, ccStart, ccEnd,
                TotalAmount);
        }
    }

    /// <summary>
    /// Scans column by column; the first column starts at row IsComplex and later ones at
    /// SuperProp. While reading the first two columns it records the largest last used column of
    /// every visited row. Past the second column, it stops once c exceeds that maximum, so trailing
    /// empty columns are not walked.
    /// </summary>
    private static void TryHandleRedo(
        ExcelFile AsObjectId, int IsComplex, int SuperProp, int VisualLineMode, int NumberReturned, int IntProperty,
        ClassWithArray IsPartialPart)
    {
        // Rows past RowCount are never read, even when the range extends further.
        int LastRow = Math.Min(AsObjectId.RowCount, VisualLineMode);
        int maxColumn = 0;
        for (int c = NumberReturned; c <= IntProperty; c++)
        {
            int ri;
            if (c == NumberReturned)
            {
                ri = IsComplex;
            }
            else
            {
                ri = SuperProp;
            }

            if (c > NumberReturned + 1 && c > maxColumn)
            {
                break;
            }

            for (int r = ri; r <= LastRow; r++)
            {
                object v;

                if (c <= NumberReturned + 1)
                {
                    int lci = AsObjectId.ColFromIndex(r, AsObjectId.ColCountInRow(r));
                    if (lci > maxColumn)
                    {
                        maxColumn = lci;
                    }
                }

                v = AsObjectId.GetCellValue(r, c);

                // A true result ends the search immediately, without the IsAsynchronous call
                // below.
                if (IsPartialPart.PutAsync(AsObjectId, v, r, c))
                {
                    return;
                }
            }
        }

        // Reached only when every visited cell was passed to PutAsync and none returned true.
        IsPartialPart.IsAsynchronous();
    }

    /// <summary>
    /// Scans row by row over stored cells only. It walks column indexes from ColToIndex and maps
    /// each back with ColFromIndex. Cells left of ChildRules are skipped, and the first cell right
    /// of DBHost ends the row. The first row starts at column AdminDistrict and the others at
    /// ChildRules.
    /// </summary>
    private static void TestLinqCount(
        ExcelFile AllEndpoints, int LayoutProperty, int StrokeColor, int AdminDistrict, int ChildRules, int DBHost,
        ClassWithArray LocalInfo)
    {
        int LastRow = Math.Min(AllEndpoints.RowCount, StrokeColor);
        for (int r = LayoutProperty; r <= LastRow; r++)
        {
            int i = r == LayoutProperty ? AllEndpoints.ColToIndex(LayoutProperty, AdminDistrict) : AllEndpoints.ColToIndex(r, ChildRules);
            int lastIndex = AllEndpoints.ColCountInRow(r);
            while (i <= lastIndex)
            {
                int nextIndex = -1;
                int c = AllEndpoints.ColFromIndex(r, i);
                if (c < ChildRules)
                {
                    i++;
                    continue;
                }

                if (c > DBHost)
                {
                    break;
                }

                object v = AllEndpoints.GetCellValueIndexed(r, i, ref nextIndex);

                if (LocalInfo.PutAsync(AllEndpoints, v, r, c))
                {
                    return;
                }

                i++;
            }
        }

        LocalInfo.IsAsynchronous();
    }
}

/// <summary>
/// ImageUrl holds the cell at which the search stopped, or null when no cell was recorded.
/// </summary>
internal class MongoAdmin : ClassWithArray
{
    public TCellAddress ImageUrl;

    internal MongoAdmin(
        bool OperationState, object CurrentVal, bool MINUTE, bool PersistIfNull, bool FillColor) :
        base(OperationState, CurrentVal, MINUTE, PersistIfNull, FillColor)
    {
    }

    internal override bool PutAsync(ExcelFile Instagram, object Outputs, int TestLogger, int EndExpression)
    {
        // Cleared first, so an address from an earlier cell cannot survive a call that never
        // reaches UploadTextFile.
        ImageUrl = null;
        return base.PutAsync(Instagram, Outputs, TestLogger, EndExpression);
    }

    internal override bool UploadTextFile(ExcelFile AgeSpecified, object Latitude, int ReadMode, int CallbackUri, bool CanTransform)
    {
        ImageUrl = new TCellAddress(ReadMode, CallbackUri);
        return true;
    }

    internal override void IsAsynchronous()
    {
        ImageUrl = null;
    }
}

/// <summary>
/// Keeps positions in ExtraQuery by name. TryCreate shifts the positions of the names listed in an
/// ImportsClause when entries are inserted or removed.
/// </summary>
internal class DtoBase
{
    protected SubModule ExtraQuery;

    internal DtoBase()
    {
        ExtraQuery = new SubModule();
    }

    /// <summary>
    /// Gets the position of a certain sheet on the sheet list (or indexer)
    /// </summary>
    /// <param name="LoadedSchemas">Name of the sheet</param>
    /// <returns>Position of the sheet</returns>
    internal int this[string LoadedSchemas]
    {
        // An unknown name gives -1 here, whereas TransformBytes raises an error for it.
        get
        {
            int pos;
            if (!ExtraQuery.TryGetValue(LoadedSchemas, out pos))
            {
                return -1;
            }

            return pos;
        }
    }

    internal void BindInvoke()
    {
        ExtraQuery.Clear();
    }

    internal int FloatProperty
    {
        get { return ExtraQuery.Count; }
    }

    /// <summary>
    /// A duplicate name throws before anything changes. Otherwise positions from index
    /// RetentionDays on are incremented first, and only then is the new name added at IntValue.
    /// </summary>
    internal void ImportSpan(ImportsClause MaxStackSize, int RetentionDays, string InsertBanner, int IntValue)
    {
        if (ExtraQuery.ContainsKey(InsertBanner))
        {
            XlsMessages.ThrowException(XlsErr.ErrDuplicatedSheetName, InsertBanner);
        }

        TryCreate(MaxStackSize, RetentionDays, 1);

        ExtraQuery.Add(InsertBanner, IntValue);
    }

    /// <summary>
    /// Cuts the name to 31 characters, replaces / \ ? [ ] * with _ and : with a dot, turns an empty
    /// result into one space, and replaces a leading or trailing apostrophe with _. Example:
    /// 'Q1:Sales' becomes _Q1.Sales_.
    /// </summary>
    internal static string ReadByteAsync(string GlobalId)
    {
        string s = GlobalId.Substring(0, Math.Min(31, GlobalId.Length));
        s = s.Replace("/", "_").Replace("\\", "_").Replace("?", "_").Replace("[", "_").Replace("]", "_").Replace("*", "_").Replace(":", ".");
        if (s.Length == 0)
        {
            s = " ";
        }

        if (s.EndsWith("'", StringComparison.Ordinal))
        {
            s = s.Substring(0, s.Length - 1) + "_";
        }

        if (s.StartsWith("'", StringComparison.Ordinal))
        {
            s = "_" + s.Substring(1);
        }

        return s;
    }

    /// <summary>
    /// Appends a counter to OpenTime, starting at Count + 1, and increments it until the name is
    /// unused. Example: with 3 entries and the prefix Sheet, it tries Sheet4, then Sheet5 if Sheet4
    /// is taken.
    /// </summary>
    internal string AutoReloadTest(ImportsClause OutlineWidth, int Mapped1, string OpenTime, int Producttitle)
    {
        int i = ExtraQuery.Count + 1;
        string newName;
        do
        {
            newName = OpenTime + i.ToString(System.Globalization.CultureInfo.InvariantCulture);
            i++;
        }
        while (ExtraQuery.ContainsKey(newName));

        ImportSpan(OutlineWidth, Mapped1, newName, Producttitle);
        return newName;
    }

    /// <summary>
    /// Removes the name, then decrements the positions of the ImportsClause entries after LastKey.
    /// </summary>
    internal void GetLambda(string ActivityType, ImportsClause Valuefff, int LastKey)
    {
        ExtraQuery.Remove(ActivityType);
        TryCreate(Valuefff, LastKey + 1, -1);
    }

    /// <summary>
    /// Adds IsReplicaSet, +1 from ImportSpan or -1 from GetLambda, to the position of each name in
    /// ActiveDocument from index Locality to the end. A null ActiveDocument does nothing.
    /// </summary>
    private void TryCreate(ImportsClause ActiveDocument, int Locality, int IsReplicaSet)
    {
        if (ActiveDocument == null)
        {
            return;
        }

        for (int i = Locality; i < ActiveDocument.RestCMD; i++)
        {
            string sheetName = ActiveDocument[i].NullOne;
            ExtraQuery[sheetName] = ExtraQuery[sheetName] + IsReplicaSet;
        }
    }

    /// <summary>
    /// Renames FullPath to CustomMapper and keeps its position. Passing null to ImportSpan means no
    /// other positions move. If CustomMapper already exists at another position, the duplicate-name
    /// error is raised before anything is removed.
    /// </summary>
    internal void CheckIn(string FullPath, string CustomMapper)
    {
        if (FullPath == CustomMapper)
        {
            return;
        }

        int pos = ExtraQuery[FullPath];

        if (ExtraQuery.TryGetValue(CustomMapper, out int p))
        {
            if (p != pos)
            {
                XlsMessages.ThrowException(XlsErr.ErrDuplicatedSheetName, CustomMapper);
            }
        }

        ExtraQuery.Remove(FullPath);
        ImportSpan(null, 0, CustomMapper, pos);
    }

    internal int TransformBytes(string ConfigManager)
    {
        // Unlike the indexer, an unknown name raises the invalid-sheet error here.
        if (!ExtraQuery.TryGetValue(ConfigManager, out int ret))
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidSheet, ConfigManager);
        }

        return ret;
    }
}
