/*
 * Carries settings for a save through the record writers: the palette, style cache, fonts, BIFF
 * version, excluded records and error actions, plus a few mutable fields. Because it is a struct
 * it is copied into each Save call, but the two array fields are shared by reference between
 * copies.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal struct FubuRuntime
	{
        internal IFlexCelPalette Palette;
        internal IndexStreams FonHandler;
		internal APersistentMap StyleCache;
		internal OwinHttpWriter Fonts;
		internal bool ResizeGridOnScroll;
		internal TExcludedRecords Excluded;
		internal TXlsBiffVersion BiffVersion;
        internal FubuRuntime(IFlexCelPalette SetupManager, APersistentMap AStyleCache, OwinHttpWriter AFonts, TXlsBiffVersion AXlsBiffVersion, TExcelFileErrorActions ExcelFileErrorActions)
		{
            Palette = SetupManager;
			StyleCache = AStyleCache;
			Fonts = AFonts;
			Excluded = TExcludedRecords.None;
			ResizeGridOnScroll = false;
			BiffVersion = AXlsBiffVersion;
            ErrorActions = ExcelFileErrorActions;
			BlockDisplayFlag = null;
			// Given one element so that XfCount can read element 0, which starts at 0.
			ApiIncludeStreams = new int[1]; ;
			Clientwidth = 0;
			WeMode = false;
            FonHandler = null;
		}

        internal FubuRuntime(IFlexCelPalette SetupManager, APersistentMap AStyleCache, OwinHttpWriter AFonts, TXlsBiffVersion AXlsBiffVersion, TExcelFileErrorActions ExcelFileErrorActions,
            TExcludedRecords AExcluded, bool AResizeGridOnScroll): this(SetupManager, AStyleCache, AFonts, AXlsBiffVersion, ExcelFileErrorActions)
		{
			Excluded = AExcluded;
			ResizeGridOnScroll = AResizeGridOnScroll;
		}

        private readonly TExcelFileErrorActions ErrorActions;

		internal bool ErrorOnTooManyPageBreaks
		{
			get { return (ErrorActions & TExcelFileErrorActions.ErrorOnTooManyPageBreaks) != 0; }
		}

		/// <summary>
		/// A negative Xf maps to 0 and zero maps to 15. Otherwise the fonts' StringA count and
		/// ApiIncludeStreams[0] are added, so Xf 3 with 20 entries and 0 gives 23. The checked cast
		/// throws OverflowException above 65535.
		/// </summary>
		internal ushort XfCount(int Xf)
		{
			if (Xf < 0) return 0;
			if (Xf == 0) return 15;
			return checked((ushort)(Xf + Fonts.StringA.Count + ApiIncludeStreams[0]));
		}

		internal double Clientwidth;

		internal bool WeMode;
		internal int[] BlockDisplayFlag;
		internal int[] ApiIncludeStreams;
	}
}
