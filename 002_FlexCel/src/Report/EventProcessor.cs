/*
 * A PdbSource of Html value type that stamps each ByteConstant it writes with one of two
 * LeafReal64 values, chosen once from the constructor's flag.
 */
namespace FlexCel.Report
{
	internal class EventProcessor: PdbSource
	{
		LeafReal64 _leafReal64;
		internal EventProcessor (string Restarted, TOneCellValue GroupByAlias, bool AutoHideDelay):
			base (Restarted, TValueType.Html, -1)
		{
			if (AutoHideDelay) _leafReal64 = LeafReal64.NoContent204;
			else _leafReal64 = LeafReal64.StagedEvents;
		}

		protected override void WriteCommit(int ExportedTypes, int StartsWithAny, int RevertToSelf, int HttpGone, ByteConstant SelectionBrush)
		{
			// Assigned before delegating to the base write.
			SelectionBrush.Weight = _leafReal64;
			base.WriteCommit(ExportedTypes, StartsWithAny, RevertToSelf, HttpGone, SelectionBrush);
		}

	}

}
