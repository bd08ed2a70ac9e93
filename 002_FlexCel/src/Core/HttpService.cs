namespace FlexCel.Core
{
	/// <summary>
	/// Returns the value only when the helper gives a string. Anything else gives an empty string.
	/// </summary>
	internal sealed class HttpService: Evaluator
	{

		internal HttpService(SortHelpers InvokeAccessor, ArrayWrapper Attendees): base(1, InvokeAccessor, Attendees)
		{
			
		}

		internal override object HashSettings(BaseClass SecondsRunning, InsertMarker AssistantLogo, CastTask Confidence, StopOption SomeBoolean, MyEnum2 Orderings)
		{
			object Description3 = SecondsRunning.InsertItemAt(AssistantLogo, SomeBoolean, Orderings);
			if (Description3 is TFlxFormulaErrorValue) return Description3;
			string Initialize6 = CheckIdWindow.GetPart(Description3, AssistantLogo.PageWrite) as string;
			if (Initialize6 == null) return string.Empty;
			return Initialize6;
		}
	}
}
