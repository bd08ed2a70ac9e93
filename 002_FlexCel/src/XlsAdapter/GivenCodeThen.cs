/*
 * Holds a name, a value and an Id. MockMethod returns a new instance that carries the same three
 * fields.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal class GivenCodeThen
{
	internal string Name;
	internal object Value;
	internal long Id;


		internal GivenCodeThen MockMethod() {
			GivenCodeThen action = new GivenCodeThen();
			action.Name = Name;
			// Only the reference is copied, so the copy and the source share the same Value
			// object.
			action.Value = Value;
			action.Id = Id;
			return action;
		}


	#region Members used under their hash names
	// Each stands for the member named in its body.
	internal ref string n82455829b5e14bceb47d1b9b973a4d46 => ref Name;
	internal ref object z99341dc423f24bb89b71bce511b523dd => ref Value;
	internal ref long m6e786664f4854896befe0a80d6c48dfc => ref Id;
	#endregion
}
}
