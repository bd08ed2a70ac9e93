#if MONOTOUCH
using FlexCel.Render3;
#elif (WPF)
using FlexCel.XpsAdapter;
#else
using FlexCel.XlsAdapter;
#endif

namespace FlexCel.Render
{
    using FlexCel.Core;

    internal interface AlbumCase
    {
        TUIRectangle SaveToFile( TXlsCellRange IsEmbeded, TUIRectangle StartOffset, TClientAnchor IsEndTag );
        void ShouldHave(int  HasBody,  int String3, IntConstant NewListName, DoublePoint ResourceFiles, ref TUIRectangle FormattingType, ref TUIRectangle EndRegexType );
    }
}

namespace FlexCel.Report
{
    using FlexCel.Core;

    internal enum ScriptState { OldLineCount, XmlSerializer, StateReadOnly }

    internal interface SpriteImages
    {
        FooBase GetDirective(string Threads); 
    }
}

namespace FlexCel.XlsAdapter
{
    using FlexCel.Core;

    internal interface FoldingManager
    {
        void MakeJsonPost(RestfulService Website, XmlResponse TimeoutDefault, int HasConstraints);
        void TestGreenInfo(DefaultModel OpenFailed, int TextViewState, LinearStraight ProductName);
    }

}

namespace FlexCel.Render
{
    internal enum Override {  ElseIf,VersionField,LBracket,OnNext,Markers,ContactsCreate };
}

namespace FlexCel.Render
{
    internal enum LeafNestType { Label1};
}

namespace FlexCel.Render
{
    internal enum SelectorButton {RemoveFirst, VerboseLogging, SelectClause, BoolPrimitiveN };
}

namespace FlexCel.Render
{
    internal enum CompileSass { ValidData, HexFloat, Constant, Readonly};
}

namespace FlexCel.Render
{
    internal enum SimpleMessage {NotSpecified, KeptRecords, NormalModeImpl, EventReaderId, Entities };
}

namespace FlexCel.Render
{
    internal enum MappingEngine { FHotPatch, TypeOf, EpochManager, PriorityClass };
}

namespace FlexCel.Render
{
    internal enum FileUtils {SWithMeta, Registrations, MessageNumber};
}

namespace FlexCel.Render
{
    internal enum FilterResult { Finance, Exclamation, NotSerialized, RPRealmUri, InitialStart, Origin, Buckets, DbMutex, InsertUtil, Abandon, DummyThis, NancyAssembly};
}
