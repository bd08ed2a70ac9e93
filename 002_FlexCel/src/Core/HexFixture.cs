/*
 * Reads and writes little-endian 16, 32 and 64-bit integers at given offsets in byte arrays, and
 * adds a few small bit and byte-array helpers. The readers build each value from the
 * lowest-addressed byte upward, and the writers store the lowest byte first, so a value written by
 * SetLifetime reads back unchanged with TryAddArity. ReadAttribulte chains these two to add a
 * delta in place to a stored 32-bit field. The other helpers clamp a sum into a range, build bit
 * masks from flags, and compare byte arrays with null treated as empty. Nothing is kept between
 * calls, and the array indexer is the only bounds check.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal static class HexFixture
	{
		/// <summary>
		/// Reads the unsigned 32-bit value at ImageLinks, adds TestDataPath and writes back only
		/// the low 32 bits, so the field wraps: FF FF FF FF plus 1 gives 0x100000000, which is
		/// stored as 00 00 00 00.
		/// </summary>
		internal static void ReadAttribulte(byte[] Projector, int ImageLinks, long TestDataPath)
		{
			long Result = TryAddArity(Projector, ImageLinks) + TestDataPath;
			SetLifetime(Projector, ImageLinks, Result);
		}

		/// <summary>
		/// Bytes promote to int before shifting, so the result is always 0 to 65535; bytes 34 12
		/// give 0x1234.
		/// </summary>
		internal static int ApplyWith(byte[] RealObject, int ViewModel)
		{
			return RealObject[ViewModel] + (RealObject[ViewModel + 1] << 8);
		}

		/// <summary>
		/// Bits of CurrentLayer above the low 16 are dropped.
		/// </summary>
		internal static void OnLeaveScript(byte[] RoundingMode, int Highlight, int CurrentLayer)
		{
			RoundingMode[Highlight] = (byte)CurrentLayer; //first byte will be the least significative. This is as it should be.
			RoundingMode[Highlight + 1] = (byte)(CurrentLayer >> 8);
		}

		/// <summary>
		/// Reads a 32 bit integer from a byte array.
		/// </summary>
		internal static long TryAddArity(byte[] UserId, int IsCompound)
		{
			// The int sum turns negative when the top byte is 0x80 or more, and the uint cast
			// restores the unsigned value, so 00 00 00 80 reads as 2147483648 instead of
			// -2147483648.
			return (uint)(UserId[IsCompound] + (UserId[IsCompound + 1] << 8) + (UserId[IsCompound + 2] << 16) + (UserId[IsCompound + 3] << 24));
		}
		/// <summary>
		/// The low four bytes are taken as unsigned and the high four are shifted into place as
		/// long, so a top byte of 0x80 or more yields a negative result.
		/// </summary>
		internal static long StringPlusNull(byte[] OutputValues, int FirstItem)
		{
			return (uint)(OutputValues[FirstItem] + (OutputValues[FirstItem + 1] << 8) + (OutputValues[FirstItem + 2] << 16) + (OutputValues[FirstItem + 3] << 24)) +
											((long)OutputValues[FirstItem + 4] << 32) + ((long)OutputValues[FirstItem + 5] << 40) + ((long)OutputValues[FirstItem + 6] << 48) + ((long)OutputValues[FirstItem + 7] << 56);
		}
		/// <summary>
		/// Signed counterpart of TryAddArity, so 00 00 00 80 reads as -2147483648.
		/// </summary>
		internal static int CloseInput(byte[] AccountKey, int CanTransform)
		{
			return AccountKey[CanTransform] + (AccountKey[CanTransform + 1] << 8) + (AccountKey[CanTransform + 2] << 16) + (AccountKey[CanTransform + 3] << 24);
		}

		internal static void SetLifetime(byte[] OptionFlags, int Pixels, long LocationsBag)
		{
			OptionFlags[Pixels] = (byte)LocationsBag; //first byte will be the least significative. This is as it should be.
			OptionFlags[Pixels + 1] = (byte)(LocationsBag >> 8);
			OptionFlags[Pixels + 2] = (byte)(LocationsBag >> 16);
			OptionFlags[Pixels + 3] = (byte)(LocationsBag >> 24);
		}

		internal static void CalcChunkNum(byte[] DateTimeNull, int WasProcessed, long ScheduledAt)
		{
			DateTimeNull[WasProcessed] = (byte)ScheduledAt; //first byte will be the least significative. This is as it should be.
			DateTimeNull[WasProcessed + 1] = (byte)(ScheduledAt >> 8);
			DateTimeNull[WasProcessed + 2] = (byte)(ScheduledAt >> 16);
			DateTimeNull[WasProcessed + 3] = (byte)(ScheduledAt >> 24);
			DateTimeNull[WasProcessed + 4] = (byte)(ScheduledAt >> 32);
			DateTimeNull[WasProcessed + 5] = (byte)(ScheduledAt >> 40);
			DateTimeNull[WasProcessed + 6] = (byte)(ScheduledAt >> 48);
			DateTimeNull[WasProcessed + 7] = (byte)(ScheduledAt >> 56);
		}

		/// <summary>
		/// Clamps InDocument + Attempts into CurrentLayout..FieldOfView, testing the upper bound
		/// first; with InDocument 10, Attempts 5 and bounds 0 and 12 the result is 12.
		/// </summary>
		internal static int ChangeIndex(int InDocument, int Attempts, int FieldOfView, int CurrentLayout)
		{
			if (Attempts + InDocument > FieldOfView) InDocument = FieldOfView; //avoid overflows  
			else if (Attempts + InDocument < CurrentLayout) InDocument = CurrentLayout; //avoid overflows           
			else InDocument += Attempts;
			return InDocument;
		}

		/// <summary>
		/// Yields the bit at position InternalTcpIp when the flag is set, so (true, 3) gives 8, and
		/// any false flag gives 0.
		/// </summary>
		internal static int ReadTypeInfo(bool NumMessages, int InternalTcpIp)
		{
			return NumMessages? 1 << InternalTcpIp : 0;
		}

		#region Array Equals TypeInfo
		/// <summary>
		/// We need this function because some runtimes do not hava an Array.Equals method.
		/// </summary>
		internal static bool RebuildTree(byte[] DisplayTime, byte[] SlaveOk)
		{
			// A null array equals another null or an empty array and nothing else.
			if (DisplayTime == null)
			{
				if (SlaveOk == null || SlaveOk.Length == 0) return true;
				return false;
			}

			if (SlaveOk == null)
			{
				if (DisplayTime.Length == 0) return true;
				return false;
			}

			if (DisplayTime.Length != SlaveOk.Length) return false;

			for (int Click = 0; Click<DisplayTime.Length; Click++)
				if (DisplayTime[Click] != SlaveOk[Click]) return false;

			return true;

		}

		/// <summary>
		/// True when every byte of Append appears in IsEnum starting at IsConstant, so an empty
		/// Append always matches; IsEnum must reach at least Append.Length bytes past the offset.
		/// </summary>
		internal static bool GetNewEnum(byte[] Append, byte[] IsEnum, int IsConstant)
		{
			for (int i = 0; i < Append.Length; i++)
				if (Append[i] != IsEnum[i + IsConstant]) return false;

			return true;
		}
		#endregion
		/// <summary>
		/// Returns same as CompareTo, null=-inf.
		/// </summary>
		internal static int TypeAttr(byte[] Paintcan, byte[] AllTypes)
		{
			if (Paintcan == null) return AllTypes == null || AllTypes.Length == 0 ? 0 : -1;
			if (AllTypes == null) return Paintcan.Length == 0 ? 0 : 1;

			// Length decides before content, so {9} sorts before {1, 2}; bytes of equal-length
			// arrays compare as unsigned values.
			int CompareResult = Paintcan.Length.CompareTo(AllTypes.Length);
			if (CompareResult != 0) return CompareResult;
			for (int i = 0; i < Paintcan.Length; i++)
			{
				if (Paintcan[i] < AllTypes[i]) return -1;
				if (Paintcan[i] > AllTypes[i]) return 1;
			}
			return 0;
		}

		/// <summary>
		/// The first argument becomes bit 0, so (true, false, true) gives 5; from the 33rd flag on,
		/// Value has shifted down to 0 and adds nothing.
		/// </summary>
		internal static int MakeParameter(params bool[] OkCommand)
		{
			int Result = 0;
			int Value = 1;
			for (int i = 0; i < OkCommand.Length; i++)
			{
				if (OkCommand[i]) Result |= Value;
				Value <<= 1;
			}
			return Result;
		}

	}

}
