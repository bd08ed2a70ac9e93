/*
 * Pairs an integer kind with an array of doubles and keeps the array reference as given.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct EqualValidator
    {
        public int SummaryTypes;
        public double[] Event8;

        public EqualValidator(int Kind, double[] Values)
        {
            SummaryTypes = Kind;
            Event8 = Values;
        }
    }
}
