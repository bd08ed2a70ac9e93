/*
 * Holds the trailing 14 fixed bytes of a ZIP central directory file header. These are comment
 * length, starting disk and internal attributes at 0, 2 and 4, the 32-bit external attributes at 6
 * and the local header offset at 10. Together with the 6 bytes of ZipCentralHeaderStart and the
 * 26-byte layout of ZipFileHeader, this makes up the format's 46 fixed header bytes.
 */
namespace FlexCel.Core
{
    internal struct ZipCentralHeaderEnd
    {		
        public byte[] Data;
 
		#region Constructors
		public static ZipCentralHeaderEnd Create()
		{			
			return new ZipCentralHeaderEnd(){Data = new byte[Size]};
 
		}
		#endregion
		
		#region Methods

        public const int Size= 14;

		public ushort FileCommentLength
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 0));}
			set{LittleEndian.SetUInt16(Data, 0, value);}
		}

		public ushort DiskNumberStart
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 2));}
			set{LittleEndian.SetUInt16(Data, 2, value);}
		}

		public ushort InternalAttributes
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 4));}
			set{LittleEndian.SetUInt16(Data, 4, value);}
		}

		public uint ExternalAttributes
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 6));}
			set{LittleEndian.SetUInt32(Data, 6, value);}
		}

		/// <summary>
		/// This offset is only 32 bits wide here. The ZIP64 records carry the 64-bit forms of
		/// offsets and sizes.
		/// </summary>
		public uint LocalHeaderOffset
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 10));}
			set{LittleEndian.SetUInt32(Data, 10, value);}
		}
		#endregion
    }

}
