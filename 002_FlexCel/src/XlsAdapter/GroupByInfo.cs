/*
 * Turns a string, or a chain of built pieces, into a list of byte records. Each record has a
 * four-byte header of a 16-bit identifier and a 16-bit body length, followed by the body. A long
 * string is split into a first 0x207 record and further 0x3C records, each at most 8223 bytes.
 * ResumeAll writes every record in order, and Relations totals their lengths including headers.
 * PeekChar decodes the text back only when there is a single record.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
    internal class GroupByInfo
    {
        readonly private byte[][] WButton;

        internal GroupByInfo(GeneralItemDto IsDefault)
        {
            // The first pass counts the chain so the array can be sized exactly, and the second
            // pass fills it in the same order.
            int rowcount = 0;
            ComboBoxWidget ul = IsDefault;
            while (ul != null)
            {
                rowcount = checked(rowcount + 1);
                ul = ul.Delicious;
            }

            WButton = new byte[rowcount][];

            ul = IsDefault;
            int n = 0;
            while (ul != null)
            {
                WButton[n] = VerifyNotRegex(ul.MaxDepth, ul.ConsumerId);
                n = checked(n + 1);
                ul = ul.Delicious;
            }
        }
    
        private static byte[] VerifyNotRegex(int CorAppDomain2, byte[] LengthInMeters)
        {
            // The buffer is the header plus a copy of the body, and bytes 2 and 3 get Length - 4,
            // the body size.
            byte[] cr = new byte[checked(LengthInMeters.Length + 4)];
            FlexCel.Core.LittleEndian.SetUInt16(cr, 0, CorAppDomain2);
            FlexCel.Core.LittleEndian.SetUInt16(cr, 2, checked(cr.Length - 4));

            Array.Copy(LengthInMeters, 0, cr, 4, LengthInMeters.Length);

            return cr;
        }


        internal GroupByInfo(string LineNumbers)
        {
            ESConsts s = new ESConsts(EmailLU.TexCoords, LineNumbers.ToString(), (TRTFRun[])null, false);
            // The first four bytes are left free for the header that is filled in below.
            byte[] js = new byte[checked(s.SpreadSregToAX() + 4)];
            s.EnqueueMessage(js, 4);

            const int MaxCompareLength = 8223;
            const int MaxContinueLength = 8218;

            // The first record covers up to 8223 bytes of js, and each further one moves on 8218.
            // For example, a length of 20000 steps n through 8223, 16441 and 24659, giving 3
            // records.
            int n = MaxCompareLength;

            int Elements = 1;

            while (n < js.Length) 
            { 
                checked { n += MaxContinueLength; }
                checked { Elements++; }
            }

            WButton = new byte[Elements][];

            if (Elements == 1)
            {
                WButton[0] = js;
                FlexCel.Core.LittleEndian.SetUInt16(WButton[0], 0, 0x0207);
                FlexCel.Core.LittleEndian.SetUInt16(WButton[0], 2, checked(WButton[0].Length - 4));
            }
            else
            {
                WButton[0] = new byte[MaxCompareLength];
                FlexCel.Core.LittleEndian.SetUInt16(WButton[0], 0, 0x0207);
                FlexCel.Core.LittleEndian.SetUInt16(WButton[0], 2, checked(WButton[0].Length - 4));

                // The first record takes js bytes 4 to 8222 directly after its own header.
                Array.Copy(js, 4, WButton[0], 4, MaxCompareLength - 4);

                n = MaxCompareLength;
                int f = 1;
                while (n < js.Length)
                {
                    // Each further record is a header, one flag byte and then data, sized
                    // min(8223, remaining + 5). For length 20000: at n 8223, 11777 remain and the
                    // record is 8223 bytes with 8218 data bytes. At n 16441, 3559 remain and the
                    // record is 3564 bytes.
                    WButton[f] = new byte[Math.Min(MaxCompareLength, checked(js.Length - n + 4 + 1))];
                    FlexCel.Core.LittleEndian.SetUInt16(WButton[f], 0, 0x3C);
                    FlexCel.Core.LittleEndian.SetUInt16(WButton[f], 2, checked(WButton[f].Length - 4));

                    // The byte at offset 6 of js is repeated at the start of every continuation
                    // record.
                    WButton[f][4] = js[6]; //Flags

                    Array.Copy(js, n, WButton[f], 5, checked(WButton[f].Length - 5));

                    checked { n += MaxContinueLength; }

                    checked { f++; }
                }
            }
        }

        internal void ResumeAll(PlainStylizer ViewBag)
        {
            foreach (byte[] a in WButton)
            {
                // Each stored header is read back as identifier and length, and the body is passed
                // from offset 4.
                checked { ViewBag.InitAttributes((ushort)(a[0] + (a[1] << 8)), (ushort)(a[2] + (a[3] << 8))); }
                ViewBag.AssertRegister(a, 4, checked(a.Length - 4));
            }
        }

        internal void PeekChar(BlobHeapBuffer ActualSize)
        {
            // Text split over several records is not decoded here; the call returns without
            // writing anything.
            if (WButton.Length != 1) return;

            ActualSize.IntValueConst(7);
            byte[] b = WButton[0];
            string str;
            long Size;
            SeatDifference.GetUriString(true, b, 4, false, 0, out str, out Size);
            ActualSize.Succeed(str);
        }
        
        internal int Relations
        {
            get
            {
                int Size = 0;

                foreach(byte[] a in WButton)
                    checked {Size += a.Length;};

                return Size;
            }
        }
    }
}
