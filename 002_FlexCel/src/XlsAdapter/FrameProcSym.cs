/*
 * Reads a chart frame record: the word at 0, and frame options that AllQualifier.TestBlue builds
 * from Table.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class FrameProcSym : TChartDataRecord
	{
		internal FrameProcSym(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int LightingValue 
		{
			get
			{
				return GenericEnum(0);
			}
		}

		internal TChartFrameOptions ConvertToType(ExcelFile xls)
		{
			return AllQualifier.TestBlue(xls, Table, true);
		}
	}
}
