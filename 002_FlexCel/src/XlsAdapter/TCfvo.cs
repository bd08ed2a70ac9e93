/*
 * Holds one threshold of a conditional format: a type, a flag and an optional parsed formula,
 * built either from ready tokens or by parsing text against a base cell. It converts to and from
 * the public value object and can evaluate itself against a sheet. AssignSetting resolves the
 * threshold from the type, the range's min and max and its values, then caches the number and a
 * success flag that GenerateDigest later returns. Equality and hashing use only the tokens, the
 * type and UriNoScheme.
 */
namespace FlexCel.XlsAdapter;

/// <summary>
/// Represents a conditional formatting cell-value condition (used in conditional formats).
/// </summary>
internal class TCfvo
{
    public bool UriNoScheme;
	public FlexCel.Core.TCfvoType Isrestrict;

	
    public FlexCel.Core.TParsedTokenList TransPixel200;

    public bool EditorOptions;

	/// <summary>
	/// Cached outcome of AssignSetting, with Ckfinite holding the resolved number; both stay false
	/// and 0 until AssignSetting runs.
	/// </summary>
	private bool ChainConfigs;
	private double Ckfinite;

    public TCfvo()
    {
    }

	public TCfvo(bool uriNoScheme, FlexCel.Core.TCfvoType isrestrict, FlexCel.Core.TParsedTokenList transPixel200, bool editorOptions)
	{
		this.UriNoScheme = uriNoScheme;
		this.Isrestrict = isrestrict;
		this.TransPixel200 = transPixel200;
		this.EditorOptions = editorOptions;
	}

	public TCfvo(FlexCel.Core.ExcelFile xls, bool uriNoScheme, FlexCel.Core.TCfvoType isrestrict, string text, int row, int col, bool relR1C1)
	{
		this.UriNoScheme = uriNoScheme;
		this.Isrestrict = isrestrict;

		SessionStarted(xls, text, row, col, relR1C1);
	}

	/// <summary>
	/// Returns a new instance with the same type and flags, whose tokens come from Reshow, or null
	/// when there are none; the cached evaluation is not carried over.
	/// </summary>
	public TCfvo IsSimpleWord()
	{
		FlexCel.Core.TParsedTokenList transPixAl200x = TransPixel200 == null ? null : TransPixel200.Reshow();

		return new TCfvo(UriNoScheme, Isrestrict, transPixAl200x, EditorOptions);
	}

	public override bool Equals(object obj)
		{
        if (obj is not TCfvo that) return false;
			
		// Two null token lists match, a null against a non-null does not, and otherwise
		// GetConsumerKey compares them; EditorOptions and the cached result are ignored.
		if (TransPixel200 == null)
			{
            if (that.TransPixel200 != null) return false;
            }
        else if (that.TransPixel200 == null || !TransPixel200.GetConsumerKey(that.TransPixel200)) return false;

			return that.UriNoScheme == UriNoScheme && that.Isrestrict == Isrestrict;
		}

    public override int GetHashCode()
        {
			return FlexCel.Core.HashCombiner.ValidateFloat(new object[] { TransPixel200, Isrestrict, UriNoScheme });
        }

    internal void SessionStarted(FlexCel.Core.ExcelFile xf, string s, int row, int col, bool relR1C1)
		{
		// Null or empty text leaves the tokens as they were, so an instance built this way can
		// keep null tokens, which evaluate to 0.
		if (string.IsNullOrEmpty(s)) return;

        FlexCel.Core.TFormulaParser pf = new (xf, relR1C1, xf.ActiveSheet, true, s, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering, true);

        if (relR1C1) pf.CastValid(null);

        pf.EnableTimer();

		// Relative references in the text are resolved against this row and column.
		pf.SetBaseCell(row, col);
		pf.Parse();
        TransPixel200 = pf.GetParsedTokens();
		// EditorOptions is derived from the parsed tokens, and the rule classes scan it across
		// their thresholds.
		EditorOptions = PixelateEffect.GetTranslation(TransPixel200, false);
		}

    internal string HasAssignment(ISharedFormulaSource e, bool s)
		{
		// A missing formula yields an empty string, which CreateStepper passes on as the value
		// text.
		if (TransPixel200 == null) return "";

        return TFormulaToText.DrawImageTop(TransPixel200, 0, 0, e, e.Globals, true, s, true, false, false, FlexCel.Core.FermionTerm.EntryPoint);
		}

    internal FlexCel.Core.TConditionalFormatValueObject CreateStepper(ISharedFormulaSource e)
        {
        return new FlexCel.Core.TConditionalFormatValueObject(UriNoScheme, Isrestrict, HasAssignment(e, false));
        }

    internal static TCfvo IsInsert(FlexCel.Core.ExcelFile xls, FlexCel.Core.TConditionalFormatValueObject vo)
        {
        // Parses the value text with base cell 0,0 and A1 notation (relR1C1 false).
        return new TCfvo(xls, vo.GreaterThanOrEqual, vo.VoType, vo.Value, 0, 0, false);
        }

    internal void AssignSetting(FlexCel.Core.ExcelFile xls, int sheet, double min, double max, System.Collections.Generic.List<double> values)
    {
        // Must run before GenerateDigest, which otherwise reports false and 0.
        ChainConfigs = NativePath(xls, sheet, min, max, values, out Ckfinite);
    }

    private bool NativePath(FlexCel.Core.ExcelFile xls, int sheet, double min, double max, System.Collections.Generic.List<double> values, out double result)
    {
        result = 0.0;

        switch (Isrestrict)
        {
            case FlexCel.Core.TCfvoType.Num:
                return ShowText(xls, sheet, 0, 0, out result);

            case FlexCel.Core.TCfvoType.Percent:
                {
                if (!ShowText(xls, sheet, 0, 0, out var perc)) return false;
                if (perc < 0 || perc > 100) return false;
                // Linear position between min and max: min 10, max 50 and perc 25 give 10 +
                // 40*25/100 = 20.
                result = min + ((max - min) * perc) / 100;
                return true;
                }

            case FlexCel.Core.TCfvoType.Max:
                result = max;
                return true;

            case FlexCel.Core.TCfvoType.Min:
                result = min;
                return true;

            case FlexCel.Core.TCfvoType.Formula:
                return ShowText(xls, sheet, 0, 0, out result);

            case FlexCel.Core.TCfvoType.Percentile:
                {
                if (!ShowText(xls, sheet, 0, 0, out var perc))
                    return false;
                if (perc is < 0 or > 100)
                    return false;
                // An empty list has no percentile.
                if (values.Count < 1) return false;

                // Indexes values as given, so the result is a percentile only if the list is
                // ascending. With 4 values and perc 50, pos is 1.5, so lPos is 1, uPos is 2, and
                // the result is values[1]*0.5 + values[2]*0.5; perc 100 gives pos 3 and returns
                // values[3] directly.
                double pos = ((values.Count - 1) * perc) / 100;
                int lPos = (int)pos;
                if (lPos == pos)
                {
                    result = values[lPos];
                    return true;
                }

                int uPos = lPos + 1;
                if (uPos >= values.Count)
                {
                    result = values[lPos];
                    return true;
                }

                result = values[lPos] * ((double)uPos - pos) + values[uPos] * (pos - lPos);
                return true;
                }

            case FlexCel.Core.TCfvoType.AutoMin:
                // Keeps zero inside the range: min 5 gives 0, while min -3 stays -3; AutoMax does
                // the same on the upper side.
                result = System.Math.Min(0, min);
                return true;

            case FlexCel.Core.TCfvoType.AutoMax:
                result = System.Math.Max(0, max);
                return true;
            default:
                return false;
        }
    }
	

	private bool ShowText(FlexCel.Core.ExcelFile xls, int sheet, int row, int col, out double result)
	{
			// A missing formula counts as a successful 0.
			if (TransPixel200 == null) 
			{
            result = 0;
            return true;
			}

		// Evaluated at the row and col passed in, which NativePath always sets to 0.
		FlexCel.Core.TFormulaCellContext flags = new FlexCel.Core.TFormulaCellContext(xls, sheet, 0, 0, 0, 0, row, col, true);

        var o = TFormulaRecord.DispatchWrite(TransPixel200, flags);
        // A null evaluation result also counts as 0 and success.
        if (o  == null)
			{
            result = 0;
			return true;
			}

        // Non-numeric results fail and leave result at 0.
        if (!FlexCel.Core.FlxUtils.IsValType(o, out double d))
			{
            result = 0;
			return false;
			}
		result = d;
		return true;
	}

	internal bool GenerateDigest(out double value)
		{
		// Returns what AssignSetting cached.
		value = Ckfinite;
		return ChainConfigs;
		}
	}
