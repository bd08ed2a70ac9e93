/*
 * Supporting types for report generation: holders for evaluated values and settings,
 * case-insensitive maps keyed by name, a resolved-format cache, a collection of SQL parameters, a
 * sorted step table of accumulated values, and an expression evaluator. Formats flow from
 * PortFinder, which looks a name up among named formats and then user formats, into Counted, which
 * lazily turns a format into a file index or an index into a format. StringLower parses a formula
 * once through ArrayHelper, which recognizes report tags inside the formula text, and then
 * evaluates it repeatedly against positions written into a shared Operator.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Plain holder of the four values given at construction; it adds no logic beyond LoadVimRc1.
    /// </summary>
    internal class PpidGeneration
    {
        internal RpcTypes TimeProvider;
        internal EFCollections HasXOffset;
        internal TOneCellValue CaretData;
        internal TOneCellValue Orange;

        internal PpidGeneration(RpcTypes SessionState, EFCollections NamedProperty, TOneCellValue NotIgnored, TOneCellValue TypeOfToken)
        {
            TimeProvider = SessionState;
            HasXOffset = NamedProperty;
            CaretData = NotIgnored;
            Orange = TypeOfToken;
        }

        /// <summary>
        /// Same result as KeySelector.AcceptSession for the given file and value.
        /// </summary>
        internal static double LoadVimRc1(ExcelFile CurrentResult, TOneCellValue CurrentLocale)
        {
            return KeySelector.AcceptSession(CurrentResult, CurrentLocale);
        }
    }

    internal class KeySelector
    {
        internal DateFormat Override;
        internal DateFormat AllBundles;
        internal TOneCellValue UsingClauses;
        internal TOneCellValue UsedVariables;

        internal KeySelector(DateFormat StartsLine, DateFormat ViewModelPath, TOneCellValue BuiltinTypes, TOneCellValue IsFinal)
        {
            Override = StartsLine;
            AllBundles = ViewModelPath;
            UsingClauses = BuiltinTypes;
            UsedVariables = IsFinal;
        }

        internal static double AcceptSession(ExcelFile Xls, TOneCellValue MapBsonArrayTo)
        {
            if (MapBsonArrayTo == null) return 0;
            CaseLabel Result = new CaseLabel();
            Result.CorFunction = Xls;
            MapBsonArrayTo.CanBeVolatile(0, 0, 0, 0, Result);

            return Convert.ToDouble(Result.Doers, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Being a struct, a default instance has a null TestModelXml; the constructor, whose argument
    /// is ignored, is what creates the list.
    /// </summary>
    internal struct Application
    {
        internal int LastWritten;
        internal TExcelObjectList TestModelXml;

        internal Application(int FirstOne)
        {
            LastWritten = 0;
            TestModelXml = new TExcelObjectList(true);
        }
        /// <summary>
        /// Delegates to the list, passing LastWritten as the argument.
        /// </summary>
        internal long[] MakeArrayType()
        {
            return TestModelXml.HttpUrl4(LastWritten);
        }
    }

    internal class BulkUpdater
    {
        internal AMB_ModeConsts Timestamp;
        internal double AllSpec;
        internal int NoneTask;
        internal bool GroupSelection;
        internal TAutofitMerged SearchRaw;

        /// <summary>
        /// NoneTask keeps its default of 0; the other fields get explicit defaults.
        /// </summary>
        internal BulkUpdater()
        {
            Timestamp = AMB_ModeConsts.Fexpr;
            AllSpec = 1;
            GroupSelection = true;
            SearchRaw = TAutofitMerged.OnLastCell;
        }
    }

    internal class TypeClass
    {
        internal int Transport;
        internal int ImportName;
        internal BulkUpdater MdNewSlot;

        /// <summary>
        /// -1 in both indexes marks them as unset, and each instance gets its own BulkUpdater.
        /// </summary>
        internal TypeClass()
        {
            Transport = -1;
            ImportName = -1;
            MdNewSlot = new BulkUpdater();
        }
    }

    /// <summary>
    /// A resolved format held either as an index into a file's format list or as a TFlxFormat, plus
    /// optional apply flags; -1 for AlphaOnly and null for CheckContent mean that form is not known
    /// yet.
    /// </summary>
    internal class Counted
    {
        internal int AlphaOnly;
        internal TFlxFormat CheckContent;    
        internal TFlxApplyFormat ResetContent;
        internal bool AlreadyExists;
        internal bool ScriptPipeline;

        internal Counted(int Index, TFlxApplyFormat Apply, bool ExternalBorders)
        {
            AlphaOnly = Index;
            CheckContent = null;
            ResetContent = Apply;
            AlreadyExists = ExternalBorders;
            ScriptPipeline = false;
        }

        internal Counted(TFlxFormat Format, TFlxApplyFormat Frames, bool FilteredItems, bool OnFailure)
        {
            AlphaOnly = -1;
            CheckContent = Format;
            ResetContent = Frames;
            AlreadyExists = FilteredItems;
            ScriptPipeline = OnFailure;
        }

        /// <summary>
        /// Adds the format to the file only while no index is known, then returns the cached index:
        /// a Counted built from a format starts at -1, the first call stores the result of
        /// AddFormat, and the second reuses it.
        /// </summary>
        internal int Test2x0x0(ExcelFile BytesCopied)
        {
            if (AlphaOnly < 0) AlphaOnly = BytesCopied.AddFormat(CheckContent);
            return AlphaOnly;
        }

        /// <summary>
        /// Mirror of Test2x0x0: fetches and caches the format for the stored index when only the
        /// index is known.
        /// </summary>
        internal TFlxFormat NameConflict3(ExcelFile ThreadPoolType)
        {
            if (CheckContent == null) CheckContent = ThreadPoolType.GetFormat(AlphaOnly);
            return CheckContent;
        }


        /// <summary>
        /// True when at least one form is available, so Test2x0x0 or NameConflict3 can produce a
        /// result.
        /// </summary>
        internal bool PassesSource()
        {
            return CheckContent != null || AlphaOnly >= 0;
        }
    }

    /// <summary>
    /// Named formats keyed ignoring case, so "Bold" and "BOLD" hit the same entry.
    /// </summary>
    internal sealed class HelpHost : Dictionary<string, Counted>
    {
        public HelpHost()
            : base(StringComparer.OrdinalIgnoreCase)
        { }

        /// <summary>
        /// Unlike the indexer, a missing name raises ErrInvalidFormat through FlxMessages.
        /// </summary>
        public Counted TestOrWithAll(string IsFinalCss)
        {
            Counted Result;
            if (!TryGetValue(IsFinalCss, out Result))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, IsFinalCss);
                return null;
            }

            return Result;
        }
    }

    /// <summary>
    /// Holds all formats, styles and userformats that can be called by name.
    /// </summary>
    internal struct PortFinder
    {
        public HelpHost Faults;
        public UsersSample StreamLock;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public PortFinder(HelpHost AllModifiers, UsersSample IsShutdown)
        {
            Faults = AllModifiers;
            StreamLock = IsShutdown;
        }

        /// <summary>
        /// True if the name is known as either a named format or a user format; either map may be
        /// null.
        /// </summary>
        internal bool ToSpinOrbitals(string PutAll)
        {
            if (Faults != null)
            {
                if (Faults.ContainsKey(PutAll)) return true;
            }
            if (StreamLock != null)
            {
                if (StreamLock.ContainsKey(PutAll)) return true;
            }
            return false;
        }

        /// <summary>
        /// Named formats win over user formats with the same name.
        /// </summary>
        internal Counted ReadInterfaces(string IsFinalBang, ExcelFile EnhancedLook, TXlsCellRange IsUnknownBang, object[] IsMonoCss)
        {
            Counted FormatProvider1;
            if (Faults != null && Faults.TryGetValue(IsFinalBang, out FormatProvider1)) return FormatProvider1;

            TFlexCelUserFormat UserFormat;
            // User formats are evaluated for the target range and arguments on every call,
            // producing a fresh Counted with no file index.
            if (StreamLock != null && StreamLock.TryGetValue(IsFinalBang, out UserFormat))
            {
                // A name that is present but maps to null raises ErrUndefinedUserFormat.
                if (UserFormat == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, IsFinalBang);
                TFlxPartialFormat pf = UserFormat.Evaluate(EnhancedLook, IsUnknownBang, IsMonoCss);

                return new Counted(pf.Format, pf.Apply, pf.ExternalBorders, false);
            }

            // An unknown name raises ErrInvalidFormat only when the named-format map exists;
            // without that map the method returns null.
            if (Faults != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, IsFinalBang);
            return null;
        }

        /// <summary>
        /// Evaluates every argument with the same four offsets and returns the raw results in
        /// order; a null array gives an empty one.
        /// </summary>
        internal static object[] MaxLinesTest(ExcelFile Sequence, int ForeachToken, int LoadedScripts, int TestValue, int FetchResponse, TOneCellValue[] OptionIndex)
        {
            if (OptionIndex == null) return new object[0];

            object[] VarStack = new object[OptionIndex.Length];

            for (int i = 0; i < OptionIndex.Length; i++)
            {
                CaseLabel Result = new CaseLabel();
                Result.CorFunction = Sequence;
                OptionIndex[i].CanBeVolatile(ForeachToken, LoadedScripts, TestValue, FetchResponse, Result);
                VarStack[i] = Result.Doers;
            }

            return VarStack;
        }
    }

    /// <summary>
    /// Keys compare ordinally and ignore case, like the other name maps here.
    /// </summary>
    internal sealed class ObjExpr : Dictionary<string, object>
    {
        public ObjExpr()
            : base(StringComparer.OrdinalIgnoreCase)
        { }
    }

    internal sealed class ProxyData : Dictionary<string, TOneCellValue>
    {
        public ProxyData()
            : base(StringComparer.OrdinalIgnoreCase)
        { }
    }

    internal sealed class GeoJsonFeature : Dictionary<string, TFlexCelUserFunction>
    {
        public GeoJsonFeature()
            : base(StringComparer.OrdinalIgnoreCase)
        { }
    }

    internal sealed class ViewActions : Dictionary<string, RunOption>
    {
        public ViewActions()
            : base(StringComparer.OrdinalIgnoreCase)
        { }
    }

    internal class PdbFile
    {
        internal int PersonName;
        internal ProxyData ProbeType;

        internal PdbFile(int EnumProperty, ProxyData OffsetTable)
        {
            PersonName = EnumProperty;
            ProbeType = OffsetTable;
        }
    }

    internal class TriggerState
    {
        internal IDbDataAdapter SelectMeeting;
        internal CultureInfo Minifier;
        internal bool PlaceInOutput;

        internal TriggerState(IDbDataAdapter ExternAliases, CultureInfo JoinVariable, bool ADouble)
        {
            SelectMeeting = ExternAliases;
            Minifier = JoinVariable;
            PlaceInOutput = ADouble;
        }
    }

    /// <summary>
    /// SQL parameters keyed by name ignoring case; enumerating yields the names, not the
    /// parameters.
    /// </summary>
    internal class UserBlendOps : System.Collections.IEnumerable, IEnumerable<string>
    {
        private readonly Dictionary<string, IDbDataParameter> FFields;

        internal UserBlendOps()
        {
            FFields = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
        }

        internal void AsEnumerable()
        {
            FFields.Clear();
        }

        /// <summary>
        /// Adds or replaces: a second call with the same name, in any case, overwrites the first.
        /// </summary>
        internal void DecryptMessage(string Name, IDbDataParameter DependsOnHCurrent)
        {
            FFields[Name] = DependsOnHCurrent;
        }

        internal IDbDataParameter this[string IsValidBang]
        {
            get
            {
                IDbDataParameter FieldDescr = null;
                // A missing name raises ErrSqlParameterNotFound rather than returning null.
                if (!FFields.TryGetValue(IsValidBang, out FieldDescr))
                {
                    FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, IsValidBang);
                }

                return FieldDescr;
            }
        }

        internal int PrecedingQuery
        {
            get
            {
                return FFields.Count;
            }
        }
    
        public IEnumerator<string> GetEnumerator()
        {
            return FFields.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return FFields.Keys.GetEnumerator();
        }
    }

    /// <summary>
    /// Step table mapping start positions to a value that holds until the next key; OnPostScavenge
    /// raises the value over a span of positions, and the constructor seeds one key at Length with
    /// 0.
    /// </summary>
    internal class MouseDevice
    {
        private readonly SortedList<int, int> FPositions;

        public MouseDevice(int Length)
        {
            FPositions = new SortedList<int, int>();
            FPositions.Add(Length, 0);
        }

        /// <summary>
        /// Adds EmailContent to every position from MainToolBar through BaseText. Breakpoints are
        /// first inserted at BaseText+1 and MainToolBar, each copying the value of the key before
        /// it so the step shape is kept, then keys inside the span are raised. Example: from
        /// {100:0}, OnPostScavenge(10, 20, 3) gives {10:3, 21:0, 100:0}.
        /// </summary>
        public void OnPostScavenge(int MainToolBar, int BaseText, int EmailContent)
        {
            if (EmailContent == 0) return;
 
            if (!FPositions.ContainsKey(BaseText + 1))
            {
                FPositions.Add(BaseText + 1, 0);
                int i = FPositions.IndexOfKey(BaseText + 1);
                if (i > 0) FPositions[BaseText + 1] = FPositions.Values[i - 1];
            }

            int oldx2Stamp = 0;
            if (!FPositions.TryGetValue(MainToolBar, out oldx2Stamp))
            {
                FPositions[MainToolBar] = 0;
                int i = FPositions.IndexOfKey(MainToolBar);
                if (i > 0) FPositions[MainToolBar] = FPositions.Values[i - 1];
            }

            FPositions[MainToolBar] += EmailContent;
                
            for (int i = FPositions.IndexOfKey(MainToolBar) + 1; i < FPositions.Count; i++)
            {
                // Keys past BaseText lie outside the span; the breakpoint at BaseText+1 makes the
                // old value resume there.
                if (FPositions.Keys[i] > BaseText) break;
                FPositions[FPositions.Keys[i]] += EmailContent;
            }
        }

        /// <summary>
        /// Returns the largest value among keys at or below AsBsonMinKey, not just the nearest
        /// key's value; 0 when the table is empty or its first key lies above the position. With
        /// {10:3, 21:0, 100:0}, 5 gives 0, 15 gives 3 and 50 gives 3.
        /// </summary>
        public int OpenMaster(int AsBsonMinKey)
        {
            if (FPositions.Count == 0)
            {
                return 0;
            }

            
            if (FPositions.Keys[0] > AsBsonMinKey)
            {
                return 0;
            }

            int Max = FPositions.Values[0];
            for (int i = 1; i < FPositions.Count; i++)
            {
                if (FPositions.Values[i] > Max && FPositions.Keys[i] <= AsBsonMinKey) Max = FPositions.Values[i];
            }

            return Max;
        }

        /// <summary>
        /// Key at a list index; here and in MaybeClrType an index outside 0 to RawValues-1 throws.
        /// </summary>
        public int DivisionByZero(int ElementName)
        {
            return FPositions.Keys[ElementName];
        }

        public int MaybeClrType(int SpaManiPedi)
        {
            return FPositions.Values[SpaManiPedi];
        }

        public int RawValues
        {
            get { return FPositions.Count; }
        }
    }

    /// <summary>
    /// Parses a formula once and evaluates it many times; the Operator FMeeting is reused, so each
    /// evaluation overwrites the positions set by the one before.
    /// </summary>
    internal class StringLower
    {
        private readonly BlueFunction FParserBase;
        private readonly Operator FMeeting;

        internal StringLower(string FColor, ExcelFile FOpenVar, DefaultImpl IsExpr, FlexCelReport FullModeList, PdbFile ExprDescr)
        {
            string Formula = FColor;

            // Adds the formula start token when missing so plain expressions parse as formulas; a
            // null formula is passed on unchanged.
            if (Formula != null && !Formula.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
            {
                Formula = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + Formula;
            }
            ArrayHelper TextOutSimple1 = new ArrayHelper(FOpenVar, Formula, IsExpr, FullModeList, ExprDescr);

            FMeeting = new Operator(FOpenVar, FOpenVar.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
            TextOutSimple1.ZipItem1();
            FParserBase = TextOutSimple1.BlobSeekTest();
        }

        internal bool PlusEq(int offsetTable, int startTableIndex, int first3OffsetValue, int gotTablesCount, WriteHtml SimplelObjExp, int EncodingObjExpr)
        {
            FMeeting.XmlModeStack = offsetTable;
            FMeeting.Bucket = startTableIndex;
            FMeeting.BlockWriter = first3OffsetValue;
            FMeeting.Builders = gotTablesCount;
            FMeeting.MatcherCache = SimplelObjExp;
            FMeeting.RoundingMode = EncodingObjExpr;
            // The result is turned into bool with the current culture, so a value
            // Convert.ToBoolean cannot read raises an exception.
            return Convert.ToBoolean(FParserBase.AddUrlSegment(FMeeting, new FlexCel.Core.SpecialsBag(), new GreenFoo()), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Same positioning as PlusEq but returns the raw result without conversion.
        /// </summary>
        internal object PrepareJsonp(int SimpleramCachedType, int StartIndex,
            int SimplelObjExp, int ObjExpr1, WriteHtml SimpleramResult, int SimpleramResultCachedType)
        {
            FMeeting.XmlModeStack = SimpleramCachedType;
            FMeeting.Bucket = StartIndex;
            FMeeting.BlockWriter = SimplelObjExp;
            FMeeting.Builders = ObjExpr1;
            FMeeting.RoundingMode = SimpleramResultCachedType;
            FMeeting.MatcherCache = SimpleramResult;
            return FParserBase.AddUrlSegment(FMeeting, new FlexCel.Core.SpecialsBag(), new GreenFoo());
        }

        /// <summary>
        /// Scans the parsed tokens for a report tag whose value holds a DataSet entry and returns
        /// the first such value, or null if none does.
        /// </summary>
        internal TOneCellValue BoundaryIsNull()
        {
            // The parser position is saved here and restored in finally, so the scan leaves the
            // parser where it was even on an early return or an exception.
            int FMaxValue = FParserBase.CompilePrelude();
            try
            {
                FParserBase.AsDecimalTest();
                while (!FParserBase.GetMSUserAsync())
                {
                    object Operand = FParserBase.VisitConstant();
                    if (Operand is SparkleGit)
                    {
                        TOneCellValue ToAdd = ((SparkleGit)Operand).SkipValue();
                        for (int i = 0; i < ToAdd.IsNotPublic; i++)
                        {
                            if (ToAdd[i].ClaimedIdLabel == TValueType.DataSet) return ToAdd;
                        }
                        
                    }
                }
            }
            finally
            {
                FParserBase.ReadCss(FMaxValue);
            }
            return null;
        }
    }

    /// <summary>
    /// Formula parser that also recognizes report tags embedded in the formula text and pushes each
    /// one as a single operand.
    /// </summary>
    internal class ArrayHelper : SQLite3
    {
        [Borrower]
        private readonly DefaultImpl Th32ProcessID;
        [Borrower]
        private readonly FlexCelReport HasSemantics;
        [Borrower]
        private readonly PdbFile SecParent;

        internal ArrayHelper(ExcelFile StyleValue, string IsUnsafe, DefaultImpl UserService, FlexCelReport OnCommitted, PdbFile ShowTitleBar):
            base(StyleValue, StyleValue.ActiveSheet, false, IsUnsafe, true)
        {
            FtrCtr = 65535;
            Th32ProcessID = UserService;
            HasSemantics = OnCommitted;
            SecParent = ShowTitleBar;
        }

        /// <summary>
        /// The base parser gets the first chance; a tag is tried only when the base does not handle
        /// the character.
        /// </summary>
        protected override bool VisitOtherType(char PropertyMapped)
        {
            if (base.VisitOtherType(PropertyMapped)) return true;

            string SpI1tsAsBsonMinKey = ObjectCount;
            int VarType = 0;

            // The remaining text must start with the open tag and be longer than an open and a
            // close tag together.
            if (SpI1tsAsBsonMinKey.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && SpI1tsAsBsonMinKey.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
            {
                // VarType receives the index of the tag's last character; if it is 7, the first 8
                // characters are parsed as the tag and the loop below consumes 8 characters.
                DenialReason.IsDbReference(SpI1tsAsBsonMinKey, ref VarType, true);
                TOneCellValue TempToken = DenialReason.EnsureSize(SpI1tsAsBsonMinKey.Substring(0, VarType + 1), Unexpected, SecParent, -1, Th32ProcessID, HasSemantics);

                for (int i = 0; i < VarType + 1; i++)
                {
                    ResolveLayout();
                }

                // The tag becomes one SparkleGit operand, the kind BoundaryIsNull looks for.
                GetListRoot(new SparkleGit(TempToken));
                return true;
            }
            return false;
        }
    }
}
