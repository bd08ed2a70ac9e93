using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
	/// <summary>
	/// A legend entry: its text and the index of the series or point it stands for.
	/// </summary>
	internal class LogRecordType
	{
		internal string TypeOperand;
		internal int Readonly;

		internal LogRecordType(string text, int index)
		{
			// The text may be null; such entries are skipped when drawn but still take up a cell.
			TypeOperand = text;
			Readonly = index;
		}
	}
}
