using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class TransformData : LookupTable
	{
		internal TransformData(OAuthProvider TextBox, TrampolineSym ActiveArgument):base(TextBox, ActiveArgument){}

		protected override object GetQueryOrForm(double DeliveryDate, bool NumberReturned)
		{
			// Outside -1..1 the result is #NUM. The result lies in 0..π.
			if (Math.Abs(DeliveryDate) > 1) return TFlxFormulaErrorValue.ErrNum;
			return Math.Acos(DeliveryDate);
		}
	
	}
	#endregion
}
