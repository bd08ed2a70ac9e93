/*
 * Little-endian integer reads and writes on byte arrays at a given offset, plus helpers for
 * clamping, bit masks and byte-array equality and ordering. Only array indexing checks bounds, so
 * the offset plus the width must fit in the array.
 */
using System;

namespace FlexCel.Core
{
	internal static class ChildDto
	{
		/// <summary>
		/// Adds GitVersion to the unsigned 32-bit value at Checkin and writes back the low 32 bits,
		/// so 4294967295 + 1 stores 0.
		/// </summary>
		internal static void GetUsedMethods(byte[] PreviewLink, int Checkin, long GitVersion)
		{
			long Tree = TestCredential(PreviewLink, Checkin) + GitVersion;
			AddAfterSelf(PreviewLink, Checkin, Tree);
		}

		/// <summary>
		/// Unsigned 16-bit read, range 0 to 65535.
		/// </summary>
		internal static int GetAndSet(byte[] AppDomains, int ZipCodePrompt)
		{
			int Group = AppDomains[ZipCodePrompt] + (AppDomains[ZipCodePrompt + 1] << 8);
			return Group;
		}

		internal static void PopLast(byte[] RootUsingScope, int LastException, int InternalName)
		{
			RootUsingScope[LastException] = (byte)(InternalName);
			RootUsingScope[LastException + 1] = (byte)(InternalName >> 8);

		}

		/// <summary>
		/// The int sum goes negative when the top byte is 0x80 or more, and the uint cast maps it
		/// back to 0 to 4294967295. A top byte of 0x80 with the other bytes 0 gives 2147483648.
		/// </summary>
		internal static long TestCredential(byte[] SpaDuration, int BindingCreator)
		{
			return (uint)(SpaDuration[BindingCreator] + (SpaDuration[BindingCreator + 1] << 8) + (SpaDuration[BindingCreator + 2] << 16) + (SpaDuration[BindingCreator + 3] << 24));
		}

		internal static long AddArguments(byte[] CommitStampEnd, int Expressions)
		{
			// Bytes from offset +3 upward are widened to long before shifting. This keeps an int
			// sign bit from spreading into the result and keeps the bits of shifts of 32 and more.
			long Expression = CommitStampEnd[Expressions] + (CommitStampEnd[Expressions + 1] << 8) + (CommitStampEnd[Expressions + 2] << 16) + ((long)CommitStampEnd[Expressions + 3] << 24) + ((long)CommitStampEnd[Expressions + 4] << 32) + ((long)CommitStampEnd[Expressions + 5] << 40) + ((long)CommitStampEnd[Expressions + 6] << 48) + ((long)CommitStampEnd[Expressions + 7] << 56);
			return Expression;
		}

		internal static int VisitRule(byte[] Secure, int FavoriteNumber)
		{
			// Signed 32-bit read: a top byte of 0x80 or more gives a negative value.
			int Id = Secure[FavoriteNumber] + (Secure[FavoriteNumber + 1] << 8) + (Secure[FavoriteNumber + 2] << 16) + (Secure[FavoriteNumber + 3] << 24);
			return Id;
		}


		internal static void AddAfterSelf(byte[] ADateTime, int ErrorOutput, long MissingElement)
		{
			ADateTime[ErrorOutput] = (byte)(MissingElement);
			ADateTime[ErrorOutput + 1] = (byte)(MissingElement >> 8);
			ADateTime[ErrorOutput + 2] = (byte)(MissingElement >> 16);
			ADateTime[ErrorOutput + 3] = (byte)(MissingElement >> 24);
		}

		internal static void Geographic(byte[] NumberScanned, int TypeMap, long IsObjectId)
		{
			NumberScanned[TypeMap] = (byte)(IsObjectId);
			NumberScanned[TypeMap + 1] = (byte)(IsObjectId >> 8);
			NumberScanned[TypeMap + 2] = (byte)(IsObjectId >> 16);
			NumberScanned[TypeMap + 3] = (byte)(IsObjectId >> 24);
			NumberScanned[TypeMap + 4] = (byte)(IsObjectId >> 32);
			NumberScanned[TypeMap + 5] = (byte)(IsObjectId >> 40);
			NumberScanned[TypeMap + 6] = (byte)(IsObjectId >> 48);
			NumberScanned[TypeMap + 7] = (byte)(IsObjectId >> 56);
		}
		/// <summary>
		/// Returns TenantId + LastExtent clamped to [ColorInLow, ByStream], testing the upper bound
		/// first. For example, 5 + 10 with ByStream 12 gives 12, and 5 - 10 with ColorInLow 0 gives
		/// 0.
		/// </summary>
		internal static int StatusCode(int TenantId, int LastExtent, int ByStream, int ColorInLow)
		{
			if (LastExtent + TenantId > ByStream) TenantId = ByStream;
			else if (LastExtent + TenantId < ColorInLow) TenantId = ColorInLow;
			else TenantId = TenantId + LastExtent;

			return TenantId;
		}

		internal static int VisitScalar(bool ExternalUrl, int HadErrors)
		{
			// Mask for flag position HadErrors, or 0 when the flag is off; C# takes the shift
			// count modulo 32.
			return ExternalUrl ? 1 << HadErrors : 0;
		}

		/// <summary>
		/// Byte-wise equality where null and an empty array count as equal.
		/// </summary>
		internal static bool NameContains(byte[] TextBackground, byte[] CallbackUrl)
		{
			if (TextBackground == null)
			{
				if (CallbackUrl == null || CallbackUrl.Length == 0) return true; 
				return false;
			}
			if (CallbackUrl == null)
			{
				if (TextBackground.Length == 0) return true; 
				return false;
			}
			if (TextBackground.Length != CallbackUrl.Length) return false;
			for (int i = 0; i < TextBackground.Length; i ++)
			{
				if (TextBackground[i] != CallbackUrl[i]) return false;
			}
			return true;
		}
		
		/// <summary>
		/// True when TokenScope occurs in Ignored at NewReference; Ignored needs at least
		/// NewReference + TokenScope.Length bytes.
		/// </summary>
		internal static bool SetFlag(byte[] TokenScope, byte[] Ignored, int NewReference)
		{
			for (int i = 0; i < TokenScope.Length; i++)
			{
				if (TokenScope[i] != Ignored[i + NewReference]) return false;
			}
			return true;
		}

		/// <summary>
		/// Orders by length first, so a shorter array sorts first whatever its bytes hold; equal
		/// lengths are then ordered by the first differing byte. Null ranks as empty.
		/// </summary>
		internal static int TestRgbPercent(byte[] ReturnToken, byte[] Issuer)
		{
			if (ReturnToken == null)
			{
				if (Issuer == null || Issuer.Length == 0) return 0; 
				return -1;
			}
			if (Issuer == null)
			{
				if (ReturnToken.Length == 0) return 0; 
				return 1;
			}
			int Result = (ReturnToken.Length).CompareTo(Issuer.Length);
			if (Result != 0) return Result;
			
			for (int i = 0; i < ReturnToken.Length; i ++)
			{
				if (ReturnToken[i] < Issuer[i]) return -1;
				if (ReturnToken[i] > Issuer[i]) return 1;
			}
			return 0;
		}

		/// <summary>
		/// Packs the flags into an int with the first argument in bit 0, so (true, false, true)
		/// gives 5. After 32 flags CurrBit has shifted to 0, so any later flags add nothing.
		/// </summary>
		internal static int CanAccessHud(params bool[] Northing)
		{
			int Result = 0;
			int CurrBit = 1;

			for (int i = 0; i < Northing.Length; i++)
			{
				if (Northing[i]) Result |= CurrBit;
				CurrBit <<= 1;
			}

			return Result;
		}


	}
}
