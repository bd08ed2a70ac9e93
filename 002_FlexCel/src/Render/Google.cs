/*
 * Lays a shape's text out so it is stretched to fill the shape's rectangle. Redden fetches the
 * text, and TryGetHeader supplies the font and decoration. GetLines3 splits and measures the
 * lines, scales TheModel so the block fills GetPointer, and hands each centered line to
 * TheModel.Project.
 */
namespace FlexCel.Render
{
	#region Using Directives
	using System;
	using FlexCel.Core;
	#endregion //Using Directives

	internal class Google : Convertible
	{
		#region Variables
		#endregion //Variables

		#region Constructors
		public Google(LocalBinding binding, ExcelFile workbook, TShapeProperties shapeProps, FromDouble converter, TUIRectangle coords, double value, TClippingStyle clipping)
			: base(binding, workbook, shapeProps, converter, coords, value, clipping)
		{
		}
		#endregion //Constructors

		#region Private Methods
		#endregion //Private Methods
		
		#region Internal Methods
		/// <summary>
		/// Tries gtextUNICODE, then gtextRTF; never returns null.
		/// </summary>
		internal static string Redden(TShapeProperties shapeProps)
		{
			if (shapeProps.ShapeOptions == null) return string.Empty;

			string val = shapeProps.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
			if (val != null) return val;

			val = shapeProps.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
			if (val != null) return val;
			return string.Empty;
		}

		internal static TUIFont TryGetHeader(TShapeProperties shapeProps, out TUITextDecoration decoration)
		{
			// Without options the font is Arial 10 with a default decoration. Otherwise size
			// defaults to 36 and name to Arial, and the third AsBool argument picks the
			// gtextFStrikethrough flag: 5 bold, 4 italic, 3 underline, 0 strikeout.
			if (shapeProps.ShapeOptions == null) {decoration = new TUITextDecoration(); return TUIFont.Create("Arial", 10);}

			double size = shapeProps.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
			string font = shapeProps.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
			TUIFontStyle fontStyle = TUIFontStyle.Regular;

			if (shapeProps.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5))
				fontStyle |= TUIFontStyle.Bold;
			if (shapeProps.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4))
				fontStyle |= TUIFontStyle.Italic;

			TUIUnderline underline = TUIUnderline.None;
			if (shapeProps.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3))
				underline = TUIUnderline.Single;

			TUIStrikeout strikeout = TUIStrikeout.None;
			if (shapeProps.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0))
				strikeout = TUIStrikeout.Single;

			decoration = new TUITextDecoration(underline, strikeout);
			return ExcelFont.CreateFont(font, size, fontStyle);
		}

		internal void GetLines3()
		{
			string text = Redden(BReserved);
			if (text == null) return;

			// A trailing empty piece is not counted as a line: "AB\rC\r" gives 2 lines, and an
			// empty text gives 0 and returns.
			text = text.Replace("\n", string.Empty);
			string[] lines = text.Split('\r');
			if (lines == null || lines.Length == 0) return;

			int lineCount = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;
			if (lineCount <= 0) return;

			TUITextDecoration decoration;
			using (TUIFont font = TryGetHeader(BReserved, out decoration))
			{
				using (TUIPen pen = HandleRequests())
				{
					TheModel.AddAttribute();
					// ImportLessFile in the finally runs after AddAttribute even on the early
					// return below.
					try
					{
						double fontOffset = TheModel.GetRecordCount(font);
						TUISize[] sizes = new TUISize[lineCount];
						sizes[0] = TheModel.VisitMember(new NumberExpr((TRichString)lines[0], TFlxReadingOrder.Context), font, null);
						// y later starts at fontOffset, so with offset 3 and height 12 the first
						// line gets 9 and still ends at y 12.
						sizes[0].Height -= fontOffset;

						TUISize total = sizes[0];
						for (int i = 1; i < lineCount; i++)
						{
							sizes[i] = TheModel.VisitMember(new NumberExpr((TRichString)lines[i], TFlxReadingOrder.Context), font, null);
							if (sizes[i].Width > total.Width) total.Width = sizes[i].Width;
							total.Height += sizes[i].Height;
						}

						if (total.Width <= 0 || total.Height <= 0 || GetPointer.Width <= 0 || GetPointer.Height <= 0) return;

						// Uneven scaling makes the block fill GetPointer exactly, and positions
						// are divided by the scale. A 100x25 block in a 200x50 rectangle gives 2
						// and 2, and a Left of 10 becomes 5.
						double scaleX = GetPointer.Width / total.Width;
						double scaleY = GetPointer.Height / total.Height;
						TheModel.TestInstance(scaleX, scaleY);

						using (TUIBrush brush = NoQuery(TheModel, NextStepId, new TUIRectangle(GetPointer.Left / scaleX, GetPointer.Top / scaleY, total.Width, total.Height), BReserved, InnerRegister, FHasEH, false, ThingService.HalfDown))
						{
							double y = fontOffset;
							for (int i = 0; i < lineCount; i++)
							{
								y += sizes[i].Height;
								// Centers each line within the widest line's width.
								double x = GetPointer.Left / scaleX + (total.Width - sizes[i].Width) / 2;
								TheModel.Project(new NumberExpr((TRichString)lines[i], TFlxReadingOrder.Context), font, decoration, pen, brush, ref x, GetPointer.Top / scaleY + y, false, sizes[i].Width, null);
							}
						}
					}
					finally
					{
						TheModel.ImportLessFile();
					}
				}
			}
		}
		#endregion //Internal Methods
	}
}
