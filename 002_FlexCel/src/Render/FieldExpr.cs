using System;
#if(WPF)
using System.Windows.Media;
using FlexCel.Core;
using FlexCel.Drawing;
using UColor=FlexCel.Core.TFlxColor;
using PointF=System.Windows.Point;
using RectangleF=System.Windows.Rect;
using Color=System.Windows.Media.Color;
using FlexCel.Axis;
#else
using FlexCel.Core;
using System.Drawing.Drawing2D;
using FlexCel.Drawing;
#if (WINFORMS)
using System.Drawing;
using RectangleF = System.Drawing.RectangleF;
using PointF = System.Drawing.PointF;
using Image = System.Drawing.Image;
using UColor=System.Drawing.Color;
using FlexCel.Axis;
#else //GTK
using Cairo;
using RectangleF=Cairo.Rectangle;
using PointF=Cairo.Point;
using UColor=FlexCel.Core.TFlxColor;
using FlexCel.Axis;
#endif
#endif

namespace FlexCel.Render
{
	///<summary>
	///Draws the text of a text path shape, stretched to fill the shape.
	///</summary>
	internal class FieldExpr: CoreProjection
	{
		public FieldExpr(MainClass aParent, ExcelFile aOwner, TShapeProperties aC, GraphVizEdge aW, TUIRectangle aD, double aAf, TClippingStyle aG)

			: base(aParent, aOwner, aC, aW, aD, aAf, aG)
		{
		}

		internal static string WithCount(TShapeProperties options)
		{
			if (options.ShapeOptions == null)
			{
				return string.Empty;
			}
			string tr = options.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
			if (tr != null) return tr;

			string rtf = options.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
			if (rtf != null) return rtf;

			return string.Empty;
		}

		internal static TUIFont ForUpdate(TShapeProperties options, out TUITextDecoration d)
		{
			if (options.ShapeOptions == null)
			{
				d = default(TUITextDecoration);
				return TUIFont.Create("Arial", 10.0);
			}

			double size = options.ShapeOptions.As1616(TShapeOption.gtextSize, 36.0);
			string name = options.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");


			TUIFontStyle fs = TUIFontStyle.Regular;
			if (options.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) fs |= TUIFontStyle.Bold;
			if (options.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) fs |= TUIFontStyle.Italic;

			TUIUnderline u = TUIUnderline.None;
			if (options.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3)) u = TUIUnderline.Single;

			TUIStrikeout s = TUIStrikeout.None;
			if (options.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0)) s = TUIStrikeout.Single;

			d = new TUITextDecoration(u, s);
			return ExcelFont.CreateFont(name, size, fs);
		}

		internal void GetTypeInfo()
		{
			string tr = WithCount(this.BinaryNull);
			if (tr == null) return;
			// Remove the 0x0A characters
			tr = tr.Replace("\n", string.Empty);
			// Remove the 0x0D character in last position
			string[] parts = tr.Split('\r');

			if (parts == null || parts.Length == 0) return;
			
			int strNum = parts[parts.Length - 1].Length == 0 ? parts.Length - 1: parts.Length;
			if (strNum <= 0) return;

			TUITextDecoration decorations;
			using (TUIFont f = ForUpdate(this.BinaryNull, out decorations))
			using (TUIPen pen = this.HasChild())
			{
				this.EndElement.IsHostInList();
				try
				{
					double minDist = this.EndElement.AddKeyToIndex(f);
					TUISize[] textSize = new TUISize[strNum];
					textSize[0] = this.EndElement.SubtractTest(new CurrentChain(parts[0], TFlxReadingOrder.Context), f, null);
					textSize[0].Height -= minDist;

					TUISize size = textSize[0];
					for (int i = 1; i < strNum; i++)
					{
						textSize[i] = this.EndElement.SubtractTest(new CurrentChain(parts[i], TFlxReadingOrder.Context), f, null);
						if (textSize[i].Width > size.Width) size.Width = textSize[i].Width;
						size.Height += textSize[i].Height;
					}

					if (size.Width <= 0 || size.Height <= 0 || this.LpRebootMsg.Width <= 0 || this.LpRebootMsg.Height <= 0) return;

					double xFactor = this.LpRebootMsg.Width / size.Width;
					double yFactor = this.LpRebootMsg.Height / size.Height;
					this.EndElement.SaveNewValue(xFactor, yFactor);
					
					using (TUIBrush brush = CoreProjection.AppendSelector(this.EndElement, this.TcpPortDefault, new TUIRectangle(this.LpRebootMsg.Left / xFactor, this.LpRebootMsg.Top / yFactor, size.Width, size.Height), this.BinaryNull, this.SystemProperty, this.InSingleQuote, false, Connected.StartVC))
					{
						double y = minDist;
						for (int i = 0; i < strNum; i++)
						{
							y += textSize[i].Height;
							double x = (size.Width - textSize[i].Width) / 2;
							double dx = this.LpRebootMsg.Left / xFactor + x;
							this.EndElement.GetStatusAfter(new CurrentChain(parts[i], TFlxReadingOrder.Context), f, decorations, pen, brush, ref dx, this.LpRebootMsg.Top / yFactor + y, false, textSize[i].Width, null);
						}
						return;
					}
				}
				finally
				{
					this.EndElement.AtMinute();
				}
			}
		}
	}
}
