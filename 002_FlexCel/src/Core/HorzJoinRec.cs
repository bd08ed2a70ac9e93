using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class HorzJoinRec : LookupTable
	{
		internal HorzJoinRec(OAuthProvider aIsShuttingDown, TrampolineSym aReadBufferFull):base(aIsShuttingDown, aReadBufferFull){}

		protected override object GetQueryOrForm(double Matchers, bool UndoPrimitives)
		{
			// Degrees to radians. 180 gives π.
			return Matchers * Math.PI / 180;
		}
		
	}
	#endregion
}
