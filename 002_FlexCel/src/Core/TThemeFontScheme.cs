namespace FlexCel.Core
{
	/// <summary>
	/// The fonts of a theme: major (headings) and minor (body).
	/// </summary>
	public class TThemeFontScheme
	{
		/// <summary>
		/// Creates the font scheme of Office 2007: Cambria for headings and Calibri for the body.
		/// </summary>
		public TThemeFontScheme()
		{
			Name = "Office";
			MajorFont = new TThemeFont(new TThemeTextFont("Cambria", "02040503050406030204", TPitchFamily.VARIABLE_PITCH__ROMAN_FONT_FAMILY, TFontCharSet.ANSI), default(TThemeTextFont), default(TThemeTextFont));
			MinorFont = new TThemeFont(new TThemeTextFont("Calibri", "020F0502020204030204", TPitchFamily.VARIABLE_PITCH__SWISS_FONT_FAMILY, TFontCharSet.ANSI), default(TThemeTextFont), default(TThemeTextFont));
		}

		/// <summary>Name of the scheme.</summary>
		public string Name { get; set; }

		/// <summary>Font of headings.</summary>
		public TThemeFont MajorFont { get; set; }

		/// <summary>Font of body text.</summary>
		public TThemeFont MinorFont { get; set; }
	}
}
