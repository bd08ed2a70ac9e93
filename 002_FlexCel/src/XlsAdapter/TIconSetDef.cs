/*
 * Keeps an icon-set conditional format in internal form: its thresholds, the icon set, optional
 * custom icons, and the reverse and show-values flags. AlreadyTracked builds it from a public
 * definition, MakeSnippet writes it back into a rule, GetResultsAs makes a copy through a copy
 * context, and the remaining members compare it or scan its threshold formulas.
 */
namespace FlexCel.XlsAdapter;

/// <summary>
/// Represents an icon set rule in a conditional format.
/// </summary>
internal class TIconSetDef
    {
		public TCfvoList CharSetMask;

    /// <summary>
/// Icon set used.
/// </summary>
    public FlexCel.Core.TCondFmtIconSet LocalMachine;

    /// <summary>
/// An array that allows user defined values of each icon.
/// </summary>
    public FlexCel.Core.TConditionalFormatCustomIconDef[] Uninitialized;

    /// <summary>
/// Reverses icons.
/// </summary>
    public bool NotHandled;

    /// <summary>
/// Shows values or only icons.
/// </summary>
    public bool TheCookieValue;

    /// <summary>
/// Constructor for the class.
/// </summary>
    public TIconSetDef()
        {
	        CharSetMask = new TCfvoList();
        }

    /// <summary>
    /// True only when custom icons exist and the array is not empty.
    /// </summary>
    public bool y3b9634ed2b334b5cac5efcc3fba456de
        {
        get { return Uninitialized != null && Uninitialized.Length != 0; }
        }

    public TIconSetDef GetResultsAs(TCopyContext workflow)
        {
        TIconSetDef result = (TIconSetDef)MemberwiseClone();

			result.CharSetMask = CharSetMask.CallFunction(workflow);

        // The copy gets its own array holding the same elements, so replacing an entry in one
        // leaves the other unchanged.
        if (Uninitialized != null)
            {
            result.Uninitialized = new FlexCel.Core.TConditionalFormatCustomIconDef[Uninitialized.Length];
            System.Array.Copy((System.Array)Uninitialized, result.Uninitialized, Uninitialized.Length);
            }

        return result;
        }

    public override bool Equals(object obj)
        {
        // Custom icons are not compared, so definitions that differ only in them are equal; the
        // hash leaves them out as well.
        if (obj is not TIconSetDef that) return false;

			if (!that.CharSetMask.Equals(CharSetMask)) 
				return false;

        if (that.LocalMachine != LocalMachine) return false;
        if (that.NotHandled != NotHandled) return false;
        if (that.TheCookieValue != TheCookieValue) return false;

        return true;
        }

    public override int GetHashCode()
        {
        int reverse = NotHandled ? 1 : 0;
        int showValues = TheCookieValue ? 1 : 0;

			return FlexCel.Core.HashCombiner.OnBeginClose(CharSetMask.GetHashCode(), (int)LocalMachine, reverse, showValues);
        }

	internal bool TestWhere()
		{
		// True when any threshold's formula has EditorOptions set.
		for (int i = 0; i < CharSetMask.e85129d334d7644e19000569e5be219d5; i++)
			{
			if (CharSetMask[i].EditorOptions) return true;
			}

		return false;
		}

	internal FlexCel.Core.TConditionalIconSetRule MakeSnippet(ISharedFormulaSource e, FlexCel.Core.TConditionalIconSetRule rule)
		{
		FlexCel.Core.TConditionalFormatDefIconSet cfs = rule.FormatDef;

			// Writes thresholds starting at 1, where the color-scale writer starts at 0; the list
			// here begins with the threshold seeded in AlreadyTracked.
			if (CharSetMask != null)
				CharSetMask.AddManager(e, cfs.Values, 1);

		cfs.IconSet = LocalMachine;

		// A null custom icon array leaves the rule's CustomIcons as they were.
		if (Uninitialized != null)
			{
			cfs.CustomIcons = new FlexCel.Core.TConditionalFormatCustomIconDef[Uninitialized.Length];
			System.Array.Copy((System.Array)Uninitialized, cfs.CustomIcons, Uninitialized.Length);
			}

		cfs.Reverse = NotHandled;
		cfs.ShowValues = TheCookieValue;

		return rule;
		}

    internal static TIconSetDef AlreadyTracked(FlexCel.Core.ExcelFile xls, FlexCel.Core.TConditionalFormatDef cnd)
        {
        TIconSetDef result = new ();

        // Other definition kinds return an empty threshold list, without the seeded entry.
        if (cnd is not FlexCel.Core.TConditionalFormatDefIconSet cfs)
            return result;
        
        // Seeds a first threshold of type Percent with a single-token formula and UriNoScheme
        // true, ahead of the public values.
        result.CharSetMask.ImportTypes(new TCfvo(true, FlexCel.Core.TCfvoType.Percent, 
            new FlexCel.Core.TParsedTokenList(new FlexCel.Core.TParsedToken[] { new FlexCel.Core.SetContentType(0) }), false));

        // Appended after the seeded threshold (false: keep it); the color-scale reader passes
        // true to start from an empty list.
        result.CharSetMask.GetContentType(xls, cfs.Values, false);

        result.LocalMachine = cfs.IconSet;

        if (cfs.CustomIcons != null)
            {
            result.Uninitialized = new FlexCel.Core.TConditionalFormatCustomIconDef[cfs.CustomIcons.Length];
            System.Array.Copy((System.Array)cfs.CustomIcons, result.Uninitialized, cfs.CustomIcons.Length);
            }

        result.NotHandled = cfs.Reverse;
        result.TheCookieValue = cfs.ShowValues;

        return result;
        }

	internal void ReadCString(TNameUsageMap pad)
	{
        // Each non-null threshold formula is passed to PixelateEffect.ConvertAlias with the map.
        if (CharSetMask == null) return;

		for (int i = 0; i < CharSetMask.e85129d334d7644e19000569e5be219d5; i++)
			if (CharSetMask[i].TransPixel200 != null) PixelateEffect.ConvertAlias(CharSetMask[i].TransPixel200, pad);
	}

    }
