using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class PersonElement : LookupTable
	{
		internal PersonElement(OAuthProvider DoubleProperty, TrampolineSym IsOpen):base(DoubleProperty, IsOpen){}

		protected override object GetQueryOrForm(double OmitRootObject, bool NewReference)
		{
			// Sine of an angle in radians.
			return Math.Sin(OmitRootObject);
		}
	
	}
	#endregion
}
