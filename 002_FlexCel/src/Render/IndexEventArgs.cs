#if MONOMAC
using Color = FlexCel.Core.FlxColor;
#elif (SILVERLIGHT || MAKEPORTABLE || WPF)
using System.Windows.Media;
using System.Windows;
using Image = System.Windows.Controls.Image;
using System.Drawing;
#else
using System.Drawing;
#endif
using FlexCel.Core;

namespace FlexCel.Render
{
    internal sealed class IndexEventArgs
    {
        internal MainClass MonthMap;
        internal TUIRectangle WriteInt;
        internal TUIRectangle RawString;

        internal IndexEventArgs(MainClass g, TUIRectangle bounds, TUIRectangle decoration)
        {
            this.MonthMap = g;
            this.WriteInt = bounds;
            this.RawString = decoration;
        }

        internal TUISize ParseBooleanOr(CurrentChain text, TUIFont font, AdoAdapter options)
        {
            return MonthMap.IsNullable(text, font, options);
        }

        internal bool TestRequired(ULongConstant mirror, ref double x, double width)
        {
            if (mirror != null && mirror.Labeled)
            {
                if (mirror.MoveAllBack)
                    x = this.WriteInt.Left + this.WriteInt.Right - x - width;
                return true;
            }

            return false;
        }

        internal double JumpLine1(ULongConstant primary, ULongConstant secondary, double x, double width)
        {
            if (!TestRequired(primary, ref x, width))
                TestRequired(secondary, ref x, width);

            return x;
        }

        internal bool SetupBase(ULongConstant mirror, ref double y, double height)
        {
            if (mirror != null && !mirror.Labeled)
            {
                if (mirror.MoveAllBack)
                    y = this.WriteInt.Top + this.WriteInt.Bottom - y - height;
                return true;
            }
            return false;
        }

        internal double TestCapacity(ULongConstant primary, ULongConstant secondary, double y, double height)
        {
            if (!SetupBase(primary, ref y, height))
                SetupBase(secondary, ref y, height);

            return y;
        }

        internal void SetVersion(ULongConstant primary, ULongConstant secondary, ref TUIRectangle rect)
        {
            rect.X = JumpLine1(primary, secondary, rect.Left, rect.Width);
            rect.Y = TestCapacity(primary, secondary, rect.Top, rect.Height);
        }

        internal void Warning(ULongConstant primary, ULongConstant secondary, ref TUIRectangle rect, ref double[] xPositions, ref double[] yPositions, ToolControl controls, double factorA, double factorB)
        {
            double oldY = rect.Y;
            rect.Y = TestCapacity(primary, secondary, rect.Y, rect.Height);

            for (int i = 0; i < yPositions.Length; i++)
                yPositions[i] += rect.Y - oldY;

            for (int i = 0; i < xPositions.Length; i++)
                xPositions[i] = JumpLine1(primary, secondary, xPositions[i], controls[i].TheFiles * factorB - controls[i].TestEvent * factorA);

            rect.X = JumpLine1(primary, secondary, rect.X, rect.Width);
        }

        internal void InvokeCallsNth(ULongConstant primary, ULongConstant secondary, TUIBrush brush, TUIRectangle rect)
        {
            MonthMap.EmitBranchable(brush, JumpLine1(primary, secondary, rect.Left, rect.Width), TestCapacity(primary, secondary, rect.Top, rect.Height), rect.Width, rect.Height);
        }

        internal void WriteMembers(ULongConstant primary, ULongConstant secondary, TUIBrush brush, double x, double y, double width, double height)
        {
            MonthMap.EmitBranchable(brush, JumpLine1(primary, secondary, x, width), TestCapacity(primary, secondary, y, height), width, height);
        }

        internal void OnRowChanging(ULongConstant primary, ULongConstant secondary, TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
        {
            MonthMap.CreateColumns(pen, brush, JumpLine1(primary, secondary, x, width), TestCapacity(primary, secondary, y, height), width, height);
        }

        internal void NeedsDummy(ULongConstant primary, ULongConstant secondary, TUIImage image, double x, double y, double width, double height)
        {
            if (image == null) return;
            MonthMap.GetPackages(image, new TUIRectangle(JumpLine1(primary, secondary, x, width), TestCapacity(primary, secondary, y, height), width, height), new TUIRectangle(0, 0, image.Width, image.Height), -1, 0, 65536, 0, TUIColor.Empty, null);
        }

        internal void EvaluateNode(ULongConstant primary, ULongConstant secondary, TUIPen pen, double x1, double y1, double x2, double y2)
        {
            MonthMap.CreateNewType(pen, JumpLine1(primary, secondary, x1, 0), TestCapacity(primary, secondary, y1, 0), JumpLine1(primary, secondary, x2, 0), TestCapacity(primary, secondary, y2, 0));
        }

        internal void LoadDefinition(ULongConstant primary, ULongConstant secondary, TUIPen p, TUIBrush b, TPointF[] points)
        {
            if (primary != null && primary.MoveAllBack || secondary != null && secondary.MoveAllBack)
            {
                TPointF[] temp = new TPointF[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    temp[i] = new TPointF(JumpLine1(primary, secondary, points[i].X, 0), TestCapacity(primary, secondary, points[i].Y, 0));
                }
                points = temp;
            }

            MonthMap.DeepClone(p, b, points);

        }

        internal void GetScanner(ULongConstant primary, ULongConstant secondary, TUIPen p, TUIBrush b, TPointF[] points)
        {
            if (primary != null && primary.MoveAllBack || secondary != null && secondary.MoveAllBack)
            {
                TPointF[] temp = new TPointF[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    temp[i] = new TPointF(JumpLine1(primary, secondary, points[i].X, 0), TestCapacity(primary, secondary, points[i].Y, 0));
                }
                points = temp;
            }

            MonthMap.TestDropDups(p, b, points);
        }

        internal void Absolute(ULongConstant primary, ULongConstant secondary, TUIPen pen, TPointF[] points)
        {
            if (primary != null && primary.MoveAllBack || secondary != null && secondary.MoveAllBack)
            {
                TPointF[] temp = new TPointF[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    temp[i] = new TPointF(JumpLine1(primary, secondary, points[i].X, 0), TestCapacity(primary, secondary, points[i].Y, 0));

                }
                points = temp;
            }

            MonthMap.AsFile(pen, points);
        }
    }
}
