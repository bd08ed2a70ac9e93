/*
 * Records every value handed to Process in arrival order without ever flagging an error or
 * stopping, so FindCandidates can later return them all as an array.
 */
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	class DummySource: IUserDefinedFunctionAggregator
	{
		readonly List<double> Variable;
		public DummySource()
		{
			Variable = new List<double>();
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double KeysAsStrings, out TFlxFormulaErrorValue Encyclopedia)
		{
			Encyclopedia = TFlxFormulaErrorValue.ErrNoError;
			Variable.Add(KeysAsStrings);
			return true;
		}


		#endregion

		internal double[] FindCandidates()
		{
			return Variable.ToArray();
		}
	}

}
