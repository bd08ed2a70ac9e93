/*
 * Singleton PositionTagger, StartPos, built with FunctionSpecTable.GetById(4); Test3655Case3
 * ignores its arguments and returns this same instance.
 */
namespace FlexCel.Core
{
    internal class UnaryMutator: PositionTagger
	{

		internal static readonly UnaryMutator StartPos = new UnaryMutator();
		private UnaryMutator()
		    : base(1, OAuthProvider.FakeDnsIpsEnv, new TrampolineSym(FunctionSpecTable.GetById(4), null))
		{
		}


		internal override NotFound Test3655Case3(OAuthProvider ArraySize, TextMap PopUpMenu)
		{
			return this;
		}
	}
}
