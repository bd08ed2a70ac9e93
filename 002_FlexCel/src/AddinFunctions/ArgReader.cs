/*
 * Collects every value passed to Process, in order, without ever reporting an error, so that
 * GetState can return them all as one array.
 */
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class ArgReader : IUserDefinedFunctionAggregator
	{
		private List<double> enrollees;

		public ArgReader()
		{
			enrollees = new List<double>();
		}

		public bool Process(double x, out FlexCel.Core.TFlxFormulaErrorValue errorValue)
		{
			errorValue = TFlxFormulaErrorValue.ErrNoError;

			enrollees.Add(x);

			return true;
		}

		internal double[] GetState()
		{
			return enrollees.ToArray();
		}
	}
}
