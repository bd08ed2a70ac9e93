/*
 * Static helpers that write text to a PDF stream as raw ASCII, as ASCII followed by a newline, or
 * as an escaped string.
 */
using FlexCel.Core;
using System;
using System.Text;

namespace FlexCel.Pdf
{
    internal abstract class TableItem
    {
        protected TableItem()
        {
        }

        #region Static Methods
        [Borrower]
        internal static readonly Encoding MockScheduler = EncodingHelper.ASCII;

        public static void Authenticate(SimpleObjectC Stream, string Text)
        {
            byte[] NewLineBytes = MockScheduler.GetBytes(Text);
            Stream.GetRuleSet(NewLineBytes);
        }


        public static void FindModelType(SimpleObjectC Stream, string Text)
        {
            Authenticate(Stream, Text + TPdfTokens.NewLine);
        }

        /// <summary>
        /// Any character above 127 switches the whole text to UTF-16 big-endian with a U+FEFF byte
        /// order mark; otherwise it is written as ASCII.
        /// </summary>
        public static void MemberLookup(SimpleObjectC Stream, String Text)
        {
            bool NeedsUnicode = false;
            for (int i = 0; i < Text.Length; i++)
            {
                if (Text[i] > 127)
                {
                    NeedsUnicode = true;
                }
            }

            SetContext(Stream, Text, NeedsUnicode, "\xfeff");
        }

        private static void SetContext(SimpleObjectC Stream, String aValue, bool NeedsUnicode, string UnicodePrefix)
        {
            byte[] StringBytes;
            if (NeedsUnicode)
            {
                StringBytes = Encoding.BigEndianUnicode.GetBytes(UnicodePrefix + aValue);
            }
            else
            {
                StringBytes = MockScheduler.GetBytes(aValue);
            }
            // ForwardTo escapes the bytes but adds no enclosing parentheses.
            byte[] Bytes = NotHandled.ForwardTo(StringBytes);
            Stream.GetRuleSet(Bytes);
        }

        #endregion

    }
}
