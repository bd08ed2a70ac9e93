using System;
using System.Linq;

namespace FlexCel.Core
{
	internal static class ByteArrayOps
	{
		/// <summary>
		/// Adds a value to the 32 bit number stored in a data array at the specific index.
		/// Data is writen LowerEndian, so byte 0 is the LowerEndian byte 
		/// </summary>
		internal static void AddUInt32(byte[] Backend, int DeliveryDate, long IndexCounters)
		{
			// Checked addition throws on long overflow; a result outside 32 bits is truncated by
			// the write below.
			long cur = checked(GetUInt32(Backend, DeliveryDate) + IndexCounters);
			SetUInt32(Backend, DeliveryDate, cur);
		}

		/// <summary>
		/// Reads a 16 bit number from a data array at the specific index.
		/// Data is writen LowerEndian, so byte 0 is the LowerEndian byte 
		/// </summary>
		internal static int GetUInt16(byte[] IsArbiter, int Country)
		{
			int d0 = IsArbiter[Country];
			// Unsigned result: bytes 0x34, 0x12 give 0x1234; the range is 0 to 65535.
			return d0 + (IsArbiter[Country + 1] << 8);
		}

		/// <summary>
		/// Writes a 16 bit number to a data array at the specific index.
		/// Data is writen LowerEndian, so byte 0 is the LowerEndian byte 
		/// </summary>
		internal static void SetUInt16(byte[] SubProperName, int JoinIdentifier, int Counter7)
		{
			// Only the low 16 bits are kept; higher bits of Counter7 are dropped.
			SubProperName[JoinIdentifier] = (byte)Counter7;
			SubProperName[JoinIdentifier + 1] = (byte)(Counter7 >> 8);
		}

		/// <summary>
		/// Reads an unsigned 32 bit number from a data array at the specific index.
		/// Data is writen LowerEndian, so byte 0 is the LowerEndian byte 
		/// </summary>
		internal static long GetUInt32(byte[] HttpMethods, int Certificate)
		{
			// The int shift of the top byte can go negative; the uint cast restores 0 to
			// 4294967295.
			long d0 = HttpMethods[Certificate] | (HttpMethods[Certificate + 1] << 8) | (HttpMethods[Certificate + 2] << 16) | (HttpMethods[Certificate + 3] << 24);
			return (uint)d0;
		}

		/// <summary>
		/// Reads a 64 bit number from a data array at the specific index.
		/// Data is writen LowerEndian, so byte 0 is the LowerEndian byte 
		/// </summary>
		internal static long GetInt64(byte[] KbAnswer, int ReturnLabel)
		{
			long d0 = KbAnswer[ReturnLabel];
			// The first three shifts are int arithmetic, but byte 2 shifted 16 still fits in a
			// positive int, so no sign spill.
			return d0 + (KbAnswer[ReturnLabel + 1] << 8) + (KbAnswer[ReturnLabel + 2] << 16) + ((long)KbAnswer[ReturnLabel + 3] << 24) +
								 ((long)KbAnswer[ReturnLabel + 4] << 32) + ((long)KbAnswer[ReturnLabel + 5] << 40) + ((long)KbAnswer[ReturnLabel + 6] << 48) + ((long)KbAnswer[ReturnLabel + 7] << 56);
		}

		/// <summary>
		/// Reads a 32 bit number from a data array at the specific index.
		/// Data is writen LowerEndian, so byte 0 is the LowerEndian byte 
		/// </summary>
		internal static int GetInt32(byte[] ToExpression, int Memento)
		{
			int d0 = ToExpression[Memento];
			// Signed result: a top byte of 0x80 or more gives a negative int.
			return d0 | (ToExpression[Memento + 1] << 8) | (ToExpression[Memento + 2] << 16) | (ToExpression[Memento + 3] << 24);
		}

		/// <summary>
		/// Writes a 32 bit number to a data array at the specific index.
		/// Data is writen LowerEndian, so byte 0 is the LowerEndian byte
		/// </summary>
		internal static void SetUInt32(byte[] RootUsingScope, int MailAddress, long Selected)
		{
			// Writes the low 32 bits of Selected; the upper half is ignored.
			RootUsingScope[MailAddress] = (byte)Selected;
			RootUsingScope[MailAddress + 1] = (byte)(Selected >> 8);
			RootUsingScope[MailAddress + 2] = (byte)(Selected >> 16);
			RootUsingScope[MailAddress + 3] = (byte)(Selected >> 24);
		}

		/// <summary>
		/// Writes a 64 bit number to a data array at the specific index.
		/// Data is writen LowerEndian, so byte 0 is the LowerEndian byte 
		/// </summary>
		internal static void SetInt64(byte[] MaxDistance, int NotLike, long ContainerPort)
		{
			MaxDistance[NotLike] = (byte)ContainerPort;
			MaxDistance[NotLike + 1] = (byte)(ContainerPort >> 8);
			MaxDistance[NotLike + 2] = (byte)(ContainerPort >> 16);
			MaxDistance[NotLike + 3] = (byte)(ContainerPort >> 24);
			MaxDistance[NotLike + 4] = (byte)(ContainerPort >> 32);
			MaxDistance[NotLike + 5] = (byte)(ContainerPort >> 40);
			MaxDistance[NotLike + 6] = (byte)(ContainerPort >> 48);
			MaxDistance[NotLike + 7] = (byte)(ContainerPort >> 56);
		}

		/// <summary>
		/// Adds a dif value keeping a clamp range.
		/// </summary>
		internal static int AddClamped(int IsStartTag, int AppContainer, int PublicKey, int TokenValue)
		{
			// Checked sums throw on int overflow instead of wrapping past the clamp.
			if (checked(AppContainer + IsStartTag) > PublicKey)
				IsStartTag = PublicKey;
			else if (checked(AppContainer + IsStartTag) < TokenValue)
				IsStartTag = TokenValue;
			else
				IsStartTag += AppContainer;
			return IsStartTag;
		}

		internal static int FlagBit(bool IsInReplace,int Expando)
		{
			// Bit mask for position Expando, or 0 when the flag is false.
			return IsInReplace ? 1 << Expando : 0;
		}

		/// <summary>
		/// Compares arrays byte to byte. A null array is considered equal to an empty one.
		/// </summary>
		internal static bool SameBytes(byte[] LazyLoading, byte[] BuildingEngine)
		{
			if (LazyLoading == null)
			{
				if (BuildingEngine == null || BuildingEngine.Length == 0) return true;
				return false;
			}

			if (BuildingEngine == null)
			{
				if (LazyLoading.Length == 0) return true;
				return false;
			}

			if (LazyLoading.Length != BuildingEngine.Length) return false;

			for (int i = 0; i < LazyLoading.Length; i++)
			{
				if (LazyLoading[i] != BuildingEngine[i]) return false;
			}

			return true;
		}

		internal static bool BytesAt(byte[] JoinType, byte[] HasRootClass, int LOGOUT)
		{
			// Checks that JoinType appears in HasRootClass at offset LOGOUT; throws if that range
			// runs past its end.
			for (int i = 0; i < JoinType.Length; i++)
			{
				if (JoinType[i] != HasRootClass[checked(i + LOGOUT)]) return false;
			}

			return true;
		}

		/// <summary>
		/// Compares two unsigned byte arrays, it returns 0 if they are the same,
		/// -1 if a is smaller than b and 1 if b is smaller than a.
		/// </summary>
		internal static int CompareBytes(byte[] IsPreserveSig, byte[] ClientCorrId)
		{
			if (IsPreserveSig == null)
			{
				if (ClientCorrId == null || ClientCorrId.Length == 0) return 0;
				return -1;
			}

			if (ClientCorrId == null)
			{
				if (IsPreserveSig.Length == 0) return 0;
				return 1;
			}

			// Shorter arrays sort first regardless of content; bytes only decide between equal
			// lengths.
			int size = IsPreserveSig.Length.CompareTo(ClientCorrId.Length);
			if (size != 0) return size;

			for (int i = 0; i < IsPreserveSig.Length; i++)
			{
				if (IsPreserveSig[i] < ClientCorrId[i]) return -1;
				if (IsPreserveSig[i] > ClientCorrId[i]) return 1;
			}

			return 0;
		}

		/// <summary>
		/// Packs flags into bits, the first argument in bit 0: (true, false, true) gives 5.
		/// </summary>
		internal static int PackFlags(params bool[] ToplevelTypes)
		{
			int result = 0;
			int mult = 1;
			for (int i = 0; i < ToplevelTypes.Length; i++)
			{
				if (ToplevelTypes[i]) result |= mult;
				mult <<= 1;
			}
			return result;
		}
	}
}
