/*
 * Keeps a deduplicated, reference-counted table of border styles. values holds each style by slot,
 * indexes maps a style back to the slot that owns it, and count holds the number of users of each
 * slot. BoxArgs appends slots while loading, BuildSchema finds or adds a style for a new user,
 * TestAlpha changes the style at a slot, and ApplyFilter moves a user from a duplicate slot onto
 * the registered one.
 */
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class TBorderList //Performance Critial
	{
        private readonly FlexCel.Core.RevisionInfo count;
        private readonly List<TFlxBorders> values;
		private readonly Dictionary<TFlxBorders, int> indexes;

		internal TBorderList()
		{
			values = new List<TFlxBorders>();
			indexes = new Dictionary<TFlxBorders, int>();
            count = new FlexCel.Core.RevisionInfo();
		}

		internal int TestAlpha(int index, TFlxBorders o)
		{
			// A slot with at most one user is edited in place, and the lookup is moved only if
			// this slot owns it, so another slot with the same style keeps its mapping.
			if (count[index] <= 1)
			{
				int owner;
				if (indexes.TryGetValue(values[index], out owner) && owner == index)
				{
					indexes.Remove(values[index]);
					indexes[o] = index;
				}
				values[index] = o;
				count[index] = 1;
				return index;
			}
			else
			{
				int newIndex = BuildSchema(o);
				if (newIndex != index) count[index]--;
				return newIndex;
			}
		}

		internal TFlxBorders this[int index]
		{
			get {return values[index];}
		}

		public int Count
		{
			get
			{
				return values.Count;
			}
		}


		public void BoxArgs(TFlxBorders o) 
		{
			// The first slot is always a fresh default, whatever is passed in, so slot 0 holds the
			// default border.
			if (values.Count == 0)
			{
				TFlxBorders o2 = new TFlxBorders();
				values.Add(o2);
				indexes[o2] = values.Count - 1;
			}
			else
			{
				values.Add(o);
				indexes[o] = values.Count - 1;
			}

			count.Add(1);
		}

		public int BuildSchema(TFlxBorders o)
		{
			{
				int index;

				if (indexes.TryGetValue(o, out index))
				{
                    count[index]++;
					return index;
				}
			}

			// Stores a clone so that later changes to the caller's object cannot alter a
			// dictionary key.
			TFlxBorders prevOb = (TFlxBorders)o.Clone();
			values.Add(prevOb);
			indexes[prevOb] = values.Count - 1;
            count.Add(1);
			return values.Count - 1;
		}


		internal int ApplyFilter(int v) 
		{
			//we must use as few different border entries as possible.
			//index = 0 is the default entry, we cannot change it.
			if (v > 0) 
			{
				TFlxBorders o = values[v];
				int index;
				if (indexes.TryGetValue(o, out index))
				{
					if (index != v) // is a repeated entry, not the default one.
					{
                        if (count[v] > 0) count[v]--; //v was assigned, but it will no longer be used.
                        count[index]++;
						return index;
					}
				}
						
			}
			return v;
		}
	}
}
