/*
 * Concrete token that only forwards its kind, function data and integer to CreateBundles.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class MyIdSerializer : CreateBundles
    {
        internal MyIdSerializer(TParsedTokenKind RequestedSeats, TFunctionAndCache Editing, int MasterKey) : base(RequestedSeats, Editing, MasterKey) { }
    }
}
