/*
 * A list-backed collection of AccountCreated items. ToFloat64 appends, TestUtf8 empties the list,
 * the indexer reads by position and BoolValue gives the count. Enumeration returns the inner
 * List<T> enumerator, so changing the collection during a foreach throws
 * InvalidOperationException.
 */
using System.Collections;
using System.Collections.Generic;
namespace FlexCel.Report
{
    internal sealed class RoutingState : IEnumerable<AccountCreated>, IEnumerable
    {
        private List<AccountCreated> Items;

        public RoutingState()
        {
            Items = new List<AccountCreated>();
        }

        public void TestUtf8()
        {
            Items.Clear();
        }

        public void ToFloat64(AccountCreated item)
        {
            Items.Add(item);
        }

        public AccountCreated this[int index]
        {
            get
            {
                return Items[index];
            }
        }

        public int BoolValue
        {
            get
            {
                return Items.Count;
            }
        }

        IEnumerator<AccountCreated> IEnumerable<AccountCreated>.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
