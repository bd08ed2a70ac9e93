/*
 * Extracts an embedded picture as image bytes and builds image properties for it. GetThisValue
 * classifies the record from codes read through RenderZoomIn. UIHasLoaded then has HasDefinition
 * join this record's ConsumerId bytes with those of every record chained through Delicious. It
 * re-encodes the result through TUIImage as PNG, or returns WMF bytes as they are.
 */
using System.Text;
using System.IO;

#pragma warning disable 1591 

namespace FlexCel.XlsAdapter
{
	internal class CFLAGSYM_FLAGS : ComboBoxWidget
	{
         internal CFLAGSYM_FLAGS(byte[] FindAppData, MvxApplicable Clients, OptionValue UnderlyingType)
            :base(127, FindAppData, UnderlyingType)
        {
            UnitTest = Clients;
        }

        internal Core.TBaseImageProperties AddConstraints(Encoding IsDebugging, bool ScheduledItems, int TrackingLink)
        {
            // ScheduledItems only sets IsCameraObject; the encoding and TrackingLink are just
            // passed on to Backslashes.
            return new Core.TImageProperties(UnitTest.PrependNode(), null, UnitTest.Backslashes(IsDebugging, TrackingLink)) { IsCameraObject = ScheduledItems };
        }

		#region Properties
        internal Core.TXlsImgType GetThisValue()
		{
			// Type 2 with subtype 1 is WMF, type 9 is PNG, and any other combination gives
			// Unknown.
			int imgType = RenderZoomIn(0);
            switch (imgType)
            {
                case 2:
                {
                    int imgSubtype = RenderZoomIn(2);
                    switch (imgSubtype)
                    {
                        case 1: return Core.TXlsImgType.Wmf;
                    }
                    return Core.TXlsImgType.Unknown;
                }
                
                case 9: return Core.TXlsImgType.Png;
            }

            return Core.TXlsImgType.Unknown;
		}

		#endregion

         internal MvxApplicable UnitTest;

        internal byte[] UIHasLoaded()
		{
            if (GetThisValue() == Core.TXlsImgType.Png)
            {
                using (MemoryStream ms = HasDefinition(true))
                {
                    // HasDefinition leaves the stream at its end, so it is rewound before
                    // decoding; a null image gives null.
                    ms.Position = 0;
                    using (Core.TUIImage b = Core.TUIImage.FromStream(ms))
                    {
                        if (b == null) return null;

                        using (MemoryStream streamPng = new MemoryStream())
                        {
                            b.Save(streamPng, Core.TXlsImgType.Png);
                            return streamPng.ToArray();
                        }
                    }
                }
            }

            if (GetThisValue() == Core.TXlsImgType.Wmf)
            {
                using (MemoryStream ms = HasDefinition(false))
                {
                    return ms.ToArray();
                }
            }

            return null;

        }

        private MemoryStream HasDefinition(bool ChildrenTokens)
        {
            // For PNG a 14-byte header goes first, holding at offset 2 the size 14 plus the length
            // read at position 4, so a length of 1000 writes 1014; checked throws
            // OverflowException if the sum does not fit a uint.
            long count = RenderZoomIn(4);

            MemoryStream ms = new MemoryStream();
            if (ChildrenTokens)
            {
                byte[] buf = new byte[14];
                Core.LittleEndian.SetUInt16(buf, 0, 0x4D42);
                Core.LittleEndian.SetUInt32(buf, 2, checked((uint)(14 + count)));
                ms.Write(buf, 0, buf.Length);
            }

            // With that header the first 8 bytes of ConsumerId are skipped, otherwise 16; the
            // caller disposes the returned stream.
            int offset = ChildrenTokens ? 8 : 16;
            ms.Write(this.ConsumerId, offset, this.ConsumerId.Length - offset);

            for (OptionValue t = this.Delicious; t != null; t = t.Delicious)
            {
                ms.Write(t.ConsumerId, 0, t.ConsumerId.Length);
            }

            return ms;
        }

	}
}
