/*
 * Adapter codes where SectThunk is 0, values 1 to 3 are skipped, and Epochs onward count up from
 * ErrorSource's 4.
 */
namespace FlexCel.XlsAdapter
{
    internal enum Base64Encoder
    {
        SectThunk,
        ErrorSource = 4,
        Epochs,
        SumFlushDelay,
        Setters,
        PageSize,
        ProfilingOff,
        Overrides,
        InstanceOnly,
        ImportRole,
        ContrastEffect,
        ContentControl,
        AfterInsertion,
        FtCreationTime,
        InvertEffect,
        LogicAnd,
        MetaReadRoles,
        StartColor,
        /// <summary>
        /// StartColor implicitly reaches 20, so 0x15, which is 21, matches the next implicit value.
        /// </summary>
        MatchIndex = 0x15,
    }
}
