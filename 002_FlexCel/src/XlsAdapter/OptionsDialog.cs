/*
 * Groups a StringOperator and a Secret, each created with the object and never replaced.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal class OptionsDialog
    {
        internal readonly StringOperator DeltaLineEnd = new StringOperator();
        internal readonly Secret Conversions = new Secret();
    }
}
