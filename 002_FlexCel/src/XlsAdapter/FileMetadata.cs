/*
 * Plain container of references shared by the records of one file; records read and write its
 * fields directly, as PersonWrapper does with NormalizedPath.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class FileMetadata
    {
        internal int FinishedTokenQ;

#region Interesting State
        [Borrower]
        internal ConfigLog Lexeme;
        [Borrower]
        internal Consts PipelineItems;

        [Borrower]
        internal PersonWrapper NormalizedPath;
        internal TimeZoneUtil CreateIndexes;
        internal WindowsLive AutoSend;
        internal LoggingFeature BufferPool;




        internal SubItem Conditionals;
        internal GENERICINST Preprompting;
        internal YieldReturn MathContextVar;
#endregion

        /// <summary>
        /// Leaves every reference null and FinishedTokenQ at 0.
        /// </summary>
        internal FileMetadata()
        { }

        /// <summary>
        /// Parameter order differs from field order: Macro2 goes to MathContextVar, and managed,
        /// passed last, goes to Preprompting.
        /// </summary>
        internal FileMetadata(int matchBits, ConfigLog TestPanner, Consts Devices, PersonWrapper DenyCounter, TimeZoneUtil lastPriority, WindowsLive OSBits, LoggingFeature ConnectionState, SubItem m_hProcess, YieldReturn Macro2, GENERICINST managed)
        {
            FinishedTokenQ = matchBits;
            Lexeme = TestPanner;
            PipelineItems = Devices;
            NormalizedPath = DenyCounter;
            CreateIndexes = lastPriority;
            AutoSend = OSBits;
            BufferPool = ConnectionState;
            Conditionals = m_hProcess;
            Preprompting = managed;
            MathContextVar = Macro2;
        }
    }
}
