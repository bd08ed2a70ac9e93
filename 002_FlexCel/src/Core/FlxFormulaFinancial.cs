/*
 * Formula tokens for a spreadsheet engine. One function solves the periodic-payment equation for a
 * rate by the secant method. A family of criteria objects parses an optional comparison prefix and
 * tests values against it. Other tokens cover bitwise XOR and shift, calling a first argument as a
 * function with the other arguments pushed, and evaluating a stored definition or user-defined
 * function by index. Arguments come off a TParsedTokenList last to first, so optional trailing
 * arguments are read before required ones. The call token pushes arguments onto
 * SaveCopy.VersionField, which Require reads back through BindSkip, and several tokens define
 * equality through GetCursorPos.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// Evaluates a three-to-six argument function by searching for the rate at which the equation
	/// in ResolveSubs equals zero.
	/// </summary>
	internal sealed class FubuRequest: TFinancialFunction
	{
		internal FubuRequest(int Times, TParsedTokenKind Dc, TFunctionAndCache Dns): base(Times, Dc, Dns)
		{
		
		}

		/// <summary>
		/// Arguments are popped last to first, so the optional sixth, fifth and fourth are read
		/// before the three required ones. An error value in any argument is returned as is, and
		/// one that cannot be converted gives #VALUE!.
		/// </summary>
		internal override object Evaluate(TParsedTokenList ComparisonSigns, TFormulaCellContext Patterns, TRangeAggregator Keychain, TEvalState TestLeakageCurrent, TEvaluationId Fqdn)
		{
			// Passed to IndentLine as the first rate tried; 0.1 is used when no sixth argument is
			// given.
			double Tolerance = 0.1;
			if (FArgCount >= 6)
			{
				object o0 = ComparisonSigns.EvaluateNext(Patterns, TestLeakageCurrent, Fqdn);
				if (o0 is TFlxFormulaErrorValue) return o0;
				if (!TParsedToken.OAuthPrompt(o0, out Tolerance, Patterns.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
			}
			
			int Type = 0;
			if (FArgCount >= 5)
			{
				double Guess;
				object o0 = ComparisonSigns.EvaluateNext(Patterns, TestLeakageCurrent, Fqdn);
				if (o0 is TFlxFormulaErrorValue) return o0;
				if (!TParsedToken.OAuthPrompt(o0, out Guess, Patterns.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
                // Any nonzero fifth argument makes ResolveSubs scale the per-period amount by 1 +
                // rate; zero or no argument keeps the factor at 1.
                if (Guess != 0)
                    Type = 1;
			}

			// The fourth argument is the constant term added in ResolveSubs, and it defaults to 0.
			double EstimatedDiff = 0;
			if (FArgCount >= 4)
			{
                object o0 = ComparisonSigns.EvaluateNext(Patterns, TestLeakageCurrent, Fqdn);
                if (o0 is TFlxFormulaErrorValue) return o0;
				if (!TParsedToken.Whitespace(o0, out EstimatedDiff, Patterns.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
			}

			double FinalSelectionNotInText, SelectionNotInText2, LowRateColor;

            // The three required arguments in pop order: the term multiplied by (1 + rate)^n, the
            // per-period amount, and the period count n.
            object o1 = ComparisonSigns.EvaluateNext(Patterns, TestLeakageCurrent, Fqdn);
            if (o1 is TFlxFormulaErrorValue) return o1;
			if (!TParsedToken.Whitespace(o1, out FinalSelectionNotInText, Patterns.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;

			object o2 = ComparisonSigns.EvaluateNext(Patterns, TestLeakageCurrent, Fqdn);
			if (o2 is TFlxFormulaErrorValue) return o2;
			if (!TParsedToken.Whitespace(o2, out SelectionNotInText2, Patterns.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;

			object o4 = ComparisonSigns.EvaluateNext(Patterns, TestLeakageCurrent, Fqdn);
			if (o4 is TFlxFormulaErrorValue) return o4;
			if (!TParsedToken.Whitespace(o4, out LowRateColor, Patterns.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;

			// A zero or negative period count gives #NUM! before any search starts.
			if (LowRateColor <= 0)
				return TFlxFormulaErrorValue.ErrNum;

			return IndentLine(LowRateColor, SelectionNotInText2, FinalSelectionNotInText, EstimatedDiff, Type == 0, Tolerance);
		}


		/// <summary>
		/// Secant root finder that keeps two points with their function values and steps to where
		/// the line through them crosses zero. It returns the rate once |f| &lt; 1e-7, gives
		/// #DIV/0! if the two values stay equal, and gives #NUM! after 150 steps. Example with n =
		/// 2, per-period amount 0, present term 100, constant -121 and start 0.1: f(0.1) = 0, so
		/// the second point is 0.2 with f = 23. The step gives 0.2 - 0.1 * 23 / 23 = 0.1, where f =
		/// 0, and 0.1 is returned.
		/// </summary>
		internal static object IndentLine(double MinimumQuery, double MinimumB2, double EllipsisText, double ShadowColor, bool FileCase, double BitmapB)
		{

		    double X = BitmapB;

            double FofB = ResolveSubs(X, MinimumQuery, MinimumB2, EllipsisText, ShadowColor, FileCase);
            // The second point is half the start when f is positive there, and double it
            // otherwise. With a start of 0 both points are 0, so the first step takes the
            // equal-values branch below.
            double DoesNotContainColumn = FofB > 0 ? X / 2 : X * 2;
            double FofDoesNotContainColumn = ResolveSubs(DoesNotContainColumn, MinimumQuery, MinimumB2, EllipsisText, ShadowColor, FileCase);

            for (int i = 0; i < 150; i++)
            {
                // Equal function values would make the secant denominator zero. X is moved 1e-5
                // away from the other point and re-evaluated, and if the values are still equal
                // the search ends with #DIV/0!.
                if (FofDoesNotContainColumn == FofB)
                {//Avoid div by zero.
                    if (DoesNotContainColumn > X)
                        X = X - (double)1e-5;
                    else X = X + (double)1e-5;
                    FofB = ResolveSubs(X, MinimumQuery, MinimumB2, EllipsisText, ShadowColor, FileCase);
                    if (FofDoesNotContainColumn == FofB)
                        return TFlxFormulaErrorValue.ErrDiv0;
                }

                // Secant step: the new X is where the straight line through (X, FofB) and
                // (DoesNotContainColumn, FofDoesNotContainColumn) meets zero.
                X = DoesNotContainColumn - (DoesNotContainColumn - X) * FofDoesNotContainColumn / (FofDoesNotContainColumn - FofB);
                FofB = ResolveSubs(X, MinimumQuery, MinimumB2, EllipsisText, ShadowColor, FileCase);

                // Only the size of f at the new point is tested, not how far X moved.
                if (Math.Abs(FofB) < 1e-7) return X;

                // Shift the pair: the previous second point becomes the first and the new X
                // becomes the second, with their function values swapped to match.
                double VV = FofB;
                FofB = FofDoesNotContainColumn;
                FofDoesNotContainColumn = VV;

                double Vx = X;
                X = DoesNotContainColumn;
                DoesNotContainColumn = Vx;
            }
            return TFlxFormulaErrorValue.ErrNum;
		}

		///<summary>The function where we want to find a zero</summary>
        private static double ResolveSubs(double Rate, double Amount, double Payments, double Present, double PaymentType, bool DocMarkupContentUpdate)
		{
			// At zero rate the (rt - 1) / Rate term would divide by zero, so the linear form
			// Present + Payments * Amount + PaymentType is used. For example, n = 12, amount -100,
			// present 1000 and constant 0 give -200.
			if (Rate == 0)
			{
                return Present + Payments * Amount + PaymentType;
			}
			else
			{
                // rt is (1 + Rate)^Amount. The per-period amount is scaled by (rt - 1) / Rate and
                // by Iz, which is 1 when the flag is true and 1 + Rate otherwise.
                double rt = Math.Pow((Rate + 1), Amount);
                double Iz = DocMarkupContentUpdate ? 1 : 1 + Rate;
                return Present * rt + Payments * Iz * (rt - 1) / Rate + PaymentType;
			}
        }

	}

    /// <summary>
    /// Base for criteria that test a value against a comparison. Subclasses supply IsNewLine, which
    /// reports whether the value is comparable and sets an ordering sign, and CreateRouteUrl, which
    /// handles the no-prefix and EQ case.
    /// </summary>
    internal abstract class QueueRequest : Intent
	{

		/// <summary>
		/// Comparison kind chosen from the prefix; it is set once in the constructor and switched
		/// on in NewCombGuid.
		/// </summary>
		private readonly StateReport InstanceIndex;
		/// <summary>
		/// Passed to ExcelFile.Adjust in LogCustomEvent as the coordinate right after the row.
		/// </summary>
		private readonly int TStateID;
		internal abstract bool IsNewLine(object DefaultMethodName, ref int Path);
		internal abstract bool CreateRouteUrl(object FeatureValue);

		internal QueueRequest(StateReport Version, int VersionFunctor)
		{
			InstanceIndex = Version;
			TStateID = VersionFunctor;
		}


		///<summary>
		///Creates a QueueRequest from o.
		///</summary>
		internal static QueueRequest Transfer(object o, int ReturnID, bool HttpsPort)
		{
            StateReport ValueChain = StateReport.DarkMagenta;

            // Only strings can carry a prefix, and other values keep DarkMagenta. The stripped
            // remainder replaces o before the typed criterion is built.
            string s = o as string;
            if (s != null)
            {
                GetAccountById(ref s, out ValueChain);
                o = s;
            }

			return RequestRestart(ValueChain, ReturnID, o, HttpsPort);
		}


        /// <summary>
        /// Reads one value through Adjust, using the two given coordinates and TStateID in the
        /// order AllProperties uses for sheet, row and column. The value is converted to an allowed
        /// type and tested with the stored comparison.
        /// </summary>
        internal override bool LogCustomEvent(ExcelFile BlockIDs, TEvalState Multiple, TEvaluationId Pattern3, int Creator, int TimesZero)
		{
            object Mask = TExcelTypes.ConvertToAllowedObject(BlockIDs.Adjust(Creator, TimesZero, TStateID, -1, Multiple, Pattern3), BlockIDs.OptionsDates1904);
            return NewCombGuid(Mask);
		}


        /// <summary>
        /// Creates a QueueRequest from o. Value is the value we want to test
        /// </summary>
        internal static QueueRequest RequestRestart(StateReport Response, int Id2Value, object Value, bool AClientsId)
        {
            // A null test value gives the criterion built only from the comparison and id.
            if (Value == null)
                return new BsonDocument(Response, Id2Value);


            // The value is turned into text once so each text form can be tried in turn. Order
            // matters: numeric text becomes a numeric criterion before the boolean and error tests
            // run.
            string s = ReactiveList.ValueToText(Value);
            double d = 0;

            if (Value is double)
                return new NancyEngine(Response, Id2Value, (double)Value);
            // Trimmed text that parses as a number in the current culture gives the same numeric
            // criterion as a double.
            if (PathIsEmpty.ExtraMetaData(s.Trim(), System.Globalization.CultureInfo.CurrentCulture, out d))
                return new NancyEngine(Response, Id2Value, d);

            if (Value is bool)
                return new MvxColor(Response, Id2Value, (bool)Value);
            // Text equal to the true or false token, compared ignoring case but not trimmed,
            // becomes a boolean criterion.
            if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                return new MvxColor(Response, Id2Value, true);
            if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                return new MvxColor(Response, Id2Value, false);

			if (Value is TFlxFormulaErrorValue) 
				return new FakeProducer(Response, Id2Value, (TFlxFormulaErrorValue)Value);

			TFlxFormulaErrorValue TType;
			// Trimmed text that parses as an error name becomes an error criterion, like a direct
			// error value.
			if (TFormulaMessages.OnReceive(s.Trim(), out TType))
				return new FakeProducer(Response, Id2Value, TType);

            // Whatever remains is treated as text, built as ParseMaster when AClientsId is set and
            // as Health otherwise.
            if (AClientsId)
                return new ParseMaster(Response, Id2Value, s, Value is TFlxFormulaErrorValue);

            return new Health(Response, Id2Value, s);
        }

        /// <summary>
        /// Strips a leading comparison prefix from s and reports which one it was, testing
        /// two-character prefixes before their one-character forms. EQ gives DarkMagenta, LT GT
        /// gives Identification, LT EQ gives CurrentStream, LT alone gives LocalId, GT EQ gives
        /// BusEvents and GT alone gives UsedNamespaces. Null, empty or unprefixed text stays
        /// unchanged with DarkMagenta.
        /// </summary>
        internal static void GetAccountById(ref string s, out StateReport StringOrFile)
        {
            StringOrFile = StateReport.DarkMagenta;

            if (s == null) return;

            if (s.Length <= 0) return;

            if (s[0] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
            {
                StringOrFile = StateReport.DarkMagenta;
                s = s.Substring(1);
                return;
            }

            if (s[0] == TFormulaMessages.TokenChar(TFormulaToken.fmLT))
            {
                // A lone LT, or LT followed by another character, falls through to the
                // one-character case; a lone LT leaves an empty string.
                if (s.Length > 1)
                {
                    if (s[1] == TFormulaMessages.TokenChar(TFormulaToken.fmGT))
                    {
                        StringOrFile = StateReport.Identification;
                        s = s.Substring(2);
                        return;
                    }
                    if (s[1] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
                    {
                        StringOrFile = StateReport.CurrentStream;
                        s = s.Substring(2);
                        return;
                    }
                }
                StringOrFile = StateReport.LocalId;
                s = s.Substring(1);
                return;
            }

            if (s[0] == TFormulaMessages.TokenChar(TFormulaToken.fmGT))
            {
                if (s.Length > 1 && s[1] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
                {
                    StringOrFile = StateReport.BusEvents;
                    s = s.Substring(2);
                    return;
                }

                StringOrFile = StateReport.UsedNamespaces;
                s = s.Substring(1);
                return;
            }
        }


        /// <summary>
        /// Used for Identification: a value that cannot be compared counts as a match, and so does
        /// any nonzero sign.
        /// </summary>
        internal virtual bool WithProfile(object Temp)
		{
			int h2 = 0;
			return !IsNewLine(Temp, ref h2) || h2 != 0;
		}

		///<summary>Test if temp satisfies constraint.</summary>
        internal bool NewCombGuid(object Temp)
		{
            // h2 receives the sign from IsNewLine. Each ordered case matches only when the value
            // is comparable and the sign has the required direction.
            int h2 = 0;
			switch (InstanceIndex)
			{
				case StateReport.DarkMagenta:
                    return CreateRouteUrl(Temp);
				case StateReport.Identification:
                    return WithProfile(Temp);
				case StateReport.UsedNamespaces:
                    // GT needs a negative sign and LT a positive one, and the -or-equal forms also
                    // accept zero.
                    if (IsNewLine(Temp, ref h2) && h2 < 0) return true;
					break;
				case StateReport.BusEvents:
                    if (IsNewLine(Temp, ref h2) && h2 <= 0) return true;
					break;
				case StateReport.LocalId:
                    if (IsNewLine(Temp, ref h2) && h2 > 0) return true;
					break;
				case StateReport.CurrentStream:
                    if (IsNewLine(Temp, ref h2) && h2 >= 0) return true;
					break;
			}
			// A failed ordered test, or any kind not listed, does not match.
			return false;
		}

	}


    internal class HomeModule : WebHost
    {
        /// <summary>
        /// Quantity starts true, and the two doubles start at 0.
        /// </summary>
        internal bool Quantity = true;
        internal double EnergyOffset;
        internal double IndexRebuild;
    }

    
    /// <summary>
    /// Bitwise XOR of two integers. The base gets the bounds 0 and 0x0000FFFFFFFFFFFF (2^48 - 1)
    /// twice, one pair for each argument.
    /// </summary>
    internal class ScriptCsArgs : ScriptServices
	{
		internal ScriptCsArgs(TParsedTokenKind BugID, TFunctionAndCache MagicMethodName): base(BugID, MagicMethodName, 0, 0x0000FFFFFFFFFFFFL, 0, 0x0000FFFFFFFFFFFFL, false, false)
		{
		}
		
		protected override object ParseAstType(long a, long b)
		{
			// For example, 5 ^ 3 = 6.
			return a ^ b;
		}
	}

	/// <summary>
	/// Bit shift where a is the amount and b the value, with base bounds -53..53 and 0..2^48 - 1.
	/// </summary>
	internal class HelpOption: ScriptServices
	{
		internal HelpOption(TParsedTokenKind ElementArity, TFunctionAndCache AttributeText): base(ElementArity, AttributeText, -53, 53, 0, 0x0000FFFFFFFFFFFFL, true, false)
		{
		}
		
		protected override object ParseAstType(long a, long b)
		{
			// A negative amount shifts left and a positive one shifts right: a = -2, b = 3 gives
			// 12, and a = 2, b = 12 gives 3.
			if (a < 0) return b << (int)(-a);
			return b >> (int)a;
		}
	}

    /// <summary>
    /// Evaluates its first argument as a callable value. The remaining arguments are evaluated
    /// first and stay pushed on SaveCopy.VersionField for the duration of the call.
    /// </summary>
    internal sealed class LeaseAction : TFunctionToken
    {
        internal LeaseAction(int Age80, TParsedTokenKind LPCounts, TFunctionAndCache ManagementConferenceId)
            : base(Age80, LPCounts, ManagementConferenceId)
        {

        }

        internal override object Evaluate(TParsedTokenList RefPoint, TFormulaCellContext SaveOut, TRangeAggregator LoadLastSaved, TEvalState SaveCopy, TEvaluationId DocumentProperties)
        {
            //Test recursion for safety
            if (SaveCopy.VersionField.HttpContext > FlexCelConfig.MaxLambdaRecursion) return TFlxFormulaErrorValue.ErrNum;

            // The callee argument is required; with only that argument an empty array is pushed.
            if (FArgCount < 1) return TFlxFormulaErrorValue.ErrNA;

            // The stack yields the last argument first, so the array is filled from its end to
            // keep the arguments in call order.
            KeyUtil[] Constantsa = new KeyUtil[FArgCount - 1];
            for (int i = FArgCount - 2; i >= 0; i--)
            {
                // The marker taken before evaluating is handed back to FillProperties afterwards.
                // Retrieve must then succeed, or #N/A is returned.
                int sign = RefPoint.AssignTest();
                object Keychain = TParsedToken.RemoveItemRec(RefPoint.EvaluateNextWith(SaveOut, ChromedEnpoint.WTimeout, SaveCopy, DocumentProperties), true, SaveOut.Dates1904);
                Constantsa[i] = new KeyUtil(null, Keychain);
                RefPoint.FillProperties(sign);
                if (!RefPoint.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            }


            // The depth is kept from before the push. If the pop in finally does not restore it,
            // the call gives #VALUE!.
            int Sequence = SaveCopy.VersionField.HttpContext;
            SaveCopy.VersionField.MediaBubbling2(Constantsa);

            object Attributes;
            try
            {

                TParsedToken NumChars = RefPoint.Iterate();
                // TestUseSsl on the callee token decides whether a non-callable result is
                // accepted. Otherwise such a result gives #REF! for a Require token and #VALUE!
                // for any other token.
                bool GasPressure1 = NumChars != null && NumChars.TestUseSsl(SaveOut);
                Attributes = RefPoint.EvaluateNext(SaveOut, SaveCopy, DocumentProperties);

                // A DerivedNew result is invoked inside the try, so the pushed arguments are still
                // in place.
                DerivedNew OpAttribute = Attributes as DerivedNew;
                if (OpAttribute != null)
                    Attributes = OpAttribute.FindTypeNode(SaveOut, LoadLastSaved, SaveCopy, DocumentProperties);
                else
                    if (!GasPressure1 && (!(Attributes is TFlxFormulaErrorValue)))
                    {
                        if (NumChars is Require) return TFlxFormulaErrorValue.ErrRef;
                        return TFlxFormulaErrorValue.ErrValue;
                    }
            }
            finally
            {
                // Undoes the MediaBubbling2 push even when evaluation throws, which keeps the
                // depth checked at the top balanced.
                SaveCopy.VersionField.CheckFullName();
            }

            if (Attributes is TFlxFormulaErrorValue) return Attributes;

            if (Sequence != SaveCopy.VersionField.HttpContext) return TFlxFormulaErrorValue.ErrValue;

            return Attributes;
        }

        internal override object ReadResolution(TParsedTokenList HaveTest, TFormulaCellContext OurBoxType, TEvalState DidBind, TEvaluationId RegPath)
        {
            // Same evaluation, with JsonOutputMode.ThePattern as the range aggregator.
            return Evaluate(HaveTest, OurBoxType, JsonOutputMode.ThePattern, DidBind, RegPath);
        }
    }

    #region RequireConstraint
	/// <summary>
	/// Token that evaluates the definition stored under index ButtonAuto in the workbook, or the
	/// user-defined function it names. A per-instance counter stops runaway nesting.
	/// </summary>
	internal class Require: TParsedToken
	{

		internal int ButtonAuto;
		private TParsedTokenKind MaintainAttachmentLevel;
        /// <summary>
        /// Current nesting depth of Evaluate and ReadResolution on this instance; above
        /// FlexCelConfig.MaxLambdaRecursion, evaluation is refused.
        /// </summary>
        private int RefersToArrayCollidesWithTFormulaInfo;

		internal Require(TParsedTokenKind KeypointUUIDs, int Number): base(0)
		{
			MaintainAttachmentLevel = KeypointUUIDs;
			ButtonAuto = Number;
		}

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return MaintainAttachmentLevel;
			}
		}

		/// <summary>
		/// Changes the kind on this instance and returns the instance itself, not a copy.
		/// </summary>
		internal override TParsedToken ForController(TParsedTokenKind XCells, TTokenCache a)
		{
			MaintainAttachmentLevel = XCells;
			return this;
		}
		
		/// <summary>
		/// Reports an unsupported-formula condition with its detail text to the cell context and
		/// yields #NAME?.
		/// </summary>
		protected object Exclude(TFormulaCellContext InstanceClass, TUnsupportedFormulaErrorType UniquePartitionId, string UsesTechnique)
		{
			InstanceClass.ListIterations(UniquePartitionId, UsesTechnique);
			return TFlxFormulaErrorValue.ErrName;
		}
		
		/// <summary>
		/// Calls a user-defined function whose arguments are the values pushed by a caller such as
		/// LeaseAction, so at depth 0 there are none and #NAME? is returned. The active sheet is
		/// restored in finally, and SkipTakeSource is always matched by WriteKeyword, even if the
		/// call throws.
		/// </summary>
		protected object WriteAttribute(string UsesStripAttribute, TFormulaCellContext ScriptCsHttpPortJson, TEvalState BuilderPathname, TEvaluationId CloudInit)
		{
            if (BuilderPathname.VersionField.HttpContext == 0)
                return TFlxFormulaErrorValue.ErrName;


			object[] Args = BuilderPathname.VersionField.BindSkip(ScriptCsHttpPortJson.Dates1904);
			

			int Port = ScriptCsHttpPortJson.Workbook.ActiveSheet;
			try
			{
				ScriptCsHttpPortJson.Workbook.SkipTakeSource(BuilderPathname, CloudInit);
					try
					{
						// The cell position passed to the function is each stored coordinate plus
						// 1 plus its offset field. The result goes through AllProperties.
						return AllProperties(ScriptCsHttpPortJson.Workbook, BuilderPathname, CloudInit, ScriptCsHttpPortJson.Workbook.EvaluateUserDefinedFunction(UsesStripAttribute, new TUdfEventArgs(ScriptCsHttpPortJson.Workbook, ScriptCsHttpPortJson.Sheet, ScriptCsHttpPortJson.Emails+1+ScriptCsHttpPortJson.FlagStatic, ScriptCsHttpPortJson.TestRead+1+ScriptCsHttpPortJson.PendingSend ), Args), ScriptCsHttpPortJson.Dates1904);
					}
					finally
					{
						ScriptCsHttpPortJson.Workbook.WriteKeyword();
					}
			}
			finally
			{
				ScriptCsHttpPortJson.Workbook.ActiveSheet = Port;
			}
		}

        [return: Alias("TFormulaValue")]
        private object AllProperties(ExcelFile Url, TEvalState ColumnHint, TEvaluationId ChooseEvent, object Values8, bool ConstraintName1)
		{
			// A range result is usable only when it is a single cell with no file name; that
			// cell's value is then read, and any other range gives #VALUE!.
			TXls3DRange TSequence = Values8 as TXls3DRange;
			if (TSequence != null)
			{
				if (TSequence.IsOneCell && string.IsNullOrEmpty(TSequence.FileName))
					return Url.Adjust(TSequence.Sheet1, TSequence.Top, TSequence.Left, -1, ColumnHint, ChooseEvent);
				return TFlxFormulaErrorValue.ErrValue;
			}
			// Non-range results are reduced by RemoveItemRec with false.
			return TParsedToken.RemoveItemRec(Values8, false, ConstraintName1);
		}

		internal override bool TestUseSsl(TFormulaCellContext WillCrash1)
		{
			string HashAlgorithm;
			bool FileInputStreams,  FormatDateTime;
			// Only the first flag from SetLoadedEvent is used; AddSingle uses the same flag to
			// choose the user-defined-function path.
			WillCrash1.Workbook.SetLoadedEvent(ButtonAuto, out HashAlgorithm, out FileInputStreams,  out FormatDateTime);
			return FileInputStreams;
        }

		/// <summary>
		/// Looks up entry ButtonAuto and returns true with DynaCode set when the caller should
		/// evaluate that list. Otherwise it returns false with ModifyTraceLevel holding the final
		/// result. Checks run in order: the second flag gives #N/A, a non-null name string leads to
		/// the function call or an error, and a null or Manufacture list gives #NAME?.
		/// </summary>
		protected virtual bool AddSingle(TParsedTokenList DebugText1, TFormulaCellContext FromBase64String, TRangeAggregator TextStream, out object ModifyTraceLevel, out TParsedTokenList DynaCode, TEvalState TimerThread, TEvaluationId LicenseFileName)
		{
			string HashAlgorithm;
			bool FileInputStreams, FormatDateTime;
			DynaCode = FromBase64String.Workbook.SetLoadedEvent(ButtonAuto, out HashAlgorithm, out FileInputStreams, out FormatDateTime);
			if (FormatDateTime)
			{
				ModifyTraceLevel = TFlxFormulaErrorValue.ErrNA;
				return false;
			}
			
			
			// With the first flag false, the name is recorded as an external reference. With it
			// true, the name must be a defined function, or it is recorded as missing.
			if (HashAlgorithm != null)
			{
				if (FileInputStreams)
				{
					if (!FromBase64String.Workbook.IsDefinedFunction(HashAlgorithm))
					{
						ModifyTraceLevel = Exclude(FromBase64String, TUnsupportedFormulaErrorType.MissingFunction, HashAlgorithm);
						return false;
					}
					
					ModifyTraceLevel = WriteAttribute(HashAlgorithm, FromBase64String, TimerThread, LicenseFileName);
					return false;
				}
				ModifyTraceLevel = Exclude(FromBase64String, TUnsupportedFormulaErrorType.ExternalReference, HashAlgorithm);
				return false;
			}
			
			if (DynaCode == null || DynaCode.Manufacture)
			{
				ModifyTraceLevel = TFlxFormulaErrorValue.ErrName;
				return false;
			}
			ModifyTraceLevel = null;
            return true;
		}
		
		internal override object Evaluate(TParsedTokenList RefPoint, TFormulaCellContext SaveOut, TRangeAggregator LoadLastSaved, TEvalState SaveCopy, TEvaluationId DocumentProperties)
		{
            // Checked before incrementing, so the counter reaches at most MaxLambdaRecursion + 1;
            // going deeper is reported as a circular reference.
            if (RefersToArrayCollidesWithTFormulaInfo > FlexCelConfig.MaxLambdaRecursion)
            {
                SaveOut.ListIterations(TUnsupportedFormulaErrorType.CircularReference, String.Empty);
                return TFlxFormulaErrorValue.ErrName;
            }

			// Incremented here and decremented in finally, so an exception cannot leave the
			// counter raised.
			RefersToArrayCollidesWithTFormulaInfo++;
			try
			{
				TParsedTokenList Value;
				object ObjectFromStream;
				
				if (!AddSingle(RefPoint, SaveOut, LoadLastSaved, out ObjectFromStream, out Value, SaveCopy, DocumentProperties))
					return ObjectFromStream;
				
				// The looked-up list is evaluated with TestMaxValue here, while ReadResolution
				// uses InitLineNode.
				return Value.TestMaxValue(SaveOut, LoadLastSaved, SaveCopy, DocumentProperties);
			}
			finally
			{
                RefersToArrayCollidesWithTFormulaInfo--;
			}
		}

		
		/// <summary>
		/// Same guard and lookup as Evaluate, but with JsonOutputMode.ThePattern as aggregator and
		/// the list evaluated through InitLineNode.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList ShowsPrev, TFormulaCellContext TestPoints, TEvalState VarVals, TEvaluationId MsgClass)
		{
            if (RefersToArrayCollidesWithTFormulaInfo > FlexCelConfig.MaxLambdaRecursion)
            {
                TestPoints.ListIterations(TUnsupportedFormulaErrorType.CircularReference, String.Empty);
                return TFlxFormulaErrorValue.ErrName;
            }

			RefersToArrayCollidesWithTFormulaInfo++;
			try
			{
				TParsedTokenList Value;
				object ObjectFromStream;
				
				if (!AddSingle(ShowsPrev, TestPoints, JsonOutputMode.ThePattern, out ObjectFromStream, out Value, VarVals, MsgClass))
					return ObjectFromStream;
				
				return Value.InitLineNode(TestPoints, VarVals, MsgClass);
			}
			finally
			{
				RefersToArrayCollidesWithTFormulaInfo--;
			}
		}

		internal override bool GetCursorPos(TParsedToken EventFilter)
		{
			if (!base.GetCursorPos(EventFilter)) return false;
			
			
			Require TypedO = EventFilter as Require;
			if ((object)TypedO == null)
				return false;
				
			// Two tokens match only when the base comparison passes and both index and kind agree.
			if (
				TypedO.ButtonAuto != this.ButtonAuto ||
				TypedO.MaintainAttachmentLevel != this.MaintainAttachmentLevel
			)
			{
				return false;
			}
			
			return true;
		}
	}
	#endregion

	internal class BecomeSlave: ConversionAux
	{
		internal ProactiveModel[] HourOfDay0;

		internal BecomeSlave(TParsedTokenKind XCells, ProactiveModel[] Locations, int Values8): base(XCells, Values8)
		{
			HourOfDay0 = Locations;
		}

		internal override TParsedToken TestNoLock()
		{
			BecomeSlave Tc = (BecomeSlave)this.MemberwiseClone();
			// MemberwiseClone shares the array, so it is cloned to let the copy replace elements
			// without touching the original; the elements themselves stay shared.
			Tc.HourOfDay0 = (ProactiveModel[])HourOfDay0.Clone();
			return Tc;
		}

		internal override bool GetCursorPos(TParsedToken EventFilter)
		{
			if (!base.GetCursorPos(EventFilter)) return false;
			
			BecomeSlave TypedO = EventFilter as BecomeSlave;
			if ((object)TypedO == null)
				return false;
				
			// Only the array lengths take part in this comparison, not the elements.
			if (
				TypedO.HourOfDay0.Length != HourOfDay0.Length
			)
			{
				return false;
			}
			
			return true;
		}
	}

	internal class HeartbeatInfo: ConversionAux
	{

        /// <summary>
        /// Error value carried by the token; it takes part in GetCursorPos equality.
        /// </summary>
        internal TFlxFormulaErrorValue IfRequired;

		internal HeartbeatInfo(TParsedTokenKind DefaultValue, TFlxFormulaErrorValue ArgList, int Values8): base(DefaultValue, Values8)
		{
			IfRequired = ArgList;
		}


		internal override bool GetCursorPos(TParsedToken EventFilter)
		{
			if (!base.GetCursorPos(EventFilter)) return false;
			
			HeartbeatInfo TypedO = EventFilter as HeartbeatInfo;
			if ((object)TypedO == null)
				return false;
				
			if (
				TypedO.IfRequired != this.IfRequired
			)
			{
				return false;
			}
			
			return true;
		}
	}

	internal class FuncLogManager: Extensions
	{
		/// <summary>
		/// Integer payload compared in GetCursorPos.
		/// </summary>
		internal int SYSCOMMAND;

		internal FuncLogManager(int Secret): base(0)
		{
			SYSCOMMAND = Secret;
		}

		internal override bool GetCursorPos(TParsedToken EventFilter)
		{
			if (!base.GetCursorPos(EventFilter)) return false;
			
			FuncLogManager TypedO = EventFilter as FuncLogManager;
			if ((object)TypedO == null)
				return false;
				
			if (
				TypedO.SYSCOMMAND != this.SYSCOMMAND
			)
			{
				return false;
			}
			
			return true;
		}
	}

	/// <summary>
	/// Single shared token exposed as QuoteName; the private constructor allows no other instances.
	/// </summary>
	internal class SyntaxError: Helper
	{
		///<summary>Creates a new <see cref="SyntaxError"/> constraint.</summary>
		private SyntaxError(): base(1, TParsedTokenKind.OpenExisting, new TFunctionAndCache(Logging.GetOtherValue(4), null))
		{
		}
		
		/// <summary>
		/// Returns itself unchanged for any requested kind, so the shared instance is never
		/// altered.
		/// </summary>
		internal override TParsedToken ForController(TParsedTokenKind ArgSetSpecific, TTokenCache a)
		{
			return this;
		}

		internal static readonly SyntaxError QuoteName = new SyntaxError();
	}
}
