/*
 * Draws a shape's text stretched to fill the shape's rectangle. ServicesFor reads the text from
 * the shape options, using the Unicode entry first and the RTF entry second. CheckToken builds the
 * font from the size, face and style options. WriteTask splits the text into lines and measures
 * each one. It then works out separate horizontal and vertical scale factors so the stacked lines
 * cover WhenToKill, and draws every line centered. TestMod runs before this work and OutputTypes
 * runs after it in a finally block.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class AbstractType: SqlCeDialect
	{
		public AbstractType(LeafCmplx128 DbAccessor, ExcelFile TraceEventType, TShapeProperties EraseSelection, TheBuildMethod Predecessor, TUIRectangle ColumnType, double SearchTerm, TClippingStyle IsNotPublic)
			: base(DbAccessor, TraceEventType, EraseSelection, Predecessor, ColumnType, SearchTerm, IsNotPublic)
		{}

		internal static string ServicesFor(TShapeProperties Streamable)
		{
			// Without shape options there is no text to read, so the empty string is returned.
			if (Streamable.ShapeOptions == null) return string.Empty;

			string res = Streamable.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
			if (res != null) return res;
			res = Streamable.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
			if (res != null) return res;

			return string.Empty;
		}

		internal static TUIFont CheckToken(TShapeProperties CurrentStepIn)
		{
			// Without shape options, a 10-point Arial font is returned.
			if (CurrentStepIn.ShapeOptions == null) return TUIFont.Create("Arial", 10);

			double size = CurrentStepIn.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
			string font = CurrentStepIn.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");

			TUIFontStyle style = TUIFontStyle.Regular;
			// Two different flags of one option value pick bold and italic independently, so both
			// can be set together.
			if (CurrentStepIn.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) style |= TUIFontStyle.Bold;
			if (CurrentStepIn.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) style |= TUIFontStyle.Italic;

			return ExcelFont.CreateFont(font, size, style);
		}

		internal void WriteTask()
		{
			string text = ServicesFor(CaretDisplay);
			if (text == null) return;

			// Dropping \n leaves \r as the only break, so "A\r\nB\r" becomes "A\rB\r" and splits
			// into "A", "B", "".
			text = text.Replace("\n", string.Empty);

			string[] lines = text.Split(new char[]{'\r'});
			if (lines == null || lines.Length <= 0) return;

			// A trailing break gives an empty last element, which is not drawn, so the example
			// above draws two lines. Empty text splits to a single empty element and stops at the
			// next check.
			int lastline = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;  //TextBox and Excel behave differently with empty last lines .

			if (lastline <= 0) return;

			using (TUIFont f = CheckToken(CaretDisplay))
			{
				using (TUIPen p = CountRead())
				{
						ILVariable.TestMod();
						try
						{
							double m = ILVariable.TryRaven(f);

							TUISize[] rect = new TUISize[lastline];
							rect[0] = ILVariable.TcpProxyTest(new Int128((TRichString)lines[0], TFlxReadingOrder.Context), f, null);
							// The bounding box leaves out m. Because accum starts at m below, the
							// first line is still placed at its full height.
							rect[0].Height -= m;
							TUISize boundingRect = rect[0];
							for (int i = 1; i < lastline; i++)
							{
								rect[i] = ILVariable.TcpProxyTest(new Int128((TRichString)lines[i], TFlxReadingOrder.Context), f, null);
								if (rect[i].Width > boundingRect.Width) boundingRect.Width = rect[i].Width;
								boundingRect.Height += rect[i].Height;
							}

							// Any zero or negative size would make a scale factor infinite or
							// meaningless, so nothing is drawn.
							if (boundingRect.Width <= 0 || boundingRect.Height <= 0 || WhenToKill.Width <= 0 || WhenToKill.Height <= 0) return;

							// For example, a 200x100 target with a 50x20 box gives zx 4 and zy 5.
							// Positions below are divided by these factors, so 200/4 by 100/5
							// recovers the box.
							double zx = WhenToKill.Width/boundingRect.Width;
							double zy = WhenToKill.Height/boundingRect.Height;

							ILVariable.AssignValue(zx, zy);
							TUIBrush b = SqlCeDialect.SetContentType(ILVariable, Signers, new TUIRectangle(WhenToKill.Left/zx, WhenToKill.Top/zy, boundingRect.Width, boundingRect.Height), CaretDisplay, SetMemberCall, Breaking, false, ObjectCreator.YammerUserCode);
							try
							{
								double accum = m;
								for (int i = 0; i < lastline; i++)
								{
									accum+=rect[i].Height;
									// This is half the spare width, which centers shorter lines
									// under the widest one.
									double xCenter = (boundingRect.Width - rect[i].Width)/2;

									double x = WhenToKill.Left/zx + xCenter;
									ILVariable.Parses(new Int128((TRichString)lines[i], TFlxReadingOrder.Context), f, p, b, ref x, WhenToKill.Top/zy + accum, false, rect[i].Width, null);
								}
							}
							finally
							{
								// The brush is created inside the scaled section and released
								// before OutputTypes runs.
								if (b != null) ((System.IDisposable)b).Dispose();
							}
						}
							finally
						{
							ILVariable.OutputTypes();
						}
				}
			}
		}


	}
}
