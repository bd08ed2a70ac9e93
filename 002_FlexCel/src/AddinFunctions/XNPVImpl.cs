/*
 * XNPV reads a rate and two lists, values and dates, each gathered through TDoubleListCollector.
 * CalcXNPV then sums each value discounted by (1 + rate) raised to its day distance over 365. The
 * result is a double, or an error value when the inputs are rejected.
 */
using System;

using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    public class XNPVImpl : TUserDefinedFunction
    {        
        public XNPVImpl() : base("XNPV"){}

        public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
        {
            TFlxFormulaErrorValue fe;
            if (!CheckParameters(parameters, 3, out fe)) return fe;

            double interestRate;
            if (!TryGetDouble(arguments.Xls, parameters[0], out interestRate, out fe)) return fe;
            
            double[] values;
            if (!GetDoubleArray(arguments.Xls, parameters, 1, out values, out fe)) return fe;
            
            double[] dates;
            if (!GetDoubleArray(arguments.Xls, parameters, 2, out dates, out fe)) return fe;

            return CalcXNPV(interestRate, dates, values);
        }

        /// <summary>
        /// Returns #NUM! when the lists differ in length or the rate is not positive. Leading zero
        /// cash flows are skipped, and discounting starts from the first date (a zero flow there
        /// discounts to that date).
        /// </summary>
        private static object CalcXNPV(double interestRate, double[] dates, double[] values)
        {
            if (dates.Length != values.Length) return TFlxFormulaErrorValue.ErrNum;
            if (interestRate <= 0) return TFlxFormulaErrorValue.ErrNum;

            double result = 0;

            //find first value !=0;
            int first = 0;
            while (first < values.Length && values[first] == 0) first++;

            // If every value is zero the loop does not run and the result is 0.
            for (int i = first; i < dates.Length; i++)
            {
                // Fractions of a day are dropped from both dates, and distance is measured from
                // dates[0] even when leading zero values were skipped; a date before dates[0]
                // gives #NUM!.
                double days = Math.Truncate(dates[i]) - Math.Truncate(dates[0]);
                if (days < 0)
                    return TFlxFormulaErrorValue.ErrNum;
                // Example: rate 0.1 with values -1000 and 1100 on dates 0 and 365 gives -1000 +
                // 1100 / 1.1 = 0.
                result += (values[i] / Math.Pow(1 + interestRate, days / 365));
            }

            return result;
        }

        private bool GetDoubleArray(ExcelFile xls, object[] parameters, int index, out double[] values, out TFlxFormulaErrorValue fe)
        {
            TDoubleListCollector sample = new TDoubleListCollector();
            values = null;

            if (!TryGetDoubleList(xls, parameters, index, index + 1, sample, out fe)) return false;


            fe = TFlxFormulaErrorValue.ErrNoError;
            values = sample.ToArray();
            return true;
        }
    }
}
