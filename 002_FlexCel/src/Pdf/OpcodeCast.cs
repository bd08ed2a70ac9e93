/*
 * For each entry of BuiltInKey.SharedSet, looks up an index list in Deserializers. For each index
 * it makes one pass over BuiltInKey, and at every step tries the TrackerRaw entries of
 * PwcsName[index] in order until one WriteLiteralTo call succeeds.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class OpcodeCast : Instance1
    {
        #region Internal Methods
        internal void ListUsers(OpenIdLogin BuiltInKey, int[] BorderFactory, int BuildDialog, PixelOp QueenIsabella)
        {
            PromptTextBox[] OtherChars = BuiltInKey.SharedSet;
            // Does nothing when SharedSet is null or empty; an entry with no TestOutReduce result
            // is skipped.
            if (OtherChars == null || OtherChars.Length == 0) return;
            for (int k = 0; k < OtherChars.Length; k++)
            {
                ushort[] LocalNamespaceSettings = Deserializers.TestOutReduce(OtherChars[k]);
                if (LocalNamespaceSettings != null)
                    for (int i = 0; i < LocalNamespaceSettings.Length; i++)
                    {
                        // Each index gets its own full pass: OnLostFocus restarts it, GetPacks
                        // keeps it going, and SetAsIncoming runs after every step whether or not
                        // an entry matched.
                        BuiltInKey.OnLostFocus();
                        while (BuiltInKey.GetPacks())
                        {
                            SnippetType t = PwcsName[LocalNamespaceSettings[i]];
                            for (int j = 0; j < t.TrackerRaw.Length; j++)
                            {
                                TypeElement pt = t.TrackerRaw[j];
                                // Nesting depth starts at 0 here, and the first success ends the
                                // attempts for this step.
                                if (pt != null && pt.WriteLiteralTo(BuiltInKey, PwcsName, 0, BorderFactory, BuildDialog, QueenIsabella, t.PixelPerPoint)) break;
                            }
                            BuiltInKey.SetAsIncoming();
                        }
                    }
            }
        }
        #endregion
    }
}
