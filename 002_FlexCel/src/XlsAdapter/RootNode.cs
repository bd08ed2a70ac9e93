/*
 * Reads and writes the fields of 128-byte entries held in byte arrays. The static helpers take an
 * entry's offset, so they work on one entry inside a larger buffer, while the instance properties
 * use the entry at offset 0 of SuspensionHost. The layout is a UTF-16 name in the first 64 bytes,
 * a length byte at 64, single bytes at 66 and 67, 32-bit values at 68, 72 and 76, and unsigned
 * 32-bit values at 116 and 120. AddLocal writes the entry to a stream after restoring RotationZ
 * from LogsEnabled.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;
using FlexCel.XlsAdapter;


namespace FlexCel.XlsAdapter
{
	internal class RootNode
	{
		#region Fields
		
		internal byte[] SuspensionHost;
		internal long LogsEnabled;
		internal RootNode(byte[] data)
		{
			// The array is shared, not copied, so property setters change the caller's bytes.
			SuspensionHost = data;
			// Keeps the size as read, and AddLocal writes it back before the entry is saved; the
			// RotationZ setter keeps it in step with size edits.
			LogsEnabled = RotationZ;
		}
		#endregion

		#region Constants
		/// <summary>
		/// Size of one entry; WordBoundary1 resets bytes 0 to 127 of an entry.
		/// </summary>
		internal const int TemplateMatch = 128;

		#endregion

		#region Public properties
		internal int IsElevated
		{
			get
			{
				return ConvertTo(SuspensionHost, 0);
			}
			set
			{
				// Byte 64 stores the name's byte count plus 2, so at most 62 bytes (31 characters)
				// fit. For example, "Root" gives 8 and stores 10.
				if (value < 0 || value > 62) XlsMessages.ThrowException(XlsErr.ErrTooManyEntries, value, 62);
				SuspensionHost[64] = (byte)(value + 2);
			}
		}

		internal string UselessOption2
		{
			get
			{
				return InternalCreate(SuspensionHost, 0);
			}
			set
			{
				// Padding to 32 characters zero-fills the rest of the 64-byte name area. Longer
				// names fail in IsElevated before any bytes are written.
				string s = value.PadRight(32, '\0');
				IsElevated = value.Length * 2;
				Encoding.Unicode.GetBytes(s, 0, s.Length, SuspensionHost, 0);
			}

		}

		internal void AddLocal(Stream stream)
		{
			RotationZ = LogsEnabled;
			FlexCel.Core.Sh.Write(stream, SuspensionHost, 0, SuspensionHost.Length);
		}

		internal static int ConvertTo(byte[] data, int offset)
		{
			int m = data[64 + offset];
			// A value outside 2..64 reads as an empty name.
			if (m < 2 || m > 64) return 0;
			return m - 2;
		}

		internal static string InternalCreate(byte[] data, int offset)
		{
			return Encoding.Unicode.GetString(data, offset, ConvertTo(data, offset));
		}

		internal static IsKeyword SerializeId(byte[] data, int offset)
		{
			return (IsKeyword)data[66 + offset];
		}

		internal static Int64 CreateSpecs(byte[] data, int offset)
		{
			// The value is little-endian, and the uint cast keeps values with the top bit set
			// positive: bytes 00 00 00 80 give 2147483648.
			return (uint)(data[116 + offset] + (data[117 + offset] << 8) + (data[118 + offset] << 16) + (data[119 + offset] << 24));
		}

		internal static void BoundedLength(byte[] data, int offset, Int64 value)
		{
			int i = 116 + offset;
			// Only the low 32 bits of value are stored.
			data[i] = (byte)value;
			data[i + 1] = (byte)(value >> 8);
			data[i + 2] = (byte)(value >> 16);
			data[i + 3] = (byte)(value >> 24);
		}

		internal static Int64 Rescale(byte[] data, int offset)
		{
			return (uint)(data[120 + offset] + (data[121 + offset] << 8) + (data[122 + offset] << 16) + (data[123 + offset] << 24));
		}

		internal static void GetForm(byte[] data, int offset, Int64 value)
		{
			int i = 120 + offset;
			data[i] = (byte)value;
			data[i + 1] = (byte)(value >> 8);
			data[i + 2] = (byte)(value >> 16);
			data[i + 3] = (byte)(value >> 24);
		}

		internal static void WordBoundary1(byte[] data, int offset)
		{
			// Clears the whole entry, except that the three 32-bit fields at 68, 72 and 76 become
			// -1.
			Array.Clear(data, offset, 68);
			FlexCel.Core.MetroImage.BeforeTest(data, offset + 68, -1);
			FlexCel.Core.MetroImage.BeforeTest(data, offset + 72, -1);
			FlexCel.Core.MetroImage.BeforeTest(data, offset + 76, -1);
			Array.Clear(data, offset + 80, 48);
		}

		internal static int RaiseChanged(byte[] data, int offset)
		{
			return FlexCel.Core.MetroImage.X64Module(data, 68 + offset);
		}

		internal static void HandleAwait(byte[] data, int offset, int value)
		{
			FlexCel.Core.MetroImage.BeforeTest(data, 68 + offset, value);
		}

		internal static int GetUsage(byte[] data, int offset)
		{
			return FlexCel.Core.MetroImage.X64Module(data, 72 + offset);
		}

		internal static void Disabled(byte[] data, int offset, int value)
		{
			FlexCel.Core.MetroImage.BeforeTest(data, 72 + offset, value);
		}

		internal static int DefaultSort(byte[] data, int offset)
		{
			return FlexCel.Core.MetroImage.X64Module(data, 76 + offset);
		}

		internal static void AddRectangle(byte[] data, int offset, int value)
		{
			FlexCel.Core.MetroImage.BeforeTest(data, 76 + offset, value);
		}

		internal static EventModel HasInterfaces(byte[] data, int offset)
		{
			return (EventModel)data[67 + offset];
		}

		internal static void FixObjectType(byte[] data, int offset, EventModel value)
		{
			data[67 + offset] = (byte)value;
		}

		internal IsKeyword TranslationKey
		{
			get
			{
				return SerializeId(SuspensionHost, 0);
			}
			set
			{
				SuspensionHost[66] = (byte)value;
			}
		}

		internal Int64 IndexCounters
		{
			get
			{
				return CreateSpecs(SuspensionHost, 0);
			}
			set
			{
				BoundedLength(SuspensionHost, 0, value);
			}
		}

		internal Int64 RotationZ
		{
			get
			{
				return Rescale(SuspensionHost, 0);
			}
			set
			{
				GetForm(SuspensionHost, 0, value);
				// Keeps LogsEnabled in step, so AddLocal does not overwrite the change.
				LogsEnabled = value;
			}
		}

		internal int NotIncluded
		{
			get
			{
				return RaiseChanged(SuspensionHost, 0);
			}
			set
			{
				HandleAwait(SuspensionHost, 0, value);
			}
		}

		internal int ContainerPath
		{
			get
			{
				return GetUsage(SuspensionHost, 0);
			}
			set
			{
				Disabled(SuspensionHost, 0, value);
			}
		}

		internal int ReaderType
		{
			get
			{
				return DefaultSort(SuspensionHost, 0);
			}
			set
			{
				AddRectangle(SuspensionHost, 0, value);
			}
		}
		#endregion
	}
}
