/*
 * A string cell kept as raw bytes, read as plain text: the value is parsed from offset 6 without
 * formatting runs, and output copies those bytes or writes them as an inline string.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal sealed class SortBy : DebuggerObject
	{
		private readonly byte[] buff;


		internal override int OnceProp
		{
			get 
			{
				return 0x204;
			}
		}

		internal override byte Equality4()
		{
			return 4;
		}

		/// <summary>
		/// Keeps the array as given and also passes it to the base constructor.
		/// </summary>
		internal SortBy(byte[] inputByteArray)
			: base(inputByteArray)
		{
			buff = inputByteArray;
		}

		internal override object PutCodePage(NLogApiMerger wb, ref LateBoundCtor extName)
		{
			Scanline initialData = new Scanline(OnceProp, buff, null);
			int p = 6;
			StopBuilder br = new StopBuilder(JsonToken.TheContentType, ref initialData, ref p);
			// Only the text is returned; bytes after the string aren't read.
			return br.Inline;
		}

		internal override double InstanceMethod(out TCellType returnType, out TFlxFormulaErrorValue errorValue)
		{
			returnType = TCellType.String;
			errorValue = TFlxFormulaErrorValue.ErrCircularReference;
			return UshortParser.IListCount(true, buff, 6, false, 0) != 0 ? 1 : 0;
		}

		internal override void Download(ExistsCommand logger, FubuRuntime hotpatchable, int HighL)
		{
			// Writes the bytes from offset 6 on unchanged.
			logger.ProcessBuffers(buff, 6 , buff.Length - 6);
		}

		internal override int EmitContainer()
		{
			return base.EmitContainer() + buff.Length - 6;
		}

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
