/*
 * Collects range-format rules, storing a clone of each one added. IgnoreResponse passes a row and
 * column only to rules added since its previous call, tracked by LocateOffset, so each rule is
 * positioned once.
 */
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Report
{
	/// <summary>
	/// A list of range format rules.
	/// </summary>
	internal class NodeSeq: IEnumerable<ValSeq>
	{
		private List<ValSeq> Value;
		private int LocateOffset;
		
		internal NodeSeq()
		{
			Value = new List<ValSeq>();
			LocateOffset = 0;
		}

		internal void ShouldBeTrue(ValSeq Value4)
		{
			// Stores a clone, so the later WriteOid calls change this list's copy and not the
			// caller's rule.
			Value.Add(Value4.MatchMember());
		}

		internal void IgnoreResponse(int RequiredArity, int ClassType)
		{
			int ShapesCount = Value.Count;
			for (int i = LocateOffset; i < ShapesCount; i++)
			{
				Value[i].WriteOid(RequiredArity, ClassType);
			}
			LocateOffset = ShapesCount;
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return Value.GetEnumerator();
		}

		#endregion

		#region IEnumerable<ValSeq> Members

		IEnumerator<ValSeq> IEnumerable<ValSeq>.GetEnumerator()
		{
			return Value.GetEnumerator();
		}

		#endregion

	}
}
