/*
 * Base class for spreadsheet formula functions: it keeps an argument count and supplies the shared
 * machinery for reading arguments, converting them to numbers, integers, booleans and text with
 * spreadsheet error codes, reducing them to cell references, and running a function over array
 * arguments. A derived function implements TryGetType and IsNotId and may override the neutral
 * virtual defaults. For array arguments, MinusEq calls MethodAttr to read every argument, sizes
 * the result with ResolveMeta, then converts each cell through GetRefValue and runs the
 * overridable AddOrderBy once per cell. Throughout, the error enum cast from 255 marks success,
 * and a 1x1 array is treated like its single value. Static helpers also order mixed values, round
 * with decimal precision, and turn an index into a name and sheet indexes through
 * ExcelFile.UnitToString.
 */
namespace FlexCel.Core
{
    using System;

    /// <summary>
    /// Derived functions pass their argument count to the constructor and implement TryGetType and
    /// IsNotId; most other virtual members have neutral defaults here (#N/A results, false, -1, or
    /// doing nothing) that a function overrides only where it needs them.
    /// </summary>
    [Alias("Object", "TFormulaValue")]
    abstract class NotFound
    {
        /// <summary>
        /// The number of arguments this function has.
        /// </summary>
        protected int OldParameter;
        /// <summary>
        /// Implemented by each derived function; the static helpers below take the same
        /// ChangePassword, DoubleOps, TEvalState and CodeTimer objects, so an implementation can
        /// hand them on to read and convert its arguments.
        /// </summary>
        [return: Alias("TFormulaValue")]
        internal abstract Object TryGetType(ChangePassword LeaseId, DoubleOps FooDependency, MisfireHandler ClassType, TEvalState OnceOnly, CodeTimer SimpleValue);
        /// <summary>
        /// Abstract code value, read through NancyEngine by Geography and unchanged by
        /// ValuePlusTwo.
        /// </summary>
        internal abstract OAuthProvider IsNotId { get; }

        /// <summary>
        /// The count is stored in OldParameter and sets how many times CommonHandle and
        /// TestMoveLeft call TestMapGuid.
        /// </summary>
        internal NotFound(int MojeIme)
        {
            OldParameter = MojeIme;
        }

        #region Implementation

        /// <summary>
        /// Read-only view of the count given to the constructor.
        /// </summary>
        internal int PropertyMapped
        {
            get { return OldParameter; }
        }


        /// <summary>
        /// Calls TestMapGuid once per argument and gives up at the first false; with a count of
        /// zero it returns true without calling it at all.
        /// </summary>
        internal virtual bool CommonHandle(ChangePassword DisplayText)
        {
            for (int Stack = 0; Stack < OldParameter; Stack++)
            {
                if (!DisplayText.TestMapGuid()) return false;
            }
            return true;
        }

        /// <summary>
        /// The base version yields #N/A whatever its inputs are; only an override produces a real
        /// value.
        /// </summary>
        [return: Alias("TFormulaValue")]
        internal virtual Object GetSetting3(ChangePassword IndexFilePath, DoubleOps NewStartTime, TEvalState TcpSecEndPoint, CodeTimer Rocket)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// Both properties are virtual, so a derived class can change either the mapped code here
        /// or the raw one below.
        /// </summary>
        internal virtual OAuthProvider Geography { get { return NancyEngine(IsNotId); } }
        internal virtual OAuthProvider ValuePlusTwo { get { return IsNotId; } }

        /// <summary>
        /// Negative codes come back unchanged. Otherwise the value is cut to a byte: if bit 64 is
        /// set, the result keeps the low six bits with bit 32 forced on; if not, only the low six
        /// bits remain. For example 69 (64 + 5) becomes (69 | 32) &amp; 63 = 37, while 37 stays 37
        /// and 5 stays 5.
        /// </summary>
        internal static OAuthProvider NancyEngine(OAuthProvider AddNewLines)
        {
            if (AddNewLines < 0) return AddNewLines;

            return ((Byte)(AddNewLines) & 64) == 64 ? (OAuthProvider)(((Byte)(AddNewLines) | 32) & 63) : (OAuthProvider)((Byte)(AddNewLines) & 63);
        }


        /// <summary>
        /// Hook that receives two strings; the base class ignores them.
        /// </summary>
        internal virtual void ContainsSingle(string ViewState, string NegativeOne)
        {
        }


        /// <summary>
        /// The base answer is false for any DoubleOps; overrides decide per function.
        /// </summary>
        internal virtual bool Decorated(DoubleOps HasPInvokeInfo)
        {
            return false;
        }


        /// <summary>
        /// Unwraps a 1x1 object[,] to its single element so that a one-cell array acts like a
        /// scalar; every other array shape, and any non-array value including null, is returned as
        /// given. A 1x3 array, for example, comes back unchanged.
        /// </summary>
        internal static object UploadText(object Memento)
        {
            var ExceptionCode = Memento as object[,];
            if (ExceptionCode != null && ExceptionCode.GetLength(0) == 1 && ExceptionCode.GetLength(1) == 1) return ExceptionCode[0, 0];
            return Memento;
        }

        /// <summary>
        /// Same unwrapping as UploadText for a value already typed as object[,]; a null array is
        /// returned as null.
        /// </summary>
        internal static object CreateFolder(object[,] ResponseText)
        {
            if (ResponseText != null && ResponseText.GetLength(0) == 1 && ResponseText.GetLength(1) == 1) return ResponseText[0, 0];
            return ResponseText;
        }


        /// <summary>
        /// Looser than UploadText: any array with at least one row and one column yields its
        /// top-left element, so a 3x2 array gives [0,0]. Arrays with a zero dimension and
        /// non-arrays pass through unchanged.
        /// </summary>
        internal static object WidenFrom(Object HResult)
        {
            var HttpContext = HResult as object[,];
            if (HttpContext != null && HttpContext.GetLength(0) > 0 && HttpContext.GetLength(1) > 0) return HttpContext[0, 0];
            return HResult;
        }


        /// <summary>
        /// Converts a formula value to a boolean, reporting success through the return value and
        /// the result through WrappedMap. The steps run in order on the same local: unwrap a 1x1
        /// array, map numbers, map the TRUE and FALSE token texts ignoring case, and map a
        /// FoodTypeInfo to false. Anything that is not a bool after that, such as "yes", null or an
        /// error value, fails with WrappedMap set to false.
        /// </summary>
        internal static bool TestUpdate(object ImageFormats, out bool WrappedMap)
        {
            ImageFormats = UploadText(ImageFormats);

            // A number becomes a bool here so the final type check accepts it; 0 gives false, and
            // 2.5 or -1 give true.
            if (ImageFormats is double)
            {
                if ((double)ImageFormats == 0) ImageFormats = false;
                else ImageFormats = true;
            }


            var FillCorner = ImageFormats as string;
            if (FillCorner != null)
            {
                // Only the exact TRUE and FALSE token texts convert; any other string stays a
                // string and makes the conversion fail below.
                if (string.Equals(FillCorner, TFormulaMessages.TokenString(TFormulaToken.fmTrue), System.StringComparison.OrdinalIgnoreCase))
                {
                    ImageFormats = true;
                }
                else if (string.Equals(FillCorner, TFormulaMessages.TokenString(TFormulaToken.fmFalse), System.StringComparison.OrdinalIgnoreCase))
                {
                    ImageFormats = false;
                }
            }

            // A FoodTypeInfo value counts as false rather than as a failure.
            if (ImageFormats is FoodTypeInfo) ImageFormats = false;

            if (!(ImageFormats is bool))
            {
                WrappedMap = false;
                return false;
            }

            WrappedMap = (bool)ImageFormats;
            return true;
        }


        /// <summary>
        /// Converts a formula value to a double. Numbers return directly, booleans give 1 or 0, and
        /// DateTime values go through FlxDateTime.ToOADate with the DataDirectory flag; everything
        /// else, including strings and 1x1 arrays holding a number, is handed to RefreshHandler
        /// with the same flag.
        /// </summary>
        internal static bool LookupPrefix(object IsEmptyElement, out double HttpContext, bool DataDirectory)
        {
            // Checked before unwrapping because a plain double needs no further work.
            if (IsEmptyElement is double)
            {
                var ResourceName = (double)IsEmptyElement;
                HttpContext = ResourceName;
                return true;
            }


            // Only now are 1x1 arrays unwrapped, so a one-cell array holding a bool or a DateTime
            // is still recognized by the checks below.
            IsEmptyElement = UploadText(IsEmptyElement);

            HttpContext = 0;
            if (IsEmptyElement is bool)
            {
                if ((bool)IsEmptyElement)
                {
                    HttpContext = 1;
                    return true;
                }
                HttpContext = 0;
                return true;
            }


            if (IsEmptyElement is DateTime)
            {
                HttpContext = FlxDateTime.ToOADate((DateTime)IsEmptyElement, DataDirectory);
                return true;
            }

            // Remaining cases, strings among them, are parsed by RefreshHandler, which returns
            // false instead of throwing for empty text and for the cast and format exceptions it
            // catches.
            return RefreshHandler(IsEmptyElement, out HttpContext, DataDirectory);
        }

        /// <summary>
        /// Converts a value to a non-negative int, rounding down. Empty strings and values
        /// LogWriter.Center cannot convert fail with #VALUE; a number above int.MaxValue fails with
        /// #NUM and a negative one with #VALUE. For example 3.7 gives 3, while -0.5 fails because
        /// the sign check runs before rounding.
        /// </summary>
        internal static bool GetSomeList(object ExternalUrl, out int OtherSub, out TFlxFormulaErrorValue MoveLayerUp)
        {
            ExternalUrl = UploadText(ExternalUrl);
            OtherSub = 0;
            // Default error for every early return, including the InvalidCastException path.
            MoveLayerUp = TFlxFormulaErrorValue.ErrValue;

            try
            {
                var TypeName = ExternalUrl as string;
                if (TypeName != null)
                {
                    // An empty string is rejected here instead of being passed to
                    // LogWriter.Center.
                    if (TypeName.Length == 0) return false;
                }

                double Lx;
                if (!LogWriter.Center(ExternalUrl, out Lx)) return false;

                if (Lx > int.MaxValue)
                {
                    MoveLayerUp = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }

                if (Lx < 0)
                {
                    MoveLayerUp = TFlxFormulaErrorValue.ErrValue;
                    return false;
                }


                // Math.Floor runs before the cast, so 3.7 becomes 3; the range checks above keep
                // the cast within int.
                OtherSub = (int)Math.Floor(Lx);
            }
            catch (InvalidCastException)
            {
                return false;
            }
            if (OtherSub < 0) return false;
            return true;
        }

        /// <summary>
        /// Converts a value to a long in the inclusive range PresetBorder..RevertToSelf. Values
        /// outside the range fail with #NUM. When ChildPopup is false the number must already be
        /// whole, so 2.5 fails with #NUM; when it is true the cast truncates toward zero, so 2.9
        /// gives 2 and -2.9 gives -2.
        /// </summary>
        internal static bool GetLastLine(object BaseURI, long PresetBorder, long RevertToSelf, bool ChildPopup, out long HasInput, out TFlxFormulaErrorValue IsAttribute)
        {
            BaseURI = UploadText(BaseURI);
            HasInput = 0L;
            IsAttribute = TFlxFormulaErrorValue.ErrValue;
            try
            {
                var PropName = BaseURI as string;
                if (PropName != null)
                {
                    if (PropName.Length == 0) return false;
                }

                double Lx;
                if (!LogWriter.Center(BaseURI, out Lx))
                    return false;


                // Both bounds are tested on the double before truncation, so with bounds 1..10 the
                // value 10.5 fails with #NUM instead of becoming 10.
                if (Lx > RevertToSelf)
                {
                    IsAttribute = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }

                if (Lx < PresetBorder)
                {
                    IsAttribute = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }

                // The cast truncates toward zero; comparing it back against the double detects a
                // fractional part.
                HasInput = (long)Lx;
                if (!ChildPopup && Lx != HasInput)
                {
                    IsAttribute = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }
            }
            catch (InvalidCastException)
            {
                return false;
            }


            // A final bounds check on the truncated value; if it fails, the error stays at the
            // default #VALUE.
            if (HasInput < PresetBorder || HasInput > RevertToSelf)
                return false;

            return true;
        }

        /// <summary>
        /// Converts a value to a double, accepting text. Error values fail at once. A string is
        /// tried first with KVPair.FixUpOldFormat in the current culture, then with
        /// KVPair.SpeedTest, whose DateTime result becomes an OLE Automation serial through
        /// FlxDateTime.TryToOADate using PostalCode; an empty string fails. Other values go to
        /// LogWriter.Center. InvalidCastException and FormatException both become a plain false.
        /// </summary>
        internal static bool RefreshHandler(object MyLookup, out double AsBsonSymbol, bool PostalCode)
        {
            MyLookup = UploadText(MyLookup);
            AsBsonSymbol = 0;

            if (MyLookup is TFlxFormulaErrorValue) return false;

            try
            {
                var TypeParameter = MyLookup as string;
                if (TypeParameter != null)
                {
                    if (TypeParameter.Length == 0) return false;
                    // Text that reads as a number takes priority over reading it as a date.
                    if (KVPair.FixUpOldFormat(TypeParameter, System.Globalization.CultureInfo.CurrentCulture, out AsBsonSymbol)) return true;

                    DateTime FilteredChange;
                    if (KVPair.SpeedTest(TypeParameter, PostalCode, out FilteredChange))
                    {
                        return FlxDateTime.TryToOADate(FilteredChange, PostalCode, out AsBsonSymbol);
                    }

                    return false;
                }

                return LogWriter.Center(MyLookup, out AsBsonSymbol);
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
        /// Converts a value to a signed int, rounding toward negative infinity: 2.5 gives 2 and
        /// -2.5 gives -3. Numbers outside the int range fail with #NUM; empty strings,
        /// unconvertible values and cast failures keep the #VALUE default.
        /// </summary>
        internal static bool SetChildByRole(object IntoKeyword, out int PostProperty, out TFlxFormulaErrorValue ResetPalette)
        {
            IntoKeyword = UploadText(IntoKeyword);
            PostProperty = 0;
            ResetPalette = TFlxFormulaErrorValue.ErrValue;

            try
            {
                var PropType = IntoKeyword as string;
                if (PropType != null)
                {
                    if (PropType.Length == 0) return false;
                }

                double Lx;
                if (!LogWriter.Center(IntoKeyword, out Lx))
                    return false;


                // The range test runs on the unrounded double, so Math.Floor and the cast below
                // stay within int.
                if (Lx > int.MaxValue || Lx < int.MinValue)
                {
                    ResetPalette = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }


                PostProperty = (int)Math.Floor(Lx);
            }
            catch (InvalidCastException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shortcut to RuleTypeFor that lets both string and number values become a one-cell array
        /// result.
        /// </summary>
        internal static TFlxFormulaErrorValue TrySend(ChangePassword Object1, DoubleOps BuildLogger, TEvalState LocalInfo, CodeTimer ChangeSets, out TCellRef MapPathsToWeb, out TCellRef SchemaProvider, out object[,] ViewBag, TFlxFormulaErrorValue RootUsingScope, bool Member4)
        {
            return RuleTypeFor(Object1, BuildLogger, LocalInfo, ChangeSets, out MapPathsToWeb, out SchemaProvider, out ViewBag, RootUsingScope, Member4, true, true);
        }

        /// <summary>
        /// Evaluates the next argument and reduces it to one pair of cell references. Any error
        /// from TestIsNumber is returned directly. If the argument produced an array instead, the
        /// reference outputs stay null and IsRunningDebug carries the array. Otherwise the
        /// reference set must have OldNode equal to 1, and its first entry supplies both corners;
        /// any other OldNode returns the caller's ListingContext error.
        /// </summary>
        internal static TFlxFormulaErrorValue RuleTypeFor(ChangePassword HoistedVariant, DoubleOps IsNestedFamily, TEvalState HasContent, CodeTimer PostField, out TCellRef ErrorType, out TCellRef Notifications, out object[,] IsRunningDebug, TFlxFormulaErrorValue ListingContext, bool Fronttrack, bool ExampleText, bool PeopleCustom)
        {
            ParserService PlanId;
            ErrorType = null;
            Notifications = null;
            var AutoMap = TestIsNumber(HoistedVariant, IsNestedFamily, HasContent, PostField, out PlanId, out IsRunningDebug, ListingContext, Fronttrack, ExampleText, PeopleCustom);
            // Any code other than 255 is an error and passes straight to the caller.
            if (AutoMap != (TFlxFormulaErrorValue)255) return AutoMap;

            // An array result also counts as success; callers must check IsRunningDebug before the
            // references, which are null in this case.
            if (IsRunningDebug != null) return (TFlxFormulaErrorValue)255;


            if (PlanId.OldNode != 1) return ListingContext;
            ErrorType = PlanId[0][0];
            Notifications = PlanId[0][1];
            return (TFlxFormulaErrorValue)255;
        }

        /// <summary>
        /// Same as TrySend with #REF as the error for an argument that is not a single reference.
        /// </summary>
        internal static TFlxFormulaErrorValue OnShown(ChangePassword IsInstance, DoubleOps AssemblyId, TEvalState Inherited, CodeTimer NoCallback, out TCellRef DeleteEmails, out TCellRef Median, out object[,] InsertSQL, bool VisualElement)
        {
            return TrySend(IsInstance, AssemblyId, Inherited, NoCallback, out DeleteEmails, out Median, out InsertSQL, TFlxFormulaErrorValue.ErrRef, VisualElement);
        }

        /// <summary>
        /// Same reduction as RuleTypeFor for a value that is already evaluated: SerializeNode turns
        /// it into a ParserService, errors inside the value are returned as they are, and Shopping
        /// is returned when no references result or OldNode is not 1.
        /// </summary>
        internal static TFlxFormulaErrorValue GetFilesIn(Object NamespaceUri, out TCellRef BeginColumn, out TCellRef RootUrl, TFlxFormulaErrorValue Shopping)
        {
            ParserService ChoiceLevels;
            BeginColumn = null;
            RootUrl = null;
            var AutoMap = SerializeNode(NamespaceUri, out ChoiceLevels, Shopping);
            if (AutoMap != (TFlxFormulaErrorValue)255) return AutoMap;

            if (ChoiceLevels.OldNode != 1) return Shopping;
            BeginColumn = ChoiceLevels[0][0];
            RootUrl = ChoiceLevels[0][1];
            return (TFlxFormulaErrorValue)255;
        }


        /// <summary>
        /// TestIsNumber with #REF as the error for non-references and with arrays, strings and
        /// numbers all allowed.
        /// </summary>
        protected static TFlxFormulaErrorValue InMonth(ChangePassword VarianceToken, DoubleOps Caption, TEvalState ProviderTypes, CodeTimer Smiley, out ParserService Resolved, out object[,] BsonArray, bool CamelCaseText)
        {
            return TestIsNumber(VarianceToken, Caption, ProviderTypes, Smiley, out Resolved, out BsonArray, TFlxFormulaErrorValue.ErrRef, CamelCaseText, true, true);
        }

        /// <summary>
        /// Passes DoubleOps.TableName on as the flag RemoveKey gives to the number and date
        /// conversion, and discards RemoveKey's output-is-array flag.
        /// </summary>
        protected static TFlxFormulaErrorValue TestIsNumber(ChangePassword FieldOfView, DoubleOps ChunkNumber, TEvalState CodeSize, CodeTimer IsCompound, out ParserService GetName, out object[,] GlobalReadLock, TFlxFormulaErrorValue PaddingTop, bool ExportedTypes, bool IsFailed, bool UnderlyingType)
        {
            bool Unneeded;
            return RemoveKey(FieldOfView, ChunkNumber, CodeSize, IsCompound, out GetName, out GlobalReadLock, PaddingTop, ExportedTypes, IsFailed, UnderlyingType, out Unneeded, ChunkNumber.TableName);
        }

        /// <param name="DbProvider">The calc engine</param>
        /// <param name="AllPlans">The calc engine workspace</param>
        /// <param name="IsSprite">Lookup position.</param>
        /// <param name="MaxDistance">Cache to obtain expressions.</param>
        /// <param name="IsConstrained">Result, on ok</param>
        /// <param name="CorFunction">Result, when returning an array</param>
        /// <param name="Int32Value">Result on error</param>
        /// <param name="NewPassword">True: can parse an array.</param>
        /// <param name="IsXrds">True: can parse strings.</param>
        /// <param name="LowerDashes">True, can parse numbers.</param>
        /// <param name="QnAServices">True if output is an array</param>
        internal static TFlxFormulaErrorValue RemoveKey(ChangePassword DbProvider, DoubleOps AllPlans, TEvalState IsSprite, CodeTimer MaxDistance, out ParserService IsConstrained, out object[,] CorFunction, TFlxFormulaErrorValue Int32Value, bool NewPassword, bool IsXrds, bool LowerDashes, out bool QnAServices, bool GetSnapshot)
        {
            // Outputs start cleared so every return path leaves them defined; a result arrives
            // either as a reference set in IsConstrained or as an array in CorFunction, never
            // through both.
            IsConstrained = null;
            CorFunction = null;
            QnAServices = false;


            // Saved so that WriteLabelList can put the ChangePassword back to this value before
            // the same argument is evaluated a second time below.
            int JumpBack = DbProvider.GetCredentials();
            // Cleared first so that a true value after AddUndefine can only come from this
            // evaluation.
            IsSprite.PQQPTermType = false;
            Object EventPopUp = DbProvider.AddUndefine(AllPlans, IsSprite, MaxDistance);
            // True when the result is an array made only of cell references, single or paired, and
            // error values.
            bool XrdsDocument = Test1x2x0(EventPopUp);
            // With arrays allowed and PQQPTermType raised by the evaluation, such a reference
            // array is handed back as the array result without a second evaluation.
            if (NewPassword && XrdsDocument && IsSprite.PQQPTermType)
            {
                CorFunction = (Object[,])EventPopUp;
                return (TFlxFormulaErrorValue)255;
            }

            // A second evaluation is needed when the result is a reference array, or when arrays
            // are allowed and the result is an error or an array of errors only.
            if ((NewPassword && TestCtor(EventPopUp)) | XrdsDocument)
            {
                // Rewinds to the saved value so PeekByte reads the same argument again, this time
                // with SeatTypeName.Operator.
                DbProvider.WriteLabelList(JumpBack);
                // Division is forced to true only for the duration of PeekByte; the finally block
                // restores the caller's value even if PeekByte throws.
                bool WrappedCallback = AllPlans.Division;
                AllPlans.Division = true;
                try
                {
                    EventPopUp = DbProvider.PeekByte(AllPlans, SeatTypeName.Operator, IsSprite, MaxDistance);
                }
                finally
                {
                    AllPlans.Division = WrappedCallback;
                }

                // An error from the second evaluation wins over any reference interpretation.
                if (EventPopUp is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)EventPopUp;


                // An array from the second evaluation is returned as the array result.
                CorFunction = EventPopUp as object[,];
                if (CorFunction == null)
                {
                    double Lx;
                    // For a scalar, number parsing is tried first: 5 or TRUE becomes a 1x1 array
                    // holding 5 or 1. If the number converts but strings are not allowed, the call
                    // returns #N/A rather than falling back to references.
                    if (LowerDashes && LookupPrefix(EventPopUp, out Lx, GetSnapshot))
                    {
                        if (!IsXrds) return TFlxFormulaErrorValue.ErrNA;

                        CorFunction = new object[1, 1];
                        CorFunction[0, 0] = Lx;
                        QnAServices = true;
                    }
                    else if (IsXrds)
                    {
                        CorFunction = new object[1, 1];
                        CorFunction[0, 0] = EventPopUp;
                        QnAServices = true;
                    }
                }
                // When neither wrap applied, execution continues below with the re-evaluated
                // value.
                if (CorFunction != null) return (TFlxFormulaErrorValue)255;
            }

            // Errors from the first evaluation that skipped the re-evaluation also end here,
            // returned as they are.
            if (EventPopUp is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)EventPopUp;
            // Remaining values must be references; SerializeNode returns Int32Value when they are
            // not.
            return SerializeNode(EventPopUp, out IsConstrained, Int32Value);
        }

        /// <summary>
        /// True for a single error value or for an array whose every element is an error; an array
        /// with no elements also passes because the loops never run. Any other value, null
        /// included, gives false.
        /// </summary>
        private static bool TestCtor(object WindowCommands)
        {
            if (WindowCommands is TFlxFormulaErrorValue) return true;

            var TagValue = WindowCommands as object[,];
            if (TagValue == null) return false;

            for (int Stack = 0; Stack < TagValue.GetLength(0); Stack++)
            {
                for (int StackPos = 0; StackPos < TagValue.GetLength(1); StackPos++)
                {
                    if (!(TagValue[Stack, StackPos] is TFlxFormulaErrorValue)) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike TestCtor, a lone error gives false here: only an array qualifies, and each
        /// element must be an error, a TCellRef or a TCellRef[]. A 2x1 array holding one reference
        /// and one error is true; any number or string element makes it false.
        /// </summary>
        protected static bool Test1x2x0(object Multiply)
        {
            if (Multiply is TFlxFormulaErrorValue) return false;

            var Secure = Multiply as object[,];
            if (Secure == null) return false;

            for (int Stack = 0; Stack < Secure.GetLength(0); Stack++)
            {
                for (int StackPos = 0; StackPos < Secure.GetLength(1); StackPos++)
                {
                    bool Openness = Secure[Stack, StackPos] is TCellRef || Secure[Stack, StackPos] is TCellRef[];
                    if (!(Secure[Stack, StackPos] is TFlxFormulaErrorValue) && !Openness) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// CreateHandle with #VALUE as the error for mismatched references.
        /// </summary>
        protected static bool GetLastEpoch(TCellRef NewMember, TCellRef NextActionTime, object[,] LeafChildren, out int PropInt, out int Matching, out Object EventFilter)
        {
            return CreateHandle(NewMember, NextActionTime, LeafChildren, out PropInt, out Matching, out EventFilter, TFlxFormulaErrorValue.ErrValue);
        }

        /// <summary>
        /// Gets the dimensions of an argument given either as two corner references or as an array.
        /// The references must share the same UseProperties instance and Current value, else
        /// Network receives Cursor and the call fails. Sizes are the absolute differences plus one,
        /// so Connection 3 and 7 with Forwarders 2 and 2 give 5 by 1 in either order. With no
        /// references the array's bounds are used; with neither, the error is #VALUE whatever
        /// Cursor is.
        /// </summary>
        protected static bool CreateHandle(TCellRef PendingRequest, TCellRef TheInt1, object[,] InvalidXri, out int ChunkSize, out int ZoomComboBox, out Object Network, TFlxFormulaErrorValue Cursor)
        {
            ChunkSize = 0;
            ZoomComboBox = 0;
            Network = null;
            if (PendingRequest != null && TheInt1 != null)
            {
                if (!ReferenceEquals(PendingRequest.UseProperties, TheInt1.UseProperties) || PendingRequest.Current != TheInt1.Current)
                {
                    Network = Cursor;
                    return false;
                }
                ChunkSize = Math.Abs((TheInt1.Connection - PendingRequest.Connection)) + 1;
                ZoomComboBox = Math.Abs((TheInt1.Forwarders - PendingRequest.Forwarders)) + 1;
            }
            else if (InvalidXri != null)
            {
                ChunkSize = InvalidXri.GetLength(0);
                ZoomComboBox = InvalidXri.GetLength(1);
            }
            else
            {
                Network = TFlxFormulaErrorValue.ErrValue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns an evaluated value into a ParserService of references. An existing ParserService
        /// passes through. A TCellRef[] supplies its first two entries as the corners, and a single
        /// TCellRef serves as both, so A alone becomes the pair (A, A). Error values in either
        /// corner are returned as they are; a corner that is not a TCellRef yields Member3.
        /// </summary>
        internal static TFlxFormulaErrorValue SerializeNode(Object RunProjections, out ParserService Afternoon, TFlxFormulaErrorValue Member3)
        {
            Afternoon = null;
            var NormChars = RunProjections as ParserService;
            if (NormChars != null)
            {
                Afternoon = NormChars;
                return (TFlxFormulaErrorValue)255;
            }


            // Until2 starts as the same value so that a lone reference fills both corners.
            Object Until2 = RunProjections;
            var ForwardRequest = RunProjections as TCellRef[];
            if (ForwardRequest != null)
            {
                RunProjections = ForwardRequest[0];
                Until2 = ForwardRequest[1];
            }

            if (RunProjections is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)RunProjections;
            if (Until2 is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)Until2;

            TCellRef[] SortedTags = { RunProjections as TCellRef, Until2 as TCellRef };


            if (SortedTags[0] == null) return Member3;
            if (SortedTags[1] == null) return Member3;

            Afternoon = new ParserService(SortedTags);
            return (TFlxFormulaErrorValue)255;
        }


        /// <summary>
        /// Reads the next argument with Reshow and, for a scalar, stores it in ServiceUris as a
        /// non-negative int. The ref value enters holding the default and keeps it when the
        /// argument is an array, returned in RestCMD, or a FoodTypeInfo. Returns null on success,
        /// the evaluated error as is, or the error GetSomeList chose, such as #NUM for 3e10.
        /// </summary>
        protected static object TestRollback(ChangePassword MaxPageSize, DoubleOps HttpGone, TEvalState WasProcessed, CodeTimer RouteParam, ref int ServiceUris, out object[,] RestCMD)
        {
            RestCMD = null;
            var HourlyWageObj = MaxPageSize.Reshow(HttpGone, WasProcessed, RouteParam);
            if (HourlyWageObj is TFlxFormulaErrorValue) return HourlyWageObj;
            TFlxFormulaErrorValue DbResult;
            if (!Search(HourlyWageObj, out RestCMD) && !(HourlyWageObj is FoodTypeInfo) && !GetSomeList(HourlyWageObj, out ServiceUris, out DbResult)) return DbResult;
            return null;
        }

        /// <summary>
        /// Same pattern as TestRollback for a long bounded by AreSame and CurrentPolicy; ContentMD5
        /// decides whether GetLastLine truncates fractional values or rejects them.
        /// </summary>
        protected static object AppendSelector(ChangePassword FormattingType, DoubleOps StartTime, TEvalState CurrentValue, CodeTimer ProperName, bool ContentMD5, long AreSame, long CurrentPolicy, ref long SaveAll, out object[,] EnergyOffset)
        {
            EnergyOffset = null;
            var HourlyWageObj = FormattingType.Reshow(StartTime, CurrentValue, ProperName);
            if (HourlyWageObj is TFlxFormulaErrorValue) return HourlyWageObj;
            TFlxFormulaErrorValue DbResult;
            if (!Search(HourlyWageObj, out EnergyOffset) && !(HourlyWageObj is FoodTypeInfo) && !GetLastLine(HourlyWageObj, AreSame, CurrentPolicy, ContentMD5, out SaveAll, out DbResult)) return DbResult;
            return null;
        }

        /// <summary>
        /// Same pattern for a signed int rounded down by SetChildByRole.
        /// </summary>
        protected static object GetOtherValue(ChangePassword BodyRegion, DoubleOps Milliseconds, TEvalState AtTime, CodeTimer IsWrapper, ref int Usings, out object[,] Documentation)
        {
            Documentation = null;
            var HourlyWageObj = BodyRegion.Reshow(Milliseconds, AtTime, IsWrapper);
            if (HourlyWageObj is TFlxFormulaErrorValue) return HourlyWageObj;
            TFlxFormulaErrorValue DbResult;
            if (!Search(HourlyWageObj, out Documentation) && !(HourlyWageObj is FoodTypeInfo) && !SetChildByRole(HourlyWageObj, out Usings, out DbResult)) return DbResult;
            return null;
        }


        /// <summary>
        /// Boolean variant: besides arrays and FoodTypeInfo, a null value also keeps the default. A
        /// failed conversion reports #VALUE, since TestUpdate gives no error code of its own.
        /// </summary>
        protected static object ShowNextEvent(ChangePassword AskForAttendee, DoubleOps IsDebuggable, TEvalState Antonym, CodeTimer BotServices, ref bool Protected, out object[,] HasProperties)
        {
            HasProperties = null;
            var HourlyWageObj = AskForAttendee.Reshow(IsDebuggable, Antonym, BotServices);
            if (HourlyWageObj is TFlxFormulaErrorValue) return HourlyWageObj;
            if (!Search(HourlyWageObj, out HasProperties) && !(HourlyWageObj is FoodTypeInfo) && HourlyWageObj != null && !TestUpdate(HourlyWageObj, out Protected)) return TFlxFormulaErrorValue.ErrValue;

            return null;
        }

        /// <summary>
        /// Double variant using RefreshHandler with DoubleOps.TableName as its date flag; failures
        /// report #VALUE.
        /// </summary>
        protected static object AddJoin(ChangePassword StringProperty, DoubleOps AuthorityUrl, TEvalState IconForeground, CodeTimer InMemorySize, ref double HourlyWage, out object[,] InLock)
        {
            InLock = null;
            var HourlyWageObj = StringProperty.Reshow(AuthorityUrl, IconForeground, InMemorySize);
            if (HourlyWageObj is TFlxFormulaErrorValue) return HourlyWageObj;
            if (!Search(HourlyWageObj, out InLock) && !(HourlyWageObj is FoodTypeInfo) && !RefreshHandler(HourlyWageObj, out HourlyWage, AuthorityUrl.TableName)) return TFlxFormulaErrorValue.ErrValue;

            return null;
        }

        /// <summary>
        /// Text variant: any scalar that is not a FoodTypeInfo becomes text through
        /// LogWriter.RemoveHandlers, so the only error returned is one produced by Reshow.
        /// </summary>
        protected static object RuleForEach(ChangePassword AppGuid, DoubleOps Visitor, TEvalState CustomProperty, CodeTimer CountryType, ref string MapFunction, out object[,] DirectionToken)
        {
            DirectionToken = null;
            var HourlyWageObj = AppGuid.Reshow(Visitor, CustomProperty, CountryType);
            if (HourlyWageObj is TFlxFormulaErrorValue) return HourlyWageObj;
            if (!Search(HourlyWageObj, out DirectionToken) && !(HourlyWageObj is FoodTypeInfo))
            {
                MapFunction = LogWriter.RemoveHandlers(HourlyWageObj);
            }

            return null;
        }

        /// <summary>
        /// Untyped variant: the scalar is stored unchanged, with no conversion.
        /// </summary>
        protected static object AttachEvents(ChangePassword UserInfo, DoubleOps CookieName, TEvalState NameStyle, CodeTimer IsPassive, ref Object MsGraphToken, out object[,] PhotoId)
        {
            PhotoId = null;
            var HourlyWageObj = UserInfo.Reshow(CookieName, NameStyle, IsPassive);
            if (HourlyWageObj is TFlxFormulaErrorValue) return HourlyWageObj;
            if (!Search(HourlyWageObj, out PhotoId) && !(HourlyWageObj is FoodTypeInfo))
            {
                MsGraphToken = HourlyWageObj;
            }

            return null;
        }

        /// <summary>
        /// Reads Dependency arguments into SetIsSpecified, whose entries hold the defaults on entry
        /// and must already have the type InternalTcpIp names for them, since each case unboxes
        /// before calling its reader. Array arguments go into FriendlyName at the same index and
        /// leave the slot as it was. On an error, SampleSize decides: true stores the error in that
        /// slot and keeps reading, false returns it at once and leaves earlier slots unread.
        /// Returns null once every argument has been read.
        /// </summary>
        protected static object MethodAttr(ChangePassword MockDatabase, DoubleOps Int32Property, TEvalState NullTwo, CodeTimer NewIntent, int Dependency, ref Object[] SetIsSpecified, ref object[][,] FriendlyName, TArrayArgKind[] InternalTcpIp, bool SampleSize)
        {
            //always start with the last parameter.
            for (int Limit = Dependency - 1; Limit >= 0; Limit--)
            {
                switch (InternalTcpIp[Limit])
                {
                    case TArrayArgKind.TreeNodes:
                        {
                            // Unboxes the default; the reader changes it only for a scalar
                            // argument, and the result is boxed back into the slot.
                            var TempMin = (int)SetIsSpecified[Limit];
                            var TestCtor = TestRollback(MockDatabase, Int32Property, NullTwo, NewIntent, ref TempMin, out FriendlyName[Limit]);
                            SetIsSpecified[Limit] = TempMin;

                            // A non-null result is an error value from reading this argument.
                            if (TestCtor != null)
                            {
                                if (SampleSize) SetIsSpecified[Limit] = TestCtor;
                                else return TestCtor;
                            }
                            break;
                        }

                    case TArrayArgKind.AwaitingStx:
                        {
                            var TempInteger = (int)SetIsSpecified[Limit];
                            var TargetAttr = GetOtherValue(MockDatabase, Int32Property, NullTwo, NewIntent, ref TempInteger, out FriendlyName[Limit]);
                            SetIsSpecified[Limit] = TempInteger;

                            if (TargetAttr != null)
                            {
                                if (SampleSize) SetIsSpecified[Limit] = TargetAttr;
                                else return TargetAttr;
                            }
                            break;
                        }

                    case TArrayArgKind.MethodFilter:
                        {
                            var TempDouble = (double)SetIsSpecified[Limit];
                            var ReadConst = AddJoin(MockDatabase, Int32Property, NullTwo, NewIntent, ref TempDouble, out FriendlyName[Limit]);
                            SetIsSpecified[Limit] = TempDouble;

                            if (ReadConst != null)
                            {
                                if (SampleSize) SetIsSpecified[Limit] = ReadConst;
                                else return ReadConst;
                            }
                            break;
                        }

                    case TArrayArgKind.OffParent:
                        {
                            var TempString = (string)SetIsSpecified[Limit];
                            var TitleStyle = RuleForEach(MockDatabase, Int32Property, NullTwo, NewIntent, ref TempString, out FriendlyName[Limit]);
                            SetIsSpecified[Limit] = TempString;

                            if (TitleStyle != null)
                            {
                                if (SampleSize) SetIsSpecified[Limit] = TitleStyle;
                                else return TitleStyle;
                            }
                            break;
                        }

                    case TArrayArgKind.TokenString:
                        {
                            var TempBoolean = (bool)SetIsSpecified[Limit];
                            var ParameterType = ShowNextEvent(MockDatabase, Int32Property, NullTwo, NewIntent, ref TempBoolean, out FriendlyName[Limit]);
                            SetIsSpecified[Limit] = TempBoolean;

                            if (ParameterType != null)
                            {
                                if (SampleSize) SetIsSpecified[Limit] = ParameterType;
                                else return ParameterType;
                            }
                            break;
                        }

                    case TArrayArgKind.LoadedState:
                        {
                            Object TempObject = SetIsSpecified[Limit];
                            var TitleCookieParser = AttachEvents(MockDatabase, Int32Property, NullTwo, NewIntent, ref TempObject, out FriendlyName[Limit]);
                            SetIsSpecified[Limit] = TempObject;

                            if (TitleCookieParser != null)
                            {
                                if (SampleSize) SetIsSpecified[Limit] = TitleCookieParser;
                                else return TitleCookieParser;
                            }
                            break;
                        }

                    // Text-array argument: the slot ends up holding a string[,] unless an error
                    // replaces it, either converted element by element from an array argument or a
                    // 1x1 holding the scalar text. FriendlyName at this index is not written, so
                    // MinusEq does not broadcast over this argument.
                    case TArrayArgKind.Navigators:
                        {
                            var TempString = (string)SetIsSpecified[Limit];
                            object[,] TempForm = null;
                            var TitleCookieParser = RuleForEach(MockDatabase, Int32Property, NullTwo, NewIntent, ref TempString, out TempForm);

                            if (TempForm != null)
                            {
                                var TempString1X2 = new string[TempForm.GetLength(0), TempForm.GetLength(1)];
                                for (int Stack = 0; Stack < TempForm.GetLength(0); Stack++)
                                {
                                    for (int StackPos = 0; StackPos < TempForm.GetLength(1); StackPos++)
                                    {
                                        TempString1X2[Stack, StackPos] = LogWriter.RemoveHandlers(TempForm[Stack, StackPos]);
                                    }
                                }
                                SetIsSpecified[Limit] = TempString1X2;
                            }
                            else
                            {
                                var TempString1X1 = new string[1, 1];
                                TempString1X1[0, 0] = TempString;
                                SetIsSpecified[Limit] = TempString1X1;
                            }

                            // On an error with SampleSize set, the error replaces the string array
                            // just stored.
                            if (TitleCookieParser != null)
                            {
                                if (SampleSize) SetIsSpecified[Limit] = TitleCookieParser;
                                else return TitleCookieParser;
                            }
                            break;
                        }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads one cell of an array argument for the broadcast in MinusEq and converts it to the
        /// kind AlphaBlending names. The cell comes from ParseTimeSpan, so single-row or
        /// single-column arrays repeat. On failure the error goes into IsLocked at the same
        /// position and the call returns false, with Endtime left at #N/A. A FoodTypeInfo cell
        /// yields the default Distance.
        /// </summary>
        protected static bool GetRefValue(ref object[,] IsLocked, ref object[,] ResourceFiles, int Corlib, int PluginsPath, object Distance, out Object Endtime, TArrayArgKind AlphaBlending, bool Partitions)
        {
            Endtime = TFlxFormulaErrorValue.ErrNA;
            var AltHandler = ParseTimeSpan(ResourceFiles, Corlib, PluginsPath);

            // LoadedState keeps error cells as ordinary values, so only the other kinds stop at an
            // error.
            if (AltHandler is TFlxFormulaErrorValue && AlphaBlending != TArrayArgKind.LoadedState)
            {
                IsLocked[Corlib, PluginsPath] = AltHandler;
                return false;
            }

            if (AltHandler is FoodTypeInfo)
            {
                Endtime = Distance;
                return true;
            }

            TFlxFormulaErrorValue FormulaError;
            switch (AlphaBlending)
            {
                // Non-negative int through GetSomeList, as in TestRollback, with its #VALUE or
                // #NUM written into the cell on failure.
                case TArrayArgKind.TreeNodes:
                    {
                        int TempMin;
                        if (!GetSomeList(AltHandler, out TempMin, out FormulaError))
                        {
                            IsLocked[Corlib, PluginsPath] = FormulaError;
                            return false;
                        }
                        Endtime = TempMin;
                        return true;
                    }

                case TArrayArgKind.AwaitingStx:
                    {
                        int TempInteger;
                        if (!SetChildByRole(AltHandler, out TempInteger, out FormulaError))
                        {
                            IsLocked[Corlib, PluginsPath] = FormulaError;
                            return false;
                        }
                        Endtime = TempInteger;
                        return true;
                    }

                // Uses LookupPrefix, which handles booleans and DateTime values itself before
                // RefreshHandler; any failure becomes #VALUE.
                case TArrayArgKind.MethodFilter:
                    {
                        double TempDouble;
                        if (!LookupPrefix(AltHandler, out TempDouble, Partitions))
                        {
                            IsLocked[Corlib, PluginsPath] = TFlxFormulaErrorValue.ErrValue;
                            return false;
                        }
                        Endtime = TempDouble;
                        return true;
                    }

                case TArrayArgKind.OffParent:
                    {
                        Endtime = LogWriter.RemoveHandlers(AltHandler);
                        return true;
                    }

                // A null cell becomes false instead of failing.
                case TArrayArgKind.TokenString:
                    {
                        if (AltHandler == null)
                        {
                            Endtime = false;
                        }
                        else
                        {
                            bool TempBoolean;
                            if (!TestUpdate(AltHandler, out TempBoolean))
                            {
                                IsLocked[Corlib, PluginsPath] = TFlxFormulaErrorValue.ErrValue;
                                return false;
                            }
                            Endtime = TempBoolean;
                        }
                        return true;
                    }

                case TArrayArgKind.LoadedState:
                    {
                        Endtime = AltHandler;
                        return true;
                    }

                // Cells of this kind become a string[,]: a nested array is converted element by
                // element, a scalar into a 1x1.
                case TArrayArgKind.Navigators:
                    {
                        var TestCtor = AltHandler as object[,];

                        if (TestCtor != null)
                        {
                            var TempString1X2 = new string[TestCtor.GetLength(0), TestCtor.GetLength(1)];
                            for (int Stack = 0; Stack < TestCtor.GetLength(0); Stack++)
                            {
                                for (int StackPos = 0; StackPos < TestCtor.GetLength(1); StackPos++)
                                {
                                    TempString1X2[Stack, StackPos] = LogWriter.RemoveHandlers(TestCtor[Stack, StackPos]);
                                }
                            }
                            Endtime = TempString1X2;
                        }
                        else
                        {
                            var TempString1X1 = new string[1, 1];
                            TempString1X1[0, 0] = LogWriter.RemoveHandlers(AltHandler);
                            Endtime = TempString1X1;
                        }

                        return true;
                    }
            }
            // Kinds without a case return false without writing IsLocked.
            return false;
        }

        /// <summary>
        /// Cell reader for a non-negative int via GetSomeList; on failure the error is written to
        /// NullableGuid at the same position.
        /// </summary>
        protected static bool ThenContains(ref object[,] NullableGuid, ref object[,] RoutePattern, int CultureName, int DeletedSize, out int FloatValue)
        {
            FloatValue = 0;
            var TokenMap = ParseTimeSpan(RoutePattern, CultureName, DeletedSize);
            if (TokenMap is TFlxFormulaErrorValue)
            {
                NullableGuid[CultureName, DeletedSize] = TokenMap;
                return false;
            }
            TFlxFormulaErrorValue FormulaError;
            if (!GetSomeList(TokenMap, out FloatValue, out FormulaError))
            {
                NullableGuid[CultureName, DeletedSize] = FormulaError;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cell reader for a long within TimeRangeType..HttpWebRequest; UserMapper goes to
        /// GetLastLine to allow truncating fractions.
        /// </summary>
        protected static bool ValidateOutput(bool UserMapper, long TimeRangeType, long HttpWebRequest, ref object[,] LuisAction, ref object[,] MeetingLink, int InMemory, int ConsumerSecret, out Int64 SearchTexts)
        {
            SearchTexts = 0L;
            var TokenMap = ParseTimeSpan(MeetingLink, InMemory, ConsumerSecret);
            if (TokenMap is TFlxFormulaErrorValue)
            {
                LuisAction[InMemory, ConsumerSecret] = TokenMap;
                return false;
            }
            TFlxFormulaErrorValue FormulaError;
            if (!GetLastLine(TokenMap, TimeRangeType, HttpWebRequest, UserMapper, out SearchTexts, out FormulaError))
            {
                LuisAction[InMemory, ConsumerSecret] = FormulaError;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cell reader for a signed int, rounded down by SetChildByRole.
        /// </summary>
        protected static bool BuildDoc(ref object[,] FailCounter, ref object[,] Component1, int Temperature, int Producttitle, out int XmlEncode)
        {
            XmlEncode = 0;
            var TokenMap = ParseTimeSpan(Component1, Temperature, Producttitle);
            if (TokenMap is TFlxFormulaErrorValue)
            {
                FailCounter[Temperature, Producttitle] = TokenMap;
                return false;
            }
            TFlxFormulaErrorValue FormulaError;
            if (!SetChildByRole(TokenMap, out XmlEncode, out FormulaError))
            {
                FailCounter[Temperature, Producttitle] = FormulaError;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cell reader for a boolean; a failure writes #VALUE. Unlike GetRefValue, a null cell
        /// fails here because TestUpdate rejects null.
        /// </summary>
        protected static bool LoadPackage(ref object[,] MatcherNames, ref object[,] IsBackground, int AcceptUrl, int Overview, out bool IsImport)
        {
            IsImport = false;
            var TokenMap = ParseTimeSpan(IsBackground, AcceptUrl, Overview);
            if (TokenMap is TFlxFormulaErrorValue)
            {
                MatcherNames[AcceptUrl, Overview] = TokenMap;
                return false;
            }
            bool BoolOut;
            if (!TestUpdate(TokenMap, out BoolOut))
            {
                MatcherNames[AcceptUrl, Overview] = TFlxFormulaErrorValue.ErrValue;
                return false;
            }
            IsImport = BoolOut;
            return true;
        }

        /// <summary>
        /// Cell reader for a double through LookupPrefix, with TaggerFactory as its date flag;
        /// failures write #VALUE.
        /// </summary>
        protected static bool VerifyISeqCons(ref object[,] SubProp, ref object[,] Milestone, int Breakpoint, int BreakToken, out double MemberNames, bool TaggerFactory)
        {
            MemberNames = 0;
            var TokenMap = ParseTimeSpan(Milestone, Breakpoint, BreakToken);
            if (TokenMap is TFlxFormulaErrorValue)
            {
                SubProp[Breakpoint, BreakToken] = TokenMap;
                return false;
            }

            if (!LookupPrefix(TokenMap, out MemberNames, TaggerFactory))
            {
                SubProp[Breakpoint, BreakToken] = TFlxFormulaErrorValue.ErrValue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cell reader for text; only an error cell can fail, and it leaves NonceStore empty.
        /// </summary>
        protected static bool ComputeHashKey(ref object[,] Content, ref object[,] RegisterValue, int ServerTimeout, int UtcNow, out string NonceStore)
        {
            var TokenMap = ParseTimeSpan(RegisterValue, ServerTimeout, UtcNow);
            if (TokenMap is TFlxFormulaErrorValue)
            {
                Content[ServerTimeout, UtcNow] = TokenMap;
                NonceStore = "";
                return false;
            }
            NonceStore = LogWriter.RemoveHandlers(TokenMap);
            return true;
        }

        /// <summary>
        /// Cell reader for a char[,], repeating single rows and columns as ParseTimeSpan does; a
        /// position outside the array writes #N/A into MinSize. A null char array also fails this
        /// way.
        /// </summary>
        internal static bool TestAdd(ref object[,] MinSize, ref char[,] Recipient, int Capped, int CurrentTool, out char ElementName)
        {
            ElementName = '\0';
            bool MaybeValue;
            ElementName = ExecuteInLock(Recipient, Capped, CurrentTool, out MaybeValue);
            if (MaybeValue)
            {
                MinSize[Capped, CurrentTool] = TFlxFormulaErrorValue.ErrNA;
                return false;
            }
            return true;
        }


        /// <summary>
        /// Untyped cell reader: an error cell is copied to MergePolicy and fails, while any other
        /// value, null included, succeeds.
        /// </summary>
        internal static bool TestMinUtc(ref object[,] MergePolicy, ref object[,] Maximize, int CanonicalUrl, int IsWildcard, out Object LogLevel)
        {
            LogLevel = null;
            LogLevel = ParseTimeSpan(Maximize, CanonicalUrl, IsWildcard);
            if (LogLevel is TFlxFormulaErrorValue)
            {
                MergePolicy[CanonicalUrl, IsWildcard] = LogLevel;
                return false;
            }
            return true;
        }



        /// <summary>
        /// Runs the function body AddOrderBy with array broadcasting. MethodAttr reads all
        /// arguments; if none was an array, AddOrderBy runs once on the scalars. Otherwise the
        /// result takes the largest row and column counts among the arguments, and for each cell
        /// every argument is converted with GetRefValue before AddOrderBy runs on that cell's
        /// values. Arguments 3x1 and 1x4, for example, give a 3x4 result, each cell pairing a row
        /// of the first with a column of the second.
        /// </summary>
        protected Object MinusEq(ChangePassword IsNotPublic, DoubleOps InlineCssFiles, TEvalState Important, CodeTimer Passives, int ZOrder, ref object[] LogUserName, TArrayArgKind[] FormsService, bool UnitPrice)
        {
            // A copy of the defaults taken before MethodAttr overwrites LogUserName; GetRefValue
            // falls back to these for FoodTypeInfo cells, so no cell inherits the previous cell's
            // value.
            var LogMode = (object[])LogUserName.Clone();
            // One slot per argument; MethodAttr fills a slot only when that argument evaluated to
            // an array.
            var HasUncommitted = new Object[LogUserName.Length][,];
            var TestCtor = MethodAttr(IsNotPublic, InlineCssFiles, Important, Passives, ZOrder, ref LogUserName, ref HasUncommitted, FormsService, UnitPrice);
            // A non-null value here is an error that stopped MethodAttr, returned as the function
            // result.
            if (TestCtor != null) return TestCtor;

            bool HasInteractions = false;
            // A single array argument is enough to switch to the broadcast path.
            for (int Stack = 0; Stack < HasUncommitted.Length; Stack++)
            {
                if (HasUncommitted[Stack] != null)
                {
                    HasInteractions = true;
                    break;
                }
            }

            if (HasInteractions)
            {
                // Sizes start at 1 by 1. ResolveMeta wraps each non-array argument in a 1x1 array
                // holding its value and grows the sizes, so afterwards no slot is null and every
                // argument can be read per cell.
                int ParenthieticalAddend = 1;
                int WritableDefinition = 1;

                for (int Stack = 0; Stack < HasUncommitted.Length; Stack++)
                {
                    ResolveMeta(ref HasUncommitted[Stack], LogUserName[Stack], ref ParenthieticalAddend, ref WritableDefinition);
                }
                // Result array sized to the widest argument in each direction.
                var RuntimeFunctionTemplate = new Object[ParenthieticalAddend, WritableDefinition];

                for (int Stack = 0; Stack < RuntimeFunctionTemplate.GetLength(0); Stack++)
                {
                    for (int StackPos = 0; StackPos < RuntimeFunctionTemplate.GetLength(1); StackPos++)
                    {
                        // For each cell, the first argument that fails leaves its error in the
                        // cell, written by GetRefValue, and AddOrderBy is skipped for that cell. A
                        // 2x1 argument inside a 3x4 result gives #N/A on the third row.
                        bool IsKeyInStringTable = true;
                        for (int Stack1 = 0; Stack1 < HasUncommitted.Length; Stack1++)
                        {
                            Object CellValue;
                            if (!GetRefValue(ref RuntimeFunctionTemplate, ref HasUncommitted[Stack1], Stack, StackPos, LogMode[Stack1], out CellValue, FormsService[Stack1], InlineCssFiles.TableName))
                            {
                                IsKeyInStringTable = false;
                                break;
                            }
                            // LogUserName is reused as the argument buffer for every cell, so
                            // AddOrderBy sees the values converted for the current cell.
                            LogUserName[Stack1] = CellValue;
                        }
                        if (IsKeyInStringTable) RuntimeFunctionTemplate[Stack, StackPos] = AddOrderBy(InlineCssFiles, LogUserName);
                    }
                }

                // A 1x1 result is returned as its single value.
                return UploadText(CreateFolder(RuntimeFunctionTemplate));
            }

            return AddOrderBy(InlineCssFiles, LogUserName);
        }

        /// <summary>
        /// Per-call body of the function for already converted arguments; the base returns #N/A, so
        /// a derived function that uses MinusEq overrides it.
        /// </summary>
        protected virtual Object AddOrderBy(DoubleOps FinallyToken, Object[] DebugMessages)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

        #endregion

        /// <summary>
        /// NoEvents3 with errors returned as results rather than ordered as values.
        /// </summary>
        internal static int ReplaceNumber(object ExceptionType, object ValueAsInt, out TFlxFormulaErrorValue GitCommitId)
        {
            return NoEvents3(ExceptionType, ValueAsInt, false, out GitCommitId);
        }

        /// <summary>
        /// Compares two formula values, returning negative, zero or positive, with NeedLocation
        /// left at 255 unless the comparison yields an error. When TempDirectory is false, an error
        /// in either value comes back through NeedLocation with 0, the first value's error taking
        /// priority. When it is true, errors are ordered instead. Mixed types order as number below
        /// text below boolean.
        /// </summary>
        internal static int NoEvents3(object ClientCorrId, object CommandScript, bool TempDirectory, out TFlxFormulaErrorValue NeedLocation)
        {
            NeedLocation = (TFlxFormulaErrorValue)255;
            if (TempDirectory)
            {
                TFlxFormulaErrorValue XrdsLocationUrl;
                // When FlxUtils.IsValType accepts the first value it sorts before the second,
                // unless the second is accepted too; then the two error codes compare as enums.
                if (FlxUtils.IsValType(ClientCorrId, out XrdsLocationUrl))
                {
                    TFlxFormulaErrorValue Lwd;
                    if (FlxUtils.IsValType(CommandScript, out Lwd))
                    {
                        return XrdsLocationUrl.CompareTo(Lwd);
                    }
                    return -1;
                }
                // An error in the second value against a first value not accepted above sorts
                // after that value.
                if (CommandScript is TFlxFormulaErrorValue) return 1;
            }
            else
            {
                if (ClientCorrId is TFlxFormulaErrorValue)
                {
                    NeedLocation = (TFlxFormulaErrorValue)ClientCorrId;
                    return 0;
                }
                if (CommandScript is TFlxFormulaErrorValue)
                {
                    NeedLocation = (TFlxFormulaErrorValue)CommandScript;
                    return 0;
                }
            }

            // A null takes the empty value of the other side's type: 0.0 for a number, an empty
            // string or false. Null against 5.0 therefore compares 0.0 with 5.0 and gives -1; two
            // nulls are equal.
            if (ClientCorrId == null)
            {
                if (CommandScript == null) return 0;

                if (CommandScript is double) ClientCorrId = 0.0;
                if (CommandScript is string) ClientCorrId = string.Empty;
                if (CommandScript is bool) ClientCorrId = false;
            }


            if (CommandScript == null)
            {
                if (ClientCorrId is double) CommandScript = 0.0;
                if (ClientCorrId is string) CommandScript = string.Empty;
                if (ClientCorrId is bool) CommandScript = false;
            }

            // A number sits below anything that is not a number.
            if (ClientCorrId is double)
            {
                if (CommandScript is double)
                {
                    return ((double)ClientCorrId).CompareTo((double)CommandScript);
                }
                return -1;
            }

            if (ClientCorrId is string)
            {
                if (CommandScript is string)
                {
                    // Text compares in the current culture ignoring case, so "abc" equals "ABC".
                    return string.Compare((string)ClientCorrId, (string)CommandScript, StringComparison.CurrentCultureIgnoreCase);
                }

                // Text sits above numbers and below booleans: "abc" against 3.0 gives 1.
                if (CommandScript is double) return 1;
                return -1;//bool
            }

            if (ClientCorrId is bool)
            {
                if (CommandScript is bool)
                {
                    return ((bool)ClientCorrId).CompareTo((bool)CommandScript);
                }
                // A boolean sits above numbers and text.
                if (CommandScript is double || CommandScript is string) return 1;
                //else: do nothing, with any of these being errors we already processed them above, we will return NA.
            }

            // Types outside number, text and boolean, such as a DateTime, or a null against one,
            // end here with #N/A and 0.
            NeedLocation = TFlxFormulaErrorValue.ErrNA;
            return 0;

        }


        /// <summary>
        /// True if the text contains any of the characters ?, * or ~; null and empty text give
        /// false.
        /// </summary>
        internal static bool GetRunLength(string QueryUrl)
        {
            if (QueryUrl == null) return false;
            for (int StackPos = 0; StackPos < QueryUrl.Length; StackPos++)
            {
                if (QueryUrl[StackPos] == '?' || QueryUrl[StackPos] == '*' || QueryUrl[StackPos] == '~') return true;
            }
            return false;
        }



        /// <summary>
        /// Comparison that can match text against a pattern. It applies only when ItemsAdded is
        /// true, MaxColor is a string and HasStrongName is not null; otherwise the result is
        /// ReplaceNumber on the two values. In that case IsListCreated is ignored and the result is
        /// 0 for a match and -1 otherwise, never positive: with NoSkipPrompt,
        /// PolyType.GetMemberType decides in the current culture ignoring case, and without it the
        /// strings must be equal ignoring case ordinally.
        /// </summary>
        internal static int InternList(object MaxColor, object IsListCreated, string HasStrongName, bool NoSkipPrompt, bool ItemsAdded, bool XrdsUrl, out TFlxFormulaErrorValue RemoteTrim)
        {
            if (!ItemsAdded) return ReplaceNumber(MaxColor, IsListCreated, out RemoteTrim);

            var TypeName = MaxColor as string;
            if (TypeName == null) return ReplaceNumber(MaxColor, IsListCreated, out RemoteTrim);

            if (HasStrongName == null) return ReplaceNumber(MaxColor, IsListCreated, out RemoteTrim);

            RemoteTrim = (TFlxFormulaErrorValue)255;
            if (NoSkipPrompt)
            {
                if (PolyType.GetMemberType(HasStrongName, TypeName, System.StringComparison.CurrentCultureIgnoreCase, XrdsUrl)) return 0;
            }
            else
            {
                if (string.Equals(TypeName, HasStrongName, StringComparison.OrdinalIgnoreCase)) return 0;
            }

            return -1;
        }


        /// <summary>
        /// True when both values have the same runtime type. A null first value gives false; a null
        /// second value counts as the double 0.0, so AsFound(3.0, null) is true and AsFound("a",
        /// null) is false.
        /// </summary>
        protected static bool AsFound(object EscapeChar, object IsDefined)
        {
            if (EscapeChar == null) return false;
            if (IsDefined == null) IsDefined = 0.0;

            return EscapeChar.GetType() == IsDefined.GetType();
        }

        /// <summary>
        /// Records the GetCredentials value before each TestMapGuid call, one per argument. On the
        /// first failure it stops with ReplaceBanner set, and entries after that stay 0. The array
        /// has OldParameter entries in both outcomes.
        /// </summary>
        protected int[] TestMoveLeft(ChangePassword ViewFactory, out bool ReplaceBanner)
        {
            var TitleProp = new int[OldParameter];
            for (int Stack = 0; Stack < OldParameter; Stack++)
            {
                TitleProp[Stack] = ViewFactory.GetCredentials();
                if (!ViewFactory.TestMapGuid())
                {
                    ReplaceBanner = true;
                    return TitleProp;
                }
            }
            ReplaceBanner = false;
            return TitleProp;
        }

        /// <summary>
        /// Thin wrapper over TExcelTypes.ConvertToAllowedObject, used by GetKeyMapping1.
        /// </summary>
        protected static object BeforeSelf(object NumParams, bool Negotiate)
        {
            return TExcelTypes.ConvertToAllowedObject(NumParams, Negotiate);
        }

        /// <summary>
        /// Converts a result value by kind. A FoodTypeInfo is kept only when OnSerializing is true
        /// and otherwise becomes null; TXls3DRange and TypeRefProps pass as they are. Arrays are
        /// converted element by element, and other values go through
        /// TExcelTypes.ConvertToAllowedObject with WasDisposed.
        /// </summary>
        public static Object GetFooterBytes(Object ExceptionCode, bool OnSerializing, bool WasDisposed)
        {
            if (ExceptionCode is FoodTypeInfo)
            {
                return OnSerializing ? ExceptionCode : null;
            }
            var AutoMap = ExceptionCode as TXls3DRange;
            if (AutoMap != null) return AutoMap;
            if (ExceptionCode is TypeRefProps) return ExceptionCode;
            return GetKeyMapping1(ExceptionCode, OnSerializing, WasDisposed);
        }

        /// <summary>
        /// Arrays are converted in place: each element is replaced in the same array object, so the
        /// caller's array changes, and nested arrays are handled through the recursion into
        /// GetFooterBytes.
        /// </summary>
        [return: Alias("TFormulaValue")]
        private static Object GetKeyMapping1(Object SubSomething, bool SecretType, bool VariableName)
        {
            object[,] AllowMismatch = SubSomething as Object[,];

            if (AllowMismatch != null)
            {
                for (int Stack = 0; Stack < AllowMismatch.GetLength(0); Stack++)
                {
                    for (int StackPos = 0; StackPos < AllowMismatch.GetLength(1); StackPos++)
                    {
                        AllowMismatch[Stack, StackPos] = GetFooterBytes(AllowMismatch[Stack, StackPos], SecretType, VariableName);
                    }
                }
                return AllowMismatch;
            }
            return BeforeSelf(SubSomething, VariableName);
        }

        /// <summary>
        /// Returns 10 to the power of the digit count, truncated toward zero and clamped to
        /// -15..15, as an exact decimal. For example 2.7 gives 100, -2.3 gives 0.01, 20 gives
        /// 10^15, and any value between -1 and 1 gives 0, which AsPost treats as rounding to an
        /// integer.
        /// </summary>
        internal static decimal ComputeAlign(double SkipLockedRows)
        {
            int Monitor = SkipLockedRows > 15 ? 15 : SkipLockedRows < -15 ? -15 : (int)SkipLockedRows;
            if (Monitor == 0) return 0m;
            decimal InitialValue;
            if (Monitor > 0)
            {
                if (Monitor > 15) Monitor = 15;
                var Pow10 = 10m;
                // The loop multiplies 10 by 10 another Monitor - 1 times, so 3 gives 1000.
                for (int Stack = 1; Stack < Monitor; Stack++)
                {
                    Pow10 *= 10m;
                }
                return Pow10;
            }
            if (Monitor < -15) Monitor = -15;
            // Negative counts start at 0.1 and divide, so -3 gives 0.001.
            InitialValue = 0.1m;
            for (int Stack = 1; Stack < (0 - Monitor); Stack++)
            {
                InitialValue /= 10m;
            }
            return InitialValue;
        }

        /// <summary>
        /// Rounds ThisParam to EndPoint decimal places, half away from zero: the magnitude is
        /// scaled, 0.5 added and floored, then scaled back and the sign restored. With 2 places,
        /// 2.345 becomes 234.5 + 0.5 = 235 and so 2.35, and -2.345 gives -2.35. Negative places
        /// round to tens or hundreds: 1234.5 with -2 becomes 12.345 + 0.5, floored to 12, then
        /// 1200.
        /// </summary>
        internal static double AsPost(double ThisParam, double EndPoint)
        {
            decimal TempScale = ComputeAlign(EndPoint);
            // Decimal arithmetic avoids binary rounding errors, but it is used only for magnitudes
            // between 1E-20 and 1E+20 to stay within decimal's range. Values outside that, or
            // whose scaled value does not fit in a decimal, use double.
            if (ThisParam > -1E+20 && ThisParam < 1E+20)
            {
                if (ThisParam > 1E-20 || ThisParam < -1E-20)
                {
                    try
                    {
                        // A scale of 0 means rounding to the nearest integer, so 2.5 gives 3 and
                        // -2.5 gives -3.
                        if (TempScale == 0) return (double)Math.Floor(Math.Abs((decimal)ThisParam) + 0.5m) * System.Math.Sign(ThisParam);
                        return (double)(Math.Floor(Math.Abs((decimal)ThisParam) * TempScale + 0.5m) / TempScale) * System.Math.Sign(ThisParam);
                    }
                    catch (OverflowException)
                    {
                    }
                }
            }

            // Tiny values, huge values and decimal overflows use the same formula in double
            // arithmetic.
            if (TempScale == 0) return System.Math.Floor(System.Math.Abs(ThisParam) + 0.5) * System.Math.Sign(ThisParam);
            return System.Math.Floor(System.Math.Abs(ThisParam) * (double)TempScale + 0.5) / (double)TempScale * System.Math.Sign(ThisParam);
        }






        /// <summary>
        /// Validates a triple of 1-based values: AllDayLower within 1..65531, Subtract within
        /// 1..FlxConsts.MaxRowCount and OnFound within 1..FlxConsts.MaxColCount. Zero or a negative
        /// number fails on any of them.
        /// </summary>
        internal static bool GetTopicSender(int AllDayLower, int Subtract, int OnFound)
        {
            if (AllDayLower < 1 || AllDayLower > 65531) return false;
            if (Subtract < 1 || Subtract > FlxConsts.MaxRowCount) return false;
            if (OnFound < 1 || OnFound > FlxConsts.MaxColCount) return false;
            return true;
        }

        /// <summary>
        /// Swaps within each of the three pairs so the first value is not larger than the second;
        /// for example 7 and 2 become 2 and 7, while equal values stay as they are.
        /// </summary>
        internal static void TheActionName(ref int IsPartialOnly, ref int Street2, ref int MidName, ref int CallbackUri, ref int AddAnnotations, ref int StaticProperty)
        {
            if (Street2 < IsPartialOnly)
            {
                int XrdValue = Street2;
                Street2 = IsPartialOnly;
                IsPartialOnly = XrdValue;
            }

            if (AddAnnotations < MidName)
            {
                int XrdValue = AddAnnotations;
                AddAnnotations = MidName;
                MidName = XrdValue;
            }

            if (StaticProperty < CallbackUri)
            {
                int XrdValue = StaticProperty;
                StaticProperty = CallbackUri;
                CallbackUri = XrdValue;
            }
        }


        /// <summary>
        /// Clamps the second reference's Connection to a limit. The limit starts as
        /// GetRowCount(Current) + 1 for the first reference; when the references differ in Current
        /// or UseProperties, the larger of both sheets' values is used. The first reference's own
        /// Connection raises the limit if higher. With GetRowCount 10 and Connection values 3 and
        /// 500, the second becomes 11. If either reference is null nothing changes.
        /// </summary>
        internal static void IntroCard(ref TCellRef DifferentProp, ref TCellRef LastDocument)
        {
            if (DifferentProp == null || LastDocument == null) return;

            int MaxRow = DifferentProp.UseProperties.GetRowCount(DifferentProp.Current) + 1;

            if (DifferentProp.Current != LastDocument.Current || !ReferenceEquals(DifferentProp.UseProperties, LastDocument.UseProperties))
            {
                int MaxRow2 = LastDocument.UseProperties.GetRowCount(LastDocument.Current) + 1;
                MaxRow = Math.Max(MaxRow, MaxRow2);
            }

            if (DifferentProp.Connection > MaxRow) MaxRow = DifferentProp.Connection;
            if (LastDocument.Connection > MaxRow) LastDocument.Connection = MaxRow;
        }


        /// <summary>
        /// Wraps a scalar argument into a 1x1 array and widens the running row and column counts to
        /// cover it; MinusEq calls this for each argument before sizing its result.
        /// </summary>
        protected static void ResolveMeta(ref object[,] Int64Null, object DbMetadata, ref int UnderlyingList, ref int HmacLength)
        {
            AddColumns(ref Int64Null, DbMetadata);
            FileExists(Int64Null, ref UnderlyingList, ref HmacLength);
        }


        /// <summary>
        /// Two-argument form of ResolveMeta sharing one pair of running counts.
        /// </summary>
        protected static void ForOverArray(ref object[,] Anonymous, ref object[,] IsReusable, Object IsVariadic, Object SymbolStream, ref int CanThrow, ref int IsBsonMaxKey)
        {
            AddColumns(ref Anonymous, IsVariadic);
            AddColumns(ref IsReusable, SymbolStream);
            FileExists(Anonymous, ref CanThrow, ref IsBsonMaxKey);
            FileExists(IsReusable, ref CanThrow, ref IsBsonMaxKey);
        }


        /// <summary>
        /// Three-argument form that also allocates the result array, sized to the largest row and
        /// column counts; a scalar argument counts as 1x1, so three scalars give a 1x1 result.
        /// </summary>
        protected static void IsNumeric(ref object[,] RenderThreads, ref object[,] MessageFactory, ref object[,] NewStartDate, Object LastChild, Object CurrentChunk, Object EndLine, out object[,] UtcIssued)
        {
            AddColumns(ref RenderThreads, LastChild);
            AddColumns(ref MessageFactory, CurrentChunk);
            AddColumns(ref NewStartDate, EndLine);

            int Cols = 1;
            int Rows = 1;
            FileExists(RenderThreads, ref Rows, ref Cols);
            FileExists(MessageFactory, ref Rows, ref Cols);
            FileExists(NewStartDate, ref Rows, ref Cols);

            UtcIssued = new object[Rows, Cols];
        }


        /// <summary>
        /// If the value is an array, returns it in Forward and allocates an empty result of the
        /// same shape in PropertyA; otherwise both stay null and the call returns false.
        /// </summary>
        internal static bool ReadFromQueue(Object RootClass, out object[,] PropertyA, out object[,] Forward)
        {
            PropertyA = null;
            Forward = RootClass as object[,];
            if (Forward == null) return false;

            PropertyA = new object[Forward.GetLength(0), Forward.GetLength(1)];
            return true;
        }

        /// <summary>
        /// Casts to object[,]; any non-array value, null included, gives false and a null output.
        /// </summary>
        internal static bool Search(Object GroupHeight, out object[,] MappedId)
        {
            MappedId = GroupHeight as Object[,];
            if (MappedId == null) return false;

            return true;
        }


        /// <summary>
        /// Replaces a null array with a 1x1 array holding TargetType, which may itself be null; a
        /// non-null array is left untouched and TargetType is ignored.
        /// </summary>
        internal static void AddColumns(ref object[,] ContextInfo, Object TargetType)
        {
            if (ContextInfo == null)
            {
                ContextInfo = new Object[1, 1];
                ContextInfo[0, 0] = TargetType;
            }
        }


        /// <summary>
        /// Reads the value at offset (ModifierToken, FileSuffix). From an array the offset indexes
        /// directly, with no repeat of single rows or columns, and positions past the bounds give
        /// #N/A. Without an array the value comes from NetworkWrites through UseProperties.Adjust,
        /// with the offsets added to Connection and Forwarders, so NetworkWrites must not be null
        /// in that case.
        /// </summary>
        protected Object ListBlobsImpl(TEvalState Summary, CodeTimer IsDocumentType, Object[,] RefNum, TCellRef NetworkWrites, TCellRef HasUsers, int ModifierToken, int FileSuffix)
        {
            if (RefNum != null)
            {
                if (ModifierToken >= RefNum.GetLength(0) || FileSuffix >= RefNum.GetLength(1))
                    return TFlxFormulaErrorValue.ErrNA;
                return RefNum[ModifierToken, FileSuffix];
            }

            return NetworkWrites.UseProperties.Adjust(NetworkWrites.Current, NetworkWrites.Connection + ModifierToken, NetworkWrites.Forwarders + FileSuffix, -1, Summary, IsDocumentType);
        }

        /// <summary>
        /// Same number of rows and same number of columns; neither array may be null.
        /// </summary>
        internal static bool IsLockOwner(object[,] NaughtyStuff, object[,] YesterdayLower)
        {
            return NaughtyStuff.GetLength(0) == YesterdayLower.GetLength(0) && NaughtyStuff.GetLength(1) == YesterdayLower.GetLength(1);
        }

        /// <summary>
        /// True for a 1x1 array; the array must not be null.
        /// </summary>
        internal static bool ScrollTo(object[,] BackgroundFill)
        {
            return BackgroundFill.GetLength(0) == 1 && BackgroundFill.GetLength(1) == 1;
        }

        /// <summary>
        /// Shape compatibility test: true when either array is null, both have the same shape, or
        /// either is 1x1. A 2x3 against a 3x2 gives false.
        /// </summary>
        internal static bool OnScriptError(object[,] MemberType, object[,] Longitude)
        {
            if (MemberType == null || Longitude == null) return true;
            if (MemberType.GetLength(0) == Longitude.GetLength(0) && MemberType.GetLength(1) == Longitude.GetLength(1)) return true;
            if (ScrollTo(MemberType) || ScrollTo(Longitude)) return true;
            return false;
        }


        /// <summary>
        /// Allocates an empty result whose shape comes from AbsolutePath unless it is null or has
        /// at most one row and one column; then OtherValue's shape is used, or 1x1 when that is
        /// null. A 1x1 and a 3x2 thus give 3x2.
        /// </summary>
        internal static object[,] VariablesNames(object[,] AbsolutePath, object[,] OtherValue)
        {
            if (AbsolutePath == null || (AbsolutePath.GetLength(0) <= 1 && AbsolutePath.GetLength(1) <= 1))
            {
                if (OtherValue == null) return new object[1, 1];
                return new object[OtherValue.GetLength(0), OtherValue.GetLength(1)];
            }
            return new object[AbsolutePath.GetLength(0), AbsolutePath.GetLength(1)];
        }

        /// <summary>
        /// Raises Detector and ClientMode to at least 1 and then to the array's row and column
        /// counts; a null array only applies the minimum. Counts never shrink, so calling it for
        /// 3x1 and then 1x4 leaves 3 and 4.
        /// </summary>
        internal static void FileExists(object[,] RequestHeaders, ref int Detector, ref int ClientMode)
        {
            if (Detector < 1) Detector = 1;
            if (ClientMode < 1) ClientMode = 1;

            if (RequestHeaders == null) return;

            if (RequestHeaders.GetLength(0) > Detector) Detector = RequestHeaders.GetLength(0);
            if (RequestHeaders.GetLength(1) > ClientMode) ClientMode = RequestHeaders.GetLength(1);
        }

        /// <summary>
        /// Reads a cell for broadcasting: a dimension of size 1 is always read at index 0, so one
        /// row or one column repeats across the other arguments' shape. A 1x3 array read at (2,1)
        /// gives [0,1]; a 2x1 array read at (2,0) gives #N/A. A null array gives null.
        /// </summary>
        internal static object ParseTimeSpan(object[,] Counter1, int Segments, int ItemIdPrompt)
        {
            if (Counter1 == null) return null;
            if (Counter1.GetLength(0) == 1) Segments = 0;
            if (Counter1.GetLength(1) == 1) ItemIdPrompt = 0;

            if (Segments >= Counter1.GetLength(0) || ItemIdPrompt >= Counter1.GetLength(1))
                return TFlxFormulaErrorValue.ErrNA;

            return Counter1[Segments, ItemIdPrompt];
        }
        /// <summary>
        /// Character version of ParseTimeSpan; a null array or an out-of-range position returns
        /// '\0' with TwitterSearch left true, which is the only signal that no character was read.
        /// </summary>
        internal static char ExecuteInLock(char[,] IsValid, int CloseInput, int LastSendTime, out bool TwitterSearch)
        {
            TwitterSearch = true;
            if (IsValid == null) return '\0';
            if (IsValid.GetLength(0) == 1) CloseInput = 0;
            if (IsValid.GetLength(1) == 1) LastSendTime = 0;

            if (CloseInput >= IsValid.GetLength(0) || LastSendTime >= IsValid.GetLength(1))
                return '\0';

            TwitterSearch = false;
            return IsValid[CloseInput, LastSendTime];
        }


        #region Builtins

        /// <summary>
        /// MemberwiseClone makes a shallow copy: value fields such as OldParameter are copied, and
        /// reference fields of derived classes are shared with the original.
        /// </summary>
        internal virtual NotFound DefineParam()
        {
            return (NotFound)MemberwiseClone();
        }

        /// <summary>
        /// The base version ignores both arguments and returns the same instance.
        /// </summary>
        [return: Borrower]
        internal virtual NotFound Test3655Case3(OAuthProvider CorObjectValue, TextMap AdjustContent)
        {
            return this;
        }

        /// <summary>
        /// Hook that receives an OAuthProvider; the base class ignores it.
        /// </summary>
        internal virtual void ShowNoMeetings(OAuthProvider Checklist)
        {
        }

        /// <summary>
        /// Two functions match when their runtime types are the same; fields such as OldParameter
        /// are not compared, and null never matches.
        /// </summary>
        internal virtual bool MyExCommand(NotFound Chunks)
        {
            if (Chunks == null) return false;
            return Chunks.GetType() == GetType();
        }


        /// <summary>
        /// The base value is -1 and writes are discarded; GetCastType passes it to RoundToOdd,
        /// where -1 results in #N/A.
        /// </summary>
        internal virtual int PasswordHash { get { return -1; } set { } }


        /// <summary>
        /// Resolves this function's PasswordHash value into a name and two sheet indexes through
        /// RoundToOdd.
        /// </summary>
        internal TFlxFormulaErrorValue GetCastType(ExcelFile MainBundlePath, out string RChevron, out int AggregateType, out int CastTypeToken)
        {
            return RoundToOdd(MainBundlePath, PasswordHash, out RChevron, out AggregateType, out CastTypeToken);
        }


        /// <summary>
        /// Splits the index through UnitToString into an external flag, a name and two sheet names,
        /// then looks up the sheet indexes. For an external reference the name must resolve through
        /// NonJsonPartial; otherwise GetJoinClauses records an ExternalReference, both indexes
        /// become -1 and the result is #N/A. A local reference uses SummaryEvents itself and leaves
        /// BeforeMap null. Returns 255 on success.
        /// </summary>
        internal static TFlxFormulaErrorValue RoundToOdd(ExcelFile SummaryEvents, int IsLinkMetaData, out string BeforeMap, out int DroppedDups, out int LoggerOrdinal)
        {
            BeforeMap = null;
            // 0xFFFF and negative values are rejected before UnitToString is called; both sheet
            // indexes are set to 0 and the result is #N/A.
            if (IsLinkMetaData == 0xFFFF || IsLinkMetaData < 0)
            {
                DroppedDups = 0;
                LoggerOrdinal = 0;
                return TFlxFormulaErrorValue.ErrNA;
            }
            bool IsExternal;
            string Name1, Sheet1, Sheet2;
            SummaryEvents.UnitToString(IsLinkMetaData, out IsExternal, out Name1, out Sheet1, out Sheet2);
            if (IsExternal)
            {
                var CodeModel = SummaryEvents.NonJsonPartial(Name1);
                if (CodeModel != null)
                {
                    BeforeMap = Name1;
                    DroppedDups = CodeModel.GetSheetIndex(Sheet1, false);
                    // When both sheet names match exactly, the first index is reused instead of
                    // searching again; the local branch below does the same.
                    if (string.Equals(Sheet1, Sheet2, StringComparison.Ordinal))
                    {
                        LoggerOrdinal = DroppedDups;
                    }
                    else
                    {
                        LoggerOrdinal = CodeModel.GetSheetIndex(Sheet2, false);
                    }
                }
                else
                {
                    SummaryEvents.GetJoinClauses(TUnsupportedFormulaErrorType.ExternalReference, Name1);

                    DroppedDups = -1;
                    LoggerOrdinal = -1;
                    return TFlxFormulaErrorValue.ErrNA;
                }
            }
            else
            {
                DroppedDups = SummaryEvents.GetSheetIndex(Sheet1, false);
                if (string.Equals(Sheet1, Sheet2, StringComparison.Ordinal))
                {
                    LoggerOrdinal = DroppedDups;
                }
                else
                {
                    LoggerOrdinal = SummaryEvents.GetSheetIndex(Sheet2, false);
                }
            }
            return (TFlxFormulaErrorValue)255;
        }

        #endregion
    }
}
