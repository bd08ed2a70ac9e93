namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;

	/// <summary>
	/// Implements the COUPDAYSNC function: the days from the settlement date to the next coupon date.
	/// </summary>
	public class CoupDaysNCImpl : BaseCouponImpl
	{
		/// <summary>
		/// Creates an instance of the COUPDAYSNC Function.
		/// </summary>
		public CoupDaysNCImpl()
			: base("COUPDAYSNC")
		{
		}

		/// <summary>
		/// Calculates the function for the coupon period of the settlement.
		/// </summary>
		internal override object Calc(TUdfEventArgs arguments, TCouponPeriod period)
		{
			return DaysAfterSettlement(period);
		}
	}
}
