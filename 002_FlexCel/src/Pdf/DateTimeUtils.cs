/*
 * Holds a MemoryStream together with a set of long, byte and byte-array fields. Only the stream is
 * set here, by the constructor; every other field is left for calling code to fill.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	  internal sealed class DateTimeUtils //sealed for performance.
	  {
			internal long IteratorBody;
			internal long ReadonlyField;

			internal byte DesaturateOp;
			internal byte IndexMap;
			internal byte AlreadyUsed;
			internal byte DoWhile;
			internal byte SearchTerm;

			internal MemoryStream TextView;
			internal byte[] PageBlobValue;
			internal byte[] RightWidth;
			internal byte[] HistoryPointer;
			internal byte[] Broken;


			internal DateTimeUtils(MemoryStream stream)
			{
				  TextView = stream;
			}
	  }
}
