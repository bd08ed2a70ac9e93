/*
 * Dispatches a list of VBDemo references to the node lists of BadJob1 tags. For each reference
 * whose TagKey is in range, it tries that tag's nodes in order and stops at the first one that
 * reports a match. GetPosition calls EndOfLine and SetJSMode calls CreationImpl, and both pass a
 * nesting depth one higher than they received.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using FlexCel.Core;

    #endregion

    #region Class InputTypeModel

    internal class InputTypeModel : FixedField
    {
        protected void GetPosition(VBDemo[] FontColor, RestClient OnErrorHook, BadJob1 NameToken, int TrueStatement, int Posted, SparkleGit Dropped)
        {

            // Depth guard: more than 100 nested levels raises ErrTooManyNestedObjects. This bounds
            // recursion through nodes that dispatch back into these methods.
            if (TrueStatement > 100) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
            for (int i = 0; i < FontColor.Length; i++)
            {
                VBDemo rDest = FontColor[i];
                // A TagKey outside the BadJob1 range is skipped rather than treated as an error.
                if (rDest.TagKey >= NameToken.IndexSizes) continue;
                TaggerUtil tg = NameToken[rDest.TagKey];

                for (int j = 0; j < tg.CommitPosition.Length; j++)
                {
                    AttributedNode fc = tg.CommitPosition[j];
                    if (fc != null  && fc.EndOfLine(OnErrorHook, NameToken, TrueStatement + 1, Dropped, tg.GrfStateBits)) break;

                }
            }
        }


        protected void SetJSMode(VBDemo[] NamespaceID, RestClient RouteIndex, BadJob1 ThisName, int IsAlive, int SaveAll, int[] IsCancel, int RootVisual, SparkleGit RogueProperty)
        {

            if (IsAlive > 100) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
            for (int i = 0; i < NamespaceID.Length; i++)
            {
                VBDemo rDest = NamespaceID[i];
                if (rDest.TagKey >= ThisName.IndexSizes) continue;
                TaggerUtil tg = ThisName[rDest.TagKey];

                for (int j = 0; j < tg.CommitPosition.Length; j++)
                {
                    AttributedNode fc = tg.CommitPosition[j];
                    if (fc != null && fc.CreationImpl(RouteIndex, ThisName, IsAlive + 1, IsCancel, RootVisual, RogueProperty, tg.GrfStateBits)) break;
                }
            }
            // Runs after every reference has been tried, whether or not any node matched.
            RouteIndex.CreateBehavior(SaveAll);
        }
    }
    #endregion
}
