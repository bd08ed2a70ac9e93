/*
 * Collects every number passed to Process in arrival order, with no filtering. Items returns them
 * as a new array, so callers can't change the stored list.
 */
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using FlexCel.XlsAdapter;

#pragma warning disable 1591, 0162

namespace FlexCel.AddinFunctions
{
	internal class TwoController : IUserDefinedFunctionAggregator
	{
		private List<double> values = new List<double>();

		public TwoController()
		{
		}

		public bool Process(double num, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNoError;
			values.Add(num);
			return true;
		}
	
		internal double[] Items()
		{
			return values.ToArray();
		}
	}
}
