namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;

	/// <summary>
	/// Implements the COUPPCD function: the coupon date on or before the settlement date.
	/// </summary>
	public class CoupPCDImpl : BaseCouponImpl
	{
		/// <summary>
		/// Creates an instance of the COUPPCD Function.
		/// </summary>
		public CoupPCDImpl()
			: base("COUPPCD")
		{
		}

		/// <summary>
		/// Calculates the function for the coupon period of the settlement.
		/// </summary>
		internal override object Calc(TUdfEventArgs arguments, TCouponPeriod period)
		{
			return ToSerial(arguments.Xls, period.Previous);
		}
	}
}
