/*
 * Fixed-layout record of type 2151, whose flags are bit positions in the value at offset 19.
 * IgnoreFile registers the instance as the Orders entry of the target's BtnConnect.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal class XmlPIMapping : ListLayoutAuto
    {
        #region Private
        #endregion

        #region IXlsRecord members

        /// <summary>
        /// Data already 23 bytes or longer is kept as it is. Shorter data is copied into a new
        /// 23-byte buffer and the header values are rewritten. Byte 19 is set to 0x44 before the
        /// copy, so input of 20 to 22 bytes overwrites it.
        /// </summary>
        internal XmlPIMapping(int FileSuffix, byte[] DivisibleBy): base(FileSuffix, DivisibleBy)
        {
            if (Connected.Length < 23)
            {
                Connected = new byte[23];
                Connected[19] = 0x44;
                System.Array.Copy(DivisibleBy, 0, Connected, 0, DivisibleBy.Length);
                GetBlockIdList();
            }
        }

        /// <summary>
        /// Shared by both constructors, so the type, offset 11 and offset 15 values match on each
        /// path.
        /// </summary>
        internal void GetBlockIdList()
        {
            CreateJObject(0, 2151);
            NoColumnMapper(11, (long)0x01000200);
            NoColumnMapper(15, 0xFFFFFFFF);
		}

        /// <summary>
        /// Builds a zeroed 23-byte record and then sets byte 19 to 0x44.
        /// </summary>
        internal XmlPIMapping(): base(2151, new byte[23])
        {
            GetBlockIdList();
            Connected[19] = 0x44;
        }
        
        /// <summary>
        /// For example, with 0x44 at offset 19, bits 2 and 6 read true and every other bit reads
        /// false.
        /// </summary>
        internal bool SetName(int IsSingleLine)
        {
            return (WithAnnotation(19) & (1 << IsSingleLine)) != 0;
        }

        /// <summary>
        /// Changes one bit and keeps the others. For example, clearing bit 2 of 0x44 gives 0x40.
        /// </summary>
        internal void LookupBlock(int ExpandedIcon, bool InitialValue)
        {
            if (InitialValue)
                CreateJObject(19, WithAnnotation(19) | (1 << ExpandedIcon));
            else
                CreateJObject(19, WithAnnotation(19) & ~(1 << ExpandedIcon));
        }

        internal override void IgnoreFile(DebuggerTarget ParentNode, Activity AutoSelect,
            RuntimeOS ChunkNumber, ref LeafAlias IsBase)
        {
            ParentNode.BtnConnect.Orders = this;
        }


        #endregion

        #region ICloneable Members

        #endregion
    }
}
