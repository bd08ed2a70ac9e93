/*
 * Holds nine boolean flags as a value type with value equality: == compares every flag, != negates
 * it, Equals(object) unpacks its argument with FlxUtils.IsValType and then uses ==, and
 * GetHashCode combines the same nine flags, so values that compare equal also hash alike.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal struct BlobProperties
	{
		internal bool allWhite;
		internal bool vertLines;
		internal bool horizLines;
		internal bool glassRect;
		internal bool printRowCol;
		internal bool showDraft;
		internal bool disableRelFmt;
		internal bool disableWindow;
		internal bool fitToPage;

        /// <summary>
        /// Any new field must be listed both here and in GetHashCode, so that values which compare
        /// equal keep equal hash codes.
        /// </summary>
        public static bool operator==(BlobProperties a, BlobProperties b)
        {
            return (a.allWhite == b.allWhite &&
                    a.vertLines == b.vertLines &&
                    a.horizLines == b.horizLines &&
                    a.glassRect == b.glassRect &&
                    a.printRowCol == b.printRowCol &&
                    a.showDraft == b.showDraft &&
                    a.disableRelFmt == b.disableRelFmt &&
                    a.disableWindow == b.disableWindow &&
                    a.fitToPage == b.fitToPage);
        }

        public static bool operator !=(BlobProperties a, BlobProperties b)
        {
            return !(a==b);
        }

        public override bool Equals(object obj)
        {
            BlobProperties tmp;
            if (!FlxUtils.IsValType(obj, out tmp)) return false;
            return tmp == this;
        }

        public override int GetHashCode()
        {
            return FlxHash.HashCodes(allWhite, vertLines, horizLines, glassRect, printRowCol, showDraft, disableRelFmt, disableWindow, fitToPage);
        }
    }
}
