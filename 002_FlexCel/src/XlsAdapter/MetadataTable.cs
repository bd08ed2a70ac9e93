/*
 * Holds three independent boolean flags, set together by the constructor and kept as public
 * mutable fields of a value type.
 */
namespace FlexCel.XlsAdapter
{
    internal struct MetadataTable
    {
        public bool TypeVisibility;
        public bool CmapLength;
        public bool HandCursor;

        public MetadataTable(bool typeVisibility, bool cmapLength, bool handCursor)
        {
            TypeVisibility = typeVisibility;
            CmapLength = cmapLength;
            HandCursor = handCursor;
        }
    }
}
