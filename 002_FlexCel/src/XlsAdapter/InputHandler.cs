/*
 * Writes a numeric value to a stream through BinderKiller.GivenBundle, tagged with
 * FakeWriterNode.SeqRange2.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class InputHandler : BinderKiller
	{
        internal static void FindAllAs(OemSymbol AStream, double NumImageBytes)
        {
            BinderKiller.GivenBundle(FakeWriterNode.SeqRange2, AStream, NumImageBytes);
        }
    }
}
