/*
 * Implements the shared base of parsed formula tokens and the static helpers their evaluations use
 * to read arguments from a TParsedTokenList and coerce them. Derived tokens supply Evaluate and
 * TokenKind, and the base keeps the argument count that BIDivide and PullWrapped step through. The
 * helpers turn values into bool, double, int or long results paired with error values. They also
 * turn evaluated arguments into areas (ParserService) or arrays through ItemQuestion1 and
 * PerformDown, and they compare, round and range-check values. DeployElevated drives element-wise
 * evaluation: DeleteStreams reads the arguments, OnComplete sizes the result, CheckIsFaulted
 * converts each cell with EnumDiff broadcasting, and SetPinvokeMap computes it. Throughout, 255
 * cast to TFlxFormulaErrorValue is what a call returns when it produced a result, and callers test
 * for it before going on.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
    /// <summary>
    /// Abstract token holding how many arguments it takes, with derived tokens deciding how it
    /// evaluates and which kind it reports. The static members need no instance and are reached
    /// both from derived tokens and through the alias regions at the end, so a change to one helper
    /// changes every name that forwards to it.
    /// </summary>
    [Alias("Object", "TFormulaValue")]
    abstract class TParsedToken
    {
        /// <summary>
        /// Argument count fixed by the constructor. BIDivide and PullWrapped loop this many times
        /// over the token list, and both ArgCount and ExternalIpEnv return it unchanged.
        /// </summary>
        protected int FArgCount;
        /// <summary>
        /// Derived tokens compute their value here; the helpers below handle results that are
        /// doubles, strings, bools, error values, object[,] arrays, TCellRef values, TCellRef pairs
        /// or ParserService areas.
        /// </summary>
        [return: Alias("TFormulaValue")]
        abstract internal object Evaluate(TParsedTokenList RawDocuments, TFormulaCellContext Asserted, TRangeAggregator Controls, TEvalState ClientSecret, TEvaluationId SkipFinally);
        /// <summary>
        /// The kind a derived token reports; CacheManager folds it through HasAggregates, while
        /// CommandNames returns it untouched.
        /// </summary>
        abstract internal TParsedTokenKind TokenKind { get; }


        /// <summary>
        /// Only stores LongValue as FArgCount, the count the loops in BIDivide and PullWrapped run
        /// over.
        /// </summary>
        internal TParsedToken(int LongValue)
        {
            FArgCount = LongValue;
        }

        internal int ArgCount { get { return FArgCount; } }

        /// <summary>
        /// Advances the reader one step per FArgCount. It stops and returns false as soon as any
        /// step fails.
        /// </summary>
        internal virtual bool BIDivide(TParsedTokenList AdminDistrict2)
        {
            // With FArgCount 0 the loop never runs and true comes back without touching the list;
            // with FArgCount 3 Retrieve is called up to three times and the first false ends the
            // walk.
            for (int i = 0; i < FArgCount; i++)
            {
                if (!AdminDistrict2.Retrieve())
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Base result for tokens that don't override it: ErrNA for any arguments.
        /// </summary>
        [return: Alias("TFormulaValue")]
        internal virtual object ReadResolution(TParsedTokenList CheckSum, TFormulaCellContext RepeatInterval, TEvalState Binding, TEvaluationId IsInternalCall)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// Folded form of TokenKind; a derived token that overrides this property bypasses
        /// HasAggregates.
        /// </summary>
        internal virtual TParsedTokenKind CacheManager
        {
            get
            {
                return HasAggregates(TokenKind);
            }
        }

        /// <summary>
        /// Unlike CacheManager, returns TokenKind with no folding.
        /// </summary>
        internal virtual TParsedTokenKind CommandNames
        {
            get
            {
                return TokenKind;
            }
        }

        /// <summary>
        /// Folds a kind into its low six bits, moving bit 64 onto bit 32. Example: 69 has bit 64
        /// set, so (69 | 32) &amp; 63 gives 37; 100 gives (100 | 32) &amp; 63 = 36; 130 lacks bit
        /// 64 and gives 130 &amp; 63 = 2.
        /// </summary>
        internal static TParsedTokenKind HasAggregates(TParsedTokenKind IntendedFiles)
        {
            // The sign test must come before the byte casts, since casting a negative kind to byte
            // would keep only its low bits and fold it like any other value.
            if ((int)IntendedFiles < 0) return IntendedFiles;

            if (((byte)IntendedFiles & 64) == 64) return (TParsedTokenKind)(((byte)IntendedFiles | 32) & 63);

            return (TParsedTokenKind)((byte)IntendedFiles & 63);
        }

        /// <summary>
        /// Base version does nothing; derived tokens override it.
        /// </summary>
        internal virtual void GetCaretLine(string MediaPath, string IndexValue)
        {
        }

        /// <summary>
        /// Base version reports false; derived tokens override it.
        /// </summary>
        internal virtual bool LoadPublicKey(TFormulaCellContext HandleColumn)
        {
            return false;
        }

        //this can convert an arrayvalue if scalar and return the scalar, or return
        //the scalar itself if not an array.
        internal static object Answer(object IndentXml)
        {
            // Only an exact 1x1 array is unwrapped: {7} gives 7, while a 1x2 array, an empty array
            // or a non-array value comes back unchanged.
            object[,] AsArray = IndentXml as object[,];
            if (AsArray != null && AsArray.GetLength(0) == 1 && AsArray.GetLength(1) == 1)
                return AsArray[0, 0];

            return IndentXml;
        }

        /// <summary>
        /// Returns the single value of a 1x1 array.
        /// </summary>
        /// <param name="StopOnEof">Value to convert.</param>
        /// <returns>The only element of the array, or the array itself if it has more than one element.</returns>
        internal static object SetFullName(object[,] StopOnEof)
        {
            // A null array, an empty array and any array with more than one cell all come back as
            // the same reference.
            if (StopOnEof != null && StopOnEof.GetLength(0) == 1 && StopOnEof.GetLength(1) == 1)
                return StopOnEof[0, 0];

            return StopOnEof;
        }

        /// <summary>
        /// Returns the first element of an array, or the value itself if it isn't an array.
        /// </summary>
        internal static object GetNamedValue(object RequestEmail)
        {
            // Unlike Answer, any non-empty array gives its top-left cell, so a 3x2 array yields
            // [0,0] and its other cells are dropped; an empty array or a non-array value comes
            // back unchanged.
            object[,] AsArray = RequestEmail as object[,];
            if (AsArray != null && AsArray.GetLength(0) > 0 && AsArray.GetLength(1) > 0)
                return AsArray[0, 0];

            return RequestEmail;
        }

        /// <summary>
        /// Converts an argument to a bool. Any non-zero number is true and 0 is false. The text
        /// TRUE or FALSE, in any case, gives the matching bool, and a TMissingArg value counts as
        /// false. Anything else, including other text, returns false with the success flag cleared.
        /// </summary>
        internal static bool UpdateSeats(object SenderName, out bool WebSiteName)
        {
            // Unwrapping first lets a 1x1 array such as {0} convert like the scalar 0.
            SenderName = Answer(SenderName);

            //We need to check for double here too, so anything different from 0, is true.
            if (SenderName is Double) 
            {
                // Every double except 0 becomes true, so -0.5 and 1E-300 both give true.
                if ((double)SenderName == 0)
                    SenderName = false;
                else
                    SenderName = true;
            }

            string TextValue = SenderName as string;

            if (TextValue != null)
            {
                if (String.Equals(TextValue, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                    SenderName = true;
                else if (String.Equals(TextValue, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                    SenderName = false;
            }

            // A missing argument turns into false here, before the bool test, so it reports
            // success; null, dates, error values and other objects reach the end and fail.
            if (SenderName is TMissingArg)
                SenderName = false;

            if (SenderName is bool)
            {
                WebSiteName = (bool)SenderName;
                return true;
            }

            WebSiteName = false;
            return false;
        }

        /// <summary>
        /// Broader than TryHandleChar: a double returns at once without unwrapping, a bool gives 1
        /// or 0, a DateTime becomes its serial number under the date system EnumProperty selects,
        /// and anything else goes through TryHandleChar.
        /// </summary>
        internal static bool Whitespace(object AllocSize, out double Upsert, bool EnumProperty)
        {
            if (AllocSize is Double)
            {
                double AsValue = (double)AllocSize;
                Upsert = AsValue;
                return true;
            }

            // Unwrapping only happens after the double test, so {5} reaches TryHandleChar's path
            // after failing the bool and DateTime checks.
            AllocSize = Answer(AllocSize);

            Upsert = 0;
            if (AllocSize is bool)
            {
                if ((bool)AllocSize)
                    Upsert = 1;
                else
                    Upsert = 0;

                return true;
            }
            
            if (AllocSize is DateTime)
            {
                // EnumProperty picks the date system used for the serial number, so the same
                // DateTime gives different numbers under the two systems.
                Upsert = FlxDateTime.ToOADate((DateTime)AllocSize, EnumProperty);
                return true;
            }

            return TryHandleChar(AllocSize, out Upsert, EnumProperty);
        }

        /// <summary>
        /// Reads a non-negative int, truncating fractions down. Example: 3.7 gives 3 and true; -0.2
        /// gives ErrValue; 3E+9 gives ErrNum; an empty string gives ErrValue. The out value is 0 on
        /// every failure.
        /// </summary>
        internal static bool ApplyInputType(object Rollovers, out int CoreOutput, out TFlxFormulaErrorValue Accept)
        {
            Rollovers = Answer(Rollovers);

            CoreOutput = 0;
            Accept = TFlxFormulaErrorValue.ErrValue;

            try
            {
                string AsString = Rollovers as string;
                // Empty text is rejected before parsing, so it fails with ErrValue rather than
                // reading as 0.
                if (AsString != null && AsString.Length == 0) return false;

                double AsValue;
                if (!ReactiveList.ParseUGate(Rollovers, out AsValue)) return false;

                // The upper bound is tested on the double before the cast, since casting a value
                // beyond int range would not give a usable int.
                if (AsValue > 2147483647) 
                {
                    Accept = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }

                if (AsValue < 0) 
                {
                    Accept = TFlxFormulaErrorValue.ErrValue;
                    return false;
                }

                // A value between 0 and 2147483647 floors to an int in that same range.
                CoreOutput = (int)System.Math.Floor(AsValue);
            }
            catch (InvalidCastException)
            {
                // A cast failure inside parsing counts as a plain failure with the ErrValue
                // already set.
                return false;
            }

            if (CoreOutput < 0) return false;
            return true;

        }
        /// <summary>
        /// Reads a long in the range AttemptedValue to CopyFrom. With Member2 true a fraction is
        /// truncated toward zero; with it false a fraction fails with ErrNum. Example with range 1
        /// to 10: 4.5 gives 4 when Member2 is true and ErrNum when false, 11 gives ErrNum, and
        /// empty text gives ErrValue.
        /// </summary>
        internal static bool AddMarshalInfo(object RealMethodName, long AttemptedValue, long CopyFrom, bool Member2, out long NullTwo, out TFlxFormulaErrorValue SubProp)
        {
            RealMethodName = Answer(RealMethodName);

            NullTwo = 0;
            SubProp = TFlxFormulaErrorValue.ErrValue;

            try
            {
                string AsString = RealMethodName as string;
                if (AsString != null && AsString.Length == 0) return false;

                double AsValue;
                if (!ReactiveList.ParseUGate(RealMethodName, out AsValue)) return false;

                //AsValue can be greater than Int.Max, so we need to check this first.
                if (AsValue > CopyFrom) 
                {
                    // Both range failures give ErrNum, unlike ApplyInputType, where a value under
                    // its lower bound gives ErrValue.
                    SubProp = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }

                if (AsValue < AttemptedValue) 
                {
                    SubProp = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }

                // The cast truncates toward zero, so -9.5 becomes -9; comparing AsValue with the
                // result is how a fraction is detected.
                NullTwo = (long)AsValue;

                if (!Member2 && AsValue != NullTwo) 
                {
                    SubProp = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }
            }
            catch (InvalidCastException)
            {
                return false;
            }

            // Range checked once more on the truncated long, so the result stays within the bounds
            // the caller asked for.
            if (NullTwo < AttemptedValue || NullTwo > CopyFrom) return false;
            return true;
        }

        /// <summary>
        /// Converts to a double and fails on error values. Text is read first as a number in the
        /// current culture, then as a date whose serial number follows OneTimeMode; other values go
        /// to ReactiveList.ParseUGate. Parse and cast exceptions become a false result with 0.
        /// </summary>
        internal static bool TryHandleChar(object IsSprite, out double VisualLines, bool OneTimeMode)
        {
            IsSprite = Answer(IsSprite);

            VisualLines = 0;
            // Error values fail before any parsing, leaving VisualLines at 0.
            if (IsSprite is TFlxFormulaErrorValue) return false;

            try
            {
                string AsString = IsSprite as string;
                if (AsString != null)
                {
                    if (AsString.Length == 0)
                    {
                        //VisualLines is already 0.
                        return false;
                    }

                    // Number parsing is tried before date parsing, so text that both could read is
                    // taken as a number.
                    if (BaseType.TryParseNumber(AsString, CultureInfo.CurrentCulture, out VisualLines)) return true;

                    DateTime Dt;
                    if (BaseType.TryParseDate(AsString, OneTimeMode, out Dt))
                    {
                        // The date serial conversion may still fail, and its result is returned as
                        // it is.
                        return FlxDateTime.TryToOADate(Dt, OneTimeMode, out VisualLines);                    
                    }

                    return false;
                }

                //The best way would be converting only numbers, and leave in string form any dates.
                //After all, comparissons of dates in textform are lexicographic, that's not always what
                //we want. However excel doesn't seem to do this.
                return ReactiveList.ParseUGate(IsSprite, out VisualLines);
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a signed int by flooring, so -2.5 gives -3 and 2.9 gives 2, unlike ApplyInputType,
        /// which rejects negatives. Values outside the int range give ErrNum, while empty or
        /// unreadable input gives ErrValue.
        /// </summary>
        internal static bool SpecTestSub(object QBitCount, out int Expiration, out TFlxFormulaErrorValue IsPublic)
        {
            QBitCount = Answer(QBitCount);

            Expiration = 0;
            IsPublic = TFlxFormulaErrorValue.ErrValue;

            try
            {
                string AsString = QBitCount as string;
                if (AsString != null && AsString.Length == 0) return false;

                double AsValue;
                if (!ReactiveList.ParseUGate(QBitCount, out AsValue)) return false;

                //AsValue can be greater than Int.Max, so we need to check this first.
                if (AsValue > 2147483647 || AsValue < -2147483648) 
                {
                    IsPublic = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }


                // The range test above makes the floored value fit an int: -2147483648.5 is
                // already out of range and rejected.
                Expiration = (int)System.Math.Floor(AsValue);
            }
            catch (InvalidCastException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same as GetStackValue with the last two flags set to true, so a number may be wrapped
        /// into a 1x1 array.
        /// </summary>
        internal static TFlxFormulaErrorValue SetFontFamily(TParsedTokenList BindingContext, TFormulaCellContext LoadPalette, TEvalState ModifierToken, TEvaluationId InputPolicy, out TCellRef SpaRoom6, out TCellRef ConversationId, out object[,] HasText, TFlxFormulaErrorValue CanonicalName, bool NormalMode)
        {
            return GetStackValue(BindingContext, LoadPalette, ModifierToken, InputPolicy, out SpaRoom6, out ConversationId, out HasText, CanonicalName, NormalMode, true, true);
        }

        /// <summary>
        /// Reads one argument as a single area, reporting its two corners, or else as an array. An
        /// evaluation error comes back directly; an array result returns success with both corners
        /// null; a reference list with other than one area gives AnythingElse.
        /// </summary>
        internal static TFlxFormulaErrorValue GetStackValue(TParsedTokenList Forward, TFormulaCellContext Hierarchical, TEvalState LuisResult, TEvaluationId RunCount, out TCellRef ServiceManager, out TCellRef Rotate180, out object[,] LuisActionType, TFlxFormulaErrorValue AnythingElse, 
            bool Counter9, bool ItemChanged, bool AsBsonDocument)
        {

            ParserService TwoRef = null;
            ServiceManager = null;
            Rotate180 = null;

            TFlxFormulaErrorValue Err = WarnFormat(Forward, Hierarchical, LuisResult, RunCount, out TwoRef, out LuisActionType, AnythingElse, Counter9, ItemChanged, AsBsonDocument);
            // Anything other than the success value is an error from evaluation or from
            // PerformDown, passed up unchanged.
            if (Err != (TFlxFormulaErrorValue)255) return Err;

            // An array result leaves both corners null, so callers check LuisActionType before
            // using them.
            if (LuisActionType != null) return (TFlxFormulaErrorValue)255;

            // Areas with several parts are not accepted here, and the caller's error value is
            // returned instead.
            if (TwoRef.OldNode != 1) return AnythingElse;
            // Each entry of ParserService holds a two-element TCellRef[] with the first and
            // last corner of the area.
            ServiceManager = ((TCellRef[])TwoRef[0]) [0];
            Rotate180 = ((TCellRef[])TwoRef[0]) [1];
            return (TFlxFormulaErrorValue)255;

        }

        /// <summary>
        /// Reads a single area, giving ErrRef when the argument is not a reference.
        /// </summary>
        internal static TFlxFormulaErrorValue Listen(TParsedTokenList Platform, TFormulaCellContext NoConflicts, TEvalState NewProxy, TEvaluationId Hamiltonian, out TCellRef MainBundlePath, out TCellRef LBracketToken, out object[,] Delimiter, bool TimerService)
        {
            return SetFontFamily(Platform, NoConflicts, NewProxy, Hamiltonian, out MainBundlePath, out LBracketToken, out Delimiter, TFlxFormulaErrorValue.ErrRef, TimerService);
        }

        /// <summary>
        /// Works on a value that is already evaluated, so no token list is read; PerformDown
        /// converts it and, as in GetStackValue, only a single area yields corners.
        /// </summary>
        internal static TFlxFormulaErrorValue ReadFromStream(object RootPath, out TCellRef IsRuntime, out TCellRef Marker, TFlxFormulaErrorValue BundleState)
        {
            ParserService Ref = null;

            IsRuntime = null;
            Marker = null;
            TFlxFormulaErrorValue Err = PerformDown(RootPath, out Ref, BundleState);
            if (Err != (TFlxFormulaErrorValue)255) return Err;

            // A multi-area reference returns BundleState and leaves both corners null.
            if (Ref.OldNode != 1) return BundleState;
            IsRuntime = ((TCellRef[])Ref[0])[0];
            Marker = ((TCellRef[])Ref[0])[1];
            return (TFlxFormulaErrorValue)255;
        }

        /// <summary>
        /// WarnFormat with ErrRef for non-references and all three flags true.
        /// </summary>
        protected static TFlxFormulaErrorValue DecompileNodes(TParsedTokenList Dialect, TFormulaCellContext Unmute, TEvalState SearchMode, TEvaluationId FromFormat, out ParserService UpperBound, out object[,] Assistant, bool ILRange)
        {
            return WarnFormat(Dialect, Unmute, SearchMode, FromFormat, out UpperBound, out Assistant, TFlxFormulaErrorValue.ErrRef, ILRange, true, true);
        }

        /// <summary>
        /// Takes the date system from the context and discards the flag ItemQuestion1 sets when it
        /// wraps a scalar, so callers of this path can't tell a wrapped scalar from a real 1x1
        /// array.
        /// </summary>
        protected static TFlxFormulaErrorValue WarnFormat(TParsedTokenList HasCoordinates, TFormulaCellContext FullNames, TEvalState ShowEmails, TEvaluationId Bundles, out ParserService IsFlaged, out object[,] DisplayFlags, TFlxFormulaErrorValue Brands,
            bool DayData, bool Synthesized, bool TimeSeconds)
        {
            bool PotentialMatches;
            return ItemQuestion1(HasCoordinates, FullNames, ShowEmails, Bundles, out IsFlaged, out DisplayFlags, Brands,
                DayData, Synthesized, TimeSeconds, out PotentialMatches, FullNames.Dates1904);
        }

        //The difference between this function and PerformDown, is that this will evaluate out[,].
        //PerformDown will return the out[,] but not evaluate it.
        internal static TFlxFormulaErrorValue ItemQuestion1(TParsedTokenList ShowIcon, TFormulaCellContext PreviewLink, TEvalState LeftMargins, TEvaluationId BsonNull, out ParserService HasStackTrace, out object[,] UploadDate, TFlxFormulaErrorValue IsAutoClass, bool TypeId,
            bool CaretOffset, bool FauxHomePath, out bool SomeBoolean, bool Metadata)
        {
            // Evaluates one argument and hands back either an array or an area. A first pass uses
            // TestMonthShift; when its result is made of references or errors (or TypeId allows
            // all-error results), the list is rewound and the argument evaluated again with
            // CurrentSearch on. Scalars can be wrapped into 1x1 arrays, and whatever is left goes
            // to PerformDown.
            HasStackTrace = null;
            UploadDate = null;

            SomeBoolean = false;

            // The list position before the argument is kept so FillProperties can rewind to it and
            // the same argument is read a second time.
            int StackPosition = ShowIcon.AssignTest();

            // Cleared before evaluation so only this argument's evaluation can set it.
            LeftMargins.MapDefined = false;

            object ResultObject = ShowIcon.TestMonthShift(PreviewLink, LeftMargins, BsonNull);

            bool RetValIsValid = Equality3(ResultObject);
            
            // With TypeId set, an array of references or errors that the evaluation flagged
            // through MapDefined is returned directly, without the second pass.
            if (TypeId && RetValIsValid && LeftMargins.MapDefined)
            {
                UploadDate = (object[,])ResultObject;
                return (TFlxFormulaErrorValue)255;
            }


            // && binds tighter than ||, so this reads (TypeId and an all-error result) or a result
            // made only of references and errors. A plain error value takes the first branch only
            // when TypeId is set.
            if (TypeId && LookupBlock(ResultObject) || RetValIsValid)
            {
                ShowIcon.FillProperties(StackPosition);

                // CurrentSearch is forced true only for the second pass, and the finally block
                // restores the old value even if evaluation throws, so other formulas in the same
                // context are not affected.
                bool Tmp = PreviewLink.CurrentSearch; PreviewLink.CurrentSearch = true;
                try
                {
                    ResultObject = ShowIcon.EvaluateNextWith(PreviewLink, PositionMode.TheDescription, LeftMargins, BsonNull);
                }
                finally { PreviewLink.CurrentSearch = Tmp; }

                // An error from the second pass ends the call at once.
                if (ResultObject is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)ResultObject;

                UploadDate = ResultObject as object[,];

                if (UploadDate == null)
                {
                    double d;
                    // With FauxHomePath set, a scalar that converts to a number is taken as that
                    // number: true becomes 1.0. If CaretOffset is off, such a scalar gives ErrNA
                    // instead of an array.
                    if (FauxHomePath && Whitespace(ResultObject, out d, Metadata))
                    {
                        if (!CaretOffset)
                            return TFlxFormulaErrorValue.ErrNA;

                        UploadDate = new object[1, 1];
                        UploadDate[0, 0] = d;
                        SomeBoolean = true;
                    }
                    else if (CaretOffset)
                    {
                        // When no numeric conversion applies, CaretOffset still wraps the scalar
                        // as it is into a 1x1 array and sets SomeBoolean.
                        UploadDate = new object[1, 1];
                        UploadDate[0, 0] = ResultObject;
                        SomeBoolean = true;
                    }
                }

                if (UploadDate != null)
                    return (TFlxFormulaErrorValue)255;
            }

            // First-pass errors and errors from the non-array path are returned here.
            if (ResultObject is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)ResultObject;
            // Other values, such as a reference, a reference pair or a ParserService, become an
            // area; anything else gives IsAutoClass.
            return PerformDown(ResultObject, out HasStackTrace, IsAutoClass);
        }

        /// <summary>
        /// True for a single error value or an array in which every cell is an error. An empty
        /// array is true since no cell fails the test; any non-array non-error value is false.
        /// </summary>
        private static bool LookupBlock(object AllEndpoints)
        {
            if (AllEndpoints is TFlxFormulaErrorValue) return true;
            object[,] ResultArray = AllEndpoints as object[,];
            if (ResultArray == null) return false;

            for (int i = 0; i < ResultArray.GetLength(0); i++)
            {
                for (int j = 0; j < ResultArray.GetLength(1); j++)
                {
                    if (!(ResultArray[i, j] is TFlxFormulaErrorValue)) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only for an array whose cells are all errors, TCellRef or TCellRef[]; a plain error
        /// value is false. Example: {ref, ErrNA} is true while {ref, 5} is false, and an empty
        /// array is true.
        /// </summary>
        protected static bool Equality3(object Bootstrapper)
        {
            if (Bootstrapper is TFlxFormulaErrorValue) return false;
            object[,] ResultArray = Bootstrapper as object[,];
            if (ResultArray == null) return false;

            for (int i = 0; i < ResultArray.GetLength(0); i++)
            {
                for (int j = 0; j < ResultArray.GetLength(1); j++)
                {
                    bool RefOrArrayRef = ResultArray[i, j] is TCellRef || ResultArray[i, j] is TCellRef[];

                    if (!(ResultArray[i, j] is TFlxFormulaErrorValue) && !RefOrArrayRef) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// TestRgba with ErrValue for corners on different sheets.
        /// </summary>
        protected static bool IsInReplace2(TCellRef FooValue, TCellRef PadCharacter, object[,] FilteredItems, out int Managed, out int DataTokens, out object StatusLine)
        {
            return TestRgba(FooValue, PadCharacter, FilteredItems, out Managed, out DataTokens, out StatusLine, TFlxFormulaErrorValue.ErrValue);
        }

        /// <summary>
        /// Gets the width and height of a range from its two corners, or from the array's sizes.
        /// Corners whose Defaulto or FireMethod differ give StateReason; with neither corners nor
        /// array the result is ErrValue regardless of StateReason.
        /// </summary>
        protected static bool TestRgba(TCellRef IsNotPublic, TCellRef ServerVariable, object[,] EmailSubject, out int AsByteArray, out int DataContext, out object NotNullOne, TFlxFormulaErrorValue StateReason)
        {
            AsByteArray = 0;
            DataContext = 0;
            NotNullOne = null;

            if (IsNotPublic != null && ServerVariable != null)
            {
                //We need to check for sheet with the internals, since this could be a ref to another object.
                if (IsNotPublic.Defaulto !=  ServerVariable.Defaulto ||
                    IsNotPublic.FireMethod != ServerVariable.FireMethod)
                {
                    // The error is returned as the NotNullOne value, and both sizes stay 0.
                    NotNullOne = StateReason;
                    return false;
                }

                // Abs makes reversed corners give the same size: GetterRole 5 and 2 with
                // Scrollable 3 and 3 give 4 and 1.
                AsByteArray = System.Math.Abs(ServerVariable.GetterRole - IsNotPublic.GetterRole) + 1;
                DataContext = System.Math.Abs(ServerVariable.Scrollable - IsNotPublic.Scrollable) + 1;
            }
            else if (EmailSubject != null)
            {
                // With one corner missing, the array sizes are used even if the other corner is
                // set.
                AsByteArray = EmailSubject.GetLength(0);
                DataContext = EmailSubject.GetLength(1);
            }
            else
            {
                NotNullOne = TFlxFormulaErrorValue.ErrValue;
                return false;
            }

            return true;

        }

        /// <summary>
        /// Converts an object that could be a scriptresult, an object[,] ,a ref, an array ref or an error into
        /// a scriptresult or an error.
        /// </summary>
        internal static TFlxFormulaErrorValue PerformDown(object DateTimeField, out ParserService LinesRenderer, TFlxFormulaErrorValue ButtonText)
        {
            // LinesRenderer stays null on every error return.
            LinesRenderer = null;
            ParserService Ref = DateTimeField as ParserService;
            if (Ref != null)
            {
                LinesRenderer = Ref;
                return (TFlxFormulaErrorValue)255;
            }
            object InternalArrayValue = DateTimeField;
            // A TCellRef pair is split into its two corners; for a single TCellRef both parts stay
            // the same object, giving a one-cell area.
            TCellRef[] AsArrayRef = DateTimeField as TCellRef[];
            if (AsArrayRef != null)
            {
                DateTimeField = AsArrayRef[0];
                InternalArrayValue = AsArrayRef[1];
            }

            // An error in either corner is returned before building an area.
            if (DateTimeField is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)DateTimeField;
            if (InternalArrayValue is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)InternalArrayValue;

            TCellRef[] Refs =
            {
				DateTimeField as TCellRef,
				InternalArrayValue as TCellRef
			};

            // A part that is not a reference, such as a number, gives the caller's error instead
            // of a ParserService.
            if (Refs[0] == null) return ButtonText;
            if (Refs[1] == null) return ButtonText;

            // The two-element array becomes the area's single entry, which GetStackValue and
            // ReadFromStream read back as [0][0] and [0][1].
            LinesRenderer = new ParserService(Refs);
            return (TFlxFormulaErrorValue)255;
        }

        /// <summary>
        /// The single-argument readers below all follow one contract. They return an error object
        /// or null. When the argument is an array, it goes to the out array and the scalar stays at
        /// its default. A TMissingArg value also leaves the scalar untouched, so the caller's
        /// default stands.
        /// </summary>
        protected static object Commands2(TParsedTokenList CanBeSet, TFormulaCellContext LengthLength, TEvalState Gender, TEvaluationId FontWeight, ref int DebuggeeState, out object[,] TestStream)
        {
            // Each call takes one argument from the list, so the order of calls decides which
            // argument each reader gets; DeleteStreams depends on this.
            TestStream = null;
            object RetVal = CanBeSet.EvaluateNext(LengthLength, Gender, FontWeight);
            if (RetVal is TFlxFormulaErrorValue) return RetVal;

            TFlxFormulaErrorValue ConvertErr;
            // The checks run in order: an array goes to TestStream, a missing argument is skipped,
            // and only then is ApplyInputType tried. Its out parameter is the caller's ref, so a
            // failed conversion also overwrites the default with 0.
            if (!IsBaseProperty(RetVal, out TestStream) && !(RetVal is TMissingArg) &&  !ApplyInputType(RetVal, out DebuggeeState, out ConvertErr))
                return ConvertErr;

            return null;
        }

        protected static object IsEndToken(TParsedTokenList Mobile, TFormulaCellContext AfterMap, TEvalState HashBitLength, TEvaluationId TotalBytes, bool FixedValue, long TcpSecEndPoint, long ItemsAdded, ref long ExcludePaths, out object[,] PublicProperty)
        {
            PublicProperty = null;
            object RetVal = Mobile.EvaluateNext(AfterMap, HashBitLength, TotalBytes);
            if (RetVal is TFlxFormulaErrorValue) return RetVal;

            TFlxFormulaErrorValue ConvertErr;
            // Same pattern as Commands2, with AddMarshalInfo checking the range TcpSecEndPoint to
            // ItemsAdded and FixedValue allowing fractions.
            if (!IsBaseProperty(RetVal, out PublicProperty) && !(RetVal is TMissingArg) && !AddMarshalInfo(RetVal, TcpSecEndPoint, ItemsAdded, FixedValue, out ExcludePaths, out ConvertErr))
                return ConvertErr;

            return null;
        }

        protected static object BeforeScenario(TParsedTokenList ReferenceList, TFormulaCellContext RotateZoom, TEvalState StartTags, TEvaluationId SetType, ref int IdeTokenCache, out object[,] SendCalls)
        {
            SendCalls = null;
            object RetVal = ReferenceList.EvaluateNext(RotateZoom, StartTags, SetType);
            if (RetVal is TFlxFormulaErrorValue) return RetVal;

            TFlxFormulaErrorValue ConvertErr;
            // Same pattern as Commands2 but reads a signed int by flooring, so -1.5 gives -2
            // rather than an error.
            if (!IsBaseProperty(RetVal, out SendCalls) && !(RetVal is TMissingArg) && !SpecTestSub(RetVal, out IdeTokenCache, out ConvertErr))
                return ConvertErr;

            return null;
        }

        protected static object ReplaceChar3(TParsedTokenList FubuRequest, TFormulaCellContext OriginalPath, TEvalState ThreadName, TEvaluationId LowerCase, ref bool ThreeSection, out object[,] ReorderEvents)
        {
            ReorderEvents = null;
            object RetVal = FubuRequest.EvaluateNext(OriginalPath, ThreadName, LowerCase);
            if (RetVal is TFlxFormulaErrorValue) return RetVal;

            // A null result is skipped like a missing argument, keeping the default, and every
            // conversion failure gives ErrValue rather than a specific error.
            if (!IsBaseProperty(RetVal, out ReorderEvents) && !(RetVal is TMissingArg) && RetVal != null && !UpdateSeats(RetVal, out ThreeSection))
                return TFlxFormulaErrorValue.ErrValue;

            return null;
        }

        protected static object Without(TParsedTokenList Sub2ProperName, TFormulaCellContext Converted, TEvalState AutoHideDelay, TEvaluationId TheString1, ref double ActiveText, out object[,] OtherGuid)
        {
            OtherGuid = null;
            object RetVal = Sub2ProperName.EvaluateNext(Converted, AutoHideDelay, TheString1);
            if (RetVal is TFlxFormulaErrorValue) return RetVal;

            // Dates written as text are read with the context's date system; any conversion
            // failure gives ErrValue.
            if (!IsBaseProperty(RetVal, out OtherGuid) && !(RetVal is TMissingArg) && !TryHandleChar(RetVal, out ActiveText, Converted.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            return null;
        }

        protected static object EndClearPages(TParsedTokenList UseExplict, TFormulaCellContext ActiveElements, TEvalState LoggerOrdinal, TEvaluationId KeyVals, ref string FSyncTrue, out object[,] LetKeyword)
        {
            LetKeyword = null;
            object RetVal = UseExplict.EvaluateNext(ActiveElements, LoggerOrdinal, KeyVals);
            if (RetVal is TFlxFormulaErrorValue) return RetVal;

            // After evaluation this reader can't fail: every non-array, non-missing value is
            // turned into text by ReactiveList.ValueToText.
            if (!IsBaseProperty(RetVal, out LetKeyword) && !(RetVal is TMissingArg))
                FSyncTrue = ReactiveList.ValueToText(RetVal);

            return null;
        }

        protected static object AddSetting(TParsedTokenList CleanShutdown, TFormulaCellContext EnergyOffset, TEvalState PaymentId, TEvaluationId Machine, ref object FullLength, out object[,] JoinIdentifier)
        {
            JoinIdentifier = null;
            object RetVal = CleanShutdown.EvaluateNext(EnergyOffset, PaymentId, Machine);
            if (RetVal is TFlxFormulaErrorValue) return RetVal;

            // The value is kept as evaluated, with no conversion.
            if (!IsBaseProperty(RetVal, out JoinIdentifier) && !(RetVal is TMissingArg))
                FullLength = RetVal;

            return null;
        }

        protected static object DeleteStreams(TParsedTokenList VerifiedEmail, TFormulaCellContext CurrentEntries, TEvalState WriteCount3, TEvaluationId ToolbarIcon, int ThrowException, ref object[] RuleType, ref object[][,] EmittedEvents, TArrayArgKind[] LineStrings, bool ErrorReporting)
        {
            //It's done inverse to change order only reverse order gives out-of-range errors that MS Excel presents.
            for (int i = ThrowException - 1; i >= 0; i--) //Convert to Num
            {
                // Each slot of RuleType must already hold a boxed value of the type its kind
                // unboxes to (int, double, string, bool), or the cast throws InvalidCastException.
                switch (LineStrings[i])
                {
                    case TArrayArgKind.TreeNodes: //Int
                        {
                            // The value is written back before the error check, so with
                            // ErrorReporting on the error then replaces it; with it off the first
                            // error found ends the loop.
                            int Val = (int)RuleType[i];
                            object err = Commands2(VerifiedEmail, CurrentEntries, WriteCount3, ToolbarIcon, ref Val, out EmittedEvents[i]);
                            RuleType[i] = Val;
                            if (err != null)
                            {
                                if (ErrorReporting)
                                {
                                    RuleType[i] = err;
                                }
                                else return err;
                            }
                        }
                        break;
                    case TArrayArgKind.AwaitingStx: //Test sub
                        {
                            int Val = (int)RuleType[i];
                            object err = BeforeScenario(VerifiedEmail, CurrentEntries, WriteCount3, ToolbarIcon, ref Val, out EmittedEvents[i]);
                            RuleType[i] = Val;
                            if (err != null)
                            {
                                if (ErrorReporting)
                                {
                                    RuleType[i] = err;
                                }
                                else return err;
                            }
                        }
                        break;
                    case TArrayArgKind.MethodFilter: //Double
                        {
                            double Val = (double)RuleType[i];
                            object err = Without(VerifiedEmail, CurrentEntries, WriteCount3, ToolbarIcon, ref Val, out EmittedEvents[i]);
                            RuleType[i] = Val;
                            if (err != null)
                            {
                                if (ErrorReporting)
                                {
                                    RuleType[i] = err;
                                }
                                else return err;
                            }
                        }
                        break;
                    case TArrayArgKind.OffParent: //string
                        {
                            string Val = (string)RuleType[i];
                            object err = EndClearPages(VerifiedEmail, CurrentEntries, WriteCount3, ToolbarIcon, ref Val, out EmittedEvents[i]);
                            RuleType[i] = Val;
                            if (err != null)
                            {
                                if (ErrorReporting)
                                {
                                    RuleType[i] = err;
                                }
                                else return err;
                            }
                        }
                        break;
                    case TArrayArgKind.TokenString: //bool
                        {
                            bool Val = (bool)RuleType[i];
                            object err = ReplaceChar3(VerifiedEmail, CurrentEntries, WriteCount3, ToolbarIcon, ref Val, out EmittedEvents[i]);
                            RuleType[i] = Val;
                            if (err != null)
                            {
                                if (ErrorReporting)
                                {
                                    RuleType[i] = err;
                                }
                                else return err;
                            }
                        }
                        break;
                    case TArrayArgKind.LoadedState: //object
                        {
                            object Val = RuleType[i];
                            object err = AddSetting(VerifiedEmail, CurrentEntries, WriteCount3, ToolbarIcon, ref Val, out EmittedEvents[i]);
                            RuleType[i] = Val;
                            if (err != null)
                            {
                                if (ErrorReporting)
                                {
                                    RuleType[i] = err;
                                }
                                else return err;
                            }
                        }
                        break;
                    case TArrayArgKind.Navigators: //string[,]
                        {
                            string Val = (string)RuleType[i];
                            object[,] Result = null;
                            object err = EndClearPages(VerifiedEmail, CurrentEntries, WriteCount3, ToolbarIcon, ref Val, out Result);
                            // An array argument is converted cell by cell to text right here; its
                            // array is never stored in EmittedEvents, so DeployElevated treats
                            // this argument as a scalar string[,] and doesn't broadcast over it.
                            if (Result != null)
                            {
                                string[,] AsString = new string[Result.GetLength(0), Result.GetLength(1)];
                                for (int si = 0; si < Result.GetLength(0); si++)
                                {
                                    for (int j = 0; j < Result.GetLength(1); j++)
                                    {
                                        AsString[si, j] = ReactiveList.ValueToText(Result[si, j]);
                                    }
                                }

                                RuleType[i] = AsString;
                            }
                            else
                            {
                                // A scalar still becomes a 1x1 string[,], so this slot holds a
                                // string[,] whenever the call succeeds.
                                string[,] AsString = new string[1, 1];
                                AsString[0, 0] = Val;
                                RuleType[i] = AsString; //string[,]
                            }

                            if (err != null)
                            {
                                if (ErrorReporting)
                                {
                                    RuleType[i] = err;
                                }
                                else return err;
                            }
                        }
                        break;

                }
            }

            return null;
        }

        /// <summary>
        /// Reads cell [AddDevices, RouteLength] of one array argument as the kind ResponseStatus,
        /// for element-wise evaluation. A failure writes the error into the result cell NSDiag and
        /// returns false. A TMissingArg cell takes IsLcid, the original default. The object kind
        /// lets errors through as values.
        /// </summary>
        protected static bool CheckIsFaulted(ref object[,] NSDiag, ref object[,] LeaseId, int AddDevices, int RouteLength, object IsLcid, out object CompletionText, TArrayArgKind ResponseStatus, bool Content)
        {
            // Starts as ErrNA, which is what a caller sees if the switch below finds no matching
            // kind.
            CompletionText = TFlxFormulaErrorValue.ErrNA;
            // EnumDiff broadcasts a single row or column, so a 1x3 argument read at row 2 gives
            // its row 0 value, while a cell beyond its size gives ErrNA.
            object Val = EnumDiff(LeaseId, AddDevices, RouteLength);
            // For every kind except LoadedState an error cell is copied into the result cell and
            // stops that cell's evaluation.
            if (Val is TFlxFormulaErrorValue && ResponseStatus != TArrayArgKind.LoadedState)
            {
                NSDiag[AddDevices, RouteLength] = Val;
                return false;
            }

            // A missing cell takes IsLcid, the default saved before DeleteStreams changed the
            // argument slots.
            if (Val is TMissingArg)
            {
                CompletionText = IsLcid;
                return true;
            }

            TFlxFormulaErrorValue TmpErr;

            switch (ResponseStatus)
            {
                case TArrayArgKind.TreeNodes:
                    int IVal;
                    if (!ApplyInputType(Val, out IVal, out TmpErr))
                    {
                        NSDiag[AddDevices, RouteLength] = TmpErr;
                        return false;
                    }

                    CompletionText = IVal;
                    return true;

                case TArrayArgKind.AwaitingStx:
                    int IVal2;
                    if (!SpecTestSub(Val, out IVal2, out TmpErr))
                    {
                        NSDiag[AddDevices, RouteLength] = TmpErr;
                        return false;
                    }
                    CompletionText = IVal2;
                    return true;

                case TArrayArgKind.MethodFilter:
                    double DVal;

                    if (!Whitespace(Val, out DVal, Content))
                    {
                        NSDiag[AddDevices, RouteLength] = TFlxFormulaErrorValue.ErrValue;
                        return false;
                    }

                    CompletionText = DVal;
                    return true;

                case TArrayArgKind.OffParent:
                    CompletionText = ReactiveList.ValueToText(Val);
                    return true;


                case TArrayArgKind.TokenString:
                    // A null cell reads as false here, where the scalar reader ReplaceChar3 would
                    // keep the default.
                    if (Val == null)
                        CompletionText = false;
                    else
                    {
                        bool BVal;
                        if (!UpdateSeats(Val, out BVal))
                        {
                            NSDiag[AddDevices, RouteLength] = TFlxFormulaErrorValue.ErrValue;
                            return false;
                        }

                        CompletionText = BVal;
                    }

                    return true;

                case TArrayArgKind.LoadedState:
                    CompletionText = Val;
                    return true;

                case TArrayArgKind.Navigators:
                    {
                        // A cell holding an array is turned into a text array; any other value
                        // becomes a 1x1 text array.
                        object[,] AsArray = Val as object[,];
                        if (AsArray != null)
                        {
                            string[,] AsString = new string[AsArray.GetLength(0), AsArray.GetLength(1)];
                            for (int i = 0; i < AsArray.GetLength(0); i++)
                            {
                                for (int j = 0; j < AsArray.GetLength(1); j++)
                                {
                                    AsString[i, j] = ReactiveList.ValueToText(AsArray[i, j]);
                                }
                            }
                            CompletionText = AsString;
                        }
                        else
                        {
                            string[,] AsString = new string[1, 1];
                            AsString[0, 0] = ReactiveList.ValueToText(Val);
                            CompletionText = AsString;
                        }

                        return true;
                    }

                // An unlisted kind fails without writing anything to the result cell.
                default:
                    return false;
            }

        }

        /// <summary>
        /// Per-cell reader for non-negative ints: error cells are copied into ShowSpinner and
        /// conversion errors from ApplyInputType are written there too.
        /// </summary>
        protected static bool RemovePair(ref object[,] ShowSpinner, ref object[,] Stepper, int MatchIndex, int IsOther, out int IsConditional)
        {
            IsConditional = 0;

            object Val = EnumDiff(Stepper, MatchIndex, IsOther);
            if (Val is TFlxFormulaErrorValue)
            {
                ShowSpinner[MatchIndex, IsOther] = Val;
                return false;
            }

            TFlxFormulaErrorValue TmpErr;
            if (!ApplyInputType(Val, out IsConditional, out TmpErr))
            {
                ShowSpinner[MatchIndex, IsOther] = TmpErr;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Per-cell version of AddMarshalInfo: range PrimaryAddress to Predecessors, with
        /// ReleaseDate allowing fractions.
        /// </summary>
        protected static bool OverloadName(bool ReleaseDate, long PrimaryAddress, long Predecessors, ref object[,] IsLocalHoliday, ref object[,] SomeCoolValues, int IsAtSafePoint, int SomeValuefff, out long LastSendTime)
        {
            LastSendTime = 0;
            object Val = EnumDiff(SomeCoolValues, IsAtSafePoint, SomeValuefff);
            if (Val is TFlxFormulaErrorValue)
            {
                IsLocalHoliday[IsAtSafePoint, SomeValuefff] = Val;
                return false;
            }

            TFlxFormulaErrorValue TmpErr;
            if (!AddMarshalInfo(Val, PrimaryAddress, Predecessors, ReleaseDate, out LastSendTime, out TmpErr))
            {
                IsLocalHoliday[IsAtSafePoint, SomeValuefff] = TmpErr;
                return false;
            }

            return true;

        }

        /// <summary>
        /// Per-cell signed int reader by flooring, writing SpecTestSub's error into the result
        /// cell.
        /// </summary>
        protected static bool DatabaseExists(ref object[,] Storey, ref object[,] PressAnyKey, int MaxLevel, int CursorID, out int BTreeLocations)
        {
            BTreeLocations = 0;
            object Val = EnumDiff(PressAnyKey, MaxLevel, CursorID);
            if (Val is TFlxFormulaErrorValue)
            {
                Storey[MaxLevel, CursorID] = Val;
                return false;
            }

            TFlxFormulaErrorValue TmpErr;
            if (!SpecTestSub(Val, out BTreeLocations, out TmpErr))
            {
                Storey[MaxLevel, CursorID] = TmpErr;
                return false;
            }
            return true;
        }

        protected static bool NotifyExited(ref object[,] NoEncryption, ref object[,] UtcIssued, int ParsedName, int LineItems, out bool Birthday)
        {
            Birthday = false;
            object Val = EnumDiff(UtcIssued, ParsedName, LineItems);
            if (Val is TFlxFormulaErrorValue)
            {
                NoEncryption[ParsedName, LineItems] = Val;
                return false;
            }

            // A null cell is read as false.
            if (!UpdateSeats(Val ?? false, out Birthday))
            {
                NoEncryption[ParsedName, LineItems] = TFlxFormulaErrorValue.ErrValue;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Per-cell double reader; any failure writes ErrValue into the result cell.
        /// </summary>
        protected static bool CharLeft(ref object[,] MediaBlocks, ref object[,] EmptyContent, int FormatProvider, int IsBsonMinKey, out double IsInNativeCode, bool IsRetryable)
        {
            IsInNativeCode = 0;
            object Val = EnumDiff(EmptyContent, FormatProvider, IsBsonMinKey);
            if (Val is TFlxFormulaErrorValue)
            {
                MediaBlocks[FormatProvider, IsBsonMinKey] = Val;
                return false;
            }

            if (!Whitespace(Val, out IsInNativeCode, IsRetryable))
            {
                MediaBlocks[FormatProvider, IsBsonMinKey] = TFlxFormulaErrorValue.ErrValue;
                return false;
            }

            return true;
        }

        protected static bool ResolveCref(ref object[,] GuidId, ref object[,] ReturnToUrl, int Recover, int AsObjectId, out string DummyProp)
        {
            object Val = EnumDiff(ReturnToUrl, Recover, AsObjectId);
            if (Val is TFlxFormulaErrorValue)
            {
                GuidId[Recover, AsObjectId] = Val;
                DummyProp = "";
                return false;
            }

            // Only an error cell fails; any other value, null included, becomes text.
            DummyProp = ReactiveList.ValueToText(Val);
            return true;
        }

        internal static bool DoCreate(ref object[,] AtLineStart, ref char[,] DataForSpan, int VerifyText, int Descendents, out char NextPage)
        {
            NextPage = '\0';
            bool OutOfBounds;
            // ReadAcl uses the same broadcasting as EnumDiff; a null or too small char array marks
            // the cell ErrNA.
            NextPage = ReadAcl(DataForSpan, VerifyText, Descendents, out OutOfBounds);
            if (OutOfBounds)
            {
                AtLineStart[VerifyText, Descendents] = TFlxFormulaErrorValue.ErrNA;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false if the element at ServicePoint, TypeOfToken is an error, and sets the element and MergePolicy to the error.
        /// </summary>
        internal static bool TestSaveClass(ref object[,] MaximumSize, ref object[,] Aggregator, int ServicePoint, int TypeOfToken, out object MergePolicy)
        {
            // MergePolicy receives whatever cell EnumDiff returns, error or not, so the caller
            // always sees the read value.
            MergePolicy = null;

            MergePolicy = EnumDiff(Aggregator, ServicePoint, TypeOfToken);
            if (MergePolicy is TFlxFormulaErrorValue)
            {
                MaximumSize[ServicePoint, TypeOfToken] = MergePolicy;
                return false;
            }
            
            return true;
        }

        protected object DeployElevated(TParsedTokenList FixedLength, TFormulaCellContext ExpiredMessage, TEvalState VimBufferData, TEvaluationId Expired, int Iteration, ref object[] ProfileName, TArrayArgKind[] UrlReferrer, bool IsInvalid)
        {
            object[] ClonePri = (object[])ProfileName.Clone(); //We need to clone as arguments that are in ref could have both error codes and values.

            // One slot per argument; DeleteStreams fills it for array arguments and leaves it null
            // for scalars.
            object[][,] ArgRef = new object[ProfileName.Length][,];
            // With IsInvalid false the first argument error ends the call; with it true the errors
            // stay in their ProfileName slots for SetPinvokeMap to see.
            object Err = DeleteStreams(FixedLength, ExpiredMessage, VimBufferData, Expired, Iteration, ref ProfileName, ref ArgRef, UrlReferrer, IsInvalid);
            if (Err != null) return Err;

            // Element-wise evaluation only happens when at least one argument was an array.
            bool MustMerge = false;
            for (int i = 0; i < ArgRef.Length; i++)
            {
                if (ArgRef[i] != null)
                {
                    MustMerge = true;
                    break;
                }
            }

            if (MustMerge)
            {
                int Width = 1;
                int Height = 1;
                // OnComplete wraps each scalar into a 1x1 array and grows the size to the largest
                // dimensions. Example: arguments of 3x1 and 1x4 give a 3x4 result, each broadcast
                // along its single row or column.
                for (int i = 0; i < ArgRef.Length; i++)
                {
                    OnComplete(ref ArgRef[i], ProfileName[i], ref Width, ref Height);
                }

                // Width is the first dimension here, matching CreateCache's first ref parameter.
                // Sizes that don't line up, such as 3x1 with 2x1, leave the extra cells ErrNA
                // through EnumDiff.
                object[,] Result = new object[Width, Height];
                for (int i = 0; i < Result.GetLength(0); i++)
                {
                    for (int j = 0; j < Result.GetLength(1); j++)
                    {
                        bool IsGood = true;
                        for (int k = 0; k < ArgRef.Length; k++)
                        {
                            object Val;
                            // Each argument is read for cell (i, j) with its saved default; the
                            // first failure leaves its error in Result[i, j] and the cell is not
                            // evaluated.
                            if (!CheckIsFaulted(ref Result, ref ArgRef[k], i, j, ClonePri[k], out Val, UrlReferrer[k], ExpiredMessage.Dates1904))
                            {
                                IsGood = false;
                                break;
                            }

                            // ProfileName is reused as scratch for each cell, so after the loop it
                            // holds the values of the last cell read.
                            ProfileName[k] = Val;
                        }

                        if (IsGood)
                        {
                            // The same override that computes scalar results computes each cell
                            // from that cell's converted values.
                            Result[i, j] = SetPinvokeMap(ExpiredMessage, ProfileName);
                        }
                    }
                }

                // A 1x1 result comes back as a scalar.
                return Answer(SetFullName(Result));
            }

            // With no array arguments the function runs once on the converted scalars.
            return SetPinvokeMap(ExpiredMessage, ProfileName);
        }

        /// <summary>
        /// Derived tokens override this to compute from converted arguments; the base gives ErrNA.
        /// </summary>
        protected virtual object SetPinvokeMap(TFormulaCellContext IsInitialized, object[] VisibleFlag)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// Comparison with error values reported through HasEndTag and a 0 result.
        /// </summary>
        internal static int Splice(object Constraints, object MarkerColor, out TFlxFormulaErrorValue HasEndTag)
        {
            return GetChain(Constraints, MarkerColor, false, out HasEndTag);
        }

        //if the objects are not compatible returns -1 or 1.
        internal static int GetChain(object Preferred, object RootUsingScope, bool LastExtentSize, out TFlxFormulaErrorValue FloatRect)
        {
            // With LastExtentSize on, errors sort before every other value and are compared with
            // one another. With it off, an error in either value is reported through FloatRect and
            // the result is 0. Empty values take the zero of the other type. Numbers sort before
            // text and text before bools, text compares ignoring case in the current culture, and
            // other types give ErrNA with 0.
            FloatRect = (TFlxFormulaErrorValue)255;
            // Rich text (a cell of several fonts) compares as its text.
            if (Preferred is TRichString) Preferred = Preferred.ToString();
            if (RootUsingScope is TRichString) RootUsingScope = RootUsingScope.ToString();

            //Error codes should always be sorted before empty cells.
            if (LastExtentSize)
            {
                TFlxFormulaErrorValue XlsErrRef;
                // A first value recognized as an error sorts first (-1) unless the second is one
                // too; a second that is an error and a first that is not gives 1.
                if (FlxUtils.IsValType(Preferred, out XlsErrRef))
                {
                    TFlxFormulaErrorValue XlsErr;
                    if (FlxUtils.IsValType(RootUsingScope, out XlsErr))
                        return XlsErrRef.CompareTo(XlsErr);
                    else
                        return -1;
                }
                else if (RootUsingScope is TFlxFormulaErrorValue)
                    return 1;
            }
            else
            {
                // The first value's error takes precedence when both are errors.
                if (Preferred is TFlxFormulaErrorValue)
                {
                    FloatRect = (TFlxFormulaErrorValue)Preferred;
                    return 0;
                }
                else if (RootUsingScope is TFlxFormulaErrorValue)
                {
                    FloatRect = (TFlxFormulaErrorValue)RootUsingScope;
                    return 0;
                }
            }

            //Empty Cells
            if (Preferred == null)
            {
                // Two empties are equal. An empty against 5.0 reads as 0.0 and gives -1; against
                // "a" it reads as "" and gives -1; against true it reads as false.
                if (RootUsingScope == null) return 0;
                if (RootUsingScope is double) Preferred = 0.0;
                if (RootUsingScope is string)
                    Preferred = string.Empty;
                if (RootUsingScope is Boolean) Preferred = false;
            }
            if (RootUsingScope == null)
            {
                if (Preferred is double) RootUsingScope = 0.0;
                if (Preferred is string)
                    RootUsingScope = string.Empty;
                if (Preferred is Boolean) RootUsingScope = false;
            }


            // Numbers sort below every other type.
            if (Preferred is Double)
            {
                if (RootUsingScope is Double) return ((double)Preferred).CompareTo((double)RootUsingScope);
                return -1;
            }

            if (Preferred is string)
            {
                // Text sorts above numbers and below everything else, so "abc" against 5.0 gives
                // 1.
                if (RootUsingScope is string) return string.Compare((string)Preferred, (string)RootUsingScope, StringComparison.CurrentCultureIgnoreCase);
                if (RootUsingScope is Double) return 1;
                //anything else.
                return -1;
            }

            // A bool sorts above numbers and text; a bool against any other type falls through to
            // ErrNA.
            if (Preferred is bool)
            {
                if (RootUsingScope is bool) return ((bool)Preferred).CompareTo((bool)RootUsingScope);
                if (RootUsingScope is Double || RootUsingScope is string) return 1;
            }

            // Pairs that match none of the cases above, such as dates or a missing argument
            // against a value, end here.
            FloatRect = TFlxFormulaErrorValue.ErrNA;
            return 0;
        }

        internal static bool AppendType(string IsSpecialCss)
        {
            // Null has no wildcards; "a~b" and "x*" are true, "abc" is false.
            if (IsSpecialCss == null) return false;

            for (int i = 0; i < IsSpecialCss.Length; i++)
            {
                if (IsSpecialCss[i] == '?') return true; //any single character
                if (IsSpecialCss[i] == '*') return true; //any number of characters
                if (IsSpecialCss[i] == '~') return true; //do not treat the following character as a wildcard.
            }

            return false;
        }

        /// <summary>
        /// Matches text against a pattern. Unless VimBuffer is set, BreakAfter is text and
        /// RunningVersion is not null, it falls back to ordinary comparison. In the text case only
        /// 0 (match) or -1 come back, never 1, so callers can use it for equality but not for
        /// ordering, and SecurePassword is not read.
        /// </summary>
        internal static int GetResource(object BreakAfter, object SecurePassword, string RunningVersion, bool SubNarf, bool VimBuffer, bool MinLength, out TFlxFormulaErrorValue AlphaBlending)
        {
            //Numbers and bools, compare quickly.
            if (!VimBuffer)
            {
                return TParsedToken.Splice(BreakAfter, SecurePassword, out AlphaBlending);
            }

            string Xx = BreakAfter as string;

            //and of course, if any of the arguments is a number, compare as usual.
            if (Xx == null)
            {
                return TParsedToken.Splice(BreakAfter, SecurePassword, out AlphaBlending);
            }

            if (RunningVersion == null)
            {
                return TParsedToken.Splice(BreakAfter, SecurePassword, out AlphaBlending);
            }

            // AlphaBlending must be assigned on this path too; the value is not an error.
            AlphaBlending = (TFlxFormulaErrorValue)255; //Just initialize some value. will be ignored.
            if (SubNarf)
            {
                // With SubNarf set, ExportSym.EnsureCapacity compares with RunningVersion as the
                // pattern and Xx as the text, ignoring case in the current culture, with MinLength
                // passed through.
                if (ExportSym.EnsureCapacity(RunningVersion, Xx, StringComparison.CurrentCultureIgnoreCase, MinLength)) return 0;
            }
            else
            {
                // Without SubNarf, only an exact match ignoring case counts.
                if (string.Equals(Xx, RunningVersion, StringComparison.OrdinalIgnoreCase)) return 0;
            }


            return -1;
        }

        /// <summary>
        /// Tests whether two values have the same runtime type. A null first value gives false; a
        /// null second value counts as 0.0, so it matches only a double first value.
        /// </summary>
        protected static bool BuildPath(object ForwardEmails, object RemoteUsername)
        {
            if (ForwardEmails == null) return false;
            if (ForwardEmails is TRichString) ForwardEmails = ForwardEmails.ToString(); // rich text is text, as ReadFile reads it

            if (RemoteUsername == null) RemoteUsername = 0.0;

            // Exact type equality: a derived type doesn't match its base type.
            return ForwardEmails.GetType() == RemoteUsername.GetType();
        }

        /// <summary>
        /// Records the list position at the start of each of the FArgCount arguments. If Retrieve
        /// fails, OutStream is set and the array is returned early with its later entries left 0.
        /// Example: with three arguments and a failure on the second, entries 0 and 1 are set and
        /// entry 2 stays 0.
        /// </summary>
        protected int[] PullWrapped(TParsedTokenList OptionName, out bool OutStream)
        {
            int[] Res = new int[FArgCount];
            for (int i = 0; i < FArgCount; i++)
            {
                Res[i] = OptionName.AssignTest();
                if (!OptionName.Retrieve())
                {
                    OutStream = true;
                    return Res;
                }
            }

            OutStream = false;
            return Res;
        }

        protected static object ReadFile(object CommitStampEnd, bool OnErrorHook)
        {
            // A formula sees rich text (a cell of several fonts) as its text.
            if (CommitStampEnd is TRichString) return CommitStampEnd.ToString();
            // TExcelTypes.ConvertToAllowedObject receives OnErrorHook, which the callers pass as
            // their date-system flag.
            return TExcelTypes.ConvertToAllowedObject(CommitStampEnd, OnErrorHook);
        }

        public static object GetValidators(object BaseClassMap, bool Ancestors, bool Accuracy)
        {
            // A missing argument is kept as it is when Ancestors is set and becomes null
            // otherwise.
            if (BaseClassMap is TMissingArg)
            {
                if (Ancestors)
                    return BaseClassMap;
                else
                    return null;
            }

            // A 3D range and a ScriptBundle pass through without conversion.
            TXls3DRange ThreeDRef = BaseClassMap as TXls3DRange;
            if (ThreeDRef != null) return ThreeDRef;

            if (BaseClassMap is ScriptBundle) return BaseClassMap;

            // Arrays are converted cell by cell and other values through ReadFile.
            return Diamond(BaseClassMap, Ancestors, Accuracy);
        }

        [return: Alias("TFormulaValue")]
        private static object Diamond(object StrokeColor, bool AsRegex, bool AtTime)
        {
            object[,] ArrayRef = StrokeColor as object[,];
            if (ArrayRef != null)
            {
                for (int i = 0; i < ArrayRef.GetLength(0); i++)
                {
                    for (int j = 0; j < ArrayRef.GetLength(1); j++)
                    {
                        // The array is converted in place and the same instance returned, so the
                        // caller's array changes too.
                        ArrayRef[i, j] = TParsedToken.GetValidators(ArrayRef[i, j], AsRegex, AtTime);
                    }
                }
                return ArrayRef;
            }

            // Scalars go through ReadFile, which turns rich text into plain text.
            return ReadFile(StrokeColor, AtTime);
        }

        /// <summary>
        /// Returns ten to the power of the digit count as a decimal, with the count clamped to
        /// -15..15 and cut toward zero. Example: 2.7 gives 100, -3 gives 0.001, 40 gives 1E+15, and
        /// 0 gives decimal.Zero rather than 1, which GetComment tests for.
        /// </summary>
        internal static decimal ResumeTriggers(double ActiveArgument)
        {
            int Dif = (ActiveArgument > 15) ? 15 : ((ActiveArgument < -15) ? -15 : (int)ActiveArgument);

            // A zero count returns Zero so GetComment can round to whole numbers without scaling.
            if (Dif == 0) return decimal.Zero;

            if (Dif > 0)
            {
                if (Dif > 15) Dif = 15;
                decimal DS = 10;
                for (int i = 1; i < Dif; i++) DS *= 10;
                return DS;
            }
            else
            {
                if (Dif < -15) Dif = -15;
                decimal DS = 1E-1m;
                for (int i = 1; i < -Dif; i++) DS /= 10;
                return DS;
            }
        }

        internal static double GetComment(double TheGuid1, double OverflowAction)
        {
            // Rounds half away from zero to OverflowAction digits. Example: 2.345 at 2 digits
            // scales by 100, floor(234.5 + 0.5) = 235, giving 2.35; -2.5 at 0 digits gives -3;
            // 1234 at -2 digits gives floor(12.34 + 0.5) / 0.01 = 1200.
            decimal headersContentType = ResumeTriggers(OverflowAction);
            // Scaled past 1E+28 (which the decimal product can't hold) the digit rounded at lies far
            // beyond the 15 a double holds, so the value stays as it is: ROUND(1E+14,15) is 1E+14.
            if (System.Math.Abs(TheGuid1) * (double)headersContentType >= 1E+28) return TheGuid1;
            // Magnitudes between 1E-20 and 1E+20 are worked in decimal so a value like 2.345
            // scales exactly; outside that range a decimal can't hold the value with enough
            // digits, so double math is used.
            if (TheGuid1 > -1E+20 && TheGuid1 < 1E+20 && (TheGuid1 > 1E-20 || TheGuid1 < -1E-20))
            {
                // A zero scale means zero digits: round to a whole number without dividing.
                if (headersContentType == decimal.Zero)
                    return (double)decimal.Floor(System.Math.Abs((decimal)TheGuid1) + 5e-1m) * System.Math.Sign(TheGuid1);
                else
                    return (double)(decimal.Floor(System.Math.Abs((decimal)TheGuid1) * headersContentType + 5e-1m) / headersContentType) * System.Math.Sign(TheGuid1);
            }
            else
            {
                // Zero takes this branch and gives 0, since Sign(0) is 0.
                if (headersContentType == decimal.Zero)
                    return System.Math.Floor(System.Math.Abs(TheGuid1) + 0.5) * System.Math.Sign(TheGuid1);
                else
                    return System.Math.Floor(System.Math.Abs(TheGuid1) * (double)headersContentType + 0.5) / (double)headersContentType * System.Math.Sign(TheGuid1);
            }
        }

        /// <summary>
        /// Checks one-based indices: the first against 1..65531, the second against
        /// FlxConsts.MaxRowCount and the third against FlxConsts.MaxColCount.
        /// </summary>
        internal static bool Serializer(int OffLabel, int ScriptName, int HasImage)
        {
            if (OffLabel < 1 || OffLabel > 65531) return false;
            if (ScriptName < 1 || ScriptName > FlxConsts.MaxRowCount) return false;
            if (HasImage < 1 || HasImage > FlxConsts.MaxColCount) return false;
            return true;
        }

        /// <summary>
        /// Puts each pair in ascending order in place: the first two arguments together, then the
        /// third with the fifth and the fourth with the sixth. Example: 9 and 2 in the third and
        /// fifth become 2 and 9.
        /// </summary>
        internal static void SendRunnerPage(ref int BaseString, ref int Counter5, ref int MockTaskItems, ref int AssetsDir, ref int LogMessages, ref int FindAppData)
        {
            if (Counter5 < BaseString)
            {
                int Tmp = Counter5;
                Counter5 = BaseString;
                BaseString = Tmp;
            }

            if (LogMessages < MockTaskItems)
            {
                int Tmp = LogMessages;
                LogMessages = MockTaskItems;
                MockTaskItems = Tmp;
            }

            if (FindAppData < AssetsDir)
            {
                int Tmp = FindAppData;
                FindAppData = AssetsDir;
                AssetsDir = Tmp;
            }
        }

        internal static void TestVerbose(ref TCellRef Allocation, ref TCellRef SerializedData)
        {
            if (Allocation == null || SerializedData == null) return;

            // The limit is one past the row count of the first corner's sheet; corners on
            // different sheets or workbooks use the larger of the two counts.
            int VariantOne = Allocation.Defaulto.GetRowCount(Allocation.FireMethod) + 1;
            //check beginning and end of ranges must be the same.
            if (Allocation.FireMethod != SerializedData.FireMethod || Allocation.Defaulto != SerializedData.Defaulto)
            {
                int VariantTwo = SerializedData.Defaulto.GetRowCount(SerializedData.FireMethod) + 1;
                VariantOne = System.Math.Max(VariantOne, VariantTwo);
            }

            // A first corner beyond the limit raises the limit to its own GetterRole, so only the
            // second corner is ever changed. Example: row count 10 gives limit 11, so a second
            // corner of 100 becomes 11, but with a first corner of 20 it becomes 20.
            if (Allocation.GetterRole > VariantOne) VariantOne = Allocation.GetterRole;
            if (SerializedData.GetterRole > VariantOne) SerializedData.GetterRole = VariantOne;
        }

        /// <summary>
        /// Wraps a scalar argument into a 1x1 array and grows ResourceName and NumberOne to at
        /// least its dimensions.
        /// </summary>
        protected static void OnComplete(ref object[,] RestartMessage, object DefaultKey, ref int ResourceName, ref int NumberOne)
        {
            TParsedToken.SetName(ref RestartMessage, DefaultKey);
            TParsedToken.CreateCache(RestartMessage, ref ResourceName, ref NumberOne);
        }

        /// <summary>
        /// Two-argument form of OnComplete, sharing one pair of sizes.
        /// </summary>
        protected static void DualIdentifier(ref object[,] Battery, ref object[,] NavPage3, object IsSuccess, object PreField, ref int MyString, ref int ParentContext)
        {
            TParsedToken.SetName(ref Battery, IsSuccess);
            TParsedToken.SetName(ref NavPage3, PreField);

            TParsedToken.CreateCache(Battery, ref MyString, ref ParentContext);
            TParsedToken.CreateCache(NavPage3, ref MyString, ref ParentContext);
        }

        /// <summary>
        /// Three-argument form: scalars are wrapped, the sizes grow to the largest first and second
        /// dimensions, and FixedInstances gets that shape. Height is the first dimension here.
        /// </summary>
        protected static void Populate(ref object[,] ArrayItemCount, ref object[,] AsBsonSymbol, ref object[,] WriteWindow, object FormattingMode, object Collection, object CurrentFrame, out object[,] FixedInstances)
        {
            TParsedToken.SetName(ref ArrayItemCount, FormattingMode);
            TParsedToken.SetName(ref AsBsonSymbol, Collection);
            TParsedToken.SetName(ref WriteWindow, CurrentFrame);

            int Width = 1;
            int Height = 1;

            // Both sizes start at 1, so three 1x1 arguments give a 1x1 result.
            TParsedToken.CreateCache(ArrayItemCount, ref Height, ref Width);
            TParsedToken.CreateCache(AsBsonSymbol, ref Height, ref Width);
            TParsedToken.CreateCache(WriteWindow, ref Height, ref Width);

            FixedInstances = new object[Height, Width];
        }

        /// <summary>
        /// For an array argument, returns it together with an empty result array of the same shape;
        /// for any other value, both arrays are null and the result is false.
        /// </summary>
        internal static bool RegisterSkills(object LastDocument, out object[,] EndColor, out object[,] IsBsonMaxKey)
        {
            EndColor = null;
            IsBsonMaxKey = LastDocument as object[,];
            if (IsBsonMaxKey == null) return false;
            EndColor = new object[IsBsonMaxKey.GetLength(0), IsBsonMaxKey.GetLength(1)];
            return true;
        }

        internal static bool IsBaseProperty(object SeatType, out object[,] NamespaceToken)
        {
            NamespaceToken = SeatType as object[,];
            if (NamespaceToken == null) return false;

            return true;
        }

        /// <summary>
        /// Only a null array is replaced; an existing array is left as it is even if it is larger
        /// than 1x1.
        /// </summary>
        internal static void SetName(ref object[,] ClientCorrId, object OhlohUser)
        {
            if (ClientCorrId == null)
            {
                ClientCorrId = new object[1, 1];
                ClientCorrId[0, 0] = OhlohUser;
            }
        }

        /// <summary>
        /// Reads cell offset (DebugMode, LocalInfo) from an array, or through PortType's sheet at
        /// the corner plus that offset. Unlike EnumDiff there is no broadcasting: an index past
        /// either array size gives ErrNA.
        /// </summary>
        protected object IsUpperCase(TEvalState PluginsPath, TEvaluationId ProgressColour, object[,] Exponent, TCellRef PortType, TCellRef BottomFrames, int DebugMode, int LocalInfo)
        {
            if (Exponent != null)
            {
                if (DebugMode >= Exponent.GetLength(0) || LocalInfo >= Exponent.GetLength(1))
                    return TFlxFormulaErrorValue.ErrNA;
                return Exponent[DebugMode, LocalInfo];
            }

            // The reference path asks the sheet for the cell relative to PortType's GetterRole and
            // Scrollable; when Exponent is null it needs PortType.
            return PortType.Defaulto.Adjust(PortType.FireMethod, PortType.GetterRole + DebugMode,
                PortType.Scrollable + LocalInfo, -1, PluginsPath, ProgressColour);

        }

        /// <summary>
        /// Same shape on both dimensions; neither array may be null.
        /// </summary>
        internal static bool Stylize(object[,] Called, object[,] RequestTimeout)
        {
            return Called.GetLength(0) == RequestTimeout.GetLength(0) && Called.GetLength(1) == RequestTimeout.GetLength(1);
        }

        internal static bool CombinePath(object[,] SpaRoom4)
        {
            return SpaRoom4.GetLength(0) == 1 && SpaRoom4.GetLength(1) == 1;
        }

        /// <summary>
        /// Compatible when either array is null, the shapes match, or either one is 1x1 and can be
        /// broadcast. Example: 3x2 with 1x1 is true, 3x2 with 2x3 is false.
        /// </summary>
        internal static bool ReadConstant(object[,] Prepend, object[,] IsReadonly)
        {
            if (Prepend == null || IsReadonly == null) return true;

            if (Prepend.GetLength(0) == IsReadonly.GetLength(0) && Prepend.GetLength(1) == IsReadonly.GetLength(1)) return true;

            if (CombinePath(Prepend)) return true;
            if (CombinePath(IsReadonly)) return true;

            return false;
        }

        internal static object[,] GetFamily(object[,] PresetValues, object[,] GeneratedCss)
        {
            // && binds tighter than ||: the first array decides the shape unless it is null or at
            // most 1x1. Example: 1x5 first gives 1x5; 1x1 first with 3x2 second gives 3x2; both
            // null gives 1x1.
            if (PresetValues == null || PresetValues.GetLength(0) <= 1 && PresetValues.GetLength(1) <= 1)
            {
                if (GeneratedCss == null) return new object[1, 1];
                else return new object[GeneratedCss.GetLength(0), GeneratedCss.GetLength(1)];
            }

            return new object[PresetValues.GetLength(0), PresetValues.GetLength(1)];
        }

        internal static void CreateCache(object[,] PersistNull, ref int IndexName, ref int VarianceToken)
        {
            // Sizes below 1 are raised to 1 first, so a null array still leaves both at least 1.
            if (IndexName < 1) IndexName = 1;
            if (VarianceToken < 1) VarianceToken = 1;

            if (PersistNull == null) return;

            // Sizes only grow: 2x3 after 4x1 gives 4 by 3.
            if (PersistNull.GetLength(0) > IndexName) IndexName = PersistNull.GetLength(0);
            if (PersistNull.GetLength(1) > VarianceToken) VarianceToken = PersistNull.GetLength(1);

        }

        internal static object EnumDiff(object[,] MethodGroup, int LocationsBag, int HasConstraints)
        {
            // A null array reads as null, which the per-cell readers treat as an empty value.
            if (MethodGroup == null) return null;

            // A single row or column is broadcast: a 1x3 array read at (2, 1) gives cell (0, 1);
            // an index past a longer dimension gives ErrNA.
            if (MethodGroup.GetLength(0) == 1) LocationsBag = 0;
            if (MethodGroup.GetLength(1) == 1) HasConstraints = 0;
            if (LocationsBag >= MethodGroup.GetLength(0) || HasConstraints >= MethodGroup.GetLength(1)) return TFlxFormulaErrorValue.ErrNA;
            return MethodGroup[LocationsBag, HasConstraints];
        }

        internal static char ReadAcl(char[,] GetMethod, int SymbolWriter, int IsPointer, out bool InsertedText)
        {
            // InsertedText starts true and is cleared only when a real cell is read, so a null or
            // too small array returns '\0' with it set.
            InsertedText = true;

            if (GetMethod == null) return '\0';
            if (GetMethod.GetLength(0) == 1) SymbolWriter = 0;
            if (GetMethod.GetLength(1) == 1) IsPointer = 0;
            if (SymbolWriter >= GetMethod.GetLength(0) || IsPointer >= GetMethod.GetLength(1)) return '\0';
            InsertedText = false;
            return GetMethod[SymbolWriter, IsPointer];
        }

        internal virtual TParsedToken TestNoLock()
        {
            // MemberwiseClone copies fields shallowly, so any reference a derived token holds is
            // shared with the copy.
            return (TParsedToken)MemberwiseClone();
        }

        /// <summary>
        /// The base returns the same token for any kind and cache; derived tokens may return a
        /// different one.
        /// </summary>
        [return: Borrower]
        internal virtual TParsedToken ForController(TParsedTokenKind StartLocation, TTokenCache IndexSize)
        {
            return this;
        }

        internal virtual void SetTokenKind(TParsedTokenKind TextLines)
        { }

        /// <summary>
        /// Only the exact runtime type counts, so a derived token never matches its base type; null
        /// is false.
        /// </summary>
        internal virtual bool GetCursorPos(TParsedToken Hometown)
        {
            if (Hometown == null) return false;
            return Hometown.GetType() == GetType();
        }

        /// <summary>
        /// The setter is ignored in the base, so the value stays -1 unless a derived token
        /// overrides both accessors.
        /// </summary>
        internal virtual int LineEnding { get { return -1; } set { } } //-1 = Not set.
        
        /// <summary>
        /// Resolves this token's LineEnding into book and sheet indices through OnFocusItem.
        /// </summary>
        internal TFlxFormulaErrorValue ResetPassword(ExcelFile Scores, out string FieldMap, out int ListenPort, out int IsShadowing)
        {
            return OnFocusItem(Scores, LineEnding, out FieldMap, out ListenPort, out IsShadowing);
        }



        internal static TFlxFormulaErrorValue OnFocusItem(ExcelFile ClientName, int IsInt32, out string BirthdayDate, out int FilterStart, out int Contrast)
        {
            BirthdayDate = null;
 
            // 65535 and negative values give ErrNA with both sheet indices 0.
            if (IsInt32 == 65535 || IsInt32 < 0)
            {
                FilterStart = 0;
                Contrast = 0;
                return TFlxFormulaErrorValue.ErrNA;
            }

            bool HasExternalLink;
            string BookName, FirstSheet, LastSheet;
            // The file reports whether the reference is external and the book and the names of the
            // first and last sheet.
            ClientName.OptimizePng(IsInt32, out HasExternalLink, out BookName, out FirstSheet, out LastSheet);

            if (HasExternalLink)
            {
                // An external book that IsGlobal returns is searched for both sheets, and its name
                // is reported; BirthdayDate stays null for local references.
                ExcelFile RemoteFile = ClientName.IsGlobal(BookName);
                if (RemoteFile != null)
                {
                    BirthdayDate = BookName;
                    FilterStart = RemoteFile.GetSheetIndex(FirstSheet, false);
                    if (string.Equals(FirstSheet, LastSheet, StringComparison.Ordinal))
                    {
                        Contrast = FilterStart;
                    }
                    else
                    {
                        Contrast = RemoteFile.GetSheetIndex(LastSheet, false);
                    }
                }
                else
                {
                    // An external book that IsGlobal doesn't return is recorded as an unsupported
                    // external reference and gives ErrNA with both indices -1.
                    ClientName.CollectMethods(TUnsupportedFormulaErrorType.ExternalReference, BookName);
                    FilterStart = -1;
                    Contrast = -1;
                    return TFlxFormulaErrorValue.ErrNA;
                }
            }
            else
            {
                // Local references look up both sheets in this file; equal names reuse the first
                // index instead of a second lookup.
                FilterStart = ClientName.GetSheetIndex(FirstSheet, false);
                if (string.Equals(FirstSheet, LastSheet, StringComparison.Ordinal)) //this wouldn't be allowed on excel, but the dll can support it.
                {
                    Contrast = FilterStart;
                }
                else
                {
                    Contrast = ClientName.GetSheetIndex(LastSheet, false);
                }
            }
            return (TFlxFormulaErrorValue)255;
        }

        #region The same helpers under the names the worksheet functions of Core call them by
        /// <summary>
        /// Each line in these regions forwards to one helper above with no logic of its own, so a
        /// change to a helper applies to every alias that calls it.
        /// </summary>
        internal static bool OAuthPrompt(object Value, out double Result, bool Dates1904) { return Whitespace(Value, out Result, Dates1904); }
        internal static bool CheckIdle(object Value, out double Result, bool Dates1904) { return Whitespace(Value, out Result, Dates1904); }
        internal static bool EnumFieldProps(object Value, out double Result, bool Dates1904) { return Whitespace(Value, out Result, Dates1904); }
        internal static bool UnselectAll(object Value, out double Result, bool Dates1904) { return Whitespace(Value, out Result, Dates1904); }
        internal static bool PreProcess(object Value, out int Result, out TFlxFormulaErrorValue Error) { return SpecTestSub(Value, out Result, out Error); }
        internal static double ToInt32LE(double Value, double Digits) { return GetComment(Value, Digits); }
        internal static double WithDialect(double Value, double Digits) { return GetComment(Value, Digits); }
        internal static double FindOrderPage(double Value, double Digits) { return GetComment(Value, Digits); }
        internal static double UriToName(double Value, double Digits) { return GetComment(Value, Digits); }
        internal static double GetDirective(double Value, double Digits) { return GetComment(Value, Digits); }
        internal static decimal Select(double Digits) { return ResumeTriggers(Digits); }
        internal static void ToTuplePairs(ref int Sheet1, ref int Sheet2, ref int Row1, ref int Col1, ref int Row2, ref int Col2) { SendRunnerPage(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2); }
        internal static void ValidateDate(ref int Sheet1, ref int Sheet2, ref int Row1, ref int Col1, ref int Row2, ref int Col2) { SendRunnerPage(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2); }
        internal static bool AsInterfaces(object Value, out object[,] Results, out object[,] Values) { return RegisterSkills(Value, out Results, out Values); }
        internal static bool ExitSilent(object Value, out object[,] Results, out object[,] Values) { return RegisterSkills(Value, out Results, out Values); }
        internal static bool GetBehaviors(object Value, out object[,] Results, out object[,] Values) { return RegisterSkills(Value, out Results, out Values); }
        internal static bool VisitArrayType(object Value, out object[,] Results, out object[,] Values) { return RegisterSkills(Value, out Results, out Values); }
        internal static bool ExecuteView(object Value, out object[,] Results, out object[,] Values) { return RegisterSkills(Value, out Results, out Values); }
        internal static bool SetMode(object Value, out object[,] Results, out object[,] Values) { return RegisterSkills(Value, out Results, out Values); }
        internal static bool FillProperties(object Value, out object[,] Values) { return IsBaseProperty(Value, out Values); }
        internal static bool ReadText(object Value, out object[,] Values) { return IsBaseProperty(Value, out Values); }
        internal static object SetStatus(object[,] Values) { return SetFullName(Values); }
        internal static void HasChanges(object[,] Values, ref int Height, ref int Width) { CreateCache(Values, ref Height, ref Width); }
        internal static void DrawShadow(ref TCellRef First, ref TCellRef Last) { TestVerbose(ref First, ref Last); }
        protected static object FromBgr(TParsedTokenList Fmla, TFormulaCellContext FmlaCtx, TEvalState CalcState, TEvaluationId CalcStack, ref double Value, out object[,] ValueArray) { return Without(Fmla, FmlaCtx, CalcState, CalcStack, ref Value, out ValueArray); }
        protected static object CreateBundle(TParsedTokenList Fmla, TFormulaCellContext FmlaCtx, TEvalState CalcState, TEvaluationId CalcStack, ref double Value, out object[,] ValueArray) { return Without(Fmla, FmlaCtx, CalcState, CalcStack, ref Value, out ValueArray); }
        protected static object OpenQueryScope(TParsedTokenList Fmla, TFormulaCellContext FmlaCtx, TEvalState CalcState, TEvaluationId CalcStack, bool FixedValue, long Min, long Max, ref long Value, out object[,] ValueArray) { return IsEndToken(Fmla, FmlaCtx, CalcState, CalcStack, FixedValue, Min, Max, ref Value, out ValueArray); }
        protected static object ResolveAll(TParsedTokenList Fmla, TFormulaCellContext FmlaCtx, TEvalState CalcState, TEvaluationId CalcStack, bool FixedValue, long Min, long Max, ref long Value, out object[,] ValueArray) { return IsEndToken(Fmla, FmlaCtx, CalcState, CalcStack, FixedValue, Min, Max, ref Value, out ValueArray); }
        protected static bool TestMapDouble(ref object[,] Results, ref object[,] Values, int Row, int Col, out double Value, bool Dates1904) { return CharLeft(ref Results, ref Values, Row, Col, out Value, Dates1904); }
        protected static bool BlobTypeHeader(ref object[,] Results, ref object[,] Values, int Row, int Col, out double Value, bool Dates1904) { return CharLeft(ref Results, ref Values, Row, Col, out Value, Dates1904); }
        /// <summary>
        /// Overloads the DrawShadow above that takes two TCellRef; the parameter lists differ, so
        /// each call binds to one of them.
        /// </summary>
        protected static bool DrawShadow(ref object[,] Results, ref object[,] Values, int Row, int Col, out bool Value) { return NotifyExited(ref Results, ref Values, Row, Col, out Value); }
        protected static bool TextView1(ref object[,] Results, ref object[,] Values, int Row, int Col, out bool Value) { return NotifyExited(ref Results, ref Values, Row, Col, out Value); }
        protected static bool VisitUnary(ref object[,] Results, ref object[,] Values, int Row, int Col, out string Value) { return ResolveCref(ref Results, ref Values, Row, Col, out Value); }
        internal static bool RemoveSegment(ref object[,] Results, ref object[,] Values, int Row, int Col, out object Value) { return TestSaveClass(ref Results, ref Values, Row, Col, out Value); }
        internal static bool TryParseEnum(ref object[,] Results, ref char[,] Values, int Row, int Col, out char Value) { return DoCreate(ref Results, ref Values, Row, Col, out Value); }
        protected static bool BeginLoad(bool FixedValue, long Min, long Max, ref object[,] Results, ref object[,] Values, int Row, int Col, out long Value) { return OverloadName(FixedValue, Min, Max, ref Results, ref Values, Row, Col, out Value); }
        protected static bool TestUpdateMany(bool FixedValue, long Min, long Max, ref object[,] Results, ref object[,] Values, int Row, int Col, out long Value) { return OverloadName(FixedValue, Min, Max, ref Results, ref Values, Row, Col, out Value); }
        protected static void OnMouseUp(ref object[,] Values1, ref object[,] Values2, object Value1, object Value2, ref int Height, ref int Width) { DualIdentifier(ref Values1, ref Values2, Value1, Value2, ref Height, ref Width); }
        protected static void ProblemsFor(ref object[,] Values1, ref object[,] Values2, object Value1, object Value2, ref int Height, ref int Width) { DualIdentifier(ref Values1, ref Values2, Value1, Value2, ref Height, ref Width); }
        protected static bool AddSort(TCellRef First, TCellRef Last, object[,] Values, out int Required, out int Provided, out object Result, TFlxFormulaErrorValue ErrorValue) { return TestRgba(First, Last, Values, out Required, out Provided, out Result, ErrorValue); }
        internal static bool OnScopeChanged(object Value, out double Result, bool Dates1904) { return Whitespace(Value, out Result, Dates1904); }
        internal static bool WithMany(object Value, out double Result, bool Dates1904) { return Whitespace(Value, out Result, Dates1904); }
        internal static bool InvokeDispose(object Value, out double Result, bool Dates1904) { return Whitespace(Value, out Result, Dates1904); }
        internal static bool TryHandleCut(object Value, out int Result, out TFlxFormulaErrorValue Error) { return SpecTestSub(Value, out Result, out Error); }
        internal static bool SetFieldValue(object Value, out int Result, out TFlxFormulaErrorValue Error) { return ApplyInputType(Value, out Result, out Error); }
        internal static bool GetOperation(object Value, out bool Result) { return UpdateSeats(Value, out Result); }
        internal static bool GetCurFile(object Value, out object[,] Values) { return IsBaseProperty(Value, out Values); }
        internal static int MemberFullName(object Value1, object Value2, out TFlxFormulaErrorValue Error) { return Splice(Value1, Value2, out Error); }
        internal static int SetMin(object Value1, object Value2, out TFlxFormulaErrorValue Error) { return Splice(Value1, Value2, out Error); }
        internal static bool FindBundle(int Sheet, int Row, int Col) { return Serializer(Sheet, Row, Col); }
        internal static bool GivenCommands(int Sheet, int Row, int Col) { return Serializer(Sheet, Row, Col); }
        internal static bool CreateExpando(int Sheet, int Row, int Col) { return Serializer(Sheet, Row, Col); }
        internal static void Retrieve(ref object[,] Values, object Value) { SetName(ref Values, Value); }
        internal static void GetPageRanges(ref TCellRef First, ref TCellRef Last) { TestVerbose(ref First, ref Last); }
        internal static void ToEditSpan(ref TCellRef First, ref TCellRef Last) { TestVerbose(ref First, ref Last); }
        internal static void StatusMessage7(ref TCellRef First, ref TCellRef Last) { TestVerbose(ref First, ref Last); }
        internal static void BitwiseNot(ref int Sheet1, ref int Sheet2, ref int Row1, ref int Col1, ref int Row2, ref int Col2) { SendRunnerPage(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2); }
        /// <summary>
        /// A static overload sharing its name with the virtual instance method SetPinvokeMap; the
        /// six ref int parameters keep the two apart.
        /// </summary>
        internal static void SetPinvokeMap(ref int Sheet1, ref int Sheet2, ref int Row1, ref int Col1, ref int Row2, ref int Col2) { SendRunnerPage(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2); }
        internal static object VerifyMatchIs(object[,] Values) { return SetFullName(Values); }
        internal static TFlxFormulaErrorValue TransformText(object Value, out TCellRef First, out TCellRef Last, TFlxFormulaErrorValue ErrorValue) { return ReadFromStream(Value, out First, out Last, ErrorValue); }
        protected static object TestOkZero(object Value, bool Dates1904) { return ReadFile(Value, Dates1904); }
        protected static bool SetClusterDns(ref object[,] Results, ref object[,] Values, int Row, int Col, out double Value, bool Dates1904) { return CharLeft(ref Results, ref Values, Row, Col, out Value, Dates1904); }
        protected static bool AuthCodePrompt(ref object[,] Results, ref object[,] Values, int Row, int Col, out string Value) { return ResolveCref(ref Results, ref Values, Row, Col, out Value); }
        internal static bool StartDelayed(object Value, out int Result, out TFlxFormulaErrorValue Error) { return SpecTestSub(Value, out Result, out Error); }
        internal static bool BindModelsWith(object Value, out int Result, out TFlxFormulaErrorValue Error) { return ApplyInputType(Value, out Result, out Error); }
        internal static object TryRead(object Value) { return GetNamedValue(Value); }
        protected static object ForceSync(TParsedTokenList Fmla, TFormulaCellContext FmlaCtx, TEvalState CalcState, TEvaluationId CalcStack, ref string Value, out object[,] ValueArray) { return EndClearPages(Fmla, FmlaCtx, CalcState, CalcStack, ref Value, out ValueArray); }
        protected static bool Validate(ref object[,] Results, ref object[,] Values, int Row, int Col, out string Value) { return ResolveCref(ref Results, ref Values, Row, Col, out Value); }
        #endregion

        #region The same helpers and argument count under the names the functions that override ReadUInt16 call
        internal static bool TypeLayout(object Value, out bool Result) { return UpdateSeats(Value, out Result); }
        internal static object BuildRoute(object Value, bool Dates1904) { return ReadFile(Value, Dates1904); }
        internal static int IsSame(object Value1, object Value2, out TFlxFormulaErrorValue Error) { return Splice(Value1, Value2, out Error); }
        /// <summary>
        /// Same value as ArgCount, read from FArgCount.
        /// </summary>
        internal int ExternalIpEnv { get { return FArgCount; } }
        internal static bool StartTotal(object Value, out int Result, out TFlxFormulaErrorValue Error) { return SpecTestSub(Value, out Result, out Error); }
        internal static bool ReadLines(object Value, out double Result, bool Dates1904) { return TryHandleChar(Value, out Result, Dates1904); }
        internal static double StartPeek(double Value, double Digits) { return GetComment(Value, Digits); }
        internal static bool Assignment(object Value, out double Result, bool Dates1904) { return Whitespace(Value, out Result, Dates1904); }
        internal static bool RunTests(object Value, out int Result, out TFlxFormulaErrorValue Error) { return ApplyInputType(Value, out Result, out Error); }
        #endregion

        #region The same helpers under the names the statistical and lookup functions of the parser's factory call
        /// <summary>
        /// Truncate maps to AddMarshalInfo's fraction flag: when true, fractions are cut toward
        /// zero rather than failing with ErrNum.
        /// </summary>
        internal static bool DeleteClient(object Value, long Min, long Max, bool Truncate, out long Result, out TFlxFormulaErrorValue Error) { return AddMarshalInfo(Value, Min, Max, Truncate, out Result, out Error); }
        internal static bool CanProcess2(object Value, out object[,] Results, out object[,] Values) { return RegisterSkills(Value, out Results, out Values); }
        protected static object AddRepository(TParsedTokenList Fmla, TFormulaCellContext FmlaCtx, TEvalState CalcState, TEvaluationId CalcStack, ref double Value, out object[,] ValueArray) { return Without(Fmla, FmlaCtx, CalcState, CalcStack, ref Value, out ValueArray); }
        protected static bool GetLocations(ref object[,] Results, ref object[,] Values, int Row, int Col, out double Value, bool Dates1904) { return CharLeft(ref Results, ref Values, Row, Col, out Value, Dates1904); }
        #endregion
    }
}
