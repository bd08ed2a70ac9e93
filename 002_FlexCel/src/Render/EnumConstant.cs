/*
 * Carries layout values and axis options as plain fields; the constructor fills four doubles and
 * three flags, and the rest are assigned after construction.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class EnumConstant
	{
		internal double Scalar;

		internal double NextMsgId;

		internal double SignedKey;

		internal double Plugin;

		internal bool Pinned;

		internal bool FakePosition;

		/// <summary>
		/// PrepareResult treats true as the horizontal case, mirroring x coordinates, and false as
		/// the vertical case, mirroring y.
		/// </summary>
		internal bool DebuggeeState;

		internal double FOREACH;

		internal double DayOfMonth0;

		internal bool WordNavigator;

		internal TFlxChartFont MaxValue;

		internal string MethodData;

		internal string MinHistory;

		internal TAxisLineOptions AttributeRole;

		internal TAxisTickOptions Suffix;

		internal TAxisRangeOptions PipelineItems;

		internal bool NewState;

		/// <summary>
		/// Enables the mirroring chosen by DebuggeeState; when false, coordinates pass through
		/// unchanged.
		/// </summary>
		internal bool EventName;

		internal bool Detail;

		internal bool SourceSpanKey;

		internal InsertsEntity FNoDataAlign;

		internal InsertsEntity Event4;

		internal InsertsEntity RWithMeta;

		internal bool SubStructInfo;

		internal object[] Gen0Size;

		internal TDataLabel Styles;

		internal EnumConstant(double HasWidget, double CanUndo, double FormKey, double PressAnyKey, bool Slider, bool BuildLogger, bool FileID)
		{
			Scalar = HasWidget;
			NextMsgId = CanUndo;
			SignedKey = FormKey;
			Plugin = PressAnyKey;
			Pinned = Slider;
			DebuggeeState = BuildLogger;
			FakePosition = FileID;
		}
	}
}
