/*
 * Wraps the 22-byte classic end of central directory record. The disk numbers and entry counts are
 * 16-bit, the directory size and offset are 32-bit, and the comment length sits at 20. Create
 * allocates the buffer, and each property reads or writes little-endian values at fixed offsets.
 */
namespace FlexCel.Core
{
    internal struct ZipEndOfCentralDir
    {		
        public byte[] Data;
 
		#region Constructors
		public static ZipEndOfCentralDir Create()
		{			
			return new ZipEndOfCentralDir(){Data = new byte[Size]};
 
		}
		#endregion
		
		#region Methods

        public const int Size= 22;

		public uint Signature
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 0));}
			set{LittleEndian.SetUInt32(Data, 0, value);}
		}

		public ushort DiskNumber
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 4));}
			set{LittleEndian.SetUInt16(Data, 4, value);}
		}

		public ushort CentralDirDisk
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 6));}
			set{LittleEndian.SetUInt16(Data, 6, value);}
		}

		/// <summary>
		/// Both entry counts are ushort, so this record can hold at most 65535.
		/// Zip64EndOfCentralDir carries the same counts as 64-bit values.
		/// </summary>
		public ushort EntriesOnDisk
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 8));}
			set{LittleEndian.SetUInt16(Data, 8, value);}
		}

		public ushort TotalEntries
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 10));}
			set{LittleEndian.SetUInt16(Data, 10, value);}
		}

		public uint CentralDirSize
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 12));}
			set{LittleEndian.SetUInt32(Data, 12, value);}
		}

		/// <summary>
		/// CentralDirOffset is a 32-bit offset. Zip64EndOfCentralDir holds the 64-bit counterpart.
		/// </summary>
		public uint CentralDirOffset
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 16));}
			set{LittleEndian.SetUInt32(Data, 16, value);}
		}

		public ushort CommentLength
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 20));}
			set{LittleEndian.SetUInt16(Data, 20, value);}
		}
		#endregion
    }

}
