/*
 * Static helpers that turn text into bytes and pass them to a PersonModel writer. Plain writes use
 * ASCII. ToRequestValue switches to UTF-16 big endian with a byte order mark when needed, and
 * CanConvertTo uses a given encoder; both pass the bytes through StateFlags.OpenDefault first.
 */
using System.Text;
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Pdf
{
    internal abstract class SomeSettings
    {
        /// <summary>
        /// Encoding.ASCII replaces characters above 127 with a question mark.
        /// </summary>
        internal static readonly Encoding CreateOnly = Encoding.ASCII;

        protected SomeSettings()
        {
        }

        public static void TestNestedNor(PersonModel writer, string text)
        {
            byte[] textBytes = CreateOnly.GetBytes(text);
            writer.ConvertToLong(textBytes);
        }

        public static void OpenWriteAsync(PersonModel writer, string text)
        {
            TestNestedNor(writer, text + OrderStatus.FHasEH);
        }

        public static void ToRequestValue(PersonModel writer, string text)
        {
            bool needsUnicode = false;
            // Any character above 127 switches the whole string to Unicode. "Café" does, because é
            // is 233.
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] > 127)
                {
                    needsUnicode = true;
                }
            }
            VisitTag(writer, text, needsUnicode, "\uFEFF");
        }

        private static void VisitTag(PersonModel writer, string text, bool isUnicode, string prefix)
        {

            byte[] textBytes = null;
            if (isUnicode)
            {
                // The U+FEFF prefix is encoded along with the text, giving FE FF as the first two
                // bytes.
                textBytes = System.Text.Encoding.BigEndianUnicode.GetBytes(prefix + text);
            }
            else
            {
                textBytes = CreateOnly.GetBytes(text);
            }

            byte[] encodedBytes = StateFlags.OpenDefault(textBytes);
            writer.ConvertToLong(encodedBytes);
        }

        public static void CanConvertTo(PersonModel writer, string text, UlongParser dec1)
        {


            byte[] encodedBytes = null;
            encodedBytes = dec1.AddResources(text);

            byte[] textBytes = StateFlags.OpenDefault(encodedBytes);
            writer.ConvertToLong(textBytes);
        }
    }

}
