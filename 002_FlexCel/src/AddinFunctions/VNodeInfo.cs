/*
 * Sums a series in which the n-th value, counting from zero, is multiplied by Prev raised to
 * SourceShare + n * ProjectsSet.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class VNodeInfo: IUserDefinedFunctionAggregator
	{
		double Prev, SourceShare, ProjectsSet, ProjectDirs;
        int Count = 0;
        public VNodeInfo(double Arg1, double Arg2, double Def)
		{
			Prev = Arg1;
			SourceShare = Arg2;
			ProjectsSet = Def;
		}


		#region IUserDefinedFunctionAggregator Members

		public bool Process(double Val, out TFlxFormulaErrorValue CellError)
		{
			CellError = TFlxFormulaErrorValue.ErrNA;
			// With Prev 2, SourceShare 1 and ProjectsSet 1, the values 3 and 5 give 3 * 2 + 5 * 4
			// = 26.
			double c = Val * Math.Pow(Prev, SourceShare + Count * ProjectsSet);
			
			
			// A NaN term, such as one from a negative base with a fractional power, counts as zero
			// so it does not spoil the sum.
			if (double.IsNaN(c)) c = 0;
			ProjectDirs += c;

			Count++;
			return true;
		}

		public object KeyMaker
		{
			get
			{ 
				if (Count == 0) return TFlxFormulaErrorValue.ErrNA;
				return ProjectDirs;
			}
		}

		#endregion
	}
}
