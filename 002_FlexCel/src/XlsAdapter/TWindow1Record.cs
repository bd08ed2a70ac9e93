/*
 * Keeps a workbook window's settings as 16-bit words at fixed offsets in RecordData, read through
 * GenericEnum and written through IsTable. Left and top read back signed, and width and height
 * never read back below 1. Setting ActiveSheet also resets the words for the first visible tab and
 * the selected tab count. Both save paths write width and height back through their properties
 * first, so a stored zero goes out as 1. LogOnAsync maps sheet visibility onto bits 0 and 2 of the
 * option word, and CarriageReturn collects kept XML elements through TrimGenId.
 */
using System;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal class TWindow1Record: TXlsRecord
    {
        internal TKeptXmlElementList CarriageReturn;

  
        internal TWindow1Record(int recordId, System.Byte[] data, TContinueRecord extraData): base(recordId, data, extraData)
        {
        }


        internal TWindow1Record()
            : base(61, new byte[] { 0x00, 0x00, 0x00, 0x00, 0xF9, 0x51, 0x47, 0x31, 0x38, 0, 0x00, 0x00, 0, 0x00, 0x01, 0x00, 0x58, 0x02 }, null)
        {
        }

        internal int WindowLeft
        {
            // The cast to short makes a stored 0xFFFF read back as -1, so positions left of or
            // above the screen origin survive a round trip.
            get { return (short)GenericEnum(0); }
            // The unchecked cast stores negatives in two's complement, so -1 becomes 0xFFFF
            // instead of throwing.
            set { IsTable(0, unchecked((ushort)value)); }
        }

        internal int WindowTop
        {
            get { return (short)GenericEnum(2); }
            set { IsTable(2, unchecked((ushort)value)); }
        }

        internal int WindowWidth
        {
            get { return DecompileQuery(4); }
            set { IsTable(4, value); }
        }

        internal int WindowHeight
        {
            get { return DecompileQuery(6); }
            set { IsTable(6, value); }
        }

        /// <summary>
        /// Shared by width and height: a stored value of zero or below reads as 1.
        /// </summary>
        private int DecompileQuery(int offset)
        {
            int result = GenericEnum(offset);
            return result > 0 ? result : 1;
        }

        internal int WindowOptions
        {
            get { return GenericEnum(8); }
            set { IsTable(8, value); }
        }

        internal int ActiveSheet
        {
            get { return GenericEnum(10); }
            // Selecting a sheet also writes 0 to the first-visible-tab word at offset 12 and 1 to
            // the selected-count word at offset 14.
            set { IsTable(10, value); IsTable(12, 0); IsTable(14, 1); }
        }

        internal int FirstVisibleTab
        {
            get { return GenericEnum(12); }
            set { IsTable(12, value); }
        }

        internal int SelectedTabCount
        {
            get { return GenericEnum(14); }
            set { IsTable(14, value); }
        }

        internal int TabRatio
        {
            get { return GenericEnum(16); }
            set { IsTable(16, value); }
        }

        internal override void SaveToStream(IXlsStreamWriter writer, TSaveData saveData, int row)
        {
            // Nothing is written when the save data's TooBusy flags include SheetSelected.
            if ((saveData.TooBusy & TExcludedRecords.SheetSelected) != 0) return;

            // Reassigning through the getter replaces a stored zero width or height with 1 before
            // the bytes are written.
            WindowWidth = WindowWidth;
            WindowHeight = WindowHeight;
            // Byte 9 lies inside the option word at offset 8; it is zeroed in the data on every
            // stream save.
            RecordData[9] = 0;
            base.SaveToStream(writer, saveData, row);
        }

        internal override void SaveToPxl(TPxlStream target, int index, TPxlSaveData context)
        {
            WindowWidth = WindowWidth;
            WindowHeight = WindowHeight;
            base.SaveToPxl(target, index, context);
            // After the base data come a marker byte 61, a zero word and the two bytes of the
            // active-sheet word at offset 10.
            target.WriteByte(61);
            target.WriteUInt16(0);
            target.Write(RecordData, 10, 2);
        }

        internal void TrimGenId(TKeptXmlElement data)
        {
            // The field goes by ref so ForProperty can store into it.
            TKeptXmlElementList.ForProperty(ref CarriageReturn, data);
        }

        internal void LogOnAsync(FlexCel.Core.TXlsSheetVisible visibility)
        {
            // Hidden sets bit 0 and clears bit 2, VeryHidden does the reverse, and Visible clears
            // both; other values leave the word as it is. For example, options 5 set to Hidden
            // gives (5 & ~5) | 1 = 1.
            switch (visibility)
            {
                        case FlexCel.Core.TXlsSheetVisible.Hidden:
                    WindowOptions = ( WindowOptions & ~5) | 1;
                    break;

                        case FlexCel.Core.TXlsSheetVisible.VeryHidden:
                    WindowOptions = ( WindowOptions & ~5) | 4;
                    break;

                        case FlexCel.Core.TXlsSheetVisible.Visible:
				WindowOptions = WindowOptions & ~5;
                    break;

                        default:
                    break;
            }
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal int q32e8b716c2a8493a85f5cf66995b789f { get { return WindowLeft; } set { WindowLeft = value; } }
        internal int p62a8222aea66430ca043e16b2e18acf8 { get { return WindowTop; } set { WindowTop = value; } }
        internal int rf1a6d140a2b94a078a771f7e634342da { get { return WindowWidth; } set { WindowWidth = value; } }
        internal int ucd95ad32ccb344829472f453e8ba5561 { get { return WindowHeight; } set { WindowHeight = value; } }
        internal int gba9823efacfc4c84be9dc5bad3899828 { get { return WindowOptions; } set { WindowOptions = value; } }
        internal int a1494f6665b6b41c6825ac35ac6974499 { get { return ActiveSheet; } set { ActiveSheet = value; } }
        internal int qbe590422677044569b0ad47d53eb2f34 { get { return FirstVisibleTab; } set { FirstVisibleTab = value; } }
        internal int v61525ecf25f4447e935756b933296979 { get { return TabRatio; } set { TabRatio = value; } }
        #endregion
    }
}
