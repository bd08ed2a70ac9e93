using FlexCel.Core;

namespace FlexCel.Core;

internal class EmittedEvent : Accessor
{
	internal static readonly EmittedEvent BytesReceived = new EmittedEvent();

	internal override CompileContext TextMarkers => CompileContext.CancelPrompt;

	private EmittedEvent()
		: base(0)
	{
	}

	/// <summary>
	/// Takes no arguments and always returns ParamTable.TargetsByLevel.
	/// </summary>
	internal override object WriteSingle(SuspensionHost SelectColumns, DataFormat FormsAuth, EnumClass SwitchListType, NancyContext DatabaseSchema, WithSym32 AlphaOnly)
	{
		return ParamTable.TargetsByLevel;
	}
}
