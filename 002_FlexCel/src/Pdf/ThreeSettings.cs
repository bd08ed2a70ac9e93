/*
 * Applies feature lookups over the glyph data in pdfSC, one lookup at a time, following the lookup
 * lists stored for each entry of pdfSC.BaseUrl in order.
 */
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// Applies the lookups of each feature. For internal use only.
    /// </summary>
    internal sealed class ThreeSettings: TextAnchor
    {
        internal void ReaderRead(ArgbFunction pdfSC, int[] inputIndices, int inputIndicesOffset, VBLexerMemento args)
        {
            Candidate[] cls = pdfSC.BaseUrl;
            if (cls == null || cls.Length == 0) return;

            for (int i = 0; i < cls.Length; i++)
            {
                ushort[] lookupIndices = StatsPeriod.Decrypt(cls[i]);
                if (lookupIndices == null) continue;

                for (int k = 0; k < lookupIndices.Length; k++)
                {
                    // Each lookup gets its own pass. DecrementTest is called first, then the loop
                    // runs while TestBoolean holds, calling FormatCommas after every step whether
                    // or not a subtable matched.
                    pdfSC.DecrementTest();
                    while (pdfSC.TestBoolean())
                    {
                        DateAuto lkp = PtSubject[lookupIndices[k]];
                        for (int t = 0; t < lkp.MetaWrite.Length; t++)
                        {
                            FancyReader tbl = lkp.MetaWrite[t];
                            // Subtables are tried in order at nesting level 0, and the first one
                            // that reports success ends the step.
                            if (tbl != null && tbl.PrintDouble(pdfSC, PtSubject, 0, inputIndices, inputIndicesOffset, args, lkp.ShortTypeName)) break;
                        }
                        pdfSC.FormatCommas();
                    }
                }
            }
        }
    }
}
