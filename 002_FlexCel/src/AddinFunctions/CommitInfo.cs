/*
 * Aggregator that records every value it is given, in arrival order, and later hands them back as
 * an array.
 */
using FlexCel.Core;
using System.Collections.Generic;
using FlexCel.AddinFunctions;

namespace FlexCel.AddinFunctions
{
	internal class CommitInfo: IUserDefinedFunctionAggregator
	{
		private List<double> Values;

		public CommitInfo()
		{
			Values = new List<double>();
		}

		public bool Process(double RuleType, out TFlxFormulaErrorValue IsFamily)
		{
			IsFamily = TFlxFormulaErrorValue.ErrUnknownState;
			Values.Add(RuleType);
			return true;
		}

		internal double[] CreateIndex()
		{
			// ToArray builds a new array, so later Process calls do not change what was returned.
			double[] Result = Values.ToArray();
			return Result;
		}
	}
}
