/*
 * Draws a shape's text stretched to fill the shape's rectangle. The text comes from the shape
 * options, Unicode text first and RTF text as the fallback, and the font and decorations come from
 * further options. Substitute7 measures each line, scales the graphics so the whole block matches
 * the rectangle, then draws each line centred, restoring the transform afterwards.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class DictionaryKey : MINMAXINFO
	{
		public DictionaryKey(IFlxGraphics g, ExcelFile workbook, TShapeProperties shProp, AnnotationList parentList, TUIRectangle shapeRect, TUIRectangle clipRect, double zoom, TClippingStyle clippingStyle, bool option1, bool option2, bool isProbingOnly)
			: base(g, workbook, shProp, parentList, shapeRect, clipRect, zoom, clippingStyle, option1, option2, isProbingOnly)
		{
		}

		internal static string PostOrder(TShapeProperties shProp)
		{
			// Without shape options there is no text, so an empty string is returned; this method
			// never returns null.
			if (shProp.ShapeOptions == null) return string.Empty;
			string srtf = shProp.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
			if (srtf != null) return srtf;

			srtf = shProp.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
			if (srtf != null) return srtf;

			return string.Empty;
		}

		/// <summary>
		/// Strike through cannot be a font attribute, so we need it returned by reference.
		/// </summary>
		internal static TUIFont ElementMatch(TShapeProperties shProp, out TUITextDecoration fontDecoration)
		{
			if (shProp.ShapeOptions == null)
			{
				fontDecoration = new TUITextDecoration();
				// Without shape options the font falls back to Arial 10 with no decoration.
				return TUIFont.Create("Arial", 10);
			}

			double fontSize = shProp.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
			string fontName = shProp.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
			TUIFontStyle style = TUIFontStyle.Regular;
			// Bold, italic, underline and strikethrough are read as bits 5, 4, 3 and 0 of one
			// flags option.
			if (shProp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) style |= TUIFontStyle.Bold;
			if (shProp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) style |= TUIFontStyle.Italic;

			TUIUnderline underline = TUIUnderline.None;
			if (shProp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3))
				underline = TUIUnderline.Single;


			TUIStrikeout strikethrough = TUIStrikeout.None;
			if (shProp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0))
				strikethrough = TUIStrikeout.Single;

			fontDecoration = new TUITextDecoration(underline, strikethrough);
			return ExcelFont.CreateFont(fontName, fontSize, style);
		}

		internal void Substitute7()
		{
			string txt = PostOrder(OpenNoRecall);
			if (txt == null) return;

			// Removing '\n' turns "\r\n" breaks into single '\r' separators, so each pair yields
			// one split.
			txt = txt.Replace("\n", string.Empty);
			string[] lines = txt.Split(new char[] { '\r' });
			if (lines == null || lines.Length == 0) return;

			// A trailing break leaves an empty last entry that is not drawn: "A\rB\r" splits into
			// ["A","B",""], giving max = 2.
			int max = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;
			if (max <= 0) return;

			TUITextDecoration fontDecoration;
			using (TUIFont fnt = ElementMatch(OpenNoRecall, out fontDecoration))
			using (TUIPen pen = MatchTags())
			{
				QueryProtocol.SaveTransform();
				try
				{
					double realLineSpacing = QueryProtocol.FontLinespacing(fnt);
					TUISize[] textSizes = new TUISize[max];
					textSizes[0] = QueryProtocol.MeasureStringEmptyHasHeight(new TTextAndUnicodeInfo(lines[0], TFlxReadingOrder.Context), fnt, null);
					// The first line's height loses one line spacing, and drawing starts at hpos =
					// realLineSpacing, so the first line still lands one spacing down.
					textSizes[0].Height -= realLineSpacing;

					TUISize size = textSizes[0];

					for (int i = 1; i < max; i++)
					{
						textSizes[i] = QueryProtocol.MeasureStringEmptyHasHeight(new TTextAndUnicodeInfo(lines[i], TFlxReadingOrder.Context), fnt, null);
						if (textSizes[i].Width > size.Width) size.Width = textSizes[i].Width;
						size.Height += textSizes[i].Height;
					}

					// Returning here is safe for the transform, because the finally block still
					// resets it.
					if (size.Width <= 0 || size.Height <= 0 || StreamsStream.Width <= 0 || StreamsStream.Height <= 0) return;

					// The scale factors differ per axis, so the text stretches to the rectangle: a
					// 50-wide block in a 200-wide shape gets scaleX = 4.
					double scaleX = StreamsStream.Width / size.Width;
					double scaleY = StreamsStream.Height / size.Height;

					QueryProtocol.Scale(scaleX, scaleY);

					// The rectangle's Left and Top are divided by the scale so the brush area
					// lines up in the scaled coordinate space.
					using (TUIBrush br = MINMAXINFO.TestSerialize2(QueryProtocol, ThisCall, new TUIRectangle(StreamsStream.Left / scaleX, StreamsStream.Top / scaleY, size.Width, size.Height), OpenNoRecall, SZARRAY, BeforeRequest, false, MyThing.LastPrimitive))
					{
						double hpos = realLineSpacing;
						for (int i = 0; i < max; i++)
						{
							hpos += textSizes[i].Height;
							// Each line is centred: a 30-wide line in a 50-wide block starts 10
							// units in.
							double xpos = (size.Width - textSizes[i].Width) / 2f;
							double x = StreamsStream.Left / scaleX + xpos;
							QueryProtocol.DrawString(new TTextAndUnicodeInfo(lines[i], TFlxReadingOrder.Context), fnt, fontDecoration, pen, br,
								ref x, StreamsStream.Top / scaleY + hpos,
								false, textSizes[i].Width, null);
						}
					}
				}
				finally
				{
					QueryProtocol.ResetTransform();
				}
			}
		}

	}
}
