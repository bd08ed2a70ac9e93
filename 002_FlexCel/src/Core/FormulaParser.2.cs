/*
 * Defines formula tokens for functions that bind names to values, together with the name, range,
 * cell and value tokens they rely on. A binding function first evaluates argument values into
 * GetCommand pairs and pushes them onto VersionField with NullSafeTrim. It then evaluates its body
 * with those names visible and pops them in a finally block with GetSessionID. ItemDto does not
 * run its body at once; it returns a CachedRequest, which LoggedEndpoint later invokes. Token
 * classes override GetCursorPos for structural comparison and TestNoLock for copying. Layout
 * evaluates a cell through a range from the workbook's GetWhatIfTable.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;

#region ParseTokens
namespace FlexCel.Core
{
    #region SpecialFormulaTokens
    #region Runner

    internal sealed class LoggedEndpoint: TFunctionToken
	{
        #region InitClass
        internal LoggedEndpoint(int TextMarkers, TParsedTokenKind Customer, TFunctionAndCache HandlerType): base(TextMarkers, Customer, HandlerType)
		{
		}
		#endregion
		
        #region ShowNewTab

        #region Calculate

        internal override object Evaluate(TParsedTokenList OutputFiles, TFormulaCellContext CommandScript, TRangeAggregator NamespaceURI, TEvalState JustADecimal, TEvaluationId Checkin)
        {
            // Gives a number error once the VersionField variable count exceeds
            // FlexCelConfig.MaxLambdaRecursion, which bounds how deep nested binding can go.
            if (JustADecimal.VersionField.AllVariables > FlexCelConfig.MaxLambdaRecursion) return TFlxFormulaErrorValue.ErrNum;
            if (FArgCount < 1) return TFlxFormulaErrorValue.ErrNA;

            // One slot per argument except the callee, which is evaluated last.
            GetCommand[] toks = new GetCommand[checked(FArgCount - 1)];

            // Arguments are read from the last slot down. Each is evaluated from a saved position,
            // after which the position is restored and Retrieve steps past it; running out of
            // tokens gives ErrNA.
            for (int i = checked(FArgCount - 2); i >= 0; i = checked(i - 1))
            {
                int readToken = OutputFiles.AssignTest();
                object lm = TParsedToken.GetValidators(OutputFiles.EvaluateNextWith(CommandScript, KeyFrame.GetterRole, JustADecimal, Checkin), true, CommandScript.Dates1904);
                toks[i] = new GetCommand(null, lm);
                OutputFiles.FillProperties(readToken);

                if (!OutputFiles.Retrieve())
                {
                    return TFlxFormulaErrorValue.ErrNA;
                }
            }

            // Recorded so that a push/pop mismatch during the call can be detected below.
            int previuosVariables = JustADecimal.VersionField.AllVariables;

            JustADecimal.VersionField.NullSafeTrim(toks);
            object o;
            try
            {
                TParsedToken lamc = OutputFiles.TypeForward1();
                // Decided before evaluation, so a callee that is not a valid lambda token can be
                // mapped to an error rather than returned as a plain value.
                bool islambc = lamc != null && lamc.ValidState(CommandScript);

                o = OutputFiles.EvaluateNext(CommandScript, JustADecimal, Checkin);

                CachedRequest cachedCC = o as CachedRequest;
                // A CachedRequest is a deferred lambda made by ItemDto.Evaluate; ToPercent runs it
                // with the values pushed above.
                if (cachedCC != null) o = cachedCC.ToPercent(CommandScript, NamespaceURI, JustADecimal, Checkin);
                else if (!islambc && !(o is TFlxFormulaErrorValue))
                {
                    if (lamc is Contributor) o = TFlxFormulaErrorValue.ErrRef;
					else o = TFlxFormulaErrorValue.ErrValue;
                }

            } finally
            {
                // Pops the values pushed by NullSafeTrim even when evaluation throws.
                JustADecimal.VersionField.GetSessionID();
            }

            if (o is TFlxFormulaErrorValue) return o;
            if (previuosVariables != JustADecimal.VersionField.AllVariables) return TFlxFormulaErrorValue.ErrValue;
            return o;
        }


        #endregion

        #region ReadResolution
        internal override object ReadResolution(TParsedTokenList ListStore, TFormulaCellContext Segments, TEvalState MemberName, TEvaluationId Yellow)
        {
            // Uses ContinueType.NextPos as the aggregator and otherwise behaves like Evaluate.
            return Evaluate(ListStore, Segments, ContinueType.NextPos, MemberName, Yellow);
        }
        #endregion


		#endregion
	}

    #endregion

    #region Returns
    /// <summary>
    /// A token carrying two integers that are passed, plus one, to GetWhatIfTable; two instances
    /// compare equal when both integers match.
    /// </summary>
    internal class Layout: TParsedToken
	{
        #region InitClass

        internal int SourceCount;
		internal int SparseKey;

		internal Layout(int Disallow, int PassedModules)
			:base(0)
		{
			SourceCount = Disallow;
			SparseKey = PassedModules;
		}

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.ContentMd5;
            }
        }

        internal override bool GetCursorPos(TParsedToken Hometown)
        {
            if (!base.GetCursorPos(Hometown)) return false;

            Layout tw = Hometown as Layout;
            if (tw == null) return false;

            if (tw.SourceCount != this.SourceCount || tw.SparseKey != this.SparseKey) return false;
            return true;
        }

        #endregion

        #region ShowNewTab

        #region OFFSET
        internal override object Evaluate(TParsedTokenList IterationCount, TFormulaCellContext CommandText, TRangeAggregator HasDefault, TEvalState Int64Value, TEvaluationId RelativeUrl)
        {
			// Works on a copy of the evaluation state, so the values set for this cell's
			// evaluation do not alter the caller's state.
			TEvalState s = Int64Value.GetCheckSum();
			s.Option = checked(CommandText.Emails + 1);
			s.Sealed = checked(CommandText.TestRead + 1);
			s.MinRevision = CommandText.Sheet;

			if (CommandText.Workbook == null) return TFlxFormulaErrorValue.ErrNA;

			TCellAddress setFormula, actRangeCache;
			// The stored integers are zero-based and are passed as one-based values; no table
			// range gives ErrNA.
			TXlsCellRange r = checked(CommandText.Workbook.GetWhatIfTable(CommandText.Sheet, SourceCount + 1, SparseKey + 1, out setFormula, out actRangeCache));
			if (r == null) return TFlxFormulaErrorValue.ErrNA;

			// Each returned address fills its cache with sheet, row and column, or is reset to
			// zeros when absent, so earlier values cannot leak.
			if (setFormula != null)
			{
				s.SharedCache.NameField = CommandText.Sheet;
				s.SharedCache.TypeOperand = setFormula.Restart;
				s.SharedCache.VerFEMinor =  setFormula.TextViewList;
			}
			else
			{
				s.SharedCache.NameField = 0;
				s.SharedCache.TypeOperand = 0;
				s.SharedCache.VerFEMinor = 0;
			}

			if (actRangeCache != null)
			{
				s.Coral.NameField = CommandText.Sheet;
				s.Coral.TypeOperand = actRangeCache.Restart;
				s.Coral.VerFEMinor = actRangeCache.TextViewList;
			}
			else
			{
				s.Coral.NameField = 0;
				s.Coral.TypeOperand = 0;
				s.Coral.VerFEMinor = 0;
			}

			if (r.Top <= 0) return TFlxFormulaErrorValue.ErrRef;

			// Converts the one-based range corner to zero-based coordinates for the Adjust calls.
			int newRow = checked(r.Top - 1);
			int newCol = checked(r.Left - 1);

			int w;
			int z;
			// When Rebase is true, the column comes from the context's own column and no extra
			// value is taken; otherwise the column is the range's left edge and AttemptResolve
			// gets the value at that row in the current column.
			if (s.SharedCache.Rebase())
			{
				z = checked(CommandText.TestRead + 1);
				s.AttemptResolve = null;
			}
			else
			{
				z = newCol;
				s.AttemptResolve = CommandText.Workbook.Adjust(CommandText.Sheet, newRow, checked(CommandText.TestRead + 1), -1, Int64Value, RelativeUrl);
			}

			// The same choice for the row: either the context row, or the range's top row with
			// Textview taken from the current row at the range's column.
			if (s.Coral.Rebase())
			{
				w = checked(CommandText.Emails + 1);
				s.Textview = null;
			}
			else
			{
				w = newRow;
				s.Textview = CommandText.Workbook.Adjust(CommandText.Sheet, checked(CommandText.Emails + 1), newCol, -1, Int64Value, RelativeUrl);
			}

			// The final read uses the copied state s, so the two cached values and addresses
			// travel with this evaluation.
			return CommandText.Workbook.Adjust(CommandText.Sheet, w, z, -1, s, RelativeUrl);
        }
        #endregion

		#endregion
    }

    internal class SparkleDelay : Keyword
    {
        #region InitClass

        /// <summary>
        /// Only the AclMetaRead instance exists; with no state to copy, TestNoLock can return it
        /// unchanged.
        /// </summary>
        private SparkleDelay()
            : base(0)
        {
        }

        internal static readonly SparkleDelay AclMetaRead = new SparkleDelay();

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.LayoutEnglish;
            }
        }
        internal override TParsedToken TestNoLock()
        {
            return this;
        }

        #endregion


    }

	#endregion
    #endregion

    #region SpreadsheetGearTokens

    #region Functions
    internal struct StreamMetadata
	{
		internal int Network;
		internal int Parms;
		internal int Blogger;
        internal int NewBsonInt64;
        /// <summary>
        /// Boxes this struct and returns a member-by-member copy of its four integers.
        /// </summary>
        internal StreamMetadata ParseVersion()
		{
			return (StreamMetadata)MemberwiseClone();
		}
	}
    #endregion


    #region Returns
    #region InitChart

    internal class WhenStep : Keyword
    {
        #region InitClass

        private TParsedTokenKind IsInChar;
        internal int AzureSettings;

        internal WhenStep(TParsedTokenKind DeviceInfo, int Member5)
            : base(0)
        {
            IsInChar = DeviceInfo;
            AzureSettings = Member5;
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return IsInChar;
            }
        }

        /// <summary>
        /// Changes the kind of this instance in place and returns the same object, not a copy.
        /// </summary>
        internal override TParsedToken ForController(TParsedTokenKind NewRangeStart, TTokenCache OAuthVersion)
        {
            IsInChar = NewRangeStart;
            return this;
        }
        internal override bool GetCursorPos(TParsedToken Iterator)
        {
            if (!base.GetCursorPos(Iterator)) return false;

            WhenStep caf = Iterator as WhenStep;
            if (caf == null) return false;

            // Two instances are equal only when both the kind and AzureSettings match.
            if (caf.IsInChar != IsInChar || AzureSettings != caf.AzureSettings) return false;
            return true;
        }

        #endregion

    }

    internal class CreateBundles: WhenStep
    {
		#region InitClass

        internal StreamMetadata[] HexChars;

        internal CreateBundles(TParsedTokenKind MaximumValue, StreamMetadata[] CurrentKey, int DecimalRange)
			:base(MaximumValue, DecimalRange)
		{
            HexChars = CurrentKey;
		}

        internal override TParsedToken TestNoLock()
        {
            CreateBundles cfamh = (CreateBundles)MemberwiseClone();
            // The array is cloned so the copy and the original can change their entries
            // independently; the struct elements are copied by value.
            cfamh.HexChars = (StreamMetadata[])HexChars.Clone();
            return cfamh;
        }

        internal override bool GetCursorPos(TParsedToken TypeRequested)
        {
            if (!base.GetCursorPos(TypeRequested)) return false;

            CreateBundles casc = TypeRequested as CreateBundles;
            if (casc == null) return false;

            // Beyond the base checks, only the array lengths are compared; element values are not.
            if (casc.HexChars.Length != HexChars.Length) return false;
            return true;
        }

		#endregion
    }

	#endregion

    #region Range
    internal class Memento: StringSeq
	{
		#region InitClass

        internal readonly bool BlockWriter;
        internal readonly Ruleset IsSubscribed;
        internal readonly int Response;

		internal Memento(Ruleset ViewModelType, int Constraint, bool OpenMethods)
            :base(0)
		{
            IsSubscribed = ViewModelType;
            Response = Constraint;
            BlockWriter = OpenMethods;
		}

        internal override bool GetCursorPos(TParsedToken Shield)
        {
            if (!base.GetCursorPos(Shield)) return false;

            Memento aen = Shield as Memento;
            if (aen == null) return false;

            // All three readonly fields must match. As none can change, TestNoLock returns this
            // same instance.
            if (aen.BlockWriter != BlockWriter || aen.Response != Response || aen.IsSubscribed != IsSubscribed) return false;
            return true;
        }

        internal override TParsedToken TestNoLock()
        {
            return this;
        }

        #endregion
	}

    internal class Pipelines: StringSeq
    {
        #region InitClass

        internal int TestExpr;

        internal Pipelines(int RequestDate)
            : base(0)
        {
            TestExpr = RequestDate;
        }

        internal override bool GetCursorPos(TParsedToken Following)
        {
            if (!base.GetCursorPos(Following)) return false;

            Pipelines an = Following as Pipelines;
            if (an == null) return false;

            if (an.TestExpr != TestExpr) return false;
            return true;
        }


        #endregion
    }

    internal class CapturedKind: Pipelines
    {
        internal CapturedKind(int Shared)
            :base(Shared)
        {
        }
    }
    #endregion

    #region Cells

    internal class MockSmtpClient: StringSeq
    {
		#region InitClass

		internal int[] STXBUFFER;

		internal MockSmtpClient(int[] CurrentPage)
            :base(0)
		{
			STXBUFFER = CurrentPage;
		}

        internal override bool GetCursorPos(TParsedToken Authors)
        {
            if (!base.GetCursorPos(Authors)) return false;

            MockSmtpClient ri = Authors as MockSmtpClient;
            if (ri == null) return false;

			// Two null arrays are equal. A null array never equals a non-null one; otherwise
			// lengths must match and then each element in order.
			if (ri.STXBUFFER == null) return STXBUFFER == null;
			if (STXBUFFER == null) return false;

			if (STXBUFFER.Length != ri.STXBUFFER.Length) return false;
			for (int i = 0; i < STXBUFFER.Length; i = checked(i + 1))
			{
				if (STXBUFFER[i] != ri.STXBUFFER[i]) return false;
			}

            return true;
        }

		#endregion
	}
	#endregion

    #region Util

    internal sealed class SpecificItem : Invert
    {
        #region InitClass
        /// <summary>
        /// Holds the value this token evaluates to; Evaluate passes it to ShouldContain and
        /// ReadResolution to TestDownload.
        /// </summary>
        [Alias("TFormulaValue")]
        private readonly object LockWaitMsecs;

        internal SpecificItem(string NullableDouble, object IsVector)
            : base(NullableDouble)
        {
            LockWaitMsecs = IsVector;
        }
        #endregion

        #region EditMenuUpdated

        #region Calculate

        internal override object Evaluate(TParsedTokenList NaughtyStuff, TFormulaCellContext IsExplicit, TRangeAggregator BookingPlace, TEvalState Conditions, TEvaluationId SpecialFolders)
        {
            return ShouldContain(IsExplicit, BookingPlace, Conditions, SpecialFolders, LockWaitMsecs);
        }

        #endregion

        #region ReadResolution
        internal override object ReadResolution(TParsedTokenList Hierarchical, TFormulaCellContext Wanted, TEvalState MainModule, TEvaluationId AddressLine1)
        {
            return TestDownload(Wanted, LockWaitMsecs);
        }
        #endregion

        #endregion

        #region HandleCacheErrors

        internal override bool GetCursorPos(TParsedToken NavigatePage)
        {
            if (!base.GetCursorPos(NavigatePage)) return false;

            SpecificItem caf = NavigatePage as SpecificItem;
            if (caf == null) return false;

            // Uses object equality, so boxed values match only when they are the same instance.
            return caf.LockWaitMsecs == LockWaitMsecs;
        }

        internal override TParsedTokenKind CommandNames
        {
            get { return TParsedTokenKind.BlockIdPrefix; }
        }

        internal override TParsedTokenKind AssemblyList
        {
            get { return TParsedTokenKind.BlockIdPrefix; }
        }

        internal override TParsedToken TestNoLock()
        {
            // The copy shares the same value object and takes the name from GenericMi.
            return new SpecificItem(GenericMi, LockWaitMsecs);
        }



        #endregion
    }

    #endregion

    #region Names


    internal sealed class MediumNode : TParsedToken
    {

        #region InitNames

        /// <summary>
        /// The name this token stands for; Evaluate returns it as the token's value.
        /// </summary>
        private readonly string QuotedRegEx;
        private readonly bool Thistype;

        internal MediumNode(string OnSerialized, bool IsUnique)
            : base(0)
        {
            QuotedRegEx = OnSerialized;
            Thistype = IsUnique;
        }

        internal string IsConfigurable
        {
            get { return QuotedRegEx; }
        }

        internal bool ControllerType
        {
            get { return Thistype; }
        }

        #endregion


        #region EditMenuUpdated

        #region Calculate

        internal override object Evaluate(TParsedTokenList DbTransaction, TFormulaCellContext OriginalXri, TRangeAggregator Priority, TEvalState IsPInvokeImpl, TEvaluationId Asserts)
        {
            return QuotedRegEx;
        }

        #endregion



        #endregion

        #region ShowNewTab

		#region InjectXML

        internal override TParsedTokenKind TokenKind
        {
            get { return TParsedTokenKind.NodeSize; }
        }

        internal override TParsedTokenKind CommandNames
        {
            get { return TParsedTokenKind.Constrained; }
        }

        internal override TParsedTokenKind AssemblyList
        {
            get { return TParsedTokenKind.Constrained; }
        }

        internal override TParsedToken TestNoLock()
        {
            return new MediumNode(IsConfigurable, ControllerType);
        }

		#endregion

        /// <summary>
        /// Formats the name: with DataType set, the result is "_xlop." plus the name when
        /// ControllerType is true and "_xlpm." plus the name otherwise; without it, a name "x" is
        /// written "[x]" only when ControllerType and NIndexesWas are both true, otherwise "x".
        /// </summary>
        public string CreateHost(bool DataType, bool NIndexesWas)
        {
            if (DataType)
            {
                if (ControllerType)
                {
                    return "_xlop." + IsConfigurable;
                }
                else
                {
                    return "_xlpm." + IsConfigurable;
                }
            }
            else
            {
                if (ControllerType && NIndexesWas)
                {
                    return "[" + IsConfigurable + "]";
                }
                else
                {
                    return IsConfigurable;
                }
            }
        }


        #endregion



        #region HandleCacheErrors

        internal override bool GetCursorPos(TParsedToken Package)
        {
            if (!base.GetCursorPos(Package)) return false;

            MediumNode ssa = Package as MediumNode;
            if (ssa == null) return false;

            return ssa.IsConfigurable == IsConfigurable && ssa.ControllerType == ControllerType;
        }
        #endregion
    }
	#endregion

	#region HSSFTokens

	#region SortMode
	internal class ItemDto: TFunctionToken
	{
		#region InitClass
		/// <summary>
		/// Returned by PostEvents to mean success; it is kept apart from the error values that
		/// method returns.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal ItemDto(int StrokeShape, TParsedTokenKind LBraceToken, TFunctionAndCache Exclude)
			:base(StrokeShape, LBraceToken, Exclude)
		{
		}
		#endregion

		#region ShowNewTab
		#region Calculate

        internal override object Evaluate(TParsedTokenList OperatorType, TFormulaCellContext AverageRating, TRangeAggregator InStandbyMode, TEvalState HasRootClass, TEvaluationId ProxyFormat)
        {
            // Skips one token and returns a CachedRequest starting there, so the body runs later
            // when a caller invokes the request rather than now.
            int t = checked(OperatorType.AssignTest() + 1);
            OperatorType.FillProperties(t);
            if (!OperatorType.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            return new CachedRequest(OperatorType, t, HasRootClass.VersionField);
        }

		internal TFlxFormulaErrorValue PostEvents(TParsedTokenList TextVersion, TFormulaCellContext DummyProp, TRangeAggregator HomePath, TEvalState HandleSize, TEvaluationId AutoHideDelay)
		{
			// The token position is saved and restored in the finally block, so callers see the
			// list unchanged whatever path returns.
			int tok = TextVersion.AssignTest();

			try
			{
				// With no values pushed onto VersionField there is nothing to bind, so a
				// calculation error is returned.
				if (HandleSize.VersionField.AllVariables == 0)
				{
					return TFlxFormulaErrorValue.ErrCalc;
				}

				int count = HandleSize.VersionField.CreateSettings();
				if (count > checked(Selector - 1))
				{
					//If count == Count, the array is complete, and we don't have missing parameters to calculate.
					//If count < Count, some arguments are omitted, and we may need to do some calculations later on, to complete them.
					return TFlxFormulaErrorValue.ErrValue;
				}

				// Steps over one token before the parameter-name tokens are read.
				TextVersion.TestOneInt64();

				MediumNode[] fall = new MediumNode[checked(Selector - 1)];
				int totalReal = 0;

				// Reads Selector - 1 name tokens from the last slot down; any token that is not a
				// MediumNode gives ErrNA.
				for (int i = checked(Selector - 2); i >= 0; i = checked(i - 1))
				{
					MediumNode fi = TextVersion.DispatchRead() as MediumNode;
					if (fi == null)
					{
						return TFlxFormulaErrorValue.ErrNA;
					}
					fall[i] = fi;
					if (fi.ControllerType) totalReal = checked(totalReal + 1);
				}

				// Passed values plus names flagged by ControllerType must reach the parameter
				// count: with 3 parameters, 1 value and 2 flagged names pass, but 1 value and 1
				// flagged name give ErrValue.
				if (checked(HandleSize.VersionField.CreateSettings() + totalReal < Selector - 1))
				{
					return TFlxFormulaErrorValue.ErrValue;
				}

				for (int i = 0; i < fall.Length; i = checked(i + 1))
				{
					// Binds each name to its position in order, with its flag, once all checks
					// have passed.
					HandleSize.VersionField.IsSwitchMode(i, fall[i].IsConfigurable, fall[i].ControllerType);
				}
			}
			finally
			{
				TextVersion.FillProperties(tok);
			}
			return NoError;
		}

        internal object Difference(TParsedTokenList MisfireTime, TFormulaCellContext SpaRoom15, TRangeAggregator EqualsSign, TEvalState ViewFactory, TEvaluationId NegativeOne)
        {
            TFlxFormulaErrorValue fev = PostEvents(MisfireTime, SpaRoom15, EqualsSign, ViewFactory, NegativeOne);
            if (fev != NoError) return fev;

            // The body runs on a copy of the context with CurrentSearch set, leaving the caller's
            // context unchanged.
            TFormulaCellContext nhnc = SpaRoom15.XorOperator();
            nhnc.CurrentSearch = true;

            return MisfireTime.EvaluateNext(nhnc, ViewFactory, NegativeOne);
        }


        public TParsedToken[] NotEmpty(TParsedTokenList Address2, DomRegion MatchCase)
        {
			// Case-insensitive, so parameter names differing only in case count as one.
			HashSet<string> missingNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int tok = Address2.AssignTest();
			Address2.TestOneInt64();

            for (int i = checked(Selector - 2); i >= 0; i = checked(i - 1))
            {
                MediumNode ssa = Address2.DispatchRead() as MediumNode;
                if (ssa == null)
                {
                    // A non-name token ends the scan and returns an empty array; in that case the
                    // position is not restored to tok.
                    return Combinator.SetItemsSource<TParsedToken>();
                }

                missingNames.Add(ssa.IsConfigurable);
            }

            int l = Address2.AssignTest();
            Address2.FillProperties(tok);

            // Copies the tokens from l to tok inclusive: with tok = 10 and l = 4 this gives 7
            // tokens, from index 4 to 10.
            TParsedToken[] ret = new TParsedToken[checked(tok - l + 1)];
            for (int i = l; i < checked(tok + 1); i = checked(i + 1))
            {
                TParsedToken byt = Address2.GetMembers(i);
                WhereQualifier nq = byt as WhereQualifier;
                if (nq != null)
                {
                    // Tokens of this type are rewritten with the collected names and MatchCase;
                    // all others are copied with TestNoLock.
                    ret[checked(i - l)] = nq.Transform(missingNames, MatchCase);
                }
                else
                {
                    ret[checked(i - l)] = (TParsedToken)byt.TestNoLock();
                }
            }
            return ret;
        }
		#endregion
		#endregion
	}
	#endregion

	#region Sheets

    internal class LogHost : TFunctionToken
    {
        #region InitClass
        internal LogHost(int ExceptionCode, TParsedTokenKind OldState, TFunctionAndCache AsBsonSymbol)
            : base(ExceptionCode, OldState, AsBsonSymbol)
        {
        }
        #endregion

        #region XmlTable
        #region Calculate


        internal override object Evaluate(TParsedTokenList Reduce, TFormulaCellContext BeginRegexType, TRangeAggregator StartLocation, TEvalState IsUserDefined, TEvaluationId MaxServerCount)
        {
            // Walks back from the current position, saving where each of the Selector arguments
            // starts; tokens[0] is the argument nearest the current position.
            int[] tokens = new int[Selector];
            for (int i = 0; i < tokens.Length; i = checked(i + 1))
            {
                tokens[i] = Reduce.AssignTest();
                Reduce.TestOneInt64();
            }

            int lm = Reduce.AssignTest();

            // Arguments other than tokens[0] form name/value pairs. With Selector = 5 there are 2
            // pairs: tokens[4] and tokens[3] fill toks[1], tokens[2] and tokens[1] fill toks[0],
            // and tokens[0] is evaluated last.
            GetCommand[] toks = new GetCommand[checked((Selector - 1) / 2)];
            // Pushed before the loop fills it; the finally block pops it on every exit, including
            // the error return.
            IsUserDefined.VersionField.NullSafeTrim(toks);
            try
            {
                int tok2 = unchecked(tokens.Length) - 1;
                for (int i = unchecked(toks.Length) - 1; i >= 0; i = checked(i - 1))
                {
                    Reduce.FillProperties(tokens[tok2]);
                    tok2 = checked(tok2 - 1);

                    string ch2 = Reduce.EvaluateNext(BeginRegexType, IsUserDefined, MaxServerCount) as string;
                    // A missing or empty name gives ErrNA. The position is first moved past all
                    // the arguments so the token list stays consistent.
                    if (string.IsNullOrEmpty(ch2)) { Reduce.FillProperties(lm); return TFlxFormulaErrorValue.ErrNA; }

                    Reduce.FillProperties(tokens[tok2]);
                    tok2 = checked(tok2 - 1);
                    object lm2 = TParsedToken.GetValidators(Reduce.EvaluateNextWith(BeginRegexType, KeyFrame.GetterRole, IsUserDefined, MaxServerCount), true, BeginRegexType.Dates1904);
                    toks[i] = new GetCommand(ch2, lm2);
                }

                // With the pairs in place, evaluates the argument at tokens[0] on a copied context
                // with CurrentSearch set.
                Reduce.FillProperties(tokens[0]);
                TFormulaCellContext nhnc = BeginRegexType.XorOperator();
                nhnc.CurrentSearch = true;

                object o = Reduce.EvaluateNext(nhnc, IsUserDefined, MaxServerCount);
                // Leaves the position after all arguments, where the caller expects to continue.
                Reduce.FillProperties(lm);
                return o;

            } finally
            {
                IsUserDefined.VersionField.GetSessionID();
            }
        }



        #endregion
        #endregion
    }
	#endregion

    #endregion

    #endregion

    #endregion

}
#endregion
