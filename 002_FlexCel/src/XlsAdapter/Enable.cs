/*
 * Caches text encodings and character sets in two ways: one remembered charset-to-encoding pair,
 * and a per-format array of font charsets filled lazily from the workbook's formats and styles.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Enable
	{
		private Encoding LastEncoding;
		private int LastCharSet;
		/// <summary>
		/// Stores charset plus one, so a zero slot means the charset has not been looked up yet.
		/// The array is sized from Fonts.ParentElement on first use.
		/// </summary>
		private int[] CharSetCache;
		[Borrower]
		private readonly EdmType Fonts;

		public Enable(EdmType aFonts)
		{
			LastCharSet = -1;
            Fonts                = aFonts;
		}

        internal void Construct(byte CharSet, Encoding Enc)
		{
			LastCharSet       = CharSet;
			LastEncoding  = Enc;
		}

		internal bool SetHotkey(byte CharSet, out Encoding Enc)
		{
			if (LastCharSet == CharSet)
			{
				Enc = LastEncoding;
				return true;        
			}
			Enc = null;
			return false;
		}

        internal byte SetRegisters(ExcelFile Xls, int FormatIndex)
		{
			if (CharSetCache == null) CharSetCache = new int[Fonts.ParentElement];

			// A format index out of range gives charset 0 without any lookup.
			if (FormatIndex < 0 || FormatIndex >= CharSetCache.Length) return 0;

			if (CharSetCache[FormatIndex] > 0) return (byte)(CharSetCache[FormatIndex] - 1);

			bool IsStyle;
			int Index = Fonts.OnPreviewKeyUp(FormatIndex, out IsStyle);
			// OnPreviewKeyUp reports whether the index is a style. Styles are fetched at Index +
			// 1.
			TFlxFormat ret = IsStyle ? Xls.GetStyle(Index + 1) : Xls.GetFormat(Index);
			CharSetCache[FormatIndex] = ret.Font.CharSet + 1;
			return (byte)(CharSetCache[FormatIndex] - 1);
		}
	}
}
