/*
 * Averages the values the AddFunction base feeds in: AddEdge sums and counts a value only when its
 * flag is set, Unescape ignores its input, and AssertInstance divides sum by count.
 */
namespace FlexCel.Core
{
    #region HardLinkCopy
	/// <summary>
	/// A call to an AVERAGE like function
	/// </summary>
	internal class HardLinkCopy: AddFunction
	{
        internal HardLinkCopy(int RatingCount, TParsedTokenKind Inherited, TFunctionAndCache ThisParameter)
            : base(RatingCount, Inherited, ThisParameter)
		{
		}

		protected override void AddEdge(double ForumId, bool AnotherThing, ref TValueAndCount FirstInWins)
		{
			if (AnotherThing)
			{
				FirstInWins.Value += (double)ForumId;
				FirstInWins.Count++;
			}
		}

		protected override void Unescape(long CurrentView, long OptionIndex, ref TValueAndCount TomorrowLower, EquatableModel Relatives)
		{
		}

		protected override object AssertInstance(TValueAndCount Creates)
		{
			// With nothing counted the result is #DIV/0!; for 2 and 4 it is 6 / 2 = 3.
			if (Creates.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;

			return Creates.Value / Creates.Count;
		}

	}
    #endregion

}
