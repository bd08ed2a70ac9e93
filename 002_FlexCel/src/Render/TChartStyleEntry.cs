/*
 * Keys that TChartStyleDefaults.TableEntry turns chart elements into for the TChartStyleTables
 * lookups; the values run from 0 to 18 without gaps.
 */
namespace FlexCel.Render
{
    internal enum TChartStyleEntry
    {
        Install = 0,
        IsDeleted = 1,
        SystemAssembly = 2,
        Destructor = 3,
        IsVirtual = 4,
        Synchronize = 5,
        Oauth2Version = 6,
        IsStruct = 7,
        ScrollViewer = 8,
        NegPattern = 9,
        SkillMode = 10,
        StrictMode = 11,
        SummaryTypes = 12,
        GoChain = 13,
        OutputType = 14,
        LastLogFile = 15,
        ResolveLinkTo = 16,
        Parmcount = 17,
        /// <summary>
        /// TableEntry also returns this for any element it does not list.
        /// </summary>
        DefaultTarget = 18,
    }
}
