/*
 * Exposes a public int field and an int-keyed indexer; reading through the indexer returns 0 and
 * writing stores nothing.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class Target2
    {
        public int ToExpression;

        #region System.Collections.Generic.Dictionary<int,int> Members

        public int this[int ExpandedIcon]
        {
            get
            {
                return 0;
            }
            set { }
        }

        #endregion

        public Target2()
        {
        }
    }
}
