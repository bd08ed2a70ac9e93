/*
 * Cursor over an array of `UshortParser` elements, each holding a `ushort` and a `SelectQuery`.
 * `PathPredicates` is the current position, and most accessors take an offset relative to it. The
 * reset and step methods move that position, while `ActualUri` tracks the next slot to move to.
 * `EmitCleanup` replaces one element with several, and `Inject` merges a run of elements into one.
 * `TypeArgs` and `DoneEvent` are side arrays of per-element data that go with the main array.
 * `RefType` and `ChangeIndex` scan backward or forward from the position, skipping elements a
 * `DebugType` says to skip.
 */
using System;

namespace FlexCel.Pdf;
// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable ConvertIfToOrExpression
// ReSharper disable ReplaceWithRangeClear
// ReSharper disable IntroduceOptionalParameters.Local
internal class ContinueKind
{
    /// <summary>
    /// Current position; offsets passed to the accessors are added to it, so negative offsets reach
    /// elements before it.
    /// </summary>
    private int PathPredicates;
    private UshortParser[] Sub2ProperName;
    /// <summary>
    /// Raised by `GetException` so it is never below the position plus a requested count.
    /// </summary>
    private int ActualUri = 1; //We always claim at least one element, as we want the stacks to be preallocated.

    private readonly PageWrite[] OnceOnly;
    public PageWrite[] ConstructorMap => OnceOnly;

    private readonly PageWrite[] Tracks;
    public PageWrite[] NodeProvider => Tracks;

    public ContinueKind
        (UshortParser[] SegmentCount, PageWrite[] EventHour, PageWrite[] FormattingType)
    {
        Sub2ProperName = SegmentCount;
        OnceOnly = EventHour;
        Tracks = FormattingType;
    }

    /// <summary>
    /// True while the position is still before the end of the array; `TestNor` makes it false.
    /// </summary>
    public bool Keypad2()
    {
        return PathPredicates < RequestBody;
    }

    /// <summary>
    /// True while the position is non-negative, so a backward walk stops once it passes index 0.
    /// </summary>
    public bool LoadDialogRoot()
    {
        return PathPredicates >= 0;
    }

    /// <summary>
    /// Forward step: after `SetName` the position is 0 and `ActualUri` is 1; one call gives
    /// position 1 and `ActualUri` 2.
    /// </summary>
    internal void DeleteCalendar()
    {
        PathPredicates = ActualUri;
        ActualUri += 1;
    }
    /// <summary>
    /// Backward step, used after `NotPseudoClass`: with 5 elements that gives position 4 and
    /// `ActualUri` 3, and this call then moves to 3 with `ActualUri` 2.
    /// </summary>
    internal void ImportType()
    {
        PathPredicates = ActualUri;
        ActualUri -= 1;
    }

    internal void SetName()
    {
        PathPredicates = 0;
        ActualUri = 1;
    }


    internal void NotPseudoClass()
    {
        PathPredicates = Sub2ProperName.Length - 1;
        ActualUri = PathPredicates - 1;
    }

    /// <summary>
    /// Moves the position past the last element, ending any forward walk.
    /// </summary>
    internal void TestNor()
    {
        PathPredicates = Sub2ProperName.Length;
    }

    //Call before updating Count.
    internal void GetException(int StorageSize)
    {
        int fToMerge = PathPredicates + StorageSize;
        if (fToMerge > ActualUri) ActualUri = fToMerge;
    }

    /// <summary>
    /// Returns the default value instead of throwing when `TypeArgs` was never allocated or the
    /// offset falls outside it.
    /// </summary>
    public OptionChanged FindAllValues(int IsArray)
    {
        if (TypeArgs == null || IsArray < 0 || PathPredicates + IsArray >= TypeArgs.Length) return default(OptionChanged);
        return TypeArgs[PathPredicates + IsArray];
    }

    public int RequestBody => Sub2ProperName.Length;

    /// <summary>
    /// True when position plus offset lies outside the array; the two scan methods use it as their
    /// stop test.
    /// </summary>
    internal bool WriteTraceLog(int LastChild)
    {
        int fToMerge = PathPredicates + LastChild;
        return (fToMerge < 0 || (fToMerge >= RequestBody));
    }

    /// <summary>
    /// No bounds check here or in the next two accessors; callers test the offset with
    /// `WriteTraceLog` first.
    /// </summary>
    internal ushort TypeForward1(int Projector)
    {
        return Sub2ProperName[PathPredicates + Projector].Structure;
    }

    internal SelectQuery RegisterArea(int RouteIterator)
    {
        return Sub2ProperName[PathPredicates + RouteIterator].Ldvirtftn;
    }

    internal void TraceWriteTest(int CaseLabels, ushort SecondsRunning)
    {
        Sub2ProperName[PathPredicates + CaseLabels].Structure = SecondsRunning;
    }

    /// <summary>
    /// Replaces the element at position plus `ListenPort` with one element per `ushort` in
    /// `FullLength`, so the array grows by `FullLength.Length - 1`. Example: length 5, position 1,
    /// `ListenPort` 1, three values: indexes 0-1 are kept, 2-4 are new, and old 3-4 move to 5-6.
    /// </summary>
    internal void EmitCleanup(int ListenPort, ushort[] FullLength)
    {
        GetException(FullLength.Length);

        UshortParser[] cOutputFormat = new UshortParser[Sub2ProperName.Length + FullLength.Length - 1];
        Array.Copy(Sub2ProperName, 0, cOutputFormat, 0, PathPredicates + ListenPort);

        var fContentLocation = Sub2ProperName[PathPredicates + ListenPort];
        // Each new element inherits the matching `ToPixbuf(i)` value only when the old
        // `SelectQuery` has exactly one entry per new element; otherwise each gets 0.
        bool equalArrays = fContentLocation.Ldvirtftn.ActualSize == FullLength.Length;

        for (int i = 0; i < FullLength.Length; i++)
        {
            if (equalArrays)
                cOutputFormat[PathPredicates + ListenPort + i] = new UshortParser(FullLength[i],
                    fContentLocation.Ldvirtftn.ToPixbuf(i));
            else
                cOutputFormat[PathPredicates + ListenPort + i] = new UshortParser(FullLength[i], 0);
        }
            
        Array.Copy(Sub2ProperName, PathPredicates + ListenPort + 1, cOutputFormat, PathPredicates + ListenPort + FullLength.Length, Sub2ProperName.Length - (PathPredicates + ListenPort) - 1);
        Sub2ProperName = cOutputFormat;

        // Every new slot gets a copy of the replaced element's `TypeArgs` entry, keeping the side
        // array the same length as the main one.
        if (TypeArgs != null)
        {
            OptionChanged[] fComparable = new OptionChanged[TypeArgs.Length + FullLength.Length - 1];
            Array.Copy(TypeArgs, 0, fComparable, 0, PathPredicates + ListenPort);
            for (int i = 0; i < FullLength.Length; i++)
            {
                fComparable[PathPredicates + ListenPort + i] = TypeArgs[PathPredicates + ListenPort];
            }
            Array.Copy(TypeArgs, PathPredicates + ListenPort + 1, fComparable, PathPredicates + ListenPort + FullLength.Length, TypeArgs.Length - (PathPredicates + ListenPort) - 1);

            TypeArgs = fComparable;
        }
    }


    /// <summary>
    /// Merges `IsStarted` elements starting at position plus `TestDataPath` into one element
    /// carrying `CanToggle`. The new array is `IsFolded - 1` shorter, so `IsFolded` is the number
    /// of elements the merge removes.
    /// </summary>
    internal void Inject(int TestDataPath, int IsStarted, int IsFolded, ushort CanToggle, DebugType SenderName, ushort HtmlAttributes)
    {
        UshortParser[] fVisibilityPredicate = new UshortParser[Sub2ProperName.Length - IsFolded + 1];

        int fProgIds = PathPredicates+TestDataPath;
        Array.Copy(Sub2ProperName, 0, fVisibilityPredicate, 0, fProgIds);
        fVisibilityPredicate[fProgIds] = new UshortParser(CanToggle, IsWhiteSpace(Sub2ProperName, fProgIds, IsStarted, SenderName, HtmlAttributes));

        // `qj` is the next slot after the merged element, and `fDslDone` counts elements absorbed
        // into it. `fEmitEndNode` holds the structure value of the last absorbed element.
        int qj = 1;
        int fDslDone = 0;
        ushort fEmitEndNode=Sub2ProperName[fProgIds].Structure;

        // When more elements are covered than removed, those for which `PutDefault` is true are
        // copied after the merged element instead of being absorbed.
        if (IsStarted > IsFolded)
        {
            for (int j = 1; j < IsStarted; j++)
            {
                ushort usMaybeTryClear = Sub2ProperName[fProgIds + j].Structure;
                if (!SenderName.PutDefault(usMaybeTryClear, HtmlAttributes))
                {
                    fDslDone++;
                    fEmitEndNode = usMaybeTryClear;
                }
                else
                {
                    fVisibilityPredicate[fProgIds + qj] = Sub2ProperName[fProgIds + j];
                    TestReplaceAll(IsStarted, IsFolded, SenderName, fVisibilityPredicate, fProgIds, qj, fDslDone, fEmitEndNode, usMaybeTryClear);
                    qj++;
                }
            }

            if (TypeArgs != null) GetKey(fProgIds, fVisibilityPredicate.Length, IsStarted, IsFolded);
        }
        else
        {
            // Otherwise only the element right after the merged range may get a `TypeArgs` entry,
            // recording `IsFolded - 1` absorbed elements.
            if (fProgIds + IsStarted < Sub2ProperName.Length)
            {
                var fEnumerableIdType = Sub2ProperName[fProgIds + IsStarted].Structure;
                TestReplaceAll(IsStarted, IsFolded, SenderName, fVisibilityPredicate, fProgIds, 1, IsFolded - 1, fEmitEndNode, fEnumerableIdType);
            }

            if (TypeArgs != null) GetKey(fProgIds, fVisibilityPredicate.Length, IsStarted, IsFolded);
        }

        // Copies the tail that follows the covered range into place after any kept elements.
        Array.Copy(Sub2ProperName, fProgIds + IsStarted, fVisibilityPredicate, fProgIds + qj, Sub2ProperName.Length - fProgIds-IsStarted);
        Sub2ProperName = fVisibilityPredicate;
    }

    /// <summary>
    /// Only when `CreateGlobal` accepts the value does it store `OptionChanged(QuitMenuItem,
    /// ErrorImagePath)`. `TypeArgs` is created at the new array length if missing, or resized with
    /// `GetKey` otherwise.
    /// </summary>
    private void TestReplaceAll(int IsPublic, int Supported, DebugType TextContent, UshortParser[] EffectiveName, int QueueCount,
        int AfterRequest, int QuitMenuItem, ushort ErrorImagePath, ushort IsOver9000)
    {
        if (TextContent.CreateGlobal(IsOver9000))
        {
            if (TypeArgs == null)
            {
                TypeArgs = new OptionChanged[EffectiveName.Length];
            }
            else
            {
                GetKey(QueueCount, EffectiveName.Length, IsPublic, Supported);
            }

            TypeArgs[QueueCount + AfterRequest] = new OptionChanged(QuitMenuItem, ErrorImagePath);
        }
    }

    /// <summary>
    /// Resizes `TypeArgs` to `DefaultValue` by keeping the prefix and shifting the tail left.
    /// Example: length 10, `IsPublished` 2, `Storey` 3, `RepeatInterval` 3, target 8: entries 0-1
    /// stay and 5-9 move to 3-7. It returns at once if the length already matches, so repeated
    /// calls during one `Inject` resize only once.
    /// </summary>
    private void GetKey(int IsPublished, int DefaultValue, int Storey, int RepeatInterval)
    {
        if (TypeArgs.Length == DefaultValue) return;

        OptionChanged[] newValue = new OptionChanged[DefaultValue];
        Array.Copy(TypeArgs, 0, newValue, 0, IsPublished);
        Array.Copy(TypeArgs, IsPublished+Storey, newValue, IsPublished+Storey-RepeatInterval+1, TypeArgs.Length-(IsPublished+Storey));

        TypeArgs = newValue;
    }

    /// <summary>
    /// Builds the merged element's `SelectQuery` from the elements `PutDefault` rejects. Its lead
    /// value is the first element's `Executing`. The int array holds the sum of their `ActualSize`
    /// values minus one. It is filled with each later element's `Executing` followed by each
    /// element's `MyVidoop` entries, in order.
    /// </summary>
    private SelectQuery IsWhiteSpace(UshortParser[] Telescope, int LineTrackers, int ErrorReporting, DebugType Occupied, ushort CalculatedSize)
    {
        int fOutputType = 0;
        for (int i = 0; i < ErrorReporting; i++)
        {
            if (!Occupied.PutDefault(Telescope[LineTrackers + i].Structure, CalculatedSize))
            {
                fOutputType += Telescope[LineTrackers + i].Ldvirtftn.ActualSize;
            }
        }

        int[] fIsSpecialToken = new int[fOutputType - 1];
        int nInsertAfter = 0;
        for (int i = 0; i < ErrorReporting; i++)
        {
            if (!Occupied.PutDefault(Telescope[LineTrackers + i].Structure, CalculatedSize))
            {
                if (i > 0)
                {
                    fIsSpecialToken[nInsertAfter] = Telescope[LineTrackers + i].Ldvirtftn.Executing;
                    nInsertAfter++;
                }

                var ftoMerge = Telescope[LineTrackers + i].Ldvirtftn.MyVidoop;
                if (ftoMerge != null)
                {
                    for (int j = 0; j < ftoMerge.Length; j++)
                    {
                        fIsSpecialToken[nInsertAfter] = ftoMerge[j];
                        nInsertAfter++;
                    }
                }
            }
        }

        return new SelectQuery(Telescope[LineTrackers].Ldvirtftn.Executing, fIsSpecialToken);
    }

    /// <summary>
    /// Per-element data, null until `TestReplaceAll` first needs it.
    /// </summary>
    private OptionChanged[] TypeArgs;

    /// <summary>
    /// Sizes `DoneEvent` to the element count at call time; it must run before `TryGetArity` or
    /// `IsJsonResponse`.
    /// </summary>
    internal void GetTicks()
    {
        DoneEvent = new TokenScope[Sub2ProperName.Length];
    }

    private TokenScope[] DoneEvent;

    internal TokenScope TryGetArity(int WriteSymbols)
    {
        return DoneEvent[PathPredicates + WriteSymbols];
    }

    internal void IsJsonResponse(int CommitStamp, TokenScope ContainerType)
    {
        DoneEvent[PathPredicates + CommitStamp] = ContainerType;
    }

    /// <summary>
    /// Walks backward from offset -1 while `PutDefault` says to skip. It returns false if it leaves
    /// the array; otherwise the out value holds the offset of the first element not skipped.
    /// </summary>
    public bool RefType(DebugType RelSeqPos, ushort ConcreteType, out int ImportsClauses)
    {
        ImportsClauses = 0;
        do

        {
            ImportsClauses += -1;
            if (WriteTraceLog(ImportsClauses)) return false;

        } while (RelSeqPos.PutDefault(TypeForward1(ImportsClauses), ConcreteType));
        return true;
    }

    /// <summary>
    /// Forward twin of `RefType`, starting at offset +1.
    /// </summary>
    public bool ChangeIndex(DebugType IsCapped, ushort Geometries, out int Instructions)
    {
        Instructions = 0;
        do

        {
            Instructions += 1;
            if (WriteTraceLog(Instructions)) return false;

        } while (IsCapped.PutDefault(TypeForward1(Instructions), Geometries));
        return true;
    }
}
