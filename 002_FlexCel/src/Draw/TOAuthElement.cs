using System;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using FlexCel.Core;

#if (WPF)
using System.Windows.Media;
#endif

#if(COMPACTFRAMEWORK || MONOTOUCH || MONODROID)
using GradientArrayMethod = System.Drawing.Drawing2D.LinearGradientBrush;
#elif(WPF)
using GradientArrayMethod = System.Windows.Media.LinearGradientBrush;
#else
using GradientArrayMethod = System.Drawing.Drawing2D.Blend;
#endif

namespace FlexCel.Draw
{
    internal static class OAuthElement
    {
        private static TUIColor SetShouldRaise(TUIColor CoreOutput, TUIColor CurrentType, double NLogDir)
        {
            return TUIColor.FromArgb((byte)(CoreOutput.R + (CurrentType.R - CoreOutput.R) * NLogDir), (byte)(CoreOutput.G + (CurrentType.G - CoreOutput.G) * NLogDir), (byte)(CoreOutput.B + (CurrentType.B - CoreOutput.B) * NLogDir));
        }


    public static TUIColorBlend Dominates(GradientArrayMethod OutputProp, TUIColor Session, TUIColor LastName)
            {
            TUIColorBlend Result = new TUIColorBlend(Math.Max(OutputProp.Factors.Length, 2));

            double factor = 0;
            double position = 0;

            for (int i = 0; i < Result.Count; i++)
            {
                if (OutputProp.Factors.Length > 1 && i < OutputProp.Factors.Length)
                {
                    factor = OutputProp.Factors[i];
                }

                if (OutputProp.Positions.Length > 1 && i < OutputProp.Positions.Length)
                {
                    position = OutputProp.Positions[i];
                }			

                Result[i] = new TUIGradientStop(position, SetShouldRaise(Session, LastName, factor));
                factor = 1;
                position = 1;
            }

            return Result;
            }
        }

}
namespace FlexCel.Draw
{
    /// <summary>
    /// Creates an image, optionally filled with a background color, that can then be used to paint on.
    /// </summary>
    internal class RgbColor : CapturedKind
    {
        private Bitmap Tagger;
        private Graphics Steppers;

        internal RgbColor(double CurrentValue, TUISmoothingMode Rulers, bool AsOfUtc, TUIInterpolationMode StateStack, TUIColor OldPlan, int PrimitiveValue, int IsFire)
        {
            Tagger = GdipBitmapConstructor.CreateBitmap(PrimitiveValue, IsFire, System.Drawing.Imaging.PixelFormat.Format32bppArgb, CurrentValue, CurrentValue);
            Steppers = Graphics.FromImage(Tagger);

            if (!OldPlan.IsEmpty)
            {
                using (TUIBrush b = TUISolidBrush.Create(OldPlan))
                {
                    Steppers.FillRectangle(((IGdipUIBrush)b).Handle, 0, 0, PrimitiveValue + 1, IsFire + 1);
                }
            }

            Steppers.SmoothingMode = (SmoothingMode)Rulers;
            Steppers.InterpolationMode = (InterpolationMode)StateStack;
            if (AsOfUtc) Steppers.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            Steppers.PageUnit = GraphicsUnit.Point;
        }

        internal override CommandRunner IListRemoveAt()
        {
            return new FoeList(Steppers);
        }

        internal override TUIGraphics TestNone()
        {
            return new TGdipUIGraphics(Steppers, false);
        }

        internal override TUIImage WhenAnyDynamic()
        {
            TUIImage IsBsonObject = new TGdipUIImage(Tagger, true);
            Tagger = null;
            return IsBsonObject;
        }

        internal override TUISmoothingMode HasBounds
        {
            get
            {
                return (TUISmoothingMode)Steppers.SmoothingMode;
            }

            set
            {
                Steppers.SmoothingMode = (SmoothingMode)value;
            }
        }

        protected override void Dispose(bool IsAcquired)
        {
            if (IsAcquired)
            {
                if (Tagger != null)
                    Tagger.Dispose();
                Tagger = null;

                if (Steppers != null)
                    Steppers.Dispose();
                Steppers = null;
            }
            base.Dispose(IsAcquired);
        }
    }
}
