/*
 * Four-member render enumeration with consecutive values from zero to three.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal enum KayakRegistry
    {
        Acquire = 0,
        PhoneNumber = 1,
        Applicables = 2,
        BlockedJobs = 3,
    }
}
