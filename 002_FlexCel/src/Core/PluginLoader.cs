/*
 * A Workspace subclass passing values strictly between zero and one to Handlers.TransformBytes,
 * otherwise returning a numeric error.
 */
namespace FlexCel.Core
{
    internal sealed class PluginLoader: Workspace
    {
        #region Constructors

		internal PluginLoader(ReadDirection direction, EmptyExpr empty)
            : base(direction, empty) 
		{
		}
		#endregion
        #region Private Methods
        protected override object DummyEvent(double p)
        {
            // Endpoints fail too: p = 1 gives ErrNum.
            if (p <= 0 || p >= 1) return TFlxFormulaErrorValue.ErrNum;

            double erfp = Handlers.TransformBytes(p);
            return erfp;
        }
        #endregion
    }
}
