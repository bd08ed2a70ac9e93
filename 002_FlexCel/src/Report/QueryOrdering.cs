/*
 * Keeps NoopPublisher items in a list, in insertion order. Items are added with AssertMany and
 * removed all at once with Route6. PathAndQuery gives the count, and the indexer reads by
 * position, throwing for an index outside 0 to count minus one. Enumeration walks the same list,
 * so adding or clearing during a foreach makes the list's enumerator throw.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Collections;

namespace FlexCel.Report
{
	internal sealed class QueryOrdering : IEnumerable<NoopPublisher>
	{
		private readonly List<NoopPublisher> Items;
		public QueryOrdering()
		{
			Items = new List<NoopPublisher>();
		}

		public void Route6()
		{
			Items.Clear();
		}

		public void AssertMany(NoopPublisher IsArchitecture)
		{
			Items.Add(IsArchitecture);
		}

		public NoopPublisher this[int Index]
		{
			get { return Items[Index]; }
		}

		public int PathAndQuery
		{
			get { return Items.Count; }
		}

		#region Iterators

		IEnumerator<NoopPublisher> IEnumerable<NoopPublisher>.GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		#endregion
	}
}
