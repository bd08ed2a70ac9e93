/*
 * A MethodPattern carrying an array of UnicodeString. ValidateBytes copies the object and gives
 * the copy its own array, though the array elements themselves are shared, since Array.Clone is
 * shallow.
 */
namespace FlexCel.Core
{
    internal class EntryElement: MethodPattern
    {
        internal UnicodeString[] ResetContent;

        internal EntryElement(OperationType VersionFile, UnicodeString[] ResponseText, int Position)
            : base(VersionFile, Position)
        {
            ResetContent = ResponseText;
        }

        internal override Matcher ValidateBytes()
		{
			EntryElement res = (EntryElement)MemberwiseClone();
			res.ResetContent = (UnicodeString[])ResetContent.Clone();
			return res;
		}

        internal override bool TestSetByName(Matcher EscapedValue)
        {
            if (!base.TestSetByName(EscapedValue)) return false;

            EntryElement oh = EscapedValue as EntryElement;
            if (oh == null) return false;

            // Matching compares only the array lengths, so arrays of equal length but different
            // contents still match.
            if (oh.ResetContent.Length != ResetContent.Length) return false;

            return true;
        }
    }
}
