/*
 * Wraps raw image bytes into a record built by MvxAppStart, with a header array, an outer
 * description with id 0xF007 and an inner body laid out by image type. OptimizeBranch writes 16
 * bytes of the CountDownLatch.ArrayIndex result to a memory stream. It then appends the body from
 * one of three helpers, fills header fields from the stream length, and passes header, inner
 * description and stream to HandleLineEnd.
 */
using System;
using FlexCel.Core;
using System.IO;

namespace FlexCel.XlsAdapter
{
	using int_ = System.Int32;

	internal static class DocumentLine
	{
		internal static MvxAppStart OptimizeBranch(byte[] StrokeShape, TXlsImgType RunningSince, FindByCommand Business, SomeClass EncodeMessage)
		{
            // Category is both the header buffer and the source of the first 16 body bytes; its
            // bytes 0 and 1 are overwritten later.
            byte[] Category = CountDownLatch.ArrayIndex(StrokeShape, 36, 2);

            using (MemoryStream LightCharacterFormatStream = new MemoryStream())
            {
                LightCharacterFormatStream.Write(Category, 2, 16);
                if (RunningSince == TXlsImgType.Jpeg || RunningSince == TXlsImgType.Png)
                {
                    DynamicMemberHelper(StrokeShape, RunningSince, LightCharacterFormatStream);
                }
                else if (RunningSince == TXlsImgType.Bmp)
                {
                    FullNameParser(StrokeShape, RunningSince, LightCharacterFormatStream);
                }
                else
                {
                    ScanAssembleModel(StrokeShape, RunningSince, LightCharacterFormatStream);
                }
                Category[0] = (byte)BaseObject.TestAsGuid(RunningSince);
                Category[1] = (byte)0x04;
                TraceLogWriter.WithinPolygon(Category, 18, 0xFF);
                // Offset 20 gets the body length plus 8, and offsets 24 and 28 are zeroed.
                TraceLogWriter.PEDump(Category, 20, LightCharacterFormatStream.Length + 8L);
                TraceLogWriter.PEDump(Category, 24, 0L);
                TraceLogWriter.PEDump(Category, 28, 0L);

                // The outer size is the value read back at offset 20 plus the header length; the
                // inner description uses the raw stream length.
                MvxAppStart Rename = new MvxAppStart(new Localization { Clients = 0xF007, ParsedOperator = 0x02 | ((int)BaseObject.TestAsGuid(RunningSince) << 0x04), EmailHash = TraceLogWriter.OrderBy(Category, 20) + Category.Length }, Business, EncodeMessage, Business.ContentLoaded);
                var X = new Localization
                {
                    Clients = BaseObject.NestedType(RunningSince),
                    ParsedOperator = (int)BaseObject.GetAllLayouts(RunningSince) << 0x04,
                    EmailHash = LightCharacterFormatStream.Length
                };
                // Rewind so HandleLineEnd reads the body from its start.
                LightCharacterFormatStream.Position = 0;
                Rename.HandleLineEnd(Category, X, LightCharacterFormatStream);
                return Rename;
            }
		}

		/// <summary>
		/// JPEG and PNG: one 0xFF byte, then the file unchanged.
		/// </summary>
		private static void DynamicMemberHelper(byte[] HandlerFactory, TXlsImgType Sublocation, Stream StartLocation)
		{
			StartLocation.WriteByte(0xFF);
			StartLocation.Write(HandlerFactory, 0, HandlerFactory.Length);
		}

		private static void FullNameParser(byte[] PoolCount, TXlsImgType IsRuntime, Stream TotalAmount)
		{
			int_ Offset = 0;
			// When the 16-bit value at offset 0 is 0x4D42, the first 14 bytes are skipped; other
			// data is copied whole.
			if (TraceLogWriter.OnPreRender(PoolCount, 0) == 0x4D42) Offset = 0x0E;
			TotalAmount.WriteByte(0xFF);
			TotalAmount.Write(PoolCount, Offset, PoolCount.Length - Offset);
		}

		private static void ScanAssembleModel(byte[] ProviderHelper, TXlsImgType TextForeground, Stream ServerVariable)
		{
			// Metafile bodies start with the source length as a 4-byte unsigned value.
			byte[] CutUrl = BitConverter.GetBytes((uint)ProviderHelper.Length);
			ServerVariable.Write(CutUrl, 0, CutUrl.Length);
			if (TextForeground == TXlsImgType.Wmf)
			{
				// WMF: four 16-bit values at offsets 6 to 12 are widened to 4-byte ints.
				ServerVariable.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(ProviderHelper, 6)), 0, 4);
				ServerVariable.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(ProviderHelper, 8)), 0, 4);
				ServerVariable.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(ProviderHelper, 10)), 0, 4);
				ServerVariable.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(ProviderHelper, 12)), 0, 4);
				byte[] GetShapesList = { 0x18, 0xF0, 0xFF, 0x00, 0x18, 0xF0, 0xFF, 0x00 };
				ServerVariable.Write(GetShapesList, 0, GetShapesList.Length);
			}
			else
			{
				byte[] Span = new byte[16];
				Array.Copy(ProviderHelper, 8, Span, 0, Span.Length);
				ServerVariable.Write(Span, 0, Span.Length);
				// Width and height are the int at 32 minus the one at 24 and the int at 36 minus
				// the one at 28, each times 360; a difference of 100 is written as 36000.
				int_ NewFormatData = BitConverter.ToInt32(ProviderHelper, 32) - BitConverter.ToInt32(ProviderHelper, 24);
				int_ ProvideSchema = BitConverter.ToInt32(ProviderHelper, 36) - BitConverter.ToInt32(ProviderHelper, 28);
				byte[] GetInstructions = BitConverter.GetBytes(NewFormatData * 360);
				ServerVariable.Write(GetInstructions, 0, GetInstructions.Length);
				byte[] ConstructBody = BitConverter.GetBytes(ProvideSchema * 360);
				ServerVariable.Write(ConstructBody, 0, ConstructBody.Length);
			}

            byte[] Yield = { 0x00, 0x00, 0x00, 0x00, 0x00, 0xFE };
			// The position of the six placeholder bytes is kept. After ReadParameter appends data,
			// ReadPointers is called there with the count of bytes after them: placeholder at 40
			// and length 146 give 100.
			long RegistryDiagnostics = ServerVariable.Position;
			ServerVariable.Write(Yield, 0, 6);
			if (TextForeground == TXlsImgType.Wmf) DynamicSchema.ReadParameter(ProviderHelper, ServerVariable, true);
			else DynamicSchema.ReadParameter(ProviderHelper, ServerVariable, false);

			ServerVariable.Position = RegistryDiagnostics;
			BulgeEffect.ReadPointers(ServerVariable, (uint)(ServerVariable.Length - RegistryDiagnostics - 6));
            // Return to the end so later writes append.
            ServerVariable.Position = ServerVariable.Length;
		}
	}
}
