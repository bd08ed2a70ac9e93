/*
 * Supplies squares to BsonDefaults for two count-matched arguments, so each cell is b squared
 * minus a squared; a={1,2} and b={3,4} sum to 20.
 */
namespace FlexCel.Core
{
	internal sealed class Resizer : BsonDefaults
	{
		#region Constructors
		internal Resizer(TParsedTokenKind typeIndices, TFunctionAndCache s)
			: base(2, typeIndices, s, true)
		{
		}
		#endregion

		protected override double CheckFrozen(double val)
		{
			return -val * val;
		}

		protected override double CutToSecond(double acc, double val)
		{
			return acc + val * val;
		}
	}
}
