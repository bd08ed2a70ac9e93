/*
 * Only forwards its arguments to Parent, together with the fixed values 1 and false.
 */
namespace FlexCel.Core
{
	internal sealed class NativeMD5 : Parent
	{
        internal NativeMD5(int Lastname, TParsedTokenKind CurrentValue, TFunctionAndCache Compilation)
            : base(Lastname, CurrentValue, Compilation, 1, false)
		{
		}
	}

}
