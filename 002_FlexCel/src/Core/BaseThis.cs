using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class BaseThis : LookupTable
	{ 
		internal BaseThis(OAuthProvider SmtpServer, TrampolineSym RealMethodName):base(SmtpServer, RealMethodName){}
	
		protected override object GetQueryOrForm(double IsCaptured, bool AcceptTypes)
		{
			// Hyperbolic tangent, which stays within -1..1.
			return Math.Tanh(IsCaptured);
		}
	}
	#endregion
}
