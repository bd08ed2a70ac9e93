/*
 * Holds one paint definition as a root element plus its child elements, with value equality so
 * identical definitions can share one dictionary key. Two values match when their roots match and
 * their child arrays have the same length and equal items in the same order.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct ClusterInfoDto
	{
		public GoogleClient ASCENDING;  //gradient for the whole shape (clip, fill or stroke of text)
		public GoogleClient[] TrueOrFalse; //each of the items in the collection.

		public static bool operator != (ClusterInfoDto ServiceTypes, ClusterInfoDto SigningHost)
		{
			return !(ServiceTypes == SigningHost);
		}

		public static bool operator ==(ClusterInfoDto ServiceTypes, ClusterInfoDto SigningHost)
		{
			if (ServiceTypes.ASCENDING != SigningHost.ASCENDING) return false;
			// Both child arrays must be non-null, since Length is read on each.
			if (ServiceTypes.TrueOrFalse.Length != SigningHost.TrueOrFalse.Length) return false;
			for (int i = 0; i < ServiceTypes.TrueOrFalse.Length; i++)
			{
				if (ServiceTypes.TrueOrFalse[i] != SigningHost.TrueOrFalse[i]) return false;
			}
			return true;
		}

		public override bool Equals(object IsCovariant)
		{
			if (!(IsCovariant is ClusterInfoDto)) return false;
			return (ClusterInfoDto)IsCovariant == this;
		}

		public override int GetHashCode()
		{
			return QSimCNOT.BitwiseOr(ASCENDING.GetHashCode(), QSimCNOT.GetMappers(new Object[] { TrueOrFalse }));
		}
	}

}
