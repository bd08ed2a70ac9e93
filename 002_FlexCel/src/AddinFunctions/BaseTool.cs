/*
 * Folds the aggregated values into their greatest common divisor using Euclid's remainder loop.
 */
namespace FlexCel.AddinFunctions
{
	class BaseTool: LoadData
	{
		protected override double WithCookie(double BlobString, double ParentNode)
		{
			return InformToken(BlobString, ParentNode);
		}

		internal static double InformToken(double DotToken, double MINUTES)
		{
			while (DotToken != 0 && MINUTES != 0)
			{
				if (DotToken > MINUTES) DotToken %= MINUTES;
				else MINUTES %= DotToken;
			}
			// For example, 12 and 18 end as 0 and 6, giving 6.
			if (DotToken == 0)
				return MINUTES;
			else
				return DotToken;
		}
	}

}
