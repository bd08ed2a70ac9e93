/*
 * Holds the unlicensed-font action and fallback name used by font loading, plus an empty string
 * dictionary type.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal struct Kernel32
    {
        public TUnlicensedFontAction ResolveResults;
        public string Indices;

        internal string GetText()
        {
            // An empty or null name falls back to "Arial".
            return string.IsNullOrEmpty(Indices) ? "Arial" : Indices;
        }

        internal static Kernel32 CreateNew()
        {
            // Error action with no name, so the fallback is "Arial" and no further replacement can
            // happen.
            return new Kernel32 { ResolveResults = TUnlicensedFontAction.Error, Indices = null };
        }

    }

    internal class Accessor : Dictionary<string, string>
    { }

}
