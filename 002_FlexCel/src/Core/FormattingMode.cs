/*
 * Returns the calendar year, as a double, of the serial date that FlxDateTime.FromOADate converts
 * using the passed flag.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for FormattingMode.
	/// </summary>
	internal sealed class FormattingMode: IntConstant
	{
        internal FormattingMode(TParsedTokenKind ArrivalTime, TFunctionAndCache RangeStart): base(ArrivalTime, RangeStart){}

        protected override object CheckField(double EventLogHTML, bool LookAhead)
        {
            return (double)FlxDateTime.FromOADate(EventLogHTML, LookAhead).Year;
        }
    }
}
