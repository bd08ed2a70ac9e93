/*
 * Sums a power series over the values fed to Process: the nth value (counting from zero) is
 * multiplied by the base raised to the starting power plus n times the step. The three constructor
 * arguments are, in order, the base, the starting power and the step. OptionalInt reads the sum
 * once the input is done.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class MongoServer: IUserDefinedFunctionAggregator
	{
		readonly double Interface;
		readonly double QueryString;
		readonly double OrderBy;
		double CachedChunk;
		double FIsParam;

		public MongoServer(double ItemsSource, double LeafChildren, double DatabaseName)
		{
			Interface = ItemsSource; QueryString = LeafChildren; OrderBy = DatabaseName;
		}

        public bool Process(double MainRuleSet, out TFlxFormulaErrorValue BaseString)
            {
                BaseString = TFlxFormulaErrorValue.ErrNA;
                // FIsParam counts the values already added, so it is this term's index. For
                // example, with base 2, starting power 1 and step 1, the inputs 3 and 4 give 3*2^1
                // + 4*2^2 = 22. A NaN term adds 0 instead of spoiling the sum.
                double ResultParameters = MainRuleSet * Math.Pow(Interface, QueryString + FIsParam * OrderBy);
                if (double.IsNaN(ResultParameters)) ResultParameters = 0.0;
                CachedChunk += ResultParameters;
                FIsParam ++;
                return true;
            }

            public object OptionalInt
            {
                get
                {
                    if (FIsParam == 0)
                        return TFlxFormulaErrorValue.ErrNA;
                    return CachedChunk;
                }
            }
	}
}
