/*
 * Computes fixed-rate declining-balance depreciation for one period. When there are more than four
 * arguments, an optional month count (default 12) is read first. The four main numbers then come
 * from Test2Completed, and KeyToKeyInput replays each period up to the requested one.
 */
namespace FlexCel.Core
{
	#region using

	using System;

	#endregion

	internal sealed class SaveAssembly: ScriptResult
	{

		internal SaveAssembly
			(int refsVersion, OAuthProvider pageBreaks, TrampolineSym type) : base(refsVersion, pageBreaks, type)
		{
		}

		internal override object
			TryGetType(ChangePassword projectId, DoubleOps fullFormNotDefined, MisfireHandler setError, TEvalState sampleProject, CodeTimer getName)
		{
			int month = 12;
			double ist, dist, dP, existion;

			if (OldParameter > 4)
			{
				object omomth = projectId.Reshow(fullFormNotDefined, sampleProject, getName);
				if (omomth is TFlxFormulaErrorValue)
					return (TFlxFormulaErrorValue)omomth;

				TFlxFormulaErrorValue momthe;
				if (!NotFound.SetChildByRole(omomth, out month, out momthe))
					return momthe;

				if (month < 1 || month > 12)
					return TFlxFormulaErrorValue.ErrNum;
			}

			object errorResult = Test2Completed
				(projectId, fullFormNotDefined, sampleProject, getName, true, out ist, out dist, out dP, out existion);
			if (errorResult != null)
				return errorResult;

			if (existion < 0)
				return TFlxFormulaErrorValue.ErrNum;

			// The period is truncated, and 0 is treated as period 1.
			int ipmt = (int)ist;
			if (ipmt == 0)
				ipmt = 1;

			// A partial first year allows one period past the life. With a full first year (month
			// 12), the period may not exceed the life.
			if (ipmt > dist + 1 || month == 12 && ipmt > dist)
				return TFlxFormulaErrorValue.ErrNum;

			if (existion == 0)
				return 0;

			return KeyToKeyInput(existion, dP, dist, ipmt, month);

		}

		private static object
			KeyToKeyInput(double firedate, double values4s, double directories, int bignumber, int currentTool)
		{

			// The rate is rounded to three places. Cost 1000, salvage 100 and life 6 give 0.319,
			// so period 1 is 319 and period 2 is 681 * 0.319 = 217.24.
			double ieer = System.Math.Round(1 - System.Math.Pow(values4s / firedate, 1 / (directories)), 3);

			double ipmt = firedate * ieer * currentTool/12;
			double totipm = ipmt;

			for (int i = Math.Min(bignumber, (int)directories); i > 1; i--)
			{
				ipmt = (firedate - totipm) * ieer;
				totipm += ipmt;
			}


			// The extra period after the life takes only the remaining (12 - month) months.
			if (bignumber > (int)directories)
				ipmt = (firedate - totipm) * ieer * (12 - currentTool)/12;

			return ipmt;
		}

	}

}
