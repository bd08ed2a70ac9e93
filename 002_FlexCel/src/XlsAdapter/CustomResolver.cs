/*
 * Gives typed read and write access to font data held in a byte array, with 16-bit fields at
 * offsets 0 to 8, single bytes at 10 to 13 and text from offset 14. BindLanguage and CreateSlider
 * turn the raw weight, style bits, script and underline codes into style flags, and GetDoubleSign
 * reads the text with or without a given encoding.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Summary description for BIFF_Font.
	/// </summary>
	internal class CustomResolver
	{
		readonly byte[] DocsList;
		/// <summary>
		/// Keeps the caller's array rather than a copy, so every setter changes that array; it must
		/// hold at least 14 bytes.
		/// </summary>
		internal CustomResolver(byte[] DurationType)
		{
			this.DocsList = DurationType;
		}


		internal int OneTimeMode
		{
			get {return FlexCel.Core.ByteArrayOps.GetUInt16(DocsList, 0);}
			set {FlexCel.Core.ByteArrayOps.SetUInt16(DocsList, 0, value);}
		}

		internal int Chrome
		{
			get {return FlexCel.Core.ByteArrayOps.GetUInt16(DocsList, 2);}
			set {FlexCel.Core.ByteArrayOps.SetUInt16(DocsList, 2, value);}
		}

		internal int FormValues
		{
			get {return FlexCel.Core.ByteArrayOps.GetUInt16(DocsList, 4);}
			set {FlexCel.Core.ByteArrayOps.SetUInt16(DocsList, 4, value);}
		}

		internal int ReadState //this is bold.
		{
			get {return FlexCel.Core.ByteArrayOps.GetUInt16(DocsList, 6);}
			set {FlexCel.Core.ByteArrayOps.SetUInt16(DocsList, 6, value);}
		}

		internal int BrokerID
		{
			get {return FlexCel.Core.ByteArrayOps.GetUInt16(DocsList, 8);}
			set {FlexCel.Core.ByteArrayOps.SetUInt16(DocsList, 8, value);}
		}

		internal byte PersistIfNull
		{
			get {return DocsList[10];}
			set {DocsList[10] = value;}
		}

		internal byte Rating
		{
			get {return DocsList[11];}
			set {DocsList[11] = value;}
		}

		internal byte CamelCaseText
		{
			get {return DocsList[12];}
			set {DocsList[12] = value;}
		}

		internal byte Variadic
		{
			get {return DocsList[13];}
			set {DocsList[13] = value;}
		}

		internal static int LocalFileName
		{
			get {return 14;}
		}

		/// <summary>
		/// True when bit 0 is set in the same word that BindLanguage reads for italic and the other
		/// style bits.
		/// </summary>
		internal bool Finallyblock
		{
			get {return (FlexCel.Core.ByteArrayOps.GetUInt16(DocsList, 2) & 1) != 0;}
		}

		#region Methods
		
		internal TFlxFontStyles BindLanguage()
		{
			TFlxFontStyles ret = TFlxFontStyles.None;

			// Only a weight of exactly 700 counts as bold; 400 or 800 leave the flag clear.
			if (FlexCel.Core.ByteArrayOps.GetUInt16(DocsList, 6) == 700)
			{
				ret |= TFlxFontStyles.Bold;
			}
			
			int intStyle = FlexCel.Core.ByteArrayOps.GetUInt16(DocsList, 2);
			if ((intStyle & 0x2) != 0)
			{
				ret |= TFlxFontStyles.Italic;
			}

			if ((intStyle & 0x8) != 0)
			{
				ret |= TFlxFontStyles.StrikeOut;
			}

			if ((intStyle & 0x10) != 0)
			{
				ret |= TFlxFontStyles.Outline;
			}

			if ((intStyle & 0x20) != 0)
			{
				ret |= TFlxFontStyles.Shadow;
			}

			if ((intStyle & 0x40) != 0)
			{
				ret |= TFlxFontStyles.Condense;
			}

			if ((intStyle & 0x80) != 0)
			{
				ret |= TFlxFontStyles.Extend;
			}

			switch (FlexCel.Core.ByteArrayOps.GetUInt16(DocsList, 8))
			{
				case 1:
					ret |= TFlxFontStyles.Superscript;
					break;
				case 2:
					ret |= TFlxFontStyles.Subscript;
					break;
				default:
					break;
			}

			return ret;
		}

		internal TFlxUnderline CreateSlider()
		{
			// Unlisted codes, including 0, map to None: 0x21 gives SingleAccounting, but 0x23
			// gives None.
			switch(this.DocsList[10])
			{
				case 1:
					return TFlxUnderline.Single;
				case 2:
					return TFlxUnderline.Double;
				case 0x21:
					return TFlxUnderline.SingleAccounting;
				case 0x22:
					return TFlxUnderline.DoubleAccounting;
				default:
					return TFlxUnderline.None;
			}
		}

		internal string GetDoubleSign(Encoding BuilderStack)
		{
			// Without an encoding the text goes through TestTake and its time output is discarded;
			// otherwise GetFakeUser reads it with the given encoding, both from offset 14.
			if (BuilderStack == null) {string ret; long time; HomeModule.TestTake(false, this.DocsList, LocalFileName, false, 0, out ret, out time); return ret;}
			return HomeModule.GetFakeUser(false, DocsList, LocalFileName, BuilderStack);
		}

		#endregion
	}
}
