using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace FlexCel.Core
{
    /// <summary>
    /// Normalizes a number string and records which decorations it removed: HashEquivKey for a
    /// percent sign, TheModel for a currency symbol, LastChain for enclosing parentheses, and
    /// Timestamp for an exponent letter.
    /// </summary>
    struct AccountStrings
    {
        /// <summary>
        /// Attempts to parse a number.
        /// </summary>
        internal AccountStrings(string functionPrefixToken, System.Globalization.CultureInfo closeOutput, out string removeFakeLinks)
        {
            // A struct constructor must assign every field before it can call the instance methods
            // below. These four assignments satisfy that rule, even though the helpers overwrite
            // the flags.
            HashEquivKey = false;
            TheModel = false;
            LastChain = false;
            Timestamp = false;

            // The check runs on the raw input, and an 'E' at index 0 does not count: "1.5E3" finds
            // index 3 and sets the flag, while "E5" does not.
            Timestamp = functionPrefixToken.ToUpperInvariant().IndexOf('E') > 0;

            // The three passes chain their output in a fixed order: parentheses, then percent,
            // then currency. For "($1,234)" with symbol "$", the first pass gives "$1,234" and
            // sets LastChain, the second leaves it as is, and the third strips "$" and sets
            // TheModel, giving "1,234".
            LoadBitmap(functionPrefixToken, closeOutput.NumberFormat, out removeFakeLinks);
            BindSetIndex(removeFakeLinks, out removeFakeLinks);
            ForChild(removeFakeLinks, closeOutput.NumberFormat, out removeFakeLinks);

            // Runs last so that it sees the string after parentheses, percent and currency have
            // been removed.
            PauseJobs(removeFakeLinks, closeOutput.NumberFormat.NegativeSign, out removeFakeLinks);
        }

        /// <summary>
        /// Joins a leading negative sign to the number when whitespace follows the sign, so "- 12"
        /// becomes "-12". Any other input comes back unchanged.
        /// </summary>
        private static void PauseJobs(string CastTypeToken, string Author, out string AddNewLines)
        {
            if (CastTypeToken.StartsWith(Author, StringComparison.Ordinal))
            {
                string withoutMinusSign = CastTypeToken.Remove(0, Author.Length);
                // A sign with nothing after it, or with a non-space character after it, is left
                // alone. Trim also removes trailing whitespace from the rest of the string.
                if (withoutMinusSign.Length > 0 && char.IsWhiteSpace(withoutMinusSign[0]))
                {
                    AddNewLines = Author + withoutMinusSign.Trim();
                    return;
                }
            }

            AddNewLines = CastTypeToken;
        }

        void LoadBitmap(string InnerFormat, System.Globalization.NumberFormatInfo FavoriteTeams, out string IsCollapsed)
        {
            LastChain = false;
            string trim = InnerFormat.Trim();

            // For "( 12 )", the inner text is "12" after trimming.
            if (trim.StartsWith("(", StringComparison.Ordinal) && trim.EndsWith(")", StringComparison.Ordinal))
            {
                //Varios countries as in South America that use parenthesis as negative numbers.
                string inner = trim.Substring(1, trim.Length - 2).Trim();
                // The parenthesized content must start with a digit, the culture's currency
                // symbol, '%' or the decimal separator. Otherwise, as with "(abc)", the trimmed
                // text keeps its parentheses and the flag stays false.
                if (inner.Length > 0 && (char.IsDigit(inner[0]) || inner.StartsWith(FavoriteTeams.CurrencySymbol, StringComparison.Ordinal) || inner[0] == '%'
                    || inner.StartsWith(FavoriteTeams.NumberDecimalSeparator, StringComparison.Ordinal)))
                {
                    LastChain = true;
                    IsCollapsed = inner;
                    return;
                }
            }

            // The output is always trimmed on this path, unlike the no-percent path of
            // BindSetIndex.
            IsCollapsed = trim;
        }

        private void BindSetIndex(string Priority, out string BaseAddress)
        {
            string trim = Priority.Trim();
            // The leading test comes before the trailing one, and only one sign is removed, so
            // "%5%" yields "5%".
            if (trim.StartsWith("%", StringComparison.Ordinal))
            {
                HashEquivKey = true;
                BaseAddress = trim.Substring(1);
                return;
            }

            if (trim.EndsWith("%", StringComparison.Ordinal))
            {
                HashEquivKey = true;
                BaseAddress = trim.Substring(0, trim.Length - 1);
                return;
            }

            // When there is no percent sign, the original untrimmed string is passed through and
            // the flag is reset.
            BaseAddress = Priority;
            HashEquivKey = false;
        }

        private void ForChild(string BeginRegex, System.Globalization.NumberFormatInfo Intents, out string IsNoMangle)
        {
            TheModel = false;
            IsNoMangle = BeginRegex;
            // A culture with no currency symbol leaves the string and the flag untouched.
            if (Intents.CurrencySymbol == null) return;

            string trim = BeginRegex.Trim();
            // Only the first occurrence of the symbol is considered.
            int ix = trim.IndexOf(Intents.CurrencySymbol, StringComparison.Ordinal);
            if (ix >= 0)
            {
                // A leading symbol is accepted when it sits within the first three characters and
                // only '-' or '(' come before it. For example, "-$5" has ix=1 and trim[0]='-', so
                // it becomes "-5".
                if (ix < 3)
                {
                    bool canDoIt = true;
                    for (int i = 0; i < ix; i++)
                        if (trim[i] != '-' && trim[i] != '(')
                        {
                            canDoIt = false; break;
                        }

                    if (canDoIt)
                    {
                        TheModel = true;
                        IsNoMangle = BeginRegex.Remove(ix, Intents.CurrencySymbol.Length).Trim();
                        return;
                    }
                }

                // A trailing symbol must lie near the end of the string. For "5$-" the threshold
                // is 3-3-1=-1, so ix=1 qualifies.
                if (ix > BeginRegex.Length - 3 - Intents.CurrencySymbol.Length)
                {
                    // In NumberFormatInfo, positive patterns 1 and 3 put the symbol after the
                    // number, as "n$" and "n $". Trailing symbols are accepted only for those
                    // cultures.
                    if (Intents.CurrencyPositivePattern == 1 || Intents.CurrencyPositivePattern == 3)
                    {
                        //2 (1-a)
                        //1 a-1
                        //3 a-1
                        bool canDoIt = true;

                        // Every character after the symbol must be '-' or ')', so "5$-" becomes
                        // "5-", but "5$x" keeps its symbol.
                        for (int i = ix + Intents.CurrencySymbol.Length; i < trim.Length; i++)
                            if ((trim[i] != '-' && trim[i] != ')'))
                            {
                                canDoIt = false; break;
                            }

                        if (canDoIt)
                        {
                            TheModel = true;
                            IsNoMangle = BeginRegex.Remove(ix, Intents.CurrencySymbol.Length).Trim();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set when a percent sign was stripped. The caller is expected to scale the value
        /// accordingly.
        /// </summary>
        internal bool HashEquivKey; //Scale by 100
        internal bool TheModel;
        internal bool LastChain;
        internal bool Timestamp;
    }

    internal static class UlongParser
    {
        /// <summary>
        /// Matches the character by ordinal comparison.
        /// </summary>
        public static bool TrySetValue3([Keep] string AppendCode, [Keep] char ModState) => AppendCode.Contains(ModState);
    }

    internal static class RealTimer
    {
        /// <summary>
        /// Returns the shared empty array for T instead of allocating a new one.
        /// </summary>
        public static T[] TestUpload<T>() => Array.Empty<T>();
    }

    /// <summary>
    /// Turns byte buffers into strings using the code page given at construction, trying a
    /// pure-ASCII path before loading an Encoding.
    /// </summary>
    internal class InsertPosition
    {
        private readonly int DayOfMonth0;
        private System.Text.Encoding TableNonce;

        public InsertPosition(int GetIsSpecified)
        {
            DayOfMonth0 = GetIsSpecified;
        }

        internal string AppendToString(byte[] IsLeaf, int ExternalTcpIp)
        {
            // A zero count returns early, without resolving any encoding.
            if (ExternalTcpIp == 0) return "";
            // Until the encoding has been loaded, each call first tries ASCII. Once any non-ASCII
            // byte forces a load, the cached encoding decodes all later calls, including plain
            // ASCII ones.
            if (TableNonce == null)
            {
                string res = CreateTagCache(IsLeaf, ExternalTcpIp);
                if (res != null) return res;

                TableNonce = EncodingHelper.GetEncoding(DayOfMonth0);
            }

            return TableNonce.GetString(IsLeaf, 0, ExternalTcpIp);
        }

        /// <summary>
        /// Maps each byte directly to a char and returns null at the first byte above 127, which
        /// tells the caller to fall back to the real encoding.
        /// </summary>
        private static string CreateTagCache(byte[] PolicyUrl, int Indices)
        {
            var sb = new StringBuilder(Indices + 1);
            for (int i = 0; i < Indices; i++)
            {
                if (PolicyUrl[i] > 127)
                    return null;

                sb.Append((char)PolicyUrl[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 1200 is the Windows code page number for UTF-16 little-endian.
        /// </summary>
        internal bool PathResolver => DayOfMonth0 == 1200;

    }

    internal static class CheckedExpr
    {
        /// <summary>
        /// Returns the path were flexcel.core.dll is located
        /// </summary>
        [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("SingleFile", "IL3000:Avoid accessing Assembly file path when publishing as a single file", Justification = "Location works, but returns an empty string if AOT. So we can use it anyway and use empty string to check if we are in AOT or not.")]
        public static string DoAsserts() => AssemblyHelper.GetFlexCelAssembly().Location;
    }

    static class UrlRegistry
    {
        public static bool AdjustBy([Keep] this System.Type t) => t.GetTypeInfo().IsGenericType;
        public static bool ReadTypes([Keep] this System.Type t) => t.GetTypeInfo().IsValueType;

        /// <summary>
        /// Returns only public instance properties, inherited ones included.
        /// </summary>
        public static System.Reflection.PropertyInfo[] FilterInput([Keep] [System.Diagnostics.CodeAnalysis.DynamicallyAccessedMembers(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties)] this System.Type t) =>
            t.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
        /// <summary>
        /// GetRuntimeProperties also returns non-public and static properties, so the filter keeps
        /// those with a public, non-static getter whose name matches case-insensitively. If nothing
        /// matches, the result is null.
        /// </summary>
        public static System.Reflection.PropertyInfo OnSend([Keep] [System.Diagnostics.CodeAnalysis.DynamicallyAccessedMembers(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties)] this System.Type t, [Keep] string name) =>
            t.GetRuntimeProperties()
                .Where(NameCache => NameCache.GetMethod != null && NameCache.GetMethod.IsPublic && !NameCache.GetMethod.IsStatic && string.Equals(NameCache.Name, name, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
        /// <summary>
        /// Gives the name of the method the delegate points to.
        /// </summary>
        public static string VerifyToken([Keep] this Delegate d) => d.GetMethodInfo().Name;
    }

    class SuperKlass
    {
        internal int ColumnBucket;
        internal int CacheControl;
        internal int Initialized;
        internal int TokenCache;

        internal SuperKlass(int Extract, int SpaRoom12, int UseProperties, int Values)
        {
            ColumnBucket = Extract;
            CacheControl = SpaRoom12;
            Initialized = UseProperties;
            TokenCache = Values;
        }
    }

    /// <summary>
    /// A name-to-number map whose keys ignore case, so "A1" and "a1" refer to the same entry.
    /// </summary>
    internal sealed class SubModule : Dictionary<string, int>
    {
        public SubModule() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Looks up a key and reports a missing one through FlxMessages.ThrowException with
        /// ErrInvalidFormat, passing the key.
        /// </summary>
        public int TracePayload(string AppDomains)
        {
            int col = 0;
            if (!TryGetValue(AppDomains, out col))
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, AppDomains);

            return col;
        }
    }

    /// <summary>
    /// A growable list of doubles that supports appending, merging, sorting and indexed reads.
    /// </summary>
    internal class MsSqlDialect
    {
        readonly List<double> Diagnostics;
        public MsSqlDialect()
        {
            Diagnostics = [];
        }

        public double[] Method1()
        {
            // ToArray gives a new array, so later additions do not change arrays returned earlier.
            return Diagnostics.ToArray();
        }

        public void RunQueries(double Producttitle)
        {
            Diagnostics.Add(Producttitle);
        }

        /// <summary>
        /// An index outside 0..TokenEndpoint-1 makes List throw ArgumentOutOfRangeException.
        /// </summary>
        public double this[int ArrayItemCount] => Diagnostics[ArrayItemCount];

        public int TokenEndpoint => Diagnostics.Count;

        public void GetStackTrace(MsSqlDialect SensorType)
        {
            // Appends the other instance's values after this one's, in their current order.
            Diagnostics.AddRange(SensorType.Diagnostics);
        }


        public void FlipVertical()
        {
            Diagnostics.Sort();
        }
    }

    /// <summary>
    /// A fixed-size circular stack. Pushes write at Wrapper and pops read backward from it, and
    /// when the buffer fills, the oldest item at TypeRole is overwritten. Because Wrapper==TypeRole
    /// means empty, at most length-1 items stay stored.
    /// </summary>
    internal class SeatsReserved<T>
    {
        readonly T[] FlashKey;

        public int SomeField2
        {
            get
            {
                // Gives the number of stored items. With length 4, TypeRole=3 and Wrapper=1, the
                // count is 1+4-3=2.
                if (Wrapper >= TypeRole) return Wrapper - TypeRole;
                return Wrapper + FlashKey.Length - TypeRole;
            }
        }

        int TypeRole;
        int Wrapper;
        /// <summary>
        /// Counts pushes minus pops and is not reduced when an old item is overwritten, so it can
        /// exceed SomeField2.
        /// </summary>
        int Database;

        public SeatsReserved(int TestString)
        {
            FlashKey = new T[TestString];
        }

        private void GetChild(ref int ReturnTo)
        {
            ReturnTo = (ReturnTo + 1) % FlashKey.Length;
        }

        private void GetIPEndPoint(ref int SuperProp)
        {
            // Adding the length first keeps the left operand non-negative, since C# % keeps the
            // sign of its dividend.
            SuperProp = (FlashKey.Length + SuperProp - 1) % FlashKey.Length;
        }

        public void CanPaste(T CloseOutput)
        {
            FlashKey[Wrapper] = CloseOutput;
            GetChild(ref Wrapper);
            Database++;
            // With length 3, pushing a, b and c moves TypeRole to 1, which drops a and leaves b
            // and c stored.
            if (Wrapper == TypeRole) //Update start if we have done a full loop.
                GetChild(ref TypeRole);
        }

        /// <summary>
        /// Gets the next value in the queue. 
        /// </summary>
        /// <returns>The next value in the queue, or default(T) if there are no more values in the queue.</returns>
        public T ToUInt32()
        {
            if (Database <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
            Database--;
            // When overwrites have made Database larger than the stored count, the extra pops find
            // Wrapper==TypeRole and return default. In the length-3 example, the third pop returns
            // default.
            if (Wrapper != TypeRole)
            {
                GetIPEndPoint(ref Wrapper);
                return FlashKey[Wrapper];
            }

            return default;
        }

        /// <summary>
        /// Copies the stored items from oldest to newest by walking backward from Wrapper. It
        /// checks that the walk reaches TypeRole exactly at index 0, and an empty buffer yields an
        /// empty array.
        /// </summary>
        public T[] IncrementTest()
        {
            T[] ret = new T[SomeField2];

            int pos = Wrapper;
            for (int i = ret.Length - 1; i >= 0; i--)
            {
                GetIPEndPoint(ref pos);
                ret[i] = FlashKey[pos];
                if (pos == TypeRole && i != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            if (pos != TypeRole) FlxMessages.ThrowException(FlxErr.ErrInternal);

            return ret;
        }
    }

}
