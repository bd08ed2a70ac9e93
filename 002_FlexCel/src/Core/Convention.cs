/*
 * Supplies an OptionsBase override that returns the input string with every character below the
 * space character removed.
 */
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Core
{
    #pragma warning disable 1591

    internal sealed class Convention : OptionsBase
    {
        internal Convention(TParsedTokenKind endings, TFunctionAndCache tabWidth): base(endings, tabWidth){}

        #region Overrides
        protected override object AddLocalName(string input, bool Needed)
        {
            StringBuilder sb = new StringBuilder(input);
            // Walks from the end so each removal leaves the indices still to visit unchanged; for
            // example "a\tb" becomes "ab".
            for (int i = input.Length - 1; i>=0; i--)
            {
                if (sb[i] < ' ') sb.Remove(i, 1);
            }
            return sb.ToString();
        }
        
        #endregion            
    }
}
