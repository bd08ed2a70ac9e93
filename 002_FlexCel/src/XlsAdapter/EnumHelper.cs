/*
 * Makes copies of itself: WithCookies passes a new EnumHelper to FileTouched, then duplicates
 * ActionResolver through X86Module, and TestSize12 returns that copy.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Friend Class EnumHelper

	internal class EnumHelper : FakeOutputNode
	{
		#region Internal Members
        internal MachineKey40 ActionResolver;
		#endregion

		#region FakeOutputNode Members
        internal EnumHelper WithCookies()
        {
            EnumHelper Result = new EnumHelper();

            FileTouched(Result);
            // A null ActionResolver stays null in the copy.
            if (ActionResolver != null) Result.ActionResolver = ActionResolver.X86Module();
            return Result;
        }

        internal override FakeOutputNode TestSize12()
        {
            return WithCookies();
        }
		#endregion
	}
	#endregion
}
