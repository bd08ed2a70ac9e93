/*
 * Cuts UTF-16 text without splitting surrogate pairs and converts between code points, text and
 * Windows-1252 bytes. Update3D, ValidateEnd and TestOkOne use ToDigitalTwins to see whether a pair
 * starts at an index, and TestGroup falls back on Update3D. RequireSsl encodes and ImportField
 * applies it to each character, while GetConstant and LogInternal decode through the two 32-entry
 * tables.
 */
using System;

namespace FlexCel.Core
{
	internal static class SocketArgsPool
	{
		private const int MapCount = 0x10FFFF; //Unicode limit
		internal const int DevFabric = 0xD800;
		internal const int Percentile = 0xDC00;
		internal const int CursorZoomPan = 0xDFFF;
		private const byte IsLarger = 32;

		//Codepage 1252
		static readonly int[] UserUpdated = new int[]
	   {
		   0x20AC, 0x81, 0x201A, 0x192, 0x201E, 0x2026, 0x2020, 0x2021, 0x02C6, 0x2030, 0x0160, 0x2039, 0x0152, 0x8D, 0x017D,
		   0x8F, 0x90, 0x2018, 0x2019, 0x201C, 0x201D, 0x2022, 0x2013, 0x2014, 0x02DC, 0x2122, 0x0161, 0x203A, 0x0153, 0x009D,
		   0x017E, 0x0178
	   };

		//Codepage 1252, with undefined characters mapped to spaces.
		static readonly int[] MeetingRoom = new int[]
	   {
		  0x0020AC, 0x0020, 0x00201A, 0x000192, 0x00201E, 0x002026, 0x002020, 0x002021, 0x0002C6, 0x002030, 0x000160, 0x002039, 0x000152, 0x0020, 0x00017D, 0x0020, 0x0020,
		  0x002018, 0x002019, 0x00201C, 0x00201D, 0x002022, 0x002013, 0x002014, 0x0002DC, 0x002122, 0x000161, 0x00203A, 0x000153, 0x0020, 0x00017E, 0x000178
	   };



		/// <summary>
		/// Shortens the range that starts at Tenant by one when its last character starts a
		/// surrogate pair. Example: in "a" + pair + "b", start 0 with length 2 becomes length 1. A
		/// range that ends at index 0 is left alone.
		/// </summary>
		public static void Update3D(string ValueOne, int Tenant, ref int SubTenantName)
		{
			int position = Tenant + (SubTenantName - 1);
			if (ValueOne == null || position < 1 || position >= ValueOne.Length) return;

			if (ToDigitalTwins(ValueOne, position))
				SubTenantName--;
		}

		/// <summary>
		/// Lengthens the range instead, so the same example gives 3 and takes in the whole pair.
		/// </summary>
		public static void ValidateEnd(string ServerUrl, int WrittenEvents, ref int NativeColor)
		{
			int InitializeStartTime = WrittenEvents + (NativeColor - 1);
			if (ServerUrl == null || InitializeStartTime < 0 ||  (InitializeStartTime + 1) >= ServerUrl.Length) return;

			if (ToDigitalTwins(ServerUrl, InitializeStartTime))
				NativeColor++;
		}

		/// <summary>
		/// True when the characters at SkipFrames - 1 and SkipFrames form a pair, so a cut at
		/// SkipFrames would split it. SkipFrames must exceed CompareToValue.
		/// </summary>
		public static bool TestOkOne(string ValueIndexes, int SkipFrames, int CompareToValue)
		{
			if (ValueIndexes == null || SkipFrames < CompareToValue + 1 || SkipFrames >= ValueIndexes.Length) return false;
			return ToDigitalTwins(ValueIndexes, SkipFrames - 1);
		}

		public static bool ToDigitalTwins(string EncodedValue, int ReduceFunction)
		{
			if (ReduceFunction < 0 || ReduceFunction >= EncodedValue.Length) return false;
			return Char.IsSurrogatePair(EncodedValue, ReduceFunction);
		}

		/// <summary>
		/// Returns how many characters to take from CtorParams, at most LongValue. It prefers a
		/// break just after white space in the last 500 characters of the window; otherwise it
		/// returns LongValue, kept off a surrogate pair. Example: "hello world foo" from 0 to 15
		/// with a limit of 8 returns 6.
		/// </summary>
		public static int TestGroup(string UpdateMillis, int CtorParams, int ApprovedScope, int LongValue)
		{
			if ((ApprovedScope - CtorParams) <= LongValue) return ApprovedScope-CtorParams;
			for (int i = LongValue-1; i >= Math.Max(0, LongValue - 500); i--)
			{
				if (Char.IsWhiteSpace(UpdateMillis[CtorParams + i])) return i+1;
			}
			int result = LongValue;
			Update3D(UpdateMillis, CtorParams, ref result);
			return result;
		}

		public static int GetDataFields(string PresetValues, int Workspace)
		{
			if (Char.IsSurrogatePair(PresetValues, Workspace)) return Char.ConvertToUtf32(PresetValues, Workspace);
			return PresetValues[Workspace];
		}

		internal static string TestLocal(int IndexValue)
		{
			// Negative values, values past MapCount and surrogate values from DevFabric to
			// CursorZoomPan cannot go through ConvertFromUtf32, so they give "?".
			if (IndexValue < 0 || IndexValue > MapCount || IndexValue >= DevFabric && IndexValue <= CursorZoomPan) 
				return "?";

			return Char.ConvertFromUtf32(IndexValue);
		}

		/// <summary>
		/// True for 0x20 to 0x7F, 0xA0 to 0xFF and the code points listed below; 0x80 to 0x9F
		/// themselves give false.
		/// </summary>
		public static bool GetSomeList(int Window)
		{
			if (Window < 0x20) return false; //Control characters.
			if (Window <= 0x7F) return true; //ASCII
			if (Window >= 0xA0 && Window <= 0xFF) return true; //Latin1

			switch (Window)
			{
				case 0x152:
				case 0x153:
				case 0x160:
				case 0x161:
				case 0x178:
				case 0x17D:
				case 0x17E:
				case 0x0192:
				case 0x2C6:
				case 0x2DC:
				case 0x2013:
				case 0x2014:
				case 0x2018:
				case 0x2019:
				case 0x201A:
				case 0x201C:
				case 0x201D:
				case 0x201E:
				case 0x2020:
				case 0x2021:
				case 0x2022:
				case 0x2026:
				case 0x2030:
				case 0x2039:
				case 0x203A:
				case 0x20AC:
				case 0x2122:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Example: 0x41 stays 0x41 and 0x2013 gives 0x96. A value above 0xFF with no case, such as
		/// 0x3042, gives a space, and so do values below 0x20.
		/// </summary>
		public static byte RequireSsl(int StartCalled)
		{ 
			switch (StartCalled)
			{
				case 0x7F:
					return (byte)'\x0020';
				case 0x20AC:
					return (byte)0x80;
				case 0x81:
					return (byte)'\x0020';
				case 0x201A:
					return (byte)0x82;
				case 0x0192:
					return (byte)0x83;
				case 0x201E:
					return (byte)0x84;
				case 0x2026:
					return (byte)0x85;
				case 0x2020:
					return (byte)0x86;
				case 0x2021:
					return (byte)0x87;
				case 0x02C6:
					return (byte)0x88;
				case 0x2030:
					return (byte)0x89;
				case 0x0160:
					return (byte)0x8A;
				case 0x2039:
					return (byte)0x8B;
				case 0x0152:
					return (byte)0x8C;
				case 0x8D:
					return (byte)'\x0020';
				case 0x017D:
					return (byte)0x8E;
				case 0x8F:
					return (byte)'\x0020';
				case 0x90:
					return (byte)'\x0020';
				case 0x2018:
					return (byte)0x91;
				case 0x2019:
					return (byte)0x92;
				case 0x201C:
					return (byte)0x93;
				case 0x201D:
					return (byte)0x94;
				case 0x2022:
					return (byte)0x95;
				case 0x2013:
					return (byte)0x96;
				case 0x2014:
					return (byte)0x97;
				case 0x02DC:
					return (byte)0x98;
				case 0x2122:
					return (byte)0x99;
				case 0x0161:
					return (byte)0x9A;
				case 0x203A:
					return (byte)0x9B;
				case 0x0153:
					return (byte)0x9C;
				case 0x9D:
					return (byte)'\x0020';
				case 0x017E:
					return (byte)0x9E;
				case 0x0178:
					return (byte)0x9F;
				default:
					if (StartCalled < 0x20 || StartCalled > 0xFF) return (byte) '\x0020';
					return checked((byte)StartCalled);
			}
		}

		/// <summary>
		/// Encodes one byte per UTF-16 unit, so each half of a surrogate pair becomes a space; the
		/// range must lie inside the string.
		/// </summary>
		public static byte[] ImportField(string Transaction, int RequestedScope, int IsolationLevel)
		{
			byte[] result = new byte[IsolationLevel];
			for (int i = RequestedScope; i < RequestedScope + IsolationLevel; i++)
			{
				int v = (int)Transaction[i];
				result[i - RequestedScope] = RequireSsl(v);
			}

			return result;
		}

		public static char GetConstant(byte DropDatabase)
		{
			// Bytes 128 to 159 are looked up in UserUpdated; other bytes keep their value.
			if (DropDatabase >= 128 && DropDatabase - 128 < UserUpdated.Length)
				return (char)UserUpdated[DropDatabase - 128];

			return (char)DropDatabase;
		}

		public static char LogInternal(byte RootElement)
		{
			// Bytes below 0x20 become 0x1F, and MeetingRoom turns the undefined 128-159 slots into
			// spaces.
			if (RootElement < 0x20) return '\x001F';
			if (RootElement >= 128 && RootElement - 128 < MeetingRoom.Length)
				return (char)MeetingRoom[RootElement - 128];

			return (char) RootElement;
		}

	}

}
