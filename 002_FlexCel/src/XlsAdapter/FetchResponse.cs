/*
 * Holds three bool flags, all set by the constructor: value changed, file changed and
 * recalculation required.
 */
namespace FlexCel.XlsAdapter
{
    internal struct FetchResponse
    {
        public bool ValueChanged;
        public bool FileChanged;
        public bool RecalcRequired;

        public FetchResponse(bool valueChanged, bool fileChanged, bool recalcRequired)
        {
            ValueChanged = valueChanged;
            FileChanged = fileChanged;
            RecalcRequired = recalcRequired;
        }
    }
}
