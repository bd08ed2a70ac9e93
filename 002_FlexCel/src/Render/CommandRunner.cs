using System.Drawing;
using FlexCel.Core;
#if (MONOTOUCH)
using Font = MonoTouch.UIKit.UIFont;
using PointF = MonoTouch.CoreGraphics.PointF;
using RectangleF = MonoTouch.CoreGraphics.RectangleF;
using Color = MonoTouch.UIKit.UIColor;
#else
using Font = System.Drawing.Font;
using Color = System.Drawing.Color;
#endif

namespace FlexCel.Render
{
    enum CommandRunner
    {
        RsaSha1 = 0,
        FnDo8 = 53,
        MinValue = 55,
        ParentBundle = 258,
        Sha1Secret2 = 259,
        HasSemantics = 260,
        Revision = 261,
        CryptoPassword = 262,
        ContextMock1 = 263,
        BadXri = 264,
        JsonData2 = 295,
        ResolveResults = 313,
        Mode32 = 322,
        Connector = 329,
        ClsCompliant = 513,
        MdAssem = 521,
        Processors = 529,
        Terminate = 531,
        Minfos = 532,

        StartValue = 544,
        OriginalValue = 552,
        NestedMask = 561,
        PostValue = 564,

        OkButton = 804,
        DefaultHost = 805,

        MethodCount = 522,
        SetterRole = 523,
        TextViews = 524,
        InXmlTag = 525,
        TickPending = 526,
        DocA2 = 527,
        
        RemovePrefix = 1040,
        TimeHours = 1042,
        Statement = 1045,
        TooBusy = 1046,
        IsDragging = 1048,
        FnDo16 = 1049,
       
        VaryByType = 1065,

        LockObject = 1078,

        CharBuffer = 1313,
        JumpListRaw = 1336,

        WrapIfTooLong = 1352,

        PageWrite = 1051,
        InnerFactory = 1055,
        GetCompletions = 1564,
        Label6 = 1565,
        TcpPortCmd = 30,
        GridFS = 2074, 
        Paths = 2851,
        RetryButton = 1574,
        DarkColor = 298,
        AutoMaps = 299,
        HighAscii = 300,
        ObjectType = 301,
        RxNull = 302,
        ProcId = 2071,
        MetadataHeader = 2096,
        Consumers = 2338,
        RandomPart = 2610,
        IMUsed = 3379,
        NameField = 2368,
        Scales = 2881, 
        InvalidClient = 3907,

        UsFill = 496,

        Painting = 247, 
        SIZEOF = 505,

        ReuseSlot = 762,
        BoolObjN = 763,
        Company = 764,
        HeaderProperty = 1791,
    }
}
