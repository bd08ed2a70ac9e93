/*
 * Shared helpers for rule classes. For each SharpenData entry they look up a SnippetType in the
 * WorkerRole and try its TrackerRaw entries, passing the depth one level deeper each time.
 */
namespace FlexCel.Pdf
{
    internal class WeirdEndPoint: LazyLogger
    {
        #region GetShape and SetShapes
        protected void GetStackValue(SharpenData[] LowerDashes, OpenIdLogin ContentMd5, WorkerRole EndOffset, int FillColor, int NamespaceID, PixelOp EmailLink)
        {
            // Depth guard: calls at depths 0 through 100 run, and the nested call made at depth
            // 100 arrives with 101 and throws ErrTooManyNestedObjects.
            if (FillColor > 100) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);
            for (int j = 0; j < LowerDashes.Length; j++)
            {
                SharpenData sh = LowerDashes[j];
                // An entry whose ShortInlineR is not below the WorkerRole count is ignored rather
                // than read out of range.
                if (sh.ShortInlineR >= EndOffset.KeyType) continue;
                SnippetType gl = EndOffset[sh.ShortInlineR];
                for (int i = 0; i < gl.TrackerRaw.Length; i++)
                {
                    TypeElement sd = gl.TrackerRaw[i];
                    // Within one SnippetType, the first TrackerRaw entry that succeeds ends the
                    // attempts.
                    if (sd != null && sd.ListFiles(ContentMd5, EndOffset, FillColor + 1, EmailLink, gl.PixelPerPoint)) break;
                }
            }
        }

        protected void AddSeats(SharpenData[] Oridinal, OpenIdLogin ExpectedType, WorkerRole CustomerName, int Flags64, int OnOverflow, int[] ILRanges, int LearnMoreLink, PixelOp ListenPort)
        {
            if (Flags64 > 100) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);
            for (int j = 0; j < Oridinal.Length; j++)
            {
                SharpenData sh = Oridinal[j];
                if (sh.ShortInlineR >= CustomerName.KeyType) continue;
                SnippetType gl = CustomerName[sh.ShortInlineR];
                for (int i = 0; i < gl.TrackerRaw.Length; i++)
                {
                    TypeElement sd = gl.TrackerRaw[i];
                    if (sd != null && sd.WriteLiteralTo(ExpectedType, CustomerName, Flags64 + 1, ILRanges, LearnMoreLink, ListenPort, gl.PixelPerPoint)) break;
                }
            }
            // Called once, after all entries have been applied, with the length the caller
            // matched.
            ExpectedType.ParseHexString(OnOverflow);
        }
        #endregion
    }
}
