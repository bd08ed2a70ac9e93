namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;

	/// <summary>
	/// Implements the DURATION function (the Macaulay duration of a security that pays periodic
	/// interest, with a par value of 100) and the MDURATION function (the modified duration).
	/// </summary>
	public class DurationImpl : TUserDefinedFunction
	{
		private readonly bool Modified;

		#region IAddinFunction Members
		/// <summary>
		/// Creates an instance of the DURATION Function, or of the MDURATION Function when
		/// <paramref name="modified"/> is true.
		/// </summary>
		public DurationImpl(bool modified)
			: base(modified ? "MDURATION" : "DURATION")
		{
			Modified = modified;
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the DURATION or MDURATION function.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, -1, out error)) return error;
			if (parameters.Length < 5 || parameters.Length > 6) return TFlxFormulaErrorValue.ErrValue;

			double coupon;
			double yld;
			if (!TryGetDouble(arguments.Xls, parameters[2], out coupon, out error)) return error;
			if (!TryGetDouble(arguments.Xls, parameters[3], out yld, out error)) return error;

			BaseCouponImpl.TCouponPeriod period;
			object err = BaseCouponImpl.ReadPeriod(arguments.Xls, parameters, 0, 1, 4, 5, out period);
			if (err != null) return err;
			if (coupon < 0 || yld < 0) return TFlxFormulaErrorValue.ErrNum;

			int frequency = period.Frequency;
			// Periods from the settlement to the next coupon, less one: -0.5 when the settlement is
			// halfway through its coupon period, 0 when it is on a coupon date.
			double offset = BaseCouponImpl.DaysAfterSettlement(period) / BaseCouponImpl.DaysInPeriod(period) - 1;
			double cashFlow = coupon * 100 / frequency;
			double discount = 1 + yld / frequency;

			// Each payment weighted by the time until it is paid, over the price.
			double weighted = 0;
			double price = 0;
			for (int t = 1; t <= period.Count; t++)
			{
				double payment = t == period.Count ? cashFlow + 100 : cashFlow;
				double value = payment / Math.Pow(discount, t + offset);
				weighted += (t + offset) * value;
				price += value;
			}

			double duration = weighted / price / frequency;
			if (Modified) duration /= discount;
			return duration;
		}
		#endregion
	}
}
