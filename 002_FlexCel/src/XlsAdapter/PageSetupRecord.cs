/*
 * Wraps the page setup record's data bytes. Paper size, scale, first page number, option bits,
 * fit-to-page counts, resolutions and copies are 16-bit style fields at even offsets; header and
 * footer margins are doubles at offsets 16 and 24. Bit 4 of the options word at offset 10 is
 * exposed as HotelTypes. While it is set, printer getters return fixed defaults (paper 0, scale
 * 100, resolutions 100, copies 1) instead of the stored values. Every printer setter first calls
 * ResetNoPrinterData, which replaces the stored printer fields with defaults when the bit is set
 * and then clears it.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal class PageSetupRecord : FlexCel.Core.ActionJackson
    {
        /// <summary>
        /// Record id 161 with a fixed default data table.
        /// </summary>
        internal PageSetupRecord() : base(161, new byte[] { 0, 0, 255, 0, 1, 0, 1, 0, 1, 0, 4, 1, 0, 1, 1, 1, 0, 0, 0, 0, 0, 0, 224, 63, 0, 0, 0, 0, 0, 0, 224, 63, 1, 0 }, null)
        {
        }

        internal PageSetupRecord(int id, byte[] data, ValueConverter converter) : base(id, data, converter)
        {
        }

        internal int PaperSize
        {
            get
            {
                if (HotelTypes)
                {
                    return 0;
                }
                return MultipleDots(0);
            }
            set
            {
                ResetNoPrinterData();
                RemoveFolder(0, value);
            }
        }

        internal int Scale
        {
            get
            {
                if (HotelTypes)
                {
                    return 100;
                }
                return MultipleDots(2);
            }
            set
            {
                // Values outside 0 to 65535 are reported through MongoUrl.BuildResult as
                // ErrXlsIndexOutBounds, naming the property PrintScale.
                if (value < 0 || value > 65535)
                {
                    MongoUrl.BuildResult(XlsErr.ErrXlsIndexOutBounds, new object[] { value, "PrintScale", 0, 65535 });
                }
                ResetNoPrinterData();
                RemoveFolder(2, value);
            }
        }

        internal int? PageStart
        {
            get
            {
                if (!UsePageStart)
                {
                    return null;
                }
                // The start page is meaningful only when bit 128 of the options word is set. The
                // cast to short sign-extends, so a stored 65535 reads back as -1.
                return (short)MultipleDots(4);
            }
            set
            {
                // Assigning null only clears the flag; the stored page number stays in the bytes.
                if (!value.HasValue)
                {
                    UsePageStart = false;
                    return;
                }
                if (value.Value < -32768 || value.Value > 32767)
                {
                    MongoUrl.BuildResult(XlsErr.ErrXlsIndexOutBounds, new object[] { value, "PageStart", (short)(-32768), (short)32767 });
                }
                UsePageStart = true;
                RemoveFolder(4, value.Value);
            }
        }

        private bool UsePageStart
        {
            get
            {
                return (MultipleDots(10) & 128) != 0;
            }
            set
            {
                if (value)
                {
                    RemoveFolder(10, MultipleDots(10) | 128);
                    return;
                }
                // -129 is every bit except 128, so this clears only the first-page flag.
                RemoveFolder(10, MultipleDots(10) & -129);
            }
        }

        /// <summary>
        /// A clear bit 2 means landscape. While the printer data is flagged as not valid, the
        /// caller's defaultValue is returned instead.
        /// </summary>
        internal bool GetLandscape(bool defaultValue)
        {
            if (HotelTypes)
            {
                return defaultValue;
            }
            return (MultipleDots(10) & 2) == 0;
        }

        internal void SetLandscape(bool landscape)
        {
            ResetNoPrinterData();
            if (!landscape)
            {
                RemoveFolder(10, MultipleDots(10) | 2);
                return;
            }
            // -3 is every bit except 2. ResetNoPrinterData runs first because it may set bit 2,
            // and the orientation has to be applied after it.
            RemoveFolder(10, MultipleDots(10) & -3);
        }

        internal int FitWidth
        {
            get
            {
                return MultipleDots(6);
            }
            set
            {
                if (value < 0 || value > 65535)
                {
                    MongoUrl.BuildResult(XlsErr.ErrXlsIndexOutBounds, new object[] { value, "PrintNumberHorizontalPages", 0, 65535 });
                }
                RemoveFolder(6, value);
            }
        }

        internal int FitHeight
        {
            get
            {
                return MultipleDots(8);
            }
            set
            {
                if (value < 0 || value > 65535)
                {
                    MongoUrl.BuildResult(XlsErr.ErrXlsIndexOutBounds, new object[] { value, "PrintNumberVerticalPages", 0, 65535 });
                }
                RemoveFolder(8, value);
            }
        }

        public bool HotelTypes
        {
            get
            {
                return (MultipleDots(10) & 4) == 4;
            }
        }

        /// <summary>
        /// When bit 4 is set, writes default scale, paper, orientation bit, resolutions and copies.
        /// Bit 4 is then cleared in every case (-5 is every bit except 4), so the stored printer
        /// fields count as valid from now on.
        /// </summary>
        private void ResetNoPrinterData()
        {
            if (HotelTypes)
            {
                RemoveFolder(2, 100);
                RemoveFolder(0, 1);
                RemoveFolder(10, MultipleDots(10) | 2);
                RemoveFolder(12, 600);
                RemoveFolder(14, 600);
                RemoveFolder(32, 1);
            }
            RemoveFolder(10, MultipleDots(10) & -5);
        }

        /// <summary>
        /// Sets bit 4, marking the printer fields as not valid, so printer getters fall back to
        /// their defaults.
        /// </summary>
        public void ValidateFloat()
        {
            RemoveFolder(10, MultipleDots(10) | 4);
        }

        /// <summary>
        /// When bit 4 is set, the printer fields are first rewritten to their defaults and the bit
        /// is set again. Bit 2 of the returned copy is then set when landscape is true and cleared
        /// when it is false. When bit 4 is clear, the stored word is returned unchanged.
        /// </summary>
        internal int GetOptions(bool landscape)
        {
            if (HotelTypes)
            {
                ResetNoPrinterData();
                ValidateFloat();
            }
            int options = MultipleDots(10);
            if (landscape)
            {
                if ((options & 4) == 4)
                {
                    options |= 2;
                }
            }
            else if ((options & 4) == 4)
            {
                options &= -3;
            }
            return options;
        }

        /// <summary>
        /// Only the low 16 bits are kept. For example, 0x12345 is stored as 0x2345.
        /// </summary>
        internal void SetOptions(int options)
        {
            RemoveFolder(10, options & 65535);
        }

        internal int HorizontalResolution
        {
            get
            {
                if (HotelTypes)
                {
                    return 100;
                }
                return MultipleDots(12);
            }
            set
            {
                if (value < 0 || value > 65535)
                {
                    MongoUrl.BuildResult(XlsErr.ErrXlsIndexOutBounds, new object[] { value, "PrintXResolution", 0, 65535 });
                }
                ResetNoPrinterData();
                RemoveFolder(12, value);
            }
        }

        internal int VerticalResolution
        {
            get
            {
                if (HotelTypes)
                {
                    return 100;
                }
                return MultipleDots(14);
            }
            set
            {
                if (value < 0 || value > 65535)
                {
                    MongoUrl.BuildResult(XlsErr.ErrXlsIndexOutBounds, new object[] { value, "PrintYResolution", 0, 65535 });
                }
                ResetNoPrinterData();
                RemoveFolder(14, value);
            }
        }

        internal double HeaderMargin
        {
            get
            {
                // The double is read in the platform's byte order and does not depend on the bit 4
                // flag.
                return BitConverter.ToDouble(HmacSha384, 16);
            }
            set
            {
                BitConverter.GetBytes(value).CopyTo(HmacSha384, 16);
            }
        }

        internal double FooterMargin
        {
            get
            {
                return BitConverter.ToDouble(HmacSha384, 24);
            }
            set
            {
                BitConverter.GetBytes(value).CopyTo(HmacSha384, 24);
            }
        }

        internal int Copies
        {
            get
            {
                if (HotelTypes)
                {
                    return 1;
                }
                return MultipleDots(32);
            }
            set
            {
                if (value < 0 || value > 65535)
                {
                    MongoUrl.BuildResult(XlsErr.ErrXlsIndexOutBounds, new object[] { value, "PrintCopies", 0, 65535 });
                }
                ResetNoPrinterData();
                RemoveFolder(32, value);
            }
        }

        /// <summary>
        /// Writes paper 1 and both resolutions as 600 without touching bit 4. While that bit stays
        /// set, the getters still report their defaults.
        /// </summary>
        internal void ResetPrinterDefaults()
        {
            RemoveFolder(0, 1);
            RemoveFolder(12, 600);
            RemoveFolder(14, 600);
        }
    }
}
