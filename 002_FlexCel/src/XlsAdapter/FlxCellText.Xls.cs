/*
 * Keeps two count values in a DropModel buffer. Each setter also writes a size derived from the
 * count at a paired offset.
 */
namespace FlexCel.XlsAdapter
{
    internal class Cookies: DropModel
    {
        internal bool IndentString;

        internal Cookies(int Offset, byte[] QueueStatus, VBLexerMemento SSParser): base(Offset, QueueStatus, SSParser)
        {
            IndentString = false;
        }

        /// <summary>
        /// Starts with an 8-byte buffer at offset 128 and no parser, and sets IndentString, which
        /// the other constructor clears.
        /// </summary>
        internal Cookies(): this(128, new byte[8], null)
        {
            IndentString = true;
        }

        internal int ObjectCount
        {
            get
            {
                // Returns the stored value, which is one more than the count that was set: setting
                // 2 reads back 3.
                return MakeCamelCase(4);
            }
            set
            {
                if (value <= 0)
                {
                    FormatText(0, 0);
                    FormatText(4, 0);
                }
                else if (value < 8)
                {
                    // Setting 2 stores 17 + 3 * 12 = 53 and 3. Values of 8 and above store 113 and
                    // 8, which is the same as setting 7.
                    FormatText(0, 17 + (1 + value) * 12);
                    FormatText(4, 1 + value);
                }
                else
                {
                    FormatText(0, 113);
                    FormatText(4, 8);
                }
            }
        }

        internal int ThrowToken
        {
            get
            {
                return MakeCamelCase(6);
            }
            set
            {
                if (value <= 0)
                {
                    FormatText(2, 0);
                    FormatText(6, 0);
                }
                else if (value < 8)
                {
                    FormatText(2, 17 + (1 + value) * 12);
                    FormatText(6, 1 + value);
                }
                else
                {
                    FormatText(2, 113);
                    FormatText(6, 8);
                }
            }
        }
    }
}
