/*
 * Gathers every processed value in arrival order, keeping duplicates, and hands them back as an
 * array; Process never fails.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class ListExtensions : IUserDefinedFunctionAggregator
    {
        private readonly List<double> list;

        public ListExtensions()
        {
            list = new List<double>();
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double add, out TFlxFormulaErrorValue errorValue)
        {
            errorValue = TFlxFormulaErrorValue.ErrInvalidRef;
            list.Add(add);
            return true;
        }

        /// <summary>
        /// Returns a new array, so later Process calls do not change an array already returned.
        /// </summary>
        internal double[] GetValues()
        {
            return list.ToArray();
        }

        #endregion
    }
}
