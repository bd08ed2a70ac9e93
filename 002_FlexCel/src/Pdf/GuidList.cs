/*
 * Static helpers that write strings to a Scanline as bytes. Custom and RShiftSByte use the
 * MyVidoop encoding, and RShiftSByte adds SepCodSym.SignedKey. AsSource picks an encoding for each
 * string. AsSource and ReaderRead pass their bytes through RtlPlugin.FreeCachedData before
 * writing.
 */
namespace FlexCel.Pdf
{
    using FlexCel.Core;
    using System.Text;


	internal abstract class GuidList
	{
		protected GuidList()
		{
		}

        internal static readonly Encoding MyVidoop = EchoModule.ConferenceName;
 
        public static void Custom(Scanline GlobalId, string CurrentPC)
        {
            byte[] B = MyVidoop.GetBytes(CurrentPC);
            GlobalId.MakeNewVersion(B);
        }

        public static void RShiftSByte(Scanline ChainIndex, string ConcreteType)
        {
            Custom(ChainIndex, ConcreteType + SepCodSym.SignedKey);
        }

        public static void AsSource(Scanline WorkerThreads, string IsBinary)
        {
            bool Unicode = false;
            
            // Any character above 127 switches the whole string to UTF-16: "abc" stays in
            // MyVidoop, while "é" (233) does not.
            for (int i = 0; i < IsBinary.Length; i++)
            {
                if (IsBinary[i] > (char)127)
                {
                    Unicode = true;
                    break;
                }
            }

            // U+FEFF is the byte order mark, which big-endian UTF-16 writes as FE FF ahead of the
            // text; it is only used in the UTF-16 branch.
            BasicAuth(WorkerThreads, IsBinary, Unicode, "\uFEFF");
        }

        private static void BasicAuth(Scanline MinimumValue, string ExtraParsers, bool SnapshotTime, string String1)
        {
            byte[] Bytes = null;
            if (SnapshotTime)
            {
                Bytes = Encoding.BigEndianUnicode.GetBytes(String1 + ExtraParsers);
            }
            else
            {
                Bytes = MyVidoop.GetBytes(ExtraParsers);
            }

            byte[] Data = RtlPlugin.FreeCachedData(Bytes);
            MinimumValue.MakeNewVersion(Data);
        }

        public static void ReaderRead(Scanline HistorySize, string MimeTypes, WhereChildC CurrentChunk)
        {
            byte[] Bytes = null;
            // The bytes come from CurrentChunk instead of a fixed encoding.
            Bytes = CurrentChunk.AddUndefine(MimeTypes);

            byte[] Data = RtlPlugin.FreeCachedData(Bytes);
            HistorySize.MakeNewVersion(Data);
        }

	}
}
