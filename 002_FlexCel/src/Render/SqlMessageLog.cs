using System;
using FlexCel.Core;

#if (WPF)
using FSBrush = System.Windows.Media.Brush;
using FSRectangle = System.Windows.Rect;
using FSPointF = System.Windows.Point;
using FSSizeF = System.Windows.Size;
using FSPen = System.Windows.Media.Pen;
using FSFont = System.Windows.FontFamily;
using FSFontStyle = System.Double;
#else
using FSBrush = System.Drawing.Brush;
using FSRectangle = System.Drawing.RectangleF;
using FSPointF = System.Drawing.PointF;
using FSSizeF = System.Drawing.SizeF;
using FSPen = System.Drawing.Pen;
using FSFont = System.Drawing.Font;
using FSFontStyle = System.Drawing.FontStyle;
#endif

namespace FlexCel.Render
{
    internal class SqlMessageLog : TeamsSample
    {
        public SqlMessageLog(OrderStatus LessSource, ExcelFile Configurates, TShapeProperties FileName, LogHost UseConfigLocal, TUIRectangle Decimal1, TUIRectangle LineStrings, double ArgumentTypes, TClippingStyle ReflectedType, bool JumpOrigins, bool TimeMillis, bool Transition)
			: base(LessSource, Configurates, FileName, UseConfigLocal, Decimal1, LineStrings, ArgumentTypes, ReflectedType, JumpOrigins, TimeMillis, Transition) {}
 

        internal static string CastToInt(TShapeProperties StringProperty)
        {
            if (StringProperty.ShapeOptions == null) return String.Empty;

            string Text = StringProperty.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            if (Text != null) return Text;

            Text = StringProperty.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF , null);
            if (Text != null) return Text;

            return String.Empty;
        }

        internal static TUIFont CalendarExists(TShapeProperties SpaMassage, out TUITextDecoration ColumnType)
        {
            if (SpaMassage.ShapeOptions == null)
            {
                ColumnType = new TUITextDecoration();
                return TUIFont.Create("Arial", 10D);

            }
            double FSSize = SpaMassage.ShapeOptions.As1616(TShapeOption.gtextSize, 36D);
            string FSName = SpaMassage.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");

            TUIFontStyle FS = TUIFontStyle.Regular;
            if (SpaMassage.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5))
                FS |= TUIFontStyle.Bold;
            if (SpaMassage.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4))
                FS |= TUIFontStyle.Italic;


            TUIUnderline U = TUIUnderline.None;
            if (SpaMassage.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3))
                U = TUIUnderline.Single;

            TUIStrikeout S = TUIStrikeout.None;
            if (SpaMassage.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0))
                S = TUIStrikeout.Single;
            
            ColumnType = new TUITextDecoration(U, S);

            return ExcelFont.CreateFont(FSName, FSSize, FS);
        }

		internal void WriteAttribute()
        {
            string HP = CastToInt(BodyExpression);
            if (HP == null) return;
            HP = HP.Replace("\n", String.Empty);

            string[] Text = HP.Split('\r');
            if (Text == null || Text.Length == 0) return;

            int Texts = Text[Text.Length - 1].Length == 0 ? (Text.Length - 1) : Text.Length;
            if (Texts <= 0) return;


            TUITextDecoration Decoration;
            using (TUIFont Font = CalendarExists(BodyExpression, out Decoration))
            using (TUIPen Pen = TestDbMetadata())
            {
                IMPLICIT.GetHeaderBytes();

                try
                {
                    double HeightOffs = IMPLICIT.ReplaceWith(Font);

                    TUISize[] TextSize = new TUISize[Texts];
                    TextSize[0] = IMPLICIT.IsDigit2(new NodeType((TRichString)Text[0], TFlxReadingOrder.Context), Font, null);
                    TextSize[0].Height -= HeightOffs;

                    TUISize Total = TextSize[0];
                    for (int i = 1; i < Texts; i++)
                    {
                        TextSize[i] = IMPLICIT.IsDigit2(new NodeType((TRichString)Text[i], TFlxReadingOrder.Context), Font, null);
                        if (TextSize[i].Width > Total.Width) Total.Width = TextSize[i].Width;
                        Total.Height += TextSize[i].Height;
                    }

                    if (Total.Width <= 0 || Total.Height <= 0 || FakeDnsIpsCmd.Width <= 0 || FakeDnsIpsCmd.Height <= 0) return;

                    double xFactor, yFactor;
                    xFactor = FakeDnsIpsCmd.Width / Total.Width;
                    yFactor = FakeDnsIpsCmd.Height / Total.Height;

                    IMPLICIT.SafeGetTypes(xFactor, yFactor);

                    using (TUIBrush FontBrush = ToResult(IMPLICIT, TimeRange, new TUIRectangle(FakeDnsIpsCmd.Left / xFactor, FakeDnsIpsCmd.Top / yFactor, Total.Width, Total.Height), BodyExpression, WholeDocument, Vruler, false, ViewModel5.NullLogger))
                    {
                        double CurTop = HeightOffs;

                        for (int i = 0; i < Texts; i++)
                        {
                            CurTop += TextSize[i].Height;

                            double OffsetHor = (Total.Width - TextSize[i].Width) / 2;
                            double CurLeft = (FakeDnsIpsCmd.Left) / xFactor + OffsetHor;

                            IMPLICIT.VisitRepeat(new NodeType((TRichString)Text[i], TFlxReadingOrder.Context), Font, Decoration, Pen, FontBrush, ref CurLeft, (FakeDnsIpsCmd.Top) / yFactor + CurTop, false, TextSize[i].Width, null);
                        }
                    }
                }
                finally
                {
                    IMPLICIT.UpdateUserName();
                }
            }
        }
    }
}
