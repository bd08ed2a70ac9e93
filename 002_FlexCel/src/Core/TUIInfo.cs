using System;

namespace FlexCel.Core
{
	/// <summary>
	/// What a graphics needs to draw the runs of a rich text string by itself: how each run's Excel
	/// font turns into a UI font, a decoration and a color, and where each run's baseline goes.
	/// </summary>
	public class TUIInfo
	{
		#region Variables
		private readonly Func<TFlxFont, TUIFont> FGetUIFont;
		private readonly Func<TFlxFont, TUITextDecoration> FGetUITextDecoration;
		private readonly Func<TUIFont, TFlxFontStyles, double> FGetY;
		private readonly Func<TExcelColor, TUIColor> FGetUIColor;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates the info from the functions that do each conversion.
		/// </summary>
		public TUIInfo(Func<TFlxFont, TUIFont> aGetUIFont, Func<TFlxFont, TUITextDecoration> aGetUITextDecoration,
			Func<TUIFont, TFlxFontStyles, double> aGetY, Func<TExcelColor, TUIColor> aGetUIColor)
		{
			FGetUIFont = aGetUIFont;
			FGetUITextDecoration = aGetUITextDecoration;
			FGetY = aGetY;
			FGetUIColor = aGetUIColor;
		}
		#endregion

		#region Conversions
		/// <summary>
		/// The UI font of a run.
		/// </summary>
		public TUIFont GetUIFont(TFlxFont font)
		{
			return FGetUIFont(font);
		}

		/// <summary>
		/// The underline and strikeout of a run.
		/// </summary>
		public TUITextDecoration GetUITextDecoration(TFlxFont font)
		{
			return FGetUITextDecoration(font);
		}

		/// <summary>
		/// The baseline of a run drawn with font, which moves for superscript and subscript styles.
		/// </summary>
		public double GetY(TUIFont font, TFlxFontStyles style)
		{
			return FGetY(font, style);
		}

		/// <summary>
		/// The UI color of a run's Excel color.
		/// </summary>
		public TUIColor GetUIColor(TExcelColor color)
		{
			return FGetUIColor(color);
		}
		#endregion
	}
}
