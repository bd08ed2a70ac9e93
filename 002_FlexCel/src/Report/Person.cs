/*
 * Three named values, numbered 0 through 2 by default.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal enum Person
    {
        NodeStartIndex,
        Attachment,
        CopyId,
    }
}
