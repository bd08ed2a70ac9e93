/*
 * One-argument function that returns the Hour of the date that FlxDateTime.FromOADate builds from
 * the serial number, with the flag passed through.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class SquaresBrush : ScreenBlendOp
    {
        internal SquaresBrush(TParsedTokenKind IsNullable, TFunctionAndCache IsArray) : base(IsNullable, IsArray) { }


        protected override object BeginAbortCopy(double LeftOperand, bool StartColor)
        {
            return (Double)FlxDateTime.FromOADate(LeftOperand, StartColor).Hour;
        }
    }
}
