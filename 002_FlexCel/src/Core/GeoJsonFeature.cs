/*
 * Reads one to three numbers from the end of the array and hands them to
 * BsonUndefined.SessionCulture. It returns 0 without that call when either of the two numeric
 * inputs is zero.
 */
namespace FlexCel.Core
{
    internal sealed class GeoJsonFeature: Parsers
    {
        internal GeoJsonFeature(int KbQuestion, TParsedTokenKind NamespaceCount, TFunctionAndCache DefaultClosed): base(KbQuestion, NamespaceCount, DefaultClosed)
        {
        }

        protected override object ParseNew(double[] CommandMode, bool CallbackHash)
        {
            double SearchPattern;
            double StreetNumber = 1;
            bool pre = false;

            // The last value is always SearchPattern. With two or more values, the one before it
            // is StreetNumber, which is otherwise 1. With three, the first is a flag that is true
            // for any nonzero value. For example, {1, 7.5, 2} gives SearchPattern 2, StreetNumber
            // 7.5 and pre true.
            if (CommandMode.Length > 2)
            {
                SearchPattern = CommandMode[2];
                StreetNumber = CommandMode[1];
                pre = (CommandMode[0] != 0);
            }
            else if (CommandMode.Length > 1)
            {
                SearchPattern = CommandMode[1];
                StreetNumber = CommandMode[0];
            }
            else
                SearchPattern = CommandMode[0];

            if (StreetNumber == 0) return 0;

            if (SearchPattern == 0) return 0;
            return BsonUndefined.SessionCulture(StreetNumber, SearchPattern, pre);
        }
    }
}
