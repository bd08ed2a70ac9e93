using FlexCel.Core;
using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
	///<summary>
	///Returns the year of a date serial number.
	///</summary>
	#region AttributeRoute
	internal sealed class AttributeRoute: ActionLog
	{

		internal AttributeRoute(TParsedTokenKind aArgument1, TFunctionAndCache aArgument2)
			: base(aArgument1, aArgument2)
		{

		}

		protected override object Modify(double aOADate, bool aAccount)
		{
			// The flag is passed unchanged to FromOADate, so the same serial number can give a
			// different year depending on it.
			FlxDateTime dt = FlxDateTime.FromOADate(aOADate, aAccount);
			return (double)dt.Year;
		}
	}
	#endregion
}
