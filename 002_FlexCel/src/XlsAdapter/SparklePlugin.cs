/*
 * A token that wraps raw bytes, also passed to the base class, in which the first six bytes come
 * before the payload. It reports the same size constants as OpenImagesPad. It decodes the payload
 * as text, writes it back out as binary, and writes it to XML as an inline string.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{ 
	internal sealed class SparklePlugin: JsonTextWriter
	{
		internal override int FauxResultPath
		{
			get { return 516; }
		}

		internal override byte CreateSocket()
		{
			return 4;
		}

		private readonly byte[] Dissoc;

		internal SparklePlugin(byte[] AbsoluteUrl): base(AbsoluteUrl)
		{
			Dissoc = AbsoluteUrl;
		}

		internal override object CreateEmpty(GroupByInfo CloseCount, ref MyService Restore)
		{
			UnaryPixelOp Xlsx2DefinedName = new UnaryPixelOp(FauxResultPath, Dissoc, null);
			// Decoding starts at offset 6; n is passed by reference to ThreadSafeList.
			int n = 6;
			return new FlexCel.Core.ThreadSafeList(HolderClass.RolesAttribute, ref Xlsx2DefinedName, ref n).LastWritten;
		}

		internal override double YieldChars(out TCellType ChildPopup, out TFlxFormulaErrorValue SymbolStream)
		{
			ChildPopup = TCellType.String;
			SymbolStream = (TFlxFormulaErrorValue) 255;
			// Returns 1.0 unless GetDisplayName, reading from offset 6, returns 0.
			return JsonConvert.GetDisplayName(true, Dissoc, 6, false, 0) == 0 ? 0.0 : 1.0;
		}

		internal override void ReadDigit(PragmaCmd TokensList, OutlineData WriteCount3, int PipelineHooks)
		{
			// Writes only the bytes after the first six.
			TokensList.GetBufferSize(Dissoc, 6, Dissoc.Length - 6);
		}

		internal override int FeatureSetup()
		{
			// The size grows by the payload length, which excludes the six leading bytes.
			return base.FeatureSetup() + Dissoc.Length - 6;
		}

		internal override void GetMappers(AXmlObject ViewDispatcher, int UseXmlEncoding, VimUtil MediaPath, CacheResolver SelectedThread)
		{
			UnaryPixelOp Xlsx2DefinedName = new UnaryPixelOp(FauxResultPath, Dissoc, null);
			int n = 6;
			FlexCel.Core.ThreadSafeList TextSST = new FlexCel.Core.ThreadSafeList(HolderClass.RolesAttribute, ref Xlsx2DefinedName, ref n);

			// Marks the cell as an inline string, opens the "is" element and writes the decoded
			// text into it.
			ViewDispatcher.GetFieldType("t", "inlineStr");
			ViewDispatcher.RoundTrip("is");
			ViewDispatcher.ToStartup(TextSST, MediaPath.NamingStyle, SelectedThread.TheArguments);
			ViewDispatcher.SwitchMode6();
		}
	}
}
