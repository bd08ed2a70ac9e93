/*
 * When ToolTip is set, inserts a horizontal page break at row 1 plus the first and third offsets,
 * then runs the base step. For example, offsets 4 and 2 give row 7.
 */
namespace FlexCel.Report
{
	internal class LinqTypeHelper : FileParameter
	{
		internal LinqTypeHelper(string IsInNativeCode, TOneCellValue Routes): base(IsInNativeCode, TValueType.HPageBreak, -1)
		{
		}

        protected override void RunProcess(int PrimaryColor, int Wanted, int IsAbsolute, int Localization, PersonTwo Frames)
		{
			if (Frames.ToolTip != null)
			{
				Frames.ToolTip.InsertHPageBreak(1 + PrimaryColor + IsAbsolute, true);
			}
			base.RunProcess(PrimaryColor, Wanted, IsAbsolute, Localization, Frames);
		}
	}
}
