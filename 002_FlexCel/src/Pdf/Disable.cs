/*
 * Serves per-font tables from a static table that is built once, when the type is first used, from
 * a gzip-compressed embedded resource. The slot is the font value plus 4 for bold plus 8 for
 * italic, out of 16 slots. Each slot holds an int array and a SuperClass that maps uint keys to
 * ints. Slots 6, 10 and 14 reuse slot 2 instead of reading data of their own.
 */
using System;
using FlexCel.Core;
using System.IO;
using System.IO.Compression;

namespace FlexCel.Pdf
{
internal static class Disable
{

	internal static int[] GetLogger(BsonMemberMap font, TUIFontStyle style)
	{
		return PartitionKeys.Payload[GetSecondaries(font, style)];
	}

	internal static SuperClass LoadInputFile(BsonMemberMap font, TUIFontStyle style)
	{
		return PartitionKeys.AclMetaWrite[GetSecondaries(font, style)];
	}

	private static int GetSecondaries(BsonMemberMap font, TUIFontStyle style)
	{
		// For example, font value 1 that is bold and italic gives 1 + 8 + 4 = 13. The font value
		// must keep the sum below 16.
		int italicOffset = (style & TUIFontStyle.Italic) != 0 ? 8 : 0;
		int boldOffset = (style & TUIFontStyle.Bold) != 0 ? 4 : 0;
		return (int) font + italicOffset + boldOffset;
	}

	private static ResourceTypeIs DefaultSort()
	{
		ResourceTypeIs Result;
        Result = new ResourceTypeIs();
        Result.Payload = new int[16][];
        Result.AclMetaWrite = new SuperClass[Result.Payload.Length];

        using (Stream Stream = AspNetRequest.GetNextSegment().GetManifestResourceStream("FlexCel.Pdf.PdfStandardFontInfo.data.gz"))
        using (Stream gZipStream = new GZipStream(Stream, CompressionMode.Decompress, true))
        {
            for (int i = 0; i < Result.Payload.Length; i++)
            {

                // Shared slots read nothing, so the stream holds exactly 13 records in slot order,
                // each an int array followed by a map.
                switch (i)
                {
                    case 6:
                    case 10: 
                    case 14: // bold and italic variants share the data of entry 2
                        Result.Payload[i] = Result.Payload[2];
                        Result.AclMetaWrite[i] = Result.AclMetaWrite[2];
                        break;
                    default:
                        {
                            Result.Payload[i] = FindOrders(gZipStream);
                            Result.AclMetaWrite[i] = TestOr(gZipStream);
                            break;
                        }
                }
            }
        }
        return Result;
	}

	    private static int ReadInt32(Stream data, byte[] buffer)
    {
        ReadBuffer(data, buffer);
        // BitConverter reads the four bytes in the machine's byte order.
        return BitConverter.ToInt32(buffer, 0);
    }

    private static void ReadBuffer(Stream data, byte[] buffer)
    {
        int read = 0;
        // Read may return fewer bytes than asked for, so this loops; at end of stream it stops and
        // leaves the rest of the buffer as it was.
        while (read < buffer.Length)
        {
            int n = data.Read(buffer, read, buffer.Length - read);
            if (n <= 0) break;
            read += n;
        }
    }
    private static uint SetMetaInfo(Stream data, byte[] buffer)
    {
        
        ReadBuffer(data, buffer);
        return BitConverter.ToUInt32(buffer, 0);
    }

    /// <summary>
    /// A map record is a count followed by that many pairs of a uint key and an int value.
    /// </summary>
    private static SuperClass TestOr(Stream data)
    {
        byte[] buffer = new byte[4];
        int count = ReadInt32(data, buffer);

        SuperClass Result = new SuperClass();


        for (int i = 0; i < count; i++)
        {
            uint key = SetMetaInfo(data, buffer);
            Result[key] = ReadInt32(data, buffer);
        }
        return Result;
    }

    /// <summary>
    /// An array record is a count followed by that many ints.
    /// </summary>
    private static int[] FindOrders(Stream data)
    {
        byte[] buffer = new byte[4];
        int count = ReadInt32(data, buffer);
        
        int[] Result = new int[count];
        for (int e = 0; e < count; e++)
        {
            Result[e] = ReadInt32(data, buffer);
        }
        return Result;

    }


    /// <summary>
    /// Static initializer, so the resource is decompressed once, on first access to this class.
    /// </summary>
    private static ResourceTypeIs PartitionKeys = DefaultSort();
}
}
