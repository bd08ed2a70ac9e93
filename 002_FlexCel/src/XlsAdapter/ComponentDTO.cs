/*
 * Holds four strings that cannot change after construction. The constructor stores each argument,
 * unchanged, in the field at the same position.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ComponentDTO
    {

        internal readonly string KnownTypeTable;
        internal readonly string OneMillis;
        internal readonly string NoWatiN;
        internal readonly string ElementStart;

        internal ComponentDTO(string ruleEvaluator, string userP, string clientP, string clientPI)
        {
            this.KnownTypeTable = ruleEvaluator;
            this.OneMillis = userP;
            this.NoWatiN = clientP;
            this.ElementStart = clientPI;
        }
    }
}
