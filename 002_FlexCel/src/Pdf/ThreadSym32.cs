/*
 * Plain holder of three ushort values that its constructor sets together.
 */
namespace FlexCel.Pdf
{
    internal struct ThreadSym32
    {
        public ushort LabelWidget;
        public ushort NoInstruction;
        public ushort SnXdata;

        public ThreadSym32(ushort LiteralValue, ushort Surface, ushort AllFoldings)
        {
            LabelWidget = LiteralValue;
            NoInstruction = Surface;
            SnXdata = AllFoldings;
        }
    }

}
