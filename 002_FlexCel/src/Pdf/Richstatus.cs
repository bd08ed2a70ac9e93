/*
 * Defines ushort flags: five single bits from 1 to 16 in the low byte, and ExecutionDelay covering
 * the whole high byte as 0xFF00.
 */
using System;

namespace FlexCel.Pdf
{
    [Flags]
    internal enum Richstatus : ushort
    {
        /// <summary>
        /// Because it is 0, Change is the no-flags value, and HasFlag(Change) returns true for any
        /// value.
        /// </summary>
        Change = 0,
        AuthProvider = 1,
        RetryNoSubject = 2,
        CurrentMembers = 4,
        FlagOn = 8,
        LanguageRow = 16,
        ExecutionDelay = 0xFF00
    }
}
