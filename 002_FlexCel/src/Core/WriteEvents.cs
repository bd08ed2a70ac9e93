/*
 * General helpers: runtime and permission checks, unquoting of delimited fields as plain or rich
 * strings, null-tolerant equality and ordering of arrays, a positive modulo, rounding, and
 * deleting a file while ignoring I/O errors. The array comparers share one ordering: null first,
 * then shorter arrays, then the first differing element.
 */
using System;
using System.Text;

namespace FlexCel.Core
{
    ///<summary>
    ///Contains utilities used throughout the library. This class is static.
    ///</summary>
    [TryStatement]
    internal static class WriteEvents
    {
        public static bool CreateUser()
        {
            // The Mono.Runtime type is present when running on the Mono runtime.
            return (Type.GetType("Mono.Runtime") != null);
        }

        internal static string ResolveMember(string o, char c)
        {
            if (o.Length < 1) return o;
            // Only a value that starts with c is unquoted. A doubled c becomes one c, the first
            // single c closes the field, and anything after it is appended unchanged. Example:
            // with c as '"', "a""b"x becomes a"bx.
            if (o[0] == c)
            {
                //quoted field
                if (o.Length < 2) return o;
                StringBuilder sb = new StringBuilder();
                int i = 1;
                for (; i < o.Length - 1; i++)
                {
                    if (o[i] == c && o[i + 1] != c) break;
                    if (o[i] == c && o[i + 1] == c) i++;
                    sb.Append(o[i]);
                }

                if (i + 1 < o.Length) //the last after the separator.
                    sb.Append(o.Substring(i + 1));

                return sb.ToString();
            }
            return o;
        }

        internal static TRichString AllocConsole(TRichString o, char c)
        {
            if (o.Length < 1) return o;
            if (o[0] == c)
            {
                //quoted field
                if (o.Length < 2) return o;
                TRichString sb = new TRichString();
                int i = 1;
                int first = i;
                // Gives the same result as ResolveMember, but copies whole runs between quote
                // characters with Substring instead of one character at a time. first marks where
                // the next run begins, so one c of each doubled pair is skipped.
                for (; i < o.Length; i++)
                {
                    if (o[i] == c)
                    {
                        if (i > first) sb += o.Substring(first, i - first);
                        first = i + 1;
                        if (i < o.Length - 1 && o[i + 1] == c)
                        {
                            i++;
                            continue;
                        }
                        break;
                    }
                }

                if (first < o.Length)
                    sb += o.Substring(first);

                return sb;
            }
            return o;
        }

        internal static bool ApplyBase(byte[] input1, byte[] input2)
        {
            if (input1 == null)
            {
                // null and an empty array count as equal.
                if (input2 == null) return true;
                if (input2.Length == 0) return true;
                return false;
            }

            if (input2 == null)
            {
                if (input1.Length == 0) return true;
                return false;
            }

            if (input1.Length != input2.Length) return false;

            for (int i = 0; i < input1.Length; i++)
                if (input1[i] != input2[i]) return false;

            return true;
        }

        internal static bool IsTestMethod(Byte[] sub, Byte[] data, int index)
        {
            // There is no bounds check, so the caller must keep index + sub.Length within data, or
            // the indexing throws.
            for (int i = 0; i < sub.Length; i++)
            {
                if (sub[i] != data[i + index])
                    return false;
            }
            return true;
        }

        internal static bool IsUpperCase(byte[] a, int start1, byte[] b, int start2, int count)
        {
            // Ranges that would run past either array are reported as unequal instead of throwing.
            if (start1 + count > a.Length) return false;
            if (start2 + count > b.Length) return false;

            for (int i = 0; i < count; i++)
            {
                if (a[i + start1] != b[i + start2]) return false;
            }

            return true;
        }

        internal static int SetupMessaging(IComparable obj, IComparable other)
        {
            // null sorts before any value, and two nulls are equal.
            if (obj == null)
            {
                if (other == null)
                    return 0;
                return -1;
            }
            if (other == null)
                return 1;
            return obj.CompareTo(other);
        }

        internal static bool WaitForFlush<T>(T[] a, T[] b)
        {
            // Uses the same rules as ApplyBase, but compares elements with object.Equals, so null
            // elements and each type's own equality are handled.
            if (a == null)
            {
                if (b == null) return true;
                if (b.Length == 0) return true;
                return false;
            }

            if (b == null)
            {
                if (a.Length == 0) return true;
                return false;
            }

            if (a.Length != b.Length) return false;

            for (int i = 0; i < a.Length; i++)
                if (!Equals(a[i], b[i])) return false;

            return true;
        }

        internal static int IsSingular<T>(T[] obj, T[] other) where T : IComparable
        {
            if (obj == null)
            {
                if (other == null)
                    return 0;
                return -1;
            }
            if (other == null)
                return 1;
            // Length decides first, so {9} sorts before {1, 2}.
            int c = obj.Length.CompareTo(other.Length);
            if (c != 0) return c;
            for (int i = 0; i < obj.Length; i++)
            {
                // A null element sorts before a non-null one. For a non-null element, its
                // CompareTo decides, including against a null in other.
                if (Equals(obj[i], null))
                {
                    if ((object)other[i] != null) return -1;
                }
                else
                {
                    c = obj[i].CompareTo(other[i]); 
                    if (c != 0) return c;
                }
            }
            return 0;
        }

        internal static double OpenAssembly(double a, double b)
        {
            // The result takes the sign of b, unlike %. Example: for a -1 and b 7, -1 % 7 is -1,
            // and then (-1 + 7) % 7 gives 6.
            return ((a % b) + b) % b;
        }

#pragma warning disable 612
        internal static int ForAllSettings(Int32[] obj, Int32[] other)
        {
            if (obj == null)
            {
                if (other == null)
                    return 0;
                return -1;
            }
            if (other == null)
                return 1;
            int c = obj.Length.CompareTo(other.Length);
            if (c != 0) return c;
            for (int i = 0; i < obj.Length; i++)
            {
                c = obj[i].CompareTo(other[i]);
                if (c != 0) return c;
            }
            return 0;
        }


        internal static int ReportMatch(byte[] obj, byte[] other)
        {
            if (obj == null)
            {
                if (other == null)
                    return 0;
                return -1;
            }
            if (other == null)
                return 1;
            int c = obj.Length.CompareTo(other.Length);
            if (c != 0) return c;
            for (int i = 0; i < obj.Length; i++)
            {
                c = obj[i].CompareTo(other[i]);
                if (c != 0) return c;
            }
            return 0;
        }

        internal static int RegisterError(double[] obj, double[] other)
        {
            if (obj == null)
            {
                if (other == null)
                    return 0;
                return -1;
            }
            if (other == null)
                return 1;
            int c = obj.Length.CompareTo(other.Length);
            if (c != 0) return c;
            for (int i = 0; i < obj.Length; i++)
            {
                // double.CompareTo orders NaN below every number and equal to NaN, so arrays that
                // hold NaN still sort consistently.
                c = obj[i].CompareTo(other[i]);
                if (c != 0) return c;
            }
            return 0;
        }
#pragma warning restore 612

        [System.Security.SecuritySafeCritical]
        internal static bool ToDefinition()
        {
            try
            {
                // A SecurityException from the demand means unmanaged code is not permitted and is
                // reported as false; other exceptions propagate.
                new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode).Demand();
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            return true;
        }

        internal static void Inherits(string fileName)
        {
            try
            {
                // A null name is skipped, and an IOException, such as for a file still in use, is
                // swallowed. File.Delete's other exceptions, such as UnauthorizedAccessException,
                // still propagate.
                if (fileName != null) System.IO.File.Delete(fileName);
            }
#pragma warning disable 168
            catch (System.IO.IOException)
            {
            }
#pragma warning restore 168
        }

        internal static double SimpleComment(double number)
        {
            // Rounds to 8 decimal places, with Math.Round's default of rounding midpoints to even.
            // For example, 0.1 + 0.2 becomes 0.3.
            return Math.Round(number, 8);

        }
    }


}
