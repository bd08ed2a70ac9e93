/*
 * Tracks a fixed number of list slots. NoTrafficDelay records which slots are in use, set by
 * FindUser. SWITCH records how many removed slots lie at or before each index, and TestCommon
 * reads that count.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class UsageProcessor
	{
		private readonly bool[] NoTrafficDelay;
		private readonly int[] SWITCH;


		[Borrower]
		internal readonly ValueResolver StreamAndCsv;

		[Borrower]
		internal readonly IndexMap DocA2;
		
		private readonly int SuperTypes;
		internal bool SignInPrompt;

		internal UsageProcessor(int AllVariables, ValueResolver Exhaust, IndexMap PublicProperty)
		{
			NoTrafficDelay = new bool[AllVariables];
			SWITCH = new int[AllVariables];
			SuperTypes = AllVariables;
			StreamAndCsv = Exhaust;
			DocA2 = PublicProperty;
			SignInPrompt = false;
		}

		internal bool InvokeCompiler(int DomainWildcard)
		{	
			return NoTrafficDelay[DomainWildcard];
		}

		internal void FindUser(int BaseText)
		{
			NoTrafficDelay[BaseText] = true;
		}

		/// <summary>
		/// The last count is the total number of removals, so it is nonzero once any slot has been
		/// removed; a zero size yields false.
		/// </summary>
		internal bool BackTitle
		{
			get
			{
				int Local_acnt = SuperTypes;

				if (Local_acnt <= 0) return false;
				int Local_ind = Local_acnt - 1;
				if (Local_ind < 0) return false;

				return SWITCH[Local_ind] != 0;
			}
		}

		/// <summary>
		/// Each removal adds one to its own slot and to every later slot. For example, removing
		/// slots 1 and 3 of 5 gives [0,1,1,2,2].
		/// </summary>
		internal void AddPartCommand(int HttpConflict)
		{
			for (int i = HttpConflict; i < SuperTypes; i++)
			{
				SWITCH[i]++;
			}
		}

		internal int TestCommon(int ExpiresIn)
		{
			return SWITCH[ExpiresIn];
		}

		internal int MaximumAge
		{
			get {return SuperTypes; }
		}
	}
}
