/*
 * Supplies one shared two-argument operator, reachable through TheRequestData since the
 * constructor is private, whose numeric evaluation multiplies its operands: 3 and 4 give 12.
 */
namespace FlexCel.Core
{
	internal sealed class CodeMappings: ModifierEntity
	{
		#region Static
		internal static readonly CodeMappings TheRequestData = new CodeMappings();
		#endregion

		private CodeMappings():base(2){}

		internal override ProxyDetector ResponseNonce
		{
			get 
			{
				return ProxyDetector.MonitorExitSym;
			}
		}

		protected override object EvaluateTest(double IsConnected, double CorAppDomain2)
		{
			return IsConnected * CorAppDomain2;
		}
	}
}
