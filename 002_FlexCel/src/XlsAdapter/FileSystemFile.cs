/*
 * Pairs a TXlsCellRange with an integer, both set once in the constructor and kept in readonly
 * fields.
 */
namespace FlexCel.XlsAdapter
{
	internal class FileSystemFile
	{
		internal readonly FlexCel.Core.TXlsCellRange InitialState;
 
		internal readonly int IntOff;
 
		internal FileSystemFile(FlexCel.Core.TXlsCellRange FastDecode, int LastAccessDate)
		{
			this.InitialState = FastDecode;
			this.IntOff = LastAccessDate;
		}
	}
}
