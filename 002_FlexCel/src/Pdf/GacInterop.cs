/*
 * Pairs a ushort with an Interceptor; the second constructor builds the Interceptor from an int
 * instead of taking one ready-made.
 */
using System;

namespace FlexCel.Pdf
{
    [Serializable]
    internal struct GacInterop
    {
        public ushort CodeOnly;
        public Interceptor ChunkFile;

        public GacInterop(ushort FillText, Interceptor AllowEmpty)
        {
            CodeOnly = FillText;
            ChunkFile = AllowEmpty;
        }

        public GacInterop(ushort WindowTitle, int DummyProp)
        {
            CodeOnly = WindowTitle;
			ChunkFile = new Interceptor(DummyProp);
        }
    }
}
