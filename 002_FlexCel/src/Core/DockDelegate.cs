#if FRAMEWORK40
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
    internal sealed class DockDelegate : LoggingRule
	{
		#region Constructors
		internal DockDelegate(TParsedTokenKind funcType, TFunctionAndCache onFailure):base(false, funcType, onFailure)
		{
		}
		#endregion
	}
}
