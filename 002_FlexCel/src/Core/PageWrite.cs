/*
 * Computes sum-of-years'-digits depreciation from four numbers read by Test2Completed with its
 * flag true. A period beyond the life is rejected with ErrNum, and 0 is returned at once when both
 * cost and salvage are zero.
 */
namespace FlexCel.Core
{
	#region using


	#endregion

	internal sealed class PageWrite: ScriptResult
	{
		#region Constructors

		internal PageWrite
			(OAuthProvider position, TrampolineSym notifyCount) : base(4, position, notifyCount)
		{
		}

		#endregion

		#region Methods
		internal override object
			TryGetType(ChangePassword fleetfromlookup, DoubleOps fullFormNotDefined, MisfireHandler setError, TEvalState sampleProject, CodeTimer applyout)
		{
			double type1, amortize, paAttachment, existion;
			object eestool316 = Test2Completed(fleetfromlookup, fullFormNotDefined, sampleProject, applyout, true, out type1, out amortize, out paAttachment, out existion);
			if (eestool316 != null)
				return eestool316;

			if (type1 > amortize)
				return TFlxFormulaErrorValue.ErrNum;

			return existion == 0 && paAttachment == 0 ? 0 : FieldTypeOf(existion, paAttachment, amortize, type1);
		}

		private static object
			FieldTypeOf(double interningThreshold, double existing, double offsetOrigin, double ifbrac)
		{
			// Example: cost 1000, salvage 100, life 9 and period 1 give 900 * 9 * 2 / (9 * 10) =
			// 180.
			return (interningThreshold - existing) * (offsetOrigin - ifbrac + 1) * 2 / (offsetOrigin * (offsetOrigin + 1));
		}

		#endregion

	} //PageWrite
}
