/*
 * Pairs an integer with a double and orders instances by the double alone. Sorting them therefore
 * arranges the integers by their associated values.
 */
using System;

namespace FlexCel.Render
{
    internal struct NDebugger : IComparable
    {
        internal int SourceSpanVar;
        internal double Complete;

        internal NDebugger(int CallbackUrl, double LineCount)
        {
            SourceSpanVar = CallbackUrl;
            Complete = LineCount;
        }
        #region IComparable Members

        public int CompareTo(object GuidId)
        {
            // Throws if the argument is not an NDebugger. Equal doubles compare as 0 whatever the
            // integers are.
            return Complete.CompareTo(((NDebugger)GuidId).Complete);
        }
        #endregion
    }
}
