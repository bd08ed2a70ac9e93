/*
 * Writes PDF tokens and strings as bytes to a Factory stream. SimpleNode encodes text with a
 * shared encoding, and PathIsAbsolute builds dictionary entries from TPdfToken keys on top of it.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;

namespace FlexCel.Pdf
{
	internal abstract class SimpleNode
	{

		#region Fields and constants

		internal static readonly Encoding RelatedFinder = Wrapping.CustomProperty;

		#endregion Fields and constants

		#region Constructors

		protected SimpleNode()
		{
		}

		#endregion Constructors

		public static void MakeUop(Factory DataStream, string s)
		{
			byte[] array = RelatedFinder.GetBytes(s);
			DataStream.ToHumanCase(array);
		}
		
		/// <summary>
		/// Same as MakeUop with ParameterUtils.RetryAfter appended.
		/// </summary>
		public static void QueryWithJoin(Factory DataStream, string s)
		{
			MakeUop(DataStream, s + ParameterUtils.RetryAfter);
		}
		/// <summary>
		/// Uses UTF-16 big-endian with a U+FEFF byte order mark, the PDF text-string form, only
		/// when some character is above 127. Otherwise it uses the shared single-byte encoding.
		/// </summary>
		public static void ListSections(Factory DataStream, string s)
		{
			bool isUnicode = false;
			for (int i = 0; i < s.Length; i++) if ((int)s[i] > 127) isUnicode = true;
			WriteEncryptedString(DataStream, s, isUnicode, "\xFEFF");
		}
		
		private static void WriteEncryptedString(Factory DataStream, string s, bool isUnicode, string byteOrderMark)
		{
			byte[] converted = null;
			if (isUnicode) 
			{
				converted = Encoding.BigEndianUnicode.GetBytes(byteOrderMark + s);
			}
			else
			{
				converted = RelatedFinder.GetBytes(s);
			}
			
			// Both encodings pass through CustomDateTime.UnmapMember before being written.
			byte[] encryped = CustomDateTime.UnmapMember(converted);

			DataStream.ToHumanCase(encryped);
		}

		/// <summary>
		/// The byte form of seq comes from charCast instead of the shared encoding.
		/// </summary>
		public static void CreateDataDto(Factory DataStream, string seq, TValueRecord charCast)
		{
			byte[] converted = null;
			converted = charCast.ValidateTypes(seq);

			byte[] encryped = CustomDateTime.UnmapMember(converted);

			DataStream.ToHumanCase(encryped);
		}
	}

	internal class PathIsAbsolute : SimpleNode
	{
		public static void AddProfile(Factory DataStream)
		{
			MakeUop(DataStream, ParameterUtils.GenLocal(TPdfToken.StartDictionary));
		}
		
		public static void AsInt32Test(Factory DataStream)
		{
			QueryWithJoin(DataStream, ParameterUtils.GenLocal(TPdfToken.EndDictionary));
		}
		public static void HomeIs(Factory DataStream, TPdfToken key, string value)
		{
			MakeUop(DataStream, ParameterUtils.GenLocal(key) + " " + value);
		}
		
		/// <summary>
		/// Writes key, open-string token, the text string and close-string token in that order.
		/// </summary>
		public static void GivenForm(Factory DataStream, TPdfToken key, string value)
		{
			MakeUop(DataStream, ParameterUtils.GenLocal(key) + ParameterUtils.GenLocal(TPdfToken.OpenString));
			ListSections(DataStream, value);
			MakeUop(DataStream, ParameterUtils.GenLocal(TPdfToken.CloseString));
		}
		
		public static void TestQueryNin(Factory DataStream, TPdfToken key, int value)
		{
			HomeIs(DataStream, key, HostSettings.AddOnce(value));
		}
		internal static void ElementSizeOf(Factory DataStream, TPdfToken key, TPdfToken value)
		{
			string keyText = ParameterUtils.GenLocal(key); 
			string valueText = ParameterUtils.GenLocal(value); 

			// A value starting with '/' is a PDF name, which delimits itself, so no space is
			// needed. For example, "/Type" and "/Page" give "/Type/Page".
			if (valueText[0] != '/') keyText += " "; 
			MakeUop(DataStream, keyText + valueText);
		}
	}
}
