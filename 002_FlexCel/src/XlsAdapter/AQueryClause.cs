/*
 * Keeps the root of a structure of DataApi<T> nodes that items are added to one at a time and
 * searched by two integer keys.
 */
using System.Collections.Generic;
using System.Data.Common;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class AQueryClause<T> where T: TXFRecordFields
    {
        private DataApi<T> Root;

        public void AddNewChunk(T item)
        {
            if (Root == null)
            {
                Root = new DataApi<T>(item);
            }
            else
            {
                // EmptyIsNull returns the node to keep as root, which replaces the current one.
                Root = Root.EmptyIsNull(item);
            }
        }

        public List<T> Input4(int key1, int key2, out TXFRecordFields found)
        {
            // When nothing has been added, the result is null and found is set to null.
            if (Root == null)
            {
                found = null;
                return null;
            }

            return Root.Definitions(key1, key2, out found);
        }

        internal void GetCurrentChar()
        {
            // After this, the next AddNewChunk starts a new root.
            Root = null;
        }
    }
}
