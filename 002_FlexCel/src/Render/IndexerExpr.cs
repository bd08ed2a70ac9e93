/*
 * Bundles the shared state of one rendering pass. It holds five collections created empty on
 * construction, the injected image selector, font event and colour, and a CSS information object
 * with its empty rule set. The constructor does not set Timeoutable or OverlayOp.
 */
#region Using directives
using FlexCel.Core;
#endregion

namespace FlexCel.Render
{
	#region IndexerExpr
	internal class IndexerExpr
	{
		internal readonly FileChunk IsAtLineBegin = new FileChunk();
		internal readonly EffectData PrettyPrinter = new EffectData();
		internal readonly CronTrigger Cancelled = new CronTrigger();
		internal readonly MvxConsoleView CapturedName = new MvxConsoleView();
		internal readonly OpenIdStrings Delicious = new OpenIdStrings();
		internal readonly TouchedRange InIterator;
		internal readonly TCssInformation Param;
		internal readonly TSheetSelector Disconnected;
		internal readonly IHtmlFontEvent FrameIndex;
		internal readonly TUIColor IgnoreFinal;
		internal readonly IndexOrder Postion;
		internal ToolBoxWidget Timeoutable;
		internal Model10 OverlayOp;

		public IndexerExpr(TCssInformation cs, TSheetSelector images, IHtmlFontEvent getFirstKey, TUIColor keysRequested)
		{
			Disconnected = images;
			FrameIndex = getFirstKey;

			// A null cs is replaced by a new TCssInformation(null, null), so Param is never null
			// here, and the read of EmptyRuleSet below must come after this step.
			if (cs == null)
				Param = new TCssInformation(null, null);
			else
				Param = cs;

			InIterator = Param.EmptyRuleSet;
			IgnoreFinal = keysRequested;
			Postion = new IndexOrder();
		}

	}
	#endregion


}
