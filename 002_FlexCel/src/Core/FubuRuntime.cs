/*
 * Supplies one shared two-argument operator, reachable through StartPosition, whose numeric
 * evaluation raises a number to a power.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class FubuRuntime: ModifierEntity
	{
		private FubuRuntime():base(2){}

		internal override ProxyDetector ResponseNonce
		{
		 get 
		 { 
			 return ProxyDetector.Callvirt; 
		 }
		}

		protected override object EvaluateTest(double EscChar, double SystemTitle)
		{
			// The second parameter is the base and the first the exponent: EscChar 3 and
			// SystemTitle 2 give 8.
			return System.Math.Pow(SystemTitle, EscChar);
		}

		#region Static
		internal static readonly FubuRuntime StartPosition = new FubuRuntime();
		#endregion
	}
}
