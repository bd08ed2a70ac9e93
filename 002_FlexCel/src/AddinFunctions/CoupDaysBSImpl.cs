namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;

	/// <summary>
	/// Implements the COUPDAYBS function: the days from the beginning of the coupon period to the settlement date.
	/// </summary>
	public class CoupDaysBSImpl : BaseCouponImpl
	{
		/// <summary>
		/// Creates an instance of the COUPDAYBS Function.
		/// </summary>
		public CoupDaysBSImpl()
			: base("COUPDAYBS")
		{
		}

		/// <summary>
		/// Calculates the function for the coupon period of the settlement.
		/// </summary>
		internal override object Calc(TUdfEventArgs arguments, TCouponPeriod period)
		{
			return DaysBeforeSettlement(period);
		}
	}
}
