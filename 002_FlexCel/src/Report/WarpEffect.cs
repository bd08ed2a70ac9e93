/*
 * Maps names to UpdateMessage values, matching ordinally and ignoring case. FixtureSetup returns
 * the entry for a name and throws ErrInvalidFormat with that name when it is absent.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal sealed class WarpEffect : Dictionary<string, UpdateMessage>
    {
        public WarpEffect()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public UpdateMessage FixtureSetup(string Signum)
        {
            UpdateMessage Target;
            if (!this.TryGetValue(Signum, out Target))
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, Signum);
            return Target;
        }
    }
}
#pragma warning restore 1591
