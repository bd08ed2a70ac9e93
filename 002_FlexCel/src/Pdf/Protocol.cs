/*
 * Writes the document header: the Header16 token when AuthorSummary is set and Header14 otherwise,
 * followed by the header comment token.
 */
namespace FlexCel.Pdf
{
    internal static class Protocol
    {

        internal static void OpenAssembly(BehaviorSearch ActionName)
        {
            if (ActionName.AuthorSummary)
                BehaviorGraph.MakeResult(ActionName,BsonTrie.Overloaded(TPdfToken.Header16));
            else
                BehaviorGraph.MakeResult(ActionName,BsonTrie.Overloaded(TPdfToken.Header14));

            EmptyExpr.IsAddEvent(ActionName,BsonTrie.Overloaded(TPdfToken.HeaderComment));
        }

    }
}
