using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Reads what the PDF writer needs from a TrueType font file: its family and style, whether it has TrueType
	/// outlines, and whether its license allows embedding it.
	/// </summary>
	internal sealed class TrueTypeFontFile
	{
		#region Variables
		private readonly byte[] FData;
		private readonly Dictionary<string, int[]> Tables = new Dictionary<string, int[]>(StringComparer.Ordinal);
		#endregion

		#region Constructor
		/// <summary>
		/// Reads the table directory of a font file. A file that is not a TrueType or OpenType font throws.
		/// </summary>
		internal TrueTypeFontFile(byte[] aData)
		{
			FData = aData;
			if (aData == null || aData.Length < 12) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
			uint version = ReadUInt32(0);
			// 0x00010000 and "true" are TrueType outlines, "OTTO" is OpenType with CFF outlines.
			if (version != 0x00010000 && version != 0x74727565 && version != 0x4F54544F) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);

			int numTables = ReadUInt16(4);
			for (int i = 0; i < numTables; i++)
			{
				int rec = 12 + 16 * i;
				if (rec + 16 > aData.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
				string tag = Encoding.ASCII.GetString(aData, rec, 4);
				int offset = (int)ReadUInt32(rec + 8);
				int length = (int)ReadUInt32(rec + 12);
				if (offset < 0 || length < 0 || (long)offset + length > aData.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
				Tables[tag] = new int[] { offset, length };
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The bytes of the file.
		/// </summary>
		internal byte[] Data
		{
			get { return FData; }
		}

		/// <summary>
		/// True when the glyphs are TrueType outlines (a glyf table), which a PDF FontFile2 holds.
		/// </summary>
		internal bool HasTrueTypeOutlines
		{
			get { return Tables.ContainsKey("glyf") && Tables.ContainsKey("loca"); }
		}

		/// <summary>
		/// True when the license of the font (the fsType of its OS/2 table) allows embedding it. Only "restricted
		/// license" fonts forbid it.
		/// </summary>
		internal bool CanEmbed
		{
			get
			{
				int[] os2;
				if (!Tables.TryGetValue("OS/2", out os2) || os2[1] < 10) return true;
				int fsType = ReadUInt16(os2[0] + 8);
				return (fsType & 0x000F) != 0x0002;
			}
		}

		/// <summary>
		/// True when the font is bold, from the macStyle of its head table.
		/// </summary>
		internal bool Bold
		{
			get { return (MacStyle & 1) != 0; }
		}

		/// <summary>
		/// True when the font is italic, from the macStyle of its head table.
		/// </summary>
		internal bool Italic
		{
			get { return (MacStyle & 2) != 0; }
		}

		private int MacStyle
		{
			get
			{
				int[] head;
				if (!Tables.TryGetValue("head", out head) || head[1] < 46) return 0;
				return ReadUInt16(head[0] + 44);
			}
		}

		/// <summary>
		/// The family name of the font (name id 1 of its name table), or null if it has none.
		/// </summary>
		internal string FamilyName
		{
			get { return GetName(1); }
		}
		#endregion

		#region Names
		/// <summary>
		/// Returns a name of the name table, preferring the Windows unicode records over the Macintosh roman ones.
		/// </summary>
		private string GetName(int nameId)
		{
			int[] name;
			if (!Tables.TryGetValue("name", out name) || name[1] < 6) return null;
			int start = name[0];
			int count = ReadUInt16(start + 2);
			int strings = start + ReadUInt16(start + 4);
			string macName = null;
			for (int i = 0; i < count; i++)
			{
				int rec = start + 6 + 12 * i;
				if (rec + 12 > start + name[1]) break;
				int platform = ReadUInt16(rec);
				int encoding = ReadUInt16(rec + 2);
				int id = ReadUInt16(rec + 6);
				int length = ReadUInt16(rec + 8);
				int offset = strings + ReadUInt16(rec + 10);
				if (id != nameId || offset + length > FData.Length) continue;

				if (platform == (int)TFontPlatform.MicrosoftID && (encoding == (int)TFontEncodingMS.UCS2 || encoding == (int)TFontEncodingMS.Symbol))
				{
					return Encoding.BigEndianUnicode.GetString(FData, offset, length);
				}
				if (platform == (int)TFontPlatform.MacintoshID && encoding == (int)TFontEncodingMac.RomanCharset && macName == null)
				{
					macName = Encoding.ASCII.GetString(FData, offset, length);
				}
			}
			return macName;
		}
		#endregion

		#region Utilities
		private int ReadUInt16(int pos)
		{
			if (pos + 2 > FData.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
			return (FData[pos] << 8) | FData[pos + 1];
		}

		private uint ReadUInt32(int pos)
		{
			if (pos + 4 > FData.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
			return ((uint)FData[pos] << 24) | ((uint)FData[pos + 1] << 16) | ((uint)FData[pos + 2] << 8) | FData[pos + 3];
		}
		#endregion
	}
}
