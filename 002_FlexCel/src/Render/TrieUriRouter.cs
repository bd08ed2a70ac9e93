/*
 * Groups a rich string with two integers in a mutable value type, filled by one constructor.
 */
using FlexCel.Core;

namespace FlexCel.Render 
    {
    /// <summary>
    /// As a struct, assignment copies the fields, so changing a copy leaves the original unchanged.
    /// </summary>
    internal struct TrieUriRouter
        {
        public TRichString ThreadBound;
        public int CurToken;
        public int UsingAliases;

        public TrieUriRouter(TRichString richString, int curToken, int usingAliases) 
            {
            ThreadBound = richString;
            CurToken = curToken;
            UsingAliases = usingAliases;
            }
        }
    }
