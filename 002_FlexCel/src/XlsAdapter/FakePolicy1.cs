/*
 * Bundles an int, a SocketProxy and a flag into one value, all set by the constructor, with no
 * logic of its own.
 */
using System.IO.Compression;

namespace FlexCel.XlsAdapter
{
	internal struct FakePolicy1
	{
        internal int Version1MD5;
        internal SocketProxy SpinOrbitals;
        internal bool TypeMaps;

        internal FakePolicy1(int NoWildcardUri, SocketProxy ServiceCfg, bool PageBytes)
        {
            Version1MD5 = NoWildcardUri;
            SpinOrbitals = ServiceCfg;
            TypeMaps = PageBytes;
        }
    }
}
