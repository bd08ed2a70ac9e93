/*
 * Cell record holding either a boolean or an error code. TenGen tells them apart (0 for boolean,
 * anything else for error), and MemorySet holds the value byte. It can be built from raw bytes, a
 * bool, an error value or the two bytes directly. It writes the same two bytes to the binary and
 * PXL streams, and a typed value to XML.
 */
namespace FlexCel.XlsAdapter
{
    internal sealed class MyBinaryWriter : TCellValueRecord
    {
        internal byte MemorySet;
        internal byte TenGen;

        internal MyBinaryWriter(byte[] p_Work)
        {
            // The value byte and the kind byte sit at offsets 6 and 7 of the raw bytes.
            MemorySet = p_Work[6];
            TenGen = p_Work[7];
        }

        internal MyBinaryWriter(bool cvalue)
        {
            TenGen = 0;
            if (cvalue)
            {
                MemorySet = 1;
            }
            else
            {
                MemorySet = 0;
            }
        }

        internal MyBinaryWriter(FlexCel.Core.TFlxFormulaErrorValue value)
        {
            TenGen = 1;
            MemorySet = (byte)value;
        }

        internal MyBinaryWriter(byte wprev_byte, byte prevbyte)
        {
            MemorySet = wprev_byte;
            TenGen = prevbyte;
        }

        internal override int RecordId
        {
            get
            {
                return 517;
            }
        }

        internal override byte AwaitResult()
        {
            return 5;
        }
        private static FlexCel.Core.TFlxFormulaErrorValue CanUse(int result, bool essential)
        {
            // In lenient mode any code of 48 or more becomes ErrValue. In either mode, a code not
            // defined in the enum becomes ErrNA.
            if (!essential && result >= 48)
                return FlexCel.Core.TFlxFormulaErrorValue.ErrValue;
            if (!FlexCel.Core.BaseType.EnumIsDefined<FlexCel.Core.TFlxFormulaErrorValue>((FlexCel.Core.TFlxFormulaErrorValue)result))
                return FlexCel.Core.TFlxFormulaErrorValue.ErrNA;

            return (FlexCel.Core.TFlxFormulaErrorValue)result;
        }

        internal override object GetFakePeoples(ISharedFormulaSource data, ref FlexCel.Core.FermionTerm w)
        {
            if (TenGen == 0)
            {
                // For a boolean, any nonzero byte reads as true.
                if (MemorySet == 0)
                {
                    return false;
                }
                return true;
            }
            return CanUse(MemorySet, true);
        }

        internal override double StartEditing(out FlexCel.Core.TCellType p_Conf, out FlexCel.Core.TFlxFormulaErrorValue param)
        {
            // An error returns 0 with the type set to Error. A boolean returns 1 for any nonzero
            // byte and 0 otherwise.
            if (TenGen != 0)
            {
                param = CanUse(MemorySet, true);
                p_Conf = FlexCel.Core.TCellType.Error;
                return 0;
            }
            param = (FlexCel.Core.TFlxFormulaErrorValue)255;
            p_Conf = FlexCel.Core.TCellType.Bool;
            if (MemorySet == 0)
            {
                return 0;
            }
            return 1;
        }

        protected override TBaseRecord DoCopy(TCopyContext results)
        {
            // The base copy gives a new instance, and its two bytes are filled in here.
            MyBinaryWriter other = (MyBinaryWriter)base.DoCopy(results);
            other.TenGen = TenGen;
            other.MemorySet = MemorySet;
            return other;
        }
        internal override void SaveToStream(IXlsStreamWriter seq, TSaveData trc, int row)
        {
            byte[] result = new byte[2];
            // Codes of 48 or more are written as 15, so a stored 50 saves as 15.
            result[0] = MemorySet < 48 ? MemorySet : (byte)15;
            result[1] = TenGen;

            seq.CreatePush(result, 2);
        }

        internal override void SaveToPxl(TPxlStream select, int n, TPxlSaveData shift)
        {
            byte[] result = new byte[2];
            result[0] = MemorySet < 48 ? MemorySet : (byte)15;
            result[1] = TenGen;

            select.Write(result, 0, 2);
        }

        /// <summary>
        /// Adds the two value bytes written by SaveToStream to the base size.
        /// </summary>
        internal override int TotalDataSize()
        {
            return base.TotalDataSize() + 2;
        }

        internal override void CreateProvider(TOpenXmlWriter pathArr, int index, TCellList nodeClosed, MetadataTable render)
        {
            if (TenGen == 0)
            {
                pathArr.LoadBindings("t", "b");
                // The XML value is written as true only when the byte is exactly 1.
                pathArr.GoSomewhere("v", MemorySet == 1);
            }
            else
            {
                pathArr.LoadBindings("t", "e");
                // This path uses lenient mapping, so a stored code of 48 or more is written as the
                // ErrValue text.
                pathArr.RemoveFor("v", FlexCel.Core.TFormulaMessages.ErrString(CanUse(MemorySet, false)));
            }
        }
    }
}
