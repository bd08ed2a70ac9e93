/*
 * Writes PDF marked-content operators to a stream. ForMessage emits the tag name, a property block
 * and the BDC operator. SetCountZero emits the matching EMC, so each ForMessage call needs a later
 * SetCountZero.
 */
using System.Globalization;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    static class CommitDecision
    {
        internal static void ForMessage(ServiceHandle stream, string tag, 
            int mcid, string actualText)
        {
            BrowserContext.ReplaceWith(stream, "/" + tag);
            Input1Checker.TryGetMember(stream);

            // A negative mcid writes no marked-content id. Invariant culture keeps locale
            // separators out of the number.
            if (mcid >= 0)
            {
                BrowserContext.ReplaceWith(stream, TPdfTokens.GetString(TPdfToken.MCIDName));
                BrowserContext.ReplaceWith(stream, " ");
                BrowserContext.ReplaceWith(stream, mcid.ToString(CultureInfo.InvariantCulture));
            }

            if (!string.IsNullOrEmpty(actualText)) 
                BrowserContext.ReplaceWith(stream, actualText);

            Input1Checker.HasRules(stream);

            BrowserContext.GetFolderValue(stream, TPdfTokens.GetString(TPdfToken.CommandBDC));
        }

        internal static void SetCountZero(ServiceHandle stream)
        {
            BrowserContext.GetFolderValue(stream, TPdfTokens.GetString(TPdfToken.CommandEMC));
        }
    }
}
