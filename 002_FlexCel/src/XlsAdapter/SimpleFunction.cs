using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Writes the two-byte flag record with id 42 (print the row and column headings), 1 for true
	/// and 0 for false, as the sheet options write it before the grid lines (43) and grid set (130)
	/// records.
	/// </summary>
	internal class SimpleFunction : TFlagRecord
	{
		internal static void NewLines(IXlsStreamWriter writer, bool value)
		{
			writer.MakeVariable(42, 2);
			if (value)
			{
				writer.ExpandNodes(1);
				return;
			}
			writer.ExpandNodes(0);
		}
	}
}
