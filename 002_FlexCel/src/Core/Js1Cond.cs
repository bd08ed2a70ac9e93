namespace FlexCel.Core
{
	/// <summary>
	/// Abstract contract for a condition: given a workbook, evaluation state, evaluation id and two
	/// position integers, answer whether the condition holds.
	/// </summary>
	internal abstract class ObjNameSym
	{
		internal abstract bool CheckError(ExcelFile Endtime, TEvalState IsAbsoluteUrl, TEvaluationId FullUrl, int DeletedCount, int SpaDeepTissue);
	}

	internal class GsaslException : EventField
	{
		/// <summary>
		/// This condition never holds: CheckError returns false for any input.
		/// </summary>
		internal override bool CheckError(ExcelFile Member1, TEvalState RegexType, TEvaluationId IsMultiline, int RouteIndex, int HasGetHashCode)
		{
			return false;
		}
	}

	internal sealed class GreenFunction : EventField
	{
		/// <summary>
		/// Formula tokens evaluated on every check against TableClient.
		/// </summary>
		private readonly TParsedTokenList MyBase;
		/// <summary>
		/// One context, built in the constructor and reused; each CheckError overwrites its Opcast,
		/// so calls on the same instance share and change this state.
		/// </summary>
		private readonly TFormulaCellContext TableClient;
		private readonly int Tooltip;

		internal GreenFunction(TParsedTokenList TypeKeyword, ExcelFile ByNameLookup, int UrlPath, TypeTuple ManagedType, int InnerException)
		{
			MyBase = TypeKeyword;
			TableClient = new TFormulaCellContext(ByNameLookup, UrlPath, ManagedType.DefaultHeight, ManagedType.IncludesFilter, ManagedType.MainClass, ManagedType.Commit, 0, 0, false);
			// Stored one above InnerException, with checked arithmetic, so int.MaxValue throws
			// OverflowException here rather than wrapping around.
			Tooltip = checked(InnerException + 1);
		}

		internal override bool CheckError(ExcelFile DomainWildcard, TEvalState HostScreen, TEvaluationId ReferenceList, int Constraints, int SeatName)
		{
			// Example: InnerException 4 gives Tooltip 5, so SeatName 12 sets Opcast to 7 before
			// the formula runs.
			TableClient.Opcast = checked(SeatName - Tooltip);

			bool res;
			// If UpdateSeats cannot read a bool from the evaluated result, the condition is
			// treated as false.
			if (!TParsedToken.UpdateSeats(MyBase.SanitizeValue(TableClient, HostScreen, ReferenceList), out res)) return false;
			return res;
		}
	}


	/// <summary>
	/// Plain field holder with no behaviour; Launching starts as true and the other fields keep
	/// their defaults until set.
	/// </summary>
	internal class Int64Enum
	{
		internal EventField[][] LastChange;
		internal int EmptyBuffer;
		internal bool Launching = true;
		internal double ImportSym;
		internal object CLIHeader;
	}

   internal abstract class Js1Exception : EventField
    {
    	/// <summary>
    	/// Operator kind set by ToList; Dominates switches on it to choose between an equality test
    	/// and a sign test.
    	/// </summary>
    	private readonly TypeClass Unlimited;
        /// <summary>
        /// Passed as the third argument to Adjust when CheckError fetches the value to test.
        /// </summary>
        private readonly int ImageDesc;

        /// <summary>
        /// GetNextFolding returns true only when the value can be ordered against the criterion,
        /// and then sets LoggedInUser to criterion.CompareTo(value); Get2CDigit is the equality
        /// test.
        /// </summary>
        internal abstract bool GetNextFolding(object JobTitle, ref int LoggedInUser);
        internal abstract bool Get2CDigit(object NuSpec);

        internal Js1Exception(TypeClass CommitStamp, int IsRetargetable)
        {
        	Unlimited = CommitStamp;
            ImageDesc = IsRetargetable;
        }

        /// <summary>
        /// Only string criteria are scanned for an operator prefix; any other value keeps the
        /// equality kind and goes to MediaBubbling3 unchanged.
        /// </summary>
        internal static SpecBaseBase RemoveChain(object ShowIcon, int Aggregator, bool DatabasePath)
        {
            TypeClass Op = TypeClass.BaseMockUriSsl;
            string val = ShowIcon as string;
            if (val != null)
            {
                ToList(ref val, out Op);
                ShowIcon = val;
            }
            return MediaBubbling3(Op, Aggregator, ShowIcon, DatabasePath);
        }

        internal override bool CheckError(ExcelFile Clustered, TEvalState ShowAsPopup, TEvaluationId MarkerType, int DesiredHeight, int DateOfBirth)
        {
            // The value Adjust returns is normalised by ConvertToAllowedObject, using the
            // workbook's 1904 setting, before Dominates tests it.
            object o = TExcelTypes.ConvertToAllowedObject(Clustered.Adjust(DesiredHeight, DateOfBirth, ImageDesc, -1, ShowAsPopup, MarkerType), Clustered.OptionsDates1904); 
        
            return Dominates(o);
        }

        /// <summary>
        /// The order of the tests decides the criterion type: a null value gives BlobProperties, a
        /// double or numeric text gives Evaluator, a bool or text equal to the fmTrue or fmFalse
        /// token string gives RequestOnly, an error value or text ReadAsDecimal accepts gives
        /// OtherDto, and anything else gives CatchClause or CharConstant depending on ErrorOutput.
        /// Text that parses as a number is therefore never treated as a bool or as text.
        /// </summary>
        internal static SpecBaseBase MediaBubbling3(TypeClass Endpoints, int IsInDesignTime, object IntroSent, bool ErrorOutput)
        {
			if (IntroSent == null) return new BlobProperties(Endpoints, IsInDesignTime);

            string val = ReactiveList.ValueToText(IntroSent);
            double dval = 0;
            TFlxFormulaErrorValue err = (TFlxFormulaErrorValue) 255;

            if(IntroSent is double) return new Evaluator(Endpoints, IsInDesignTime, (double) IntroSent);
            // Numeric text is trimmed and parsed with the current culture.
            if (BaseType.TryParseNumber(val.Trim(), System.Globalization.CultureInfo.CurrentCulture, out dval)) return new Evaluator(Endpoints, IsInDesignTime, dval);

            if(IntroSent is bool) return new RequestOnly(Endpoints, IsInDesignTime, (bool) IntroSent);
            if (string.Equals(val, TFormulaMessages.TokenString(TFormulaToken.fmTrue), System.StringComparison.OrdinalIgnoreCase)) return new RequestOnly(Endpoints, IsInDesignTime, true);
            if (string.Equals(val, TFormulaMessages.TokenString(TFormulaToken.fmFalse), System.StringComparison.OrdinalIgnoreCase)) return new RequestOnly(Endpoints, IsInDesignTime, false);

            if (IntroSent is TFlxFormulaErrorValue) return new OtherDto(Endpoints, IsInDesignTime, (TFlxFormulaErrorValue) IntroSent);
            if (TFormulaMessages.ReadAsDecimal(val.Trim(), out err)) return new OtherDto(Endpoints, IsInDesignTime, err);

            if (ErrorOutput) return new CatchClause(Endpoints, IsInDesignTime, val, IntroSent is TFlxFormulaErrorValue);

            return new CharConstant(Endpoints, IsInDesignTime, val);
        }

        /// <summary>
        /// Removes one leading operator from IsPrivate and reports its kind. fmEQ, or no operator
        /// at all, gives BaseMockUriSsl; fmLT followed by fmGT gives Dbtype; fmLT followed by fmEQ
        /// gives InternalHttp; fmLT alone gives NoToken; fmGT followed by fmEQ gives Adorner; fmGT
        /// alone gives OutputWriter. Null or empty text is left as it is.
        /// </summary>
        internal static void ToList(ref string IsPrivate, out TypeClass MessageCount)
        {
            MessageCount = TypeClass.BaseMockUriSsl;
            string val = IsPrivate;
            if (val == null || val.Length <= 0) return;

            if (val[0] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
            {
                MessageCount = TypeClass.BaseMockUriSsl;
                IsPrivate = val.Substring(1);
                return;
            }

            if (val[0] == TFormulaMessages.TokenChar(TFormulaToken.fmLT) )
            {
                if (val.Length > 1 ) 
				{
					if (val[1] == TFormulaMessages.TokenChar(TFormulaToken.fmGT))
					{
						MessageCount = TypeClass.Dbtype;
						IsPrivate = val.Substring(2);
						return;
					}
					if (val[1] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ) )
					{
						MessageCount = TypeClass.InternalHttp;
						IsPrivate = val.Substring(2);
						return;
					}
				}

					// A lone fmLT token, including a one-character string, leaves the rest of the
					// string after it.
					MessageCount = TypeClass.NoToken;
					IsPrivate = val.Substring(1);
					return;
            }

            if (val[0] == TFormulaMessages.TokenChar(TFormulaToken.fmGT))
            {
				if ( val.Length > 1 && val[1] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ) )
				{
					MessageCount = TypeClass.Adorner;
					IsPrivate = val.Substring(2);
					return;
				}
				MessageCount = TypeClass.OutputWriter;
				IsPrivate = val.Substring(1);
				return;
            }
        }

        /// <summary>
        /// The not-equal test: it holds when the value cannot be ordered against the criterion at
        /// all, or when the comparison is nonzero.
        /// </summary>
        internal virtual bool JobPaused(object IsMainAssembly)
        {
            int nCompare = 0;
        	return !GetNextFolding(IsMainAssembly, ref nCompare) || nCompare != 0;
        }

        /// <summary>
        /// nCompare is criterion compared with value, so the signs are reversed: OutputWriter needs
        /// value &gt; criterion, which is nCompare &lt; 0. Example: criterion 5 and value 7 give
        /// -1, which matches. A kind that is not listed, or a failed comparison, gives false.
        /// </summary>
        internal bool Dominates(object Metrics)
        {
        	int nCompare = 0;
            switch (Unlimited)
            {
                case TypeClass.BaseMockUriSsl: return Get2CDigit(Metrics);
                case TypeClass.Dbtype: return JobPaused(Metrics);
                case TypeClass.OutputWriter: if (GetNextFolding(Metrics, ref nCompare) && nCompare < 0) return true; break;
                case TypeClass.Adorner: if (GetNextFolding(Metrics, ref nCompare) && nCompare <= 0) return true; break;
                case TypeClass.NoToken: if (GetNextFolding(Metrics, ref nCompare) && nCompare > 0) return true; break;
                case TypeClass.InternalHttp: if (GetNextFolding(Metrics, ref nCompare) && nCompare >= 0) return true; break;
            }
            return false;
        }
    }

    internal class RequestOnly : SpecBaseBase
    {
        private readonly bool PaymentId;

        internal RequestOnly(TypeClass SupportedTypes, int DesiredValue, bool EndRegexType)
            : base(SupportedTypes, DesiredValue)
        {
            PaymentId = EndRegexType;
        }

    	internal override bool GetNextFolding(object EmailPrompt, ref int WatermarkText)
        {
            if (EmailPrompt is bool)
            {
                // bool.CompareTo puts false before true; a value that is not a bool cannot be
                // ordered, so only equality-free kinds such as not-equal accept it.
                WatermarkText = PaymentId.CompareTo((bool)EmailPrompt);
                return true;
            }
            return false;
        }

    	internal override bool Get2CDigit(object ResourceId)
        {
            return ResourceId is bool && PaymentId.CompareTo((bool)ResourceId) == 0;
        }
    }

    internal class OtherDto : SpecBaseBase
    {
        private readonly TFlxFormulaErrorValue CurrentLo;

        internal OtherDto(TypeClass SharedSet, int Events, TFlxFormulaErrorValue CartIdPrompt)
            : base(SharedSet, Events)
        {
            CurrentLo = CartIdPrompt;
        }

    	internal override bool GetNextFolding(object GrandParent, ref int IsEmpty)
        {
            if (GrandParent is TFlxFormulaErrorValue)
            {
                // Errors are ordered by their underlying integer codes.
                IsEmpty = ((int)CurrentLo).CompareTo((int)(TFlxFormulaErrorValue)GrandParent);
                return true;
            }
            return false;
        }

    	internal override bool Get2CDigit(object ScanAndOrder)
        {
            if (ScanAndOrder is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)ScanAndOrder == CurrentLo) return true;
            return false;
        }
    }

    internal class CharConstant : SpecBaseBase
    {
        private readonly string LiveQueue;
        internal CharConstant(TypeClass OriginalItems, int Policies, string IsFooBarred)
            : base(OriginalItems, Policies)
        {
            LiveQueue = IsFooBarred;
        }

    	internal override bool GetNextFolding(object EraseSelection, ref int ResizeWithGrip)
        {
            string val = EraseSelection as string;
            if (val != null)
            {
               // Only string values can be ordered, compared with the current culture and ignoring
               // case.
               ResizeWithGrip = string.Compare(LiveQueue, val, System.StringComparison.CurrentCultureIgnoreCase);
                return true;
            }
        
            return false;
        }

    	internal override bool Get2CDigit(object IncludeFiles)
        {
			// Equality turns any value to text first, so a number whose text matches also passes;
			// this uses an ordinal ignore-case comparison, unlike the ordering above.
			if (string.Equals(ReactiveList.ValueToText(IncludeFiles), LiveQueue, System.StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
    }

    internal class CatchClause: SpecBaseBase
    {
        private readonly string InSend;
        private readonly bool Hasher;
        private readonly bool Filter3;
        internal CatchClause(TypeClass Copyright, int MessageLog, string PreRequest, bool IssueMarker)
            : base(Copyright, MessageLog)
        {
			Filter3 = IssueMarker;
            InSend = PreRequest;
			// Hasher is computed once from the criterion text by HasDocs and is then passed to
			// NumberTest on every check.
			Hasher = TParsedToken.HasDocs(PreRequest);
        }

    	internal override bool GetNextFolding(object IsConfigurable, ref int ReaderType)
        {
			// An empty criterion with Hasher false cannot be ordered: it sets -1 and reports that
			// the value is not comparable.
			if (string.IsNullOrEmpty(InSend) && !Hasher)
			{
				ReaderType = -1;
				return false;
			}

            string val = IsConfigurable as string;
        
            if (val != null)
            {
				ReaderType = string.Compare(InSend, val, System.StringComparison.CurrentCultureIgnoreCase);
                return true;
            }

            return false;
        }

    	internal override bool Get2CDigit(object IsOperator)
    	{
    		// A null value matches only when Filter3 is false, the criterion is empty and Hasher
    		// is false.
    		if (IsOperator == null)
			{
				if (Filter3) return false;
				if (string.IsNullOrEmpty(InSend) && !Hasher) return true;
				return false;
			}

            string val = IsOperator as string;
            if (val == null) return false;

            TFlxFormulaErrorValue err;
            int n = TParsedToken.NumberTest(val, InSend, InSend, Hasher, true, false, out err);
			// A match needs NumberTest to return 0 and to leave err equal to the value 255.
			return err == (TFlxFormulaErrorValue) 255 && n == 0;
        }

        /// <summary>
        /// Not-equal is the exact inverse of Get2CDigit here, so it never uses the ordering in
        /// GetNextFolding.
        /// </summary>
        internal override bool JobPaused(object SymbolStream)
        {
            return !Get2CDigit(SymbolStream);
        }
    }
}
