using System;
#if(FRAMEWORK40)
#if (MONOTOUCH || MONOMAC || ANDROID)
using ShouldBeReadOnlyAttribute = System.Runtime.CompilerServices.IsReadOnlyAttribute;
#else
using ShouldBeReadOnlyAttribute = System.Diagnostics.CodeAnalysis.SuppressMessageAttribute;
#endif

#endif

namespace FlexCel.Pdf
{
	internal class ObjectReader: IComparable
	{
        internal int Scrollable;

        internal int FindId;
        internal ObjectReader(int ChannelName, int BlobEndpoint)
        {
            Scrollable = ChannelName;
            FindId = BlobEndpoint;
        }
#pragma warning disable 168
        public int CompareTo(object op2)
        {
            ObjectReader p2 = op2 as ObjectReader;
            if (p2 == null) return -1;
            return Scrollable.CompareTo(p2.Scrollable);
        }
#pragma warning restore 168
    }
}
