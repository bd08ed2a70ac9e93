/*
 * Takes one or two values: a lone value is the denominator with numerator 1, and two are numerator
 * then denominator. A zero in either gives 0; otherwise WhenStep.TestNames computes the result.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
   internal sealed class PopupBehavior: ReactiveList
   {
      internal PopupBehavior(int tableIndex, TParsedTokenKind retValCorrect, TFunctionAndCache modules, bool alwaysGetLists)
			:base(tableIndex, retValCorrect, modules)
			{
				needList = alwaysGetLists;
			}

			private bool needList;

			protected override object OnGotFocus(double[] arg, bool highlight)
			{
				double Denominator, Numerator;

				Numerator = 1;
				if(arg.Length > 1)
				{
					Denominator = arg[1];
					Numerator = arg[0];
				}
				else
					Denominator = arg[0];

				if (Numerator == 0) return 0;
				if (Denominator == 0) return 0;
				return WhenStep.TestNames(Numerator, Denominator, false);
			}
	}
}
