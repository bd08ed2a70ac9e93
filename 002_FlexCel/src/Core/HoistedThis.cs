using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class HoistedThis: TypeRankPair
	{
		internal HoistedThis(SortHelpers parameters, ArrayWrapper range): base(parameters, range){}

		/// <summary>
		/// Log-gamma as a worksheet function; zero or a negative argument gives #NUM.
		/// </summary>
		protected override object GetMethodSpec(double x, bool v3)
		{ 
			if (x <= 0) return TFlxFormulaErrorValue.ErrNum;
			return Schedule.AsJson(x);
		}
	}
}
