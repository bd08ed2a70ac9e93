/*
 * Holds stream, number and byte-array fields for one operation. The constructor sets only the
 * memory stream, and every other field keeps its default until assigned.
 */
using System.IO;

namespace FlexCel.Pdf
{
    internal sealed class QueryBuilder
    {
        internal long IdentifierBox;
        internal long OauthVersion;

        internal byte RequestTraces;
		internal byte HttpRequest;
        internal byte UseSsl;
        internal byte PageToken;

        internal byte AuthReq;
        internal double Content;
        internal double MaxBlockSize;

        internal MemoryStream FirstPrepareId;
        internal byte[] Salt2;
        internal byte[] NestingLevel;
        internal byte[] ShowNextPage;
        internal byte[] OrderTotal;

        internal QueryBuilder(MemoryStream EStream)
        {
            FirstPrepareId = EStream;
        }

    }
}
