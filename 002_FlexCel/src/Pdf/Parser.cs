/*
 * Defines single-bit flags from 1 to 128, plus Position2 as 0, so any combination fits in the low
 * byte; Users | CbParams, for example, is 10.
 */
using System;

namespace FlexCel.Pdf
{
    [Flags]
    internal enum Parser : int
    {
        Position2 = 0,
        ErrMsgFormat = 1, 
        Users = 2,
        NoNewTimeRetry = 4,
        CbParams = 8,
        EndTime = 16,
        SButton = 32,
        BackendError = 64,
        HiRange = 128,
    }
}
