/*
 * Declares an internal enum of eight named constants with explicit consecutive values from 0 to 7;
 * no behavior is attached.
 */
using FlexCel.XlsAdapter;
using FlexCel.Core;

#region Uses
using Color = System.Drawing.Color;
#endregion

namespace FlexCel.Core
{
    internal enum HeightTree
    {
        FakeControl = 0, 
        SortedEdges = 1,
        StringObj = 2, 
        DefaultLines = 3, 
        ExceptionType = 4, 
        InvalidSecond = 5, 
        RightShiftRole = 6, 
        Radius = 7, 
    }
}
