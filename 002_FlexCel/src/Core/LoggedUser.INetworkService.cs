/*
 * A StoreRequest named "tan". Its value is IsAuthorized's value times the tangent of Records'
 * value after ConvertChar.
 */
namespace FlexCel.Core 
{
	internal class PdbReader : StoreRequest
	{
		protected override double RetrieveImpl(int IsGetter, TDrawingRelativeRect ListItemValue, System.Guid ValueIUser)
		{
			return IsAuthorized.ShouldCheckMap(IsGetter, ListItemValue, ValueIUser) * System.Math.Tan(
				ConvertChar(Records.ShouldCheckMap(IsGetter, ListItemValue, ValueIUser))
				);
		}

		internal override string CreateNew()
		{
			return "tan";
		}

		public override ProviderTypes UseAlias(SimpleRecord VimHost)
		{
			return InvocableRule(new PdbReader(), VimHost);
		}
	}
}
