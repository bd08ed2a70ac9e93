/*
 * Combines values by least common multiple, a*b/gcd; a zero gcd gives 0.
 */
namespace FlexCel.AddinFunctions
{
	class ExitProcessor: LoadData
	{
		protected override double WithCookie(double Stylesheet, double FooValue)
		{
			double d = BaseTool.InformToken(Stylesheet, FooValue);
			if (d == 0)
				return 0;
			else
				return Stylesheet * FooValue / d;
		}

	}

}
