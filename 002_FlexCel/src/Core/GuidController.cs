/*
 * Exposes one shared instance, EventKind, through a private constructor; ValidateBytes returns
 * that same instance rather than a copy.
 */
namespace FlexCel.Core
{
	internal class GuidController : DynamicUtils
	{
        private GuidController(): base(0)
        {
        }

        internal override OperationType StrictMode 
        { 
            get { return OperationType.ScriptSources; } 
        }

        internal override Matcher ValidateBytes()
        {
            return this;
        }

        internal static readonly GuidController EventKind = new GuidController();

	}
}
