/*
 * Declares small render enums with no explicit values, so each member is numbered from 0 in
 * declaration order and default(T) equals the first member.
 */
namespace FlexCel.Render
{
    internal enum CaseLabel
    {
        FSignaler,
        MonitorExit,
        LineNode,
        CompactKey,
    }
    /// <summary>
    /// PreJitGrant is the only member, so it is 0, the same as the type's default value.
    /// </summary>
    internal enum CodeWriter { PreJitGrant }
    internal enum EndsWithSlash
    {
        TypeInference2,
        Handler,
        ResetContent,
        TheProperties,
    }
    internal enum GenericClass
    {
        CalgMD5,
        ProjectImports,
        AddressTaken,
    }
    internal enum GetPath{SmallPrimes,Invoking,LerpColors}

    /// <summary>
    /// The twelve members run from DataSet at 0 to EventId at 11.
    /// </summary>
    internal enum JEnumerable
    {
        DataSet,
        BeginColumn,
        Cres3,
        Change,
        StatePlayback,
        TargetType,
        Symwriter,
        TmpComment,
        QueryParam,
        Initialized,
        CurToken,
        EventId,
    }
    /// <summary>
    /// TheSource, the last of five, is 4.
    /// </summary>
    internal enum JsonScanner
    {
        NonSmoke,
        PositionInFile,
        NumLdloca,
        FieldMapped,
        TheSource
    }
    /// <summary>
    /// The seven members run from MdAssem at 0 to ThirdEventId at 6.
    /// </summary>
    internal enum PaintBrush 
    {
        MdAssem,
        VerifierBox,
        RootUsingScope, 
        XmlEndInlineVB,
        MockFactory,
        DataFlowTasks,
        ThirdEventId
    }
    internal enum ParamTable{NumSizes,TxtUsername,EnumeratorCtor}
    internal enum Person
    {
        MidpointsDepth,
        Serializer,
        Doubleclick,
        Variant11,
        HourOfDay0,
        DetailsString,
    }
    internal enum PragmaCmd
    {
        IncludeRoot,
        RequestTimeout,
        BasicTagger
    }
    internal enum SpecificReader{ExactArity,Synch,TokenizeOnly}
    /// <summary>
    /// Group, the last of five, is 4.
    /// </summary>
    internal enum TryFinally{Hseparator3,Super,CurveG,Scrollable,Group}
    internal enum XshdSpan{Right,CustomId,IsUnhandled,FullName}
}
