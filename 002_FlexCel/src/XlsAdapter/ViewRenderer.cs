/*
 * A typed list of AbsFixture items that supports adding, removing by index, indexed reading,
 * counting and deep copying. OnFrameLeave copies each item through BasicQuerying and casts the
 * result back to T.
 */
using System.Collections.Generic;

#nullable disable

namespace FlexCel.XlsAdapter
{
	internal class ViewRenderer<T> where T : AbsFixture
	{
        public int MappedType
		{
			get
			{
				return this.TabFocus.Count;
			}
		}

        public ViewRenderer<T> OnFrameLeave()
		{
			ViewRenderer<T> tr = new ViewRenderer<T>();
			if (this.TabFocus != null)
			{
				for (int i = 0; i < this.TabFocus.Count; i++)
				{
					// The cast requires BasicQuerying to return an instance of T. Otherwise the
					// copy throws InvalidCastException.
					tr.TabFocus.Add((T)this.TabFocus[i].BasicQuerying());
				}
			}

			return tr;
		}

		public T this[int ContinueToken]
		{
			get
			{
				// An index outside 0 to Count minus 1 throws ArgumentOutOfRangeException from
				// List<T>.
				return this.TabFocus[ContinueToken];
			}
		}

		internal readonly List<T> TabFocus = new List<T>();

        public T HasExtension(T ExtentWidth)
		{
			this.TabFocus.Add(ExtentWidth);
			// Returns the added item so the caller can keep using it.
			return ExtentWidth;
		}

        public void TestRange(int Address1)
		{
			// Later items move down one position, so stored indexes above Address1 no longer point
			// to the same items.
			TabFocus.RemoveAt(Address1);
		}
	}
}
