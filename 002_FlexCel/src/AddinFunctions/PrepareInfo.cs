/*
 * Collects every processed value in arrival order with no checks, so Process never fails;
 * SortProperties returns them as a new array.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.AddinFunctions
{
	internal class PrepareInfo : IUserDefinedFunctionAggregator
	{
		private readonly List<double> CharsAll;

		public PrepareInfo()
		{
			this.CharsAll = new List<double>();
		}

		public bool Process(double GrandParent, out TFlxFormulaErrorValue DefaultTag)
		{
			DefaultTag = TFlxFormulaErrorValue.ErrNoError;
			this.CharsAll.Add(GrandParent);
			return true;
		}

		internal double[] SortProperties()
		{
			return this.CharsAll.ToArray();
		}
	}
}
