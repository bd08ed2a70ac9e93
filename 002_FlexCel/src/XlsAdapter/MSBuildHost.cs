/*
 * Keeps two lists of TXlsRecordId records. HasIdIndex receives every record added through
 * IsKeyword, and Textview also receives it when the flag is true. StripQuote removes a record from
 * the first list, and also from the second when FindConference returns true. Counts and indexed
 * lookups are exposed separately for each list, and DirectoryCopy acts on the first list only.
 */
#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    internal class MSBuildHost
    {
        private readonly ThreadSym32 HasIdIndex = new ThreadSym32();
        private readonly ThreadSym32 Textview = new ThreadSym32();

        public void StripQuote(TXlsRecordId Combiner)
        {
            HasIdIndex.MergeStatus(Combiner);
            if (Combiner.FindConference())
            {
                Textview.MergeStatus(Combiner);
            }
        }

        public void IsKeyword(TXlsRecordId AbsoluteUrl, bool DefaultKey)
        {
            HasIdIndex.ListBlobsImpl(AbsoluteUrl);
            if (DefaultKey)
            {
                Textview.ListBlobsImpl(AbsoluteUrl);
            }
        }

        public int WithHeader
        {
            get
            {
                return HasIdIndex.BotServices; 
            }
        }

        public int IsLast
        {
            get
            {
                return Textview.BotServices; 
            }
        }

        public TXlsRecordId StaticField(int SpaceAsPlus) 
        {
            return Textview[SpaceAsPlus];
        }

        public TXlsRecordId OutputToJson(int AuthorCountry) 
        {
            return HasIdIndex[AuthorCountry];
        }

        public void DirectoryCopy()
        {
            HasIdIndex.SetupContent();
        }
    }
}
