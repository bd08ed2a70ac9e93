using System;
#if (MONOTOUCH)
using PointF = MonoTouch.CoreGraphics.CGPoint;
using RectangleF = MonoTouch.CoreGraphics.CGRect;
#elif (MONOANDROID)
using PointF = Android.Graphics.PointF;
using RectangleF = Android.Graphics.RectF;
#else
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
#endif

namespace FlexCel.Core
{
    internal class TypedValue: SeatType
    {
        private readonly double Excel9xResult;

        internal TypedValue(Model7 FSNormalize, int CanTransform, double WriteState)
            :base (FSNormalize, CanTransform)
        {
            Excel9xResult = WriteState;
        }

        internal override bool GetAllValues(object TomorrowLower, ref int EntryPoint)
        {
            if (TomorrowLower is double) {EntryPoint = Excel9xResult.CompareTo((double)TomorrowLower); return true;}
            return false;
        }

        internal override bool AddRows(object AccountKey)
        {
            if (AccountKey is double)
            {
                if ((double) AccountKey == Excel9xResult) return true;
            }
            else
            {
                double val = 0;
                if (ActionCallBase.ConvertToArray(ExplainPlan.ResolveForIL(AccountKey), System.Globalization.CultureInfo.CurrentCulture, out val) && val == Excel9xResult) return true;
            }
            return false;
        }
    }
}
