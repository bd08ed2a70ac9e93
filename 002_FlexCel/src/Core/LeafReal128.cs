/*
 * Builds a time of day from three numbers taken as seconds, minutes and hours, and returns only
 * the fractional part of its date serial; a value that ApplyInputType rejects gives the number
 * error.
 */
using System;


namespace FlexCel.Core
{
	#region MicroVM
	internal sealed class LeafReal128: LambdaMethod
	{
		internal LeafReal128(TParsedTokenKind IsConstructor, TFunctionAndCache NestedSource)
			: base(3, IsConstructor, NestedSource)
		{
		}

		protected override object ParseNew(double[] Producttitle, bool Canvas)
		{
			TFlxFormulaErrorValue val;
			int sec;
			if (!TParsedToken.ApplyInputType(Producttitle[0], out sec, out val)) return TFlxFormulaErrorValue.ErrNum;
			int min;
			if (!TParsedToken.ApplyInputType(Producttitle[1], out min, out val)) return TFlxFormulaErrorValue.ErrNum;
			int hour;
			if (!TParsedToken.ApplyInputType(Producttitle[2], out hour, out val)) return TFlxFormulaErrorValue.ErrNum;

			// Excess carries upward and hours wrap at 24: sec 90, min 59 and hour 23 give
			// 00:00:30.
			double oadate = FlxDateTime.ToOADate(new DateTime(1, 1, 1, (hour + (min + sec / 60) / 60) % 24, (min + sec / 60) % 60, sec % 60), false, false);
			return oadate - Math.Floor(oadate);
		}
	}
	#endregion

}
