/*
 * Provides small stacks and value holders used while evaluating formulas. TextAlignment and
 * NodeSeq are push/pop stacks of strings and of SourceWithList records. TypePattern stacks frames
 * of name/value pairs and looks names up from the newest frame outward. TEvalState carries one of
 * these frames stacks along with its flags. ScriptBundle prepares a token list once when it is
 * constructed and evaluates it later on demand. The remaining types hold the cell context of an
 * evaluation or define value equality, ordering and case-insensitive key comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace FlexCel.Core;

#pragma warning disable CA1812
/// <summary>
/// A string stack backed by a List, with the end of the list as the top. InKeyword is the depth and
/// VisitSubquery tells whether at least the given number of entries are present.
/// </summary>
internal class TextAlignment
{
    private readonly List<string> CbThunk;
    public TextAlignment()
    {
        CbThunk = new List<string>();
    }
    public int InKeyword {
        get
        {
            return CbThunk.Count;
        }
    }
    public bool VisitSubquery(int Defaults)
    {
        return CbThunk.Count >= Defaults;
    }
    /// <summary>
    /// Pushes onto the top. It is virtual so a subclass can reset its own state on every push.
    /// </summary>
    public virtual void GetUsername(string Values5)
    {
        CbThunk.Add(Values5);
    }
    /// <summary>
    /// Removes and returns the top entry. On an empty stack the index -1 makes List throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public string WordBoundary2()
    {
        string lastString = CbThunk[CbThunk.Count - 1];
        CbThunk.RemoveAt(CbThunk.Count - 1);
        return lastString;
    }
    public string InitClass()
    {
        // Reads the top entry without removing it.
        return CbThunk[CbThunk.Count - 1];
    }
    /// <summary>
    /// Indexes from the bottom, so index 0 is the earliest entry still present.
    /// </summary>
    public string RegexRange(int FormName)
    {
        return CbThunk[FormName];
    }
    /// <summary>
    /// Drops the top FAILED entries, and zero or a negative count does nothing. For example, with 5
    /// entries and FAILED = 2, RemoveRange(3, 2) removes indices 3 and 4. A count larger than the
    /// depth makes RemoveRange throw.
    /// </summary>
    public void AbortCopyImpl(int FAILED)
    {
        if (FAILED <= 0)
        {
            return;
        }
        CbThunk.RemoveRange(CbThunk.Count - FAILED, FAILED);
    }
}
#pragma warning restore CA1812
#pragma warning disable CA1812
/// <summary>
/// Its three string fields are set back to empty on every push, so values assigned after one push
/// do not remain after the next.
/// </summary>
internal class MemberCore : TextAlignment
{
    public string MaxBlockNumber;
    public string TypeInference2;
    public string AssemblyTitle;
    public MemberCore()
    {
        MaxBlockNumber = "";
        TypeInference2 = "";
        AssemblyTitle = "";
    }
    public override void GetUsername(string CurrentProcess)
    {
        base.GetUsername(CurrentProcess);
        MaxBlockNumber = "";
        TypeInference2 = "";
        AssemblyTitle = "";
    }
}
#pragma warning restore CA1812
/// <summary>
/// An immutable record of two bytes and two ConferenceDao values. NLogLogger is the default with
/// both bytes zero, CodeGen and SourceId.
/// </summary>
internal struct SourceWithList
{
    public readonly byte DefaultAccept;
    public readonly ConferenceDao ArrowRole;
    public readonly byte BoundElement;
    public readonly ConferenceDao IconSupported;
    public SourceWithList(byte IsCompiling, ConferenceDao SmallInteger, byte IsShiftMasked, ConferenceDao DefaultPoint)
    {
        DefaultAccept = IsCompiling;
        ArrowRole = SmallInteger;
        BoundElement = IsShiftMasked;
        IconSupported = DefaultPoint;
    }
    public static SourceWithList NLogLogger = new SourceWithList(0, ConferenceDao.CodeGen, 0, ConferenceDao.SourceId);
}
#pragma warning disable CA1812
/// <summary>
/// A stack of SourceWithList records. IsPrimary gives the depth and TestPrimaryKey checks for a
/// minimum depth.
/// </summary>
internal class NodeSeq
{
    private readonly Stack<SourceWithList> EntityType;
    public NodeSeq()
    {
        EntityType = new Stack<SourceWithList>();
    }
    public int IsPrimary {
        get
        {
            return EntityType.Count;
        }
    }
    public bool TestPrimaryKey(int ArgTypes)
    {
        return EntityType.Count >= ArgTypes;
    }
    public virtual void GetImageUrl(SourceWithList PossiblyEmpty)
    {
        EntityType.Push(PossiblyEmpty);
    }
    public SourceWithList SkipsComments()
    {
        return EntityType.Pop();
    }
    /// <summary>
    /// When the top record has a nonzero byte, it is replaced by one that keeps both bytes but
    /// resets its ConferenceDao values to CodeGen and SourceId. A record with both bytes zero is
    /// left as it is. The fields are readonly, so the change needs a pop and a push, and Peek on an
    /// empty stack throws InvalidOperationException.
    /// </summary>
    internal void RemoveJob()
    {
        SourceWithList refLast = EntityType.Peek();
        if (refLast.BoundElement > 0 || refLast.DefaultAccept > 0)
        {
            EntityType.Pop();
            EntityType.Push(new SourceWithList(refLast.DefaultAccept, ConferenceDao.CodeGen, refLast.BoundElement, ConferenceDao.SourceId));
        }
    }
}
#pragma warning restore CA1812
/// <summary>
/// Holds the workbook, sheet and the integer positions an evaluation runs with, along with a cached
/// copy of the workbook's 1904 date setting.
/// </summary>
internal class TFormulaCellContext
{
    [Borrower]
    internal ExcelFile Workbook;
    internal int Sheet;
    internal int Emails;
    internal int TestRead;
    internal int VariableName;
    internal int AzureFederated;
    internal int MissingType;
    internal int PendingSend;
    internal int WwwForm;
    internal bool CurrentSearch;
    internal bool AccessPolicy;
    [Borrower]
    internal NewTypeContext AnchorTree;
    internal int NSpins;
    internal bool Dates1904;
    /// <summary>
    /// WwwForm always starts at 0 whatever is passed. Dates1904 is false when no workbook is given.
    /// </summary>
    internal TFormulaCellContext(ExcelFile Endpoints, int LinkedId, int Logger, int Capped, int RoleId, int AllModes, int Unacknowledged, int OptionValues, bool SpaMassage)
    {
        Workbook = Endpoints;
        Sheet = LinkedId;
        Emails = Logger;
        TestRead = Capped;
        VariableName = RoleId;
        AzureFederated = AllModes;
        MissingType = Unacknowledged;
        PendingSend = OptionValues;
        WwwForm = 0;
        CurrentSearch = SpaMassage;
        Dates1904 = Endpoints != null && Endpoints.OptionsDates1904;
    }
    /// <summary>
    /// MemberwiseClone is shallow, so the clone shares the workbook and NewTypeContext references.
    /// </summary>
    internal TFormulaCellContext XorOperator()
    {
        return (TFormulaCellContext)MemberwiseClone();
    }
    /// <summary>
    /// Forwards the report to the workbook. When there is no workbook it is silently dropped.
    /// </summary>
    internal void ListIterations(TUnsupportedFormulaErrorType SpaPackage3, string IsDoubleColon)
    {
        if (Workbook != null)
        {
            Workbook.CollectMethods(SpaPackage3, IsDoubleColon);
        }
    }
    /// <summary>
    /// Switches to another workbook and re-reads Dates1904 so the two stay consistent. Sequence
    /// must not be null, because unlike the constructor this has no null check.
    /// </summary>
    internal void GetItemById(ExcelFile Sequence)
    {
        Workbook = Sequence;
        Dates1904 = Sequence.OptionsDates1904;
    }
}
/// <summary>
/// A plain holder of a string, a value and an integer set once by the constructor.
/// </summary>
internal class ClusterInfoDto
{
    internal string DwSubBuild;
    internal object DwMinor;
    internal int MinOrbital;
    internal ClusterInfoDto(string Coefficient, object SeatName, int AdditionalKeys)
    {
        DwSubBuild = Coefficient;
        DwMinor = SeatName;
        MinOrbital = AdditionalKeys;
    }
}
/// <summary>
/// Pairs an evaluation state with an evaluation id.
/// </summary>
internal struct RootContext
{
    public TEvalState Delivered;
    public TEvaluationId Eclass;
    public RootContext(TEvalState JobDataMap, TEvaluationId EventDate)
    {
        Delivered = JobDataMap;
        Eclass = EventDate;
    }
}
/// <summary>
/// Converts its token list once, in the constructor, through the SsaBlock found at the given
/// position. ResolvePrefix then evaluates the converted list each time it is called.
/// </summary>
internal class ScriptBundle
{
    private readonly TParsedTokenList StringEmpty;
    public ScriptBundle(TParsedTokenList ConceptId, int VerifyMD5, TypePattern OpenCount)
    {
        StringEmpty = HandleJsonFunction(ConceptId, OpenCount, VerifyMD5);
    }
    /// <summary>
    /// Empty or null input produces an empty list rather than an error.
    /// </summary>
    private TParsedTokenList HandleJsonFunction(TParsedTokenList HasGetHashCode, TypePattern SeatTypeId, int DocumentHeight)
    {
        if (HasGetHashCode == null || HasGetHashCode.IsEmpty)
        {
            // A null or IsEmpty input falls back to a default TParsedTokenList instead of
            // failing.
            return new TParsedTokenList(ValidateResult.GetStringIndex<TParsedToken>());
        }
        // The list's current position is saved here and restored in the finally block, so the
        // caller's list is left where it was even when decoding throws.
        int num = HasGetHashCode.AssignTest();
        try
        {
            HasGetHashCode.FillProperties(DocumentHeight);
            // If the item at DocumentHeight is not an SsaBlock, the result is an empty list, which
            // ResolvePrefix later reports as #N/A.
            if (!(HasGetHashCode.DoDecode() is SsaBlock parseJsonDate))
            {
                return new TParsedTokenList(ValidateResult.GetStringIndex<TParsedToken>());
            }
            return new TParsedTokenList(parseJsonDate.ParseJsonDate(HasGetHashCode, SeatTypeId));
        }
        finally
        {
            HasGetHashCode.FillProperties(num);
        }
    }
    /// <summary>
    /// The value returns #N/A when Count is zero or the decoded item is not an SsaBlock. The
    /// state saved from AssignTest is put back in every case.
    /// </summary>
    public object ResolvePrefix(TFormulaCellContext IsNested, TRangeAggregator IfRange, TEvalState UseHttpPath, TEvaluationId Library)
    {
        int num = StringEmpty.AssignTest();
        try
        {
            if (StringEmpty.Count == 0)
            {
                return TFlxFormulaErrorValue.ErrNA;
            }
            StringEmpty.AddEdgeToSEL();
            if (!(StringEmpty.DoDecode() is SsaBlock ssaBlock))
            {
                return TFlxFormulaErrorValue.ErrNA;
            }
            return ssaBlock.JsonInput2(StringEmpty, IsNested, IfRange, UseHttpPath, Library);
        }
        finally
        {
            StringEmpty.FillProperties(num);
        }
    }
}
/// <summary>
/// A name/value pair. It is a mutable struct so that ScavengeChunks can set ObjectType in place
/// through the array element.
/// </summary>
internal struct GetCommand
{
    public string ObjectType;
    public object WholeBirthDate;
    public GetCommand(string ButtonToolTip, object HasWarnings)
    {
        ObjectType = ButtonToolTip;
        WholeBirthDate = HasWarnings;
    }
}
/// <summary>
/// A stack of frames, each an array of name/value pairs. NullSafeTrim pushes a frame and
/// GetSessionID pops one, so calls must pair up. Lookups search the newest frame first, so an inner
/// name hides an outer one.
/// </summary>
internal class TypePattern
{
    private readonly List<GetCommand[]> StructKeyword = new List<GetCommand[]>();
    public int HttpContext {
        get
        {
            return StructKeyword.Count;
        }
    }
    public void Route3()
    {
        StructKeyword.Clear();
    }
    /// <summary>
    /// Searches frames from newest to oldest with an ordinal case-insensitive match, and skips null
    /// frames. For example, with frames [("x",1)] then [("X",2)], looking up "x" yields 2. On a
    /// miss it returns false with TMissingArg.Instance.
    /// </summary>
    public bool SendStatsAsync(string UrlData, out object DefaultRadius)
    {
        for (int num = StructKeyword.Count - 1; num >= 0; num--)
        {
            if (StructKeyword[num] == null)
            {
                continue;
            }
            for (int i = 0; i < StructKeyword[num].Length; i++)
            {
                if (string.Equals(StructKeyword[num][i].ObjectType, UrlData, StringComparison.OrdinalIgnoreCase))
                {
                    DefaultRadius = AddPutRoute(StructKeyword[num][i].WholeBirthDate);
                    return true;
                }
            }
        }
        DefaultRadius = TMissingArg.Instance;
        return false;
    }
    /// <summary>
    /// A two-dimensional object array is copied element by element, so a caller changing the result
    /// does not change the stored value. The elements themselves are not copied, and other values
    /// are returned as they are.
    /// </summary>
    private object AddPutRoute(object SubClassMaps)
    {
        if (SubClassMaps == null)
        {
            return null;
        }
        if (SubClassMaps is object[,] array)
        {
            object[,] array2 = new object[array.GetLength(0), array.GetLength(1)];
            for (int i = 0; i < array.GetLength(0); i++)
            {
                for (int j = 0; j < array.GetLength(1); j++)
                {
                    array2[i, j] = array[i, j];
                }
            }
            return array2;
        }
        return SubClassMaps;
    }
    public void NullSafeTrim(GetCommand[] HasBeenFlushed)
    {
        StructKeyword.Add(HasBeenFlushed);
    }
    /// <summary>
    /// Converts each value of the top frame through TParsedToken.GetValidators. Any result that is
    /// a ScriptBundle becomes #VALUE!. An empty stack is reported as ErrInternal.
    /// </summary>
    [return: Alias("TFormulaValue")]
    public object[] DivideBySize(bool ViewLocator)
    {
        if (StructKeyword.Count < 1)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }
        GetCommand[] array = StructKeyword[StructKeyword.Count - 1];
        object[] array2 = new object[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            array2[i] = TParsedToken.GetValidators(array[i].WholeBirthDate, false, ViewLocator);
            if (array2[i] is ScriptBundle)
            {
                array2[i] = TFlxFormulaErrorValue.ErrValue;
            }
        }
        return array2;
    }
    /// <summary>
    /// Pops the top frame, which must exist.
    /// </summary>
    public void GetSessionID()
    {
        if (StructKeyword.Count < 1)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }
        StructKeyword.RemoveAt(StructKeyword.Count - 1);
    }
    /// <summary>
    /// Returns the number of pairs in the top frame.
    /// </summary>
    public int DefineCtor()
    {
        if (StructKeyword.Count < 1)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }
        return StructKeyword[StructKeyword.Count - 1].Length;
    }
    /// <summary>
    /// Names slot InXmlMode of the top frame, and that slot must still be unnamed (null or empty).
    /// An index past the end is tolerated only when DocumentLine is true, and then nothing is
    /// written. For example, with a frame of length 2 and index 2, it does nothing if DocumentLine
    /// is true and reports ErrInternal if it is false.
    /// </summary>
    public void ScavengeChunks(int InXmlMode, string ChunksCount, bool DocumentLine)
    {
        int num = StructKeyword.Count - 1;
        if (num < 0)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }
        if (InXmlMode < 0)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }
        if (InXmlMode >= StructKeyword[num].Length)
        {
            if (!DocumentLine)
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
        }
        else if (!string.IsNullOrEmpty(StructKeyword[num][InXmlMode].ObjectType))
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }
        else
        {
            StructKeyword[num][InXmlMode].ObjectType = ChunksCount;
        }
    }
}
/// <summary>
/// The flags, counters, addresses and cell values of one evaluation, plus its TypePattern stack.
/// </summary>
internal class TEvalState
{
    internal bool Markers;
    internal bool CurrentMembers;
    internal bool TotalCount;
    internal bool StateDef;
    internal int Events;
    internal int KnownInfo;
    internal int WrappedCommand;
    internal WorkAddress SharedCache;
    internal WorkAddress Coral;
    [Alias("TCellValue")]
    internal object AttemptResolve;
    [Alias("TCellValue")]
    internal object Textview;
    internal bool Initiated;
    public bool BusEvents;
    public bool MapDefined;
    public TypePattern VersionField = new TypePattern();
    /// <summary>
    /// Copies only the listed fields. Initiated, BusEvents and MapDefined come back false, and
    /// VersionField is a new empty TypePattern from its initializer, so name frames are not shared
    /// with the copy.
    /// </summary>
    internal TEvalState Redraw()
    {
        return new TEvalState
        {
            Markers = Markers,
            CurrentMembers = CurrentMembers,
            TotalCount = TotalCount,
            StateDef = StateDef,
            Events = Events,
            KnownInfo = KnownInfo,
            WrappedCommand = WrappedCommand,
            SharedCache = SharedCache,
            Coral = Coral,
            AttemptResolve = AttemptResolve,
            Textview = Textview
        };
    }
    /// <summary>
    /// Resets every field. VersionField is cleared in place rather than replaced, so any other
    /// holder of the same TypePattern sees it empty too.
    /// </summary>
    public void AddNamedItem()
    {
        Markers = false;
        CurrentMembers = false;
        TotalCount = false;
        StateDef = false;
        Events = 0;
        KnownInfo = 0;
        WrappedCommand = 0;
        SharedCache.StatusMessage4();
        Coral.StatusMessage4();
        AttemptResolve = null;
        Textview = null;
        Initiated = false;
        BusEvents = false;
        MapDefined = false;
        VersionField.Route3();
    }
    #region The same options under the names of the functions that derive from NotFound
    /// <summary>
    /// Each property here reads and writes the field named above, so both names always show the
    /// same value.
    /// </summary>
    internal bool VisibleFlag { get { return Markers; } set { Markers = value; } }
    internal bool ExecuteSubject { get { return CurrentMembers; } set { CurrentMembers = value; } }
    internal bool Limit { get { return TotalCount; } set { TotalCount = value; } }
    internal bool LoadFileSymbol { get { return StateDef; } set { StateDef = value; } }
    internal int TheName { get { return Events; } set { Events = value; } }
    internal int CachedElements { get { return KnownInfo; } set { KnownInfo = value; } }
    internal int ModFlags { get { return WrappedCommand; } set { WrappedCommand = value; } }
    internal bool RemovedText { get { return Initiated; } set { Initiated = value; } }
    /// <summary>
    /// These return a ref to the field itself, so callers change the stored address and not a copy.
    /// </summary>
    internal ref WorkAddress Complete => ref Coral;
    internal ref WorkAddress NoTitle => ref SharedCache;
    internal bool Wrapped { get { return BusEvents; } set { BusEvents = value; } }
    internal bool PQQPTermType { get { return MapDefined; } set { MapDefined = value; } }
    internal TypePattern EndXPos { get { return VersionField; } set { VersionField = value; } }
    [Alias("TCellValue")]
    internal object OldGossip { get { return AttemptResolve; } set { AttemptResolve = value; } }
    [Alias("TCellValue")]
    internal object IpNone { get { return Textview; } set { Textview = value; } }
    /// <summary>
    /// Same as Redraw and AddNamedItem.
    /// </summary>
    internal TEvalState GetMethodImpl() { return Redraw(); }
    internal void GetDiagnostic() { AddNamedItem(); }
    #endregion
}
/// <summary>
/// An immutable value of five integers and a flag. It is equal to another only when all six match,
/// and the hash combines all six, with the flag mapped to 7 or 3.
/// </summary>
internal struct MemberAccess
{
    private readonly int HorizJoins;
    private readonly int ExtensionType;
    private readonly int InnerObjects;
    private readonly int Field1;
    private readonly int VirtualAddress;
    private readonly bool Subscription;
    public MemberAccess(int ShowHelp, int IsInReplace, int LocalType, int Addresses, int StepExpression, bool ValuePlusOne)
    {
        HorizJoins = ShowHelp;
        ExtensionType = IsInReplace;
        InnerObjects = LocalType;
        Field1 = Addresses;
        VirtualAddress = StepExpression;
        Subscription = ValuePlusOne;
    }
    public override bool Equals(object NormalizedUri)
    {
        // Any argument that is not a MemberAccess is unequal. Otherwise the result comes from the
        // == operator.
        return (NormalizedUri is MemberAccess && (MemberAccess)NormalizedUri == this) ? true : false;
    }
    public static bool operator ==(MemberAccess SourceFilePath, MemberAccess RawUrl)
    {
        if (SourceFilePath.HorizJoins == RawUrl.HorizJoins && SourceFilePath.ExtensionType == RawUrl.ExtensionType && SourceFilePath.InnerObjects == RawUrl.InnerObjects && SourceFilePath.Field1 == RawUrl.Field1 && SourceFilePath.VirtualAddress == RawUrl.VirtualAddress)
        {
            return SourceFilePath.Subscription == RawUrl.Subscription;
        }
        return false;
    }
    public static bool operator !=(MemberAccess SourceFilePath, MemberAccess RawUrl)
    {
        return !(SourceFilePath == RawUrl);
    }
    public override int GetHashCode()
    {
        return HashCombiner.Substitute5(HorizJoins, ExtensionType, InnerObjects, Field1, VirtualAddress, Subscription ? 7 : 3);
    }
}
/// <summary>
/// A key comparer that compares strings ordinally and ignores case. A string is never equal to a
/// non-string, and other values use object.Equals.
/// </summary>
[Alias("Object", "TFormulaValue")]
internal class TriggerBuilder : IEqualityComparer<object>
{
    public bool Equals(object BeginRegexType, object NullOne)
    {
        if (BeginRegexType is string strA)
        {
            if (!(NullOne is string strB))
            {
                return false;
            }
            return string.Equals(strA, strB, StringComparison.OrdinalIgnoreCase);
        }
        return object.Equals(BeginRegexType, NullOne);
    }
    /// <summary>
    /// Strings hash with the same case-insensitive rule, so "Abc" and "ABC" land in the same
    /// bucket, which keeps hashing consistent with Equals. A null key reaches
    /// TypeElements.GetHashCode and throws NullReferenceException.
    /// </summary>
    public int GetHashCode(object TypeElements)
    {
        if (TypeElements is string s)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(s);
        }
        return TypeElements.GetHashCode();
    }
}
/// <summary>
/// Ordering and equality use only TrueBlock and ignore SystemProperty. For example, (1.5, 3) and
/// (1.5, 9) compare as equal and hash the same.
/// </summary>
internal struct XmlMockAdapter : IComparable<XmlMockAdapter>
{
    public double TrueBlock;
    public int SystemProperty;
    public XmlMockAdapter(double DeviceInfo, int LoginLabel)
    {
        TrueBlock = DeviceInfo;
        SystemProperty = LoginLabel;
    }
    public int CompareTo(XmlMockAdapter IsStaticCache)
    {
        return TrueBlock.CompareTo(IsStaticCache.TrueBlock);
    }
    public override bool Equals(object TrueStatement)
    {
        if (TrueStatement is XmlMockAdapter)
        {
            return ((XmlMockAdapter)TrueStatement).TrueBlock == TrueBlock;
        }
        return false;
    }
    public override int GetHashCode()
    {
        return TrueBlock.GetHashCode();
    }
}
