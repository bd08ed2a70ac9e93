/*
 * Equality is set to 1, so SentBytesTotal follows implicitly as 2.
 */
namespace FlexCel.XlsAdapter 
{
    enum DateTimeConv : int
    {
        Equality = 1,            
        SentBytesTotal,
    }

}
