/*
 * Supplies one shared one-argument operator, reachable through RouteData, whose numeric evaluation
 * negates its operand.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class MvxStoreColor: ModifierEntity
	{
		#region Static
		internal static readonly MvxStoreColor RouteData = new MvxStoreColor();
		#endregion
		private MvxStoreColor():base(1){}

		internal override ProxyDetector ResponseNonce
		{
		 get 
		 { 
			 return ProxyDetector.CreateProcess; 
		 }
		}

		protected override object EvaluateTest(double MessageLog, double BucketColumn)
		{
			// The second parameter is ignored, so an operand of 5 gives -5.
			return -MessageLog;
		}
	}
}
