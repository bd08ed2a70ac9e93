/*
 * Holds stateless helpers for comparing byte, int, double and generic arrays, removing quotes from
 * plain and rich strings, joining hyperlink paths, testing and converting types, and checking
 * numbers, plus a byte-array comparer and a value struct of two ints. The null-aware comparers put
 * null before any non-null value and order arrays by length first, then element by element. The
 * equality checks CompareMem and SameArray instead count null and zero-length arrays as equal.
 * JoinHyperlinks calls IsRootUri, SchemeDelimiterPos and GetLinkRoot to place a relative link
 * under a base path. No method keeps or shares state.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.IO;

#endregion

namespace FlexCel.Core
{
	[Keep]
    internal static class FlxUtils
    {
        /// <summary>
        /// Mono is detected by whether the runtime can resolve the type "Mono.Runtime", which only
        /// exists under Mono.
        /// </summary>
        public static bool IsMonoRunning()
        {
            return (Type.GetType("Mono.Runtime") != null);
        }

        /// <summary>
        /// A leading quote is dropped, doubled quotes become one, and copying stops at the first
        /// lone quote. Trace "'ab''c'x": n=3 sees '' and appends one quote, n=6 sees a lone quote
        /// followed by x and breaks, giving "ab'cx". Strings that don't start with the quote, or
        /// are one character long, come back unchanged.
        /// </summary>
        internal static string UnQuote(string QuotedString, char quote)
        {
            if (QuotedString.Length < 1) return QuotedString;
            if (QuotedString[0] == quote)
            {
                if (QuotedString.Length < 2) return QuotedString;
                StringBuilder b = new StringBuilder();
                int n;
                for(n = 1; n < QuotedString.Length - 1; n++)
                {
                    if (QuotedString[n] == quote)
                    {
                        if (QuotedString[n + 1] != quote) break;
                        n++;
                    }
                    
                    b.Append(QuotedString[n]);                        
                }
                // After a break at a lone quote, the text after it is kept. When the loop ends
                // without breaking, n+1 equals Length, so the final character is not appended.
                if (n + 1 < QuotedString.Length)
                    b.Append(QuotedString.Substring(n + 1));

                return b.ToString();
            }
            else
                return QuotedString;
        }

        /// <summary>
        /// Works like UnQuote but copies whole runs with Substring rather than single characters.
        /// start marks where the current run begins. Trace "'a''b'": at n=2 the run "a" is added
        /// and start=3, so the second quote opens the next run. At n=5 the run "'b" is added,
        /// giving "a'b".
        /// </summary>
        internal static TRichString UnQuoteRich(TRichString QuotedString, char quote)
        {
            if (QuotedString.Length < 1) return QuotedString;
            if (QuotedString[0] == quote)
            {
                if (QuotedString.Length < 2) return QuotedString;
                TRichString result = new TRichString();
                int n = 1;
                int start = n;
                for(; n < QuotedString.Length; n++)
                {
                    if (QuotedString[n] == quote)
                    {
                        if (n > start) result += QuotedString.Substring(start, n-start);
                        start = n + 1;
                        if (n + 1 >= QuotedString.Length || QuotedString[n + 1] != quote) break;
                        n++;
                    }                    
                }
                // Adds whatever comes after a lone quote, or the run still open when no closing
                // quote was found.
                if (start < QuotedString.Length)
                    result += QuotedString.Substring(start);

                return result;
            }
            else
                return QuotedString;
        }

		/// <summary>
		/// Null and zero-length arrays count as equal. Otherwise the lengths must match and every
		/// byte must be equal.
		/// </summary>
		internal static bool CompareMem(byte[] a1, byte[] a2)
		{
            if (a1 == null)
            {
                if (a2 == null || a2.Length == 0) return true;
                return false;
            }

            if (a2 == null)
            {
                if (a1.Length == 0) return true;
                return false;
            }

            if (a1.Length != a2.Length) return false;

            for (int i = 0; i < a1.Length; i++)
            {
                if (a1[i] != a2[i]) return false;
            }
            return true;
		}

        /// <summary>
        /// Compares all of a1 against a2 starting at a2Pos. There is no range check, so the caller
        /// must ensure a2Pos + a1.Length &lt;= a2.Length.
        /// </summary>
        internal static bool CompareMem(byte[] a1, byte[] a2, int a2Pos)
        {
            for (int i = 0; i < a1.Length; i++)
            {
                if (a1[i] != a2[i+ a2Pos]) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false instead of indexing past either array when a range would run beyond its
        /// end.
        /// </summary>
        internal static bool CompareMem(byte[] a1, int a1Pos, byte[] a2, int a2Pos, int len)
        {
            if (a1Pos + len > a1.Length) return false;
            if (a2Pos + len > a2.Length) return false;
            for (int i = 0; i < len; i++)
            {
                if (a1[i + a1Pos] != a2[i + a2Pos]) return false;
            }
            return true;
        }

        /// <summary>
        /// Two nulls are equal and null sorts before any value. Otherwise the result comes from
        /// a1.CompareTo.
        /// </summary>
        internal static int CompareObjects(IComparable a1, IComparable a2)
        {
            if (a1 == null)
            {
                if (a2 == null) return 0;
                return -1;
            }

            if (a2 == null) return 1;

            return a1.CompareTo(a2);
        }

        /// <summary>
        /// Uses the same null-equals-empty rule as CompareMem. Elements are matched with
        /// object.Equals, so null elements in the same position count as equal.
        /// </summary>
        internal static bool SameArray<T>(T[] a1, T[] a2)
        {
            if (a1 == null)
            {
                if (a2 == null || a2.Length == 0) return true;
                return false;
            }

            if (a2 == null)
            {
                if (a1.Length == 0) return true;
                return false;
            }

            if (a1.Length != a2.Length) return false;

            for (int i = 0; i < a1.Length; i++)
            {
                if (!object.Equals(a1[i], a2[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// Length decides first, so {9} sorts before {1,2}. A null element in a1 sorts before a
        /// non-null one in a2. When a2 holds the null, that element's CompareTo decides.
        /// </summary>
        internal static int CompareArray<T>(T[] a1, T[] a2)
            where T: IComparable
        {
            if (a1 == null)
            {
                if (a2 == null) return 0;
                return -1;
            }

            if (a2 == null) return 1;

            int cmp = a1.Length.CompareTo(a2.Length);
            if (cmp != 0) return cmp;

            for (int i = 0; i < a1.Length; i++)
            {
                if (a1[i] == null)
                {
                    if (a2[i] != null) return -1;
                }
                else
                {
                    cmp = a1[i].CompareTo(a2[i]);
                    if (cmp != 0) return cmp;
                }
            }

            return 0;
        }
        /// <summary>
        /// The result takes the sign of b, unlike %. For a=-7, b=3: -7%3=-1, -1+3=2, and 2%3=2.
        /// </summary>
        internal static double MathMod(double a, double b)
        {
            return ((a % b) + b) % b;
        }

        /// <summary>
        /// Uses the same length-then-elements order as the generic overload.
        /// </summary>
        internal static int CompareArray(int[] a1, int[] a2)
        {
            if (a1 == null)
            {
                if (a2 == null) return 0;
                return -1;
            }

            if (a2 == null) return 1;

            int cmp = a1.Length.CompareTo(a2.Length);
            if (cmp != 0) return cmp;

            for (int i = 0; i < a1.Length; i++)
            {
                cmp = a1[i].CompareTo(a2[i]);
                if (cmp != 0) return cmp;
            }
            return 0;
        }

        internal static int CompareArray(byte[] a1, byte[] a2)
        {
            if (a1 == null)
            {
                if (a2 == null) return 0;
                return -1;
            }

            if (a2 == null) return 1;

            int cmp = a1.Length.CompareTo(a2.Length);
            if (cmp != 0) return cmp;

            for (int i = 0; i < a1.Length; i++)
            {
                cmp = a1[i].CompareTo(a2[i]);
                if (cmp != 0) return cmp;
            }
            return 0;

        }

        /// <summary>
        /// Elements are ordered by Double.CompareTo, which places NaN before every other value.
        /// </summary>
        internal static int CompareArray(double[] a1, double[] a2)
        {
            if (a1 == null)
            {
                if (a2 == null) return 0;
                return -1;
            }

            if (a2 == null) return 1;

            int cmp = a1.Length.CompareTo(a2.Length);
            if (cmp != 0) return cmp;

            for (int i = 0; i < a1.Length; i++)
            {
                cmp = a1[i].CompareTo(a2[i]);
                if (cmp != 0) return cmp;
            }
            return 0;

        }

/////////////////////
// File Security   //
/////////////////////
        [SecuritySafeCritical]
        internal static bool HasUnmanagedPermissions()
        {
            // Always reports true.
            return true;
        }


        /// <summary>
        /// A null name is skipped. Only IOException is swallowed, so other exceptions such as a
        /// denied access still propagate.
        /// </summary>
        internal static void TryDelete(string fileName)
        {
            try
            {
                if (fileName != null) File.Delete(fileName);
            }
			catch (IOException)
			{
			}
        }


        /// <summary>
        /// Rounds to 8 decimals so values that differ only by floating-point error compare equal.
        /// For example, 0.1+0.2 (0.30000000000000004) becomes 0.3.
        /// </summary>
        internal static double RoundForCompare(double tint)
        {
            return Math.Round(tint, 8);
        }

/////////////////////////////
// URI Manipulation        //
/////////////////////////////
        internal static int SchemeDelimiterPos([Keep]string s)
        {
            int result = s.IndexOf(Uri.SchemeDelimiter, StringComparison.Ordinal);
            if(result < 0) return result;
            return result + Uri.SchemeDelimiter.Length;
        }

        internal static bool IsAbsoluteUri([Keep]string s)
        {
            // A link counts as absolute when "://" appears after position 0 or it starts with
            // "mailto:".
            return s.IndexOf(Uri.SchemeDelimiter, StringComparison.Ordinal) > 0 || s.StartsWith(Uri.UriSchemeMailto + ":", StringComparison.Ordinal);
        }

        internal static bool IsRootUri(string s)
        {
            // The string is a root when a colon appears before or at the first slash. "c:\x" gives
            // true and "a/b:c" gives false. Without a slash the whole string is searched. A colon
            // at index 0 does not count.
            int firstSlash = s.IndexOfAny(new char[] { '/', '\\' });
            if (firstSlash < 0) firstSlash = s.Length - 1;

            return s.IndexOf(':', 0, firstSlash + 1) > 0;
        }

        internal static string JoinHyperlinks(string linkbase0, string hLinkUri)
        {
            string linkbase = linkbase0;
            if (string.IsNullOrEmpty(hLinkUri)) return "";
            if (IsRootUri(hLinkUri)) return hLinkUri;
            if (string.IsNullOrEmpty(linkbase)) return hLinkUri;
            if (hLinkUri.StartsWith("/", StringComparison.Ordinal) || hLinkUri.StartsWith("\\", StringComparison.Ordinal))
                return GetLinkRoot(linkbase) + hLinkUri;

            int pos = SchemeDelimiterPos(linkbase);
            if (pos < 0) pos = 0;
            // The search covers only the text after the scheme delimiter, so the "//" of the
            // scheme is never taken as a folder separator. If no separator is found, the whole
            // base is treated as a folder and "/" is inserted.
            int i = linkbase.LastIndexOfAny(new char[]{'/', '\\'}, linkbase.Length - 1, linkbase.Length - pos);
			if (i > 0)
			{
				linkbase = linkbase.Substring(0, i + 1);
				return linkbase + hLinkUri;
			}
			return linkbase + "/" + hLinkUri;
        }

        private static string GetLinkRoot(string linkbase0)
        {
            string linkbase = linkbase0;
            int pos = SchemeDelimiterPos(linkbase);
            if (pos < 0) pos = 0;
            int i = linkbase.IndexOfAny(new char[] { '/', '\\' }, pos);
            if (i > 0)
            {
                return linkbase.Substring(0, i);
            }
            return linkbase;

        }

        /// <summary>
        /// Performs an as-cast. Null or an incompatible object returns false with Converted set to
        /// null.
        /// </summary>
        [Keep]
        public static bool IsType<T>(object v, out T Converted)
            where T:class
        {
            Converted = v as T;
            return Converted != null;
        }

        /// <summary>
        /// Unboxes only when v is a boxed T. Otherwise Converted is default(T) and the result is
        /// false.
        /// </summary>
        [Keep]
        public static bool IsValType<T>(object v, out T Converted)
            where T:struct
        {
            if (v is T)
            {
                Converted = (T)v;
                return true;
            }
            Converted = default(T);
            return false;
        }
        
        public static bool IsSubnormal(double d)
		{
			if (d == 0) return false;
			// IEEE 754 exponent bits that are all zero mark a subnormal value. Zero, including
			// -0.0, also has that pattern, which is why it is excluded above.
			return (BitConverter.DoubleToInt64Bits(d) & 0x7FF0000000000000) == 0;
		}

        public static string NotNull(string s)
        {
            // A null string is passed to FlxMessages.ThrowException with ErrNullParameter. Any
            // other string is returned unchanged.
            if (s == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "string");
            return s;
        }
    }




	/// <summary>
	/// Supplies byte-array equality, hashing and ordering for collections. Unlike CompareMem,
	/// Equals treats null as equal only to null, not to an empty array.
	/// </summary>
	internal class InputArg : EqualityComparer<byte[]>, IComparer<byte[]>
	{
		public override bool Equals(byte[] x, byte[] y)
		{
			if (x == null)
			{
				return y == null;
			}
			if (y == null) return false;
			return FlxUtils.CompareMem(x, y);
		}

		public override int GetHashCode(byte[] obj)
		{
            int hash = 0;
            for (int i = 0; i < obj.Length; i++)
            {
                // Multiplication binds before ^, so each step is (hash*31)^byte. For {1,2}: 0^1=1,
                // then 31^2=29.
                hash = hash * 31 ^ obj[i];
            }
            return hash;
		}

        /// <summary>
        /// Null sorts first. Two non-null arrays are ordered by ByteArrayConverter.CompareBytes.
        /// </summary>
        public int Compare(byte[] x, byte[] y)
        {
            if (x == null)
            {
                if (y == null) return 0;
                return -1;
            }
            if (y == null) return 1;
            return ByteArrayConverter.CompareBytes(x, y);
        }
	}

    /// <summary>
    /// Holds a pair of ints compared field by field. ==, Equals and GetHashCode all use both A and
    /// UT, so equal pairs hash alike.
    /// </summary>
    internal struct DefaultMaker
    {
		public int A;
		public int UT;

		public DefaultMaker(int a, int uT)
		{
			A = a;
			UT = uT;
		}

		/// <summary>The first value (A), under the name the cell list and FragmentData read it by.</summary>
		internal int Accessibility { get { return A; } }

		/// <summary>The second value (UT), under the name the cell list and FragmentData read it by.</summary>
		internal int ReadSide { get { return UT; } }

		public static bool operator == (DefaultMaker left, DefaultMaker right)
		{
			return left.A == right.A && left.UT == right.UT;
		}

		public static bool operator != (DefaultMaker left, DefaultMaker right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is DefaultMaker)) return false;
			// Other types, including null, are unequal. A boxed DefaultMaker is compared with ==
			// on both fields.
			return (DefaultMaker) obj == this;
		}

		public override int GetHashCode()
		{
			// Combines both fields so that equal values give equal hashes.
			return HashCombiner.FromStream(A, UT);
		}
    }
}
