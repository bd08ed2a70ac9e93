namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;

	/// <summary>
	/// Implements the COUPDAYS function: the days in the coupon period that contains the settlement date.
	/// </summary>
	public class CoupDaysImpl : BaseCouponImpl
	{
		/// <summary>
		/// Creates an instance of the COUPDAYS Function.
		/// </summary>
		public CoupDaysImpl()
			: base("COUPDAYS")
		{
		}

		/// <summary>
		/// Calculates the function for the coupon period of the settlement.
		/// </summary>
		internal override object Calc(TUdfEventArgs arguments, TCouponPeriod period)
		{
			return DaysInPeriod(period);
		}
	}
}
