/*
 * Holds five uint values. Sorting is by MyType only, so objects with equal MyType compare equal
 * whatever their other fields hold.
 */
using System;

namespace FlexCel.Pdf
{
	/// <summary>
	/// helper class.
	/// </summary>
	internal class ByteArrayClass :IComparable
	{
		internal uint IsDynamic;
		internal uint MyType;
		internal uint ImplAttributes;
		internal uint Condition;
        internal uint Resolvers;

		internal ByteArrayClass(uint IsUnreachable, uint LibraryVersion, uint Evaluator, uint CurrentUser, uint ItemChanged)
		{
			IsDynamic = IsUnreachable;
			MyType = LibraryVersion;
			ImplAttributes = Evaluator;
			Condition = CurrentUser;
            Resolvers = ItemChanged;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			ByteArrayClass o = obj as ByteArrayClass;
			// Null or any other type returns -1, so this instance sorts before it.
			if (o == null) return -1;

			return MyType.CompareTo(o.MyType);
		}

		#endregion
	}

}
