/*
 * A list of StreamDeleted entries, created empty.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class CaseClause : List<StreamDeleted>
    {
        public CaseClause()
        {

        }
    }
}
