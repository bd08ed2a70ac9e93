/*
 * Supplies one shared two-argument operator, reachable through UserAgent, whose numeric evaluation
 * adds its operands: 2 and 3 give 5.
 */
namespace FlexCel.Core
{
	internal sealed class Retail: ModifierEntity
	{
		private Retail():base(2){}

		internal override ProxyDetector ResponseNonce
		{
			get 
			{
				return ProxyDetector.TrimToByte;
			}
		}

		protected override object EvaluateTest(double Personal, double SlidingTimeout)
		{
			return Personal + SlidingTimeout;
		}

		#region Static
		internal static readonly Retail UserAgent = new Retail();
		#endregion
	}
}
