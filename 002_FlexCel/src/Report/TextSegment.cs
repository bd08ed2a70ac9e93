/*
 * Wraps a TOneCellValue as a formula token that evaluates it in place. SendPhone and PassThruArray
 * both copy Printer, DefinesJson and TxtServer from the Selector into a fresh CaseStatement, then
 * evaluate the value at the Selector's position. SendPhone converts the resulting ToolbarTop
 * through GetInt16. PassThruArray expects a TCellAddress and returns a TreeNode for it, or ErrNA
 * otherwise.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;

	
	class TextSegment: CountComparer
	{
		private readonly TOneCellValue fOneCellValue;

		internal TextSegment(TOneCellValue oneCellValue): base(0)
		{
			fOneCellValue = oneCellValue;
		}

		internal override ProxyDetector ResponseNonce{get{return ProxyDetector.Blank;}}	

		internal override object SendPhone(TImageHAlign tokens, FlexCel.Core.Selector formulaCell, BecomeMaster master, SQLiteCommand command, SimpleObject Parser)
		{
			CaseStatement cell = new CaseStatement();
			cell.CallbackSwitch = formulaCell.Printer;
			cell.InsertMarker = formulaCell.DefinesJson;
			cell.ShowNextEvent = formulaCell.TxtServer;
			
			fOneCellValue.LoadModules(formulaCell.Indentation, formulaCell.SubFactories, formulaCell.QnaMsgEvent, formulaCell.Amount, cell);

			return CountComparer.GetInt16(cell.ToolbarTop, formulaCell.Localloc);
		}

		/// <summary>
		/// Returns false for any argument.
		/// </summary>
		internal override bool WriteUInt64(CountComparer Disposed)
		{
			return false;
		}

		internal override object PassThruArray(TImageHAlign tokens, FlexCel.Core.Selector formulaCell, SQLiteCommand command, SimpleObject Parser)
		{
			CaseStatement cell = new CaseStatement();
			cell.CallbackSwitch = formulaCell.Printer;
			cell.InsertMarker = formulaCell.DefinesJson;
			cell.ShowNextEvent = formulaCell.TxtServer;

			fOneCellValue.StartComment(formulaCell.Indentation, formulaCell.SubFactories, formulaCell.QnaMsgEvent, formulaCell.Amount, cell);
		
			TCellAddress dest = cell.ToolbarTop as TCellAddress;
			if (dest != null)
			{
				// An empty or null sheet name means DefinesJson's active sheet; otherwise the
				// index is looked up by name.
				int iSheet = string.IsNullOrEmpty(dest.Sheet)? formulaCell.DefinesJson.ActiveSheet: formulaCell.DefinesJson.GetSheetIndex(dest.Sheet);
				return new TreeNode(formulaCell.DefinesJson, iSheet, dest.Row, dest.Col);
			}

			return TFlxFormulaErrorValue.ErrNA;
		}
		
		/// <summary>
		/// GetFreshStats.CreateHmac uses this to inspect the wrapped value.
		/// </summary>
		internal TOneCellValue GetIndex() {return fOneCellValue;}
    }
}
