/*
 * Four members numbered implicitly from 0 to 3 in declared order.
 */
using System.Security.Permissions;
using System.Timers;

namespace FlexCel.Core
{
	internal enum WriteHtml
	{
		FinishTask,
		GacEntries,
		AuthPrompt,
		Buckets,
	}
}
