/*
 * Sums a series of values, one term for each whole number in a range. MembersBuiltin supplies the
 * six parameters or returns an early result, such as an error. CreateManager then adds the values
 * that OrderDto.SetCache returns for each integer n.
 */
using System;

namespace FlexCel.Core
{

	#region ExpandCssUrls
	internal sealed class ExpandCssUrls: SeatUnassigned
	{
		internal ExpandCssUrls(TParsedTokenKind AParameterList, TFunctionAndCache AFunction): base(AParameterList, AFunction)
		{

		}

		internal override object Evaluate(TParsedTokenList AXArgs, TFormulaCellContext AXColorOut, TRangeAggregator AXDefault, TEvalState AXFuncName, TEvaluationId AXResult)
		{
			double FirstNum;
			double LastNum;
			double FirstPercent;
			double LastPercent;
			double GoalPercent;
			int GoalNum;
			object Result = MembersBuiltin(AXArgs, AXColorOut, AXFuncName, AXResult, out FirstNum, out LastNum, out FirstPercent, out LastPercent, out GoalPercent, out GoalNum);
			if (Result != null)
				return Result;

			return CreateManager(FirstNum, LastNum, FirstPercent, LastPercent, GoalPercent, GoalNum);
		}

		/// <summary>
		/// The range runs from ceil(LastPercent) to floor(GoalPercent). With 1.2 and 3.7, n takes 2
		/// and 3. If the bounds cross, the loop never runs and 0 is returned.
		/// </summary>
		private object CreateManager(double FirstNum, double LastNum, double FirstPercent, double LastPercent, double GoalPercent, int GoalNum)
		{
			int ktot = (int)Math.Ceiling(LastPercent);
			int kfin = (int)Math.Floor(GoalPercent);

			double Total = 0;
			for (int n = ktot; n <= kfin; n++)
			{
				object val = OrderDto.SetCache(FirstNum, n, LastNum, FirstPercent, 0, GoalNum);
				// Any non-double term, such as an error, is returned at once and discards the
				// partial sum.
				if (!(val is double))
					return val;
				Total += (double)val;
			}

			return Total;
		}
	}
	#endregion
}
