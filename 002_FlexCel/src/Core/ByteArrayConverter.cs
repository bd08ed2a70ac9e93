/*
 * Reads and writes integers stored little-endian (lowest byte first) at a given offset in a byte
 * array, and adds small helpers for clamped addition, bit flags, and equality and ordering of byte
 * arrays. The readers and writers are independent pairs: GetUInt16/SetUInt16, GetUInt32/SetUInt32
 * and GetInt64/SetInt64. AddUInt32 chains a read, an add and a write on the same four bytes. No
 * offset is range-checked here, so the caller must leave 2, 4 or 8 bytes after the offset, or the
 * array access throws.
 */
#nullable enable

using System;
using FlexCel.Render;

namespace FlexCel.Core
{
	/// <summary>
	///	This class contains internal methods FlexCel uses to do conversions between bytes and ints, and so on. You usually don't need to call it.
	/// </summary>
	static class ByteArrayConverter
	{
		#region PutBC

		/// <summary>
		/// Reads the four bytes at MediaType as an unsigned value, adds DateTimeUtc in checked long
		/// arithmetic, and writes the sum back over the same four bytes.
		/// </summary>
		internal static void AddUInt32(byte[] Service, int MediaType, long DateTimeUtc)
		{
			checked{
				long temp = GetUInt32(Service, MediaType) + DateTimeUtc;

				SetUInt32(Service, MediaType, temp);
			}
		}
		#endregion

		#region GetUS U16
		internal static int GetUInt16(this byte[] StorageSize, int Bindings)
		{
			// The byte at Bindings is the low half. For example, bytes 0x34, 0x12 give 0x1234 =
			// 4660, so the result always lies in 0..65535.
			return StorageSize[Bindings] + (StorageSize[Bindings + 1] << 8);
		}
		#endregion

		#region PutUS
		internal static void SetUInt16(this byte[] IfMatchETag, int ByteProperty, int SettingName)
		{
			// Stores the low byte first, so GetUInt16 at the same offset reads the value back.
			IfMatchETag[ByteProperty] = (byte)SettingName; IfMatchETag[ByteProperty + 1] = (byte)(SettingName >> 8);
		}
		#endregion

		#region GetUI U32
		internal static long GetUInt32(byte[] CreatedOnUtc, int SearchFor)
		{
			// The int sum goes negative when the top byte is 0x80 or more. The uint cast turns it
			// into its unsigned value, for example bytes FF FF FF FF give -1 and then 4294967295,
			// before it widens to long.
			return (uint)(CreatedOnUtc[SearchFor] + (CreatedOnUtc[SearchFor + 1] << 8) + (CreatedOnUtc[SearchFor + 2] << 16) + (CreatedOnUtc[SearchFor + 3] << 24));
		}
		#endregion

		#region GetUL U64
		internal static long GetInt64(byte[] ReplaceBanner, int FieldCount)
		{
			// Each byte is widened to long before shifting, so shifts of 32 to 56 reach the right
			// bits. The last byte carries the sign.
			return ReplaceBanner[FieldCount] + ((long)ReplaceBanner[FieldCount + 1] << 8) + ((long)ReplaceBanner[FieldCount + 2] << 16) + ((long)ReplaceBanner[FieldCount + 3] << 24) + ((long)ReplaceBanner[FieldCount + 4] << 32) + ((long)ReplaceBanner[FieldCount + 5] << 40) + ((long)ReplaceBanner[FieldCount + 6] << 48) + ((long)ReplaceBanner[FieldCount + 7] << 56);
		}
		#endregion

		#region GetI S32
		internal static int GetInt32(byte[] IsMetaData, int Ordered)
		{
			// This read is signed, unlike GetUInt32: the top byte shifted by 24 sets the sign, so
			// FF FF FF FF reads as -1.
			return IsMetaData[Ordered] + (IsMetaData[Ordered + 1] << 8) + (IsMetaData[Ordered + 2] << 16) + (IsMetaData[Ordered + 3] << 24);
		}
		#endregion

		#region PutUI
		internal static void SetUInt32(byte[] ErrorImagePath, int MasterTable, long CommitCalled)
		{
			// Takes a long, so values from GetUInt32 up to 4294967295 can be written back. Bytes
			// are stored lowest first.
			ErrorImagePath[MasterTable] = (byte)CommitCalled; ErrorImagePath[MasterTable + 1] = (byte)(CommitCalled >> 8); ErrorImagePath[MasterTable + 2] = (byte)(CommitCalled >> 16); ErrorImagePath[MasterTable + 3] = (byte)(CommitCalled >> 24);
		}
		#endregion

		#region PutUL
		internal static void SetInt64(byte[] RawBytes, int GenericType, long Durable)
		{
			// Inverse of GetInt64: writes eight bytes, lowest first.
			RawBytes[GenericType] = (byte)Durable; RawBytes[GenericType + 1] = (byte)(Durable >> 8); RawBytes[GenericType + 2] = (byte)(Durable >> 16); RawBytes[GenericType + 3] = (byte)(Durable >> 24); RawBytes[GenericType + 4] = (byte)(Durable >> 32); RawBytes[GenericType + 5] = (byte)(Durable >> 40); RawBytes[GenericType + 6] = (byte)(Durable >> 48); RawBytes[GenericType + 7] = (byte)(Durable >> 56);
		}
		#endregion

		#region Help_Internals
		#region AddCoerce
		/// <summary>
		/// Adds LastReading to IndexCount and keeps the result within HasNext..SensorReading; the
		/// upper bound is tested first. With IndexCount 5, SensorReading 12 and HasNext 0,
		/// LastReading 10 gives 12, -8 gives 0 and 3 gives 8. An int overflow in the sum throws
		/// OverflowException.
		/// </summary>
		internal static int AddClamped(int IndexCount, int LastReading, int SensorReading, int HasNext)
		{
            checked
            {
                if (LastReading + IndexCount > SensorReading)
                {
                    IndexCount = SensorReading;
                }
                else if (LastReading + IndexCount < HasNext)
                {
                    IndexCount = HasNext;
                }
                else
                {
                    IndexCount += LastReading;
                }
                return IndexCount;
            }
		}
		#endregion

		#region Types_ReadByte
		/// <summary>
		/// For example, (true, 3) gives 8. C# masks the shift count to its low 5 bits, so Tolerance
		/// 32 gives 1.
		/// </summary>
		internal static int FlagBit(bool HasBeenSet, int Tolerance)
		{
			if (HasBeenSet)
			{
				return 1 << Tolerance;
			}
			return 0;
		}

		#endregion

		#region Errors_Equals
		/// <summary>
		/// Treats null and an empty array as equal. Otherwise the arrays must match in length and
		/// in every byte.
		/// </summary>
		internal static bool SameBytes(byte[]? Whatever, byte[]? DisposingField)
		{
			if (Whatever == null)
			{
                if (DisposingField == null || DisposingField.Length == 0) return true;
				return false;
			}

			if (DisposingField == null)
			{
                if (Whatever.Length == 0) return true;
				return false;
			}

			if (Whatever.Length != DisposingField.Length) return false;
			for (int i = 0; i < Whatever.Length; i++)
			{
				if (Whatever[i] != DisposingField[i]) return false;
			}
			return true;
		}

		#endregion

		#region Storage_ByteCompare
		/// <summary>
		/// Checks whether every byte of MaxPageSize appears in MoveLayerDown starting at index
		/// AllowNullItems. An empty pattern returns true, and a pattern running past the end of
		/// MoveLayerDown throws IndexOutOfRangeException.
		/// </summary>
		internal static bool BytesAt(byte[] MaxPageSize, byte[] MoveLayerDown, int AllowNullItems)
		{
            checked
            {
                for (int i = 0; i < MaxPageSize.Length; i++)
                {
                    if (MaxPageSize[i] != MoveLayerDown[i + AllowNullItems]) return false;
                }
                return true;
            }
		}

		#endregion

		#region Types_SCompare
		/// <summary>
		/// Orders arrays first by length and only then byte by byte, so {9} sorts before {1, 2}. A
		/// null array equals an empty one and sorts before any non-empty array.
		/// </summary>
		internal static int CompareBytes(byte[] ProjectionId, byte[] IsDictionary)
		{
			if (ProjectionId == null)
			{
                if (IsDictionary == null || IsDictionary.Length == 0) return 0;
				return -1;
			}

			if (IsDictionary == null)
			{
                if (ProjectionId.Length == 0) return 0;
				return 1;
			}

			int ret = ProjectionId.Length.CompareTo(IsDictionary.Length);
			if (ret != 0) return ret;

            checked
            {
                for (int i = 0; i < ProjectionId.Length; i++)
                {
                    if (ProjectionId[i] < IsDictionary[i]) return -1;
                    if (ProjectionId[i] > IsDictionary[i]) return 1;
                }
            }
			// Only reached when the lengths and all bytes match, so ret is 0 here.
			return ret;
		}

		#endregion

		#region FlxMisc_AndOr
		/// <summary>
		/// Sets bit n when Expect[n] is true, so (true, false, true) gives 5. Only the first 32
		/// flags can set bits, because Position is shifted to 0 after that.
		/// </summary>
		internal static int PackFlags(params bool[] Expect)
		{
			int i = 0;
			int Position = 1;
			checked
			{
				for (int n = 0; n < Expect.Length; n++)
				{
					if (Expect[n])
					{
						i |= Position;
					}
					Position <<= 1;
				}
			}
			return i;
		}
		#endregion

		#endregion
	}
}
