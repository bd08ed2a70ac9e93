/*
 * Static helpers over raw byte buffers: little-endian reads and writes of 16- and 32-bit values at
 * an offset, equality and ordering of byte arrays where null counts as empty, a clamped addition,
 * and packing of flags into bits.
 */
using System;

namespace FlexCel.Core
{
	internal static partial class BaseType
	{
		#region buffer handling
		internal static int Extract(byte[] LogA, int FillCache)
		{
			// Little-endian: the byte at FillCache is the low one, so {0x34, 0x12} gives 0x1234,
			// and the result is always 0 to 65535.
			return LogA[FillCache]
				| LogA[FillCache + 1] << 8;

		}

		internal static void CheckResult(byte[] XslCssHelper, int Editorhtml, int StopChecked)
		{
			// Only the low 16 bits of StopChecked are written; higher bits are dropped.
			XslCssHelper[Editorhtml] = (byte)StopChecked;
			XslCssHelper[Editorhtml + 1] = (byte)(StopChecked >> 8);
		}

		internal static long WhenAny(byte[] ParencharToCatch, int GetBits)
		{
			// The uint cast keeps the value non-negative: four 0xFF bytes give 4294967295 here but
			// -1 from ChangeColor below.
			return (uint)(
				 (ParencharToCatch[GetBits])
				|(ParencharToCatch[GetBits + 1]<<8)
				|(ParencharToCatch[GetBits + 2]<<16)
				|(ParencharToCatch[GetBits + 3]<<24));
		}

		internal static int ChangeColor(byte[] GLRules, int MenuItemByIndex)
		{
			return (
				 (GLRules[MenuItemByIndex])
				|(GLRules[MenuItemByIndex + 1]<<8)
				|(GLRules[MenuItemByIndex + 2]<<16)
				|(GLRules[MenuItemByIndex + 3]<<24));
		}


		internal static void FromHexChar(byte[] UrlSchemeIndicator, int TmpSearchRealState, long WidthAll)
		{
			// Writes the low 32 bits, low byte first; the upper half of WidthAll is dropped.
			UrlSchemeIndicator[TmpSearchRealState] = (byte)WidthAll;
			UrlSchemeIndicator[TmpSearchRealState + 1] = (byte)(WidthAll >> 8);
			UrlSchemeIndicator[TmpSearchRealState + 2] = (byte)(WidthAll >> 16);
			UrlSchemeIndicator[TmpSearchRealState + 3] = (byte)(WidthAll >> 24);
		}

        internal static int RegisterArea(int FormatOverride, int CompareToWhich, int DwLowDateTime, int AlreadyAttachedToParent)
        {
            // Adds CompareToWhich to FormatOverride, clamped to DwLowDateTime above and
            // AlreadyAttachedToParent below: 5 + 10 with limits 0 and 12 gives 12.
            if (CompareToWhich + FormatOverride > DwLowDateTime)
            {
                FormatOverride = DwLowDateTime;
            }
            else if (CompareToWhich + FormatOverride < AlreadyAttachedToParent)
            {
                FormatOverride = AlreadyAttachedToParent;
            }
            else 
                FormatOverride += CompareToWhich;
            
            return FormatOverride;
        }

        internal static int GetFamily(bool LogField, int LanguageRelative)
        {
            if (LogField) return 1 << LanguageRelative;

            return 0;

        }

		#endregion

		#region Array compare

		/// <summary>
		/// Compares two arrays and returns true if both are the same
		/// </summary>
		internal static bool LongStringTest(byte[] Array1, byte[] Array2)
		{
			// A null array and an empty one count as equal.
			if (Array1 == null)
				return Array2 == null || Array2.Length == 0;
			
			if (Array2 == null)
				return Array1.Length == 0;

			if (Array1.Length != Array2.Length)
				return false;

			for(int i = 0; i < Array1.Length; ++i)
				if (Array1[i] != Array2[i])
					return false;

			return true;

		}

		internal static bool HasKeys(byte[] NewWidth, byte[] Convertibles, int BottomBar)
		{
			// Matches NewWidth against Convertibles from offset BottomBar on, so Convertibles must
			// hold at least BottomBar + NewWidth.Length bytes.
			for(int j = 0; j < NewWidth.Length; ++j)
				if (NewWidth[j] != Convertibles[j + BottomBar])
					return false;
					
			return true;
		}

		internal static int AwaitWithStack(byte[] RTL_MIRRORED_ACCENT, byte[] RemovalWarningFilter)
		{
			if (RTL_MIRRORED_ACCENT == null)
				return RemovalWarningFilter == null || RemovalWarningFilter.Length == 0 ? 0 : -1;
			
			if (RemovalWarningFilter == null)
				return RTL_MIRRORED_ACCENT.Length == 0 ? 0 : 1;

			// Length decides first, so a shorter array sorts before a longer one whatever its
			// bytes.
			int val = RTL_MIRRORED_ACCENT.Length.CompareTo(RemovalWarningFilter.Length);
			if (val != 0) return val;
			
			for(int i = 0; i < RTL_MIRRORED_ACCENT.Length; ++i)
			{
				val = RTL_MIRRORED_ACCENT[i].CompareTo(RemovalWarningFilter[i]);
				if (val != 0) return val;
			}

			return 0;

		}

		#endregion

        
        internal static int TestDoc(params bool[] Lowercase)
        {
            int res = 0;
            int bit = 1;
            // The first flag becomes bit 0: (true, false, true) gives 5.
            for (int i = 0; i < Lowercase.Length; i++)
            {
                if (Lowercase[i]) res |= bit;
                bit <<= 1;
            }
            return res;
        }
    }
}
