/*
 * Record classes that are built from raw bytes. Workspace and Runtime take their value from
 * SourceId into the workbook state, and each has a static writer that emits a fixed code, the
 * number 2, and the value as a ushort. Deleted adds itself to ff.RefreshToken when LogErrorEvent
 * runs.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Options
	class Workspace : ServiceControl
    {
		internal Workspace(int Id, byte [] Data): base(Data)
		{
		}

		internal override void PreserveTag(RouteParameter record, FixtureData ff)
		{
			record.ServerTooBusy = (SC_ACTION_TYPE)SourceId;
		}

		internal static void WriteToAsync(QueryOperator writer, SC_ACTION_TYPE Value)
		{
			// Writes 0x8d and 2, then the value as an unsigned 16-bit number.
			writer.GetMarshalInfo(0x8d, 2);
			writer.MapField((ushort)Value);
		}
	}

	class Runtime : ServiceControl
    {
		internal Runtime(int Id, byte [] Data): base(Data)
		{
		}

		internal override void LogErrorEvent(Joiner ff, PInvokeInfo record, SendMailJob Pad2, ref TableOperation S1)
		{
			ff.EmptyStream.Ignored.FHasAlloca = (FlexCel.Core.TSheetCalcMode)SourceId;
		}

		internal static void Shorthands(QueryOperator writer, FlexCel.Core.TSheetCalcMode Value)
		{
			// Same layout as Workspace, but with 13 as the first number.
			writer.GetMarshalInfo(13, 2);
			writer.MapField((ushort)Value);
		}
	}
	#endregion

	#region Features
	class Deleted : FeatureData
    {
		internal Deleted(int Offset, byte [] Token): base(Offset, Token)
		{
		}

		internal override void LogErrorEvent(Joiner ff, PInvokeInfo record, SendMailJob Pad2, ref TableOperation DMove)
		{
			ff.RefreshToken.ToDefinition(this);
		}
	}
	#endregion
}
