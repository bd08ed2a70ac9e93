/*
 * A mutable struct that holds the thirteen values of a TDrawingTextProperties. Callers can set
 * them one field at a time and then build the properties object in one step. AssistantLogo
 * supplies a starting value taken from TDrawingTextProperties.Empty.
 */
namespace FlexCel.Core
{
	internal struct ContextImpl
	{
		public TFillStyle MdReuseSlot;
		public TLineStyle ResourceHash;
		public TEffectProperties AssetFilenames;
		public TDrawingColor? RightRole;
		public TDrawingUnderline CssSettings;
		public TThemeTextFont? FileIsDirty;
		public TThemeTextFont? ToolbarBottom;
		public TThemeTextFont? TimeRange;
		public TThemeTextFont? OutputStream;
		public TDrawingHyperlink Keyboard;
		public TDrawingHyperlink ListView;
		public bool Incoming;
		public TDrawingTextAttributes DeclaredKey;

		/// <summary>
		/// The argument order must match the TDrawingTextProperties constructor: fill, line,
		/// effects, highlight, underline, the four fonts, the two hyperlinks, right-to-left, then
		/// attributes.
		/// </summary>
		public TDrawingTextProperties ComputeOffsets()
		{
			return new TDrawingTextProperties(MdReuseSlot, ResourceHash, AssetFilenames, RightRole, CssSettings, FileIsDirty, ToolbarBottom, TimeRange, OutputStream, Keyboard, ListView, Incoming, DeclaredKey);
		}

		/// <summary>
		/// Each read returns a new struct copy, so changing one copy never affects another or
		/// Empty.
		/// </summary>
		public static ContextImpl AssistantLogo
		{
			get
			{
				TDrawingTextProperties Merged = TDrawingTextProperties.Empty;
				return new ContextImpl()
				{
					MdReuseSlot = Merged.Fill,
					ResourceHash = Merged.Line,
					AssetFilenames = Merged.Effects,
					RightRole = Merged.Highlight,
					CssSettings = Merged.Underline,
					FileIsDirty = Merged.Latin,
					ToolbarBottom = Merged.EastAsian,
					TimeRange = Merged.ComplexScript,
					OutputStream = Merged.Symbol,
					Keyboard = Merged.HyperlinkClick,
					ListView = Merged.HyperlinkMouseOver,
					Incoming = Merged.RightToLeft,
					DeclaredKey = Merged.Attributes
				};
			}
		}
	}
}
