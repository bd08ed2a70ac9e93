/*
 * Holds a fixed value and returns it unchanged for every cell, tagged as a Property value.
 */
#region Using Directives

using System; using FlexCel.Core;using System.Collections;

#endregion

namespace FlexCel.Report
{
	internal class FromDateTime: EnumSerializer
	{
		#region FlxCore.Classes.FlxMetroParser implementation
		internal object TwoBytesOpCode;
		internal FromDateTime(string OptionValue /*not null*/, TOneCellValue ReportTitle, object label, int ToDoWrite):base(OptionValue, TValueType.Property, ToDoWrite)
		{
			object o = label;
			string s = label as string;
			// Only strings are changed. Each carriage return becomes a space, so "a\r\nb" is
			// stored as "a \nb", while values that are not strings are kept as they are.
			if (s != null && s.IndexOf('\r') >= 0) o = s.Replace('\r', ' ');
			TwoBytesOpCode = o;
		}

		protected override void AppendLabel(int RowOffset, int ColOffset, int CountRow, int CountCol, JsonScanner proc)
		{
			proc.TestLogger = TwoBytesOpCode;
			proc.Insertion = CurrentTable;
		}
		#endregion
	}
}
