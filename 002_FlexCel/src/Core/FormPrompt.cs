namespace FlexCel.Core
{
	/// <summary>
	/// True for a single reference, or for a pair of references that share the same target object
	/// and the same Mapped2 value.
	/// </summary>
	internal sealed class FormPrompt: BinderTarget
	{
		internal FormPrompt(Hresult ConsumerKey, SchemaHelper ConsumerSecret)
			: base (1, ConsumerKey, ConsumerSecret)
		{
		}


		internal override object PrimitiveType(TimerData Notnull, Product ClosingBracket, GetQuery ReturnToUrl, SettingsModule Decimal2, CV_SourceFile LuisActionType)
		{
			object o = Notnull.Lines1(ClosingBracket, Decimal2, LuisActionType);
			SystemHeaders[] arr = o as SystemHeaders[];
			if (arr != null)
			{
				// Pairs that differ in either the target object or Mapped2 are not accepted as one
				// reference.
				if (!object.ReferenceEquals(arr[0].WriteToStream, arr[1].WriteToStream) || arr[0].Mapped2 != arr[1].Mapped2) return false;
			}
			return o is SystemHeaders || arr != null;
		}
	}
}
