/*
 * Evaluates five worksheet financial functions. Each is a TFinancialFunction whose Evaluate reads
 * its arguments from the parsed token list, returns the first error value it meets, and hands
 * plain doubles to an internal static worker. The workers call each other:
 * ReifyParser.CreateMainMenu gets its payment from FooInputModel.GetFolderValue, and
 * UnicodeString.PerformDown subtracts CreateMainMenu's result from GetFolderValue's. Workers
 * return either a boxed double or a TFlxFormulaErrorValue, so any caller that does arithmetic on a
 * worker's result tests "is double" first and passes anything else straight back. MethodSpec works
 * on a payment series through BinderHelper instead of ReadLoanArgs.
 */
namespace FlexCel.Core
{
	internal sealed class MethodSpec: TFinancialFunction
	{
		internal MethodSpec(int IsExecuting, TParsedTokenKind ArrowToken, TFunctionAndCache IsoDateLocal)
			: base(IsExecuting, ArrowToken, IsoDateLocal)
		{
		}

		internal override object Evaluate(TParsedTokenList PartitionKey, TFormulaCellContext AuthorName, TRangeAggregator GivenName, TEvalState JobType, TEvaluationId IsApproved)
		{
			double nPeriods;
			// Arguments come off PartitionKey in call order, so the first evaluated value becomes
			// nPeriods and the second becomes presentValue.
			object n = PartitionKey.EvaluateNext(AuthorName, JobType, IsApproved);
			if (n is TFlxFormulaErrorValue) return n;
			// Whitespace turns the evaluated object into a double, using the workbook's 1904 date
			// setting; if it cannot, the function yields #VALUE!.
			if (!TParsedToken.Whitespace(n, out nPeriods, AuthorName.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			double presentValue;
			object p = PartitionKey.EvaluateNext(AuthorName, JobType, IsApproved);			
			if (p is TFlxFormulaErrorValue) return p;
			if (!TParsedToken.Whitespace(p, out presentValue, AuthorName.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			// Each array has one element because MapVirtualKey takes a set of payment values, with
			// a matching percentage flag for each entry.
			object[] payments = new object[1];
			bool[] pmtsArePercentages = new bool[1];
			payments[0] = BinderHelper.SetupMessaging(PartitionKey, AuthorName, JobType, IsApproved, out pmtsArePercentages[0]);
			if (payments[0] is TFlxFormulaErrorValue) return payments[0];

			// presentValue is passed as RequiresAmount and nPeriods as TranslationKey;
			// MapVirtualKey uses each one only in the matching role.
			return MapVirtualKey(AuthorName.Workbook, presentValue, nPeriods, payments, pmtsArePercentages, JobType, IsApproved);
		}

		/// <summary>
		/// Computes ((-lastVal * (1 + TranslationKey)^lastPay) / (firstVal * (1 +
		/// RequiresAmount)))^(1 / (lastPay - 1)) - 1. The two sums come from
		/// BinderHelper.AddPostRoute, each run with a different StreamHelpers selector, and each
		/// run reports its payment count.
		/// </summary>
		internal static object MapVirtualKey(ExcelFile ActualUri, double RequiresAmount, double TranslationKey, object[] IsSized, bool[] ModifierToken, TEvalState ThreadLocks, TEvaluationId SUCCEEDED)
		{
			long lastPay;
			// The first pass uses RequiresAmount with the NonVariant selector, and its count goes
			// to lastPay.
			object sum = BinderHelper.AddPostRoute(ActualUri, RequiresAmount, IsSized, ModifierToken, ThreadLocks, SUCCEEDED, StreamHelpers.NonVariant, out lastPay);
			if (sum is TFlxFormulaErrorValue) return sum;
			if (!(sum is double)) return TFlxFormulaErrorValue.ErrNum;

			double firstVal = (double)sum;

			long firstPay;
			object lastVal = BinderHelper.AddPostRoute(ActualUri, TranslationKey, IsSized, ModifierToken, ThreadLocks, SUCCEEDED, StreamHelpers.EnumMember, out firstPay);
			// The counts are checked before the second sum's own error: a zero count gives #DIV/0!
			// and unequal counts give #N/A, even when lastVal is itself an error.
			if (firstPay == 0 || lastPay == 0) return TFlxFormulaErrorValue.ErrDiv0;
			if (firstPay != lastPay) return TFlxFormulaErrorValue.ErrNA;
			if (lastVal is TFlxFormulaErrorValue) return lastVal;
			if (!(lastVal is double)) return TFlxFormulaErrorValue.ErrNum;

			// Example: lastVal -200, TranslationKey 0.1 and lastPay 2 give twb = 200 * 1.21 = 242.
			double twb = -(double)lastVal * System.Math.Pow(1 + TranslationKey, lastPay);
			double twa = firstVal * (1 + RequiresAmount);

			// With a zero denominator the ratio would be undefined, so #DIV/0! is returned.
			if (twa == 0) return TFlxFormulaErrorValue.ErrDiv0;

			// Example: lastPay 3 and twb/twa = 1.21 give 1.21^(1/2) - 1 = 0.1.
			return System.Math.Pow(twb / twa, 1.0 / (lastPay - 1.0)) - 1;
		}
	}

    internal sealed class Commands: TFinancialFunction
    {
        internal Commands(int OpenRecent, TParsedTokenKind UseInlinePath, TFunctionAndCache ExpandedIcon)
            : base(OpenRecent, UseInlinePath, ExpandedIcon)
        {
        }

        internal override object Evaluate(TParsedTokenList SubjectFormat, TFormulaCellContext CurrentView, TRangeAggregator MaxColor, TEvalState EventStreamId, TEvaluationId DefaultLocator)
        {
        	double joinVal, leftVal, rightVal, leftVal2, rightVal2;
            int method;
            object err = ReadLoanArgs(SubjectFormat, CurrentView, EventStreamId, DefaultLocator, false, out joinVal, out leftVal, out rightVal, out leftVal2, out rightVal2, out method);
            if(err != null) return err;

            // The rate is rejected at -1 or below because CreateSeat takes the logarithm of 1 +
            // rate, which must be positive.
            if (joinVal <= -1) return TFlxFormulaErrorValue.ErrNum;

        	return CreateSeat(joinVal, rightVal, leftVal2, rightVal2, method);
        }

        /// <summary>
        /// Solves for the number of periods, as ln(d) - ln(n) divided by ln(1 + CommentUri).
        /// GrocerySynonym, Brightness and DefaultCharset are the third, fourth and fifth values
        /// read, and a nonzero MenuIcon adds one period of growth to the payment term.
        /// </summary>
        internal static object CreateSeat(double CommentUri, double GrocerySynonym, double Brightness, double DefaultCharset, int MenuIcon)
        {
        	// At a zero rate the relation is linear, so the count is -(Brightness +
        	// DefaultCharset) / GrocerySynonym; if GrocerySynonym is also zero there is no answer,
        	// and #DIV/0! is returned.
        	if (CommentUri == 0)
            {
                if (GrocerySynonym == 0) return TFlxFormulaErrorValue.ErrDiv0;
                return (-Brightness - DefaultCharset) / GrocerySynonym;
            }

            double x = MenuIcon != 0 ? GrocerySynonym * (CommentUri + 1) / CommentUri : GrocerySynonym / CommentUri;
            double d  = -DefaultCharset + x;
            double n = Brightness + x;

            // Example: rate 0.1, GrocerySynonym -100, Brightness 500, DefaultCharset 0 and
            // MenuIcon 0 give x = -1000, d = -1000 and n = -500. Both are negated to 1000 and 500,
            // so the result is ln 2 / ln 1.1 ≈ 7.27. Mixed signs or a zero would need the
            // logarithm of a non-positive value, so they give #NUM!.
            if (d < 0 && n < 0)
            {
                d = -d; n = -n;
            }
            else if (n <= 0 || d <= 0) 
                return TFlxFormulaErrorValue.ErrNum;


            return (System.Math.Log(d) - System.Math.Log(n)) / System.Math.Log(1 + CommentUri);
        }
    }


    internal sealed class FooInputModel: TFinancialFunction
    {
        internal FooInputModel(int KbQuestion, TParsedTokenKind WithHeader, TFunctionAndCache ContextFactory)
            : base(KbQuestion, WithHeader, ContextFactory)
        {
        }

        internal override object Evaluate(TParsedTokenList Mapped, TFormulaCellContext ServiceBus, TRangeAggregator HasElements, TEvalState Storey, TEvaluationId Chosen)
        {
            double TF_Interest, TF_AmountPaidLess1, TF_PeriodicPayment, TF_PresentValue, TF_FutureValue;
            int TF_DueDate;
        	object err = ReadLoanArgs(Mapped, ServiceBus, Storey, Chosen, false, out TF_Interest, out TF_AmountPaidLess1, out TF_PeriodicPayment, out TF_PresentValue, out TF_FutureValue, out TF_DueDate);
            if (err != null) return err;
            // The third value read is the exponent in GetFolderValue, and the divisor when the
            // rate is zero; when it is zero, (1 + rate)^0 - 1 is also 0, so it is rejected up
            // front.
            if (TF_PeriodicPayment == 0) return TFlxFormulaErrorValue.ErrDiv0;

            return GetFolderValue(TF_Interest, TF_PeriodicPayment, TF_PresentValue, TF_FutureValue, TF_DueDate);
        }

        /// <summary>
        /// Returns -(Sharded + (1 + r)^NodeData * Milestone) * r / ((1 + r)^NodeData - 1), where r
        /// is DebugMessages; the result is divided by 1 + r when NonceStore is nonzero. Example: r
        /// 0.1, NodeData 2, Milestone 100, Sharded 0 and NonceStore 0 give -121 / 0.21 * 0.1 ≈
        /// -57.62.
        /// </summary>
        internal static object GetFolderValue(double DebugMessages, double NodeData, double Milestone, double Sharded, int NonceStore)
        {
            if (DebugMessages == 0)
            {
            	return -(Sharded + Milestone) / NodeData; 
            }

            double type = 1;
            // A nonzero NonceStore makes the divisor 1 + r instead of 1.
            if (NonceStore != 0) type += DebugMessages;

            double relativePsiToN = System.Math.Pow(1 + DebugMessages, NodeData);
            return - (Sharded + relativePsiToN * Milestone) / type / (relativePsiToN - 1) * DebugMessages;
        }
    }


    internal sealed class ReifyParser: TFinancialFunction
    {
        internal ReifyParser(int EndExpression, TParsedTokenKind AsBsonMaxKey, TFunctionAndCache IsNotNull)
            : base(EndExpression, AsBsonMaxKey, IsNotNull)
        {
        }

        internal override object Evaluate(TParsedTokenList Venues, TFormulaCellContext Variadic, TRangeAggregator OldPlan, TEvalState SerializedType, TEvaluationId TagName)
        {
            double TF_Amount, TF_Rate, TF_PeriodicPayment, TF_PresentValue, TF_FutureValue;
            int TF_DueDate;
        	object err = ReadLoanArgs(Venues, Variadic, SerializedType, TagName, true, out TF_Amount, out TF_Rate, out TF_PeriodicPayment, out TF_PresentValue, out TF_FutureValue, out TF_DueDate);
            if (err != null) return err;
           
            return CreateMainMenu(TF_Amount, TF_Rate, TF_PeriodicPayment, TF_PresentValue, TF_FutureValue, TF_DueDate);
        }

        internal static object CreateMainMenu(double Member2, double UseHttpPath, double MapValue, double Typeface, double SpaceAsPlus, int IdHack)
        {
            // When IdHack is nonzero and UseHttpPath is 1, the result is 0 without any further
            // computation.
            if (IdHack != 0 && UseHttpPath == 1) return 0d;

        	object oper = FooInputModel.GetFolderValue(Member2, MapValue, Typeface, SpaceAsPlus, IdHack);
            if (!(oper is double)) return oper;
            double PMT = (double)oper;

            // When IdHack is nonzero, the payment is added to the starting amount, and the period
            // offset passed below grows from 1 to 2. Example: UseHttpPath 3 then passes 1 to
            // RoundUp instead of 2.
            if (IdHack != 0) Typeface += PMT;
            double n = IdHack == 0? 1: 2;

            // Error values from RoundUp are returned unchanged; otherwise its result is scaled by
            // Member2.
            object amountPerInst = SomeEnum.RoundUp(Member2, UseHttpPath - n, PMT, Typeface, 0);
            if (!(amountPerInst is double)) return amountPerInst;
            
            return Member2 * (double) amountPerInst;
        }
    }

    internal sealed class UnicodeString: TFinancialFunction
    {
        internal UnicodeString(int StartsLine, TParsedTokenKind BindByName, TFunctionAndCache CommandNames)
            : base(StartsLine, BindByName, CommandNames)
        {
        }

        internal override object Evaluate(TParsedTokenList CanBeSet, TFormulaCellContext AdminDistrict, TRangeAggregator RankCode, TEvalState Properties, TEvaluationId VerifyMD5)
        {
            double TF_Amount, TF_Rate, TF_PeriodicPayment, TF_PresentValue, TF_FutureValue;
            int TF_DueDate;
        	object err = ReadLoanArgs(CanBeSet, AdminDistrict, Properties, VerifyMD5, true, out TF_Amount, out TF_Rate, out TF_PeriodicPayment, out TF_PresentValue, out TF_FutureValue, out TF_DueDate);
            if (err != null) return err;

            return PerformDown(TF_Amount, TF_Rate, TF_PeriodicPayment, TF_PresentValue, TF_FutureValue, TF_DueDate, AdminDistrict.Dates1904);
        }

        /// <summary>
        /// Returns GetFolderValue's payment minus CreateMainMenu's amount for the same inputs;
        /// SlidingTimeout goes only to CreateMainMenu. Both partial results pass through
        /// TParsedToken.ReadFile with the 1904 flag before they are subtracted, and the first one
        /// that is not a double is returned as is.
        /// </summary>
        internal static object PerformDown(double LeaseState, double SlidingTimeout, double Context, double Metadata, double RootElement, int IListProperty, bool ForwardEmails)
        {
        	object first = TParsedToken.ReadFile(FooInputModel.GetFolderValue(LeaseState, Context, Metadata, RootElement, IListProperty), ForwardEmails);
            if (!(first is double)) return first;

            double firstd = (double)first;

            object second = TParsedToken.ReadFile(ReifyParser.CreateMainMenu(LeaseState, SlidingTimeout, Context, Metadata, RootElement, IListProperty), ForwardEmails);
            if (!(second is double)) return second;

            double secondd = (double)second;

        	return firstd - secondd;
        }
    }
}
