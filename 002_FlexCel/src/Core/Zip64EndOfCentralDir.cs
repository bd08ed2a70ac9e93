/*
 * Wraps a 56-byte buffer holding a ZIP64 end of central directory record. Each property reads or
 * writes a little-endian field at a fixed offset through LittleEndian. Create allocates the
 * buffer, whereas a default instance has a null Data. The fields sit at fixed offsets: signature
 * at 0, record size at 4, the two versions at 12 and 14, disk numbers at 16 and 20, the 64-bit
 * entry counts at 24 and 32, directory size at 40 and directory offset at 48. The last field ends
 * exactly at Size.
 */
namespace FlexCel.Core
{
    internal struct Zip64EndOfCentralDir
    {		
        public byte[] Data;
 
		#region Constructors
		public static Zip64EndOfCentralDir Create()
		{			
			return new Zip64EndOfCentralDir(){Data = new byte[Size]};
 
		}
		#endregion
		
		#region Methods

        public const int Size= 56;

		public uint Signature
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 0));}
			set{LittleEndian.SetUInt32(Data, 0, value);}
		}

		public long RecordSize
		{
			// RecordSize is a 64-bit field spanning bytes 4 to 11, which is why VersionMadeBy
			// starts at 12.
			get{return LittleEndian.GetInt64(Data, 4);}
			set{LittleEndian.SetInt64(Data, 4, value);}
		}

		public ushort VersionMadeBy
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 12));}
			set{LittleEndian.SetUInt16(Data, 12, value);}
		}

		public ushort VersionNeeded
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 14));}
			set{LittleEndian.SetUInt16(Data, 14, value);}
		}

		public uint DiskNumber
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 16));}
			set{LittleEndian.SetUInt32(Data, 16, value);}
		}

		public uint CentralDirDisk
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 20));}
			set{LittleEndian.SetUInt32(Data, 20, value);}
		}

		public long EntriesOnDisk
		{
			get{return LittleEndian.GetInt64(Data, 24);}
			set{LittleEndian.SetInt64(Data, 24, value);}
		}

		public long TotalEntries
		{
			get{return LittleEndian.GetInt64(Data, 32);}
			set{LittleEndian.SetInt64(Data, 32, value);}
		}

		public long CentralDirSize
		{
			get{return LittleEndian.GetInt64(Data, 40);}
			set{LittleEndian.SetInt64(Data, 40, value);}
		}

		public long CentralDirOffset
		{
			get{return LittleEndian.GetInt64(Data, 48);}
			set{LittleEndian.SetInt64(Data, 48, value);}
		}
		#endregion
    }

}
