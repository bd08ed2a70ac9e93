/*
 * Date and time functions on Excel-style serial numbers, where the integer part counts days and
 * the fraction is the time of day. Date and Time derive from SeatsReserved and parse a text
 * argument, returning ErrValue when TryParseDate fails. Year, Hour and Second derive from
 * CoreProjection and pick one field from the DateTime built by FlxDateTime.FromOADate. The bool
 * argument each override receives is passed unchanged to the parse and conversion calls.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{

#region Date

    internal sealed class PropertyType: SeatsReserved
    {
        internal PropertyType(TParsedTokenKind ModuleType, TFunctionAndCache CommitID)
            : base(ModuleType, CommitID)
        {
        }

        protected override object GetSetPublic(string Screen, bool IsFirstPage)
        {
            DateTime d;
            // Text that does not parse yields the ErrValue error, not an exception.
            if (!BaseType.TryParseDate(Screen, IsFirstPage, out d)) return TFlxFormulaErrorValue.ErrValue;
            // Flooring drops the time-of-day fraction, so a parsed value of 45000.75 returns
            // 45000.
            return Math.Floor(FlxDateTime.ToOADate(d, IsFirstPage));
        }
    }

#endregion

#region Year

    internal sealed class Variable: CoreProjection
    {
        internal Variable(TParsedTokenKind OriginalString, TFunctionAndCache ContentMd5)
            : base(OriginalString, ContentMd5)
        {
        }

        protected override object InPlaceDivRem(double GreaterThan, bool Rollovers)
        {
            // The component is cast to double so the result is returned as a number.
            return (double)FlxDateTime.FromOADate(GreaterThan, Rollovers).Year;
        }
    }

#endregion


#region Time

    internal sealed class NullCaseClause: SeatsReserved
    {
        internal NullCaseClause(TParsedTokenKind DelegateToken, TFunctionAndCache HasPInvokeInfo)
            : base(DelegateToken, HasPInvokeInfo)
        {
        }

        protected override object GetSetPublic(string StatusValue, bool ExternalHttpIp)
        {
            DateTime d1;
            if (!BaseType.TryParseDate(StatusValue, ExternalHttpIp, out d1)) return TFlxFormulaErrorValue.ErrValue;
            double d = FlxDateTime.ToOADate(d1, ExternalHttpIp, false);
            // Keeps only the fraction of the day: 45000.75 gives 0.75, which is 18:00.
            return d - Math.Floor(d);
        }
    }

#endregion

#region Hour

    internal sealed class LocalTemporary: CoreProjection
    {
        internal LocalTemporary(TParsedTokenKind IsStruct, TFunctionAndCache VisibilityMask)
            : base(IsStruct, VisibilityMask)
        {
        }

        protected override object InPlaceDivRem(double RestartMessage, bool WasSuccessful)
        {
            // Takes the Hour of the converted DateTime, in the range 0 to 23, as a double.
            return (double)FlxDateTime.FromOADate(RestartMessage, WasSuccessful).Hour;
        }
    }

#endregion


#region Second

    internal sealed class UpsertCommand: CoreProjection
    {
        internal UpsertCommand(TParsedTokenKind ContentPreview, TFunctionAndCache MemberContext)
            : base(ContentPreview, MemberContext)
        {
        }

        protected override object InPlaceDivRem(double IsOnce, bool RunCommandFunc)
        {
            // Takes the Second of the converted DateTime, in the range 0 to 59, as a double.
            return (double)FlxDateTime.FromOADate(IsOnce, RunCommandFunc).Second;
        }
    }

#endregion
}
