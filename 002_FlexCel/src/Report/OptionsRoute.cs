/*
 * Groups a string, a BitSet and a TOneCellValue into one value type.
 */
namespace FlexCel.Report
{
	internal struct OptionsRoute
	{
		public string EnabledToRun;
		public BitSet HandlerBMock;
		public TOneCellValue StateHandler;
	}
}
