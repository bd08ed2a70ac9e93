/*
 * Holds a font name, style and size as one value, compared field by field so equal combinations
 * also hash alike and can act as keys in hash-based collections.
 */
using System;
using System.Security.Cryptography;
using FlexCel.Core;
using CompatibilityHelper = FlexCel.Core.CompatibilityHelper;
using System.IO.Compression;

namespace FlexCel.Pdf
{
    internal struct CompileSym
    {
        public string MockConsole;
        public FlexCel.Core.TUIFontStyle WrittenPos;
        public double TopLevel;

        public CompileSym(string fontName, FlexCel.Core.TUIFontStyle fontStyle, double fontSize)
        {
            MockConsole = fontName;
            WrittenPos = fontStyle;
            TopLevel = fontSize;
        }


        public override bool Equals(object obj)
        {
            if (!(obj is CompileSym)) return false;
            CompileSym a = (CompileSym)obj;
            // String equality is by value, so two null names match; a NaN size never equals
            // itself.
            return MockConsole == a.MockConsole && WrittenPos == a.WrittenPos && TopLevel == a.TopLevel;
        }

        public override int GetHashCode()
        {
            // A null name hashes as 0, so a default instance hashes without throwing.
            return CastType.GetPropSig((MockConsole == null ? 0 : MockConsole.GetHashCode()), WrittenPos.GetHashCode(), TopLevel.GetHashCode());
        }

        public static bool operator ==(CompileSym left, CompileSym right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CompileSym left, CompileSym right)
        {
            return !(left == right);
        }

        internal void TestGeoNear()
        {
            MockConsole = "";

            // Clears only the Italic flag and leaves any other style flags set.
            WrittenPos &= ~TUIFontStyle.Italic;
            TopLevel = -1;
        }
    }
}
