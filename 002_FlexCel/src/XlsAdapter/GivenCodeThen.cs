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
			// Only the reference is copied, so both objects share the same Value.
			action.Value = Value;
			action.Id = Id;
			return action;
		}

}
}
