/*
 * Names six consecutive integer values, 0 to 5; the using directives it imports are not needed by
 * the enum itself.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal enum CommandScript
    {
        LayoutHeight = 0,
        Fetcher = 1,
        FixedText = 2,
        MoveForward = 3,
        MethodType = 4,
        Detector = 5
    }
}
