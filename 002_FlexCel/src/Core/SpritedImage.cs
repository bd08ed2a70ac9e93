/*
 * Sends one or two numbers to BsonUndefined.SessionCulture with the flag false. The last value is
 * SearchPattern, and the one before it is StreetNumber, which defaults to 1. Either of them being
 * zero returns 0.
 */
namespace FlexCel.Core
{
    internal sealed class SpritedImage: Parsers 
    {
        internal SpritedImage(int QueryOperators, TParsedTokenKind OpenId, TFunctionAndCache Morning): base(QueryOperators, OpenId, Morning)
        {
        }

        protected override object ParseNew(double[] IndexSize, bool UseXmlEncoding)
        {
            double SearchPattern;
            double StreetNumber = 1;

            if (IndexSize.Length > 1)
            {
                SearchPattern = IndexSize[1];
                StreetNumber = IndexSize[0];
            }
            else
                SearchPattern = IndexSize[0];

            if (StreetNumber == 0) return 0;

            if (SearchPattern == 0) return 0;
            return BsonUndefined.SessionCulture(StreetNumber, SearchPattern, false);
        }
	}
}
