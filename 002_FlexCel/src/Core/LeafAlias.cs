/*
 * A token with no arguments that holds two strings. It always evaluates to #N/A and reports
 * Referenced for both CommandNames and AssemblyList.
 */
namespace FlexCel.Core
{
    internal sealed class LeafAlias : TParsedToken
    {
        private readonly string NormalizedPath;
        private readonly string Forwarded;

        public LeafAlias(string Importer, string Creator):base(0) 
        {
            this.NormalizedPath = Importer;
            this.Forwarded = Creator;
        }

        internal override TParsedTokenKind TokenKind
        {
            get { return TParsedTokenKind.NodeSize; }
        }

        internal override object Evaluate(TParsedTokenList IsReplicaSet, TFormulaCellContext ShowMinimized, TRangeAggregator NonceLength, TEvalState AreSame, TEvaluationId PagePos)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

        internal override TParsedTokenKind CommandNames
        {
            get { return TParsedTokenKind.Referenced; }
        }

        internal override TParsedTokenKind AssemblyList
        {
            get { return TParsedTokenKind.Referenced; }
        }

        /// <summary>
        /// Joins the two strings as first[second], so x and y give x[y].
        /// </summary>
        public string AcceptsHtml()
        {
            return NormalizedPath + "[" + Forwarded + "]";
        }
    }
}
