/*
 * Extends SignInStrings with one BigIntOps value and orders items by that value's OrderUpdated
 * member, so lists of them can be sorted with the default comparer.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal class OrderItem : SignInStrings, IComparable<OrderItem>
    {
        [FlexCel.Core.Borrower()]
        public BigIntOps ColumnDecProp1;

        public OrderItem(int Caption, int NativeColor, int InferenceScore, int PrecedingQuery, BigIntOps ToStringHelper)
            : base(Caption, NativeColor, InferenceScore, PrecedingQuery)
        {
            ColumnDecProp1 = ToStringHelper;
        }

        #region IComparable<OrderItem> Members

        public int CompareTo(OrderItem RChevronToken)
        {
            // A null argument sorts after this item, because the negative result places this one
            // first.
            if (RChevronToken == null) return -1;

			return ColumnDecProp1.OrderUpdated.CompareTo(RChevronToken.ColumnDecProp1.OrderUpdated);
        }

        #endregion
    }
}
