/*
 * Defines a contract that builds a Job1Listener from a MemberCache and an ExcelFile. CV_ptrmode
 * builds a DeviceHelpers and passes null for its last two arguments.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	abstract class SomeSettings
	{
		#region Public Interface
		internal abstract Job1Listener AllocConsole(MemberCache sharedRef, ExcelFile activeRangesKey);
		#endregion
	}

	class CV_ptrmode : SomeSettings
	{
        /// <summary>
        /// One shared instance, since CV_ptrmode has no fields.
        /// </summary>
        internal static readonly SomeSettings CompileLock = new CV_ptrmode(); 

		#region Public Interface
		internal override Job1Listener AllocConsole(MemberCache sharedRef, ExcelFile activeRangesKey)
		{
			return new DeviceHelpers(sharedRef, activeRangesKey, null, null);
		}
		#endregion
	}
}
