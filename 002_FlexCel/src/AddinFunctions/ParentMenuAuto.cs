/*
 * Merges values by greatest common divisor, using Euclid's repeated remainder: 12 and 18 step to
 * 12 and 6, then 0 and 6, giving 6. If either input is 0, the other is returned.
 */
using FlexCel.Core;

using BindingFlags = System.Reflection.BindingFlags;
using System.Xml.Serialization;

namespace FlexCel.AddinFunctions
{
	internal class ParentMenuAuto: CecilLoader
	{
	
		#region IUserDefinedFunctionAggregator Members

		protected override double Rebuild(double value1, double value2)
		{
			return OnProgramExit(value1, value2);
		}

		internal static double OnProgramExit(double a, double b)
		{
			while (a != 0 && b != 0)
				if (a > b) a = a % b;
				else b = b % a;

			if (a == 0) return b;
			return a;
		}

		#endregion
		}
}
