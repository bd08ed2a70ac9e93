using System;
using FlexCel.Render;


namespace FlexCel.Core
{
    internal sealed class RopeTextReader: ZoomBlurEffect
    {
        internal RopeTextReader(DifferentItem2 ParentTreeView, MongoServer PrivateWrite)
            : base(ParentTreeView, PrivateWrite)
        {
        }

        protected override object ForProperty(double Routes, bool CounterName)
        {
			// Computes ln(x + sqrt(x+1)*sqrt(x-1)), the inverse hyperbolic cosine. For x below 1
			// the square root gives NaN, so it is #NUM!.
			if (Routes < 1) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log(Routes + Math.Sqrt(Routes + 1) * Math.Sqrt(Routes - 1));
        }
    }
}
