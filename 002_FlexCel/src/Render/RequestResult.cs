/*
 * Draws a shape's text stretched to fill its rectangle. The text is read from the shape options,
 * preferring the Unicode text over the RTF text. It is split into lines on carriage returns, and
 * each line is measured with a font built from the size, font name and style options. The text
 * block is then scaled independently on each axis to the rectangle's size, and every line is drawn
 * centred horizontally.
 */
using System;
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.Render
{
	#region TTransformText
	internal class RequestResult:HavingClause
	{
		public RequestResult(VectorParent parent, ExcelFile workbook, TShapeProperties shapeProps, MockLambda streamCache, TUIRectangle coords , double zoom, TClippingStyle clipping):
			base(parent, workbook, shapeProps, streamCache, coords, zoom, clipping)
		{}
	

		/// <summary>
		/// Returns an empty string, never null, when there are no options or when neither text
		/// option is present.
		/// </summary>
		internal static string SetKeepTemp(TShapeProperties IsActive) 
		{
			if (IsActive.ShapeOptions == null) return string.Empty;

			string btext = IsActive.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
			if (btext != null) return btext;

			string drtf = IsActive.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
			if (drtf != null) return drtf;

			return string.Empty;
		}

		/// <summary>
		/// With no options at all, the font is Arial 10. With options, a missing size option
		/// defaults to 36 and a missing font name defaults to Arial.
		/// </summary>
		internal static TUIFont BasicAuth(TShapeProperties IdFlags)
		{
			if (IdFlags.ShapeOptions == null) return TUIFont.Create("Arial", 10);

			double Size = IdFlags.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
			string strFont = IdFlags.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");

			TUIFontStyle style = TUIFontStyle.Regular;
			// The same option is read twice, with 5 and then 4 as the last argument, to set bold
			// and italic.
			if (IdFlags.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) style |= TUIFontStyle.Bold;
			if (IdFlags.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) style |= TUIFontStyle.Italic;
			
			return FlexCel.Core.ExcelFont.CreateFont(strFont, Size, style);
		}
 
		internal void EndOfLine4()
		{
			string Text = SetKeepTemp(PrettyBody);
			if (Text == null) return;
			// Line feeds are removed so that CRLF pairs split on the carriage return alone.
			Text = Text.Replace("\n", string.Empty);
			
			string[] Lines = Text.Split(new char[]{'\r'});
			if (Lines == null || Lines.Length <= 0) return;

			// A trailing carriage return leaves an empty last item, which is not counted:
			// "AB\rC\r" splits into three items but gives nLines = 2.
			int nLines = Lines[Lines.Length - 1].Length == 0? Lines.Length - 1: Lines.Length;
			if (nLines <= 0) return;

			using (TUIFont f = BasicAuth(PrettyBody))
			using (TUIPen p = SetWatermark())
			{
				ClassSym.BlockCreate();
				try
				{
					double Mul144Div100 = ClassSym.NotNullSubtype(f);
					TUISize tz = new TUISize();
					TUISize[] tl = new TUISize[nLines];

					//For the fake ascent, instead of subtracting it at the end of the calc, I substract it
					//from the first line. This will guarantee that the smallest char will always fit.
					tl[0] = ClassSym.PossibleNames(Lines[0], f);
					tl[0].Height -= Mul144Div100;
					tz = tl[0];

					for (int i = 1; i < nLines; i++)
					{
						tl[i] = ClassSym.PossibleNames(Lines[i], f);
						if (tl[i].Width > tz.Width) tz.Width = tl[i].Width;
						tz.Height += tl[i].Height;
					}
					// A zero-sized text block or box returns before the divisions below. The
					// finally block still runs GenerateMethod.
					if (tz.Width <= 0 || tz.Height <=0 || InitFixture.Width <= 0 || InitFixture.Height <= 0) return;

					// Each axis is scaled separately, for example a box 200 wide holding text 100
					// wide gives ScaleX = 2.
					double ScaleX = InitFixture.Width/tz.Width;
					double ScaleY = InitFixture.Height/tz.Height;

					ClassSym.TestPrecision(ScaleX, ScaleY);

					using (TUIBrush b = HavingClause.OnClick(ClassSym, CurrentNode, new TUIRectangle(InitFixture.Left/ScaleX, InitFixture.Top/ScaleY, tz.Width, tz.Height), PrettyBody, MvxBindTag, FlagsOffset, false, SourceClass.Lifetime))
					{
						// h starts at the amount taken off the first line's height. Each line's
						// height is added before that line is drawn.
						double h = Mul144Div100;
						for (int i = 0; i < nLines; i ++)
						{
							h+= tl[i].Height;
							double w = (tz.Width - tl[i].Width)/2;
							ClassSym.FilterInput(Lines[i], f, p, b, InitFixture.Left/ScaleX + w, InitFixture.Top/ScaleY + h, TFlxReadingOrder.Context);
						}
					}
				}
				finally
				{
					// This pairs with BlockCreate and runs on every exit from the try block.
					ClassSym.GenerateMethod();
				}
			}
		}
	}
	#endregion
}
