/*
 * Row and column offsets passed to pending operations. Elsewhere Sizeof is added to row positions
 * and FromParameter to column positions; the other four values are stored only.
 */
namespace FlexCel.Report
{
	internal class XshdRegexType
	{
		internal int Sizeof;
		internal int FromParameter;
		internal int Memento;
		internal int LocalEnvVar;
		internal int Parents;
		internal int IsOutOfBrowser;

		internal XshdRegexType(int MoveRows, int MoveCols, int ShiftRows, int ShiftColumns, int InsertRows, int InsertColumns)
		{
			Sizeof = MoveRows;
			FromParameter = MoveCols;
			Memento = ShiftRows;
			LocalEnvVar = ShiftColumns;
			Parents = InsertRows;
			IsOutOfBrowser = InsertColumns;
		}
	}
}
