/*
 * Wraps the 20-byte ZIP64 locator record in a buffer that Create allocates. The fields are the
 * signature at 0, the disk number at 4, a 64-bit offset at 8 and the disk count at 16, which ends
 * at byte 20.
 */
namespace FlexCel.Core
{
    internal struct Zip64EndOfCentralDirLocator
    {		
        public byte[] Data;
 
		#region Constructors
		public static Zip64EndOfCentralDirLocator Create()
		{			
			return new Zip64EndOfCentralDirLocator(){Data = new byte[Size]};
 
		}
		#endregion
		
		#region Methods

        public const int Size= 20;

		public uint Signature
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 0));}
			set{LittleEndian.SetUInt32(Data, 0, value);}
		}

		public uint Zip64EndDisk
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 4));}
			set{LittleEndian.SetUInt32(Data, 4, value);}
		}

		public long Zip64EndOffset
		{
			// Under the ZIP format, this offset tells a reader where the ZIP64 end of central
			// directory record (Zip64EndOfCentralDir) begins.
			get{return LittleEndian.GetInt64(Data, 8);}
			set{LittleEndian.SetInt64(Data, 8, value);}
		}

		public uint TotalDisks
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 16));}
			set{LittleEndian.SetUInt32(Data, 16, value);}
		}
		#endregion
    }

}
