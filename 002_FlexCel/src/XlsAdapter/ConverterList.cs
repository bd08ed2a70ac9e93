/*
 * Reads and writes the fields of fixed 128-byte records held in a byte array. Each record has a
 * UTF-16 name of up to 32 characters at offset 0, its byte length at 64, single-byte fields at 66
 * and 67, three ints at 68, 72 and 76, and unsigned 32-bit values at 116 and 120. The static
 * helpers take an Offset so they can reach any record inside a larger buffer. The instance wraps
 * one array and exposes the same fields at offset 0. The value at 120 is also cached in
 * LengthRequired, and GetWikiByName writes that cache back into the bytes before passing the array
 * on with the stream.
 */
namespace FlexCel.XlsAdapter
{
	using FlexCel.Core;
	using System;
	using System.IO;
	using System.Text;

	internal class ConverterList
	{
		#region Variables
		/// <summary>
		/// Record size in bytes; AsyncStepOut touches 68 + 3*4 + 48 = 128 bytes, matching it.
		/// </summary>
		internal const int ResponseStream = 128;
		/// <summary>
		/// Backing bytes of the record, assigned by reference in the constructor, so changes made
		/// here are seen by whoever passed the array.
		/// </summary>
		internal byte[] Dario;
		/// <summary>
		/// Copy of the 32-bit value at offset 120, read when the record is built and kept in step
		/// by the RememberMe setter.
		/// </summary>
		internal long LengthRequired;
		#endregion

		#region Constructors
		internal ConverterList(byte[] Data)
		{
			Dario = Data;
			LengthRequired = RememberMe;
		}
		#endregion

		#region Properties
		internal int ExitFlag
		{
			get
			{
				return TrySetValue2(Dario, 0);
			}
			set
			{
				// Accepts 0 to 62 bytes, that is names of at most 31 UTF-16 characters;
				// out-of-range values go to MapReader.JobsPaused together with the 62 limit.
				if (value < 0 || value > 62)
					MapReader.JobsPaused(XlsErr.ErrTooManyEntries, value, 62);

				Dario[64] = (byte)(value + 2); //sum 2 to avoid 0 length strings to be confused with uninitialized bytes).
			}
		}

		internal string SpanColor
		{
			get
			{
				return TestFindById(Dario, 0);
			}
			set
			{
				// The name is padded to 32 characters with zeros, but the stored length counts only
				// the name's own characters.
				string NewValue = value.PadRight(32, '\0');
				// The length is that of the unpadded value, so "Ab" stores 4 (kept as 6 in byte
				// 64) although 64 bytes are written below.
				ExitFlag = value.Length*2; //2 bytes per char.
				// For names up to 32 characters this overwrites bytes 0 to 63, so leftover
				// characters of a longer earlier name become zero.
				Encoding.Unicode.GetBytes(NewValue, 0, NewValue.Length, Dario, 0);

			}
		}

		#endregion

		#region Internal
		internal void GetWikiByName(Stream DataStream)
		{
			// The cached value is written back first, so a change made only to LengthRequired
			// still reaches the bytes passed on with DataStream.
			RememberMe = LengthRequired;			
			ElementRule.WeakSeparator(DataStream, Dario, 0, Dario.Length);
		}

		/// <summary>
		/// Byte 64 holds length + 2, so 2 means an empty name and 0 an unset one; anything below 2
		/// or above 64 yields 0. Example: 6 gives 4 bytes, i.e. two characters.
		/// </summary>
		internal static int TrySetValue2(byte[] Data, int Offset)
		{
			int length = Data[64 + Offset];
			if (length < 2 || length > 64) return 0; //some overflow checking

			return length - 2; 
		}

		/// <summary>
		/// Decodes only the stored number of bytes, so the zero padding never becomes part of the
		/// string.
		/// </summary>
		internal static string TestFindById(byte[] Data, int Offset)
		{
			return Encoding.Unicode.GetString(Data, Offset, TrySetValue2(Data, Offset));
		}

		internal static SubItemDto ParseSingle(byte[] Data, int Offset)
		{
			return (SubItemDto)Data[66 + Offset];
		}

		/// <summary>
		/// Little-endian unsigned read; the uint cast keeps values with the top bit set positive,
		/// e.g. bytes 01 00 00 80 give 2147483649.
		/// </summary>
		internal static long FromUrl(byte[] Data, int Offset)
		{
			return (uint)(Data[116 + Offset]| (Data[117 + Offset] << 8) | (Data[118 + Offset] << 16) | (Data[119 + Offset] << 24));
		}

		/// <summary>
		/// Writes the low 32 bits of Value little-endian; higher bits are dropped.
		/// </summary>
		internal static void GetTokenSecret(byte[] Data, int Offset, long Value)
		{
			int i = 116 + Offset;
			Data[i] = (byte)Value;
			Data[i + 1] = (byte)((uint)Value >> 8);
			Data[i + 2] = (byte)((uint)Value >> 16);
			Data[i + 3] = (byte)((uint)Value >> 24);
		}

		/// <summary>
		/// Same layout and cast as FromUrl, at offset 120.
		/// </summary>
		internal static long IsNumber(byte[] Data, int Offset)
		{
			return (uint)(Data[120 + Offset]| (Data[121 + Offset] << 8) | (Data[122 + Offset] << 16) | (Data[123 + Offset] << 24));
		}

		internal static void StringLength(byte[] Data, int Offset, long Value)
		{
			int i = 120 + Offset;
			Data[i] = (byte)Value;
			Data[i + 1] = (byte)((uint)Value >> 8);
			Data[i + 2] = (byte)((uint)Value >> 16);
			Data[i + 3] = (byte)((uint)Value >> 24);
		}

		/// <summary>
		/// Resets one record: bytes 0 to 67 become zero, the three int slots get -1 through the
		/// same call the int setters use, and bytes 80 to 127 become zero.
		/// </summary>
		internal static void AsyncStepOut(byte[] Data, int Offset)
		{
			Array.Clear(Data, Offset, 68);
			OpenInput.VerifyString(Data, Offset + 68, -1L);
			OpenInput.VerifyString(Data, Offset + 72, -1L);
			OpenInput.VerifyString(Data, Offset + 76, -1L);
			Array.Clear(Data, Offset + 80, 48);
		}

		internal static int ReadBlobIndex(byte[] Data, int Offset)
		{
			return OpenInput.RunUpdate(Data, 68 + Offset);
		}

		internal static void CtorNullUri(byte[] Data, int Offset, int Value)
		{
			OpenInput.VerifyString(Data, 68 + Offset, Value);
		}

		internal static int FetchPage(byte[] Data, int Offset)
		{
			return OpenInput.RunUpdate(Data, 72 + Offset);
		}

		internal static void ValidIfTrue(byte[] Data, int Offset, int Value)
		{
			OpenInput.VerifyString(Data, 72 + Offset, Value);
		}

		internal static int FindKey(byte[] Data, int Offset)
		{
			return OpenInput.RunUpdate(Data, 76 + Offset);
		}

		internal static void IsCheckIntent(byte[] Data, int Offset, int Value)
		{
			OpenInput.VerifyString(Data, 76 + Offset, Value);
		}

		/// <summary>
		/// Byte 67 read as NativeType; the neighbouring byte 66 is read by ParseSingle.
		/// </summary>
		internal static NativeType DoKeyPress(byte[] Data, int Offset)
		{
			return (NativeType)Data[67 + Offset];
		}

		internal static void GetFieldsImpl(byte[] Data, int Offset, NativeType Value)
		{
			Data[67 + Offset] = (byte)(int)Value;
		}

		#region MemberShortcuts
		internal SubItemDto SourceContext
		{
			get
			{ return ParseSingle(Dario, 0); }
			set
			{ Dario[66] = (byte)value; }
		}

		internal long Favicon
		{
			get
			{ return FromUrl(Dario, 0); }
			set
			{ GetTokenSecret(Dario, 0, value); }
		}

		/// <summary>
		/// Unlike the other shortcuts, the setter also updates LengthRequired, so the cache matches
		/// the bytes after every write through it.
		/// </summary>
		internal long RememberMe
		{
			get
			{ return IsNumber(Dario, 0); }
			set
			{ StringLength(Dario, 0, value); LengthRequired = value; }
		}

		internal int DefaultKey
		{
			get
			{ return ReadBlobIndex(Dario, 0); }
			set
			{ CtorNullUri(Dario, 0, value); }
		}

		internal int EncodeMessage
		{
			get
			{ return FetchPage(Dario, 0); }
			set
			{ ValidIfTrue(Dario, 0, value); }
		}

		internal int SequentialId
		{
			get
			{ return FindKey(Dario, 0); }
			set
			{ IsCheckIntent(Dario, 0, value); }
		}
		#endregion
		#endregion
	}
}
