namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;

	/// <summary>
	/// Implements the COUPNUM function: the number of coupons payable between the settlement date and maturity.
	/// </summary>
	public class CoupNumImpl : BaseCouponImpl
	{
		/// <summary>
		/// Creates an instance of the COUPNUM Function.
		/// </summary>
		public CoupNumImpl()
			: base("COUPNUM")
		{
		}

		/// <summary>
		/// Calculates the function for the coupon period of the settlement.
		/// </summary>
		internal override object Calc(TUdfEventArgs arguments, TCouponPeriod period)
		{
			return (double)period.Count;
		}
	}
}
