/*
 * Holds text run properties in mutable public fields so callers can set them one at a time, then
 * ToTextRun turns them into a TDrawingTextProperties. AllAfter gives a starting value with every
 * field taken from TDrawingTextProperties.Empty.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Mutable set of text properties used to build a TDrawingTextProperties.
	/// </summary>
	internal struct ObjectEx
	{
		public TFillStyle Fill;
		public TLineStyle Line;
		public TEffectProperties Effects;
		public TDrawingColor? Highlight;
		public TDrawingUnderline Underline;
		public TThemeTextFont? Latin;
		public TThemeTextFont? EastAsian;
		public TThemeTextFont? ComplexScript;
		public TThemeTextFont? Symbol;
		public TDrawingHyperlink HyperlinkClick;
		public TDrawingHyperlink HyperlinkMouseOver;
		public bool RightToLeft;
		public TDrawingTextAttributes Attributes;

		public TDrawingTextProperties ToTextRun()
		{
			// Arguments must keep the constructor's parameter order. Several share a type, such as
			// the four fonts and the two hyperlinks, so a swap would still compile.
			return new TDrawingTextProperties(
				Fill,
				Line,
				Effects,
				Highlight,
				Underline,
				Latin,
				EastAsian,
				ComplexScript,
				Symbol,
				HyperlinkClick,
				HyperlinkMouseOver,
				RightToLeft,
				Attributes);
		}

		public static ObjectEx AllAfter
		{
			get
			{
				// Each read of AllAfter builds a new struct, so changing one copy leaves the
				// others unchanged.
				var rp = TDrawingTextProperties.Empty;
				return new ObjectEx()
				{
					Fill = rp.Fill,
					Line = rp.Line,
					Effects = rp.Effects,
					Highlight = rp.Highlight,
					Underline = rp.Underline,
					Latin = rp.Latin,
					EastAsian = rp.EastAsian,
					ComplexScript = rp.ComplexScript,
					Symbol = rp.Symbol,
					HyperlinkClick = rp.HyperlinkClick,
					HyperlinkMouseOver = rp.HyperlinkMouseOver,
					RightToLeft = rp.RightToLeft,
					Attributes = rp.Attributes,
				};
			}
		}
	}
}
