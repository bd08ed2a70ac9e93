/*
 * Merges values by least common multiple, a*b/gcd, with ParentMenuAuto's gcd: 4 and 6 give 24/2 =
 * 12, and two zeros give 0 without dividing.
 */
using FlexCel.Core;

using BindingFlags = System.Reflection.BindingFlags;
using System.Xml.Serialization;

namespace FlexCel.AddinFunctions
{
	internal class MvxWpfSetup: CecilLoader
	{
	
		#region IUserDefinedFunctionAggregator Members

		protected override double Rebuild(double value1, double value2)
		{
			double gcd = ParentMenuAuto.OnProgramExit(value1, value2);
			if (gcd == 0) return 0;

			return value1 * value2 / gcd;
		}

		#endregion
		}
}
