/*
 * Draws a shape's text so that it stretches to fill the shape's rectangle. PrependToUrl takes the
 * text from the shape options, trying Unicode first and then RTF. TestSerializeA builds the font.
 * GetStackTrace measures each line, scales the drawing so the whole block fills Secondary, and
 * draws each line centred horizontally.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render 
{
	#region NameSnippet
	internal class NameSnippet: AddHtml
	{
		public NameSnippet( AlbumCase cellDataProvider, ExcelFile workbook, TShapeProperties captionMemento, ExecuteMethod itemProvider, TUIRectangle dStart, double rotation,TClippingStyle clippingStyle):
			base(cellDataProvider, workbook, captionMemento, itemProvider, dStart, rotation, clippingStyle)
		{
		}

		internal static string PrependToUrl(TShapeProperties CaretOpacity)
		{
			if (CaretOpacity.ShapeOptions == null) return string.Empty;
			string s = CaretOpacity.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
			if (s != null) return s;
			string t = CaretOpacity.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
			if (t != null) return t;
			return string.Empty;
		}

		internal static TUIFont TestSerializeA(TShapeProperties PopReceipt)
		{
			// Without shape options the font is Arial 10. With options, size and name default to
			// 36 and Arial. Bold and italic are read from positions 5 and 4 of the
			// gtextFStrikethrough option.
			if (PopReceipt.ShapeOptions == null) return TUIFont.Create("Arial", 10);
			
			double gFontSize = PopReceipt.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
			string gFont = PopReceipt.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
			TUIFontStyle gStyle = TUIFontStyle.Regular;
			if (PopReceipt.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) gStyle |= TUIFontStyle.Bold;
			if (PopReceipt.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) gStyle |= TUIFontStyle.Italic;

			return ExcelFont.CreateFont(gFont, gFontSize, gStyle);
		}

		internal void GetStackTrace()
		{
			string gTxt = PrependToUrl(this.StateBusy);
			if (gTxt == null) return;

			// Line feeds are removed and the text is split on carriage returns. A final empty
			// piece is not counted as a line. For example, "A\r\nB\r\n" becomes ["A","B",""],
			// which gives 2 lines.
			gTxt = gTxt.Replace("\n", string.Empty);
			string[] gLines = gTxt.Split('\r');

			if (gLines == null || gLines.Length <= 0) return;
			
			int lazyAssign = gLines[gLines.Length - 1].Length==0 ? gLines.Length-1 : gLines.Length;
			if (lazyAssign <= 0) return;

			using (TUIFont gFont = TestSerializeA(this.StateBusy))
			{
				using (TUIPen gPen = ConvertArray())
				{
					// AddJoin here and UrlRequired in the finally block bracket the scaling.
					// UrlRequired is therefore reached after an early return or an exception.
					this.CompilerType.AddJoin();
					try
					{
						double gInvariant = this.CompilerType.IsBaseMethod(gFont);
						TUISize[] gStringSizes = new TUISize[lazyAssign];
						gStringSizes[0] = this.CompilerType.HasElementType(gLines[0], gFont);
						// Only the first line has gInvariant taken from its height. Drawing begins
						// at gInvariant below the top, so the block's total height is unchanged.
						gStringSizes[0].Height -= gInvariant;
						TUISize gMaxStringsSize = gStringSizes[0];

						for (int gx = 1; gx < lazyAssign; gx++)
						{
							gStringSizes[gx] = this.CompilerType.HasElementType(gLines[gx], gFont);
							if (gStringSizes[gx].Width > gMaxStringsSize.Width) gMaxStringsSize.Width = gStringSizes[gx].Width;
							gMaxStringsSize.Height += gStringSizes[gx].Height;
						}

						if (gMaxStringsSize.Width <= 0 || gMaxStringsSize.Height <= 0 || Secondary.Width <= 0 || Secondary.Height <= 0) return;
						// The scales stretch the block to fill Secondary exactly. For example, a
						// 100-wide block in a 200-wide rectangle gives gScX = 2.
						double gScX = Secondary.Width / gMaxStringsSize.Width;
						double gScY = Secondary.Height / gMaxStringsSize.Height;
													
						this.CompilerType.FontFaceMixin(gScX, gScY);
						// Positions are divided by the scales because FontFaceMixin has already
						// multiplied everything drawn from here on.
						using (TUIBrush gBrush = RegisterFile(CompilerType, this.RunnerRaw, new TUIRectangle(Secondary.Left / gScX, Secondary.Top / gScY, gMaxStringsSize.Width, gMaxStringsSize.Height), this.StateBusy, this.AnimationTimer, ImageDesc, false, UIntLiteral.GroupSelection))
						{
							double gLocalY = gInvariant;
							for (int gx = 0; gx < lazyAssign; gx++)
							{							
								// Each line's y is moved down by its own height before it is
								// drawn. Its x is offset by half its spare width, which centres
								// it.
								gLocalY += gStringSizes[gx].Height;
								double gLocalX = (gMaxStringsSize.Width - gStringSizes[gx].Width) / 2;

								CompilerType.GetFilledData(gLines[gx], gFont, gPen, gBrush, Secondary.Left / gScX + gLocalX, Secondary.Top / gScY + gLocalY, TFlxReadingOrder.Context);
							}
						}
					}
					finally
					{
						CompilerType.UrlRequired();
					}
				}
			}		
		}		
	}
	#endregion

}
