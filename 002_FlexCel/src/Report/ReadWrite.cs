/*
 * Three-case enum; FilterTextBox, the first case, is 0 and the default.
 */
namespace FlexCel.Report
{
#pragma warning disable 436
    internal enum ReadWrite
    {
        FilterTextBox,
        
        ArgLocals,
        
        AsyncMoveNext,
    }
#pragma warning restore 436
}
