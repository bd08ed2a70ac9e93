/*
 * A palette record that keeps the colours in two forms: raw 4-byte values after a 2-byte count in
 * RecordData, and caches of converted colours built from them. The constructor brings any shorter
 * or smaller record up to the full size, taking the missing colours from CommentRegEx, the default
 * palette that IsFloat builds from the Leased table. GetUserId changes the raw bytes and the
 * caches together and bumps a change counter, while the read methods serve colours from the
 * caches. DisableLogging compares each raw value with the default palette.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///Lets you set or change the palette colors in a PaletteData class.
	///</summary>
	internal class TPaletteRecord: TXlsRecord
	{
		#region Variables
		/// <summary>
		/// Leased has 56 entries, so a full record is 2 + 56 * 4 = 226 bytes.
		/// </summary>
		private const int PaletteRecordSize = 226;
        /// <summary>
        /// Used as a set of the ARGB values now in the palette; the string values are never read,
        /// and Operate only checks for a key.
        /// </summary>
        private readonly Dictionary<int, string> TheNode;
		private readonly TUIColor[] DwMajor;
		private readonly TLabColor[] NotOverridable;
		/// <summary>
		/// Changes on every successful GetUserId call, so a caller can tell whether the palette has
		/// changed.
		/// </summary>
		public int BindingInits;

		private static readonly long[] Leased = new long[]
		{
			0L, 16777215L, 255L, 65280L, 16711680L, 65535L, 16711935L, 16776960L,
			128L, 32768L, 8388608L, 32896L, 8388736L, 8421376L, 12632256L, 8421504L,
			16751001L, 6697881L, 13434879L, 16777164L, 6684774L, 8421631L, 13395456L, 16764108L,
			8388608L, 16711935L, 65535L, 16776960L, 8388736L, 128L, 8421376L, 16711680L,
			16763904L, 16777164L, 13434828L, 10092543L, 16764057L, 13408767L, 16751052L, 10079487L,
			16737843L, 13421619L, 52377L, 52479L, 39423L, 26367L, 10053222L, 9868950L,
			6697728L, 6723891L, 13056L, 13107L, 13209L, 6697881L, 10040115L, 3355443L
		};

		/// <summary>
		/// Built by IsFloat with a full 226-byte record whose count is 56, so its own constructor
		/// skips the padding branch and never reads CommentRegEx while it is still unset.
		/// </summary>
		internal static readonly TPaletteRecord CommentRegEx = IsFloat();
		#endregion

		#region Constructors
		internal TPaletteRecord(int aXFId, byte[] data, TContinueRecord aXfc)
			: base(aXFId, data, aXfc)
		{
			// Pads when the record is short or holds fewer colours than the table. For example, a
			// 66-byte record with a count of 16 keeps its 16 colours, and slots 16 to 55 come from
			// the default palette.
			if (RecordData.Length < PaletteRecordSize || GenericEnum(0) < Leased.Length)
			{
				byte[] old = new byte[PaletteRecordSize];
                // The count is written before the copy, and the copy keeps that header because it
                // only takes bytes from RecordData.Length onward.
                IsTable(0, Leased.Length);
				System.Array.Copy(RecordData, 0, old, 0, RecordData.Length);
                System.Array.Copy(CommentRegEx.RecordData, RecordData.Length, old, RecordData.Length, old.Length - RecordData.Length);
				RecordData = old;
			}
            TheNode = new Dictionary<int, string>();
			NotOverridable = new TLabColor[Leased.Length];
			DwMajor = new TUIColor[Leased.Length];
			for (int i = 0; i < Leased.Length; i++)
			{
                // Each raw value goes through WriteOpCode, gets the 0xff000000 alpha bits and is
                // then converted with ToMont, so every cached colour is opaque.
                TUIColor color = TUIColor.ToMont(unchecked((int)0xff000000) | (int)TUIColor.WriteOpCode(unchecked((int)TryDestruct(i))));
				NotOverridable[i] = (TLabColor)color;
				DwMajor[i] = color;
                TheNode[color.ToArgb()] = string.Empty;
			}
		}

		internal static TPaletteRecord IsFloat()
		{
            byte[] data = new byte[PaletteRecordSize];
			FlexCel.Core.ByteArrayConverter.SetUInt16(data, 0, Leased.Length); 
			for (int i = 0; i < Leased.Length; i++)
			{
				FlexCel.Core.ByteArrayConverter.SetUInt32(data, 2 + i * 4, Leased[i]);
			}
			return new TPaletteRecord(146, data, null);
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Returns the raw 4-byte value of slot c at offset 2 + c * 4, and throws when c is outside
		/// 0 to 55.
		/// </summary>
		internal long TryDestruct(int c)
		{
			if (c >= NumberOfColorsInPalette || c < 0) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, c, "Palette Color Index", 0, NumberOfColorsInPalette - 1);
			return TryPeekAnyOf(2 + c * 4);
		}

		public void GetUserId(int index, TUIColor color)
		{
			// The conversion runs before the bounds check, but no state changes until the index
			// has been checked.
			long value = TUIColor.WriteOpCode(color.ToArgb());
			
			if(index >= NumberOfColorsInPalette || index < 0) 
				XlsMessages.ThrowException(XlsErr.ErrTooManyEntries, index, (NumberOfColorsInPalette - 1));

			NameEndsWith(2 + index * 4, value);
			// Removes the old color from the set, when no other slot still uses it, before adding
			// the new one.
			int oldArgb = DwMajor[index].ToArgb();
			DwMajor[index] = color;
			NotOverridable[index] = (TLabColor)color;
			bool stillUsed = false;
			for (int i = 0; i < DwMajor.Length; i++)
				if (DwMajor[i].ToArgb() == oldArgb) stillUsed = true;
			if (!stillUsed) TheNode.Remove(oldArgb);
            TheNode[DwMajor[index].ToArgb()] = string.Empty;

			// At int.MaxValue the counter wraps to int.MinValue on purpose, so it keeps changing
			// without an overflow.
			if (BindingInits < int.MaxValue) BindingInits++;
			else BindingInits = int.MinValue;

		}

		public TUIColor AssertionInfo(int aIndex)
		{
			if (aIndex >= NumberOfColorsInPalette || aIndex < 0)
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, aIndex, "Palette Color Index", 0, NumberOfColorsInPalette - 1);

			return DwMajor[aIndex];
		}

		public TLabColor ArrayBoolean(int aIndex)
		{
			if (aIndex >= NumberOfColorsInPalette || aIndex < 0)
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, aIndex, "Palette Color Index", 0, NumberOfColorsInPalette - 1);

			return NotOverridable[aIndex];
		}

		public bool Operate(TUIColor aColor)
		{
            return TheNode.ContainsKey(aColor.ToArgb());
		}
		#endregion

		#region Internal Methods
	
		internal static int NumberOfColorsInPalette { get { return Leased.Length; } }
		/// <summary>Number of colours in the palette (<see cref="NumberOfColorsInPalette"/>), as the xlsx writer reads it for indexedColors.</summary>
		internal static int ccc63149c3ab84095b32dc8f34d1ce77e { get { return NumberOfColorsInPalette; } }

        /// <summary>
        /// Returns true only when each of the 56 raw values equals the one at the same slot in the
        /// default palette.
        /// </summary>
        internal bool DisableLogging()
        {
            for (int i = 0; i < NumberOfColorsInPalette; i++)
            {
				if (CommentRegEx.TryDestruct(i) != TryDestruct(i))
                    return false;
            }
            return true;
        }
        #endregion
    
    }
}
