/*
 * Holds what to do about an unlicensed font and which font name to use instead, defaulting to
 * Arial.
 */
using System;

namespace FlexCel.Pdf
{
    internal struct Comparison
    {
        public TUnlicensedFontAction HttpPipe;
        public string Access;

        internal string SerializeTest()
        {
            // Both null and empty names fall back to "Arial".
            if (!String.IsNullOrEmpty(Access)) return Access;
            return "Arial";
        }

        /// <summary>
        /// Default value: the Error action with no name set.
        /// </summary>
        static internal Comparison NamedArgs()
        {
            return new Comparison() { HttpPipe = TUnlicensedFontAction.Error, Access = null };
        }
    }
}
