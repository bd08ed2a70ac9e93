/*
 * For each entry of ExceptionModule.Ellipsis, looks up an index list in Deserializers. For each
 * index it makes one pass over ExceptionModule, and at every step tries the TrackerRaw entries of
 * PwcsName[index] with ListFiles until one succeeds.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
namespace FlexCel.Pdf {
    internal class QnADialog : Instance1

    {
        #region Internal Methods

        internal void GetStartOfRun(OpenIdLogin ExceptionModule, PixelOp XmlBuiltIn) {
            PromptTextBox[] CopySource = ExceptionModule.Ellipsis;
            // Does nothing when Ellipsis is null or empty; an entry with no TestOutReduce result
            // is skipped.
            if (CopySource == null || CopySource.Length == 0) return;
            for (int k = 0; k < CopySource.Length; k++) {
                ushort[] SubTokens = Deserializers.TestOutReduce(CopySource[k]);
                if (SubTokens != null)
                    for (int i = 0; i < SubTokens.Length; i++) {
                        SnippetType t = PwcsName[SubTokens[i]];
                        // When IsJobStateful(true) holds, the pass is driven by RequestImage,
                        // BitNotTest and GetRank instead of OnLostFocus, GetPacks and
                        // SetAsIncoming; the body of each step is the same in both cases.
                        if (t.IsJobStateful(true)) {
                            ExceptionModule.RequestImage();
                            while (ExceptionModule.BitNotTest()) {
                                for (int j = 0; j < t.TrackerRaw.Length; j++) {
                                    TypeElement pt = t.TrackerRaw[j];
                                    // Nesting depth starts at 0; the first entry that succeeds
                                    // ends the attempts for this step, and the step advances in
                                    // either case.
                                    if (pt != null && pt.ListFiles(ExceptionModule, PwcsName, 0, XmlBuiltIn, t.PixelPerPoint)) break;
                                }
                                ExceptionModule.GetRank();
                            }
                        }
                        else {
                            ExceptionModule.OnLostFocus();
                            while (ExceptionModule.GetPacks()) {
                                for (int j = 0; j < t.TrackerRaw.Length; j++) {
                                    TypeElement pt = t.TrackerRaw[j];
                                    if (pt != null && pt.ListFiles(ExceptionModule, PwcsName, 0, XmlBuiltIn, t.PixelPerPoint)) break;
                                }
                                ExceptionModule.SetAsIncoming();
                            }
                        }
                    }
            }
        }
        #endregion
    }
}
