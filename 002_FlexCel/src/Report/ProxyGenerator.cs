/*
 * Base of the actions that reshape the output sheet. It stores a template row and column, read as
 * Iteration and OutputProp, and a NanoContainer that FlxInsertMode maps to an insert mode, with
 * ShiftRowDown for any unlisted value. Subclasses implement Adjust2 to act on the sheet.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
	internal abstract class ProxyGenerator: SentinelType
	{
		internal NanoContainer _ColsRows;
		protected int _Row;
		protected int _Col;

		internal abstract void Adjust2(ExcelFile AXlsFile, FieldReference AFieldReference, CookieValue ACv);

		internal ProxyGenerator(NanoContainer AColsRows, int ARow, int ACol)
		{
			_ColsRows = AColsRows;
			_Row = ARow;
			_Col = ACol;
		}

		internal TFlxInsertMode FlxInsertMode
		{
			get
			{
				switch (_ColsRows)
				{
					case NanoContainer.UNCHECKED: return TFlxInsertMode.ShiftColRight;
					case NanoContainer.MaxAgeToken: return TFlxInsertMode.ShiftRangeDown;
					case NanoContainer.SortedEdges: return TFlxInsertMode.ShiftRangeRight;
					case NanoContainer.ORDERBY: return TFlxInsertMode.NoneRight;
					case NanoContainer.SwitchSection: return TFlxInsertMode.NoneDown;
					default: return TFlxInsertMode.ShiftRowDown;
				}
			}
		}

		public int Iteration
		{
			get 
			{
				return _Row;
			}
		}

		public int OutputProp
		{
			get 
			{
				return _Col;
			}
		}
	}
}
