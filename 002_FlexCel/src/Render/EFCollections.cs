/*
 * Pairs an integer index with a double value. Instances are ordered by the value alone, so sorting
 * a list of them ranks the indexes by their values. QueryBlock builds its sort order this way.
 */
using System;

namespace FlexCel.Render
{
	internal struct EFCollections: IComparable
	{
		internal int Conical;
		internal double Sessions;

		internal EFCollections(int NodeType, double ViewDispatcher)
		{
			this.Conical = NodeType;
			this.Sessions = ViewDispatcher;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// The argument must be a boxed EFCollections; a different type makes the cast throw.
			// The index takes no part in the comparison, so equal values compare as 0 whatever
			// their indexes.
			return Sessions.CompareTo(((EFCollections)obj).Sessions);
		}

		#endregion
	}
}
