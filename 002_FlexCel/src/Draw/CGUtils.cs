/*
 * Helpers that set up flipped, DPI-scaled CoreGraphics coordinates, turn TUIColor into CG color
 * values and draw images in flipped contexts. PushUnits and FlipContext save the graphics state
 * without restoring it, so each call needs a matching RestoreState.
 */
using System;
using CoreGraphics;
using FlexCel.Core;

namespace FlexCel.Draw
{
    static class CGUtils
    {
        public static void PushUnits(CGContext Ctx, nfloat hReal, double Dpi)
        {
            Ctx.SaveState();
            Ctx.TranslateCTM(0, hReal);
            // At 144 dpi the scale is 2 and -2, so one point covers two device units and y grows
            // downward from the top set by hReal.
            Ctx.ScaleCTM((nfloat)(Dpi / 72), (nfloat)(-Dpi / 72));
        }

        public static void FlipContext(CGContext Ctx, nfloat hReal)
        {
            Ctx.SaveState();
            Ctx.TranslateCTM(0, hReal);
            Ctx.ScaleCTM(1F, -1);
        }

        public static nfloat[] GetColor(TUIColor aColor)
        {
            return new nfloat[] { (nfloat)aColor.Rd(), (nfloat)aColor.Gd(), (nfloat)aColor.Bd(), aColor.A / 255F };
        }

        public static CGColor CreateColor(TUIColor aColor)
        {
            return new CGColor((nfloat)aColor.Rd(), (nfloat)aColor.Gd(), (nfloat)aColor.Bd(), aColor.A / 255F);
        }


        public static void DrawAndFlipImg(CGContext Canvas, TUIRectangle destRect, CGImage img)
        {
            Canvas.SaveState();
            CGAffineTransform ctm = Canvas.GetCTM();

            //flip rectangle
            Canvas.TranslateCTM((nfloat)0, ctm.y0);
            Canvas.ScaleCTM((nfloat)1.0, (nfloat)-1.0);

            TUIRectangle dr = destRect;

            // With ctm.y0 500, Y 100 and Height 50, the image is drawn at Y 400 with Height -50.
            dr.Y = (double)ctm.y0 - dr.Y;
            dr.Height = -dr.Height;

            Canvas.DrawImage(dr, img);
            Canvas.RestoreState();
        }
    }
}
