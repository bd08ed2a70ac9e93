/*
 * Keeps one text value in a record, encoded by TXlsString with a two-byte length, and checks or
 * repairs candidate names for it. The text constructor and the OperatorsMask setter both size
 * RecordData from the TXlsString and write it at offset 0, while the getter parses it back from
 * offset 0. BoolValueBasic applies the name rules and ClassNameTest rewrites any text so it
 * satisfies them.
 */
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TCodeNameRecord: TXlsRecord
	{
		internal TCodeNameRecord(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}

		/// <summary>
		/// Passes 442 to the base, then replaces RecordData with the encoded csScriptType.
		/// </summary>
		internal TCodeNameRecord(string csScriptType):base(442, ValidateResult.GetStringIndex<byte>(), null)
		{
			TXlsString r = new TXlsString(TStringLengthType.TwoBytes, csScriptType, null, false);
			RecordData = new byte[r.OpenReadAsync()];
			r.BuildKey(RecordData, 0);
		}

		internal string OperatorsMask
		{
			get
			{
				int position =0;
				TXlsRecord tempIterator = this;
				TXlsString r = new TXlsString(TStringLengthType.TwoBytes, ref tempIterator, ref position);
				return r.OperatorsMask;
			}
			set
			{
				TXlsString r = new TXlsString(TStringLengthType.TwoBytes, value, null, false);
				RecordData = new byte[r.OpenReadAsync()];
				r.BuildKey(RecordData, 0);
			}
		}

		/// <summary>
		/// True only for ASCII letters; accented and other Unicode letters are rejected.
		/// </summary>
		private static bool DetectFileType(char c)
		{
			if (c >= 'A' && c <= 'Z') return true;
			if (c >= 'a' && c <= 'z') return true;
			return false;
		}

		private static bool CreateEndNode(char c)
		{
			if (DetectFileType(c)) return true;
			if (c >= '0' && c <= '9') return true;
			if (c == '_') return true;
			return false;
		}

		/// <summary>
		/// Null or empty passes; with throwException false any failure returns false, so "My Sheet"
		/// fails at index 2 and "1Sheet" fails at the start.
		/// </summary>
		public static bool BoolValueBasic(string s, bool throwException)
		{
			if (string.IsNullOrEmpty(s)) return true;

			if (!DetectFileType(s[0]))
			{
				if (!throwException) return false;
				XlsMessages.ThrowException(XlsErr.ErrInvalidCodeNameStart, s);
			}

			// Names of 32 or more characters fail, so the longest accepted name has 31.
			if (s.Length >= 32)
			{
				if (!throwException) return false;
				XlsMessages.ThrowException(XlsErr.ErrInvalidCodeNameLen);
			}

			for (int i = 1; i < s.Length; i++)
			{
				if (!CreateEndNode(s[i]))
				{
					if (!throwException) return false;
					XlsMessages.ThrowException(XlsErr.ErrInvalidCodeNameChar, s, i);
				}
			}
			return true;
		}

		/// <summary>
		/// Example: "3a b!" skips the leading '3' and yields "a_b_"; null, empty, or text without
		/// any ASCII letter becomes "Sheet".
		/// </summary>
		public static string ClassNameTest(string s)
		{
			if (string.IsNullOrEmpty(s)) return "Sheet";

			StringBuilder result = new StringBuilder();
			int i = 0;
			while (!DetectFileType(s[i]))
			{
				i++;
				if (i >= s.Length) return "Sheet";
			}

			result.Append(s[i]);

			for (int j = i + 1; j < s.Length; j++)
			{
				// Stops after input index 24, so the result has at most 25 characters and always
				// satisfies BoolValueBasic.
				if (j > 24) return result.ToString();
				if (CreateEndNode(s[j]))
				{
					result.Append(s[j]);
				}
				else
					result.Append('_');
			}

			return result.ToString();
		}
	}
}
