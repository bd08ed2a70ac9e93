/*
 * Formula token that wraps a report tag's compiled cell value, evaluated when the formula runs.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;
	
	internal class SkillUserState : Client3
	{
		private readonly TOneCellValue Security;

		internal SkillUserState(TOneCellValue value) : base(0)
		{
			Security = value;
		}

		internal override Connection AverageColor { get { return (Connection)255; } }

		internal override object HasView(BookSearchItem i, CaseLabel t, AfterMapAction tm, TAutofitType task, ToDoCommonUtil options)
		{
			// A fresh state carries the sheet, workbook and orientation from the evaluation
			// context; the value is computed over the context's range and converted for the
			// formula.
			ExecutionState res = new ExecutionState();
			res.Ovlops = t.HwndParent;
			res.EndTimeOfDay = t.SourceFile;
			res.GraphBaseUrl = t.RequestPathKey;

			Security.SaveSettings(t.DLeftToRight, t.EmptyTypes, t.GssymStream, t.IsAbstract, res);
			return GetPathForNode(res.OnesComplement, t.Visitor);
		}

		internal override bool RegisterPing(Client3 o)
		{
			return false;
		}

		internal TOneCellValue IsNotSet()
		{
			return Security;
		}
	}
}
