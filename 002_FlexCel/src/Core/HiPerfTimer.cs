/*
 * Pairs a user-defined function location with the user-defined function passed as its reason.
 */
namespace FlexCel.Core
{
	internal class HiPerfTimer
	{
		internal TUserDefinedFunctionLocation itemWhereError;
		internal TUserDefinedFunction reason;

		internal HiPerfTimer(TUserDefinedFunctionLocation location, TUserDefinedFunction reason)
		{
			itemWhereError = location;
			this.reason = reason;
		}


	}
}
