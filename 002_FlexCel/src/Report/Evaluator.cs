/*
 * A formula-typed report value that sets the Return flag on the evaluation context and otherwise
 * leaves the calculation to the base class.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class Evaluator : ComboBoxWidget
    {
        internal Evaluator(string name, TOneCellValue Set) :
            base(name, TValueType.Formula, -1)
        {
        }
        
        #region Overrides
        /// <summary>
        /// Calculates the value for the field.
        /// </summary>
        protected override void MediaMixin1(int BoolProperty5, int index0, int DateTimeKind, int ArgName7, RangeSlider Type)
        {
            // The flag is set before the base call so that it is already in place when the base
            // calculation runs.
            Type.Return = true;

            base.MediaMixin1(BoolProperty5, index0, DateTimeKind, ArgName7, Type);
        }
        #endregion
    }
}
