namespace FlexCel.XlsAdapter;

/// <summary>
/// Stores the rules to show a dataBar.
/// </summary>
internal class TDataBarDef
    {
    /// <summary>
    /// Values that define the minimum and maximum length of the bar.
    /// </summary>
    public TCfvoList IsReadMode;

/// <summary>
/// Colors of the databar.
/// </summary>
    public FlexCel.Core.TDataBarColors MessageNumber;

    /// <summary>
/// Maximum width of bar.
/// </summary>
    public int DateFormats;

    /// <summary>
/// Minimum width of bar.
/// </summary>
    public int Undispatched;

    /// <summary>
/// Shows values or plain bar?
/// </summary>
    public bool ContactsCreate;

    /// <summary>
/// Show borders?
/// </summary>
    public bool StdCall;

    /// <summary>
/// Gradient fill or solid fill?
/// </summary>
    public bool TestContainer;

    /// <summary>
/// Direction in which the databar is drawn.
/// </summary>
    public FlexCel.Core.TDataBarDirection Character;

    /// <summary>
/// If true, negative bars will be shown with positive bar properties.
/// </summary>
    public bool WriteDouble;

    /// <summary>
/// If true, the border of negative bars is to be colored with the same color as positive ones.
/// </summary>
    public bool ToTest;

    /// <summary>
/// Indicates whether the axis for showing positive and negative bars is automatic (proportional to the bar length)
/// or in the middle of cells.
/// </summary>
    public FlexCel.Core.TDataBarAxisPosition DraggingState;

    public TDataBarDef()
        {
        IsReadMode = new TCfvoList();
        MessageNumber = new FlexCel.Core.TDataBarColors();
        }

    /// <summary>
    /// Deep copy: the threshold list and the colors are copied so the clone does not share them
    /// with this instance.
    /// </summary>
    public TDataBarDef LogGroup(TCopyContext workflow)
        {
        TDataBarDef result = (TDataBarDef)MemberwiseClone();

        result.IsReadMode = IsReadMode.CallFunction(workflow);
        result.MessageNumber = MessageNumber.Clone();
        return result;
        }

    internal FlexCel.Core.TConditionalDataBarRule GetConsumer(ISharedFormulaSource e, FlexCel.Core.TConditionalDataBarRule cnd)
        {
        FlexCel.Core.TConditionalFormatDefDataBar cfd = cnd.FormatDef;

        if (IsReadMode != null)
            {
            // Only as many length thresholds as exist are copied across. The first is the minimum
            // and the second the maximum; a missing one leaves the target's own value in place.
            if (IsReadMode.e85129d334d7644e19000569e5be219d5 >= 1) 
                cfd.MinLengthValue = IsReadMode[0].CreateStepper(e);
            if (IsReadMode.e85129d334d7644e19000569e5be219d5 >= 2) 
                cfd.MaxLengthValue = IsReadMode[1].CreateStepper(e);
            }

        cfd.Colors.CtorGoodXri(MessageNumber);
        cfd.MaxBarWidth = DateFormats;
        cfd.MinBarWidth = Undispatched;
        cfd.ShowValues = ContactsCreate;
        cfd.HasBorders = StdCall;
        cfd.IsGradient = TestContainer;
        cfd.Direction = Character;
        cfd.IsNegativeBarColorSameAsPositive = WriteDouble;
        cfd.IsNegativeBarBorderColorSameAsPositive = ToTest;
        cfd.AxisPosition = DraggingState;

        return cnd;
        }

    /// <summary>
    /// A definition that is not a data bar yields a default instance with no thresholds.
    /// </summary>
    internal static TDataBarDef RepeatTest3(FlexCel.Core.ExcelFile xls, FlexCel.Core.TConditionalFormatDef cfd)
        {
        TDataBarDef result = new ();

        if (cfd is not FlexCel.Core.TConditionalFormatDefDataBar cfdDb)
            return result;

        // Order matters: the minimum must be added first so that index 0 is min and index 1 is
        // max, as GetConsumer expects.
        result.IsReadMode.ImportTypes(ResolveIndexer(xls, cfdDb.MinLengthValue, FlexCel.Core.TCfvoType.AutoMin));
        result.IsReadMode.ImportTypes(ResolveIndexer(xls, cfdDb.MaxLengthValue, FlexCel.Core.TCfvoType.AutoMax));

        result.MessageNumber.CtorGoodXri(cfdDb.Colors);
        result.DateFormats = cfdDb.MaxBarWidth;
        result.Undispatched = cfdDb.MinBarWidth;
        result.ContactsCreate = cfdDb.ShowValues;
        result.StdCall = cfdDb.HasBorders;
        result.TestContainer = cfdDb.IsGradient;
        result.Character = cfdDb.Direction;
        result.WriteDouble = cfdDb.IsNegativeBarColorSameAsPositive;
        result.ToTest = cfdDb.IsNegativeBarBorderColorSameAsPositive;
        result.DraggingState = cfdDb.AxisPosition;

        return result;
        }

    /// <summary>
    /// A missing value object becomes an AutoMin or AutoMax threshold with a default formula.
    /// </summary>
    private static TCfvo ResolveIndexer(FlexCel.Core.ExcelFile xls, FlexCel.Core.TConditionalFormatValueObject vo, FlexCel.Core.TCfvoType defaultType)
        {
        if (vo == null)
            return new TCfvo(false, defaultType, new FlexCel.Core.TParsedTokenList(FlexCel.Core.ValidateResult.GetStringIndex<FlexCel.Core.TParsedToken>()), false);

        return TCfvo.IsInsert(xls, vo);
        }

    /// <summary>
    /// Only the thresholds, the bar widths and ShowValues are compared. Colors, direction, borders,
    /// gradient and axis settings do not affect equality.
    /// </summary>
    public override bool Equals(object obj)
        {
        if (obj is not TDataBarDef that) return false;

        if (!that.IsReadMode.Equals(IsReadMode)) return false;
        if (that.Undispatched != Undispatched) return false;
        if (that.DateFormats != DateFormats) return false;
        if (that.ContactsCreate != ContactsCreate) return false;

        return true;
        }

    public override int GetHashCode()
        {
        int showValues = ContactsCreate ? 1 : 0;

			return FlexCel.Core.HashCombiner.OnBeginClose(IsReadMode.GetHashCode(), Undispatched, DateFormats, showValues);
        }

    /// <summary>
    /// True if any threshold has EditorOptions set.
    /// </summary>
    internal bool FillType()
        {
        for (int i = 0; i < IsReadMode.e85129d334d7644e19000569e5be219d5; i++)
            {
            if (IsReadMode[i].EditorOptions) return true;
            }

        return false;
        }

    /// <summary>
    /// Passes each threshold formula that exists to ConvertAlias with the given pad.
    /// </summary>
    internal void TestOneClause(TNameUsageMap pad)
        {
        if (IsReadMode == null) return;

			for (int i = 0; i < IsReadMode.e85129d334d7644e19000569e5be219d5; i++)
				if (IsReadMode[i].TransPixel200 != null) PixelateEffect.ConvertAlias(IsReadMode[i].TransPixel200, pad);
        }
    }
