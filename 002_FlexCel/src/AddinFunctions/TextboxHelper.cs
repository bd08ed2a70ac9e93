/*
 * Collects every processed value into a list, in arrival order and including duplicates. Process
 * always returns true, and RunUndo hands the values back as a new array.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	/// <summary>
    /// Creates an aggregation of values creating an array.
	/// </summary>
	internal class TextboxHelper: IUserDefinedFunctionAggregator
	{
		List<double> Offset;

		public TextboxHelper()
		{
			Offset = new List<double>();
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double KeysAsRegexs, out FlexCel.Core.TFlxFormulaErrorValue EnumProperty)
		{
			EnumProperty = (TFlxFormulaErrorValue)byte.MaxValue;
			Offset.Add(KeysAsRegexs);
			return true;
		}

		#endregion

		internal double[] RunUndo()
		{
			return Offset.ToArray();
		}
	}
}
