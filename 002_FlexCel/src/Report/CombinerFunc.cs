/*
 * Wraps one List of Counted items that callers clear, append to, and then read back by position or
 * by enumeration, always in insertion order.
 */
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Report
{
	#region ColorTableContainer
	sealed class CombinerFunc: IEnumerable<Counted>
	{
		private List<Counted> Registrations;

		public CombinerFunc()
		{
			Registrations = new List<Counted>();
		}

		public void WithNode()
		{
			Registrations.Clear();
		}

		public void BuildCtor(Counted TrimWhiteSpace)
		{
			Registrations.Add(TrimWhiteSpace);
		}

		/// <summary>
		/// Indexes straight into the list, so a position outside 0 to Member2 - 1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public Counted this[int HasImage]
		{
			get
			{
				return Registrations[HasImage];
			}
		}

		public int Member2
		{
			get
			{
				return Registrations.Count;
			}
		}

		#region IEnumerable Members

		IEnumerator<Counted> IEnumerable<Counted>.GetEnumerator()
		{
			return Registrations.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Registrations.GetEnumerator();
		}

		#endregion
	}
	#endregion //ColorTableContainer
}
