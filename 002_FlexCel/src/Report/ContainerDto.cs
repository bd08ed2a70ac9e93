/*
 * Internal enumeration of four members, numbered 0 to 3 by default.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal enum ContainerDto
    {
HTRIGHT, MetadataHeader, ColumnCode, MaxConstraint
    }
}
