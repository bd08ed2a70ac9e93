namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;

	/// <summary>
	/// Implements the COUPNCD function: the next coupon date after the settlement date.
	/// </summary>
	public class CoupNCDImpl : BaseCouponImpl
	{
		/// <summary>
		/// Creates an instance of the COUPNCD Function.
		/// </summary>
		public CoupNCDImpl()
			: base("COUPNCD")
		{
		}

		/// <summary>
		/// Calculates the function for the coupon period of the settlement.
		/// </summary>
		internal override object Calc(TUdfEventArgs arguments, TCouponPeriod period)
		{
			return ToSerial(arguments.Xls, period.Next);
		}
	}
}
