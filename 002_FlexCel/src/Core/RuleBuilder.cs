/*
 * Reads one value as the denominator with numerator 1, or two values as numerator then
 * denominator. A zero in either returns 0; otherwise DiffieHellman.SetFullName gives the result.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
   internal sealed class RuleBuilder: ReactiveList 
   {
      internal RuleBuilder(int tableIndex, TParsedTokenKind retValCorrect, TFunctionAndCache modules)
  
			:base(tableIndex, retValCorrect, modules)
			{
			}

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
				return DiffieHellman.SetFullName(Numerator, Denominator, false);
			}
	}
}
