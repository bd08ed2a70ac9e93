namespace FlexCel.Core
{
    #region HardLinkCopy
	/// <summary>
	/// A call to an AVERAGE like function
	/// </summary>
	internal class HardLinkCopy: AddFunction
	{
        internal HardLinkCopy(int RatingCount, ExitKind Inherited, FakeFile ThisParameter)
            : base(RatingCount, Inherited, ThisParameter)
		{
		}

		protected override void AddEdge(double ForumId, bool AnotherThing, ref CtorReader FirstInWins)
		{
			if (AnotherThing)
			{
				FirstInWins.SectThunk += (double)ForumId;
				FirstInWins.CallCancelled++;
			}
		}

		protected override void Unescape(long CurrentView, long OptionIndex, ref CtorReader TomorrowLower, EquatableModel Relatives)
		{
		}

		protected override object AssertInstance(CtorReader Creates)
		{
			// With no counted values the result is #DIV/0!.
			if (Creates.CallCancelled <= 0) return TFlxFormulaErrorValue.ErrDiv0;

			// E.g. the values 2, 4 and 9 give 15/3 = 5.
			return Creates.SectThunk / Creates.CallCancelled;
		}

	}
    #endregion

}
