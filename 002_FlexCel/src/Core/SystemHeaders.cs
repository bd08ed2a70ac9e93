/*
 * Holds an ExcelFile reference together with an optional name and three integers; the constructor
 * without a name passes null, so CopyUnknownId may be null.
 */
namespace FlexCel.Core
{
	using System.Diagnostics.CodeAnalysis;

	internal class SystemHeaders
	{
		[Borrower]
		public ExcelFile WriteToStream;
		internal string CopyUnknownId;
		internal int Mapped2;
		internal int SendAsync;
		internal int SupportedFlags;

		internal SystemHeaders(ExcelFile workbook, int first, int second, int third)
			: this(workbook, null, first, second, third)
		{
		}

		internal SystemHeaders(ExcelFile workbook, string name, int first, int second, int third)
		{
			WriteToStream = workbook;
			CopyUnknownId = name;
			Mapped2 = first;
			SendAsync = second;
			SupportedFlags = third;
		}
	}
}
