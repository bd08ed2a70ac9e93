/*
 * Reads and writes little-endian integers at an offset inside byte arrays. It also offers small
 * helpers for clamped addition, bit flags built from booleans, and content equality and ordering
 * of byte arrays. The methods do not check bounds, so the offset plus the field width must lie
 * inside the array.
 */
using System;

namespace FlexCel.Core
{
	internal static class MetroImage
	{
		/// <summary>
		/// Only the low four bytes are written back, so 0xFFFFFFFF + 1 stores 0.
		/// </summary>
		internal static void TestMaxValue(byte[] OrderbyToken, int SomeSource, long TypeArgument)
		{
			long V = PutTimeout(OrderbyToken, SomeSource) + TypeArgument;
			BeforeTest(OrderbyToken, SomeSource, V);
		}


		/// <summary>
		/// Unsigned 16-bit read: bytes 34 12 give 0x1234.
		/// </summary>
		internal static int GenerateHmac(byte[] ArgumentNames, int IncludeLength)
		{
			return ArgumentNames[IncludeLength] + (ArgumentNames[IncludeLength+1] << 8);
		}

		internal static void UnpackPointer(byte[] MasterTable, int Firstname, int Business)
		{
			MasterTable[Firstname] = (byte)Business;
			MasterTable[Firstname+1] = (byte)(Business >> 8);
		}

		/// <summary>
		/// The int sum is cast to uint before widening, so FF FF FF FF gives 4294967295 rather than
		/// -1.
		/// </summary>
		internal static long PutTimeout(byte[] Parent, int NativeType)
		{
			return (uint)(Parent[NativeType] + (Parent[NativeType+1] << 8) + (Parent[NativeType+2] << 16) + (Parent[NativeType+3] << 24));
		}

		internal static long AddTopLevel(byte[] ExtentWidth, int FileSize)
		{
			// The first four terms are summed as int and cast to uint, so the low half is
			// unsigned and does not sign-extend into the upper half of the result.
			return (uint)(ExtentWidth[FileSize] + (ExtentWidth[FileSize+1] << 8) + (ExtentWidth[FileSize+2] << 16) + (ExtentWidth[FileSize+3] << 24)) +
				((long)ExtentWidth[FileSize+4] << 32) + ((long)ExtentWidth[FileSize+5] << 40) + ((long)ExtentWidth[FileSize+6] << 48) + ((long)ExtentWidth[FileSize+7] << 56);
		}

		/// <summary>
		/// Signed read: FF FF FF FF gives -1.
		/// </summary>
		internal static int X64Module(byte[] RatingSignals, int CurrentView)
		{
			return RatingSignals[CurrentView] + (RatingSignals[CurrentView+1] << 8) + (RatingSignals[CurrentView+2] << 16) + (RatingSignals[CurrentView+3] << 24);
		}

		internal static void BeforeTest(byte[] Abbreviated, int LastWarning, long ConstantValue)
		{
			Abbreviated[LastWarning] = (byte)ConstantValue;
			Abbreviated[LastWarning + 1] = (byte)(ConstantValue >> 8);
			Abbreviated[LastWarning + 2] = (byte)(ConstantValue >> 16);
			Abbreviated[LastWarning + 3] = (byte)(ConstantValue >> 24);
		}

		internal static void CreateTextNode(byte[] TreeNodes, int FilterChain, long SysInfo)
		{
			TreeNodes[FilterChain] = (byte)SysInfo;
			TreeNodes[FilterChain + 1] = (byte)(SysInfo >> 8);
			TreeNodes[FilterChain + 2] = (byte)(SysInfo >> 16);
			TreeNodes[FilterChain + 3] = (byte)(SysInfo >> 24);
			TreeNodes[FilterChain + 4] = (byte)(SysInfo >> 32);
			TreeNodes[FilterChain + 5] = (byte)(SysInfo >> 40);
			TreeNodes[FilterChain + 6] = (byte)(SysInfo >> 48);
			TreeNodes[FilterChain + 7] = (byte)(SysInfo >> 56);
		}

		/// <summary>
		/// Adds Completed and clamps the sum to [IsArbiterOnly, DelegateToken]. The upper bound is
		/// tested first, so it wins when the bounds cross. (5, 10, 12, 0) gives 12, and (5, 10, 20,
		/// 0) gives 15.
		/// </summary>
		internal static int ScheduleTimer(int MaxServerCount, int Completed, int DelegateToken, int IsArbiterOnly)
		{
			if (Completed + MaxServerCount > DelegateToken)
			{
				MaxServerCount = DelegateToken;
			}
			else if (Completed + MaxServerCount < IsArbiterOnly)
			{
				MaxServerCount = IsArbiterOnly;
			}
			else
			{
				MaxServerCount = MaxServerCount + Completed;
			}
			return MaxServerCount;
		}

		/// <summary>
		/// (true, 3) gives 8, and false gives 0.
		/// </summary>
		internal static int CompareTo1(bool IsInCallback, int BaseDeleteTask)
		{
			if (IsInCallback) return 1 << BaseDeleteTask;
			return 0;
		}

		/// <summary>
		/// Equality in which null and an empty array count as the same.
		/// </summary>
		internal static bool ReadEntry(byte[] IsProbingOnly, byte[] CreateInstance)
		{
			if (IsProbingOnly == null)
			{
				if (CreateInstance == null || CreateInstance.Length == 0) return true;
				return false;
			}

			if (CreateInstance == null)
			{
				if (IsProbingOnly.Length == 0) return true;
				return false;
			}

			if (IsProbingOnly.Length != CreateInstance.Length) return false;
			for (int i = 0; i < IsProbingOnly.Length; i++)
			{
				if (IsProbingOnly[i] != CreateInstance[i]) return false;
			}
			return true;

		}

		/// <summary>
		/// DocumentSize must hold at least EncodedMacKey plus NIndexesWas.Length bytes.
		/// </summary>
		internal static bool UseSetting(byte[] NIndexesWas, byte[] DocumentSize, int EncodedMacKey)
		{
			for (int i = 0; i < NIndexesWas.Length; i++)
			{
				if (NIndexesWas[i] != DocumentSize[i + EncodedMacKey])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Null counts as empty. A shorter array sorts first, so {9} precedes {1, 2, 3}; arrays of
		/// equal length compare as unsigned bytes.
		/// </summary>
		internal static int GetSymReader(byte[] Keyboard, byte[] StartTag)
		{
			if (Keyboard == null)
			{
				if (StartTag == null || StartTag.Length == 0) return 0;
				return -1;
			}

			if (StartTag == null)
			{
				if (Keyboard.Length == 0) return 0;
				return 1;
			}

			int CurrentView = Keyboard.Length.CompareTo(StartTag.Length); 
			if (CurrentView != 0) return CurrentView;

			for (int i = 0; i < Keyboard.Length; i++)
			{
				if (Keyboard[i] < StartTag[i]) return -1;
				if (Keyboard[i] > StartTag[i]) return 1;
			}
			return 0;
		}

		/// <summary>
		/// The first argument goes to bit 0, so (true, false, true) gives 5. After 32 shifts the
		/// flag becomes 0, so further conditions are ignored.
		/// </summary>
		internal static int AddExtension(params bool[] Conditions)
		{
			int Result = 0;
			int flag = 1;
            for (int i = 0; i < Conditions.Length; i++)
			{
				if (Conditions[i]) Result |= flag;
				flag <<= 1;
			}              
			return Result;
		}
	}
}
