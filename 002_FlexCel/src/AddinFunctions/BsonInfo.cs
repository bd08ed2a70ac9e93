/*
 * Sums a power series: the constructor fixes the base, starting exponent and exponent step, and
 * each Process call adds its coefficient times base^(start + step * earlier calls). With base 2,
 * start 1, step 1 and coefficients 3 then 4, the sum is 3*2 + 4*4 = 22.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// SERIESSUM
	/// </summary>
	internal class BsonInfo: IUserDefinedFunctionAggregator
	{
		private double GetByOid;
		private double MovableWidth;
		private double JobMgr;
		private double Figures;
		private double IsDistinct;

		public BsonInfo(double ShippingCode, double ColorReference, double BindingCreator)
		{
			GetByOid = ShippingCode;
			MovableWidth = ColorReference;
			JobMgr = BindingCreator;
		}

		#region IUserDefinedFunctionAggregator Members

        public bool Process(double MoveLayerUp, out TFlxFormulaErrorValue CreatedDate)
        {
            CreatedDate = TFlxFormulaErrorValue.ErrNA;

            double Integral = MoveLayerUp * Math.Pow(GetByOid, MovableWidth + IsDistinct * JobMgr);

            // A NaN term, such as a negative base raised to a fractional power, adds nothing
            // instead of turning the whole sum into NaN.
            if (Double.IsNaN(Integral)) Integral = 0;
            
            Figures += Integral;
            IsDistinct++;
            return true;
        }

        public object ItemType
        {
            get
            {
                // With no coefficients processed the result is ErrNA rather than 0.
                if (IsDistinct == 0) return TFlxFormulaErrorValue.ErrNA;
                return Figures;
            }
        }

		#endregion
	}
}
