/*
 * Computes a present value from the rate, period count, payment, fourth argument and flag read by
 * CheckGeneral, discounting them back over the periods.
 */
namespace FlexCel.Core
{
	#region using

	using System;

	#endregion

	internal sealed class SparkleLink: Settable
	{
		#region Constructors
		internal SparkleLink
			(int truncated, OAuthProvider methodAllowsNull, TrampolineSym fromExtra) : base(truncated, methodAllowsNull, fromExtra)
		{
		}
		#endregion

		#region Methods
		internal override object TryGetType(ChangePassword fleetfromlookup, DoubleOps fullFormNotDefined, MisfireHandler setError, TEvalState sampleProject, CodeTimer conferenceId)
		{
			double oduar, per, fv, type, nevper;
			int negativePreset;
			object errorResult = CheckGeneral(fleetfromlookup, fullFormNotDefined, sampleProject, conferenceId, false, out oduar, out per, out type, out fv, out nevper, out negativePreset);
			if (errorResult != null)
				return errorResult;
			return GetFakeUsers(oduar, type, fv, nevper, negativePreset);
		}

		internal static object
			GetFakeUsers(double rate, double noOfMonthMin1, double paymentPerMonth, double amount, int includeLastPayment)
		{
			// With a zero rate nothing is discounted, so the payments and amount simply add up.
			if (rate == 0)
				return -amount - paymentPerMonth * noOfMonthMin1;

			double ab = 1;

			if (includeLastPayment != 0)
				ab += rate;

			double c = System.Math.Pow((1 + rate), noOfMonthMin1);
			// Example: rate 0.1, two periods, payment 100, amount 0 and flag 0 give c = 1.21 and
			// (-100 * 0.21 / 0.1) / 1.21 ≈ -173.55.
			return (-amount - paymentPerMonth * ab * (c - 1) / rate) / c;
		}
		#endregion

	} //SparkleLink
}
