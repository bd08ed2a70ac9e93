/*
 * Holds one page's data for RegSym. This is its stored key and the InsightWindow and
 * WriterWorkItem it was built with. It also holds its content position and two indices left at -1
 * until set.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class CSharp779
	{
		internal CSharp779(int CorEval, InsightWindow StreamsToSend, WriterWorkItem RouteName)
		{
			this.ItemsKey = CorEval;
			NextInLML = StreamsToSend;
			SignOutCalled = RouteName;
			Content = new StreamPosition();
		}

		internal int DoFlowAnalysis
		{
			get { return ItemsKey; }
		}

		internal InsightWindow NextInLML;
		internal WriterWorkItem SignOutCalled;
		internal StreamPosition Content;
		internal int RequestStream = -1;
		internal int SchemaSet = -1;
		int ItemsKey;
	}
}
