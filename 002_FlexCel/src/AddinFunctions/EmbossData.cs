/*
 * Collects every value it is given, in arrival order and without filtering or error checks, so
 * AllHeaderKeys can hand them back as an array.
 */
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class EmbossData : IUserDefinedFunctionAggregator
    {
        List<double> someList;
        public EmbossData()
            : base()
        {
            someList = new List<double>();
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double yieldedValue, out TFlxFormulaErrorValue resultError)
        {
            resultError = TFlxFormulaErrorValue.ErrNoError;
            someList.Add(yieldedValue);
            return true;
        }

        #endregion

        /// <summary>
        /// Returns a new array on each call, so later Process calls do not change an array already
        /// returned.
        /// </summary>
        internal double[] AllHeaderKeys()
        {
            return someList.ToArray();
        }
    }
}
