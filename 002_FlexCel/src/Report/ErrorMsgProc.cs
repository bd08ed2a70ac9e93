/*
 * Value tagged ImgDelete whose processing only sets the node's XmlnsNamespace flag to true before
 * the base step runs.
 */
namespace FlexCel.Report
{
	internal class ErrorMsgProc: Model3
	{
		internal ErrorMsgProc(string ArgumentNames, TOneCellValue ReadLocalTime): 
			base(ArgumentNames, TValueType.ImgDelete, -1)
		{
		}

		protected override void ProcessStream(int IsStarted, int NoInlining, int OtherGuid, int ResponseFlag, FieldRVATable Blocks)
		{
			Blocks.XmlnsNamespace = true;
			base.ProcessStream(IsStarted, NoInlining, OtherGuid, ResponseFlag, Blocks);
		}
	}
}
