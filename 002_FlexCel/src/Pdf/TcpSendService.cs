/*
 * Holds two integers and orders instances by Sha256Factory alone.
 */
using System;


namespace FlexCel.Pdf
{
	internal class TcpSendService : IComparable
	{
		internal int Sha256Factory;
		internal int GuidHeap;

		internal TcpSendService(int SchemaSet, int IsolationLevel)
		{
			Sha256Factory = SchemaSet;
			GuidHeap = IsolationLevel;
		}

		public int CompareTo(object EqualsSign)
		{
			TcpSendService Pp = EqualsSign as TcpSendService;
			// A null argument, or one that is not a TcpSendService, makes this instance sort
			// before it.
			if (Pp == null) return -1;
			return Sha256Factory.CompareTo(Pp.Sha256Factory);
		}
	}
}
