/*
 * Wraps a List<T> of ParentSource items. Every mutating method sets Emit2StreamId when it changes
 * the list, so a caller can tell that a change happened. Appending clears HasNull and sorting sets
 * it, while inserting, replacing and removing leave it alone. The range and rename methods only
 * pass their arguments to every item in list order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class RegisterModel<T> where T: ParentSource
    {
        protected List<T> RouteTries;
        /// <summary>
        /// Comparer used by TestAppendText; when it is null, List.Sort falls back to
        /// Comparer&lt;T&gt;.Default.
        /// </summary>
        protected IComparer<T> CreditedAmount;
        
        protected bool HasNull;
        protected bool Emit2StreamId;

        #region Methods
        internal RegisterModel()
        {
            HasNull = false;
            RouteTries = new List<T>();
        }

        internal void TryReadNext(T item)
        {
			RouteTries.Add(item);
			HasNull = false;
            Emit2StreamId = true;
        }

        /// <summary>
        /// Insert shifts the item at index and every later item up by one; HasNull is left
        /// unchanged, unlike with TryReadNext.
        /// </summary>
        internal void TestPlugins(int index, T item)
        {
            RouteTries.Insert(index, item);
			Emit2StreamId = true;
		}

        protected void HttpUrl3(T item, int index)
        {
            RouteTries[index] = item;
			Emit2StreamId = true;
		}

        internal T this[int index]
        {
            get { return RouteTries[index]; }
            // Assigning through the indexer also marks the list as changed.
            set { HttpUrl3(value, index); }
        }

        #endregion

        #region Properties

        internal int AStringArray
        {
            get { return RouteTries.Count; }
        }

        #endregion


        internal void CreateForIL(TXlsCellRange range, int incX, int incY, OperatorCast mode, bool option)
        {
            for (int i = 0; i < AStringArray; i++)
            {
                this[i].InitLineNode(range, incX, incY, mode, option);
            }
        }

        internal void CreateMethod(TXlsCellRange range, int incX, int incY, OperatorCast mode)
        {
            for (int i = 0; i < AStringArray; i++)
            {
                this[i].Command4(range, incX, incY, mode);
            }
        }

        internal void Teardown(string oldName, string newName)
        {
            for (int i = 0; i < AStringArray; i++)
            {
                this[i].ReceiveMessage(oldName, newName);
            }
        }

        internal void TestAppendText()
        {
            RouteTries.Sort(CreditedAmount);
			HasNull = true;
			Emit2StreamId = true;
		}

        /// <summary>
        /// RemoveAt throws when index is outside the list.
        /// </summary>
        internal void GetChildren(int index)
        {
            RouteTries.RemoveAt(index);
			Emit2StreamId = true;
		}

        internal void CheckStreamEnd(T item)
        {
			// Like the other mutators, this sets Emit2StreamId when an item is removed.
			if (RouteTries.Remove(item)) Emit2StreamId = true;
		}
    }
}
