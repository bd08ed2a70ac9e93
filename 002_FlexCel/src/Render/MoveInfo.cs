/*
 * Bundles the objects and settings handed to its constructor: workbook, drawing target, chart,
 * rectangle, chart options and a number. The fields are protected or internal, so subclasses and
 * the assembly read them directly.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
	internal class MoveInfo
	{
		protected ExcelFile Trigger;
		protected CommentBug Allocation;
		internal ExcelChart WholeBirthDate;
		protected PolicyRequest StartUpTrace;
		protected TUIRectangle Available;
		internal TChartOptions[] EndFinally;
		protected ServiceElement RegisterSingle;
		protected double MockScheduler;

		internal MoveInfo(PolicyRequest ActiveText, ExcelFile KeyUpdates, CommentBug PInvokeInfo, ExcelChart HasAutoIncPK, TUIRectangle NextTableName, ServiceElement Callstack, double OptAttributes, TChartOptions[] ListBox)
		{
			this.StartUpTrace = ActiveText;
			this.Allocation = PInvokeInfo;
			this.WholeBirthDate = HasAutoIncPK;
			this.Available = NextTableName;
			this.Trigger = KeyUpdates;
			this.RegisterSingle = Callstack;
			this.MockScheduler = OptAttributes;
			this.EndFinally = ListBox;
		}
	}
}
