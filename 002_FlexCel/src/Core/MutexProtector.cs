/*
 * Holds two tables of LeaseStatus entries indexed by a ConferenceDao value and a byte code, one
 * for primary and one for secondary lookups; an unset slot reads as null.
 */
namespace FlexCel.Core
{
	internal class MutexProtector
	{
		private readonly LeaseStatus[,] JobtypeField = StepOut();
		private LeaseStatus[,] TestExpr = StepOut();

		internal bool AskTaskContent(ConferenceDao kind, byte code, bool secondary, out LeaseStatus entry)
		{
			if (secondary)
			{
				if (TestExpr == null){ TestExpr = StepOut();}
				entry = TestExpr[(byte) kind, code];			
			}
			else
			{
				entry = JobtypeField[(byte) kind, code];
			}
			return entry != null;
		}

		internal void WasObserved(ConferenceDao kind, byte code, bool secondary, LeaseStatus entry)
		{
			if(secondary)
			{
				if (TestExpr == null){ TestExpr = StepOut();}
				TestExpr[(byte) kind, code] = entry;
			}
			else
			{
				JobtypeField[(byte) kind, code] = entry;
			}
		}

        private static LeaseStatus[,] StepOut()
		{
			// Codes fill all 256 slots, but a kind that casts to 7 or more would index out of
			// range.
			return new LeaseStatus[7, 256];
		}
	}
}
