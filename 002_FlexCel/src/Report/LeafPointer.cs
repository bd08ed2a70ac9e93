/*
 * Holds two strings and two string arrays that are fixed at construction, and keeps a growable,
 * indexable list of such holders. CStringId wraps a List<LeafPointer> that callers can append to,
 * clear, index and enumerate.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class LeafPointer
	{
		/// <summary>
		/// Parameter order maps to properties as follows: the first is CallConcierge, the second
		/// HasConstant, the third AtTime and the fourth Invoked.
		/// </summary>
		public LeafPointer(string TAttributesIdValue, string TAttributesIdName, string[] TAttributesIntValueFirst, string[] TAttributesLongsIdValueList)
		{
			AttbIdStr = TAttributesIdValue;
			AttbIdName = TAttributesIdName;
			AttbLongsFirstIdValueStr = TAttributesIntValueFirst;
			AttbLongsIdValueList = TAttributesLongsIdValueList;
		}

		#region Fields
		private readonly string AttbIdStr;
		private readonly string AttbIdName;
		/// <summary>
		/// readonly fixes only the array references. The getters hand out the same arrays, so
		/// changes made to their elements through them are seen by every holder of this object.
		/// </summary>
		private readonly string[] AttbLongsFirstIdValueStr;
		private readonly string[] AttbLongsIdValueList;
		#endregion

		#region Properties
		public string[] AtTime 
		{
			get { return AttbLongsFirstIdValueStr; }
		}

		public string[] Invoked
		{
			get { return AttbLongsIdValueList; }
		}

		public string CallConcierge
		{
			get { return AttbIdStr; }
		}

		public string HasConstant
		{
			get { return AttbIdName; }
		}
		#endregion
	}

	internal sealed class CStringId : IEnumerable<LeafPointer>
	{
		private readonly List<LeafPointer> Items;
		public CStringId()
		{
			Items = new List<LeafPointer>();
		}

		#region Methods
		public void NotPseudoClass()
		{			
			Items.Clear();
		}

		public void EndUndoGroup(LeafPointer item)
		{
			Items.Add(item);
		}
		#endregion

		#region Properties
		/// <summary>
		/// An index outside 0 to NamespaceCount - 1 throws ArgumentOutOfRangeException from List.
		/// </summary>
		public LeafPointer this[int index]
		{
			get
			{
				return Items[index];
			}
		}

		public int NamespaceCount
		{
			get
			{
				return Items.Count;
			}
		}
		#endregion

		/// <summary>
		/// This is the List enumerator, so adding or clearing items while enumerating throws
		/// InvalidOperationException.
		/// </summary>
		System.Collections.Generic.IEnumerator<LeafPointer> IEnumerable<LeafPointer>.GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}
}
