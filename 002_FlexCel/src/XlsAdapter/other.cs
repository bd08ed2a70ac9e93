/*
 * Declares spreadsheet-adapter types: an interface with two void methods that each take an integer
 * alongside other objects, twelve zero-based contiguous enums, one struct that groups three
 * strings with an attribute array, and a class of string constants in GUID text form. The constant
 * values are substituted into their uses at compile time.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region Interfaces
    internal interface Authorize2
    {
        /// <summary>
        /// This method returns nothing, so any result has to come back through the objects passed
        /// in or through the implementer's own state.
        /// </summary>
        void GetFragment(PragmaCmd Optimisation, OutlineData RequiredList, int NumberOfHits);
        void TraverseChunk(MatcherHelpers LanguageParser, int IndexHint, AFnImpl RequestEmail);
    }
    #endregion

    #region Enums
    internal enum BSomethingDoer
    {
        IlStart = 0,
        CastConverters = 1,
    }

    internal enum ChromeManager
    {
        ClusterDnsCmd = 0,
        DetailColumn = 1,
        EnabledToRun = 2,
        ErrorHandler = 3,
        Longitude = 4,
    }

    internal enum HomeAddress
    {
        NumberOrders = 0,
        Orbital = 1,
        Mocks = 2,
        UpperBound = 3,
        VariableB = 4,
    }

    internal enum HomeViewModel
    {
        IsDoubleColon = 0,
        TripleDot = 1,
        ChunkUpper = 2,
        IsJson = 3,
        LabelInputHist = 4,
    }

    internal enum HostName
    {
        TrueOrFalse = 0,
        OriginalChild = 1,
    }

    internal enum JArray
    {
        BlockElement = 0,
        Router = 1,
        KEYWORD = 2,
    }

    internal enum JTokenReader
    {
        Resolving = 0,
        CryptoConfig = 1,
    }

    internal enum MotionBlurData
    {
        RuleBuilder = 0,
        Flags = 1,
        MissingType = 2,
        JsonTemplate = 3,
        NicknameRow = 4,
        HorizJoins = 5,
    }

    internal enum SeatsReserved
    {
        ResultSegment = 0,
        LastCallNum = 1,
        GenericRead = 2,
        LoggerCache = 3,
    }

    internal enum SomeResource
    {
        RunningTime = 0,
        PipeConnected = 1,
        LatestTask = 2,
        NewBsonInt32 = 3,
        TopLevel = 4,
        PythonLegacy = 5,
        FindNearbyUrl = 6,
    }

    internal enum SortedTable
    {
        CompensateId = 0,
        DisabledState = 1,
        ToAppend = 2,
    }

    internal enum TraceLogger
    {
        OriginalSize = 0,
        Conversions = 1,
    }
    #endregion

    #region Structs
    /// <summary>
    /// In a default instance all four fields are null, and copies of the struct share the same
    /// TXlsxAttribute array.
    /// </summary>
    internal struct ChainSearch
    {
        internal string RBracket;
        internal string BackendError;
        internal string DelegateTypes;
        internal TXlsxAttribute[] ParamTypes;
    }
    #endregion

    #region Constants
    /// <summary>
    /// Each constant is a braced GUID string with 8-4-4-4-12 hex digits, and the letter case
    /// differs between entries. An ordinal string comparison with text in another case fails,
    /// whereas Guid.Parse accepts either case.
    /// </summary>
    internal static class ShortConstant
    {
        public const string ReuseSlot = "{876F7934-8845-4945-9796-88D515C7AA90}";
        public const string ScriptPacks = "{BBE1A952-AA13-448e-AADC-164F8A28A991}";
        public const string KvpType = "{79F54976-1DA5-4618-B147-ACDE4B953A38}";
        /// <summary>
        /// This value differs from KvpType only in the first character of the last group (4 against
        /// A), so the two are easy to confuse when edited.
        /// </summary>
        public const string Envelope = "{79F54976-1DA5-4618-B147-4CDE4B953A38}";
        public const string CompletedDel = "{841E416B-1EF1-43b6-AB56-02D37102CBD5}";
        public const string TypeHash = "{983426D0-5260-488c-9760-48F4B6AC55F4}";
        public const string Completed = "{A2CB5862-8E78-49c6-8D9D-AF26E26ADB89}";
        public const string TypeNormalizer = "{D0CA8CA8-9F24-4464-BF8E-62219DCF47F9}";
        public const string FromIdProperty = "{46BE6895-7355-4a93-B00E-2C351335B9C9}";
        public const string Signal = "{CCE6A557-97BC-4b89-ADB6-D9C93CAAB3DF}";
        public const string KeyboardMap = "{A8765BA9-456A-4dab-B4F3-ACF838C121DE}";
        public const string OptionTypeRole = "{3A4CF648-6AED-40f4-86FF-DC5316D8AED3}";
        public const string RequestMinimum = "{7E03D99C-DC04-49d9-9315-930204A7B6E9}";
        public const string AllExpressions = "{78C0D931-6437-407d-A8EE-F0AAD7539E65}";
        public const string RoundingMode = "{B025F937-C7B1-47D3-B67F-A62EFF666E3E}";
        public const string ProxyModule = "{05C60535-1F16-4FD2-B633-F4F36F0B64E0}";
        public const string IsKeywordRole = "{53640926-AAD7-44D8-BBD7-CCE9431645EC}";
        public const string ResolvedEvent = "{84589F7E-364E-4C9E-8A38-B11213B215E9}";
        public const string TheName = "{909E8E84-426E-40DD-AFC4-6F175D3DCCD1}";
        public const string ChatManage = "{91240B29-F687-4F45-9708-019B960494DF}";
        public const string ILanguage = "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}";
        public const string InputBus = "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}";
        public const string SubKey = "{02D57815-91ED-43cb-92C2-25804820EDAC}";
    }
    #endregion
}
