using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class CookieParser : LookupTable
	{
		internal CookieParser(OAuthProvider aCurrentContext, TrampolineSym aVimBuffer) : base(aCurrentContext, aVimBuffer){}
	
		protected override object GetQueryOrForm(double LastResult, bool OrderType)
		{
			// Radians to degrees. π gives 180.
			return  LastResult / Math.PI *180;
		}
	}
	#endregion
}
