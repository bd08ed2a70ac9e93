/*
 * A string cell kept as raw bytes: the text and formatting runs are parsed from buff on each
 * request, starting at offset 6, and output copies the bytes from there on or writes them as an
 * inline string.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal sealed class PersonElement : DebuggerObject
	{
		/// <summary>
		/// Held as given; every method here skips its first 6 bytes.
		/// </summary>
		private readonly byte[] buff;

        internal PersonElement(byte[] inputByteArray)
			: base()
		{
			this.buff = inputByteArray;
		}

		internal override int OnceProp
		{
			get 
			{
				return 0xD6;
			}
		}

		internal override byte Equality4()
		{
			return 4;
		}

		/// <summary>
		/// Reads the string at offset 6, then a 2-byte run count, then that many pairs of 2-byte
		/// first character and font index; a count of 2 reads 8 more bytes.
		/// </summary>
		internal override object PutCodePage(NLogApiMerger wb, ref LateBoundCtor extName)
		{
			Scanline initialData = new Scanline(OnceProp, buff, null);
			int p = 6;
			StopBuilder br = new StopBuilder(JsonToken.TheContentType, ref initialData, ref p);

			byte[] buffer = new byte[2];
			RemoveAssembly.ContainsValue(ref initialData, ref p, buffer);
			int count = StringPair.FromGammaValue(buffer, 0);
			TRTFRun[] formatting = new TRTFRun[count];
			for (int i = 0; i < formatting.Length; i++)
			{
				RemoveAssembly.ContainsValue(ref initialData, ref p, buffer);
				formatting[i].FirstChar = StringPair.FromGammaValue(buffer, 0);
				RemoveAssembly.ContainsValue(ref initialData, ref p, buffer);
				formatting[i].FontIndex = StringPair.FromGammaValue(buffer, 0);
			}
			return new TRichString(br.Inline, formatting, wb.EventSourcing.ModifierType);
		}

		internal override double InstanceMethod(out TCellType returnType, out TFlxFormulaErrorValue errorValue)
		{
			returnType = TCellType.String;
			errorValue = TFlxFormulaErrorValue.ErrCircularReference;
			// Returns 1 when IListCount on the bytes from offset 6 is non-zero, else 0.
			return UshortParser.IListCount(true, buff, 6, false, 0) != 0 ? 1 : 0;
		}

		internal override void Download(ExistsCommand logger, FubuRuntime hotpatchable, int HighL)
		{
			logger.ProcessBuffers(buff, 6 , buff.Length - 6);
		}

		internal override int EmitContainer()
		{
			// Grows by the bytes past offset 6, the same bytes Download writes.
			return base.EmitContainer() + buff.Length - 6;
		}

		/// <summary>
		/// Writes an inline string cell: type "inlineStr", an "is" element holding the text, then
		/// CreateJson.
		/// </summary>
		internal override void FindMin(StatController xf, int AM, ObjectName cfe, TimeExtensions culturePickerText)
		{
			Scanline initialData = new Scanline(OnceProp, buff, null);
			int p = 6;
			StopBuilder br = new StopBuilder(JsonToken.TheContentType, ref initialData, ref p);
			xf.AsyncGet("t", "inlineStr");
			xf.GetModuleName("is");
			xf.CheckText(br, cfe.LongCaption, culturePickerText.InnerDisp);
			xf.CreateJson();
		}
	}
}
