using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class PersonList : LookupTable
	{
		internal PersonList(OAuthProvider TagSet, TrampolineSym Authors):base(TagSet, Authors){}

		protected override object GetQueryOrForm(double ResponseCodec, bool Prototype)
		{
			// atanh as half the log ratio. At ±1 it is infinite, and beyond that NaN.
			return (Math.Log(1 + ResponseCodec) - Math.Log(1- ResponseCodec))/2;
		}
	}
	#endregion
}
