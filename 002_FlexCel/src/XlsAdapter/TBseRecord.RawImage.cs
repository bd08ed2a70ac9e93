/*
 * Copies the picture bytes of a blip record into imageStream, starting past the 8-byte record
 * header and a 16- or 17-byte type header, and 16 bytes further when the record's masked tag
 * matches the value listed for its image type. Bitmaps first get a 14-byte file header built from
 * the DIB header in the data. Wmf and Emf bytes are handed to RequireJs.ForceAbort instead of the
 * plain copy at the end. A null stream makes the method do nothing.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal partial class TBseRecord
{
    public static void TestUnderflow(byte[] bytes, int offset, Stream imageStream, TXlsImgType imageType)
    {
        if (imageStream == null) return;

        // Raster types carry one more header byte; for example, a Png whose tag does not match
        // starts at offset + 8 + 17 = offset + 25.
        int headerSize = 16;
        if (imageType == TXlsImgType.Jpeg 
            || imageType == TXlsImgType.Png
            || imageType == TXlsImgType.Bmp
            || imageType == TXlsImgType.Gif
            || imageType == TXlsImgType.Tiff) headerSize = 17;

        int initialOffset = offset + 8 + headerSize;
			
        // Masking the low 4 bits leaves the tag that each case below compares.
        int tag = FlexCel.Core.ByteArrayConverter.GetUInt16(bytes, offset) & 0xFFF0;

        switch (imageType)
        {
            case TXlsImgType.Emf:
		
                if (tag == 0x3D50) initialOffset += 16;

                break;

            case TXlsImgType.Wmf: 
                if (tag == 0x2170) initialOffset += 16;

                break;

            case TXlsImgType.Jpeg:
                if (tag == 0x46B0 || tag == 0x6E30) 
                    initialOffset += 16;

                break;

            case TXlsImgType.Png:

                if (tag == 0x6E10) 
                    initialOffset += 16;

                break;

            case TXlsImgType.Bmp:
			
                if (tag == 0x7A90) 
                    initialOffset += 16;
			
                break;

            case TXlsImgType.Pict:
			
                if (tag == 0x5430) initialOffset += 16;
			
                break; 

            case TXlsImgType.Tiff:
			
                if (tag == 0x6E50) initialOffset += 16;
			
                break;
        }	



        if (imageType == TXlsImgType.Bmp)
        {
            byte[] bmpHeader = new byte[14];
            FlexCel.Core.ByteArrayConverter.SetUInt16(bmpHeader, 0, 0x4D42);
            // The size field counts the 14 header bytes plus every byte copied after them.
            FlexCel.Core.ByteArrayConverter.SetUInt32(bmpHeader, 2, (uint) ((int) bmpHeader.Length + bytes.Length - initialOffset));
		
            int dibOffset = FlexCel.Core.ByteArrayConverter.GetUInt16(bytes, initialOffset);
            int dibBpp;
            int dibPalette;
            int dibPlanes = 0;
            int dibPaletteEntrySize = 4;
            // A header size of 12 or less is read in the older layout, with the bit count at
            // offset 10 and 3-byte palette entries.
            if (dibOffset <= 12) //old bmp header
            {
                dibBpp = FlexCel.Core.ByteArrayConverter.GetUInt16(bytes, initialOffset + 10);
                dibPalette = dibBpp;
                dibPaletteEntrySize = 3;
            }
            else
            {
                dibBpp = FlexCel.Core.ByteArrayConverter.GetUInt16(bytes, initialOffset + 14);
                dibPlanes = FlexCel.Core.ByteArrayConverter.GetUInt16(bytes, initialOffset + 12);
                dibPalette = FlexCel.Core.ByteArrayConverter.GetUInt16(bytes, initialOffset + 30);

                if (dibPalette == 0 && dibBpp < 24)
                    dibPalette = dibBpp;
            }

            // For example, 8 bpp with a 40-byte header and palette field 0 gives dibPalette 8, so
            // 4 * 256 = 1024 bytes are added and the pixel offset written is 14 + 40 + 1024 =
            // 1078.
            if (dibBpp < 16) dibOffset += dibPaletteEntrySize * (1 << dibPalette);
            else if (dibPlanes != 0 && dibPalette > 0) dibOffset += dibPaletteEntrySize * (1 << dibPalette);

            FlexCel.Core.ByteArrayConverter.SetUInt16(bmpHeader, 10, 14 + dibOffset);

            imageStream.Write(bmpHeader, 0, bmpHeader.Length);

        }

        // Wmf and Emf return here, so only the other types, Bmp included, reach the plain copy.
        if (imageType == TXlsImgType.Wmf)
        {
            RequireJs.ForceAbort(bytes, initialOffset, imageStream, false);
            return;
        }

        if (imageType == TXlsImgType.Emf)
        {
            RequireJs.ForceAbort(bytes, initialOffset, imageStream, true);
            return;
        }
        else
            imageStream.Write(bytes, initialOffset, bytes.Length - initialOffset);
    }

}
}
