/*
 * A cell-value node that holds one string and always reports it as a String value. It fixes
 * RawValues at 516 and ExecuteAfter at 4. BuildAnyQuery and FindTool are not supported and raise
 * an internal error.
 */
using System;
using System.Data.SqlTypes;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal sealed class HolderClass(string SomeBoolean) : DatabaseSchema
{
    private readonly string HttpUserAgent = SomeBoolean;

    internal override int RawValues => 516;

    internal override byte ExecuteAfter()
    {
        return 4;
    }

    internal override object MoveOffsetTo(ULongConstant InvalidEmail, ref Histogram BreakAfter)
    {
        return HttpUserAgent;
    }

    internal override double IdForCall(out TCellType RogueProperty, out TFlxFormulaErrorValue CanSeek)
    {
        RogueProperty = TCellType.String;
        // The error value is set to byte.MaxValue cast to TFlxFormulaErrorValue.
        CanSeek = (TFlxFormulaErrorValue)byte.MaxValue;
        // Returns 1 for a non-empty string and 0 for a null or empty one.
        return !string.IsNullOrEmpty(HttpUserAgent) ? 1 : 0;
    }

    internal override void BuildAnyQuery(Router3 KeyToken, int RelativePath, ChildPrivate Durable, MvcApplication AStringArray)
    {
        // Any call to this method raises ErrInternal.
        FlxMessages.ThrowException(FlxErr.ErrInternal);
    }

    internal override void FindTool(JReMatcher EndCharacters, CompletionData ExternalTcpIp, int BTreeLocations)
    {
        FlxMessages.ThrowException(FlxErr.ErrInternal);
    }
}
