/*
 * Value struct that keeps one ushort and one ushort array, both set only by its constructor.
 */
namespace FlexCel.Pdf
{
    internal struct AnnualCalendar
    {
        private ushort Chunk1;
        private ushort[] Instantiator;

        public AnnualCalendar(ushort[] VolumeInfo, ushort ShouldValidate)
        {
            Chunk1 = ShouldValidate;
            Instantiator = VolumeInfo;
        }
    }
}
