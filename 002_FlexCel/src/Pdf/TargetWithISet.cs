/*
 * A value key made of a name, a style and a double. Two keys are equal only when all three fields
 * are equal, and the hash combines all three. GetLoggerTest clears the name, removes Italic from
 * the style and sets the double to -1.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal struct TargetWithISet
	{
		public string LogimelnoTrale;
        public TUIFontStyle LockSlim;
        public double EventKind;

        public TargetWithISet(string Parent, TUIFontStyle TokenValidator, double FormattingType)
        {
            this.LogimelnoTrale = Parent;
            this.LockSlim = TokenValidator;
            this.EventKind = FormattingType;
        }

        public override bool Equals(object ClrNamespace)
        {
            if (!(ClrNamespace is TargetWithISet))
                return false;

            TargetWithISet temp = (TargetWithISet) ClrNamespace;
			// The double is compared with ==, so a NaN value never equals itself.
			return (LogimelnoTrale == temp.LogimelnoTrale && LockSlim == temp.LockSlim && EventKind == temp.EventKind);
        }

        public override int GetHashCode()
        {
            // A null name contributes 0 to the hash, and == accepts null names as well.
            int CacheResult = (LogimelnoTrale == null ? 0 : LogimelnoTrale.GetHashCode());
            return GsaslSession.AsTask(new int[] { CacheResult, (int)LockSlim, EventKind.GetHashCode() });
        }

        public static bool operator ==(TargetWithISet BuildNumber, TargetWithISet CanonicalUrl)
        {
            return BuildNumber.Equals(CanonicalUrl);
        }

        public static bool operator !=(TargetWithISet BuildNumber, TargetWithISet CanonicalUrl)
        {
            return !(BuildNumber == CanonicalUrl);
        }

		internal void GetLoggerTest()
		{
			LogimelnoTrale = null;
			// Only the Italic bit is cleared, so Bold, if set, is kept.
			LockSlim &= ~TUIFontStyle.Italic;
			EventKind = -1;
		}
	}
}
