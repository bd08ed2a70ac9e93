/*
 * Adds only a parameterless constructor to AllowRole<HelpBuilder>; MetaExpr holds one.
 */
namespace FlexCel.XlsAdapter
{
    internal class RpcType : AllowRole<HelpBuilder>
	{
		public RpcType()
            :base()
		{
		}
    }
}
