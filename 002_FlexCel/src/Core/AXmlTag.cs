/*
 * Bundles a double, a string and a TUIFontStyle into one value with field-by-field equality.
 * Equals defers to ==, which compares all three fields, and the hash combines the same three field
 * hashes through RgbFixture.Uncache, so equal values hash alike.
 */
namespace FlexCel.Core
{
	internal struct AXmlTag
	{
		internal string OptionsRequest;
		internal double AlphaOnly;
		internal TUIFontStyle ClaimedXri;

		internal AXmlTag(double notNullTwo, string uploadDate, TUIFontStyle paramType)
		{
			AlphaOnly = notNullTwo;
			OptionsRequest = uploadDate;
			ClaimedXri = paramType;
		}

		public override bool Equals(object obj)
		{
			// A boxed value of any other type, or null, returns false here before the unboxing
			// cast can fail.
			if (!(obj is AXmlTag)) return false;
			return (AXmlTag)obj == this;
		}

		public static bool operator ==(AXmlTag disposal, AXmlTag entry)
		{
			return disposal.AlphaOnly == entry.AlphaOnly
				&& disposal.OptionsRequest == entry.OptionsRequest
				&& disposal.ClaimedXri == entry.ClaimedXri;
		}

		public static bool operator !=(AXmlTag disposal, AXmlTag entry)
		{
			return !(disposal == entry);
		}

		public override int GetHashCode()
		{
			return RgbFixture.Uncache
			(
				AlphaOnly.GetHashCode(),
				OptionsRequest.GetHashCode(),
				((int)ClaimedXri).GetHashCode()
			);
		}
	}
}
