/*
 * Derives Num and Div from a font's subscript or superscript flag, subscript taking precedence;
 * IListClear divides the measured height of "Mg" by Div to get an offset.
 */
using FlexCel.Core;



namespace FlexCel.Render
{
	internal struct Transaction
	{
		internal double Num;
		internal double Div;

		internal Transaction(TFlxFontStyles fs)
		{
			if ((fs & TFlxFontStyles.Subscript) != 0)
			{
				Num = 2d / 3d;
				Div = 8;
			}
			else if ((fs & TFlxFontStyles.Superscript) != 0)
			{
				Num = 2d / 3d;
				Div = (-3 / 2d);
			}
			else
			{
				Num = 1;
				Div = 0;
			}
		}

		/// <summary>
		/// Example: with "Mg" 12 high, subscript gives 1.5, superscript -8, plain text 0.
		/// </summary>
		internal double IListClear(StringMatcher OwnerRef, TUIFont font)
		{
			if (Div != 0)
				return OwnerRef.GetSystemDir("Mg", font).Height / Div;
			else
				return 0;
		}
	}
}
