/*
 * Record over EntryThisSym whose only addition is IsConstructor, the value EscapeFunction returns
 * for position 4. The constructor passes all its arguments to the base.
 */
#region Using Directives
using FlexCel.Core;
#endregion

#pragma warning disable 1591 // Disable missing XML comment warnings

namespace FlexCel.XlsAdapter
{
    internal class ParensFixture : EntryThisSym
    {
        #region Constructors

        internal ParensFixture(int OptionalValue, byte[] ValuePlusOne, PendingEvent PreRequestHook)
            : base(OptionalValue, ValuePlusOne, PreRequestHook)
        {
        }
        #endregion

        internal int IsConstructor
        {
            get { return EscapeFunction(4); }
        }
    }

}
