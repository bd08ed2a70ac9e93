/*
 * Keeps an ordered list of FermionTerm items. DoMouseMove empties it, SwitchMode5 appends to it,
 * the indexer reads from it and Stacktrace gives its count. The enumerator comes from the list, in
 * the order items were added.
 */
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Report
{
	internal sealed class ValidFilter : IEnumerable<FermionTerm>
	{
		private readonly List<FermionTerm> Items;
		
		public ValidFilter()
		{
			Items = new List<FermionTerm>();
		}

		public void DoMouseMove()
		{
			Items.Clear();
		}

		public void SwitchMode5(FermionTerm item)
		{
			Items.Add(item);
		}

		public FermionTerm this[int index]
		{
			get
			{
				// An index outside 0 to Stacktrace - 1 throws ArgumentOutOfRangeException.
				return Items[index];
			}
		}

		#region IEnumerable Members

		public int Stacktrace
		{
			get{return Items.Count;}
		}
		/// <summary>
		/// GetEnumerator is implemented explicitly, so items are reached through foreach or the
		/// interface rather than a public method.
		/// </summary>
		IEnumerator<FermionTerm> IEnumerable<FermionTerm>.GetEnumerator()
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
