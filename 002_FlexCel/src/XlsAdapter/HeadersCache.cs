/*
 * Five-member internal contract: a four-argument setter, two int queries, an int-to-CFlagSym
 * lookup and a boolean query.
 */
namespace FlexCel.XlsAdapter
{
    internal interface HeadersCache
	{                        
        void SetBucketSize(int Utf8BOM, int Err, int Provider, bool isInvariant);

        int Licensing();

        int RemoveFlag();

        CFlagSym SetIdMember(int Parameter);

        bool MessageTest();
    }
} //(namespace)
