using System;
using System.Drawing;
#if (WPF)
using FlexCel.Render.DrawingConstants;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
#endif

namespace FlexCel.Render
{
    internal class Type1Point3 : Core.CustomProfile2
    {
		readonly System.Xml.XmlWriter Writer;
		readonly Core.TUIInfo UIInfo;
		double LastY;
		readonly Core.TUIFont DefaultFont;
		readonly Core.TUITextDecoration DefaultDecoration;		
		readonly Core.TUIPen TextPen;
		readonly Core.TUIBrush DefaultBrush;
		readonly Core.TFlxReadingOrder ReadingOrder;
		readonly double DefaultY;
		readonly Action<string, Core.TUIFont, Core.TUITextDecoration, Core.TUIPen, Core.TUIBrush, Core.TFlxReadingOrder, double, double> WriteText;
		readonly Func<Core.TUIFont, double> GetFontOffset;

		public Type1Point3(System.Xml.XmlWriter writer, Core.TUIInfo uiInfo, double lastY, Core.TUIFont defaultFont, Core.TUITextDecoration defaultDecoration, Core.TUIPen textPen, Core.TUIBrush defaultBrush, Core.TFlxReadingOrder readingOrder, double defaultY, Action<string, Core.TUIFont, Core.TUITextDecoration, Core.TUIPen, Core.TUIBrush, Core.TFlxReadingOrder, double, double> writeText, Func<Core.TUIFont, double> getFontOffset)
		{
			Writer = writer;
			UIInfo = uiInfo;
            LastY = lastY;
			DefaultFont = defaultFont;
			DefaultDecoration = defaultDecoration;
			TextPen = textPen;
			DefaultBrush = defaultBrush;
			ReadingOrder = readingOrder;
			DefaultY = defaultY;
			WriteText = writeText;
			GetFontOffset = getFontOffset;
		}


		public void WriteToken(string text, Core.TFlxFont font)
		{
			Writer.WriteStartElement("tspan");

            if (font == null)
            {
                WriteText(text, DefaultFont, DefaultDecoration, TextPen, DefaultBrush, ReadingOrder, DefaultY, LastY);
                LastY = DefaultY;
            }
            else
            {
                Core.TUIFont uiFont = UIInfo.GetUIFont(font);
                Core.TUITextDecoration decoration = UIInfo.GetUITextDecoration(font);
                using (Core.TUIBrush brush = Core.TUISolidBrush.Create(UIInfo.GetUIColor(font.Color)))
                {
                    double y = UIInfo.GetY(uiFont, font.Style) - GetFontOffset(uiFont);

                    WriteText(text, uiFont, decoration, TextPen, brush, ReadingOrder, y, LastY);

                    LastY = y;
                }
            }

			Writer.WriteEndElement();
		}

    }

}
