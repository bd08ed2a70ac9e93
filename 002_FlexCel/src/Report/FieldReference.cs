/*
 * Carries output offsets: ConstantExpr and FakeEngine add _StartRow to template rows and
 * _BaseColumn to template columns to reach sheet cells.
 */
namespace FlexCel.Report
{
	internal class FieldReference
	{
		internal int _StartRow;
		internal int _BaseColumn;
		internal int _ColumnOffset;
		internal int _DataOffset;
		internal int _RowOffset;
		internal int _CalcOffset;

		internal FieldReference(int AStartRow, int ABaseColumn, int AColumnOffset, int ADataOffset, int ARowOffset, int ACalcOffset)
		{
			_StartRow = AStartRow;
			_BaseColumn = ABaseColumn;
			_ColumnOffset = AColumnOffset;
			_DataOffset = ADataOffset;
			_RowOffset = ARowOffset;
			_CalcOffset = ACalcOffset;
		}
	}
}
