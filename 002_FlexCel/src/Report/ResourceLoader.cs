/*
 * Holds the offsets entities add to stored coordinates: EmptyDefaults for rows and StreamVersion
 * for columns, plus the extra shifts IssueDate and FakeDnsEntries applied past the thresholds
 * UnprotectThunk and ConfigsDescr.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    #region ResourceLoader
    internal class ResourceLoader
    {
        internal int EmptyDefaults;
        internal int StreamVersion;
        internal int IssueDate;
        internal int FakeDnsEntries;
        internal int UnprotectThunk;
        internal int ConfigsDescr;

        internal ResourceLoader(int CreationTime, int IsShutdown, int SpaceId, int TargetKeyword, int PurgingStorage, int IsBsonMaxKey)
        {
            EmptyDefaults = CreationTime;
            StreamVersion = IsShutdown;
            IssueDate = SpaceId;
            FakeDnsEntries = TargetKeyword;
            UnprotectThunk = PurgingStorage;
            ConfigsDescr = IsBsonMaxKey;
        }
    }
    #endregion

}
