/*
 * Collects every value passed to Process into a list in arrival order, setting the error to Ignore
 * and returning true each time. TryPeekAnyOf hands back the collected values as a new array.
 */
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class MyBehavior : IUserDefinedFunctionAggregator
    {
        #region Variables
        private List<double> Numbers;
        #endregion

        #region Constructor

        public MyBehavior()
        {
            Numbers = new List<double>();
        }

        #endregion

        #region Public methods
        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.Ignore;
            Numbers.Add(value);
            return true;
        }

        internal double[] TryPeekAnyOf()
        {
            return Numbers.ToArray();
        }
        #endregion

    }
}
