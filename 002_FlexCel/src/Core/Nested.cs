/*
 * Parses and frames data for the rest of the library. ThingService strips decorations from a
 * number's text in a fixed order (parentheses, percent sign, currency symbol, then the space after
 * a leading minus) and sets a flag for each decoration it removes. FatalException writes
 * deflate-compressed data between a two-byte header and a big-endian Adler-32 checksum. It can do
 * this in one call, or through repeated PreOrder or GetPinvokeMap calls that end with
 * AllocConsole, and it can also decompress such data. The remaining classes are small reflection
 * and string helpers and a holder of four integers.
 */
using System.Globalization;
using System.Reflection;
using System.IO.Compression;
using System.IO;
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{

    /// <summary>
    /// Each flag records one decoration removed from the text, and Products receives the text
    /// without it.
    /// </summary>
    internal struct ThingService
    {
        /// <summary>
        /// Set when a leading or trailing percent sign was removed.
        /// </summary>
        internal bool Indexer;
        /// <summary>
        /// Set when the culture's currency symbol was removed.
        /// </summary>
        internal bool NoInputHint;
        /// <summary>
        /// Set when number-like text was wrapped in parentheses.
        /// </summary>
        internal bool ParamPtr;
        /// <summary>
        /// Set when the original text holds an E or e after its first character.
        /// </summary>
        internal bool ChunkIndex;

        internal ThingService(string MaxPoolSize, System.Globalization.CultureInfo MaxAge, out string Products)
        {
            // A struct constructor must assign every field before it can call instance methods on
            // this.
            this.Indexer = false;
            this.NoInputHint = false;
            this.ParamPtr = false;
            this.ChunkIndex = false;

            // Tests the untouched input case-insensitively, so "1e5" gives true, while "E5" gives
            // false because the match must be past index 0.
            this.ChunkIndex = MaxPoolSize.ToUpperInvariant().IndexOf('E') > 0;

            // Each stage takes the previous stage's output. For example, "(50%)" becomes "50%"
            // with ParamPtr set, then "50" with Indexer set.
            this.WriteFatHeader(MaxPoolSize, MaxAge.NumberFormat, out Products);
            string Products_loc1;
            Products_loc1 = Products;

            this.EndOfWord6(Products_loc1, out Products);
            Products_loc1 = Products;

            this.SetInput(Products_loc1, MaxAge.NumberFormat, out Products);
            Products_loc1 = Products;

            VerifyString(Products_loc1, MaxAge.NumberFormat.NegativeSign, out Products); //remove spaces after -.
        }

        /// <summary>
        /// Joins a leading negative sign to the number when whitespace follows it, so "- 12"
        /// becomes "-12". Any other text is returned as given.
        /// </summary>
        private static void VerifyString(string DisposingField, string LuisServiceIds, out string ByteArray)
        {
            if (DisposingField.StartsWith(LuisServiceIds, StringComparison.Ordinal))
            {
                string After_Minus = DisposingField.Remove(0, LuisServiceIds.Length);
                if (After_Minus.Length > 0 && char.IsWhiteSpace(After_Minus[0]))
                {
                    ByteArray = (LuisServiceIds + After_Minus.Trim());
                    return;
                }
            }

            ByteArray = DisposingField;
        }

        /// <summary>
        /// Check if the cell holds a number with parethesis around it: "(text)"
        /// </summary>
        private void WriteFatHeader(string CacheDirectory, System.Globalization.NumberFormatInfo AuthorAge, out string RefireCount)
        {
            // Parentheses are removed only when the inner text starts with a digit, the currency
            // symbol, '%' or the decimal separator. "( 12 )" gives "12" with ParamPtr set, but
            // "(abc)" keeps its parentheses.
            this.ParamPtr = false;
            string TryText = CacheDirectory.Trim();

            if (TryText.StartsWith("(", StringComparison.Ordinal) && TryText.EndsWith(")", StringComparison.Ordinal))
            {
                RefireCount = TryText.Substring(1, TryText.Length - 2).Trim();

                if (RefireCount.Length > 0 && (char.IsDigit(RefireCount[0]) || RefireCount.StartsWith(AuthorAge.CurrencySymbol, StringComparison.Ordinal) || RefireCount[0] == '%' || RefireCount.StartsWith(AuthorAge.NumberDecimalSeparator, StringComparison.Ordinal)))
                {
                    this.ParamPtr = true;
                    return;
                }
            }

            // Every path that does not match returns the trimmed text, not the raw input.
            RefireCount = TryText;
        }

        private void EndOfWord6(string Asserts, out string Postfixes)
        {
            // Only one percent sign is removed, and a leading one is checked first, so "%5%"
            // becomes "5%".
            string WithoutSpaces = Asserts.Trim();
            if (WithoutSpaces.StartsWith("%", StringComparison.Ordinal))
            {
                this.Indexer = true;
                Postfixes = WithoutSpaces.Substring(1);
                return;
            }

            if (WithoutSpaces.EndsWith("%", StringComparison.Ordinal))
            {
                this.Indexer = true;
                Postfixes = WithoutSpaces.Substring(0, WithoutSpaces.Length - 1);
                return;
            }

            // With no percent sign, the input is returned untrimmed and Indexer is cleared.
            Postfixes = Asserts;
            this.Indexer = false;
        }

        private void SetInput(string UserQuestion, System.Globalization.NumberFormatInfo ForeignKeys, out string VisualTop)
        {
            this.NoInputHint = false;
            VisualTop = UserQuestion;

            // A culture without a currency symbol leaves the text unchanged.
            if (ForeignKeys.CurrencySymbol == null)
            {
                return;
            }

            string TryText = UserQuestion.Trim();

            int SymbolPos = TryText.IndexOf(ForeignKeys.CurrencySymbol, StringComparison.Ordinal);
            // Leading case: the symbol sits within the first three characters and only '-' or '('
            // precede it, so "-$5" becomes "-5".
            if (SymbolPos >= 0)
            {
                if (SymbolPos < 3)
                {
                    bool Hyphen = true;
                    for (int k = 0; k < SymbolPos; k++)
                    {
                        if (TryText[k] != '-' && TryText[k] != '(')
                        {
                            Hyphen = false;
                            break;
                        }
                    }

                    if (Hyphen)
                    {
                        this.NoInputHint = true;
                        VisualTop = TryText.Remove(SymbolPos, ForeignKeys.CurrencySymbol.Length).Trim();
                        return;
                    }

                }

                // Trailing case: this runs only for the positive patterns that put the symbol
                // after the number (1 is "n$", 3 is "n $"), and only '-' or ')' may follow the
                // symbol. With pattern 3, "5 €" gives "5". The bound uses the untrimmed input
                // length.
                if (SymbolPos > UserQuestion.Length - 3 - ForeignKeys.CurrencySymbol.Length)
                {
                    if (ForeignKeys.CurrencyPositivePattern == 1 || ForeignKeys.CurrencyPositivePattern == 3)
                    {
                        bool Hyphen = true;
                        for (int k = SymbolPos + ForeignKeys.CurrencySymbol.Length; k < TryText.Length; k++)
                        {
                            if (TryText[k] != '-' && TryText[k] != ')')
                            {
                                Hyphen = false;
                                break;
                            }
                        }

                        if (Hyphen)
                        {
                            this.NoInputHint = true;
                            VisualTop = TryText.Remove(SymbolPos, ForeignKeys.CurrencySymbol.Length).Trim();
                            return;
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports whether s contains c, comparing c as a one-character string.
    /// </summary>
    internal static class ServiceElement
	{
        public static bool Unmap2([Keep] string s, [Keep] char c)
		{
			return s.Contains(c.ToString());
		}
	}

    /// <summary>
    /// Reflection helpers that go through TypeInfo or runtime-property APIs.
    /// </summary>
    internal static class UIConstants
    {
        public static bool SimpleUri([Keep] this Type t)
        {
            return t.GetTypeInfo().IsGenericType;
        }

        public static bool IsThisAssigned([Keep] this Type t)
        {
            return t.GetTypeInfo().IsValueType;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "False positive")]
        public static PropertyInfo[] ToUInt32([Keep] [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties)]  this Type t)
        {
            // Returns only public instance properties; static and non-public ones are left out.
            return t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "False positive")]
        public static PropertyInfo HttpUrl([Keep] [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties)] this Type t, [Keep] string name)
        {
            // GetRuntimeProperties also returns static and non-public properties, so the filter
            // keeps those with a public instance getter. The name matches case-insensitively, so
            // "count" finds "Count". The result is null when nothing matches.
            return t.GetRuntimeProperties().Where(Friends => Friends.GetMethod != null && Friends.GetMethod.IsPublic && !Friends.GetMethod.IsStatic && string.Equals(Friends.Name, name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// Returns the name of the method the delegate points to.
        /// </summary>
        public static string AtomHat5([Keep] this Delegate d)
        {
            return d.GetMethodInfo().Name;
        }

    }

    /// <summary>
    /// The output is two fixed header bytes, then deflate data, then four bytes holding the
    /// big-endian Adler-32 of the uncompressed input.
    /// </summary>
    internal sealed class FatalException : IDisposable
    {
        private static readonly byte[] Visual = { 0x78, 0x9C };
        [Keep]
        private DeflateStream Deflater;
        /// <summary>
        /// 65521 is the modulus both Adler sums are reduced by. 5552 is the most bytes summed
        /// before reducing, which keeps s2 within a uint.
        /// </summary>
        private const int SelectionStart = 65521;
        private const int FireOnceNow = 5552;
        /// <summary>
        /// Running checksum of the incremental stream; it is reset to 1 when a stream starts.
        /// </summary>
        private uint InvalidHubMode;

        internal void GetIsCollapsed(byte[] CharacterClass, int Issued, [Keep] Stream OutStream)
        {
            OutStream.Write(Visual, 0, Visual.Length);

            // The using block must end before the checksum is written, so the deflater flushes its
            // last block ahead of the trailer; leaveOpen keeps OutStream usable.
            using (DeflateStream Deflater = new DeflateStream(OutStream, FlexCelConfig.PdfPngCompressionLevel, true))
            {
                Deflater.Write(CharacterClass, Issued, CharacterClass.Length - Issued);
            }
            
            Adler32(CharacterClass, Issued, OutStream);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.IO.MemoryStream.#ctor(System.Byte[],System.Int32,System.Int32,System.Boolean,System.Boolean)")]
        internal void GetETag(byte[] Clauses, int Publisher, Stream FilePattern)
        {
            // Skips the two header bytes at Publisher and the last four trailer bytes. For a
            // 100-byte array with Publisher 0, it reads the 94 bytes from index 2 to 95.
            using (MemoryStream OurStream = new MemoryStream(Clauses, Publisher + 2, Clauses.Length - Publisher - 2 - 4))
            using (DeflateStream Queue = new DeflateStream(OurStream, CompressionMode.Decompress, true))
            {
                Sh.CopyStream(Queue, FilePattern);
            }
        }

        internal void ReleaseLock()
        {
        }
        
        internal void PreOrder(byte[] PersistNull, int Cancel, [Keep] Stream OutStream)
        {
            // The first call of a stream writes the header and opens a deflater that is kept
            // across calls.
            if (Deflater == null)
            {
                OutStream.Write(Visual, 0, Visual.Length);

                Deflater = new DeflateStream(OutStream, FlexCelConfig.PdfPngCompressionLevel, true);
                InvalidHubMode = 1;
            }

            // Compresses everything from Cancel to the end and adds the same range to the
            // checksum, so the trailer matches the data.
            Deflater.Write(PersistNull, Cancel, PersistNull.Length - Cancel);
            InvalidHubMode = Adler32(InvalidHubMode, PersistNull, Cancel, PersistNull.Length - Cancel);
        }

        internal void GetPinvokeMap(byte[] ColorReference, int Opener, int ShowLogo, [Keep] Stream OutStream)
        {
            if (Deflater == null)
            {
                OutStream.Write(Visual, 0, Visual.Length);

                Deflater = new DeflateStream(OutStream, FlexCelConfig.PdfPngCompressionLevel, true);
                InvalidHubMode = 1;
            }

            // Same as PreOrder, but for ShowLogo bytes starting at Opener.
            Deflater.Write(ColorReference, Opener, ShowLogo);
            InvalidHubMode = Adler32(InvalidHubMode, ColorReference, Opener, ShowLogo);
        }

        internal void AllocConsole(Stream AsInt64)
        {
            // Closing flushes the remaining deflate output before the trailer. Clearing the
            // deflater makes the next write start a new stream with a fresh header. Pass the
            // stream the incremental writes went to.
            if (Deflater != null) Deflater.Close();
            Deflater = null;
            MakeService(AsInt64, InvalidHubMode);
        }

        private static uint Adler32(uint AreaName, [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is a pretty sane private method.")] byte[] OptionValues, int Marker, int EndCount)
        {
            // Resumes from a previous value: the low 16 bits are s1 and the high 16 bits are s2. A
            // null array returns 1, the starting value.
            uint s1 = AreaName & 0xFFFF;
            uint s2 = (AreaName >> 16) & 0xFFFF;
            if (OptionValues == null) return 1;

            int blockLength, k;
            int current = Marker;
            while (EndCount > 0)
            {
                // For example, 10000 bytes run as one block of 5552 and one of 4448. A single byte
                // 97 starting from 1 gives s1 = 98 and s2 = 98, which is 0x00620062.
                blockLength = (EndCount < FireOnceNow) ? EndCount : FireOnceNow;
                EndCount -= blockLength;
                for (k = blockLength; k > 0; --k)
                {
                    s1 += OptionValues[current++];
                    s2 += s1;
                }
                s1 %= SelectionStart;
                s2 %= SelectionStart;
            }

            return ((s2 << 16) | s1);
        }

        private static void Adler32([SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is a pretty sane private method.")] byte[] Hamiltonian, int CartSuppliers, Stream Interfaces)
        {
            // Computes a fresh checksum, starting from 1, over the bytes from the offset to the
            // end, then writes it.
            uint IndexSearcher = Adler32(1, Hamiltonian, CartSuppliers, Hamiltonian.Length - CartSuppliers);
            MakeService(Interfaces, IndexSearcher);
        }

        private static void MakeService([SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is a pretty sane private method.")] Stream FullJobName, uint NewEndTime)
        {
            // Writes the most significant byte first, so 0x00620062 becomes 00 62 00 62.
            FullJobName.WriteByte((byte)((NewEndTime >> 24) & 0xFF));
            FullJobName.WriteByte((byte)((NewEndTime >> 16) & 0xFF));
            FullJobName.WriteByte((byte)((NewEndTime >> 8) & 0xFF));
            FullJobName.WriteByte((byte)(NewEndTime & 0xFF));
        }



        #region IDisposable Members

        public void Dispose()
        {
            // Only releases a pending deflater and writes no checksum; AllocConsole is what
            // completes an incremental stream.
            if (Deflater != null) Deflater.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Holds four integers copied unchanged, in order, from the constructor arguments.
    /// </summary>
    internal class Nested
    {
        internal int UriBaseV2;
        internal int FileExtension;
        internal int WriterField;
        internal int RaiseEvent;

        internal Nested(int NodeValue, int IsReadonly, int LogOutput, int RParToken)
        {
            UriBaseV2 = NodeValue;
            FileExtension = IsReadonly;
            WriterField = LogOutput;
            RaiseEvent = RParToken;
        }
    }

}
