/*
 * Declares a PDF tagger type that adds nothing beyond a constructor and inherits its behavior from
 * Migrator.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    internal class TraceLogger: Migrator, IPdfTeardownTagger, IPdfTagger
    {
        /// <summary>
        /// Passes all three arguments unchanged and in the same order to the Migrator constructor.
        /// </summary>
        public TraceLogger(JsonLists IsInitialized, Watcher AbsolutePath, MockNormalMode ProviderTypes)
            : base(IsInitialized, AbsolutePath, ProviderTypes)
        {
        }
    }
}
