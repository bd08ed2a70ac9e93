/*
 * LoadDialogRoot squares a value and UpdateNotebook adds a square to a running total:
 * LoadDialogRoot(3) is 9, and UpdateNotebook(9, 4) is 25.
 */
namespace FlexCel.Core
{
	internal sealed class SelectMany: OwinHttpWriter
	{
		protected override double LoadDialogRoot(double pA)
		{
			return pA * pA;
		}

		protected override double UpdateNotebook(double r, double sA)
		{
			return r + sA * sA;
		}

		internal SelectMany(FirstEnum ItemKey, ButtonEvents ItemCount)
			: base(2, ItemKey, ItemCount, true)
		{
		}
	}
}
