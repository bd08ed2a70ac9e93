/*
 * Value struct of three ushort fields set in constructor order: ReadBuffer, Pushr4, Unique.
 */
namespace FlexCel.Pdf
{
    internal struct NullableGuid
    {
        public ushort ReadBuffer;
        public ushort Pushr4;
        public ushort Unique;

        public NullableGuid(ushort GenderEnum, ushort HasFiles, ushort HasText)
        {
            ReadBuffer = GenderEnum;
            Pushr4 = HasFiles;
            Unique = HasText;
        }
    }
}
