/*
 * FindAllByTask subclass built from a NodeData, with no members of its own.
 */
namespace FlexCel.XlsAdapter
{
	#region Collections
	internal class TwilioCallList: FindAllByTask
	{

		internal TwilioCallList(NodeData ToolWindow)
			: base ( ToolWindow)
		{
		}
	}
	#endregion
}
