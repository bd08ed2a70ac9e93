/*
 * Sets EmptyTypes on the DynamicDrop and then leaves the formula evaluation to the SearchPanel
 * base, with the flag already set when the base call runs.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal class ProcessorMatch : SearchPanel
    {
        internal ProcessorMatch(string baseMarkTask,	TOneCellValue nameChanged)
            : base(baseMarkTask, TValueType.Formula, -1)
        {
        }


        protected override void IsNullOrZero(int value2v, int value3, int value4, int value5, DynamicDrop valToReturn2)
        {
            valToReturn2.EmptyTypes = true;
            base.IsNullOrZero(value2v, value3, value4, value5, valToReturn2);
        }
    }
}
