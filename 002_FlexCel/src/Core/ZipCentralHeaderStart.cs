/*
 * Holds the first 6 bytes of a central directory file header: a 4-byte signature followed by the
 * 16-bit version-made-by field.
 */
namespace FlexCel.Core
{
    internal struct ZipCentralHeaderStart
    {		
        public byte[] Data;
 
		#region Constructors
		public static ZipCentralHeaderStart Create()
		{			
			// The literal 6 here matches Size, so the two must be changed together.
			return new ZipCentralHeaderStart(){Data = new byte[6]};
 
		}
		#endregion
		
		#region Methods

        public const int Size= 6;

		public uint Signature
		{
			get{return checked((uint)LittleEndian.GetUInt32(Data, 0));}
			set{LittleEndian.SetUInt32(Data, 0, value);}
		}

		public ushort VersionMadeBy
		{
			get{return checked((ushort)LittleEndian.GetUInt16(Data, 4));}
			set{LittleEndian.SetUInt16(Data, 4, value);}
		}
		#endregion
    }

}
