/*
 * Stores a name as encoded bytes in the base record's GrfStateBits, encoding with the DumpResponse
 * mode on write and decoding from offset 0 on read. Static helpers enforce naming rules. FileUrl
 * accepts a name that starts with an ASCII letter, is shorter than 32 characters and contains only
 * ASCII letters, digits and underscores. It either returns false or reports an error, depending on
 * its flag. TryDeserialize turns arbitrary text into a name that meets those rules and falls back
 * to "Sheet" when no letter is found.
 */
using FlexCel.Core;
using EDFXDocumentInformation = FlexCel.XlsAdapter.Biff8.DocumentInformation;
using FlexCel.XlsAdapter.Biff8;
using System.Text;
using System.Runtime.InteropServices;




namespace FlexCel.XlsAdapter
{
    internal class Shortcut : HexFixture
    {
        internal Shortcut(int BodyOnly, byte[] ConstructorMap, BindingInit TryEnd) : base(BodyOnly, ConstructorMap, TryEnd)
        {
        }

        /// <summary>
        /// Creates a name record and sets its name.
        /// </summary>
        /// <param name="IsExtension">Name of the new name record.</param>
        internal Shortcut(string IsExtension) : base(442, FlexCel.Core.Combinator.SetItemsSource<byte>(), null)
        {
            // Sizes the buffer from the encoded length before writing, the same sequence the
            // Ellipsis setter uses.
            var NameStr = new QnAMakerResult(Attendee.DumpResponse, IsExtension, null, false);
            GrfStateBits = new byte[NameStr.SpecAbsTests()];
            NameStr.TestNaN(GrfStateBits, 0);
        }

        /// <summary>
        /// Gets or sets the name stored in this record.
        /// </summary>
        internal string Ellipsis
        {
            // Decodes from this record starting at offset 0, the position the setter writes to.
            get { int Tmp = 0; HexFixture MyName = this; return new QnAMakerResult(Attendee.DumpResponse, ref MyName, ref Tmp).TestModelXml; }
            set {
                var NameStr = new QnAMakerResult(Attendee.DumpResponse, value, null, false);
                GrfStateBits = new byte[NameStr.SpecAbsTests()];
                NameStr.TestNaN(GrfStateBits, 0);
            }
        }

        private static bool Simplify(char AsOfUtc)
        {
            // ASCII only, so accented or other non-Latin letters are rejected.
            if (AsOfUtc >= 'A' && AsOfUtc <= 'Z') return true;
            if (AsOfUtc >= 'a' && AsOfUtc <= 'z') return true;
            return false;
        }

        private static bool FetchAttribute(char FilteredItems)
        {
            if (Simplify(FilteredItems)) return true;
            if (FilteredItems >= '0' && FilteredItems <= '9') return true;
            if (FilteredItems == '_') return true;

            return false;
        }

        public static bool FileUrl(string SemicolonToken, bool Property3)
        {
            // Null or empty names count as valid.
            if (string.IsNullOrEmpty(SemicolonToken)) return true;
            if (!Simplify(SemicolonToken[0]))
            {
                // With Property3 false, each failed rule returns false; otherwise the matching
                // error is raised.
                if (!Property3) return false;
                XlsMessages.ThrowException(XlsErr.ErrInvalidCodeNameStart, SemicolonToken);
            }
            // Accepts at most 31 characters.
            if (SemicolonToken.Length >= 32)
            {
                if (!Property3) return false;
                XlsMessages.ThrowException(XlsErr.ErrInvalidCodeNameLen);
            }


            // Starts at 1 because the first character was already checked to be a letter.
            for (int SortIdx = 1; SortIdx < SemicolonToken.Length; SortIdx++)
            {
                if (!FetchAttribute(SemicolonToken[SortIdx]))
                {
                    if (!Property3) return false;
                    XlsMessages.ThrowException(XlsErr.ErrInvalidCodeNameChar, SemicolonToken, SortIdx);
                }
            }
            return true;
        }

        public static string TryDeserialize(string Emptyweight)
        {
            // With no usable input, the default name is returned.
            if (string.IsNullOrEmpty(Emptyweight)) return "Sheet";

            var ListName = new StringBuilder();

            int SortIdx = 0;
            // Skips leading non-letters: "12 Sales" starts at 'S'.
            while (!Simplify(Emptyweight[SortIdx]))
            {
                SortIdx++;
                if (SortIdx >= Emptyweight.Length) return "Sheet";
            }
            ListName.Append(Emptyweight[SortIdx]);

            for (int Cnt = SortIdx + 1; Cnt < Emptyweight.Length; Cnt++)
            {
                // Cnt counts positions in the input, so the result covers source indexes SortIdx
                // through 24, at most 25 characters, which is well under FileUrl's limit.
                if (Cnt > 24) return ListName.ToString();

                if (FetchAttribute(Emptyweight[Cnt]))
                {
                    ListName.Append(Emptyweight[Cnt]);
                }
                else
                {
                    // Each invalid character becomes an underscore, so "Sales Data-1" gives
                    // "Sales_Data_1".
                    ListName.Append('_');
                }
            }
            return ListName.ToString();
        }
    }
}
