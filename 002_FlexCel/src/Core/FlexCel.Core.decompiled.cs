/*
 * Provides small shared helpers: an int pair with value equality, a stream wrapper that flushes
 * its inner stream when closed, order-sensitive integer hash mixing, a comparer that sorts nulls
 * first, and detection of an XML text encoding. Byte detection works in steps: DetectBom picks an
 * encoding from a byte-order mark or a zero-byte pattern, FindTagEnd finds where the first tag
 * ends, those bytes are decoded, and the string overload reads the encoding attribute of an XML
 * declaration, keeping the detected encoding when none can be used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// Value pair whose equality and hash both use First and Second, so it can serve as a
	/// dictionary key.
	/// </summary>
	internal struct IntPair
	{
		public int First;

		public int Second;

		public IntPair(int first, int second)
		{
			First = first;
			Second = second;
		}

		public static bool operator ==(IntPair left, IntPair right)
		{
			if (left.First == right.First)
			{
				return left.Second == right.Second;
			}
			return false;
		}

		public static bool operator !=(IntPair left, IntPair right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is IntPair))
			{
				return false;
			}
			// The cast unboxes a copy, and the comparison then goes through the == operator, so
			// Equals and == always agree.
			return (IntPair)obj == this;
		}

		public override int GetHashCode()
		{
			// Uses the order-sensitive Combine, so (1,2) and (2,1) generally hash differently.
			return HashCoder.Combine(First, Second);
		}
	}
	/// <summary>
	/// Forwards every member to the wrapped stream; the only added behaviour is in Close.
	/// </summary>
	internal class FlushOnCloseStream : Stream
	{
		private readonly Stream innerStream;

		internal FlushOnCloseStream(Stream stream)
		{
			innerStream = stream;
		}

		public override bool CanRead => innerStream.CanRead;

		public override bool CanSeek => innerStream.CanSeek;

		public override bool CanWrite => innerStream.CanWrite;

		public override long Length => innerStream.Length;

		public override long Position
		{
			get
			{
				return innerStream.Position;
			}
			set
			{
				innerStream.Position = value;
			}
		}

		public override void Flush()
		{
			innerStream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return innerStream.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return innerStream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			innerStream.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			innerStream.Write(buffer, offset, count);
		}

		public override void Close()
		{
			// Closes this wrapper first, then flushes the inner stream, which stays open because
			// Close is not forwarded to it.
			base.Close();
			innerStream.Flush();
		}
	}
	internal static class HashCoder
	{
		private static readonly int[] Primes;

		static HashCoder()
		{
			Primes = new int[19]
			{
				23, 47, 53, 59, 61, 67, 71, 73, 79, 83,
				89, 97, 101, 103, 107, 109, 113, 127, 131
			};
		}

		/// <summary>
		/// Scrambles the bits of one value with shifts, XORs and multiplies so that nearby inputs
		/// give hashes that differ widely.
		/// </summary>
		internal static int Mix(int value)
		{
			int num = (value ^ (int)((uint)value >> 16)) * 2146121005;
			int num2 = (num ^ (int)((uint)num >> 15)) * -2073254261;
			return num2 ^ (int)((uint)num2 >> 16);
		}

		internal static int Combine(int v1, int v2)
		{
			int num = Mix(v1);
			int num2 = Mix(v2);
			// Rotates the mixed first value left by 5, adds it to itself and then XORs the mixed
			// second value (+ binds tighter than ^), so swapping the arguments usually changes the
			// result.
			return ((num << 5) | (int)((uint)num >> 27)) + num ^ num2;
		}

		internal static int Combine(int v1, int v2, int v3)
		{
			return Combine(Combine(v1, v2), v3);
		}

		internal static int Combine(int v1, int v2, int v3, int v4)
		{
			return Combine(Combine(v1, v2), Combine(v3, v4));
		}

		internal static int Combine(int v1, int v2, int v3, int v4, int v5)
		{
			return Combine(v1, Combine(v2, Combine(v3, Combine(v4, v5))));
		}

		internal static int Combine(int v1, int v2, int v3, int v4, int v5, int v6)
		{
			return Combine(Combine(v1, v2, v3, v4), Combine(v5, v6));
		}

		internal static int Combine(int v1, int v2, int v3, int v4, int v5, int v6, int v7)
		{
			return Combine(v1, Combine(v2, Combine(v3, Combine(v4, Combine(v5, Combine(v6, v7))))));
		}

		internal static int Combine(int v1, int v2, int v3, int v4, int v5, int v6, int v7, int v8)
		{
			return Combine(Combine(v1, v2, v3, v4), Combine(v5, v6, v7, v8));
		}

		internal static int Combine(int v1, int v2, int v3, int v4, int v5, int v6, int v7, int v8, int v9, int v10)
		{
			return Combine(Combine(v1, v2, v3, v4, v5), Combine(v6, v7, v8, v9, v10));
		}

		internal static int Combine(int v1, int v2, int v3, int v4, int v5, int v6, int v7, int v8, int v9, int v10, int v11, int v12, int v13)
		{
			return Combine(Combine(v1, v2, v3, v4, v5, v6, v7), Combine(v8, v9, v10, v11, v12, v13));
		}

		internal static int Combine(int v1, int v2, int v3, int v4, int v5, int v6, int v7, int v8, int v9, int v10, int v11, int v12, int v13, int v14)
		{
			return Combine(Combine(v1, v2, v3, v4, v5, v6, v7), Combine(v8, v9, v10, v11, v12, v13, v14));
		}

		internal static int Combine(int v1, int v2, int v3, int v4, int v5, int v6, int v7, int v8, int v9, int v10, int v11, int v12, int v13, int v14, int v15, int v16, int v17, int v18, int v19, int v20)
		{
			return Combine(Combine(v1, v2, v3, v4, v5, v6, v7, v8, v9, v10), Combine(v11, v12, v13, v14, v15, v16, v17, v18, v19, v20));
		}

		/// <summary>
		/// Folds the values into a running hash that starts at 0, so an empty array hashes to 0.
		/// </summary>
		internal static int CombineAll(int[] values)
		{
			int num = 0;
			foreach (int v in values)
			{
				num = Combine(num, v);
			}
			return num;
		}

		internal static int HashWithPrime(int hash, int value, int index)
		{
			// The index picks a multiplier cyclically from the 19-entry table, e.g. index 20 uses
			// Primes[1] = 47, giving hash * 47 + value.
			return hash * Primes[index % Primes.Length] + value;
		}

		internal static int CombineObjects(params object[] objects)
		{
			int[] array = new int[objects.Length];
			for (int i = 0; i < array.Length; i++)
			{
				object obj = objects[i];
				if (obj != null)
				{
					// A null entry keeps its slot at 0, so null and an object whose hash is 0
					// contribute the same value.
					array[i] = obj.GetHashCode();
				}
			}
			return CombineAll(array);
		}
	}
	/// <summary>
	/// Orders nulls before any non-null value and treats two nulls as equal; otherwise defers to
	/// T's own CompareTo.
	/// </summary>
	internal class NullSafeComparer<T> : IComparer<T> where T : IComparable<T>
	{
		public int Compare(T x, T y)
		{
			if (x == null)
			{
				if (y == null)
				{
					return 0;
				}
				return -1;
			}
			if (y == null)
			{
				return 1;
			}
			return x.CompareTo(y);
		}
	}
	internal static class XmlEncodingDetector
	{
		private static bool IsWhitespace(char c)
		{
			switch (c)
			{
			default:
				return false;
			case '\t':
			case '\n':
			case '\r':
			case '\u0010':
			case ' ':
				return true;
			}
		}

		private static void SkipWhitespace(string text, ref int position)
		{
			while (position < text.Length && IsWhitespace(text[position]))
			{
				position++;
			}
		}

		private static void SkipNonWhitespace(string text, ref int position)
		{
			while (position < text.Length && !IsWhitespace(text[position]))
			{
				position++;
			}
		}

		/// <summary>
		/// Returns the text between the quote at quotePosition and the next identical quote
		/// character, with endPosition on the closing quote; for 'utf-8' starting at p it returns
		/// utf-8 and endPosition p + 6. Returns null if there is no opening quote or it is never
		/// closed.
		/// </summary>
		private static string ReadQuotedValue(string text, int quotePosition, out int endPosition)
		{
			endPosition = quotePosition + 1;
			if (text[quotePosition] != '"' && text[quotePosition] != '\'')
			{
				return null;
			}
			while (true)
			{
				if (endPosition >= text.Length)
				{
					return null;
				}
				if (text[endPosition] == text[quotePosition])
				{
					return text.Substring(quotePosition + 1, endPosition - quotePosition - 1);
				}
				endPosition++;
			}
		}

		/// <summary>
		/// Reads the encoding name from a leading &lt;?xml ... ?&gt; declaration; a byte-order mark
		/// found by StripBom replaces defaultEncoding and is removed from xml first.
		/// </summary>
		public static Encoding DetectEncoding(ref string xml, Encoding defaultEncoding)
		{
			Encoding encoding = defaultEncoding;
			if (string.IsNullOrEmpty(xml))
			{
				return encoding;
			}
			StripBom(ref xml, ref encoding);
			if (!xml.StartsWith("<?xml", StringComparison.Ordinal))
			{
				return encoding;
			}
			int i = "<?xml".Length;
			int length = xml.Length;
			// Counts how many leading characters of "encoding" have matched so far at the current
			// token.
			int num = 0;
			while (i < length)
			{
				// Stops at the closing ?> so attributes after the declaration are never read.
				if (xml[i - 1] == '?' && xml[i] == '>')
				{
					break;
				}
				SkipWhitespace(xml, ref i);
				if (xml[i] == "encoding"[num])
				{
					num++;
					if (num == "encoding".Length)
					{
						i++;
						SkipWhitespace(xml, ref i);
						if (xml[i] != '=')
						{
							return encoding;
						}
						i++;
						SkipWhitespace(xml, ref i);
						int endPosition;
						string text = ReadQuotedValue(xml, i, out endPosition);
						if (string.IsNullOrEmpty(text))
						{
							return encoding;
						}
						try
						{
							return Encoding.GetEncoding(text);
						}
						catch (ArgumentException)
						{
							// For an unknown name, rewrites the attribute value to the fallback
							// encoding's WebName; the slice keeps the opening quote at i and
							// resumes at endPosition, the closing quote, so encoding="bogus"
							// becomes encoding= followed by the quoted WebName.
							xml = xml.Substring(0, i + 1) + encoding.WebName + xml.Substring(endPosition);
							return encoding;
						}
					}
					i++;
				}
				else
				{
					// On a mismatch the match count restarts and the rest of the token is skipped
					// up to the next whitespace.
					num = 0;
					i++;
					SkipNonWhitespace(xml, ref i);
				}
			}
			return encoding;
		}

		/// <summary>
		/// Works on text that is already decoded: a leading mark character selects the matching
		/// encoding and is removed; text shorter than 5 characters is left unchanged.
		/// </summary>
		private static void StripBom(ref string text, ref Encoding encoding)
		{
			if (text == null || text.Length < 5)
			{
				return;
			}
			if (text[0] == '\0' && text[1] == '\ufffe')
			{
				encoding = new UTF32Encoding(bigEndian: true, byteOrderMark: true);
				text = text.Substring(2);
			}
			else if (text[0] == '\ufffe' && text[1] == '\0')
			{
				encoding = Encoding.UTF32;
				text = text.Substring(2);
			}
			else if (text[0] == '\ufffe')
			{
				encoding = Encoding.BigEndianUnicode;
				text = text.Substring(1);
			}
			else if (text[0] == '\ufeff')
			{
				encoding = Encoding.Unicode;
				text = text.Substring(1);
			}
		}

		/// <summary>
		/// Returns the length up to and including the first byte 62 found from index 1, plus
		/// trailingBytes so the rest of that character's code units are included; e.g. a match at
		/// index 40 with trailingBytes 1 returns 42, and no match gives -1.
		/// </summary>
		private static int FindTagEnd(byte[] data, int trailingBytes)
		{
			for (int i = 1; i < data.Length; i++)
			{
				if (data[i] == 62)
				{
					return i + 1 + trailingBytes;
				}
			}
			return -1;
		}

		internal static Encoding DetectEncoding(byte[] data, Encoding defaultEncoding, out int bomLength)
		{
			int trailingBytes;
			Encoding encoding = DetectBom(data, defaultEncoding, out trailingBytes, out bomLength);
			int num = FindTagEnd(data, trailingBytes);
			if (num <= 0)
			{
				return encoding;
			}
			// Decodes only the bytes after the mark up to the end of the first tag, which is
			// enough for the declaration, then lets the string parser choose the final encoding.
			string s = encoding.GetString(data, bomLength, num - bomLength);
			return DetectEncoding(ref s, encoding);
		}

		internal static Encoding DetectBom(byte[] data, Encoding defaultEncoding, out int trailingBytes, out int bomLength)
		{
			trailingBytes = 0;
			// Requires at least 5 bytes, so every later index up to data[4] is in range.
			if (data == null || data.Length < 5)
			{
				bomLength = 0;
				return defaultEncoding;
			}
			if (StartsWith(data, new byte[4] { 0, 0, 254, byte.MaxValue }))
			{
				bomLength = 4;
				return new UTF32Encoding(bigEndian: true, byteOrderMark: true);
			}
			// Checked before the two-byte FF FE mark, which is also a prefix of this one.
			if (StartsWith(data, new byte[4] { byte.MaxValue, 254, 0, 0 }))
			{
				// trailingBytes tells FindTagEnd how many bytes follow the first byte of a
				// character in little-endian encodings: 3 for UTF-32 and 1 for UTF-16.
				trailingBytes = 3;
				bomLength = 4;
				return Encoding.UTF32;
			}
			if (StartsWith(data, new byte[2] { 254, byte.MaxValue }))
			{
				bomLength = 2;
				return Encoding.BigEndianUnicode;
			}
			// Requires a non-zero third byte so a UTF-32 little-endian mark is not mistaken for
			// this one.
			if (StartsWithThenNonZero(data, new byte[2] { byte.MaxValue, 254 }))
			{
				trailingBytes = 1;
				bomLength = 2;
				return Encoding.Unicode;
			}
			if (StartsWith(data, new byte[3] { 239, 187, 191 }))
			{
				bomLength = 3;
				return Encoding.UTF8;
			}
			bomLength = 0;
			// Without a mark, the position of zero bytes around the first character guides the
			// choice. The three-zero patterns are tested before the one-zero patterns, because
			// bytes like 3C 00 00 00 would also pass the one-zero little-endian test.
			if (StartsWithThenNonZero(data, new byte[3]))
			{
				return new UTF32Encoding(bigEndian: true, byteOrderMark: true);
			}
			if (NonZeroThenMatches(data, new byte[3]))
			{
				trailingBytes = 3;
				return Encoding.UTF32;
			}
			if (StartsWithThenNonZero(data, new byte[1]))
			{
				return Encoding.BigEndianUnicode;
			}
			if (NonZeroThenMatches(data, new byte[1]))
			{
				trailingBytes = 1;
				return Encoding.Unicode;
			}
			// No mark and no zero-byte pattern falls back to UTF-8 rather than defaultEncoding.
			return Encoding.UTF8;
		}

		private static bool StartsWith(byte[] data, byte[] prefix)
		{
			for (int i = 0; i < prefix.Length; i++)
			{
				if (data[i] != prefix[i])
				{
					return false;
				}
			}
			return true;
		}

		private static bool StartsWithThenNonZero(byte[] data, byte[] prefix)
		{
			if (!StartsWith(data, prefix))
			{
				return false;
			}
			if (data[prefix.Length] == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Requires data[0] to be non-zero and the bytes from index 1 to equal pattern.
		/// </summary>
		private static bool NonZeroThenMatches(byte[] data, byte[] pattern)
		{
			if (data[0] == 0)
			{
				return false;
			}
			for (int i = 0; i < pattern.Length; i++)
			{
				if (data[i + 1] != pattern[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}
