/*
 * XIRR collects its cash-flow values and their dates from the first two arguments into double
 * arrays. It reads an optional third argument as the guess, using 0.1 when absent, and passes
 * guess, dates and values to CFLAGSYM_FLAGS.ReadAcceptType, returning that result as it comes
 * back. TDoubleListCollector is the aggregator that gathers each number read from an argument, in
 * the order it is fed.
 */
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    public class XIRRImpl : TUserDefinedFunction
    {
        public XIRRImpl()
            : base("XIRR")
        {
        }

        public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
        {
            TFlxFormulaErrorValue fe;
            if (!CheckParameters(parameters, -1, out fe)) return fe;
            // Accepts two or three arguments; any other count gives #VALUE!.
            if (parameters.Length < 2 || parameters.Length > 3) return TFlxFormulaErrorValue.ErrValue;

            double[] values;
            if (!GetDoubleArray(arguments.Xls, parameters, 0, out values, out fe)) return fe;
         
            double[] dates;
            if (!GetDoubleArray(arguments.Xls, parameters, 1, out dates, out fe)) return fe;

            double guess = 0.1;
            if (parameters.Length > 2 && !TryGetDouble(arguments.Xls, parameters[2], out guess, out fe)) return fe;

            return CFLAGSYM_FLAGS.ReadAcceptType(guess, dates, values);                      
        }

        private bool GetDoubleArray(ExcelFile xls, object[] parameters, int index, out double[] values, out TFlxFormulaErrorValue fe)
        {
            TDoubleListCollector sample = new TDoubleListCollector();
            values = null;

            // On failure the read's error is returned and values stays null.
            if (!TryGetDoubleList(xls, parameters, index, index + 1, sample, out fe)) return false;


            fe = TFlxFormulaErrorValue.ErrNoError;
            values = sample.ToArray();
            return true;
        }
 
    }

    internal class TDoubleListCollector : IUserDefinedFunctionAggregator
    {
        private readonly List<double> FValues;

        public TDoubleListCollector()
        {
            FValues = new List<double>();
        }

        /// <summary>
        /// Keeps every number and never reports an error, so collection never stops early.
        /// </summary>
        public bool Process(double d, out TFlxFormulaErrorValue fe)
        {
            fe = TFlxFormulaErrorValue.ErrNoError;
            FValues.Add(d);
            return true;
        }

        internal double[] ToArray()
        {
            return FValues.ToArray();
        }

    }
}
