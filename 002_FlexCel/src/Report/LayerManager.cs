/*
 * Evaluates report expressions at cell positions and defines tag objects for sizing and deletion.
 * LayerManager parses one formula once, then reuses a single RouteBuilder, overwriting its
 * position fields before each evaluation. SharpGridView tokens inside that formula have their
 * TOneCellValue fill a fresh RootDest and return its DayMap. PersonOne, InsertFlags and
 * UnamespaceSym act during ExpandCapacity: PersonOne sets the RootDest's AutoShowFrame, and the
 * other two queue WriterChain steps in its MemoryTarget. Outline parses show, hide, autofit or
 * numeric size arguments.
 */
using System;
using FlexCel.Core;
using System.Globalization;
using FlexCel.Render;

namespace FlexCel.Report
{
    /// <summary>
    /// Evaluates a formula returning a boolean result
    /// </summary>
    internal class LayerManager
    {
        /// <summary>
        /// The parsed formula, built once in the constructor and evaluated on every call.
        /// </summary>
        private FromString IsRemote;
        /// <summary>
        /// Both evaluation methods set the same six fields on this shared context before
        /// evaluating, so no position carries over between calls.
        /// </summary>
        private RouteBuilder CSByte;

        internal LayerManager(
            string IsGeneral,
            ExcelFile PersistNull,
            MockRealm Matching,
            FlexCelReport Placement,
            Logging SuperProp)
        {
            // A null formula passes through unchanged. Otherwise the start-formula token is
            // prepended when missing, so text with or without it parses the same way.
            if (IsGeneral != null && !IsGeneral.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
                IsGeneral = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + IsGeneral;
            ArrayForeach MarkRow = new ArrayForeach(PersistNull, IsGeneral, Matching, Placement, SuperProp);
            // Bound to the sheet index that is active at construction, with all positions zero.
            CSByte = new RouteBuilder(PersistNull, PersistNull.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
            // SetFaulted runs on the parser before ApplyRules produces the formula kept in
            // IsRemote.
            MarkRow.SetFaulted();
            IsRemote = MarkRow.ApplyRules();
        }

        /// <summary>
        /// Evaluates at the given position and converts with Convert.ToBoolean. A nonzero number
        /// gives true, a true or false string is parsed, and a value it cannot convert throws.
        /// </summary>
        internal bool WriteFooter(int Repeatinterval, int ILRange, int ChildPopup, int DisabledMode, MyEnum BaseClassMap, int SubValue)
        {
            CSByte.IsIncrement = Repeatinterval;
            CSByte.CbStkMax = ILRange;
            CSByte.ResourceXslt = ChildPopup;
            CSByte.Th32ModuleID = DisabledMode;
            CSByte.Homepage = BaseClassMap;
            CSByte.ManagedMask = SubValue;
            return Convert.ToBoolean(IsRemote.AppDomainTypes(CSByte, new MetroWindow(), new SampleSignaler()), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Performs the same evaluation as WriteFooter but returns the raw result, leaving type
        /// handling to the caller.
        /// </summary>
        internal object BeginClear(int MockDatabase, int IconFile, int Touched, int RawOptions, MyEnum IsCovariant, int BodyHandler)
        {
            CSByte.IsIncrement = MockDatabase;
            CSByte.CbStkMax = IconFile;
            CSByte.ResourceXslt = Touched;
            CSByte.Th32ModuleID = RawOptions;
            CSByte.ManagedMask = BodyHandler;
            CSByte.Homepage = IsCovariant;

            return IsRemote.AppDomainTypes(CSByte, new MetroWindow(), new SampleSignaler()); ;
        }

        /// <summary>
        /// Walks the parsed formula's tokens and returns the wrapped value of the first
        /// SharpGridView that has an entry of type DataSet, or null when none matches.
        /// </summary>
        internal TOneCellValue JobsResumed()
        {
            int SavedPosition = IsRemote.GetTypesString();
            try
            {
                IsRemote.AsImage();
                while (!IsRemote.ShouldHandle())
                {
                    SharpGridView ValueToken = IsRemote.CreateLogger() as SharpGridView;
                    if (ValueToken != null)
                    {
                        TOneCellValue CellValue = ValueToken.ReleaseContext();
                        // InnerException serves as the entry count, so a value with zero entries
                        // is skipped.
                        for (int i = 0; i < CellValue.InnerException; i++)
                        {
                            if (CellValue[i].TestFileInput == TValueType.DataSet) return CellValue;
                        }
                    }
                }
            }
            finally
            {
                IsRemote.ToDoubleWorks(SavedPosition);
            }
            return null;
        }
    }

    /// <summary>
    /// A formula token that wraps a TOneCellValue and evaluates it at the position held in the
    /// RouteBuilder.
    /// </summary>
    internal class SharpGridView : CookieModel
    {
        private TOneCellValue JsonMetadata2;

        internal SharpGridView(TOneCellValue IsManaged)
            : base(0)
        {
            JsonMetadata2 = IsManaged;
        }

        internal override EventProcessor DbType { get { return FlexCel.Core.TComparisonToken.All; } }

        internal override object EvalTop(FromString ErrorReason, RouteBuilder EventParsing, ThingTwo InKeyword, MetroWindow InitString, SampleSignaler StreamRevision)
        {
            // Each evaluation uses a new RootDest seeded with the context's ManagedMask,
            // PropertyAccess and Homepage. TestSerialize1 fills it for the four position fields,
            // and only DayMap is returned, passed through MyHandler.
            RootDest Result = new RootDest();
            Result.OneByteOpCode = EventParsing.ManagedMask;
            Result.ExactArity = EventParsing.PropertyAccess;
            Result.RequestRefuse = EventParsing.Homepage;

            JsonMetadata2.TestSerialize1(
                EventParsing.IsIncrement,
                EventParsing.CbStkMax,
                EventParsing.ResourceXslt,
                EventParsing.Th32ModuleID,
                Result);

            return CookieModel.MyHandler(Result.DayMap);
        }

        /// <summary>
        /// Returns false for every other token.
        /// </summary>
        internal override bool ThankYou(CookieModel MinimumValue)
        {
            return false;
        }

        internal TOneCellValue ReleaseContext()
        {
            return JsonMetadata2;
        }
    }

    /// <summary>
    /// The record filled during evaluation. EvalTop reads its DayMap, PersonOne sets AutoShowFrame,
    /// and the deletion tags queue WriterChain steps in IsInChar.
    /// </summary>
    internal class RootDest
    {
        internal int Locator;
        internal UpdateMessage Tparams;
        internal UpdateMessage ChainStack;
        internal object DayMap;
        internal TValueType CsrfHookName;
        internal int OneByteOpCode;
        internal int FakeHost;
        internal KeySeq AutoShowFrame;
        internal MapReduce ConfigsEnv;
        internal RopeTextReader Comments;
        internal bool SequencePoint;
        internal bool FixedTo;
        internal OpenIdButton Users;
        internal BecomeClone Excluded;
        internal MyEnum RequestRefuse;
        internal int CLIHeader;
        internal int Level4;
        internal ExcelFile ExactArity;

        internal MemoryTarget IsInChar;
        internal OAuthWorkflow TypeofGenList;
        internal OAuthWorkflow ContentMode;

        /// <summary>
        /// Starts from EnsureStopped's defaults and also clears the queue, both OAuthWorkflow lists
        /// and the ExactArity file.
        /// </summary>
        internal RootDest()
        {
            EnsureStopped();
            IsInChar = null;
            TypeofGenList = null;
            ContentMode = null;
            ExactArity = null;
        }

        internal RootDest(MyEnum AsDateTime)
            : this()
        {
            RequestRefuse = AsDateTime;
        }

        /// <summary>
        /// Resets per-evaluation fields: indexes to -1, counters to 0, references to null,
        /// CsrfHookName to Comment and Users to DateOnlyString. RequestRefuse, ExactArity,
        /// IsInChar, both OAuthWorkflow fields, ConfigsEnv, Comments, SequencePoint and Excluded
        /// keep their values when it is called on an existing instance.
        /// </summary>
        internal void EnsureStopped()
        {
            CLIHeader = -1;
            Level4 = -1;
            Locator = -1;
            Tparams = null;
            ChainStack = null;
            DayMap = null;
            CsrfHookName = TValueType.Comment;
            OneByteOpCode = 0;
            FakeHost = 0;
            AutoShowFrame = null;
            FixedTo = false;
            Users = OpenIdButton.DateOnlyString;
        }
    }

    /// <summary>
    /// An ImgSize tag holding either a fixed first size or an expression evaluated per cell, plus a
    /// second number and an empty flag.
    /// </summary>
    internal class PersonOne : BrushSorter
    {
        internal KeySeq ErrorDebugging;
        private TOneCellValue SetVariables;

        private PersonOne(string LongCaption, TOneCellValue HostFactories, double IsUnsafe, double IsCount, bool NonceStrength, TOneCellValue ChunkNumber)
            : base(LongCaption, TValueType.ImgSize, -1)
        {
            ErrorDebugging = new KeySeq(IsUnsafe, IsCount, NonceStrength);
            SetVariables = ChunkNumber;
        }

        /// <summary>
        /// Builds the tag from its argument text. A null or blank GivenName marks it empty with
        /// both sizes 0. Otherwise DropPlace splits the text into two parts: the first is read as
        /// an integer, so "40" gives FixedSize 40, or else it is parsed as an expression into
        /// SizeValue; the second is always converted to a number.
        /// </summary>
        internal static PersonOne IndexExists(ExcelFile TableEndpoint, Logging MessageType, MockRealm AsBsonMaxKey, FlexCelReport Studio, TOneCellValue RootElement, TRichString RotateCCW, TRichString GivenName)
        {
            bool IsEmpty = false;
            TOneCellValue SizeValue = null;
            double FixedSize = 0;
            double SecondSize = 0;
			
            if (GivenName == null || GivenName.ToString().Trim().Length == 0)
                IsEmpty = true;
            else
            {
                TRichString[] Params = new TRichString[2];
                DropPlace.SerializeTest(RotateCCW, GivenName, Params);
                int IntValue;

                //Check if we have a numeric fixed value for the width or heigth
                if (BlowUpModule.Decrypt(Params[0].ToString(), out IntValue))
                    FixedSize = IntValue;
                else 
                {
                    int Position = -1;
                    // Position starts at -1 and is passed by reference to ToObservable, and
                    // whatever it holds afterwards goes to SetJSMode.
                    SizeValue = DropPlace.SetJSMode(DropPlace.ToObservable(TableEndpoint, Params[0], ref Position), TableEndpoint, MessageType, Position, AsBsonMaxKey, Studio);
                }

                // This uses the invariant culture, so the decimal separator does not depend on the
                // machine's regional settings.
                SecondSize = Convert.ToDouble(Params[1].ToString(), CultureInfo.InvariantCulture);
            }

            // IsEmpty becomes the KeySeq flag, and RotateCCW's text becomes the tag name given to
            // the base.
            return new PersonOne(RotateCCW.ToString(), RootElement, FixedSize, SecondSize, IsEmpty, SizeValue);
        }

        /// <summary>
        /// When there is an expression, the first size is evaluated at this position, so a result
        /// of 30 yields KeySeq(30, NotIncluded, ActiveEvals) and a negative result becomes 0
        /// through the Dependencies setter. Without an expression, every expansion shares the same
        /// KeySeq instance.
        /// </summary>
        protected override void ExpandCapacity(int HandlesClause, int SessionMode, int Longitude, int UncheckedToken, RootDest VersionMinor)
        {
            if (SetVariables != null)
            {
                RootDest Result = new RootDest();
                SetVariables.TestSerialize1(
                    HandlesClause,
                    SessionMode,
                    Longitude,
                    UncheckedToken,
                    Result);
                // Convert.ToInt32 rounds fractional results to the nearest even integer, so 12.5
                // gives 12, and it throws for results it cannot convert.
                VersionMinor.AutoShowFrame = new KeySeq(Convert.ToInt32(Result.DayMap, CultureInfo.CurrentCulture), ErrorDebugging.NotIncluded, ErrorDebugging.ActiveEvals);
            }
            else
            {
                VersionMinor.AutoShowFrame = ErrorDebugging;
            }

            base.ExpandCapacity(HandlesClause, SessionMode, Longitude, UncheckedToken, VersionMinor);
        }
    }

    /// <summary>
    /// A DeleteCol tag that queues a column deletion when the RootDest has a MemoryTarget.
    /// </summary>
    internal class InsertFlags : BrushSorter
    {
        private ValueTypes IsChecked;
        internal InsertFlags(string AllValues, TOneCellValue Value4, ValueTypes Column1)
            : base(AllValues, TValueType.DeleteCol, -1)
        {
            IsChecked = Column1;
        }
        protected override void ExpandCapacity(int TheGuid1, int SimpleVersion, int ParentElement, int AXFormats, RootDest UsingScope)
        {
            if (UsingScope.IsInChar != null)
            {
                // Each call queues a new step that keeps IsChecked's HasMethods and TheBinder but
                // takes SimpleVersion + 1 as its other position.
                ValueTypes DeleteRange = new ValueTypes(SimpleVersion + 1, IsChecked.HasMethods, IsChecked.TheBinder);
                UsingScope.IsInChar.SetStartMode(DeleteRange);
            }
            base.ExpandCapacity(TheGuid1, SimpleVersion, ParentElement, AXFormats, UsingScope);
        }
    }

    /// <summary>
    /// A DeleteRange tag whose ExpandCapacity queues the stored MainPage itself, so every expansion
    /// enqueues the same instance.
    /// </summary>
    internal class UnamespaceSym : BrushSorter
    {
        internal MainPage InstanceName;
        internal UnamespaceSym(string ControllerName, TOneCellValue Jobgroup, MainPage OffLabel)
            : base(ControllerName, TValueType.DeleteRange, -1)
        {
            InstanceName = OffLabel;
        }

        protected override void ExpandCapacity(int PublicBlobName, int BaseAddress, int ControlPoints, int ScriptPack, RootDest Importer)
        {
            if (Importer.IsInChar != null)
                Importer.IsInChar.SetStartMode(InstanceName);

            base.ExpandCapacity(PublicBlobName, BaseAddress, ControlPoints, ScriptPack, Importer);
        }
    }

    /// <summary>
    /// The base for sizing tags. Its constructor turns argument texts into a mode in Emit1StreamId
    /// plus its numbers.
    /// </summary>
    internal abstract class Outline : BrushSorter
    {
        /// <summary>
        /// The size: the raw number in numeric mode, or the autofit percentage divided by 100, so
        /// 120 becomes 1.2.
        /// </summary>
        protected double Mottos; 
        protected int RowComparer;
        protected NancyViewData SafeBStrArray;
        protected double ReadRoles;
        protected double FHasEH;

        protected GrantTypes Emit1StreamId;
        protected TXlsCellRange OpenCurlyBrace;

        /// <summary>
        /// VerticalRuler[0] picks the mode by case-insensitive keyword. Autofit also reads entries
        /// 1 to 4, so in that case the array must hold at least five entries.
        /// </summary>
        internal Outline(string IsConnected, TOneCellValue UndoPrimitives, TValueType IsEmptyTag,
            TRichString[] VerticalRuler)
            : base(IsConnected, IsEmptyTag, -1)
        {
            double NumValue = 0;

            string Mode = CV_special.EnumeratorTest(VerticalRuler[0]).Trim();

            if (string.Equals(Mode, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
            {
                Emit1StreamId = GrantTypes.QueueHash;
            }
            else if (string.Equals(Mode, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
            {
                Emit1StreamId = GrantTypes.FinallySym;
            }
            else if (string.Equals(Mode, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
            {
                Emit1StreamId = GrantTypes.FnDo11;

                string Param = CV_special.EnumeratorTest(VerticalRuler[1]).Trim();
                if (Param != null && Param.Length > 0)
                {
                    if (BlowUpModule.EnumToString(Param, CultureInfo.InvariantCulture, out NumValue))
                        Mottos = NumValue / 100.0;
                    else
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, Param);
                }
                else
                {
                    Mottos = 0;
                }

                Param = CV_special.EnumeratorTest(VerticalRuler[2]).Trim();
                if (Param != null && Param.Length > 0)
                {
                    // Convert.ToInt32 rounds to the nearest even integer, so 2.5 gives 2.
                    if (BlowUpModule.EnumToString(Param, CultureInfo.InvariantCulture, out NumValue))
                        RowComparer = Convert.ToInt32(NumValue);
                    else
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, Param);
                }
                else
                {
                    RowComparer = 0;
                }

                // This is the default before the two EndMethod calls. They share it by reference,
                // so when both entries are keywords the later wins: DontShrink followed by
                // DontGrow leaves Automatic.
                SafeBStrArray = NancyViewData.ReadFloat;
                // The parameters after the count are read as the limits or keywords.
                EndMethod(CV_special.EnumeratorTest(VerticalRuler[3]).Trim(), ref SafeBStrArray, out ReadRoles);
                EndMethod(CV_special.EnumeratorTest(VerticalRuler[4]).Trim(), ref SafeBStrArray, out FHasEH);
            }

            else if (BlowUpModule.EnumToString(Mode, CultureInfo.InvariantCulture, out NumValue))
            {
                // Any other text that parses as a number sets a fixed size; text that fits no case
                // throws, listing the three keywords.
                Emit1StreamId = GrantTypes.HandlerAMock;
                Mottos = NumValue;
            }

            else
                FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, Mode, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
        }

        /// <summary>
        /// Reads one limit entry. DontShrink or DontGrow sets the mode and leaves Uptime at 0, an
        /// empty entry changes nothing else, a number sets Uptime, and any other text throws
        /// ErrInvalidRowColParameters4.
        /// </summary>
        private static void EndMethod(string Foreground, ref NancyViewData NewLine, out double Uptime)
        {
            Uptime = 0;
            if (string.Equals(Foreground, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
            {
                NewLine = NancyViewData.MonitorEnter;
                return;
            }

            if (string.Equals(Foreground, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
            {
                NewLine = NancyViewData.Automatic;
                return;
            }

            if (Foreground != null && Foreground.Length > 0)
            {
                double NumValue = 0;
                if (BlowUpModule.EnumToString(Foreground, CultureInfo.InvariantCulture, out NumValue))
                    Uptime = NumValue;
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, Foreground, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
            }
        }

        /// <summary>
        /// Sets the limit that the mode disables to -1: Automatic sets FHasEH, MonitorEnter sets
        /// ReadRoles, and any other mode changes nothing.
        /// </summary>
        protected void IsSize(ExcelFile TranslationKey)
        {
            switch (SafeBStrArray)
            {
                case NancyViewData.Automatic:
                    FHasEH = -1;
                    break;
                case NancyViewData.MonitorEnter:
                    ReadRoles = -1;
                    break;
                default:
                    return;
            }
        }
    }
}
