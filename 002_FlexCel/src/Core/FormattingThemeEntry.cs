/*
 * Bundles a formatting type, theme color, radius and extra integer into one value.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Being a struct, assignments copy all four fields.
	/// </summary>
	internal struct FormattingThemeEntry
	{
		public TFormattingType Formattingtype;
		public TThemeColor Themecolor;
		public double Radius;
		public int OtherArg;

		public FormattingThemeEntry(TFormattingType formattingType, TThemeColor themeColor, double radius, int otherArg)
		{
			Formattingtype = formattingType;
			Themecolor = themeColor;
			Radius = radius;
			OtherArg = otherArg;
		}
	}
}
