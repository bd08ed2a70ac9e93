/*
 * Writes text into a SimpleSource as bytes. CacheLongTime encodes with MaxLocal, and GetLogoutUrl
 * adds ThingService.Blogger first. IndexerOnly chooses MaxLocal or big-endian UTF-16 with a
 * byte-order mark, then escapes the bytes through Endpoint.GetSizes.
 */
using System;
using System.Text;

namespace FlexCel.Pdf
{
	internal abstract class ProfileFields
	{
        internal static readonly Encoding MaxLocal = FlexCel.Core.PixelOp.TriggerKey;


        protected ProfileFields()
		{
		}

		public static void CacheLongTime(SimpleSource stream, String content)
		{
            byte[] bytes = MaxLocal.GetBytes(content);
			stream.PerformHome(bytes);
		}

		public static void GetLogoutUrl(SimpleSource stream, String content)
		{
            CacheLongTime(stream, content + ThingService.Blogger);
		}

		public static void  IndexerOnly(SimpleSource stream, String content)
		{
			bool needsUnicode=false;
			for (int i=0;i<content.Length;i++)
			{
				// One character above 0x7F switches the whole string, e.g. "café" (é is 0xE9) goes
				// as UTF-16 while "cafe" stays single-byte.
				if (content[i]>0x7f) 
				{
					needsUnicode=true; //use UNICODE with BOM
					break;
				}
			}

            WriteAsEncodedString(stream, content, needsUnicode, "\xFEFF");
		}

        private static void WriteAsEncodedString(SimpleSource stream, String content, bool useUnicode, string bigEndianPrefix)
        {
            byte[] bytes = null;
            if (useUnicode)
            {
                bytes = Encoding.BigEndianUnicode.GetBytes(bigEndianPrefix + content);
            }
            else
            {
                bytes = MaxLocal.GetBytes(content);
            }

            // GetSizes escapes without adding delimiters, so callers must write the open and close
            // string tokens themselves.
            byte[] resultb2 = Endpoint.GetSizes(bytes);
            stream.PerformHome(resultb2);
        }

	}
}
