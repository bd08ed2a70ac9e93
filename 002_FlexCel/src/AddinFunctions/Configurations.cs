/*
 * Gathers every value passed to Process, in arrival order and without filtering, and hands them
 * back as an array through CanBeField.
 */
using FlexCel.Core;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.AddinFunctions
{
    /// <summary>
    /// Collects all the numbers in the range.
    /// </summary>
    internal class Configurations : IUserDefinedFunctionAggregator
    {
        private const TFlxFormulaErrorValue NoError = TFlxFormulaErrorValue.ErrNoError;

        private List<double> values;

        public Configurations()
        {
            values = new List<double>();
        }


        #region IUserDefinedFunctionAggregator Members
        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = NoError;

            values.Add(value);

            return true;
        }
        #endregion

        /// <summary>
        /// Returns a new array, so later Process calls do not change a result already taken.
        /// </summary>
        internal double[] CanBeField()
        {
            return values.ToArray();
        }
    }
}
