/*
 * Greatest common divisor by Euclid's remainder method, used as the fold step here and by
 * CallsiteInfo.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class DraftOrderItem : ChainImported
	{
		protected override double EnumParamProps(double PadCharacter, double BufferedOutput)
		{
			return DraftOrderItem.UnicodeTest(PadCharacter, BufferedOutput);
		}

		/// <summary>
		/// Example: 12 and 18 give 18%12=6, then 12%6=0, so 6 is returned; if either input is 0,
		/// the other is returned.
		/// </summary>
		internal static double UnicodeTest(double Fullscreen, double AfterRequest)
		{
			while (Fullscreen != 0 && AfterRequest != 0)
			{
				if (Fullscreen > AfterRequest)
				{
					Fullscreen = Fullscreen % AfterRequest;
				}
				else
				{
					AfterRequest = AfterRequest % Fullscreen;
				}
			}
			if (Fullscreen == 0)
			{
				return AfterRequest;
			}
			return Fullscreen;
		}
	}
}
