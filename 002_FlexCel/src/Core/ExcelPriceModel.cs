/*
 * Implements financial worksheet functions built on the compound-interest annuity equation.
 * BindableBase.GetHotkey pulls the shared rate, optional period, count, third-slot amount, future
 * value and type arguments from the token list, and the subclasses feed them to static formula
 * helpers that build on one another. BuildHeader's periodic amount feeds WriteFlood, both feed
 * IsTestMethod's difference, and Dispatcher sums that difference over a period range. FakeEngine
 * discounts a list of values, Document runs that discounting twice with sign filters, and
 * LogDelegate solves for the rate with a secant search. Failures come back as
 * TFlxFormulaErrorValue objects returned in place of a number.
 */
using FlexCel.Core;
using System;
using System.Buffers.Text;

namespace FlexCel.Core
{
    internal abstract class BindableBase : TFunctionToken
    {
        protected BindableBase(int EnumValue, TParsedTokenKind DoubleProperty, TFunctionAndCache WelcomeAboard) : base(EnumValue, DoubleProperty, WelcomeAboard) { }
        /// <summary>
        /// Arguments come off the token list from last to first. Type and future value are read
        /// only when FArgCount shows they were given, then the third-slot amount, the count, the
        /// period when LayoutProperty adds that slot, and finally the rate. Omitted values stay 0.
        /// An argument that evaluates to an error is returned as it is, and one that cannot be
        /// converted gives ErrValue. A null result means every out value is valid.
        /// </summary>
        protected object GetHotkey(TParsedTokenList CanSplit, TFormulaCellContext RandomGuid, TEvalState Friction, TEvaluationId IsUnrealized, bool LayoutProperty, out double OpCounters, out double Restarted, out double IsRunningDebug, out double Uppercase, out double Network, out int HasNext)
        {
            OpCounters = 0;
            IsRunningDebug = 0;
            Uppercase = 0;
            Network = 0;
            HasNext = 0;
            Restarted = 0;

            // With a period slot, each optional threshold moves up by one. Without it, type needs
            // 5 arguments and future value 4; with it, 6 and 5.
            int offset = LayoutProperty ? 1 : 0;

            if (FArgCount >= 5 + offset)
            {
                double typeValue;
                object typeArg = CanSplit.EvaluateNext(RandomGuid, Friction, IsUnrealized); if (typeArg is TFlxFormulaErrorValue) return typeArg;
                if (!TParsedToken.TryHandleChar(typeArg, out typeValue, RandomGuid.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                // Any nonzero type, for example 2, collapses to 1, so the helpers only ever test
                // for zero.
                if (typeValue != 0) HasNext = 1;
            }
            if (FArgCount >= 4 + offset)
            {
                object fvArg = CanSplit.EvaluateNext(RandomGuid, Friction, IsUnrealized); if (fvArg is TFlxFormulaErrorValue) return fvArg;
                if (!TParsedToken.Whitespace(fvArg, out Network, RandomGuid.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }

            object pvArg = CanSplit.EvaluateNext(RandomGuid, Friction, IsUnrealized); if (pvArg is TFlxFormulaErrorValue) return pvArg;
            if (!TParsedToken.Whitespace(pvArg, out Uppercase, RandomGuid.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            object nperArg = CanSplit.EvaluateNext(RandomGuid, Friction, IsUnrealized); if (nperArg is TFlxFormulaErrorValue) return nperArg;
            if (!TParsedToken.Whitespace(nperArg, out IsRunningDebug, RandomGuid.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            if (LayoutProperty)
            {
                object perArg = CanSplit.EvaluateNext(RandomGuid, Friction, IsUnrealized); if (perArg is TFlxFormulaErrorValue) return perArg;
                if (!TParsedToken.Whitespace(perArg, out Restarted, RandomGuid.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                // The period must lie strictly between 0 and count + 1. With a count of 12, a
                // period of 12.5 passes, while 0 or 13 gives ErrNum.
                if (Restarted <= 0 || Restarted >= IsRunningDebug + 1) return TFlxFormulaErrorValue.ErrNum;
            }

            object rateArg = CanSplit.EvaluateNext(RandomGuid, Friction, IsUnrealized); if (rateArg is TFlxFormulaErrorValue) return rateArg;
            if (!TParsedToken.Whitespace(rateArg, out OpCounters, RandomGuid.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            return null;
        }
    }

    internal sealed class RevisionClass : TFinancialFunction
    {
        internal RevisionClass(int RegexValidator, TParsedTokenKind ObjectName, TFunctionAndCache TimeToLive) :base(RegexValidator, ObjectName, TimeToLive){ }
        internal override object Evaluate(TParsedTokenList PreRequestHook, TFormulaCellContext ShowHelp, TRangeAggregator UriFormatText, TEvalState OptionOne, TEvaluationId IsDisplayClass)
		{
            double OpenLicensesTable, BackingField, RelyingParty, Mirror, TimeDelayedWeek;
            int Interactivity;

            // No period slot is read, so BackingField stays 0 and is not passed on.
            object error = GetHotkey(PreRequestHook, ShowHelp, OptionOne, IsDisplayClass, false, out OpenLicensesTable, out BackingField, out RelyingParty, out Mirror, out TimeDelayedWeek, out Interactivity);
            if (error != null) return error;

            return CreateClassMap(OpenLicensesTable, RelyingParty, Mirror, TimeDelayedWeek, Interactivity);
        }

        /// <summary>
        /// Let r be the rate, n the count, x the third-slot amount, f the future value and p =
        /// (1+r)^n. The result is (-f - x*t*(p-1)/r)/p, where t is 1, or 1+r for a nonzero type. At
        /// rate 0 it uses -f - x*n instead to avoid dividing by zero. Example: r 0.1, n 2, x -100,
        /// f 0 and type 0 give p 1.21 and 210/1.21, about 173.55.
        /// </summary>
        internal static object CreateClassMap(double JobTitle, double BackingField, double RelyingParty, double Mirror, int Interactivity)
        {
            if (JobTitle == 0) return -Mirror - RelyingParty * BackingField;
            double typeFactor = 1;
            if (Interactivity != 0) typeFactor += JobTitle;

            Double pOfInterest = Math.Pow(1 + JobTitle, BackingField);
            var PickerVisibility = (-Mirror - RelyingParty * typeFactor * (pOfInterest - 1) / JobTitle) / pOfInterest;
            return PickerVisibility;
        }
    }

    internal sealed class FakeEngine : TFinancialFunction
    {
        internal FakeEngine(int FalseBool, TParsedTokenKind CalculatedSize, TFunctionAndCache ReleaseNotes) : base(FalseBool, CalculatedSize, ReleaseNotes) { }
        internal override object Evaluate(TParsedTokenList CurrentSize, TFormulaCellContext LeftMost, TRangeAggregator PasswordFormat, TEvalState IsEmptyChanged, TEvaluationId Validator)
        {
            // There is one slot per argument after the first; with a single argument both arrays
            // are empty.
            var SystemKeyword = new object[FArgCount - 1];
            var GetCurrentPluginDir = new bool[FArgCount - 1];
            // Arguments are read from the last one backwards, and each is stored at index i-1 so
            // the arrays end up in written order. The first argument, the rate, is read only after
            // the loop.
            for (int CreateTheseObjects = FArgCount - 1; CreateTheseObjects > 0; CreateTheseObjects--)
            {
                SystemKeyword[CreateTheseObjects - 1] = WriteLog(CurrentSize, LeftMost, IsEmptyChanged, Validator, out GetCurrentPluginDir[CreateTheseObjects - 1]);
                if (SystemKeyword[CreateTheseObjects - 1] is TFlxFormulaErrorValue) return SystemKeyword[CreateTheseObjects - 1];
            }
            var PartnerLifeArea = CurrentSize.EvaluateNext(LeftMost, IsEmptyChanged, Validator); if (PartnerLifeArea is TFlxFormulaErrorValue) return PartnerLifeArea;
            if (!TParsedToken.Whitespace(PartnerLifeArea, out double DeleteDuplicates, LeftMost.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // Script.UnknownFailure makes ClearPageImpl add every number it meets.
            return ClearPageImpl(LeftMost.Workbook, DeleteDuplicates, SystemKeyword, GetCurrentPluginDir, IsEmptyChanged, Validator, Script.UnknownFailure, out var Text);
        }
        internal static object WriteLog(TParsedTokenList ScrolledWindow, TFormulaCellContext Transition, TEvalState Counter3, TEvaluationId Warnings, out bool EmitEnabled)
        {
            EmitEnabled = false;
            LuisEntities range = null; object[,] array = null;
            // SetMaxSize turns the argument into either a value array or a range. It also sets
            // EmitEnabled, which later decides whether text inside an array is an error.
            TFlxFormulaErrorValue error = TParsedToken.SetMaxSize(ScrolledWindow, Transition, Counter3, Warnings, out range, out array, TFlxFormulaErrorValue.ErrValue, true, true, true, out EmitEnabled, Transition.Dates1904);
            // Any code other than 255 is returned as the function's result. An array takes
            // precedence over a range, and a range for which IndexerSetter is true gives ErrValue.
            if (error != (TFlxFormulaErrorValue)255) return error;
            if (array != null) return array;
            if (range.IndexerSetter()) return TFlxFormulaErrorValue.ErrValue;
            return range;
        }
        /// <summary>
        /// Discounts the numbers in the order they are met: the k-th number counted is divided by
        /// (1+rate)^k. AllLanguages decides which numbers are added, but every number advances the
        /// factor and the count. Example with rate 0.1, values 100 and 121, and all values counted:
        /// 100/1.1 + 121/1.21 = 190.91, with AssetLinks 2.
        /// </summary>
        internal static object ClearPageImpl(ExcelFile NoElement, double LOGOUT, object[] OriginalBar, bool[] TokenUri, TEvalState ExecuteId, TEvaluationId LowerBound, Script AllLanguages, out long AssetLinks)
        {
            AssetLinks = 0;
            // A rate of -1 would make every factor zero, so it is reported as ErrDiv0 before any
            // value is read.
            if (LOGOUT == -1) return TFlxFormulaErrorValue.ErrDiv0;

            double WhyCacheDo = 0;
            double YesWeCache = 1 + LOGOUT;

            for (int AThirdOption = 0; AThirdOption < OriginalBar.Length; AThirdOption++)
            {
                object RepositoryData = DoResolveName(NoElement, OriginalBar[AThirdOption], TokenUri[AThirdOption], LOGOUT, ref WhyCacheDo, ref YesWeCache, ref AssetLinks, ExecuteId, LowerBound, AllLanguages);
                if (RepositoryData != null) return RepositoryData;
            }
            if (AssetLinks <= 0)
            {
                // When nothing was counted, the result is the boxed integer 0 if at least one
                // argument's flag is false, and ErrValue otherwise.
                return CreateManifest(TokenUri) ? (object)0 : TFlxFormulaErrorValue.ErrValue;
            }

            return WhyCacheDo;
        }
        /// <summary>
        /// Returns true as soon as any flag is false; an empty array gives false.
        /// </summary>
        private static bool CreateManifest(bool[] MyChild)
        {
            for (int ThisNamespace = 0; ThisNamespace < MyChild.Length; ThisNamespace++)
            {
                if (!MyChild[ThisNamespace]) return true;
            }
            return false;
        }
        /// <summary>
        /// Dispatches on the shape of one argument. A value array is scanned row by row, a range is
        /// walked area by area, and anything else is converted as a single number. The first error
        /// met is returned, and null means the running totals were updated.
        /// </summary>
        private static object DoResolveName(ExcelFile ValueIUser, object Remote, bool IsStaticCache, double MaxDisplaySize, ref double DefaultAnswer, ref double TheGuid2, ref long GridFS, TEvalState EndpointOrder, TEvaluationId ContextKey, Script ProjectContent)
        {
            object[,] values = Remote as object[,];
            if (values != null)
            {
                for (int i = 0; i < values.GetLength(0); i++)
                {
                    for (int j = 0; j < values.GetLength(1); j++)
                    {
                        if (values[i, j] is TFlxFormulaErrorValue) return values[i, j];
                        if (values[i, j] is double number) GetBodyStream(number, MaxDisplaySize, ref DefaultAnswer, ref TheGuid2, ref GridFS, ProjectContent);
                        // Text inside an array is an error only when this argument's flag is set.
                        // Otherwise text and other non-numbers are skipped.
                        if (IsStaticCache && values[i, j] is string) return TFlxFormulaErrorValue.ErrValue;
                    }
                }
            }
            else
            {
                LuisEntities ranges = Remote as LuisEntities;
                if (ranges != null)
                {
                    // Areas are visited from the last index down to 0. Because each number
                    // advances the discount factor, this order fixes which factor each value
                    // receives.
                    for (int RequestUri = ranges.TextView - 1; RequestUri >= 0; RequestUri--)
                    {
                        object IssueNumber = CaptureOfThis(ValueIUser, ranges[RequestUri], MaxDisplaySize, ref DefaultAnswer, ref TheGuid2, ref GridFS, EndpointOrder, ContextKey, ProjectContent);
                        if (IssueNumber != null) return IssueNumber;
                    }
                }
                else
                {
                    // A scalar that cannot be converted is skipped silently and produces no error.
                    if (TParsedToken.Whitespace(Remote, out double value, ValueIUser.OptionsDates1904)) GetBodyStream(value, MaxDisplaySize, ref DefaultAnswer, ref TheGuid2, ref GridFS, ProjectContent);
                }
            }
            return null;
        }
        private static object CaptureOfThis(ExcelFile IsAmbiguous, TCellRef[] AppDomains, double HasInput, ref double BlargMinus2, ref double IsConditional, ref long Secondary, TEvalState TypeIsArray, TEvaluationId ContentMD5, Script Details)
        {
            // An area must hold one or two cell references; a single one is used as both corners.
            if (AppDomains.Length < 1 || AppDomains.Length > 2) return TFlxFormulaErrorValue.ErrValue;
            var EnumObsoleteMessage = AppDomains[0];
            var CaretPosition = EnumObsoleteMessage;
            if (AppDomains.Length > 1) CaretPosition = AppDomains[1];

            if (EnumObsoleteMessage == null || CaretPosition == null) return TFlxFormulaErrorValue.ErrNA;
            // A null corner gives ErrNA, and corners that differ in Defaulto or FireMethod give
            // ErrRef.
            if (EnumObsoleteMessage.Defaulto != CaretPosition.Defaulto || EnumObsoleteMessage.FireMethod != CaretPosition.FireMethod) return TFlxFormulaErrorValue.ErrRef;

            // Min and max normalise corners given in any order. Corners (5,3) and (2,4) cover rows
            // 2 to 5 and columns 3 to 4, so eight cells are read row by row.
            int firstRow = Math.Min(EnumObsoleteMessage.GetterRole, CaretPosition.GetterRole), firstCol = Math.Min(EnumObsoleteMessage.Scrollable, CaretPosition.Scrollable);
            int lastRow = Math.Max(EnumObsoleteMessage.GetterRole, CaretPosition.GetterRole), lastCol = Math.Max(EnumObsoleteMessage.Scrollable, CaretPosition.Scrollable);

            for (int RealSelector = firstRow; RealSelector <= lastRow; RealSelector++)
            {
                for (int IncorrectGuess = firstCol; IncorrectGuess <= lastCol; IncorrectGuess++)
                {
                    // Each cell is fetched through Defaulto.Adjust and converted by ReadFile using
                    // the workbook's 1904 setting. An error cell stops the whole calculation, and
                    // non-numeric cells are ignored.
                    object Versions = TParsedToken.ReadFile(EnumObsoleteMessage.Defaulto.Adjust(EnumObsoleteMessage.FireMethod, RealSelector, IncorrectGuess, -1, TypeIsArray, ContentMD5), IsAmbiguous.OptionsDates1904);
                    if (Versions is TFlxFormulaErrorValue) return Versions;
                    if (Versions is double cellValue) GetBodyStream(cellValue, HasInput, ref BlargMinus2, ref IsConditional, ref Secondary, Details);
                }
            }
            return null;
        }
        private static void GetBodyStream(double StrictMode, double NotLike, ref double ReturnToken, ref double ExecutablePath, ref long TcpSecEndPoint, Script Standalone)
        {
            // Because && binds tighter than ||, UrlElement admits values at or below zero,
            // UnknownFailure admits all values, and Precision admits values at or above zero. Zero
            // therefore passes either sign filter.
            if (Standalone == Script.UrlElement && StrictMode <= 0 || Standalone == Script.UnknownFailure || (Standalone == Script.Precision && StrictMode >= 0))
            {
                ReturnToken += StrictMode / ExecutablePath;
            }
            // The factor and the count advance even for rejected values, so two passes with
            // different filters stay aligned position by position.
            ExecutablePath = ExecutablePath * (1 + NotLike);
            TcpSecEndPoint = TcpSecEndPoint + 1;
        }
    }

    internal sealed class Document : TFinancialFunction
    {
        internal Document(int OperationId, TParsedTokenKind CanDragDrop, TFunctionAndCache MatchLength) : base(OperationId, CanDragDrop, MatchLength) { }

        /// <summary>
        /// The reads run backwards. CacheVariableType comes from the last argument, FullExpression
        /// from the one before it, and the value argument is read last through WriteLog.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Accept, TFormulaCellContext WrappedMap, TRangeAggregator IsLaunchingNew, TEvalState BufferedEvents, TEvaluationId Int64Value)
        {
            object firstArg = Accept.EvaluateNext(WrappedMap, BufferedEvents, Int64Value); if (firstArg is TFlxFormulaErrorValue) return firstArg;
            if (!TParsedToken.Whitespace(firstArg, out double CacheVariableType, WrappedMap.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            object secondArg = Accept.EvaluateNext(WrappedMap, BufferedEvents, Int64Value); if (secondArg is TFlxFormulaErrorValue) return secondArg;
            if (!TParsedToken.Whitespace(secondArg, out double FullExpression, WrappedMap.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            var values = new object[1];
            var flags = new bool[1];

            // The WriteLog flag is reused by both discounting passes, so text inside an array
            // argument fails both.
            values[0] = FakeEngine.WriteLog(Accept, WrappedMap, BufferedEvents, Int64Value, out flags[0]); if (values[0] is TFlxFormulaErrorValue) return values[0];

            return OuterJoin(WrappedMap.Workbook, FullExpression, CacheVariableType, values, flags, BufferedEvents, Int64Value);
        }

        /// <summary>
        /// Runs ClearPageImpl twice over the same values. The first pass uses QueueEndpoint and
        /// keeps values at or below zero; the second uses DBHost and keeps values at or above zero.
        /// With n numbers, the result is ((-pos*(1+DBHost)^n)/(neg*(1+QueueEndpoint)))^(1/(n-1)) -
        /// 1. Example: values -100 and 150 with both rates 0.1 give neg -90.91, pos 123.97,
        /// numerator -150, denominator -100, and a result of 0.5.
        /// </summary>
        internal static object OuterJoin(ExcelFile AllFolders, double QueueEndpoint, double DBHost, object[] Foreground, bool[] SelectKeyword, TEvalState NotIncluded, TEvaluationId ArrayProperty)
        {
            object negativeNpv = FakeEngine.ClearPageImpl(AllFolders, QueueEndpoint, Foreground, SelectKeyword, NotIncluded, ArrayProperty, Script.UrlElement, out var AliasName); if (negativeNpv is TFlxFormulaErrorValue) return negativeNpv;
            // A result that is not a double, such as the integer 0 returned when nothing was
            // counted, gives ErrNum.
            if (!(negativeNpv is double XValue)) return TFlxFormulaErrorValue.ErrNum;
            // The count checks come before the second result is inspected for an error. A zero
            // count therefore reports ErrDiv0, and counts that differ report ErrNA.
            object positiveNpv = FakeEngine.ClearPageImpl(AllFolders, DBHost, Foreground, SelectKeyword, NotIncluded, ArrayProperty, Script.Precision, out var LookupString); if (LookupString == 0 || AliasName == 0) return TFlxFormulaErrorValue.ErrDiv0;
            if (LookupString != AliasName) return TFlxFormulaErrorValue.ErrNA; if (positiveNpv is TFlxFormulaErrorValue) return positiveNpv;
            if (!(positiveNpv is double SearchExpression)) return TFlxFormulaErrorValue.ErrNum;

            double numerator = -SearchExpression * Math.Pow(1 + DBHost, AliasName);
            double denominator = XValue * (1 + QueueEndpoint);

            return denominator == 0 ? (object)TFlxFormulaErrorValue.ErrDiv0 : Math.Pow(numerator / denominator, 1d / (AliasName - 1d)) - 1;
        }
    }

    internal sealed class FilterSettings : TFinancialFunction
    {
        internal FilterSettings(int AllModifiers, TParsedTokenKind IndexName, TFunctionAndCache GlobalSettings) : base(AllModifiers, IndexName, GlobalSettings) { }

        internal override object Evaluate(TParsedTokenList RealmUrl, TFormulaCellContext SchemaSet, TRangeAggregator DocumentSize, TEvalState CanExecute, TEvaluationId LearnMoreLink)
        {
            object error = GetHotkey(RealmUrl, SchemaSet, CanExecute, LearnMoreLink, false, out var CurrType, out var NextPointer, out var Marginaldecimals, out var BranchName, out var UsersName, out var TrackError); if (error != null) return error;
            // A zero count is rejected here because BuildHeader's zero-rate branch divides by it.
            if (Marginaldecimals == 0) return TFlxFormulaErrorValue.ErrDiv0;

            return BuildHeader(CurrType, Marginaldecimals, BranchName, UsersName, TrackError);
        }

        /// <summary>
        /// With p = (1+r)^n and t = 1, or 1+r for a nonzero type, the result is -(f +
        /// p*x)*r/(t*(p-1)). At rate 0 it is -(f+x)/n. Example: r 0.1, n 2, x 1000, f 0 and type 0
        /// give -1210*0.1/0.21, about -576.19.
        /// </summary>
        internal static object BuildHeader(double FormsService, double LastAccessDate, double AddingSnapshot, double TopExpression, int FullLength)
        {
            if (FormsService == 0) return -(TopExpression + AddingSnapshot) / LastAccessDate;
            double pOneForMarginal = 1;
            if (FullLength != 0) pOneForMarginal += FormsService;
            Double Shiny = Math.Pow(1 + FormsService, LastAccessDate);
            return -(TopExpression + Shiny * AddingSnapshot) / pOneForMarginal / (Shiny - 1) * FormsService;
        }
    }

    internal sealed class LRUItem :TFinancialFunction
    {
        internal LRUItem(int CommandMode, TParsedTokenKind UniqueColumns, TFunctionAndCache DefaultModel) : base(CommandMode, UniqueColumns, DefaultModel) { }

        internal override object Evaluate(TParsedTokenList EpochNumber, TFormulaCellContext Radius, TRangeAggregator PeopleCustom, TEvalState CharValue, TEvaluationId EventNumber)
        {
            object NextReference = GetHotkey(EpochNumber, Radius, CharValue, EventNumber, true, out var TraversedFrom, out var CharSet, out var MappedType, out var ToDecimals, out var HasFrequency, out var Recursion); if (NextReference != null) return NextReference;
            return WriteFlood(TraversedFrom, CharSet, MappedType, ToDecimals, HasFrequency, Recursion);
        }

        /// <summary>
        /// Computes BuildHeader's amount, then asks InMemoryCache.WriteSpecials for a value at
        /// period minus 1, or minus 2 for a nonzero type, and multiplies that value by the rate.
        /// For a nonzero type, period 1 returns 0 outright.
        /// </summary>
        internal static object WriteFlood(double TildeToken, double Forwarders, double FieldHandle, double PreviousNodes, double ToStringHelper, int Traits)
        {
            if (Traits != 0 && Forwarders == 1) return 0d;
            // Errors from BuildHeader, and any other non-double result, are returned unchanged.
            object GetBasePath = FilterSettings.BuildHeader(TildeToken, FieldHandle, PreviousNodes, ToStringHelper, Traits); if (!(GetBasePath is double ArrayOfEntities)) return GetBasePath;
            // For a nonzero type, the amount is folded into the third-slot value before
            // WriteSpecials is called.
            if (Traits != 0) PreviousNodes += ArrayOfEntities;

            double typeOffset = Traits == 0 ? 1 : 2;

            object balance = InMemoryCache.WriteSpecials(TildeToken, Forwarders - typeOffset, ArrayOfEntities, PreviousNodes, 0); if (!(balance is double balanceValue)) return balance;
            return TildeToken * balanceValue;
        }
    }

    internal sealed class Extension : TFinancialFunction
    {
        internal Extension(int Decimal2, TParsedTokenKind FullNameCache, TFunctionAndCache MaxHistory) : base(Decimal2, FullNameCache, MaxHistory) { }

        internal override object Evaluate(TParsedTokenList BaseAddTask, TFormulaCellContext Following, TRangeAggregator SubCategory, TEvalState AskForLocation, TEvaluationId VisitorPlugins)
        {
            object RejectOrigins = GetHotkey(BaseAddTask, Following, AskForLocation, VisitorPlugins, true, out var StatsBuses, out var FileName, out var MobileName, out var SuperKey, out var LineNumber, out var BaseNodeOptions); if (RejectOrigins != null) return RejectOrigins;
            return IsTestMethod(StatsBuses, FileName, MobileName, SuperKey, LineNumber, BaseNodeOptions, Following.Dates1904);
        }

        /// <summary>
        /// Returns BuildHeader's amount minus WriteFlood's result for the same period. Each is
        /// first passed through ReadFile with the 1904 flag, and any non-double from either step is
        /// returned instead.
        /// </summary>
        internal static object IsTestMethod(double AllowedMethods, double CommandNames, double IsDefault, double MarshalInfo, double NumberToLimit, int DataDirectory, bool Include)
        {
            object GenericValue = TParsedToken.ReadFile(FilterSettings.BuildHeader(AllowedMethods, IsDefault, MarshalInfo, NumberToLimit, DataDirectory), Include); if (!(GenericValue is double payment)) return GenericValue;
            object JinForIgnore = TParsedToken.ReadFile(LRUItem.WriteFlood(AllowedMethods, CommandNames, IsDefault, MarshalInfo, NumberToLimit, DataDirectory), Include); if (!(JinForIgnore is double interest)) return JinForIgnore;

            return (payment - interest);
        }
    }

    internal sealed class Dispatcher : CodeBlockEntry
    {
        internal Dispatcher(TParsedTokenKind CurrentPage, TFunctionAndCache IsInProgress) : base(CurrentPage, IsInProgress) { }

        internal override object Evaluate(TParsedTokenList StringProperty, TFormulaCellContext UncheckedToken, TRangeAggregator IsValueType, TEvalState Recover, TEvaluationId ExampleUrl)
        {
            // NodeToEnd reads the arguments, and any non-null result it produces is returned as
            // the function's value.
            if (NodeToEnd(StringProperty, UncheckedToken, Recover, ExampleUrl, out var AssemblyNames, out var UserFilters, out var AreIdentified, out var CalendarName, out var EntityInfo, out var ParserResult) is {} ex) return ex;
            return HasDocs(AssemblyNames, UserFilters, AreIdentified, CalendarName, EntityInfo, ParserResult, UncheckedToken.Dates1904);
        }

        /// <summary>
        /// Sums IsTestMethod over every whole period k from the ceiling of Association to the floor
        /// of CorILFrame, with a future value of 0. Example: 1.2 and 3.9 give k = 2 and 3. If the
        /// first period exceeds the last, the loop is skipped and 0 is returned. The first
        /// non-double result stops the sum.
        /// </summary>
        private object HasDocs(double StartTimeUtc, double IsExtension, double RotationX, double Association, double CorILFrame, int AssignToken, bool Substitution)
        {
            int firstPeriod = (int)Math.Ceiling(Association), lastPeriod = (int)Math.Floor(CorILFrame); double total = 0;
            for (int k = firstPeriod; k <= lastPeriod; k++)
            {
                object result = Extension.IsTestMethod(StartTimeUtc, k, IsExtension, RotationX, 0, AssignToken, Substitution); if (!(result is double value)) return result;
                total += value;
            }
            return total;
        }
    }

    internal sealed class LogDelegate : TFinancialFunction
    {
        internal LogDelegate(int TablePrefix, TParsedTokenKind Managed, TFunctionAndCache ExportedTypes) : base(TablePrefix, Managed, ExportedTypes) { }

        internal override object Evaluate(TParsedTokenList CanSetText, TFormulaCellContext IndexFilePath, TRangeAggregator CurrentNode, TEvalState BuiltinType, TEvaluationId StartOver)
        {
            // The starting estimate is 0.1 unless a sixth argument supplies one.
            double EnabledMessage = 0.1;
            // Arguments are read from last to first: estimate, type, future value, then the
            // present amount, the payment and the period count.
            if (FArgCount >= 6) { object RetryAfter = CanSetText.EvaluateNext(IndexFilePath, BuiltinType, StartOver); if (RetryAfter is TFlxFormulaErrorValue) return RetryAfter; if (!TParsedToken.TryHandleChar(RetryAfter, out EnabledMessage, IndexFilePath.Dates1904)) return TFlxFormulaErrorValue.ErrValue; }
            int CounterRTL = 0;
            if (FArgCount >= 5)
            {
                double typeValue; object typeArg = CanSetText.EvaluateNext(IndexFilePath, BuiltinType, StartOver); if (typeArg is TFlxFormulaErrorValue) return typeArg; if (!TParsedToken.TryHandleChar(typeArg, out typeValue, IndexFilePath.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                // As in GetHotkey, any nonzero type counts as 1.
                if (typeValue != 0) CounterRTL = 1;
            }
            double futureValue = 0;
            if (FArgCount >= 4)
            {
                object MaxStringLengthInBytes = CanSetText.EvaluateNext(IndexFilePath, BuiltinType, StartOver); if (MaxStringLengthInBytes is TFlxFormulaErrorValue) return MaxStringLengthInBytes; if (!TParsedToken.Whitespace(MaxStringLengthInBytes, out futureValue, IndexFilePath.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }
            object presentArg = CanSetText.EvaluateNext(IndexFilePath, BuiltinType, StartOver); if (presentArg is TFlxFormulaErrorValue) return presentArg;
            if (!TParsedToken.Whitespace(presentArg, out double PreviousPath, IndexFilePath.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            object paymentArg = CanSetText.EvaluateNext(IndexFilePath, BuiltinType, StartOver); if (paymentArg is TFlxFormulaErrorValue) return paymentArg;
            if (!TParsedToken.Whitespace(paymentArg, out double Chapternumber, IndexFilePath.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            object periodsArg = CanSetText.EvaluateNext(IndexFilePath, BuiltinType, StartOver); if (periodsArg is TFlxFormulaErrorValue) return periodsArg;
            if (!TParsedToken.Whitespace(periodsArg, out double UnopendFilename, IndexFilePath.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // The period count must be positive; otherwise the result is ErrNum.
            if (UnopendFilename <= 0) return TFlxFormulaErrorValue.ErrNum;

            // The type flag is inverted here: AsRange receives true when type is 0.
            return AsRange(UnopendFilename, Chapternumber, PreviousPath, futureValue, CounterRTL == 0, EnabledMessage);
        }

        /// <summary>
        /// Finds the rate at which BundleSize is zero by the secant method. It starts from the
        /// estimate and a second point at half the estimate when the first value is positive, or at
        /// double it otherwise. Each pass takes the root of the line through the last two points as
        /// the next estimate and stops when |f| &lt; 1e-7. After 150 passes without that, the
        /// result is ErrNum.
        /// </summary>
        internal static object AsRange(double SourceTypeID, double Reduce, double Mimetypes, double IsUnreachable, bool Verifier, double Definition)
        {
            double ProviderImplementation = Definition, Here = BundleSize(ProviderImplementation, SourceTypeID, Reduce, Mimetypes, IsUnreachable, Verifier),
                AnInstanceProvider = Here > 0 ? ProviderImplementation / 2 : ProviderImplementation * 2, ThisOperation = BundleSize(AnInstanceProvider, SourceTypeID, Reduce, Mimetypes, IsUnreachable, Verifier);

            for (int j = 0; j < 150; j++)
            {
                // Equal values would make the slope zero, so the older point is nudged 1e-5 away
                // from the newer one and re-evaluated. If the values are still equal, the result
                // is ErrDiv0.
                if (ThisOperation == Here)
                {
                    if (AnInstanceProvider > ProviderImplementation) ProviderImplementation -= 1e-5; else ProviderImplementation += 1e-5;
                    Here = BundleSize(ProviderImplementation, SourceTypeID, Reduce, Mimetypes, IsUnreachable, Verifier);
                    if (ThisOperation == Here) return TFlxFormulaErrorValue.ErrDiv0;
                }

                ProviderImplementation = AnInstanceProvider - (AnInstanceProvider - ProviderImplementation) * ThisOperation / (ThisOperation - Here);
                Here = BundleSize(ProviderImplementation, SourceTypeID, Reduce, Mimetypes, IsUnreachable, Verifier);
                if (Math.Abs(Here) < 1e-7) return ProviderImplementation;

                // The swaps put the newest point in AnInstanceProvider and ThisOperation, and the
                // previous one in ProviderImplementation and Here, ready for the next pass.
                var swapValue = Here; Here = ThisOperation; ThisOperation = swapValue;
                var swapRate = ProviderImplementation; ProviderImplementation = AnInstanceProvider; AnInstanceProvider = swapRate;
            }

            return TFlxFormulaErrorValue.ErrNum;
        }

        /// <summary>
        /// Let r = BaseUri, n = SpaceAsPlus and g = (1+r)^n. The result is PathAndQuery*g +
        /// MsGraphToken*t*(g-1)/r + BsonType, where t is 1 when Postcode is true and 1+r otherwise.
        /// At rate 0 it is PathAndQuery + MsGraphToken*n + BsonType. Example: r 0.1, n 2,
        /// MsGraphToken -576.19, PathAndQuery 1000, BsonType 0 and Postcode true give 1210 -
        /// 576.19*2.1, about 0.
        /// </summary>
        private static double BundleSize(double BaseUri, double SpaceAsPlus, double MsGraphToken, double PathAndQuery, double BsonType, bool Postcode)
        {
            if (BaseUri == 0) return PathAndQuery + MsGraphToken * SpaceAsPlus + BsonType;
            var growth = Math.Pow(BaseUri + 1, SpaceAsPlus);
            return PathAndQuery * growth + MsGraphToken * (Postcode ? 1 : 1 + BaseUri) * (growth - 1) / BaseUri + BsonType;
        }
    }
}
