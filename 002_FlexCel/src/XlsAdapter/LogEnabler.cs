/*
 * Declares LogEnabler, three codes numbered 0 to 2, and imports FlexCel.Core.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal enum LogEnabler
    {
        WithSuffix = 0,
        GuidString = 1,
        CombineMode = 2
    }
}
