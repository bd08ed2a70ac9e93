/*
 * Holds a list of InternalType runs; the byte-array constructor starts the list with one run whose
 * six numbers are zero.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class Bundle
	{
		public readonly System.Collections.Generic.List<InternalType> IpString;
		public Bundle()
		{
			IpString = new System.Collections.Generic.List<InternalType>();
		}

		public Bundle(byte[] SessionHandle)
		{
			IpString = new List<InternalType>(1);
			IpString.Add(new InternalType(SessionHandle));
		}
	}
}
