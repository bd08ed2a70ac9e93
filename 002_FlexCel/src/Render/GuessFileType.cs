/*
 * Holds two public long values, MainAssembly and Placeholder, with no behavior.
 */
#nullable disable warnings

namespace FlexCel.Render
{
    internal class GuessFileType
    {
        public long MainAssembly;
        public long Placeholder;
    }
}
