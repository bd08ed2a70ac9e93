/*
 * Declares report-side contracts, enums and one struct. One interface exposes two read-only
 * integer properties and the other looks up a CustomLanguage by string. Eight of the nine enums
 * start at 0.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    #region Interfaces
    internal interface MefHelper
    {
        int Bootstrapper { get; }
        int IsInt32 { get; }
    }

    internal interface MemberRefTable
    {
        CustomLanguage FindBundle(string ClientType);
    }
    #endregion

    #region Enums
    internal enum CreateBug
    {
        OffStart = 0,
        SpriteList = 1,
        HasSecurity = 2,
    }

    internal enum MyRequestModel
    {
        PostButton = 0,
        ResolveCache = 1,
        MetricsName = 2,
        LanguageRow = 3,
    }

    /// <summary>
    /// Both members are negative and neither is zero, so default(ParentClass) is 0, a value with no
    /// name here.
    /// </summary>
    internal enum ParentClass
    {
        KeepCommit = -1,
        StateAcquired = -2,
    }

    internal enum ProcessRunner
    {
        TestEvent = 0,
        BusEvents = 1,
        Minfos = 2,
        BlobStorage = 3,
        FormPost = 4,
    }

    internal enum PromptTextBox
    {
        TopMargin = 0,
        CacheLock = 1,
        UserCallback = 2,
    }

    internal enum SimpleObjectC
    {
        SetMethod = 0,
        OctalInteger = 1,
        ResultSet = 2,
    }

    internal enum StopReader
    {
        FileContents = 0,
        DateFormats = 1,
        Abandon = 2,
    }

    internal enum Summary1
    {
        PriorityField = 0,
        Occurs = 1,
        EventKind = 2,
        InEmacs = 3,
    }

    internal enum TintFunction
    {
        ColEnd = 0,
        FnDo11 = 1,
        Spinner = 2,
        TestModelXml = 3,
    }
    #endregion

    #region Structs
    /// <summary>
    /// In a default instance the string field is null, not empty.
    /// </summary>
    internal struct TextAnchorTree
    {
        public string InnerList;
        public GetFreshStats TfPos2;
        public TOneCellValue SiteUrl;
    }
    #endregion
}
