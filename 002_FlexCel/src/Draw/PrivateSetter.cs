/*
 * Helpers that prepare CoreGraphics contexts for a top-left origin with y growing downward. They
 * also turn TUIColor values into CoreGraphics color components, and draw images under a
 * temporarily flipped transform.
 */
using System;
using FlexCel.Core;
using FlexCel.Drawing;
using FlexCel.Render;

using CoreGraphics;

namespace FlexCel.Draw
{
    //utility functions.
    internal static class PrivateSetter
    {
        #region Get Attributes
        public static void EscapeTypeName(CGContext SomeField2, nfloat Sensitive, double PreviousLine)
        {
            SomeField2.SaveState();
            SomeField2.TranslateCTM(0,Sensitive);
            // This moves the origin to the bottom edge and flips y, with a uniform scale of
            // PreviousLine/72. For example, 144 gives a factor of 2, so a point at y=10 maps to
            // Sensitive - 20.
            SomeField2.ScaleCTM((nfloat)(PreviousLine / 72), -(nfloat)(PreviousLine / 72));
        }

        public static void Parses(CGContext FilteredItems, nfloat IsStarted)
        {
            FilteredItems.SaveState();
            FilteredItems.TranslateCTM(0,IsStarted);
            FilteredItems.ScaleCTM(1, -1);
        }

        public static nfloat[] PEVerify(TUIColor DocumentSize)
        {
            // The fourth component is A divided by 255, so 255 becomes 1 and 128 about 0.502.
            return new nfloat[]{(nfloat)DocumentSize.TestIdMember(), (nfloat)DocumentSize.FindProcedure(), (nfloat)DocumentSize.EndFile(), (nfloat)DocumentSize.A / 255f};
        }

        public static CGColor IsApplicable(TUIColor OrderDetails)
        {
            return new CoreGraphics.CGColor((nfloat)OrderDetails.TestIdMember(), (nfloat)OrderDetails.FindProcedure(), (nfloat)OrderDetails.EndFile(), (nfloat)OrderDetails.A / 255f);
        }
        #endregion
        #region Images
        public static void ConvertCall(CGContext HasFields, TUIRectangle MovementType, CGImage IsSentinel)
        {
            HasFields.SaveState();

            CGAffineTransform ctm = HasFields.GetCTM();
            HasFields.TranslateCTM(0, ctm.y0);
            HasFields.ScaleCTM(1f, -1f);

            TUIRectangle destRect = MovementType;
            // The rectangle is mirrored about ctm.y0 to match the flip: with y0 = 500, Y = 100 and
            // Height = 50 it becomes Y = 400 and Height = -50.
            destRect.Y = ((double)ctm.y0) - destRect.Y;
            destRect.Height = -destRect.Height;

            HasFields.DrawImage((CGRect)destRect, IsSentinel);

            // Pops the state saved at the start, so the caller's transform comes back unchanged.
            HasFields.RestoreState();
        }
        #endregion
    }
}
