/*
 * Holds an EventExpr and an integer, both set once by the constructor.
 */
namespace FlexCel.Render
{
	class SearchMode
	{
        internal EventExpr Temporary;
        internal int FailedAttempt;

        internal SearchMode(EventExpr Params, int Personal)
		{
			Temporary = Params;
			FailedAttempt = Personal;
		}
	}
}
