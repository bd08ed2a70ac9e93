/*
 * Declares FlexCel.Report enumerations, the LeafOEM field struct and two interfaces, with no
 * implementations. ToolBarImage maps a string to a RuntimeOS through MinusKey2, and XrdElement
 * exposes two read-only int properties. CommonSteps places two members far above its zero-based
 * run, and RouteDialog uses only negative values.
 */
using System.Drawing;
using System.Drawing.Imaging;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
    /// <summary>
    /// Declared out of numeric order. ParamCount 0, ChildNodes 1, HotelTypeName 2, Segments 3,
    /// IdentitySym 4 and SegCod 5 form a run, while FHasSetJmp 1000 and AddToDo 1001 stand apart
    /// from it.
    /// </summary>
    internal enum CommonSteps : int
    {
        FHasSetJmp = 1000,
        HotelTypeName = 2,
        IdentitySym = 4,
        Segments = 3,
        SegCod = 5,
        ParamCount = 0,
        ChildNodes = 1,
        AddToDo = 1001,
    }
    internal enum ErrorDialog : int
    {
        MainWindow = 0,
        TheArguments = 1,
        Completed = 2,
    }
    internal enum HostBuilder : int
    {
        PtMaxPosition = 0,
        CheckStates = 1,
        SectionName = 2,
    }
    internal enum InstanceOption : int
    {
        ScopedQueue = 0,
        Linear = 1,
        Participants = 2,
    }
    internal struct LeafOEM
    {
        public string AddToCatalog;
        public NamespaceEntry DocumentType;
        public TOneCellValue MsgAddEvent;
    }
    internal enum Purchase : int
    {
        HttpImageShown = 0,
        NlogAssembly = 1,
        PRIVATE = 2,
        MaxChunksCount = 3,
    }
    /// <summary>
    /// Both members are negative, so default(RouteDialog) is 0 and matches neither of them.
    /// </summary>
    internal enum RouteDialog : int
    {
        TokenSource = -1,
        Ranges = -2,
    }
    internal enum SparkleGit : int
    {
        ToTest = 0,
        ViewData = 1,
        UShort = 2,
        ValueComparer = 3,
    }
    internal interface ToolBarImage
    {
        RuntimeOS MinusKey2(string QueryUrl);
    }
    internal enum TypeSpecTable : int
    {
        CatchBlockRole = 0,
        Inherited = 1,
        HasPredicate = 2,
        Engine = 3,
        Bitmap = 4,
    }
    internal enum UserBlendOp : int
    {
        HorzPadding = 0,
        ColonRole = 1,
        LogsDefault = 2,
        AtomServiceDoc = 3,
    }
    internal interface XrdElement
    {
        /// <summary>
        /// Both properties are get-only in the interface, so an implementer is free to omit
        /// setters.
        /// </summary>
        int MergeLayerDown { get; }
        int FilterChain { get; }
    }
    internal enum Yammer : int
    {
        PftPositive = 0,
        Creating = 1,
        EndEventNumber = 2,
        Oauth2ScopeBox = 3,
    }
}
