/*
 * Returns the text after the chosen delimiter match by skipping start plus length characters:
 * "a-b-c" with a match at 1 of length 1 gives "b-c".
 */
namespace FlexCel.Core
{
	internal sealed class TcpCommand: ParamModel
	{
		internal TcpCommand(int InStandbyMode, TParsedTokenKind Editor, TFunctionAndCache ValueInt): base(InStandbyMode, Editor, ValueInt)	{}

		internal override string InsertAfter(string DbTransaction, int ScheduledItems, int OAuthChannel)
		{
			return DbTransaction.Substring(ScheduledItems + OAuthChannel);
		}
	}
}
