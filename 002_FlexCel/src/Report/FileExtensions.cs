/*
 * Declares an internal enum of four constants with explicit values 0 to 3, starting at
 * GetProperty.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using FlexCel.XlsAdapter;

#region Uses
using Color = System.Drawing.Color;
using FlexCel.Report;
#endregion

namespace FlexCel.Report
{
    internal enum FileExtensions
    {
        GetProperty = 0, StartColumnKey = 1, EventPosition = 2,
        ColumnIntProp2 = 3,
    }

}
