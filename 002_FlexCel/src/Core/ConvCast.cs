/*
 * Evaluates formula tokens and turns their arguments into the values worksheet functions need.
 * Each instance keeps an argument count, which ValidateXml and StopEditing use to step over that
 * many arguments on a TimerData; subclasses supply the evaluation itself. The static helpers first
 * collapse single-cell arrays with BeforeInstall, then coerce values to bool, double, int or long,
 * and report a formula error value when they can't. Arguments are read either as range pairs
 * (SavePackages, WriteIndent) or as arrays, and AsWithEndCount broadcasts a function over array
 * arguments cell by cell: ClearTimes reads the arguments, PartialCycle sizes the result, AddPoint
 * converts each element and Supervise computes each cell. Throughout, the error value 255 is
 * returned where no error occurred, and callers compare against it.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// A class that can Evaluate a formula token.
	/// </summary>
	[Alias("Object", "TFormulaValue")]
	abstract class ConvCast
	{
		#region Variables
		/// <summary>
		/// Argument count given to the constructor; ValidateXml and StopEditing each run one step
		/// per argument, and Selector exposes it read-only.
		/// </summary>
		protected int ModelChildren;
		#endregion

		#region Abstract Methods

        /// <summary>
        /// Subclasses implement the evaluation and return an untyped object; the helpers below test
        /// such values for error values, doubles, strings, bools, DateTime, object[,] arrays and
        /// range objects.
        /// </summary>
        [return: Alias("TFormulaValue")]
        internal abstract object PrimitiveType(TimerData MaxQueueSize, Product FieldsToSend, GetQuery ToggleButton, SettingsModule TabSize, CV_SourceFile ProfileName);
        /// <summary>
        /// Raw Hresult value; AssemblyList reports it through MoveToRVA while ToolToolBar returns
        /// it unchanged, and both can be overridden.
        /// </summary>
        internal abstract Hresult IsEverAssigned {get;}

		#endregion

		#region Constructor
		/// <summary>
		/// Stores the argument count; GetBaseAddress copies it into clones along with every other
		/// field.
		/// </summary>
		internal ConvCast(int QualifiedName)
		{
            ModelChildren = QualifiedName;
		}
		#endregion

		#region Properties
		internal int Selector
		{
			get
			{
                return ModelChildren;
			}
		}
		#endregion

		#region Virtual Methods
		/// <summary>
		/// Advances CompileUnits once per argument through NDCTest2 and stops at the first step
		/// that fails, so a false result leaves the stream partway through; with a count of 0 it
		/// returns true without touching the stream.
		/// </summary>
		internal virtual bool ValidateXml(TimerData CompileUnits)
		{
            for (int i = 0; i < ModelChildren; i++)
			{
                if (!CompileUnits.NDCTest2()) return false;
			}
			return true;
		}

        /// <summary>
        /// Default for subclasses that do not override it: answers ErrNA whatever the arguments
        /// are.
        /// </summary>
        [return: Alias("TFormulaValue")]
        internal virtual object ProcessRPC(TimerData Cronexpression, Product GroupHeight, SettingsModule ConnectionName, CV_SourceFile Posted)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// By default this is IsEverAssigned normalized through MoveToRVA; subclasses may replace
        /// it.
        /// </summary>
        internal virtual Hresult AssemblyList
		{
			get
			{
				return MoveToRVA(IsEverAssigned);
			}
		}

        /// <summary>
        /// Unlike AssemblyList, hands back IsEverAssigned without normalization.
        /// </summary>
        internal virtual Hresult ToolToolBar
		{
			get
			{
				return IsEverAssigned;
			}
		}

		/// <summary>
		/// Negative values pass through untouched. Otherwise only the low byte counts: the low six
		/// bits are kept, and a set 0x40 bit is folded into bit 0x20. Worked: 0x41 gives (0x41 |
		/// 0x20) &amp; 0x3F = 0x21; 0x25 stays 0x25; 0x85 has no 0x40 bit and becomes 0x05; 0x141
		/// is cut to 0x41 by the byte cast and ends as 0x21.
		/// </summary>
		internal static Hresult MoveToRVA(Hresult Evening)
		{
			if ((int)Evening < 0) return Evening;

			if (((byte)Evening & 0x40) == 0x40) 
				return (Hresult)(((byte)Evening | 0x20) & 0x3F);
			else
				return (Hresult)((byte)Evening & 0x3F);
		}
		/// <summary>
		/// Empty by default; a subclass that needs the two strings overrides it.
		/// </summary>
		internal virtual void AtomHat4(string HttpPort, string Conventions)
		{
		}

        /// <summary>
        /// Default answer is false for any argument.
        /// </summary>
        internal virtual bool ValidState(Product ResourceLoader)
        {
            return false;
        }
		#endregion

		#region Object Cast Helpers
		/// <summary>
		/// Collapses a 1x1 object[,] to its only element; larger arrays, empty arrays, null and
		/// non-array values are returned as given. Most converters below call it first, so a
		/// single-cell array argument behaves like a plain value.
		/// </summary>
		internal static Object BeforeInstall(Object TrackingLink)
		{
			Object[,] ar = TrackingLink as Object[,];
            if (ar != null && ar.GetLength(0) == 1 && ar.GetLength(1) == 1)
				return ar[0, 0];
            return TrackingLink;
		}

		/// <summary>
		/// Same collapse as BeforeInstall for an already typed array; null comes back as null, and
		/// any other shape comes back as the same array object.
		/// </summary>
		internal static Object HasBodyData(Object[,] ColorInHigh)
		{
			if (ColorInHigh != null && ColorInHigh.GetLength(0) == 1 && ColorInHigh.GetLength(1) == 1)
				return ColorInHigh[0, 0];
            return ColorInHigh;
		}

        /// <summary>
        /// Returns the first element if the value is a non-empty array, or the value itself otherwise.
        /// </summary>
        internal static Object HeaderValueFor(Object VerifiedEmail)
        {
            // Differs from BeforeInstall: any array with at least one row and one column yields
            // its top-left cell, so a 3x2 array gives element [0,0]; an array with a zero
            // dimension is returned unchanged.
            Object[,] ar = VerifiedEmail as Object[,];
            if (ar != null && ar.GetLength(0) > 0 && ar.GetLength(1)>0)
                return ar[0, 0];
            return VerifiedEmail;
        }

        /// <summary>
        /// Converts any type (number, bool, string) to bool.
        /// </summary>
        internal static bool UndoLast(Object SmtpPassword, out bool MetaWriteRole)
        {
            // The value is collapsed first, so a 1x1 array holding a number converts like the
            // number; a double becomes false only when exactly 0 and true otherwise, so 2.5 or -1
            // give true.
            SmtpPassword = BeforeInstall(SmtpPassword);
            if (SmtpPassword is double)
            {
                if ((double)SmtpPassword == 0) SmtpPassword = false;
                else SmtpPassword = true;
            }
            // Only values that arrived as strings reach here, because a double was already
            // replaced by a bool. The true and false token texts are compared ignoring case, and
            // any other string stays a string and fails below.
            string s = SmtpPassword as string;
            if (s != null)
            {
                if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) SmtpPassword = true;
                else if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) SmtpPassword = false;
            }
            // A BarCommand counts as false; any value that is still not a bool, such as an
            // unmatched string or a DateTime, ends with a false return and a false out value.
            if (SmtpPassword is BarCommand) SmtpPassword = false;
            if (!(SmtpPassword is bool))
            {
                MetaWriteRole = false;
                return false;
            }
            MetaWriteRole = (bool)SmtpPassword;
            return true;
        }

        /// <summary>
        /// Converts to double any type (datetime, number, bool), and returns false if it's invalid.
        /// </summary>
        internal static bool CreateMessage(object VirtualMember, out double MessageId, bool IsLoaded)
        {
            // A plain double is accepted before any collapsing. Otherwise the value is collapsed,
            // bools map to 1 and 0, DateTime values go through FlxDateTime.ToOADate, and
            // everything else, strings included, falls to CheckIdle.
            if (VirtualMember is double)
            {
                double s = (double)VirtualMember;
                MessageId = s;
                return true;
            }

            VirtualMember = ConvCast.BeforeInstall(VirtualMember);
            // Assigned up front so the out value is 0 on every path that leaves before a
            // conversion sets it.
            MessageId = 0;

            if (VirtualMember is bool)
            {
                if ((bool)VirtualMember)
                {
                    MessageId = 1;
                    return true;
                }
                MessageId = 0;
                return true;
            }

            if (VirtualMember is DateTime)
            {
                // IsLoaded only affects date conversion, both here and in CheckIdle when a string
                // parses as a date.
                MessageId = FlxDateTime.ToOADate((DateTime)VirtualMember, IsLoaded);
                return true;
            }

            return CheckIdle(VirtualMember, out MessageId, IsLoaded);
        }

        /// <summary>
        /// Extracts a non-negative integer from the value.
        /// If false is returned, the value was not valid and ByStreams holds the error to report.
        /// </summary>
        internal static bool EmailAddress(object ExtentWidth, out int IsChecked, out TFlxFormulaErrorValue ByStreams)
        {
            // Defaults are set before anything can fail, so a false return without a more specific
            // assignment reports ErrValue with IsChecked 0; an InvalidCastException thrown during
            // conversion also ends with this ErrValue result.
            ExtentWidth = BeforeInstall(ExtentWidth);
            IsChecked = 0;
            ByStreams = TFlxFormulaErrorValue.ErrValue;
            try
            {
                string s = ExtentWidth as string;
                // An empty string is rejected rather than read as zero.
                if (s != null && s.Length == 0) return false;

                double d;
                // Logger.CleanDB does the numeric conversion; if it refuses the value, the
                // ErrValue default stays.
                if (!Logger.CleanDB(ExtentWidth, out d)) return false;

                // Values above int.MaxValue report ErrNum, while negatives report ErrValue, so 3e9
                // gives ErrNum and -0.5 gives ErrValue.
                if (d > int.MaxValue)
                {
                    ByStreams = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }

                if (d < 0)
                {
                    ByStreams = TFlxFormulaErrorValue.ErrValue;
                    return false;
                }

                // Non-negative values are floored, so 3.7 gives 3 and 0.2 gives 0.
                IsChecked = (int)Math.Floor(d);
            } catch (InvalidCastException) {return false;}

            if (IsChecked < 0) return false;

            return true;
        }

        /// <summary>
        /// Extracts an long from target .
        /// Returns false if not a valid value.
        /// </summary>
        internal static bool ErrorTest(object Runtime, long SelectedText, long HasBeenSeeked, bool OhlohUser, out long Succeeded, out TFlxFormulaErrorValue TypeConverters)
        {
            // Same shape as EmailAddress, but with caller-given bounds: SelectedText is the lowest
            // and HasBeenSeeked the highest accepted value, and crossing either bound reports
            // ErrNum.
            Runtime = BeforeInstall(Runtime);
            Succeeded = 0;
            TypeConverters = TFlxFormulaErrorValue.ErrValue;
            try
            {
                string s = Runtime as string;
				if (s != null && s.Length == 0) return false;

                double d;
                if (!Logger.CleanDB(Runtime, out d)) return false;

                if (d > HasBeenSeeked) {TypeConverters = TFlxFormulaErrorValue.ErrNum; return false;}
                if (d < SelectedText) {TypeConverters = TFlxFormulaErrorValue.ErrNum; return false;}
                
                // The cast truncates toward zero. When OhlohUser is false, any fractional part is
                // rejected with ErrNum, for example 2.5 with bounds 1 and 10; when it is true, 2.5
                // becomes 2.
                Succeeded = (long)d;
				if (!OhlohUser && d != Succeeded) {TypeConverters = TFlxFormulaErrorValue.ErrNum; return false; }
			}
            catch (InvalidCastException) { return false; }

            // The truncated long is checked against both bounds again; a failure here keeps the
            // ErrValue default.
            if (Succeeded < SelectedText || Succeeded > HasBeenSeeked) return false;

            return true;
        }

        /// <summary>
        /// Converts to double and returns false if it's invalid.
        /// Accepts texts convertible to datetime too.
        /// </summary>
        internal static bool CheckIdle(object ExternAliases, out double WithHeader, bool BsonNull)
        {
            // Error values are refused at once. Strings take their own path: empty fails, then a
            // number is parsed with the current culture through Address.AsNumberValue, then a date
            // through Address.TestGrayscale, converted to an OA date with BsonNull; a string that
            // is neither fails.
            ExternAliases = BeforeInstall(ExternAliases);
            WithHeader = 0;
            if (ExternAliases is TFlxFormulaErrorValue) return false;
            try 
            {
                string s = ExternAliases as string;
                if (s != null)
                {
                    if (s.Length == 0) return false;
                    if (Address.AsNumberValue(s, CultureInfo.CurrentCulture, out WithHeader)) return true;
                    DateTime dt;
                    if (Address.TestGrayscale(s, BsonNull, out dt))
                    {
                        return FlxDateTime.TryToOADate(dt, BsonNull, out WithHeader);
                    }
                    return false;
                }
                // Non-string values go to Logger.CleanDB; cast and format exceptions from any
                // branch end in false instead of propagating.
                return Logger.CleanDB(ExternAliases, out WithHeader);
            } catch(InvalidCastException) {return false;}
            catch (FormatException) { return false; }
        }

        /// <summary>
        /// Extracts an integer from the value, allowing negative numbers.<br />
        /// If false is returned, the value was not valid and FastDecode holds the error to report.<br />
        /// </summary>
        internal static bool IllegalAsync(object ItemLayouts, out int OnlyInB, out TFlxFormulaErrorValue FastDecode)
        {
            // Accepts the whole int range, negatives included, and floors, so -2.5 gives -3 and
            // 2.5 gives 2; anything outside int.MinValue to int.MaxValue reports ErrNum, and other
            // failures keep ErrValue.
            ItemLayouts = BeforeInstall(ItemLayouts);
            OnlyInB = 0;
            FastDecode = TFlxFormulaErrorValue.ErrValue;
            try
            {
                string s = ItemLayouts as string;
                if (s != null && s.Length == 0) return false;

                double d;
                if (!Logger.CleanDB(ItemLayouts, out d)) return false;
                
                if (d > int.MaxValue || d < int.MinValue)
                {
                    FastDecode = TFlxFormulaErrorValue.ErrNum;
                    return false;
                }
                OnlyInB = (int)Math.Floor(d);
            } catch (InvalidCastException) { return false; }
            return true;
        }
        #endregion

        #region Special Operation Weird worksheet functions
        /// <summary>
        /// Reads one argument as a pair of range ends. GenericList and IsStarted of SavePackages
        /// are both true, so a single value met on the re-read path comes back as a 1x1 array,
        /// holding a number when it converts to one.
        /// </summary>
        internal static TFlxFormulaErrorValue CalcLevels(TimerData UserInfo, Product WasSuccessful, SettingsModule NewStartTime, CV_SourceFile MasterName, out SystemHeaders CurrentResult, out SystemHeaders ShowTabs, out object[,] LockOwners, TFlxFormulaErrorValue TakeCount, bool CopyMerged)
        {
            return InflateMember(UserInfo, WasSuccessful, NewStartTime, MasterName, out CurrentResult, out ShowTabs, out LockOwners, TakeCount, CopyMerged, true, true);
        }

        /// <summary>
        /// Returns the argument's error when SavePackages found one. When the argument came back as
        /// an array, CairoColor holds it and both range ends stay null. Otherwise the range list
        /// must have AdjustLocation equal to 1, or the caller's WrappedObject is returned; the two
        /// entries of its first item become IsRoot and Branch.
        /// </summary>
        internal static TFlxFormulaErrorValue InflateMember(TimerData FollowUpDays, Product Unloaded, SettingsModule LockType, CV_SourceFile TopFrames, out SystemHeaders IsRoot, out SystemHeaders Branch, out object[,] CairoColor, TFlxFormulaErrorValue WrappedObject, bool Ignore, bool TokenUri, bool SelectLambda)
        {
            PartialFilter MyAr = null;
            IsRoot = null;
            Branch = null;

            // Arguments pass straight through GetErrorNumber to SavePackages; any result other
            // than 255 is returned unchanged.
            TFlxFormulaErrorValue MyErr = GetErrorNumber(FollowUpDays, Unloaded, LockType, TopFrames, out MyAr, out CairoColor, WrappedObject, Ignore, TokenUri, SelectLambda);
            if (MyErr != (TFlxFormulaErrorValue)255) return MyErr;
            if (CairoColor != null) return (TFlxFormulaErrorValue)255;
            if (MyAr.AdjustLocation != 1) return WrappedObject;
            
            IsRoot = MyAr[0][0];
            Branch = MyAr[0][1];
            return (TFlxFormulaErrorValue)255;
        }

        /// <summary>
        /// Fixes ErrRef as the error for a non-range argument, leaving ModelResult to decide
        /// whether arrays are allowed.
        /// </summary>
        internal static TFlxFormulaErrorValue GetPrefixes(TimerData NoCallback, Product FriendId, SettingsModule TimeFormatHour, CV_SourceFile Brightness, out SystemHeaders CorType, out SystemHeaders InvalidXri, out object[,] FormName, bool ModelResult)
        {
            return CalcLevels(NoCallback, FriendId, TimeFormatHour, Brightness, out CorType, out InvalidXri, out FormName, TFlxFormulaErrorValue.ErrRef, ModelResult);
        }

        /// <summary>
        /// Works on a value that is already evaluated, so there is no array path: WriteIndent's
        /// error, if any, is returned, and an AdjustLocation other than 1 yields OffsetWidth.
        /// </summary>
        internal static TFlxFormulaErrorValue AsClose(object SummaryEvents, out SystemHeaders Street2, out SystemHeaders PrivateRead, TFlxFormulaErrorValue OffsetWidth)
        {
            PartialFilter MyAr = null;
            Street2 = null;
            PrivateRead = null;
            TFlxFormulaErrorValue err = WriteIndent(SummaryEvents, out MyAr, OffsetWidth);
            if (err != (TFlxFormulaErrorValue)255) return err;

            if (MyAr.AdjustLocation != 1) return OffsetWidth;

            Street2 = MyAr[0][0];
            PrivateRead = MyAr[0][1];
            return (TFlxFormulaErrorValue)255;
        }
        #endregion

        #region General  worksheet functions

        /// <summary>
        /// Evaluates the next argument and converts it to a list of ranges, or to an array when allowed.
        /// </summary>
        protected static TFlxFormulaErrorValue CSharpName(TimerData SkillEvents, Product Fragment, SettingsModule ByteCount, CV_SourceFile PopReceipt, out PartialFilter PropertyChain, out object[,] Height, bool AInteger)
        {
            // Fixes the fallback error to ErrRef and turns on both scalar-wrapping flags, leaving
            // AInteger to decide whether arrays are allowed.
            return GetErrorNumber(SkillEvents, Fragment, ByteCount, PopReceipt, out PropertyChain, out Height, TFlxFormulaErrorValue.ErrRef, AInteger, true, true);
        }

        /// <summary>
        /// Evaluates the next argument and converts it to a list of ranges, or to an array when allowed.
        /// </summary>
        protected static TFlxFormulaErrorValue GetErrorNumber(TimerData ValidationData, Product ObjectIdType, SettingsModule ResultPath, CV_SourceFile ForceLogLevel, out PartialFilter NextChar, out object[,] TrackingNumber, TFlxFormulaErrorValue EllipseOffset, bool FinallyToken, bool IsDictionary, bool InvokeMethod)
       {
            // These callers do not need the wrapped flag, so it is dropped; the Product's Eventbox
            // value is passed as the date flag used when converting to numbers.
            bool PaidDate;
            return SavePackages(ValidationData, ObjectIdType, ResultPath, ForceLogLevel, out NextChar, out TrackingNumber, EllipseOffset, FinallyToken, IsDictionary, InvokeMethod, out PaidDate, ObjectIdType.Eventbox);
        }

        /// <summary>
        /// Evaluates the next argument and converts it to a list of ranges, or to an array when allowed.
        /// PaidDate is true if a single value was wrapped into a 1x1 array.
        /// </summary>
        internal static TFlxFormulaErrorValue SavePackages(TimerData Domain, Product IsPrimary, SettingsModule StartColor, CV_SourceFile BirthDate, out PartialFilter Association, out object[,] ResultType, TFlxFormulaErrorValue OperationId, bool AllowDocking, bool GenericList, bool IsStarted, out bool PaidDate, bool Constraint)
        {
            // Outputs start empty, so every early return leaves them defined.
            Association = null;
            ResultType = null;
            PaidDate = false;
            // The position before the argument is kept so the argument can be read again on the
            // second path below; MediaTypeKey is cleared before evaluating, so the check below
            // reflects this argument only.
            int StartPos = Domain.ItemStar3();
            StartColor.MediaTypeKey = false;

            object O = Domain.Lines1(IsPrimary, StartColor, BirthDate);
            bool ValidTable = CreateTextMap(O);
            // First path: arrays are allowed, the value is an array made only of errors and range
            // objects, and the evaluation set MediaTypeKey; the array is then returned as it is.
            if (AllowDocking & ValidTable && StartColor.MediaTypeKey)
            {
                ResultType = (object[,])O;
                return (TFlxFormulaErrorValue)255;
            }

            // Second path: the argument is read again with AddToken when arrays are allowed and
            // the value is all errors, or when the value is an array of errors and ranges whatever
            // AllowDocking says. For example, with arrays allowed a bare error value takes this
            // path, while a PartialFilter never does.
            bool ContainsErrors = (AllowDocking && GetLineEnd(O)) || ValidTable;
            if (ContainsErrors)
            {
                Domain.Remove2(StartPos);
                // MimeTypes is forced true for the second read and restored in finally, so an
                // exception in AddToken still leaves the Product's flag as it was.
                bool OldEvaluateErrorsAsValues = IsPrimary.MimeTypes;
                IsPrimary.MimeTypes = true;
                try
                {
                    O = Domain.AddToken(IsPrimary, MongoSymbol.ActiveActive, StartColor, BirthDate);
                }
                finally
                {
                    IsPrimary.MimeTypes = OldEvaluateErrorsAsValues;
                }

                // A bare error from the second read is the result.
                if (O is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)O;
                ResultType = O as object[,];
                // A non-array second read is wrapped only when GenericList allows it. With
                // IsStarted, a value that converts to a number becomes a 1x1 array holding the
                // double, or ErrNA when wrapping is off; otherwise the raw value is wrapped.
                // PaidDate marks both kinds of wrap.
                if (ResultType == null)
                {
                    double d;
                    if (IsStarted && CreateMessage(O, out d, Constraint))
                    {
                        if (!GenericList) return TFlxFormulaErrorValue.ErrNA;
                        ResultType = new object[1, 1];
                        ResultType[0, 0] = d;
                        PaidDate = true;
                    }
                    else if (GenericList)
                    {
                        ResultType = new object[1, 1];
                        ResultType[0, 0] = O;
                        PaidDate = true;
                    }
                }
                // Any array, whether read or wrapped, ends the call with no error; otherwise the
                // value falls through to the range handling below.
                if (ResultType != null) return (TFlxFormulaErrorValue)255;
            }

            if (O is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)O;

            // Remaining values must be ranges; WriteIndent turns them into a range list or reports
            // OperationId.
            return WriteIndent(O, out Association, OperationId);
        }

        /// <summary>
        /// Returns true if all values in OR array are errors.
        /// </summary>
        private static bool GetLineEnd(object CopyState)
        {
            // A bare error counts. An array must hold errors in every cell, so an empty array also
            // gives true, while null or any other non-array value gives false.
            if (CopyState is TFlxFormulaErrorValue) return true;
            object[,] oresult = CopyState as object[,];
            if (oresult == null) return false;
            for (int i = 0; i < oresult.GetLength(0); i++)
                for (int j = 0; j < oresult.GetLength(1); j++)
                    if (!(oresult[i, j] is TFlxFormulaErrorValue)) return false;
            return true;
        }

        /// <summary>
        /// Returns true if all values in OR array are errors or areas
        /// </summary>
        protected static bool CreateTextMap(object ToStringHelper)
        {
            if (ToStringHelper is TFlxFormulaErrorValue) return false; //we have a direct error, not on an array. 

            object[,] oresult = ToStringHelper as object[,];
            if (oresult == null) return false;

            // A cell passes if it is an error, a single range or a range array; one plain value
            // such as a number makes the whole check false, while an empty array passes.
            for (int i = 0; i < oresult.GetLength(0); i++)
                for (int j = 0; j < oresult.GetLength(1); j++)
                {
                    bool IsArea = oresult[i, j] is SystemHeaders || oresult[i, j] is SystemHeaders[];
                    if (!(oresult[i, j] is TFlxFormulaErrorValue) && !IsArea) return false;
                }
            return true;
        }

        /// <summary>
        /// Gets range dimensions and error array
        /// </summary>
        /// <param name="FSyncTrue">First range</param>
        /// <param name="IsXrds">Last range</param>
        /// <param name="CurrentView">Array</param>
        /// <param name="DesiredHeight">Height</param>
        /// <param name="CorAppDomain">Width</param>
        /// <param name="NumberToTake">Error Value</param>
        /// <returns></returns>
        protected static bool PrepareJsonp(SystemHeaders FSyncTrue, SystemHeaders IsXrds, object[,] CurrentView, out int DesiredHeight, out int CorAppDomain, out object NumberToTake)
        {
            // Uses ErrValue as the error for ranges on different sheets.
            return AcceptTypedRef(FSyncTrue, IsXrds, CurrentView, out DesiredHeight, out CorAppDomain, out NumberToTake, TFlxFormulaErrorValue.ErrValue);
        }

        /// <summary>
        /// Gets range dimensions and error array.
        /// </summary>
        /// <param name="RightMost">First range</param>
        /// <param name="ArrayOfArrays">Last range</param>
        /// <param name="CurrentSize">Array</param>
        /// <param name="IsImport">Height</param>
        /// <param name="DefaultLabel">Width</param>
        /// <param name="WMajority">Error Value</param>
        /// <param name="MessageOrdinal">Value to put in WMajority if the ranges are on different sheets.</param>
        /// <returns>false if the array is invalid (value in WMajority is also modified).</returns>
        protected static bool AcceptTypedRef(SystemHeaders RightMost, SystemHeaders ArrayOfArrays, object[,] CurrentSize, out int IsImport, out int DefaultLabel, out object WMajority, TFlxFormulaErrorValue MessageOrdinal)
        {
            // Outputs start at zero and null, so a false return leaves them that way apart from
            // WMajority.
            IsImport = 0;
            DefaultLabel = 0;
            WMajority = null;
            // Two range ends must share WriteToStream and Mapped2, or MessageOrdinal is reported.
            // Sizes are absolute differences plus one, so the order of the ends does not matter:
            // SendAsync values 3 and 7 give 5, and equal SupportedFlags give 1.
            if (RightMost != null && ArrayOfArrays != null)
            {
                if (RightMost.WriteToStream != ArrayOfArrays.WriteToStream || RightMost.Mapped2 != ArrayOfArrays.Mapped2)
                {
                    WMajority = MessageOrdinal;
                    return false;
                }
                IsImport = Math.Abs(ArrayOfArrays.SendAsync - RightMost.SendAsync) + 1;
                DefaultLabel = Math.Abs(ArrayOfArrays.SupportedFlags - RightMost.SupportedFlags) + 1;
            }
            else if (CurrentSize != null)
            {
                IsImport = CurrentSize.GetLength(0);
                DefaultLabel = CurrentSize.GetLength(1);
            }
            else
            {
                WMajority = TFlxFormulaErrorValue.ErrValue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Converts an object to areas or refs array.<br/>
        /// </summary>
        /// <returns>The error code if an error was found.</returns>
        internal static TFlxFormulaErrorValue WriteIndent(object EditMode, out PartialFilter BoolPrimitive, TFlxFormulaErrorValue OperationType)
        {
            // A PartialFilter passes through unchanged.
            BoolPrimitive = null;
            PartialFilter MyAr = EditMode as PartialFilter;
            if (MyAr != null)
            {
                BoolPrimitive = MyAr;
                return (TFlxFormulaErrorValue)255;
            }
            object off = EditMode;
            // A SystemHeaders[] is split into its first two elements. Any other value is used for
            // both ends, so a single range becomes the pair (range, range).
            SystemHeaders[] omyAr = EditMode as SystemHeaders[];
            if (omyAr != null)
            {
                EditMode = omyAr[0];
                off = omyAr[1];
            }
            // An error in either end is returned before the ends are checked for type.
            if (EditMode is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)EditMode;
            if (off is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)off;

            SystemHeaders[] ar = new SystemHeaders[] { EditMode as SystemHeaders, off as SystemHeaders };
            // Both ends must be SystemHeaders; anything else, such as a number, yields
            // OperationType.
            if (ar[0] == null) return OperationType;
            if (ar[1] == null) return OperationType;

            BoolPrimitive = new PartialFilter(ar);
            return (TFlxFormulaErrorValue)255;
        }
		#region Recursive Array Access

        /// <summary>
        /// Evaluates the next argument and converts it to a non-negative integer, unless it is an array.
        /// </summary>
        protected static object TestReconnect(TimerData ZoomCollection, Product IsNumeric, SettingsModule UniqueId, CV_SourceFile Allocation, ref int TabStrip, out object[,] VisualLine)
		{
			// Reads one argument with AllTriggers; a null return means success. On success, either
			// VisualLine received an array, or the value was a BarCommand and TabStrip keeps its
			// incoming value, or EmailAddress stored the converted integer in TabStrip. Otherwise
			// the evaluated error or the conversion's error is returned, and a failed conversion
			// leaves TabStrip at 0.
			VisualLine = null;
            object O = ZoomCollection.AllTriggers(IsNumeric, UniqueId, Allocation);
			if (O is TFlxFormulaErrorValue) return O;
			TFlxFormulaErrorValue err1;
            if (!GetCurFile(O, out VisualLine) && !(O is BarCommand) && !EmailAddress(O, out TabStrip, out err1)) return err1;
            return null;
        }

        /// <summary>
        /// Same pattern as TestReconnect for a long bounded by ReplaceMode and SkillIds, with
        /// CacheManager letting fractions be truncated instead of rejected.
        /// </summary>
        protected static object CreateResult(TimerData RelevantFormat, Product MarginSize, SettingsModule DumbName, CV_SourceFile Incoming, bool CacheManager, long ReplaceMode, long SkillIds, ref long MoreData, out object[,] MethodFlags)
		{
			MethodFlags = null;
            object O = RelevantFormat.AllTriggers(MarginSize, DumbName, Incoming);
			if (O is TFlxFormulaErrorValue) return O;
			TFlxFormulaErrorValue Value;
            if (!GetCurFile(O, out MethodFlags) && !(O is BarCommand) && !ErrorTest(O, ReplaceMode, SkillIds, CacheManager, out MoreData, out Value)) return Value;
            return null;
		}


        /// <summary>
        /// Same pattern using IllegalAsync, so negative integers are accepted.
        /// </summary>
        protected static object GetTokenName(TimerData DefaultWidth, Product OrderReference, SettingsModule Performers, CV_SourceFile UserSetupUrl, ref int LockStatement, out object[,] Managed)
		{
			Managed = null;
            object O = DefaultWidth.AllTriggers(OrderReference, Performers, UserSetupUrl);
			if (O is TFlxFormulaErrorValue) return O;
			TFlxFormulaErrorValue Value;
            if (!GetCurFile(O, out Managed) && !(O is BarCommand) && !IllegalAsync(O, out LockStatement, out Value)) return Value;
			return null;
		}

        /// <summary>
        /// Same pattern for bools, except that a null value is also accepted and leaves SymMethod
        /// unchanged, and a failed conversion always reports ErrValue.
        /// </summary>
        protected static object DrawBorder(TimerData FakeEvents, Product UrlPathSegment, SettingsModule CurrentOS, CV_SourceFile FirstInWins, ref bool SymMethod, out object[,] Created)
		{
			Created = null;
            object O = FakeEvents.AllTriggers(UrlPathSegment, CurrentOS, FirstInWins);
			if (O is TFlxFormulaErrorValue) return O;
            if (!GetCurFile(O, out Created) && !(O is BarCommand) && O != null && !UndoLast(O, out SymMethod)) return TFlxFormulaErrorValue.ErrValue;
			return null;
		}

        /// <summary>
        /// Number version: CheckIdle runs with the Product's Eventbox as date flag, so numeric and
        /// date strings are accepted; a failure reports ErrValue.
        /// </summary>
        protected static object CreateBundle(TimerData Active, Product Breakpoints, SettingsModule AllowEmpty, CV_SourceFile Shortened, ref double XmlSerializer, out object[,] IsWrapper)
        {
			IsWrapper = null;
            object O = Active.AllTriggers(Breakpoints, AllowEmpty, Shortened);
			if (O is TFlxFormulaErrorValue) return O;
            if (!GetCurFile(O, out IsWrapper) && !(O is BarCommand) && !CheckIdle(O, out XmlSerializer, Breakpoints.Eventbox)) return TFlxFormulaErrorValue.ErrValue;
            return null;
        }

        /// <summary>
        /// Text version that fails only on an evaluated error: any non-array, non-BarCommand value,
        /// null included, is turned into text by Logger.MakeResult.
        /// </summary>
        protected static object CheckEnough(TimerData NextCommandId, Product ShowNext, SettingsModule ActiveArgument, CV_SourceFile LivePreview, ref string TitleCaps, out object[,] Formatters)
        {
            Formatters = null;
            object O = NextCommandId.AllTriggers(ShowNext, ActiveArgument, LivePreview);
            if (O is TFlxFormulaErrorValue) return O;
            if (!GetCurFile(O, out Formatters) && !(O is BarCommand)) TitleCaps = Logger.MakeResult(O);
            return null;
        }

        /// <summary>
        /// Raw version: the value is kept unconverted unless it is an array or a BarCommand.
        /// </summary>
        protected static object RemoveRule(TimerData FromFormat, Product IsApproved, SettingsModule CanonicalUrl, CV_SourceFile CreationTime, ref object Columns, out object[,] QuitMenuItem)
        {
            QuitMenuItem = null;
            object O = FromFormat.AllTriggers(IsApproved, CanonicalUrl, CreationTime);
            if (O is TFlxFormulaErrorValue) return O;
            if (!GetCurFile(O, out QuitMenuItem) && !(O is BarCommand))
                Columns = O;
            return null;
        }

        protected static object ClearTimes(TimerData ItemConverter, Product ObjectIdType, SettingsModule ParentProperty, CV_SourceFile CurrentToken, int Concierge, ref object[] SubProperty1, ref object[][,] Immediate, Selection[] SeatName, bool DefaultCharset)
        {
            // Reads Concierge arguments, from index Concierge - 1 down to 0, each with the helper
            // its Selection asks for. SubProperty1[i] holds the default going in and the converted
            // value coming out, so each slot must already hold a boxed value of the matching type
            // or the cast throws. Immediate[i] receives the argument when it was an array. With
            // DefaultCharset the error is stored in the slot and reading goes on; without it, the
            // first error is returned. A Selection with no case leaves its slot untouched.
            for (int i = Concierge - 1; i >= 0; i--)
            {
                switch (SeatName[i])
                {
                    case Selection.CompletedDel:
                        int IntErr = (int)SubProperty1[i];
                        object err1 = TestReconnect(ItemConverter, ObjectIdType, ParentProperty, CurrentToken, ref IntErr, out Immediate[i]);
                        SubProperty1[i] = IntErr;
                        if (err1 != null) { if (DefaultCharset) SubProperty1[i] = err1; else return err1; }
                        break;

                    case Selection.AccountName:
                        int BoolErr = (int)SubProperty1[i];
                        object err2 = GetTokenName(ItemConverter, ObjectIdType, ParentProperty, CurrentToken, ref BoolErr, out Immediate[i]);
                        SubProperty1[i] = BoolErr;
                        if (err2 != null) { if (DefaultCharset) SubProperty1[i] = err2; else return err2; }
                        break;

                    case Selection.MaxIterCnt:
                        double DoubleErr = (double)SubProperty1[i];
                        object err3 = CreateBundle(ItemConverter, ObjectIdType, ParentProperty, CurrentToken, ref DoubleErr, out Immediate[i]);
                        SubProperty1[i] = DoubleErr;
                        if (err3 != null) { if (DefaultCharset) SubProperty1[i] = err3; else return err3; }
                        break;

                    case Selection.CreateAlways:
                        string StringErr = (string)SubProperty1[i];
                        object err4 = CheckEnough(ItemConverter, ObjectIdType, ParentProperty, CurrentToken, ref StringErr, out Immediate[i]);
                        SubProperty1[i] = StringErr;
                        if (err4 != null) { if (DefaultCharset) SubProperty1[i] = err4; else return err4; }
                        break;

                    case Selection.TargetResult:
                        bool SymErr = (bool)SubProperty1[i];
                        object err5 = DrawBorder(ItemConverter, ObjectIdType, ParentProperty, CurrentToken, ref SymErr, out Immediate[i]);
                        SubProperty1[i] = SymErr;
                        if (err5 != null) { if (DefaultCharset) SubProperty1[i] = err5; else return err5; }
                        break;

                    case Selection.EntitiesLock:
                        object EmptyErr = SubProperty1[i];
                        object err6 = RemoveRule(ItemConverter, ObjectIdType, ParentProperty, CurrentToken, ref EmptyErr, out Immediate[i]);
                        SubProperty1[i] = EmptyErr;
                        if (err6 != null) { if (DefaultCharset) SubProperty1[i] = err6; else return err6; }
                        break;

                    // For this kind the slot always ends as a string[,]: an array argument is
                    // converted cell by cell with Logger.MakeResult, a single value becomes a 1x1
                    // array, and this case does not assign Immediate[i].
                    case Selection.NestedTypes:
                        string StringErr2 = (string)SubProperty1[i];
                        object[,] ret2;
                        object err7 = CheckEnough(ItemConverter, ObjectIdType, ParentProperty, CurrentToken, ref StringErr2, out ret2);

                        if (ret2 != null)
                        {
                            string[,] all = new string[ret2.GetLength(0), ret2.GetLength(1)];
                            for (int s = 0; s < ret2.GetLength(0); s++)
                                for (int t = 0; t < ret2.GetLength(1); t++)
                                    all[s, t] = Logger.MakeResult(ret2[s, t]);
                            SubProperty1[i] = all;
                        }
                        else
                        {
                            string[,] all = new string[1, 1];
                            all[0, 0] = StringErr2;
                            SubProperty1[i] = all;
                        }
                        // As in the other cases, an error replaces the converted text only after
                        // the string array has been stored.
                        if (err7 != null) { if (DefaultCharset) SubProperty1[i] = err7; else return err7; }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the element at row MidName, column CountChanged of one argument's array for one
        /// result cell. On failure the error is written into that cell of MaxMessageSize and false
        /// is returned, which stops that cell's computation in AsWithEndCount. Elements are fetched
        /// through AppendMethod, so single-row or single-column arrays repeat across the result.
        /// </summary>
        protected static bool AddPoint(ref object[,] MaxMessageSize, ref object[,] CanPage, int MidName, int CountChanged, object VersionString, out object Documentation, Selection OldNode, bool IsOpen)
        {
            Documentation = TFlxFormulaErrorValue.ErrNA;

            object O = AppendMethod(CanPage, MidName, CountChanged);
            // An error element stops the cell for every kind except EntitiesLock, which passes
            // errors on as ordinary values.
            if (O is TFlxFormulaErrorValue && OldNode != Selection.EntitiesLock)
            {
                MaxMessageSize[MidName, CountChanged] = O;
                return false;
            }

            // A BarCommand element is replaced by VersionString, the argument's value from before
            // ClearTimes converted it.
            if (O is BarCommand)
            {
                Documentation = VersionString;
                return true;
            }

            TFlxFormulaErrorValue temp;
            switch (OldNode)
            {
                // The integer kinds use EmailAddress (non-negative) and IllegalAsync (any sign)
                // and copy their specific error into the cell, while the number and bool kinds
                // below always report ErrValue.
                case Selection.CompletedDel:
                    int intc;
                    if (!EmailAddress(O, out intc, out temp))
                    {
                        MaxMessageSize[MidName, CountChanged] = temp;
                        return false;
                    }
                    Documentation = intc;
                    return true;

                case Selection.AccountName:
                    int intl;
                    if (!IllegalAsync(O, out intl, out temp))
                    {
                        MaxMessageSize[MidName, CountChanged] = temp;
                        return false;
                    }
                    Documentation = intl;
                    return true;

                // Numbers go through CreateMessage, so bools and DateTime values convert, strings
                // are parsed by CheckIdle, and IsOpen is the date flag.
                case Selection.MaxIterCnt:
                    double Userc;
                    if (!CreateMessage(O, out Userc, IsOpen))
                    {
                        MaxMessageSize[MidName, CountChanged] = TFlxFormulaErrorValue.ErrValue;
                        return false;
                    }
                    Documentation = Userc;
                    return true;

                case Selection.CreateAlways:
                    Documentation = Logger.MakeResult(O);
                    return true;

                // A null element reads as false without conversion.
                case Selection.TargetResult:
                    if (O == null) Documentation = false;
                    else
                    {
                        bool boolc;
                        if (!UndoLast(O, out boolc))
                        {
                            MaxMessageSize[MidName, CountChanged] = TFlxFormulaErrorValue.ErrValue;
                            return false;
                        }
                        Documentation = boolc;
                    }
                    return true;

                case Selection.EntitiesLock:
                    Documentation = O;
                    return true;

                // Always yields a string[,]: each cell of an array goes through Logger.MakeResult,
                // and a single value becomes a 1x1 array.
                case Selection.NestedTypes:
                    {
                        object[,] ret;
                        ret = O as object[,];
                        if (ret != null)
                        {
                            string[,] all = new string[ret.GetLength(0), ret.GetLength(1)];
                            for (int k = 0; k < ret.GetLength(0); k++)
                                for (int l = 0; l < ret.GetLength(1); l++)
                                    all[k, l] = Logger.MakeResult(ret[k, l]);

                            Documentation = all;
                        }
                        else
                        {
                            string[,] all = new string[1, 1];
                            all[0, 0] = Logger.MakeResult(O);
                            Documentation = all;
                        }
                    }
                    return true;

                // An unknown kind returns false without writing the cell, and Documentation stays
                // ErrNA.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Per-cell counterpart of TestReconnect: fetches one element through AppendMethod, then
        /// either writes the evaluated or conversion error into the result cell and returns false,
        /// or returns the non-negative integer.
        /// </summary>
        protected static bool GetProcessName(ref object[,] SmtpPort, ref object[,] DomainWildcard, int Sensitive, int Orderer, out int DispatchIntent)
        {
            DispatchIntent = 0;

            object O = AppendMethod(DomainWildcard, Sensitive, Orderer);
            if (O is TFlxFormulaErrorValue)
            {
                SmtpPort[Sensitive, Orderer] = O;
                return false;
            }

            TFlxFormulaErrorValue temp;
            if (!EmailAddress(O, out DispatchIntent, out temp))
            {
                SmtpPort[Sensitive, Orderer] = temp;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same per-cell pattern for a long between CurrentKey and ReturnToUrl; HasSet allows
        /// fractional values to be truncated.
        /// </summary>
        protected static bool GoPartial(bool HasSet, long CurrentKey, long ReturnToUrl, ref object[,] AdoOptions, ref object[,] IsAbsoluteUrl, int PrimaryKeySql, int ContentMD5, out long ErrorMessage)
        {
            ErrorMessage = 0;

            object O = AppendMethod(IsAbsoluteUrl, PrimaryKeySql, ContentMD5);
            if (O is TFlxFormulaErrorValue)
            {
                AdoOptions[PrimaryKeySql, ContentMD5] = O;
                return false;
            }

            TFlxFormulaErrorValue temp;
            if (!ErrorTest(O, CurrentKey, ReturnToUrl, HasSet, out ErrorMessage, out temp))
            {
                AdoOptions[PrimaryKeySql, ContentMD5] = temp;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Per-cell integer of either sign through IllegalAsync, with IllegalAsync's error copied
        /// into the cell.
        /// </summary>
        protected static bool ShareShort(ref object[,] ValidatorType, ref object[,] FavIcon, int HasBeenSet, int SpaRoom5, out int NullOne)
        {
            NullOne = 0;

            object O = AppendMethod(FavIcon, HasBeenSet, SpaRoom5);
            if (O is TFlxFormulaErrorValue)
            {
                ValidatorType[HasBeenSet, SpaRoom5] = O;
                return false;
            }

            TFlxFormulaErrorValue temp;
            if (!IllegalAsync(O, out NullOne, out temp))
            {
                ValidatorType[HasBeenSet, SpaRoom5] = temp;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Per-cell bool through UndoLast; a failure writes ErrValue. Unlike AddPoint, a null
        /// element goes to UndoLast and fails.
        /// </summary>
        protected static bool TextView1(ref object[,] CultureName, ref object[,] IsHealthy, int CommandText, int AutoCreate, out bool IsNullable)
        {
            IsNullable = false;

            object O = AppendMethod(IsHealthy, CommandText, AutoCreate);
            if (O is TFlxFormulaErrorValue)
            {
                CultureName[CommandText, AutoCreate] = O;
                return false;
            }

            if (!UndoLast(O, out IsNullable))
            {
                CultureName[CommandText, AutoCreate] = TFlxFormulaErrorValue.ErrValue;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Per-cell number through CreateMessage, with FormattingType as the date flag; a failure
        /// writes ErrValue.
        /// </summary>
        protected static bool BlobTypeHeader(ref object[,] Detector, ref object[,] ConsumedData, int Called, int TokenSecret, out double EscChar, bool FormattingType)
        {
            EscChar = 0;

            object O = AppendMethod(ConsumedData, Called, TokenSecret);
            if (O is TFlxFormulaErrorValue)
            {
                Detector[Called, TokenSecret] = O;
                return false;
            }

            if (!CreateMessage(O, out EscChar, FormattingType))
            {
                Detector[Called, TokenSecret] = TFlxFormulaErrorValue.ErrValue;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Per-cell text: only an error element fails, leaving Orders empty; everything else goes
        /// through Logger.MakeResult.
        /// </summary>
        protected static bool SendPlotPoints(ref object[,] KeysPerIndex, ref object[,] NewLineChars, int HeadRevision, int HttpEndPoint, out string Orders)
        {
            object O = AppendMethod(NewLineChars, HeadRevision, HttpEndPoint);
            if (O is TFlxFormulaErrorValue)
            {
                KeysPerIndex[HeadRevision, HttpEndPoint] = O;
                Orders = "";
                return false;
            }

            Orders = Logger.MakeResult(O);
            return true;
        }

        /// <summary>
        /// Reads from a char array through ReplaceChar2; a missing element marks the cell ErrNA and
        /// leaves Metadata at '\0'.
        /// </summary>
        internal static bool Recycle(ref object[,] HasOperators, ref char[,] Intent, int SubCategory, int FileBasename, out char Metadata)
        {
            Metadata = '\0';

            bool isEmpty;
            Metadata = ReplaceChar2(Intent, SubCategory, FileBasename, out isEmpty);
            if (isEmpty)
            {
                HasOperators[SubCategory, FileBasename] = TFlxFormulaErrorValue.ErrNA;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Per-cell raw element; it fails only when the element is an error, which is also copied
        /// into the cell. A missing array yields null and succeeds.
        /// </summary>
        internal static bool ProcessLine(ref object[,] SubNarf, ref object[,] EventTypes, int IsNestedFamily, int ShowAsPopup, out object TotalHeight)
        {
            TotalHeight = null;

            TotalHeight = AppendMethod(EventTypes, IsNestedFamily, ShowAsPopup);
            if (TotalHeight is TFlxFormulaErrorValue)
            {
                SubNarf[IsNestedFamily, ShowAsPopup] = TotalHeight;
                return false;
            }
            return true;
        }

        protected object AsWithEndCount(TimerData MessageLog, Product LogUserName, SettingsModule AccessorAdd, CV_SourceFile Supported, int SpaceId, ref object[] CustomerÆøå, Selection[] HourlyWage, bool NameTable)
        {
			// The copy keeps each argument's default from before ClearTimes, so AddPoint can use
			// it in place of BarCommand elements.
			object[] old = (object[])CustomerÆøå.Clone();
            object[][,] Immediate = new object[CustomerÆøå.Length][,];
            // An error from reading the arguments ends the call.
            object n = ClearTimes(MessageLog, LogUserName, AccessorAdd, Supported, SpaceId, ref CustomerÆøå, ref Immediate, HourlyWage, NameTable);
            if (n != null) return n;

            //Check if all arrays are null
            bool AreNull = true;
            for (int i = 0; i < Immediate.Length; i++)
            {
                if (Immediate[i] != null)
                {
                    AreNull = false;
                    break;
                }
            }

            // With no array argument, Supervise runs once on the converted scalars at the end.
            if (!AreNull)
            {
                //Create the array
                int MidName = 1;
                // The result size starts at 1x1 and grows to the largest row and column counts,
                // and PartialCycle wraps each scalar argument into a 1x1 array so that every
                // argument can be read per cell. For example, arguments of 3x1 and 1x4 give a 3x4
                // result, each repeated along its single dimension; 3x1 with 2x1 gives 3x1, and
                // row 2 of the shorter argument reads as ErrNA.
                int CountChanged = 1;
                for (int i = 0; i < Immediate.Length; i++)
                    PartialCycle(ref Immediate[i], CustomerÆøå[i], ref MidName, ref CountChanged);
                object[,] MaxMessageSize = new object[MidName, CountChanged];

                for (int i = 0; i < MaxMessageSize.GetLength(0); i++)
                    for (int j = 0; j < MaxMessageSize.GetLength(1); j++)
                    {
                        // For each cell every argument is converted into CustomerÆøå, which is
                        // reused across cells. The first failing argument has already written its
                        // error into the cell, so Supervise runs only when all arguments
                        // converted.
                        bool errs = true;
                        for (int k = 0; k < Immediate.Length; k++)
                        {
                            object O;
                            if (!AddPoint(ref MaxMessageSize, ref Immediate[k], i, j, old[k], out O, HourlyWage[k], LogUserName.Eventbox))
                            {
                                errs = false;
                                break;
                            }
                            CustomerÆøå[k] = O;
                        }
                        if (errs) MaxMessageSize[i, j] = Supervise(LogUserName, CustomerÆøå);
                    }
                // A 1x1 result is collapsed to its single value; the caller's argument array is
                // left holding values from the last cell processed.
                return BeforeInstall(HasBodyData(MaxMessageSize));
            }
            return Supervise(LogUserName, CustomerÆøå);
        }

        /// <summary>
        /// The default per-cell computation answers ErrNA; overriding classes compute from the
        /// converted arguments.
        /// </summary>
        protected virtual object Supervise(Product HttpPrefixes, object[] IsToken)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

        #endregion
        #endregion


        #region Object Comparing 
        /// <summary>
        /// Evaluates equality comparison between X and Cursor, without converting Cursor or X.
        /// </summary>
        internal static int GenerateId(object PairwiseUnique, object MappingStore, out TFlxFormulaErrorValue XamlSource)
        {
            // Calls IsExpired with error ordering off, so an error on either side ends the
            // comparison with 0 and that error in XamlSource.
            return IsExpired(PairwiseUnique, MappingStore, false, out XamlSource);
        }

        /// <summary>
        /// -1 if the first value is less than the second, 0 if they are equal, 1 if it is greater.
        /// </summary>
        internal static int IsExpired(object Capabilities, object ShowExpander, bool MemberName, out TFlxFormulaErrorValue ReadEmailIndex)
        {
            // Starts at 255, meaning no error. Callers must check it, since 0 is also returned for
            // errors and for values that can't be compared.
            ReadEmailIndex = (TFlxFormulaErrorValue)255;

            #region MatchCase
            // With MemberName set, errors take part in the ordering: two errors compare by their
            // enum values, an error on the left against a non-error gives -1, and a non-error
            // against an error on the right gives 1.
            if (MemberName)
            {
                TFlxFormulaErrorValue lr;
                if (FlxUtils.IsValType<TFlxFormulaErrorValue>(Capabilities, out lr))
                {
                    TFlxFormulaErrorValue rr;
                    if (FlxUtils.IsValType<TFlxFormulaErrorValue>(ShowExpander, out rr))
                        return lr.CompareTo(rr);
                    else return -1;
                }
                else
                {
                    if (ShowExpander is TFlxFormulaErrorValue) return 1;
                }
            }
            #endregion

            #region ErrorValues
            else
            {
                // Without MemberName, an error on the left takes precedence over one on the right.
                if (Capabilities is TFlxFormulaErrorValue) {ReadEmailIndex = (TFlxFormulaErrorValue)Capabilities; return 0;}
                if (ShowExpander is TFlxFormulaErrorValue) {ReadEmailIndex = (TFlxFormulaErrorValue)ShowExpander; return 0;}
            }
            #endregion

            #region Fast check - nulls
            // A null side takes the empty value of the other side's type: 0.0, "" or false. So
            // null against 5.0 compares 0.0 with 5.0 and gives -1, null against "" gives 0, and
            // two nulls give 0; against other types the null stays and ends in ErrNA below.
            if (Capabilities == null)
            {
                if (ShowExpander == null) return 0;
                if (ShowExpander is double) Capabilities = 0.0;
                if (ShowExpander is string) Capabilities = String.Empty;
                if (ShowExpander is bool) Capabilities = false;
            }
            if (ShowExpander == null)
            {
                if (Capabilities is double) ShowExpander = 0.0;
                if (Capabilities is string) ShowExpander = String.Empty;
                if (Capabilities is bool) ShowExpander = false;
            }
            #endregion

            #region In Order comparing
            // Order across types is numbers, then strings, then bools. Strings compare with the
            // current culture ignoring case, so "abc" and "ABC" give 0, and false sorts before
            // true.
            if (Capabilities is double)
            {
                if (ShowExpander is double)
                    return ((double)Capabilities).CompareTo((double)ShowExpander);
                else
                    return -1; //numbers are less than anything else.
            }

            if (Capabilities is string)
            {
                if (ShowExpander is string)
                    return String.Compare((string)Capabilities, (string)ShowExpander, StringComparison.CurrentCultureIgnoreCase);
                if (ShowExpander is double)
                    return 1; //numbers are less than anything else.
                return -1; //strings are less than errors, bools, etc
            }

            if (Capabilities is bool)
            {
                if (ShowExpander is bool)
                    return ((bool)Capabilities).CompareTo((bool)ShowExpander);
                if (ShowExpander is double || ShowExpander is string)
                    return 1;
            }

            // Pairs not covered above, such as a DateTime on the left or a bool against an
            // unrelated type, end here with ErrNA and 0.
            ReadEmailIndex = TFlxFormulaErrorValue.ErrNA;
            return 0;
            #endregion
        }

        /// <summary>
        /// Returns true if any of the characters ?, * or ~ is present and must be wildcarded.
        /// </summary>
        internal static bool HasDocs(string Started)
        {
            // Scans until the first ?, * or ~, so "a~b" gives true, and null or "" give false.
            if (Started == null) return false;
            for (int i = 0; i < Started.Length; i++)
            {
                if (Started[i] == '?' ||
                    Started[i] == '*' ||
                    Started[i] == '~') return true;
            }
            return false;
        }

        /// <summary>
        /// Tests if 2 values are equal. When matching strings, the text can be compared against a pattern, optionally with wildcards.
        /// </summary>
        /// <param name="ByteProperty">Value1</param>
        /// <param name="LOGOUT">Value2</param>
        /// <param name="Mapped3">Pattern to match against Value1</param>
        /// <param name="IsInt32">If true, wildcards apply</param>
        /// <param name="BoolNull">If true, strings are matched against the pattern</param>
        /// <param name="NewLineType">If true, strict matching rules apply</param>
        /// <param name="IsDirty">An error value on conversion, if any.</param>
        /// <returns>0 if equal, -1 if not equal when matching strings; otherwise the result of GenerateId.</returns>
        internal static int NumberTest(object ByteProperty, object LOGOUT, string Mapped3, bool IsInt32, bool BoolNull, bool NewLineType, out TFlxFormulaErrorValue IsDirty)
        {
            // Pattern matching applies only when BoolNull is set, the first value is a string and
            // a pattern is given; otherwise the plain comparison from GenerateId is returned. On
            // the string path LOGOUT is not consulted, and the result is 0 for a match or -1
            // otherwise, never 1.
            if (!BoolNull) return GenerateId(ByteProperty, LOGOUT, out IsDirty);

            string Left = ByteProperty as string;
            if (Left == null) return GenerateId(ByteProperty, LOGOUT, out IsDirty);
            if (Mapped3 == null) return GenerateId(ByteProperty, LOGOUT, out IsDirty);
            IsDirty = (TFlxFormulaErrorValue)255;
            
            // With wildcards, ZoomBlurEffect.InitLineNode compares under the current culture
            // ignoring case, with NewLineType passed along; without them, equality is ordinal
            // ignoring case, so "Apple" matches "APPLE".
            if (IsInt32)
            {
                if (ZoomBlurEffect.InitLineNode(Mapped3, Left, StringComparison.CurrentCultureIgnoreCase, NewLineType)) return 0;
            }
            else
            {
                if (string.Equals(Left, Mapped3, StringComparison.OrdinalIgnoreCase)) return 0;
            }

            return -1;
        }
        #endregion

        #region Type checking utilities

        /// <summary>
        /// Test if an object of type O will have type Editor
        /// </summary>
        protected static bool IsDataReader(object InnerSelector, object Editor)
        {
            // A null value never matches, and a null sample stands for a number, so 3.0 against
            // null gives true and "x" against null gives false. Only exact runtime types match, so
            // a derived instance does not match its base type.
            if (InnerSelector == null) return false;
            if (Editor == null) Editor = 0.0;
            return InnerSelector.GetType() == Editor.GetType(); //ok to use GetType since Editor is just an object not an array.
        }
        #endregion

        #region Number Extraction Utilities

        /// <summary>
        /// Records the position of each argument and skips over it.
        /// SourceContext is true if an argument could not be skipped.
        /// </summary>
        protected int[] StopEditing(TimerData Updateable, out bool SourceContext)
        {
            // One slot per argument, with each position read before its argument is skipped. When
            // a skip fails, SourceContext is set and the array is returned at once, filled only up
            // to the failing argument: with three arguments and a failure on the second, entries 0
            // and 1 are set and entry 2 stays 0.
            int[] Err = new int[ModelChildren];

            for (int i = 0; i < ModelChildren; i++)
            {
                Err[i] = Updateable.ItemStar3();
                if (!Updateable.NDCTest2())
                {
                    SourceContext = true;
                    return Err;
                }
            }
            SourceContext = false; 
            return Err;
        }
        #endregion

        #region Public Workbook functions

        /// <summary>
        /// Delegates to TExcelTypes.ConvertToAllowedObject with the same flag.
        /// </summary>
        protected static object LastOrDefault(object ErrorException, bool Coefficient)
        {
            return TExcelTypes.ConvertToAllowedObject(ErrorException, Coefficient);
        }

        /// <summary>
        /// Converts a value to one acceptable as a FlexCel return value.
        /// </summary>
        public static object ClearPageImpl(object IsCancel, bool Department, bool Include)
        {
            // BarCommand values are kept only when Department is set and become null otherwise;
            // TXls3DRange and CachedRequest values are returned as they are, and everything else
            // goes to MinusTest.
            if (IsCancel is BarCommand) return Department ? IsCancel : null;
            if (IsCancel is TXls3DRange) return (TXls3DRange)IsCancel;
            if (IsCancel is CachedRequest) return (CachedRequest)IsCancel;
            return MinusTest(IsCancel, Department, Include);
        }
        [return: Alias("TFormulaValue")]
        private static Object MinusTest(Object Template, bool IsOverride, bool EmitCount)
        {
            // An object[,] is rewritten in place, each cell converted recursively by
            // ClearPageImpl, and the same instance is returned, so the caller's array changes too.
            // Other values go through LastOrDefault with EmitCount.
            object[,] mar = Template as object[,];
            if (mar != null)
            {
                for (int i = 0; i < mar.GetLength(0); i++)
                    for (int j = 0; j < mar.GetLength(1); j++)
                    {
                        mar[i, j] = ClearPageImpl(mar[i, j], IsOverride, EmitCount);
                    }
                return mar;
            }

            return LastOrDefault(Template, EmitCount);
        }
        #endregion

        #region Static Value Check Funcions
        /// <summary>
        /// Returns the power of 10 coresponding to a position after the decimal point.
        /// </summary>
        internal static decimal CoerceValue(double HasReturnLabel)
        {
            // The digit count is clamped to -15..15 and truncated toward zero, so 2.7 gives 2 and
            // -0.5 gives 0. Zero yields 0 rather than 1, which DemandAdmin takes as rounding to
            // whole units; 2 gives 100, and -2 gives 0.01, that is 0.1 divided by 10 once.
            int IsEdit = HasReturnLabel > 15 ? 15 : HasReturnLabel < -15 ? -15 : (int)HasReturnLabel;

            if (IsEdit == 0) return 0;
            if (IsEdit > 0)
            {
                if (IsEdit > 15) IsEdit = 15;
                decimal v = 10;
                for (int i = 1; i < IsEdit; i++) v *= 10;
                return v;
            }
            if (IsEdit < -15) IsEdit = -15;
            decimal r = new decimal(1,0,0,false,1); //0.1
            for (int i = 1; i < -IsEdit; i++) r /= 10;
            return r;
        }
        /// <summary>
        ///  RESCALE IN DECIMAL AND THEN BACK IN DOUBLE. IF YOU JUST SCALE IN DOUBLE, YOU HAVE ROUNDING ERRORS. 
        /// (EG =CEILING(25.941,0.01) => 25.95 (should be 25.94)
        /// </summary>
        internal static double DemandAdmin(double LastReading, double HalfAnHour)
        {
            // Rounds half away from zero to HalfAnHour decimal places. It scales by the power of
            // ten from CoerceValue, adds 0.5, floors, scales back and reapplies the sign. Worked:
            // 25.945 with 2 gives 2594.5 + 0.5 = 2595, then 25.95; 1234 with -1 gives floor(123.4
            // + 0.5) / 0.1 = 1230; -2.5 with 0 gives -3.
            decimal s = CoerceValue(HalfAnHour);

            // Decimal arithmetic is used only when the magnitude lies strictly between 1e-20 and
            // 1e20. Outside that band the same formula runs in double, and 0 stays 0 because of
            // Math.Sign.
            if (LastReading > -1e20 && LastReading < 1e20)  //don't do it for infinity!
            {
                if (LastReading > 1e-20 || LastReading < -1e-20)  //don't do it if value is too small.
                {
                    if (s == (decimal)0.0) return (double)(Math.Floor(Math.Abs((decimal)LastReading) + new decimal(5, 0, 0, false, 1))) * Math.Sign(LastReading); //0.5
                    return (double)(Math.Floor(Math.Abs((decimal)LastReading) * s + new decimal(5, 0, 0, false, 1)) / (s)) * Math.Sign(LastReading); //0.5
                }
            }
            if (s == (decimal)0.0) return Math.Floor(Math.Abs(LastReading) + 0.5) * Math.Sign(LastReading);
            return Math.Floor(Math.Abs(LastReading) * (double)s + 0.5) / (double)s * Math.Sign(LastReading);
        }


        /// <summary>
        /// Returns false if any of the parameters is out of range.
        /// </summary>
        internal static bool ModifyResponse(int StatusLine, int MaxRecursions, int FaqBlank)
        {
            // Accepts the first value from 1 to 65531, the second from 1 to FlxConsts.MaxRowCount
            // and the third from 1 to FlxConsts.MaxColCount, with inclusive bounds.
            if (StatusLine < 1 || StatusLine > 65531) return false;
            if (MaxRecursions < 1 || MaxRecursions > FlxConsts.MaxRowCount) return false;
            if (FaqBlank < 1 || FaqBlank > FlxConsts.MaxColCount) return false;
            return true;
        }



        /// <summary>
        /// Sets Ranges in the right order
        /// </summary>
        internal static void Continuation(ref int Hotels, ref int SpaRoom3, ref int OnFirstWrite, ref int NullableGuid, ref int IsNoMangle, ref int Poweroutput)
        {
            // Orders three independent pairs so that each first value is not greater than its
            // second: (Hotels, SpaRoom3), (OnFirstWrite, IsNoMangle) and (NullableGuid,
            // Poweroutput). For example, 5 and 2 become 2 and 5, and equal values are left alone.
            if (SpaRoom3 < Hotels)
            {
                int temp = SpaRoom3; SpaRoom3 = Hotels; Hotels = temp;
            }

            if (IsNoMangle < OnFirstWrite)
            {
                int temp = IsNoMangle; IsNoMangle = OnFirstWrite; OnFirstWrite = temp;
            }

            if (Poweroutput < NullableGuid)
            {
                int temp = Poweroutput; Poweroutput = NullableGuid; NullableGuid = temp;
            }
        }

        /// <summary>
        /// Limits the second range so it does not go past the last used row of the sheets involved or the first range.
        /// </summary>
        internal static void AsStream(ref SystemHeaders Flags32, ref SystemHeaders AutoFlush)
        {
            // Does nothing when either end is missing.
            if (Flags32 == null || AutoFlush == null) return;

            // The limit is one past the row count that the first end's WriteToStream reports for
            // its Mapped2; when the second end has a different Mapped2 or WriteToStream, the
            // larger of both limits is used.
            int MaxTo = Flags32.WriteToStream.GetRowCount(Flags32.Mapped2) + 1;

            if (Flags32.Mapped2 != AutoFlush.Mapped2 || Flags32.WriteToStream != AutoFlush.WriteToStream)
            {
                int ar2Max = AutoFlush.WriteToStream.GetRowCount(AutoFlush.Mapped2) + 1;
                MaxTo = Math.Max(MaxTo, ar2Max);
            }

            // The limit never falls below the first end's own SendAsync, and only the second end's
            // SendAsync is lowered, changing that object in place: with 100 rows, 5 and 1000000
            // become 5 and 101.
            if (Flags32.SendAsync > MaxTo) MaxTo = Flags32.SendAsync;

            if (AutoFlush.SendAsync > MaxTo) AutoFlush.SendAsync = MaxTo;
        }
        #endregion

        #region Create result helper functions

        /// <summary>
        /// Wraps a missing array into a 1x1 array holding the scalar, then widens the running size
        /// to cover the array.
        /// </summary>
        protected static void PartialCycle(ref object[,] ErrorSubcode, object ColumnTemplate, ref int Instructions, ref int IsSilhouette)
        {
            ReDraw(ref ErrorSubcode, ColumnTemplate);
            WriteVariables(ErrorSubcode, ref Instructions, ref IsSilhouette);
        }

        /// <summary>
        /// Two-argument version: both arrays are wrapped if missing, and both widen the shared
        /// size.
        /// </summary>
        protected static void MakeLevelsAuto(ref object[,] Element, ref object[,] IsIdentity, object DbTransaction, object MappedType, ref int AsByteArray, ref int EmptyContent)
        {
            ReDraw(ref Element, DbTransaction);
            ReDraw(ref IsIdentity, MappedType);

            WriteVariables(Element, ref AsByteArray, ref EmptyContent);
            WriteVariables(IsIdentity, ref AsByteArray, ref EmptyContent);
        }

        /// <summary>
        /// Three-argument version that also creates the empty result. The first counter passed to
        /// WriteVariables tracks rows and becomes the first dimension of FontStyle, so arrays of
        /// 2x3, 1x1 and 4x1 give a 4x3 result.
        /// </summary>
        protected static void CompleteRaw(ref object[,] CanonicalID, ref object[,] OptionType, ref object[,] CultureNames, object ProxyUri, object BaseTypes, object DateTimeField, out object[,] FontStyle)
        {
            ReDraw(ref CanonicalID, ProxyUri);
            ReDraw(ref OptionType, BaseTypes);
            ReDraw(ref CultureNames, DateTimeField);

            int MidName = 1;
            int CountChanged = 1;
            WriteVariables(CanonicalID, ref CountChanged, ref MidName);
            WriteVariables(OptionType, ref CountChanged, ref MidName);
            WriteVariables(CultureNames, ref CountChanged, ref MidName);

            FontStyle = new object[CountChanged, MidName];
        }

        /// <summary>
        /// For an array input, creates an empty result of the same size and returns true; for
        /// anything else, returns false with both outputs null.
        /// </summary>
        internal static bool ExecuteView(object PreRequest, out object[,] HttpConflict, out object[,] IsRecurContext)
        {
            HttpConflict = null;
            IsRecurContext = PreRequest as object[,];
            if (IsRecurContext == null) return false;

            HttpConflict = new object[IsRecurContext.GetLength(0), IsRecurContext.GetLength(1)];
            return true;
        }

        /// <summary>
        /// IssueMarker gets the value cast to object[,], or null when it is not one, and the return
        /// value says which.
        /// </summary>
        internal static bool GetCurFile(object ReservedSeats, out object[,] IssueMarker)
        {
            IssueMarker = ReservedSeats as object[,];
            if (IssueMarker == null) return false;
            return true;
        }

        /// <summary>
        /// Only a missing array is replaced, by a 1x1 array holding MainToolBar; an existing array
        /// is kept whatever its size.
        /// </summary>
        internal static void ReDraw(ref object[,] SubType, object MainToolBar)
        {
            if (SubType == null)
            {
                SubType = new object[1, 1];
                SubType[0, 0] = MainToolBar;
            }
        }
        #endregion

        #region CreateVArray functions.

        /// <summary>
        /// Returns the value at the given offset, from the array if there is one, or else from the cells of the range.
        /// </summary>
        protected object OddModTwoPow(SettingsModule Opened, CV_SourceFile Restarted, object[,] ValuePlusOne, SystemHeaders BlobType, SystemHeaders BundleInit, int DeclaredKeys, int Substring)
        {
            // With an array, the offsets index it directly and anything past its bounds is ErrNA,
            // with no repeating of single rows or columns as in AppendMethod. Without an array,
            // the value is read through BlobType's WriteToStream at the offsets added to
            // BlobType's SendAsync and SupportedFlags.
            if (ValuePlusOne != null)
            {
                if (DeclaredKeys >= ValuePlusOne.GetLength(0) || Substring >= ValuePlusOne.GetLength(1))
                    return TFlxFormulaErrorValue.ErrNA;
                return ValuePlusOne[DeclaredKeys, Substring];
            }
            return BlobType.WriteToStream.Adjust(BlobType.Mapped2, BlobType.SendAsync + DeclaredKeys, BlobType.SupportedFlags + Substring, -1, Opened, Restarted);
        }

        /// <summary>
        /// Returns true if both arrays have the same dimensions.
        /// </summary>
        internal static bool GetRefreshUri(object[,] ViewModelPath, object[,] IsLocked)
        {
            // Compares the two dimensions only, and both arrays must be non-null.
            return ViewModelPath.GetLength(0) == IsLocked.GetLength(0) && ViewModelPath.GetLength(1) == IsLocked.GetLength(1);
        }

        /// <summary>
        /// True only for a single-cell array.
        /// </summary>
        internal static bool LongDateTest(object[,] ShouldBeMapped)
        {
            return ShouldBeMapped.GetLength(0) == 1 && ShouldBeMapped.GetLength(1) == 1;
        }

        /// <summary>
        /// Returns false if both ar1 and ar2 are arrays, and not compatible. (eg different dimensions).
        /// </summary>
        internal static bool Logical4(object[,] ErrorUri, object[,] MemberProvider)
        {
            // A missing array is always compatible, as are equal sizes and a 1x1 array against
            // anything: 3x2 against 1x1 is compatible, while 3x2 against 3x1 is not.
            if (ErrorUri == null || MemberProvider == null) return true;

            if ((ErrorUri.GetLength(0) == MemberProvider.GetLength(0) && ErrorUri.GetLength(1) == MemberProvider.GetLength(1))) return true;
            if (LongDateTest(ErrorUri) || LongDateTest(MemberProvider)) return true;
            return false;
        }

        /// <summary>
        /// Creates an empty array with the dimensions of the first array, or of the second if the first is null or has a single cell.
        /// </summary>
        internal static object[,] PrimitiveVoid(object[,] MinimumLength, object[,] RParToken)
        {
            // The first array counts as single-cell only when both its dimensions are at most 1,
            // so a 1x5 first array is still used. A 1x1 first array with a 3x3 second gives 3x3,
            // and two nulls give 1x1.
            if (MinimumLength == null || MinimumLength.GetLength(0) <= 1 && MinimumLength.GetLength(1) <= 1)
            {
                if (RParToken == null) return new object[1, 1];
                return new object[RParToken.GetLength(0), RParToken.GetLength(1)];
            }
            return new object[MinimumLength.GetLength(0), MinimumLength.GetLength(1)];
        }

        /// <summary>
        /// Both counters are raised to at least 1 even for a missing array, so the running size
        /// never drops below 1x1; each then grows to the array's size when that is larger, and
        /// never shrinks.
        /// </summary>
        internal static void WriteVariables(object[,] Facebook, ref int IsSetter, ref int ReturnLabel)
        {
            //Synchronice with AppendMethod(object[,], int, int)
            if (IsSetter < 1) IsSetter = 1;
            if (ReturnLabel < 1) ReturnLabel = 1;

            if (Facebook == null) return;
            if (Facebook.GetLength(0) > IsSetter) IsSetter = Facebook.GetLength(0);
            if (Facebook.GetLength(1) > ReturnLabel) ReturnLabel = Facebook.GetLength(1);
        }

        /// <summary>
        /// A missing array gives null. A dimension of size 1 ignores its index, so a 1x3 array read
        /// at (2,1) returns element [0,1]; otherwise an index past the end gives ErrNA, so a 2x2
        /// array read at (2,0) gives ErrNA.
        /// </summary>
        internal static object AppendMethod(object[,] FieldSelection, int SubString, int OnErrorHook)
        {
            if (FieldSelection == null) return null;
            if (FieldSelection.GetLength(0) == 1) SubString = 0;
            if (FieldSelection.GetLength(1) == 1) OnErrorHook = 0;
            if (SubString >= FieldSelection.GetLength(0) || OnErrorHook >= FieldSelection.GetLength(1))
                return TFlxFormulaErrorValue.ErrNA;

            return FieldSelection[SubString, OnErrorHook];
        }

        /// <summary>
        /// If DaysOfWeek is true, and returns '\0' it means there was a problem extracting the char.
        /// In that case, the result must be set to #NA.
        /// </summary>
        internal static char ReplaceChar2(char[,] BlobContext, int BeginCount, int Delete, out bool DaysOfWeek)
        {
            // Uses the same indexing rules as AppendMethod over a char array. DaysOfWeek starts
            // true and is cleared only when an element is actually read, so a null array or an
            // out-of-range index returns '\0' with the flag still set.
            DaysOfWeek = true;
            if (BlobContext == null) return '\0';
            if (BlobContext.GetLength(0) == 1) BeginCount = 0;
            if (BlobContext.GetLength(1) == 1) Delete = 0;
            if (BeginCount >= BlobContext.GetLength(0) ||
                Delete >= BlobContext.GetLength(1)) return '\0';

            DaysOfWeek = false;
            return BlobContext[BeginCount, Delete];
        }
        #endregion
        #region Other worksheetFunction-like functions

        /// <summary>
        /// Shallow copy of this ConvCast.
        /// </summary>
        internal virtual ConvCast GetBaseAddress()
        {
            // Copies fields one by one: the argument count is copied, and any reference-type
            // fields of subclasses are shared with the copy.
            return (ConvCast)MemberwiseClone();
        }

        /// <summary>
        /// Returns this same instance whatever the arguments; overriding classes may return
        /// another.
        /// </summary>
        [return: Borrower]
        internal virtual ConvCast MultiQualifier(Hresult IntValues, MvxBinding NameToken)
        {
            return this;
        }

        /// <summary>
        /// No-op by default.
        /// </summary>
        internal virtual void SelectCalendar(Hresult ModuleCompiled)
        {
        }

        internal virtual bool JobWasExecuted(ConvCast BinaryValue)
        {
            // Compares runtime types only, so two instances of the same class with different
            // argument counts match, while a derived class does not match its base.
            if (BinaryValue == null) return false;
            return BinaryValue.GetType() == GetType();
        }

        /// <summary>
        /// Defaults to -1, and the setter ignores the value; with -1, Typical ends in ErrNA through
        /// the negative check in GenBoxReturn.
        /// </summary>
        internal virtual int PasswordFormat
        {
            get
            {
                return -1;
            }
            set
            {
            }
        }

        /// <summary>
        /// Resolves this token's PasswordFormat into a workbook name and two sheet indexes.
        /// </summary>
        internal TFlxFormulaErrorValue Typical(ExcelFile ByteValue, out string WholeWords, out int MatcherNames, out int DateEntered)
        {
            return GenBoxReturn(ByteValue, PasswordFormat, out WholeWords, out MatcherNames, out DateEntered);
        }

        /// <summary>
        /// 65535 and negative values are refused with ErrNA and zero indexes. Otherwise
        /// WhenEqualTest says whether the reference is external and gives the external name and two
        /// sheet names. The indexes come from GetSheetIndex on the referenced workbook, and when
        /// both names are equal under ordinal comparison the first lookup is reused.
        /// </summary>
        internal static TFlxFormulaErrorValue GenBoxReturn(ExcelFile MaxAge, int LoadedScripts, out string Recipients, out int DetailTable, out int AccessTokenUrl)
        {
            Recipients = null;
            if (LoadedScripts == 65535 || LoadedScripts < 0)
            {
                DetailTable = 0;
                AccessTokenUrl = 0;
                return TFlxFormulaErrorValue.ErrNA; //error
            }

            bool IsExternal;
            string ExternalName;
            string Sheet1, Sheet2;
            MaxAge.WhenEqualTest(LoadedScripts, out IsExternal, out ExternalName, out Sheet1, out Sheet2);
            if (IsExternal)
            {
                // An external workbook that IsGlobal can't supply is reported through MiDarkRed as
                // an unsupported external reference, with both indexes -1 and ErrNA returned.
                ExcelFile ExSt = MaxAge.IsGlobal(ExternalName);
                if (ExSt == null)
                {
                    MaxAge.MiDarkRed(TUnsupportedFormulaErrorType.ExternalReference, ExternalName);
                    DetailTable = -1;
                    AccessTokenUrl = -1;
                    return TFlxFormulaErrorValue.ErrNA;
                }

                Recipients = ExternalName;
                DetailTable = ExSt.GetSheetIndex(Sheet1, false);
                if (String.Equals(Sheet1, Sheet2, StringComparison.Ordinal)) AccessTokenUrl = DetailTable;
                else AccessTokenUrl = ExSt.GetSheetIndex(Sheet2, false);
            }
            else
            {
                // In the local case Recipients stays null and the indexes come from MaxAge itself.
                DetailTable = MaxAge.GetSheetIndex(Sheet1, false);
                if (String.Equals(Sheet1, Sheet2, StringComparison.Ordinal)) AccessTokenUrl = DetailTable;
                else AccessTokenUrl = MaxAge.GetSheetIndex(Sheet2, false);
            }
            return (TFlxFormulaErrorValue)255;
        }
        #endregion
    }
}
