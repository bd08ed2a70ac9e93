/*
 * Holds a page number in Oauth2ScopeBox and a text in Credentials, both set together by the
 * constructor.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct Associations
    {
        internal int Oauth2ScopeBox;
        internal string Credentials;

        internal Associations(int aPageNo, string aText)
        {
            Credentials = aText;
            Oauth2ScopeBox = aPageNo;
        }
    }
}
