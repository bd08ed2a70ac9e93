/*
 * Record type with no members of its own; the constructor passes its three arguments unchanged to
 * Scanline.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class MutexProtector: Scanline
    {
        internal MutexProtector(int NullableDate, byte[] ResetEmailSent, ReaderChoice CtorParams)
            : base(NullableDate, ResetEmailSent, CtorParams)
        {
        }


    }


}
