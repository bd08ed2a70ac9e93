using system = System;
using FlexCel.Core;
#if (MONOTOUCH || ANDROID)
using PointF = System.Drawing.PointF;
using SizeF = System.Drawing.SizeF;
using RectangleF = System.Drawing.RectangleF;
using Rectangle = System.Drawing.Rectangle;
#else
#endif

namespace FlexCel.Render
{
    /// <summary>
    /// Represents a key on a multi column index.
    /// </summary>
    internal struct MyControl
    {
        int FP; int Millisec; 

        public MyControl(int Numerator, int MatchIndex)
        {
            this.FP = Numerator;
            this.Millisec = MatchIndex;
        }

        public override bool Equals(object LogOutput)
        {
            if (!(LogOutput is MyControl)) return false;
            return (MyControl)LogOutput == this;
        }

        public override int GetHashCode()
        {
            return InstanceOption.EvaluateTest(new int[] { FP, Millisec });
        }

        public static bool operator ==(MyControl ErrorsCount, MyControl FilterSettings)
        {
            return ErrorsCount.FP == FilterSettings.FP && ErrorsCount.Millisec == FilterSettings.Millisec;
        }

        public static bool operator !=(MyControl ErrorsCount, MyControl FilterSettings)
        {
            return !(ErrorsCount == FilterSettings);
        }
    }
}
