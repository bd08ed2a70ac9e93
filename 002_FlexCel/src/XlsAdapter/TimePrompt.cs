/*
 * Names a list of RejectOrder items without adding any members.
 */
namespace FlexCel.XlsAdapter
{
	using System.Collections.Generic;

	internal class TimePrompt : List<RejectOrder>
	{
	}
}
