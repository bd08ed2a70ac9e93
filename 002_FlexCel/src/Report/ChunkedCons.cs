/*
 * Holds a BpRelSym32 and, during evaluation, hands it to PortStart.TotalCycle when the dialog has
 * a PortStart, before the base evaluation runs.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
	internal class ChunkedCons : WhitespaceNode
    {
        #region Tokens
		internal BpRelSym32 LeftParen;
		#endregion

		internal ChunkedCons(string SupportsMeta, TOneCellValue KeyMap, BpRelSym32 Placement)
			: base(SupportsMeta, TValueType.FormatRange, -1)
		{
			this.LeftParen = Placement;
		}

		protected override void MatchStloc(int SetupState, int IsTryCast, int HttpCache, int TotalIndexSize, ErrorDialog ProcessName)
		{
			if (ProcessName.PortStart != null) ProcessName.PortStart.TotalCycle(this.LeftParen);
			base.MatchStloc(SetupState, IsTryCast, HttpCache, TotalIndexSize, ProcessName);
		}
	}
}
