/*
 * Uses the ModuleSecurity argument selection with its flag fixed to true, so each EvalState is
 * built with true.
 */
#region

using FlexCel.Report;
// ReSharper disable RedundantUsingDirective
using System.IO.Compression;
// ReSharper restore RedundantUsingDirective

#endregion

namespace FlexCel.Core
{
    internal sealed class OneSettings : ModuleSecurity
    {

        internal OneSettings(TParsedTokenKind askToLocate, TFunctionAndCache ActualData)
            : base(true, askToLocate, ActualData)
        {
        }

    }
}
