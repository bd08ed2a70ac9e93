/*
 * Computes double-declining-balance depreciation. When there are more than four arguments, an
 * optional factor is read first; it defaults to 2 and must be above 0. Test2Completed then
 * supplies the four main numbers, which are checked before TestFeeze works out the period's
 * amount.
 */
namespace FlexCel.Core
{
	#region using

	using System;
	#endregion

	internal sealed class V2Loader: ScriptResult
	{
		#region Constructors

		internal V2Loader
			(int authorCountry, OAuthProvider dependencies, TrampolineSym updateShadow) : base(authorCountry, dependencies, updateShadow)
		{
		}

		#endregion

		#region Methods
		internal override object
			TryGetType(ChangePassword methodAllowsNull, DoubleOps fullFormNotDefined, MisfireHandler setError, TEvalState sampleProject, CodeTimer conferenceId)
		{
			double type1, originalAttachment, paAttachment, existion;

			double ietype = 2;

			if (OldParameter > 4)
			{
				object ietype99 = methodAllowsNull.Reshow(fullFormNotDefined, sampleProject, conferenceId);
				if (ietype99 is TFlxFormulaErrorValue)
					return (TFlxFormulaErrorValue)ietype99;

				if (!NotFound.LookupPrefix(ietype99, out ietype, fullFormNotDefined.TableName))
					return TFlxFormulaErrorValue.ErrValue;

				if (ietype <= 0)
					return TFlxFormulaErrorValue.ErrNum;
			}

			object errorResult = Test2Completed
				(methodAllowsNull, fullFormNotDefined, sampleProject, conferenceId, true, out type1, out originalAttachment, out paAttachment, out existion);
			if (errorResult != null)
				return errorResult;

			if (existion < 0)
				return TFlxFormulaErrorValue.ErrNum;

			if (type1 > originalAttachment)
				return TFlxFormulaErrorValue.ErrNum;

			if (existion == 0)
				return 0;

			return TestFeeze(existion, paAttachment, originalAttachment, type1, ietype);
		}

		private static object
			TestFeeze(double cost, double salvage, double life, double period, double factor)
		{
			double d1 = cost - salvage;
			// Lives under 2 take the whole depreciable amount, and a life of exactly 2 puts it all
			// in the first period.
			if (life < 2)
				return d1;

			if (life == 2)
			{
				if (period > 1)
					return 0;
				else
					return d1;
			}

			if (period <= 1)
				return System.Math.Min(cost * factor / life, d1);

			double ys = (life - factor)/life;
			// Example: cost 1000, salvage 100, life 5, factor 2 and period 2 give ys 0.6 and d =
			// 400 * 0.6 = 240. Then deln = -260, so the result stays 240.
			double d = factor * cost / life * System.Math.Pow(ys, period - 1);
			// deln is how far the book value after this period would fall below salvage, and that
			// excess is taken off.
			double deln = -cost * System.Math.Pow(ys, period) + salvage;
			if (deln > 0)
				d -= deln;
			return d >= 0 ? d : (object)0;
		}
		#endregion

	} //class V2Loader
}
