/*
 * Applies handlers across the data. For each tag in SyntaxErrors, BuildResult gives lookup
 * indexes. For each lookup the position loop runs over the data, and at each position the Sample's
 * handlers are tried in order until one's OperatorNN returns true.
 */
using FlexCel.Core;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{
    internal class GroupByInfo : DumpingHandler

    {

        internal void IsArrayImpl(MatcherHelpers IsOriginalFile, int[] WordNavigator, int HasSetter, MvxException Object1)
        {

            WeirdType[] tags = IsOriginalFile.SyntaxErrors;
            // No tags means nothing runs.
            if (tags == null || tags.Length == 0) { return; }

            for (int i = 0; i < tags.Length; i++)
            {

                ushort[] lookupIndexes = LazyLoading.BuildResult(tags[i]);
                // Null means BuildResult found no entry for this tag, so the tag is skipped.
                if (lookupIndexes == null) { continue; }
                for (int j = 0; j < lookupIndexes.Length; j++)
                {
                    // The position loop restarts for each lookup, so a lookup finishes its pass
                    // before the next one begins.
                    for (IsOriginalFile.FindIndex(); IsOriginalFile.IsCheckIntent(); IsOriginalFile.HasKeys())
                    {
                        Sample oContent = SingleNodeWeb[lookupIndexes[j]];
                        for (int k = 0; k < oContent.Cuisine.Length; k++)
                        {
                            GacEntry oKey = oContent.Cuisine[k];

                            // Stops at the first handler that applies, so handler order decides
                            // which wins. Null slots are skipped.
                            if (oKey != null && oKey.OperatorNN(IsOriginalFile, SingleNodeWeb, 0, WordNavigator, HasSetter, Object1, oContent.OPUriSsl)) { break; }
                        }
                    }
                }
            }

        }
    }




}
