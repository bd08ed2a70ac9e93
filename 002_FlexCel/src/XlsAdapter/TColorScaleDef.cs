/*
 * Wraps a set of color-scale points, with colors in FtrCtr and thresholds in SelectForLock.
 * FindLoops reads them from the public definition, GetIListCount writes them back into a rule, and
 * the other methods copy, compare or scan the threshold formulas.
 */
namespace FlexCel.XlsAdapter;

/// <summary>
/// Represents a color scale rule.
/// </summary>
internal class TColorScaleDef
    {
    public TColorScalePoints Hashcode;

    public TColorScaleDef()
    {
        Hashcode = new TColorScalePoints();
    }

    internal static TColorScaleDef FindLoops(FlexCel.Core.ExcelFile xls, FlexCel.Core.TConditionalFormatDef cfd)
        {
        TColorScaleDef result = new ();

        // Any other kind of definition yields empty default points.
        if (cfd is not FlexCel.Core.TConditionalFormatDefColorScale cfcs)
            return result;

        result.Hashcode.FtrCtr.CopyFrom(cfcs.ValuesAndColors.Colors);
        result.Hashcode.SelectForLock.GetContentType(xls, cfcs.ValuesAndColors.Values, true);

        return result;
        }
    
    public TColorScaleDef MoveCaretTo(TCopyContext workflow)
        {
        // Shallow clone first, then the points are taken from TestGDC with the copy context
        // instead of the copied reference.
        TColorScaleDef result = (TColorScaleDef)MemberwiseClone();
			result.Hashcode = Hashcode.TestGDC(workflow);
        return result;
        }

    public override bool Equals(object obj)
        {
        if (obj is not TColorScaleDef that) 
			return false;


			// Equality and hashing depend only on the points.
			if (!that.Hashcode.Equals(Hashcode)) return false;

        return true;
        }

    public override int GetHashCode()
        {
			return FlexCel.Core.HashCombiner.SetProcedures(Hashcode.GetHashCode());
        }

	internal bool RegisterCore()
		{

		for (int i = 0; i < Hashcode.SelectForLock.e85129d334d7644e19000569e5be219d5; i++)
			{
			if (Hashcode.SelectForLock[i].EditorOptions) return true;
			}

		return false;
		}

	internal FlexCel.Core.TConditionalColorScaleRule GetIListCount(ISharedFormulaSource e, FlexCel.Core.TConditionalColorScaleRule ed)
		{
		FlexCel.Core.TConditionalFormatDefColorScale cfd = ed.FormatDef;

		// Mutates and returns the passed rule, writing thresholds from index 0.
		Hashcode.SelectForLock.AddManager(e, cfd.ValuesAndColors.Values, 0);
		cfd.ValuesAndColors.Colors.CopyFrom(Hashcode.FtrCtr);

		return ed;
		}

	internal void TestEnumFlags(TNameUsageMap pad)
	{
		for (int i = 0; i < Hashcode.SelectForLock.e85129d334d7644e19000569e5be219d5; i++)
			{
			FlexCel.Core.TParsedTokenList v = Hashcode.SelectForLock[i].TransPixel200;
			if (v != null) PixelateEffect.ConvertAlias(v, pad);
			}
	}
    }
