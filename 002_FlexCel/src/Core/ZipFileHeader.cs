/*
 * Wraps the 26 bytes of a ZIP local file header that follow its 4-byte signature; the signature is
 * not part of Data. The fields are version needed, flags and method at 0, 2 and 4, DOS time and
 * date at 6 and 8, the CRC at 10, and the 32-bit compressed and uncompressed sizes at 14 and 18.
 * The name and extra-field lengths sit at 22 and 24.
 */
using System;

namespace FlexCel.Core
{
    internal struct ZipFileHeader
    {		
        public byte[] Data;
 
		#region Constructors
		public static ZipFileHeader Create()
		{			
			return new ZipFileHeader(){Data = new byte[Size]};
 
		}
		#endregion
		
		#region Methods

        public const int Size = 26;

		public ushort VersionNeeded
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 0));}
			set{LittleEndian.SetUInt16(Data, 0, value);}
		}

		public ushort Flags
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 2));}
			set{LittleEndian.SetUInt16(Data, 2, value);}
		}

		public ushort CompressionMethod
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 4));}
			set{LittleEndian.SetUInt16(Data, 4, value);}
		}

		/// <summary>
		/// LastModTime and LastModDate are raw 16-bit MS-DOS time and date values. No conversion to
		/// DateTime happens here.
		/// </summary>
		public ushort LastModTime
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 6));}
			set{LittleEndian.SetUInt16(Data, 6, value);}
		}

		public ushort LastModDate
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 8));}
			set{LittleEndian.SetUInt16(Data, 8, value);}
		}

		public uint Crc32
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 10));}
			set{LittleEndian.SetUInt32(Data, 10, value);}
		}

		public uint CompressedSize
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 14));}
			set{LittleEndian.SetUInt32(Data, 14, value);}
		}

		public uint UncompressedSize
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 18));}
			set{LittleEndian.SetUInt32(Data, 18, value);}
		}

		/// <summary>
		/// The file name and extra field themselves follow these 26 bytes in the archive and are
		/// not held in Data. Only their lengths are stored here.
		/// </summary>
		public ushort FileNameLength
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 22));}
			set{LittleEndian.SetUInt16(Data, 22, value);}
		}

		public ushort ExtraFieldLength
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 24));}
			set{LittleEndian.SetUInt16(Data, 24, value);}
		}
		#endregion
    }

}
