/*
 * Parses text as a date and returns its serial number with the time of day dropped, or ErrValue
 * when the text is not a date.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class SomeEnum: ManProcSymMips
    {
        internal SomeEnum(OAuthProvider Data, TrampolineSym Symbol): base(Data, Symbol)
        {
        }

        protected override object CanPaste(string Text, bool Dates1904)
        {
            DateTime Dt;
            if (!KVPair.SpeedTest(Text, Dates1904, out Dt)) return TFlxFormulaErrorValue.ErrValue;

            return Math.Floor(FlxDateTime.ToOADate(Dt, Dates1904));
        }
    }
}
