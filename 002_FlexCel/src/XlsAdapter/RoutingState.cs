/*
 * Holds one conditional-format rule in a form the adapter can store, copy, adjust and evaluate:
 * its kind, priority, stop flag, an index into a shared table of format blocks, its parsed
 * formulas, and the kind-specific definitions for color scales, data bars and icon sets.
 * ReadAsText builds an instance from a public TConditionalFormatRule, registering its format
 * through EnumDiff, and DeleteIndices rebuilds a public rule, reading the format back through
 * IsInSection. Before cells are evaluated, GetRegion must run for the kinds DeleteEmail reports as
 * true, because it fills the threshold, average and duplicate set that RunBottles then reads for
 * each cell. Delete6, CanCutOrCopy and TestMapRegex compute the color-scale fill, data-bar
 * geometry and icon for one cell, while RenderLink, HasModifierKey, BoxIfNeeded, ContainsSingle
 * and RefreshPad reach every formula the rule owns, including the thresholds held inside its
 * definitions.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using C = FlexCel.Core.ConvCast;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Ordered by Th32ModuleID alone through CompareTo, so sorting a collection of these puts the
	/// rules in the order of the Priority values ReadAsText copied in.
	/// </summary>
	internal class RoutingState: IComparable<RoutingState> 
	{
		/// <summary>
		/// The rule kind; every switch in the class branches on it, and each constructor chain
		/// stores it first.
		/// </summary>
		public TConditionalFormatKind MaxLength;
	    #region Cf Rule fields

		/// <summary>
		/// A negative value means no format block at all: ReadAsText passes -1 for color scales,
		/// data bars and icon sets, and IsInSection, ReadCustomMods and ReadCallSite all treat a
		/// negative index as nothing to apply.
		/// </summary>
		public int BlockType; //index in font, border, fill, numformat arrays
		/// <summary>
		/// Filled from the rule's Priority in ReadAsText, handed back to every rule constructor in
		/// DeleteIndices, and the only key CompareTo looks at.
		/// </summary>
		public int Th32ModuleID; //Priority
        /// <summary>
        /// Passed back as the stop flag for the standard-format kinds in DeleteIndices; the color
        /// scale, data bar and icon set constructors there do not receive it.
        /// </summary>
        public bool OldState; //StopIfTrue

        //expression
        public TimerData LeftButton;
        /// <summary>
        /// Second parsed formula; only the constructor that takes two formula strings sets it, and
        /// CellIs is the one kind that supplies a non-empty second string, so for the other kinds
        /// it stays null.
        /// </summary>
        public TimerData WhenToKill;
        /// <summary>
        /// Set to the string given to the base constructor; ReadAsText always passes an empty
        /// string here.
        /// </summary>
        internal string NextInAEL;

        //CellIs
		public TConditionType VnodeState;

        //ColorScale & Data bar
        public SetDelegate V10aVersion;
        /// <summary>
        /// Icon-set definition; its NewPosition record lists the thresholds that AssertData walks
        /// from the top down.
        /// </summary>
        public BlockingQueue CancelButton;
        /// <summary>
        /// Color-scale definition; its Captured.DbgStart thresholds and Captured.ResponseStream
        /// colors are read together by Delete6 and ValidateArray.
        /// </summary>
        public MyBitVector MdFamily; 

        //TopN
        public bool KeysPerIndex; //Bottom
        public bool GroupCommon; //Percent
        /// <summary>
        /// Either a count or a percentage of the values, depending on GroupCommon; GetRegion turns
        /// it into the QueueMonitor threshold.
        /// </summary>
        public int IndentStack;
        /// <summary>
        /// Threshold value picked by GetRegion for TopN; MultipleLet compares each cell against it,
        /// so it is zero until GetRegion has run.
        /// </summary>
        private double QueueMonitor;

        //UniqueValues/DuplicateValues
        [Borrower]
		private HashSet<TextView> FaultBlock; //used to speed up unique values.

        //TimePeriod
        public FlexCel.Core.TTimePeriod QueueNotEmpty;

        //Aboveaverage
        public bool MODIFIER;
        /// <summary>
        /// When true, a cell equal to the bound still matches in IsNumeric, even with no standard
        /// deviations requested.
        /// </summary>
        public bool NullableOfT;
        /// <summary>
        /// Number of standard deviations added to or taken from the average in IsNumeric; zero with
        /// NullableOfT false means a plain strict comparison with the average.
        /// </summary>
        public int Milestone;
        /// <summary>
        /// True only when GetRegion saw at least one value; IsNumeric returns false for every cell
        /// while it is false, so AboveAverage never matches before GetRegion.
        /// </summary>
        private bool ExecuteId;
        /// <summary>
        /// Average computed by GetRegion as sum divided by count, or zero when there was nothing to
        /// average.
        /// </summary>
        private double OldBinary;
        /// <summary>
        /// Standard deviation handed in by GetRegion, multiplied by Milestone in IsNumeric.
        /// </summary>
        private double LuisGeneral;
        #endregion

        /// <summary>
        /// Starts false and is only ever raised: each IsCorEval call gets it by ref and sets it
        /// when GoodDest.WriteOpCode flags the parsed formula, so one flagged formula is enough.
        /// TranslateAny returns true as soon as it is set.
        /// </summary>
        private readonly bool AllMappers;
        /// <summary>
        /// Cast from a number outside the named error values and used as the marker for "no error":
        /// CreateWriter and GetImageSource compare the error output of cell reads and comparisons
        /// against it.
        /// </summary>
        private const TFlxFormulaErrorValue NoErrorValue = (TFlxFormulaErrorValue)255;

        /// <summary>
        /// Base constructor that every other constructor chains to; it sets only the fields common
        /// to all kinds and leaves formulas and definitions null.
        /// </summary>
        public RoutingState(TConditionalFormatKind AuthorizeLabel, string  PropertyMaps, int ComboBox, int HasBeenStopped, bool NumberOfYields)
		{
			MaxLength = AuthorizeLabel;
            this.NextInAEL = PropertyMaps;
			BlockType = ComboBox;
            this.Th32ModuleID = HasBeenStopped;
            this.OldState = NumberOfYields;
		}

        /// <summary>
        /// Parses two formula strings with the same offsets and formula flag; a null or empty
        /// string leaves that formula null because IsCorEval returns null for it.
        /// </summary>
        public RoutingState(ExcelFile Altitude, TConditionalFormatKind UserQuestion, string  MarkerBrush, int Timezone, int QuoteName, bool WindowIsOpen,
            string RemoveMethod, string GrandChildInt, int IsEditable, int LeaseDuration, bool ServiceManager): 
            this(UserQuestion, MarkerBrush, Timezone, QuoteName, WindowIsOpen)
		{
            // Passing the readonly AllMappers by ref is allowed only inside a constructor, which
            // is why all formula parsing that can raise the flag happens here.
            this.LeftButton = IsCorEval(Altitude, RemoveMethod, IsEditable, LeaseDuration, ServiceManager, ref AllMappers);
			this.WhenToKill = IsCorEval(Altitude, GrandChildInt, IsEditable, LeaseDuration, ServiceManager, ref AllMappers);
        }

        /// <summary>
        /// CellIs constructor: chains to the two-formula constructor with the two formula texts and
        /// then stores the comparison operator that BehaviorFor switches on.
        /// </summary>
        public RoutingState(ExcelFile TokenAccessKey, TConditionalFormatKind AutoPostBack, string  ZoomIn, int AdditionalInfo, int StreamRevision, bool TableMappings,
            TConditionType PointerAddress, string  CastTypeToken, string  ActiveElements, int Mapping, int Instructions, bool PrimaryKeySql):
            this(TokenAccessKey, AutoPostBack, ZoomIn, AdditionalInfo, StreamRevision, TableMappings, CastTypeToken, ActiveElements, Mapping, Instructions, PrimaryKeySql)
        {
            VnodeState = PointerAddress;
        }

        /// <summary>
        /// ColorScale constructor: one formula plus the color-scale definition, which may be null
        /// when the public rule had no format definition.
        /// </summary>
        public RoutingState(ExcelFile RequestGender, TConditionalFormatKind Updates, string  OpenId, int SensorId, int InputHint, bool MojeIme,
            string HttpsRequired, MyBitVector RequestOptions, int IsFamily, int UpdateMillis, bool BottomFrames): 
            this(Updates, OpenId, SensorId, InputHint, MojeIme)
        {
            this.LeftButton = IsCorEval(RequestGender, HttpsRequired, IsFamily, UpdateMillis, BottomFrames, ref AllMappers);
            MdFamily = RequestOptions;
        }

        /// <summary>
        /// DataBar constructor: one formula plus the data-bar definition, which may be null for the
        /// same reason.
        /// </summary>
        public RoutingState(ExcelFile ListingContext, TConditionalFormatKind Dropped, string  MinLevel, int AppSecret, int SourceVersion, bool SubtypeId, 
            string PaintBrushes, SetDelegate CanEvaluate, int PreviousChar, int SelectionLayer, bool LinkedId): 
            this(Dropped, MinLevel, AppSecret, SourceVersion, SubtypeId)
        {
            this.LeftButton = IsCorEval(ListingContext, PaintBrushes, PreviousChar, SelectionLayer, LinkedId, ref AllMappers);
            V10aVersion = CanEvaluate;
        }

        /// <summary>
        /// IconSet constructor: one formula plus the icon-set definition, possibly null.
        /// </summary>
        public RoutingState(ExcelFile EndTimeUtc, TConditionalFormatKind AsBsonDateTime, string  Religion, int FilterChain, int ServerUrl, bool ValueOne, 
            string SizeOfToken, BlockingQueue MainRuleSet, int IsCount, int IsRecurContext, bool CacheFilename):
            this(AsBsonDateTime, Religion, FilterChain, ServerUrl, ValueOne)
        {
            this.LeftButton = IsCorEval(EndTimeUtc, SizeOfToken, IsCount, IsRecurContext, CacheFilename, ref AllMappers);
            CancelButton = MainRuleSet;
        }

        /// <summary>
        /// TopN constructor: no formulas, only the rank, the bottom flag and the percent flag.
        /// </summary>
        public RoutingState(TConditionalFormatKind FetchResponse, string  Downloadurl, int IpAddress, int IndentXml, bool ExitToken, 
            int Surrounding, bool SmartInterior, bool ThreadLocks): this(FetchResponse,Downloadurl,IpAddress, IndentXml, ExitToken)
        {
            IndentStack = Surrounding;
            KeysPerIndex = SmartInterior;
            GroupCommon = ThreadLocks;
        }

        /// <summary>
        /// Text-rule constructor; CompleteCalled decides whether the text is kept as a literal or
        /// parsed as a formula.
        /// </summary>
        public RoutingState(ExcelFile SymMethod, TConditionalFormatKind ValueDouble, string  OperationId, int ContextInfo, int TaskQueue, bool CurrentIndent,
            string DeleteAllTasks, int IsAtLineBegin, int BaseType, bool SQLite, bool CompleteCalled): this(ValueDouble,OperationId, ContextInfo, TaskQueue, CurrentIndent)
        {
            // A literal text is wrapped as a one-member TimerData holding a PauseSession instead
            // of being parsed, which is the shape CtorNullSigner and TranslateAny later test for
            // (one member whose IsEverAssigned is Hresult.FileIsDirty) before reading the text
            // back through TestInt32.
            if (CompleteCalled)
            {
                this.LeftButton = new TimerData(new ConvCast[] { new PauseSession(DeleteAllTasks, DeleteAllTasks, true) });
            }
            else
            {
                this.LeftButton = IsCorEval(SymMethod, DeleteAllTasks, IsAtLineBegin, BaseType, SQLite, ref AllMappers);
            }
        }

        /// <summary>
        /// TimePeriod constructor: no formulas, only the period that ExitWriteLock switches on.
        /// </summary>
        public RoutingState(TConditionalFormatKind DBProvider, string  DeliveryDate, int Drawable, int IsGeneral, bool BaseAddTask, FlexCel.Core.TTimePeriod PreviousPath):
            this(DBProvider,DeliveryDate,Drawable, IsGeneral, BaseAddTask) 
        {
            QueueNotEmpty = PreviousPath;
        }

        /// <summary>
        /// AboveAverage constructor: the below flag, the include-average flag and the standard
        /// deviation count; the average itself comes later from GetRegion.
        /// </summary>
        public RoutingState(TConditionalFormatKind AllModes, string  Int32N, int SpecialFolders, int SummaryEvents, bool MoveLayerUp, 
            bool LoginRequired, bool MovedItems, int SkipDbVerify): this(AllModes,Int32N,SpecialFolders, SummaryEvents, MoveLayerUp)
        {
            MODIFIER = LoginRequired;
            NullableOfT = MovedItems;
            Milestone = SkipDbVerify;
        }


		/// <summary>
		/// Converts a public rule into this internal form, one case per kind. Kinds with a standard
		/// format get their BlockType from EnumDiff, which registers the format in AfterRequest;
		/// scale-like kinds store -1 and instead build their own definition object, or null when
		/// FormatDef is null. All formulas are parsed with zero offsets.
		/// </summary>
		public static RoutingState ReadAsText(TConditionalFormatRule UsingStatement, ExcelFile AcceptWildcard, TCustomTableStyleData AfterRequest)
		{
			switch (UsingStatement.Kind)
			{
				case TConditionalFormatKind.Expression:
					TConditionalExpressionRule transRule = (TConditionalExpressionRule)UsingStatement;
					// Expression passes an empty second formula string, so WhenToKill ends up null
					// and only LeftButton is parsed.
					return new RoutingState(AcceptWildcard, UsingStatement.Kind, "", RoutingState.EnumDiff(transRule.FormatDef, AfterRequest) , UsingStatement.Priority, UsingStatement.StopIfTrue, transRule.Formula,
                        "", 0, 0, false);
				case TConditionalFormatKind.CellIs:
					TConditionalCellIsRule ccf = (TConditionalCellIsRule)UsingStatement;
					return new RoutingState(AcceptWildcard, UsingStatement.Kind, "", RoutingState.EnumDiff(ccf.FormatDef, AfterRequest) , UsingStatement.Priority, UsingStatement.StopIfTrue, ccf.ConditionType, ccf.Formula1, ccf.Formula2, 0, 0, false);
				case TConditionalFormatKind.ColorScale:
					TConditionalColorScaleRule csr = (TConditionalColorScaleRule)UsingStatement;
                    // The definition is built against the workbook so its thresholds can be parsed
                    // there; a missing FormatDef leaves the field null rather than failing here.
                    MyBitVector csMinMax = csr.FormatDef == null ? null : MyBitVector.FindEvents(AcceptWildcard, csr.FormatDef);
                    return new RoutingState(AcceptWildcard, UsingStatement.Kind, "", -1, UsingStatement.Priority, UsingStatement.StopIfTrue, csr.Formula, csMinMax, 0, 0, false);
				case TConditionalFormatKind.DataBar:
					TConditionalDataBarRule dbr = (TConditionalDataBarRule)UsingStatement;
                    SetDelegate dataBar = dbr.FormatDef == null ? null : SetDelegate.ProcessDocker(AcceptWildcard, dbr.FormatDef);
					return new RoutingState(AcceptWildcard, UsingStatement.Kind,  "", -1, UsingStatement.Priority, UsingStatement.StopIfTrue, dbr.Formula, dataBar , 0, 0, false);
				case TConditionalFormatKind.IconSet:
					TConditionalIconSetRule isr = (TConditionalIconSetRule)UsingStatement;
					BlockingQueue icons = isr.FormatDef == null ? null: BlockingQueue.GetLogoutUrl(AcceptWildcard, isr.FormatDef);
					return new RoutingState(AcceptWildcard, UsingStatement.Kind, "", -1, UsingStatement.Priority, UsingStatement.StopIfTrue, isr.Formula, icons, 0, 0, false);

				case TConditionalFormatKind.TopN:
					TConditionalTopNRule tnr = (TConditionalTopNRule)UsingStatement;
					// TopN, UniqueValues, DuplicateValues, the blank and error kinds, TimePeriod
					// and AboveAverage use constructors without a workbook because they carry no
					// formula to parse.
					return new RoutingState(UsingStatement.Kind, "", RoutingState.EnumDiff(tnr.FormatDef, AfterRequest) , UsingStatement.Priority, UsingStatement.StopIfTrue, tnr.Rank, tnr.IsBottom, tnr.IsPercent);

				case TConditionalFormatKind.UniqueValues:
				case TConditionalFormatKind.DuplicateValues:
					TConditionalFormatStandardDefRule rule = (TConditionalFormatStandardDefRule)UsingStatement;
					return new RoutingState(UsingStatement.Kind, "", RoutingState.EnumDiff(rule.FormatDef, AfterRequest) , UsingStatement.Priority, UsingStatement.StopIfTrue);

				case TConditionalFormatKind.ContainsText:
				case TConditionalFormatKind.NotContainsText:
				case TConditionalFormatKind.BeginsWith:
				case TConditionalFormatKind.EndsWith:
				{
					TConditionalBaseTextRule tbr = (TConditionalBaseTextRule)UsingStatement;
					// Text that does not begin with the formula start token is stored literally;
					// text that does begin with it is parsed, and the formula flag passed below is
					// false so the token is not prepended a second time. A null text also counts
					// as literal.
					bool isPlainText = tbr.Text == null || !tbr.Text.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula));
					return new RoutingState(AcceptWildcard, UsingStatement.Kind, "", RoutingState.EnumDiff(tbr.FormatDef, AfterRequest) , UsingStatement.Priority, UsingStatement.StopIfTrue, tbr.Text, 0, 0, false, isPlainText);
				}

				case TConditionalFormatKind.ContainsBlanks:
				case TConditionalFormatKind.NotContainsBlanks:
				case TConditionalFormatKind.ContainsErrors:
				case TConditionalFormatKind.NotContainsErrors:
					TConditionalFormatStandardDefRule srule = (TConditionalFormatStandardDefRule)UsingStatement;
					return new RoutingState(UsingStatement.Kind, "", RoutingState.EnumDiff(srule.FormatDef, AfterRequest) , UsingStatement.Priority, UsingStatement.StopIfTrue);

				case TConditionalFormatKind.TimePeriod:
					TConditionalTimePeriodRule trule = (TConditionalTimePeriodRule)UsingStatement;
					return new RoutingState(UsingStatement.Kind,  "", RoutingState.EnumDiff(trule.FormatDef, AfterRequest) , UsingStatement.Priority, UsingStatement.StopIfTrue, trule.TimePeriod);
				case TConditionalFormatKind.AboveAverage:
					TConditionalAboveAverageRule arule = (TConditionalAboveAverageRule)UsingStatement;
					return new RoutingState(UsingStatement.Kind, "", RoutingState.EnumDiff(arule.FormatDef, AfterRequest) , UsingStatement.Priority, UsingStatement.StopIfTrue, arule.IsBelowAverage, arule.IncludeAverage, arule.StdDev);

				default:
					// ThrowException raises, so the return is never reached; it only satisfies the
					// compiler.
					XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
					return null;
			}
		}

		/// <summary>
		/// Rebuilds a public rule from this state, rendering formulas back to text with zero
		/// offsets through RawClone and AddUnderscores. Standard-format kinds have their format
		/// filled in by IsInSection from the table in Valufffff.InternalHttpIp; scale-like kinds
		/// delegate to their definition objects, which receive the new rule together with
		/// Valufffff.
		/// </summary>
		internal TConditionalFormatRule DeleteIndices(ULongConstant Valufffff)
		{
		    TCustomTableStyleData fonts = Valufffff.InternalHttpIp;
			switch (MaxLength)
			{
				case TConditionalFormatKind.Expression:
					return IsInSection(fonts, new FlexCel.Core.TConditionalExpressionRule(Th32ModuleID, OldState, RawClone(Valufffff, 0, 0, false)));
				case TConditionalFormatKind.CellIs:
					return IsInSection(fonts, new FlexCel.Core.TConditionalCellIsRule(Th32ModuleID, OldState, VnodeState, RawClone(Valufffff, 0, 0, false), AddUnderscores(Valufffff, 0, 0, false)));
				case TConditionalFormatKind.ColorScale:
					return MdFamily.GetDatabases(Valufffff, new FlexCel.Core.TConditionalColorScaleRule(Th32ModuleID, RawClone(Valufffff, 0, 0, false)));
				case TConditionalFormatKind.DataBar:
					return V10aVersion.Input4(Valufffff, new FlexCel.Core.TConditionalDataBarRule(Th32ModuleID, RawClone(Valufffff, 0, 0, false)));
				case TConditionalFormatKind.IconSet:
					return CancelButton.GetKeyForItem(Valufffff, new FlexCel.Core.TConditionalIconSetRule(Th32ModuleID, RawClone(Valufffff, 0, 0, false)));
				case TConditionalFormatKind.TopN:
					return IsInSection(fonts, new FlexCel.Core.TConditionalTopNRule(Th32ModuleID, OldState, IndentStack, KeysPerIndex, GroupCommon));

				case TConditionalFormatKind.UniqueValues:
					return IsInSection(fonts, new FlexCel.Core.TConditionalUniqueValuesRule(Th32ModuleID, OldState));
				case TConditionalFormatKind.DuplicateValues:
					return IsInSection(fonts, new FlexCel.Core.TConditionalDuplicateValuesRule(Th32ModuleID, OldState));
				case TConditionalFormatKind.ContainsText:
					// The text kinds go through CtorNullSigner so a text stored literally comes
					// back exactly as stored instead of being rendered as a formula.
					return IsInSection(fonts, new FlexCel.Core.TConditionalContainsTextRule(Th32ModuleID, OldState, CtorNullSigner(Valufffff, 0, 0, false)));
				case TConditionalFormatKind.NotContainsText:
					return IsInSection(fonts, new FlexCel.Core.TConditionalNotContainsTextRule(Th32ModuleID, OldState, CtorNullSigner(Valufffff, 0, 0, false)));
				case TConditionalFormatKind.BeginsWith:
					return IsInSection(fonts, new FlexCel.Core.TConditionalBeginsWithTextRule(Th32ModuleID, OldState, CtorNullSigner(Valufffff, 0, 0, false)));
				case TConditionalFormatKind.EndsWith:
					return IsInSection(fonts, new FlexCel.Core.TConditionalEndsWithTextRule(Th32ModuleID, OldState, CtorNullSigner(Valufffff, 0, 0, false)));
				case TConditionalFormatKind.ContainsBlanks:
					return IsInSection(fonts, new FlexCel.Core.TConditionalContainsBlanksRule(Th32ModuleID, OldState));
				case TConditionalFormatKind.NotContainsBlanks:
					return IsInSection(fonts, new FlexCel.Core.TConditionalNotContainsBlanksRule(Th32ModuleID, OldState));
				case TConditionalFormatKind.ContainsErrors:
					return IsInSection(fonts, new FlexCel.Core.TConditionalContainsErrorsRule(Th32ModuleID, OldState));
				case TConditionalFormatKind.NotContainsErrors:
					return IsInSection(fonts, new FlexCel.Core.TConditionalNotContainsErrorsRule(Th32ModuleID, OldState));

				case TConditionalFormatKind.TimePeriod:
					return IsInSection(fonts, new FlexCel.Core.TConditionalTimePeriodRule(Th32ModuleID, OldState, QueueNotEmpty));
				case TConditionalFormatKind.AboveAverage:
					return IsInSection(fonts, new FlexCel.Core.TConditionalAboveAverageRule(Th32ModuleID, OldState, MODIFIER, NullableOfT, Milestone));
				default:
					XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
					return null;
			}
		}

		/// <summary>
		/// Copies the format block at BlockType into the rule's FormatDef and returns the same rule
		/// object; with BlockType negative the rule keeps its default definition. Font and border
		/// parts are copied only when both the apply flags and the values exist in the block.
		/// </summary>
		private TConditionalFormatRule IsInSection(TCustomTableStyleData Participant, TConditionalFormatStandardDefRule Values1)
		{
            if (BlockType < 0)
            {
                return Values1;
            }

			TConditionalFormatDefStandard def = Values1.FormatDef;

            HtmlHelpers fontsList = Participant.Value4[this.BlockType];
            if (fontsList.PreActions != null && fontsList.DataFromFake2 != null)
            {
                def.ApplyFont.Size20 = fontsList.PreActions.Size20;
                def.Font.Size20 = fontsList.DataFromFake2.Size20;
                def.ApplyFont.Color = fontsList.PreActions.Color;
                def.Font.Color = fontsList.DataFromFake2.Color;
                // The block keeps bold and italic, strikeout, and sub/superscript as packed style
                // flags (see ClearTypeMap); these three calls split them back into the separate
                // apply switches of the public definition.
                def.ApplyFont.BoldAndItalic = fontsList.PreActions.ResolveAlias();
                def.ApplyFont.Strikeout = fontsList.PreActions.HasStyleStrikeout();
                def.ApplyFont.SubSuperscript = fontsList.PreActions.DelayedRaise();
                def.Font.Style = fontsList.DataFromFake2.Style;
                def.ApplyFont.Underline = fontsList.PreActions.Underline;
                def.Font.Underline = fontsList.DataFromFake2.Underline;
            }

            // The numeric-format apply switch is driven only by whether the block holds a number
            // format, so a rule whose block has none always comes back with the switch off.
            def.ApplyNumericFormat = fontsList.ListDict != null;
            if (fontsList.ListDict != null)
            {
                def.NumericFormat = fontsList.ListDict.RichStatus;
            }
            // Fill apply flags and fill values are copied unconditionally, unlike font and
            // borders.
            def.ApplyFill = fontsList.SegmentChunks;
            def.Fill = fontsList.CLSCompliant.Clone();

            if (fontsList.PrefixElement != null && fontsList.CallNum != null)
            {
                def.ApplyBorders.Left = fontsList.PrefixElement.Left;
                def.Borders.Left = fontsList.CallNum.Left;
                def.ApplyBorders.Right = fontsList.PrefixElement.Right;
                def.Borders.Right = fontsList.CallNum.Right;
                def.ApplyBorders.Top = fontsList.PrefixElement.Top;
                def.Borders.Top = fontsList.CallNum.Top;
                def.ApplyBorders.Bottom = fontsList.PrefixElement.Bottom;
                def.Borders.Bottom = fontsList.CallNum.Bottom;
            }

            return Values1;
		}

		/// <summary>
		/// Builds a format block from a standard definition and returns the index that
		/// Value4.OnAttached gives it in the shared table. A null definition still produces an
		/// empty block and an index; a definition that is not TConditionalFormatDefStandard makes
		/// the cast throw.
		/// </summary>
		private static int EnumDiff(TConditionalFormatDef IsLcid, TCustomTableStyleData AdminDistrict2)
		{
			TConditionalFormatDefStandard def = (TConditionalFormatDefStandard)IsLcid;
            HtmlHelpers a = new FlexCel.XlsAdapter.HtmlHelpers();

            if(def != null)
            {
                if (def.HasFontBlock)
                {
                    // The font name is set to "." while the Name apply flag is set false below, so
                    // only size, color, style and underline are marked to be applied.
                    a.DataFromFake2 = new TFlxFont(".", def.Font.Size20, def.Font.Color, def.Font.Style, def.Font.Underline, 0, 0, TFontScheme.None);
                    a.PreActions = new TFlxApplyFont();
                    a.PreActions.Name = false;
                    a.PreActions.Size20 = def.ApplyFont.Size20;
                    a.PreActions.Color = def.ApplyFont.Color;
                    // The three separate apply switches are packed into one style mask here;
                    // IsInSection unpacks them again.
                    a.PreActions.StyleEx = FlexCel.XlsAdapter.RoutingState.ClearTypeMap(def.ApplyFont.BoldAndItalic, def.ApplyFont.Strikeout, def.ApplyFont.SubSuperscript);
                    a.PreActions.Underline = def.ApplyFont.Underline;
                }

                // The number format is only recorded when it is both switched on and non-null; its
                // id comes from FindField on the table's ObjectIdValue.
                if (def.ApplyNumericFormat && def.NumericFormat != null)
                {
                    a.TestNameUnique(new FieldGatherer(def.NumericFormat, AdminDistrict2.ObjectIdValue.FindField(def.NumericFormat), false, ""));
                }

                a.SegmentChunks = def.ApplyFill;
                a.CLSCompliant = def.Fill.Clone();

                if (def.HasBorderBlock)
                {
                    a.PrefixElement = new TFlxApplyBorders();
                    a.CallNum = new TFlxBorders();
                    a.PrefixElement.Top = def.ApplyBorders.Top;
                    a.CallNum.Top = def.Borders.Top;
                    a.PrefixElement.Left = def.ApplyBorders.Left;
                    a.CallNum.Left = def.Borders.Left;
                    a.PrefixElement.Bottom = def.ApplyBorders.Bottom;
                    a.CallNum.Bottom = def.Borders.Bottom;
                    a.PrefixElement.Right = def.ApplyBorders.Right;
                    a.CallNum.Right = def.Borders.Right;
                }
            }
			bool failed;
            // The out failed value is not read; the index is returned as given.
            return AdminDistrict2.Value4.OnAttached(a, out failed);
		}

		/// <summary>
		/// Packs three apply switches into font style flags, each switch setting a pair or a single
		/// flag. Example: (true, false, true) gives Bold, Italic, Superscript and Subscript, with
		/// StrikeOut left clear.
		/// </summary>
		private static TFlxFontStyles ClearTypeMap(bool CrossStreet, bool LengthLength, bool OnlyInB)
		{
			TFlxFontStyles Style = TFlxFontStyles.None;
			if (CrossStreet) Style |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
			if (LengthLength) Style |= TFlxFontStyles.StrikeOut;
			if (OnlyInB) Style |= TFlxFontStyles.Superscript | TFlxFontStyles.Subscript;

			return Style;
		}


        /// <summary>
        /// Parses formula text into a TimerData. Null or empty text returns null, which is how
        /// absent formulas stay null in the fields. When DecimalRange is true the formula start
        /// token is put in front of the text first. Without a workbook sheet 1 is used, otherwise
        /// the active sheet.
        /// </summary>
        public static TimerData IsCorEval(ExcelFile AuthorSummary, string IsGenericTask, int BinaryValue, int CustomType, bool DecimalRange, ref bool AverageRating)
        {
            if (string.IsNullOrEmpty(IsGenericTask)) return null;
            string startForm = DecimalRange ? TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) : "";

            int sheet = AuthorSummary == null ? 1 : AuthorSummary.ActiveSheet;
            NamespaceInfo f1 = new NamespaceInfo(AuthorSummary, sheet, true, startForm + IsGenericTask, true, true);

            // BinaryValue and CustomType are the offsets the callers pass through, zero from every
            // ReadAsText path.
            f1.ReadObject(BinaryValue, CustomType);
            if (DecimalRange)
            {
                f1.TestCreation(null);
            }

            f1.DoSomething();
            f1.DeleteIfExists();

            TimerData ret = f1.ForbiddenIfNot();
            // Only ever sets the ref flag to true, never back to false, so several calls sharing
            // one flag accumulate.
            if(GoodDest.WriteOpCode(ret, false)) AverageRating = true;
            return ret;
        }

		#region ReplaceRanges
        /// <summary>
        /// Copies display settings of a data bar or icon set from another state of the same kind
        /// onto this one's definition, leaving formulas, priority and format block untouched. Null
        /// input, a different kind, any other kind, or a missing definition on either side make it
        /// a no-op.
        /// </summary>
        internal void Colorize(RoutingState SupportsMeta)
		{
            if (SupportsMeta == null) return;
		    if (SupportsMeta.MaxLength != MaxLength) return;
		    switch (MaxLength)
		    {
		        case TConditionalFormatKind.DataBar:
		            SetDelegate db1 = V10aVersion;
		            SetDelegate db2 = SupportsMeta.V10aVersion;
		            if (db1 == null || db2 == null) return;

		            db1.CommitTimeout = db2.CommitTimeout;
		            db1.JoinInner = db2.JoinInner;
		            db1.FieldRVA = db2.FieldRVA;
		            db1.PInvokeImpl = db2.PInvokeImpl;
                    db1.NextStepId = db2.NextStepId;
		            db1.StreamDelete = db2.StreamDelete;


		            db1.OtherCount.BorderColor = db2.OtherCount.BorderColor;
		            db1.OtherCount.NegativeFillColor = db2.OtherCount.NegativeFillColor;
		            db1.OtherCount.NegativeBorderColor = db2.OtherCount.NegativeBorderColor;
		            db1.OtherCount.AxisColor = db2.OtherCount.AxisColor;
		            // The threshold record is merged through TestEditHue rather than assigned, so
		            // this state's own threshold formulas are not replaced by the other state's.
		            db1.IsInType.TestEditHue(db2.IsInType);
		            db1.DeleteQuery = db2.DeleteQuery;
		            db1.FlagsOffset = db2.FlagsOffset;
		            break;
		        case TConditionalFormatKind.IconSet:
		            BlockingQueue is1 = CancelButton;
		            BlockingQueue is2 = SupportsMeta.CancelButton;
		            if (is1 == null || is2 == null) return;
		            // For icon sets only the icon-set choice and the custom icon list are taken
		            // over.
		            is1.SecParent = is2.SecParent;
		            is1.OrderId = is2.OrderId;
                    break;
		    }
		}
		#endregion

	    #region Execute Conditional Format
        /// <summary>
        /// Answers a per-kind yes/no that BeforeAfter builds on. It is true whenever AllMappers was
        /// raised while parsing; otherwise ColorScale depends on MdFamily.ProvideValue, DataBar is
        /// always true, IconSet is true for custom icons, for SelectOverload, or for an icon set
        /// listed in CanInlineInto, and text kinds are true unless their formula is missing or is a
        /// literal not beginning with the formula token. All other kinds give false.
        /// </summary>
        internal bool TranslateAny()
        {
            if (AllMappers) return true;

            switch (MaxLength)
            {
                case TConditionalFormatKind.ColorScale:
                    if (MdFamily != null && MdFamily.ProvideValue()) return true;
                    return false;

                case TConditionalFormatKind.DataBar:
                    return true;

                case TConditionalFormatKind.IconSet:
                    if (CancelButton == null) return false;
                    if (CancelButton.SelectOverload()) return true;
                    if (CancelButton.AggregateId) return true;
                    if (CanInlineInto(CancelButton.SecParent)) return true;
                    return false;

                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                    if (LeftButton == null)
                        return false; //text rule always has a formula, even if it is invalid. If I don't have, there is something bad with the file.
                    // Example: a ContainsText rule stored literally as "abc" reaches TestIncLong
                    // with "abc", which does not start with the token, so the result is false; a
                    // parsed formula skips this test and gives true.
                    if (LeftButton.CurrentExtents == 1 && LeftButton.GetMembers(0).IsEverAssigned == Hresult.FileIsDirty)
                    {
                        if (!TestIncLong(
                            ((PauseSession)LeftButton.GetMembers(0)).TestInt32())) return false;
                    }
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// False for null or empty text; otherwise true only when the text starts with the formula
        /// start token.
        /// </summary>
        private bool TestIncLong(string MethodInfos)
        {
            if (string.IsNullOrEmpty(MethodInfos)) return false;
            return MethodInfos.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula));
        }
		#endregion

		/// <summary>
		/// True for exactly four icon-set values (ThreeArrows, ThreeTriangles, FiveBoxes, NoIcons)
		/// and false for every other one.
		/// </summary>
		private bool CanInlineInto(TCondFmtIconSet MetaWriteRole)
		{
			switch (MetaWriteRole)
			{
				case TCondFmtIconSet.ThreeArrows:
				case TCondFmtIconSet.ThreeTriangles:
				case TCondFmtIconSet.FiveBoxes:
				case TCondFmtIconSet.NoIcons:
					return true;
			}
			return false;
		}

		/// <summary>
		/// For data bars, a true argument always gives true, and a false argument gives true unless
		/// AllMappers is set or the definition reports IntersectEdges, so a data bar can answer
		/// true to both calls. Every other kind answers true only for the argument that equals
		/// TranslateAny, so exactly one of the two calls is true.
		/// </summary>
		internal bool BeforeAfter(bool AsBsonValue)
		{
			if (MaxLength == TConditionalFormatKind.DataBar)
			{
				if (AsBsonValue) return true;

                if (AllMappers) return false;
                if (V10aVersion != null && V10aVersion.IntersectEdges()) return false;
				return true;
			}
			return TranslateAny() == AsBsonValue; 
		}

		/// <summary>
		/// Returns true exactly for the kinds that GetRegion prepares (color scale, data bar, icon
		/// set, TopN, unique and duplicate values, above average) and false for kinds that need
		/// only the cell itself. A kind not listed falls through to true.
		/// </summary>
		internal bool DeleteEmail()
		{
			switch (MaxLength)
			{
				case TConditionalFormatKind.Expression:
				case TConditionalFormatKind.CellIs:
					return false;

				case TConditionalFormatKind.ColorScale:
				case TConditionalFormatKind.DataBar:
				case TConditionalFormatKind.IconSet:
					return true;


				case TConditionalFormatKind.TopN:

				case TConditionalFormatKind.UniqueValues:
				case TConditionalFormatKind.DuplicateValues:
					return true;

				case TConditionalFormatKind.ContainsText:
				case TConditionalFormatKind.NotContainsText:
				case TConditionalFormatKind.BeginsWith:
				case TConditionalFormatKind.EndsWith:
				case TConditionalFormatKind.ContainsBlanks:
				case TConditionalFormatKind.NotContainsBlanks:
				case TConditionalFormatKind.ContainsErrors:
				case TConditionalFormatKind.NotContainsErrors:
				case TConditionalFormatKind.TimePeriod:
					return false;

				case TConditionalFormatKind.AboveAverage:
					return true;
			}

			return true;
		}

		#region Helper Function
		#region LeftButton
		/// <summary>
		/// Returns the literal text of a text rule when it was stored as a one-member literal that
		/// does not begin with the formula start token; in every other case it renders the formula
		/// through RawClone. This keeps a text such as "abc" round-tripping unchanged.
		/// </summary>
		internal string CtorNullSigner(ULongConstant ClosingBracket, int Superposition, int IsFull, bool MetaObject)
		{
			if (LeftButton != null && LeftButton.CurrentExtents == 1 && LeftButton.GetMembers(0).IsEverAssigned == Hresult.FileIsDirty)
			{
				string text = ((PauseSession)LeftButton.GetMembers(0)).TestInt32();

				if (text != null && !text.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula)))
				{
					return text;
				}
			}
			return RawClone(ClosingBracket, Superposition, IsFull, MetaObject);
		}
		/// <summary>
		/// Renders LeftButton back to text with the given workbook context, offsets and flag; an
		/// absent formula gives an empty string.
		/// </summary>
		internal string RawClone(ULongConstant HasText, int Conversation, int DateTimeN, bool FoldersPath)
		{
			return NullSafeEquals(LeftButton, HasText, Conversation, DateTimeN, FoldersPath);
		}

		/// <summary>
		/// Same as RawClone but for the second formula, used by DeleteIndices for the upper operand
		/// of CellIs.
		/// </summary>
		internal string AddUnderscores(ULongConstant Username, int DropDatabase, int SymbolStream, bool HttpGone)
		{
			return NullSafeEquals(WhenToKill, Username, DropDatabase, SymbolStream, HttpGone);
		}

		/// <summary>
		/// A missing formula renders as an empty string. Otherwise the text is produced by
		/// Inserter.VariadicArgs1 using the ULongConstant and its InternalHttpIp, with
		/// FlxConsts.Max_FormulaStringConstant as the string limit.
		/// </summary>
		private static string NullSafeEquals(TimerData CoreOutput, ULongConstant InMemorySize, int ParameterCount, int ViewType, bool RotateCCW)
		{
			if (CoreOutput == null) return "";
		    return Inserter.VariadicArgs1(CoreOutput, ParameterCount, ViewType, InMemorySize, InMemorySize.InternalHttpIp, FlxConsts.Max_FormulaStringConstant, RotateCCW, true, false, false, Histogram.CachedValue);
		}

        #endregion

		/// <summary>
		/// True when there is no first formula or it has no members.
		/// </summary>
		internal bool RequireColumns()
		{
            return LeftButton == null || LeftButton.CurrentExtents == 0;
		}

		/// <summary>
		/// The same test as RequireColumns for the second formula.
		/// </summary>
		internal bool ScanGetter()
		{
            return WhenToKill == null || WhenToKill.CurrentExtents == 0;
		}

        /// <summary>
        /// Hands the same DynamicSchema to each formula and definition that is present, in a fixed
        /// order; absent ones are skipped.
        /// </summary>
        internal void ContainsSingle(DynamicSchema FilterStart)
        {
            if (LeftButton != null) GoodDest.TestEvalNoArgs(LeftButton, FilterStart);
            if (WhenToKill != null) GoodDest.TestEvalNoArgs(WhenToKill, FilterStart);
            if (V10aVersion != null) V10aVersion.GetFullText(FilterStart);
            if (CancelButton != null) CancelButton.TryResolve(FilterStart);
            if (MdFamily != null) MdFamily.ApplyPaging(FilterStart);

        }
		#endregion

		#region must adjust
		/// <summary>
		/// Runs GoodDest.RestartProcess on one formula and turns an ETokenException into an
		/// ErrBadCF exception carrying the offending token, so callers only see the
		/// conditional-format error.
		/// </summary>
		private static void DetectLoops(TimerData Relation, TXlsCellRange IsUnhandled, int NewRangeStart, int CompareToValue, int PersonType, int CustomKeys, int ExecutablePath,
            int XrdsAutoAnswer,
		                                FakePolicy3 NonSerialized)
		{
			try
			{
				GoodDest.RestartProcess(Relation, IsUnhandled, NewRangeStart, CompareToValue, PersonType, CustomKeys, ExecutablePath, XrdsAutoAnswer,
				                        NonSerialized, true, null);
			}
			catch (ETokenException token)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadCF, token.Token);
			}
		}

		/// <summary>
		/// Applies DetectLoops to every non-null Descending formula in a threshold record, by index
		/// from zero to EditMode.
		/// </summary>
		private static void IsPredicate(TXlsCellRange ShowEventIndex, int OAuthTokens, int MovementType, int OnLabel, int FileSuffix, FakePolicy3 CurrentPage, TBaseRecord WaitQueueSize)
		{
			for (int i = 0; i < WaitQueueSize.EditMode; i++)
			{
				TimerData evaluator = WaitQueueSize[i].Descending;
				if (evaluator != null)
				{
					DetectLoops(evaluator, ShowEventIndex, OAuthTokens, MovementType, OnLabel, FileSuffix, 0, 0, CurrentPage);
				}
			}
		}

		/// <summary>
		/// Applies the same range adjustment to both rule formulas and to every threshold formula
		/// inside the data bar, icon set and color-scale definitions. The two extra integer
		/// arguments of DetectLoops are always zero from here.
		/// </summary>
		internal void RenderLink(TXlsCellRange ShowHelp, int AppConfig, int ExtraParsers, int Representation, int MemberContext, FakePolicy3 IsEmptyChanged)
		{
			if (LeftButton != null)
			{
                DetectLoops(LeftButton, ShowHelp, AppConfig, ExtraParsers, Representation, MemberContext, 0, 0,
				                IsEmptyChanged);
			}

			if (WhenToKill != null)
			{
                DetectLoops(WhenToKill, ShowHelp, AppConfig, ExtraParsers, Representation, MemberContext, 0, 0, IsEmptyChanged);
			}

			if (V10aVersion != null)
			{
				IsPredicate(ShowHelp, AppConfig, ExtraParsers, Representation, MemberContext, IsEmptyChanged, V10aVersion.IsInType);
			}

			if (CancelButton != null)
			{
				IsPredicate(ShowHelp, AppConfig, ExtraParsers, Representation, MemberContext, IsEmptyChanged, CancelButton.NewPosition);
			}

			if (MdFamily != null)
			{
				IsPredicate(ShowHelp, AppConfig, ExtraParsers, Representation, MemberContext, IsEmptyChanged, MdFamily.Captured.DbgStart);
			}
		}

		internal static void Directive(int CausesDirty, int MaxServerCount)
		{
		}

		/// <summary>
		/// Runs GoodDest.SetValue2 on one formula, converting an ETokenException into the same
		/// ErrBadCF exception as DetectLoops.
		/// </summary>
		private static void SingleEvent(TimerData OptionName, TXlsCellRange Exponent, int AsBoolean, int Charset, int ProgressDialog, int JsonResponses, FakePolicy3 InputFile)
		{
			try
			{
				GoodDest.SetValue2(OptionName, Exponent, AsBoolean, Charset, ProgressDialog, JsonResponses, InputFile, null);
			}
			catch (ETokenException token)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadCF, token.Token);
			}
		}

		/// <summary>
		/// Applies SingleEvent to every non-null Descending formula in a threshold record.
		/// </summary>
		private static void IocConstruct(TXlsCellRange IsEmptyTag, int PictureUrl, int ProjectItems, int Organization, int RoundingMode, FakePolicy3 GenerationId, TBaseRecord UnsavedValue)
		{
			for (int i = 0; i < UnsavedValue.EditMode; i++)
			{
				TimerData evaluator = UnsavedValue[i].Descending;
				if (evaluator != null)
				{
					SingleEvent(evaluator, IsEmptyTag, PictureUrl, ProjectItems, Organization, RoundingMode, GenerationId);
				}
			}
		}

		/// <summary>
		/// Parallel to RenderLink but through SetValue2; it covers the same formulas and threshold
		/// records in the same order.
		/// </summary>
		internal void HasModifierKey(TXlsCellRange RequestedSeats, int UseConfigLocal, int Ellipsis, int AddComments, int BoolNull, FakePolicy3 CryptoKey)
		{
			if (LeftButton != null)
			{
				SingleEvent(LeftButton, RequestedSeats, UseConfigLocal, Ellipsis, AddComments, BoolNull, CryptoKey);
			}

			if (WhenToKill != null)
			{
				SingleEvent(WhenToKill, RequestedSeats, UseConfigLocal, Ellipsis, AddComments, BoolNull, CryptoKey);
			}

			if (V10aVersion != null)
			{
				IocConstruct(RequestedSeats, UseConfigLocal, Ellipsis, AddComments, BoolNull, CryptoKey, V10aVersion.IsInType);
			}

			if (CancelButton != null)
			{
				IocConstruct(RequestedSeats, UseConfigLocal, Ellipsis, AddComments, BoolNull, CryptoKey, CancelButton.NewPosition);
			}

			if (MdFamily != null)
			{
				IocConstruct(RequestedSeats, UseConfigLocal, Ellipsis, AddComments, BoolNull, CryptoKey, MdFamily.Captured.DbgStart);
			}
		}
		#endregion

		/// <summary>
		/// Compares only by priority; any other state sorts before null, and two rules with the
		/// same priority compare as equal.
		/// </summary>
		public int CompareTo(RoutingState ResolutionUsec)
		{
            if (ResolutionUsec == null) return 1;
			int cmp = Th32ModuleID.CompareTo(ResolutionUsec.Th32ModuleID);
			return cmp;
		}

		/// <summary>
		/// Produces a copy for use under AllFoldings. MemberwiseClone gives a shallow copy, so
		/// definitions and formulas are then replaced with new objects obtained through
		/// AllFoldings, and the format block index is remapped through EnsureIndex. Cached values
		/// such as the average and the TopN threshold are carried over as they are, and the
		/// FaultBlock reference is shared.
		/// </summary>
		internal RoutingState RefreshPad(FakePolicy3 AllFoldings)
		{
		    RoutingState f1 = (RoutingState)MemberwiseClone();
			

            if (V10aVersion != null) f1.V10aVersion = V10aVersion.OnCopy(AllFoldings);
            if (CancelButton != null) f1.CancelButton = CancelButton.GetRecipient(AllFoldings);
            if (MdFamily != null) f1.MdFamily = MdFamily.GatherComments(AllFoldings);

            NextInAEL = "";

		    if (LeftButton != null)
			{
				// The formula is duplicated before ReadTextUntil adjusts it, so the adjustment is
				// made on the clone's formula instead of this state's.
				f1.LeftButton = LeftButton.BehaviorToEnd();
				GoodDest.ReadTextUntil(f1.LeftButton, AllFoldings);
			}

			if (WhenToKill != null)
			{
				f1.WhenToKill = WhenToKill.BehaviorToEnd();
				GoodDest.ReadTextUntil(f1.WhenToKill, AllFoldings);
			}

			f1.BlockType = AllFoldings.EnsureIndex(BlockType);

			return f1;
		}

		/// <summary>
		/// Calls GoodDest.UnsafePeek with QueueStats.PromptNow on both rule formulas and on every
		/// threshold formula of whichever definitions exist.
		/// </summary>
		internal void BoxIfNeeded(int Concierge, int DetailTable)
		{
            if (LeftButton != null) GoodDest.UnsafePeek(LeftButton, Concierge, DetailTable, QueueStats.PromptNow);
            if (WhenToKill != null) GoodDest.UnsafePeek(WhenToKill, Concierge, DetailTable, QueueStats.PromptNow);
            if (V10aVersion != null) Inclusive(V10aVersion.IsInType, Concierge, DetailTable);
            if (CancelButton != null) Inclusive(CancelButton.NewPosition, Concierge, DetailTable);
            if (MdFamily != null) Inclusive(MdFamily.Captured.DbgStart, Concierge, DetailTable);
		}

		/// <summary>
		/// Null-safe loop over a threshold record, skipping entries whose Descending formula is
		/// null.
		/// </summary>
		private void Inclusive(TBaseRecord NamedProperty, int CreatedOn, int BeginLine)
		{
			if (NamedProperty == null) return;
			for (int i = 0; i < NamedProperty.EditMode; i++)
			{
				if (NamedProperty[i].Descending != null) GoodDest.UnsafePeek(NamedProperty[i].Descending, CreatedOn, BeginLine, QueueStats.PromptNow);
			}
		}

		#region Execute

		/// <summary>
		/// Evaluates the first formula in a context built from the workbook, the sheet and the two
		/// coordinates; with no formula the result is the #N/A error value, which ComputeHashKey
		/// and GetImageSource both treat as a failed test. Callers pass the coordinates here
		/// unchanged while their own cell reads add one to each.
		/// </summary>
		private object CreateWikiPage(ExcelFile JumpList, int FormsAuth, int MainBundlePath, int IsDeferred)
		{
            if (this.LeftButton == null) return TFlxFormulaErrorValue.ErrNA;
            Product oldFormatProvider = new FlexCel.Core.Product(JumpList, FormsAuth, 0, 0, 0, 0, MainBundlePath, IsDeferred, true);
			return ScopeVariable.CreateAssembly(LeftButton, oldFormatProvider);
		}

		/// <summary>
		/// Same as CreateWikiPage for the second formula; only BehaviorFor uses it, for the upper
		/// bound of Between and NotBetween.
		/// </summary>
		private object GetPageDetails(ExcelFile TheGuid1, int RunningVersion, int Classification, int AuthorName)
		{
            if (this.WhenToKill == null) return TFlxFormulaErrorValue.ErrNA;
            Product oldFormatProvider = new FlexCel.Core.Product(TheGuid1, RunningVersion, 0, 0, 0, 0, Classification, AuthorName, true);
			return ScopeVariable.CreateAssembly(WhenToKill, oldFormatProvider);
		}

		/// <summary>
		/// Reduces a formula result to a boolean. Null, an error value, an empty array, or a value
		/// that C.UndoLast cannot convert all give false, and a FormatException is also caught as
		/// false. For a 2-D array only the top-left item counts, so {{TRUE, FALSE}} gives true.
		/// </summary>
		private static bool ComputeHashKey(object IsSynchronized)
		{
			object o = IsSynchronized;
			if (o == null) return false;

			object[,] coa = o as object[,];
			if (coa != null)
			{
				if (coa.GetLength(0) == 0) return false;
				if (coa.GetLength(1) == 0) return false;
				o = coa[0, 0];
			}
			if (o is TFlxFormulaErrorValue) return false;

			bool value = false;
			try
			{
				if (!C.UndoLast(o, out value)) return false;
			}
			catch (FormatException)
			{
				return false;
			}

			return value;
		}

		/// <summary>
		/// Compares the formula result with the cell value after converting both through
		/// TExcelTypes.ConvertToAllowedObject; Slider receives the comparison from C.GenerateId. An
		/// error value as first input, or any error reported by the comparison, gives false with
		/// Slider 0.
		/// </summary>
		private static bool GetImageSource(object IsStaticCache, object Geometry, out int Slider, bool AddNewLines)
		{
			Slider = 0;
			if (IsStaticCache is TFlxFormulaErrorValue) return false;

		    TFlxFormulaErrorValue errorValue;
            Slider = C.GenerateId(TExcelTypes.ConvertToAllowedObject(IsStaticCache, AddNewLines), TExcelTypes.ConvertToAllowedObject(Geometry, AddNewLines), out errorValue);
            if (errorValue != NoErrorValue) return false;

			return true;
		}
		#endregion

	    #region Process formulas

        /// <summary>
        /// Decides whether the cell at the given sheet and coordinates matches this rule,
        /// dispatching on the kind. TopN, AboveAverage, UniqueValues and DuplicateValues read
        /// values that GetRegion stores, so GetRegion must run first; unknown kinds never match.
        /// </summary>
        internal bool RunBottles(ExcelFile RealmUrl, int Unacknowledged, int WMajority, int TheInt2)
        {
            switch (MaxLength)
            {
                case TConditionalFormatKind.Expression:
                    return RoutingState.ComputeHashKey(CreateWikiPage(RealmUrl, Unacknowledged, WMajority, TheInt2));

                case TConditionalFormatKind.CellIs:
                    return BehaviorFor(RealmUrl, Unacknowledged, WMajority, TheInt2);
                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.IconSet:
                    // Scale-like kinds match every cell when they have no formula or their formula
                    // reports UsedNamespaces; otherwise the formula result decides through
                    // ComputeHashKey.
                    if (LeftButton == null || LeftButton.UsedNamespaces) return true;
                    return RoutingState.ComputeHashKey(CreateWikiPage(RealmUrl, Unacknowledged, WMajority, TheInt2));

                case TConditionalFormatKind.TopN:
                    return MultipleLet(RealmUrl, Unacknowledged, WMajority, TheInt2);

                case TConditionalFormatKind.UniqueValues:
                    // A cell listed in the shared duplicate set is never unique; any other cell is
                    // unique only if it holds a value at all.
                    if (FaultBlock == null) return false;
                    if (FaultBlock.Contains(new TextView(WMajority, TheInt2))) return false;
                    return ToMessage(RealmUrl, Unacknowledged, WMajority, TheInt2);

                case TConditionalFormatKind.DuplicateValues:
                    if (FaultBlock == null) return false;
                    return FaultBlock.Contains(new TextView(WMajority, TheInt2));

                case TConditionalFormatKind.ContainsText:
                    return BitwiseOrTest(RealmUrl, Unacknowledged, WMajority, TheInt2);

                case TConditionalFormatKind.NotContainsText:
					// Because BitwiseOrTest returns false for error and empty cells, the negation
					// makes such cells match NotContainsText. The blank and error kinds below are
					// negated the same way.
					return !BitwiseOrTest(RealmUrl, Unacknowledged, WMajority, TheInt2);

                case TConditionalFormatKind.BeginsWith:
                    return ParseType(RealmUrl, Unacknowledged, WMajority, TheInt2);

                case TConditionalFormatKind.EndsWith:
                    return WrapperTest(RealmUrl, Unacknowledged, WMajority, TheInt2);

                case TConditionalFormatKind.ContainsBlanks:
                    return InvokeDispose(RealmUrl, Unacknowledged, WMajority, TheInt2);
   
                case TConditionalFormatKind.NotContainsBlanks:
					return !InvokeDispose(RealmUrl, Unacknowledged, WMajority, TheInt2);

                case TConditionalFormatKind.ContainsErrors:
                    return CreateWriter(RealmUrl, Unacknowledged, WMajority, TheInt2);

                case TConditionalFormatKind.NotContainsErrors:
					return !CreateWriter(RealmUrl, Unacknowledged, WMajority, TheInt2);

                case TConditionalFormatKind.TimePeriod:
                    return ExitWriteLock(RealmUrl, Unacknowledged, WMajority, TheInt2);

                case TConditionalFormatKind.AboveAverage:
                    return IsNumeric(RealmUrl, Unacknowledged, WMajority, TheInt2);
            }

            return false;
        }

        /// <summary>
        /// Compares the cell value with one or two formula results according to VnodeState; an
        /// error in the cell, the formula, or the comparison gives false. For GreaterThan the code
        /// returns true on a negative comparison, and the other operators read the sign in the same
        /// way.
        /// </summary>
        private bool BehaviorFor(ExcelFile FireInstanceId, int SomeOtherValue, int HasEvents, int LocalSettings)
        {
			object cfr = FireInstanceId.CStyleComment(SomeOtherValue, HasEvents+1, LocalSettings+1, -1, new SettingsModule(), default(CV_SourceFile)); 
			if (cfr is TFlxFormulaErrorValue) return false;
            if (VnodeState == TConditionType.Between)
            {
                int i1;
                if (!RoutingState.GetImageSource(CreateWikiPage(FireInstanceId, SomeOtherValue, HasEvents, LocalSettings), cfr, out i1, FireInstanceId.OptionsDates1904)) return false;
                int i2;
                if (!RoutingState.GetImageSource(GetPageDetails(FireInstanceId, SomeOtherValue, HasEvents, LocalSettings), cfr, out i2, FireInstanceId.OptionsDates1904)) return false;
                // The cell is between when its comparisons against the two bounds have opposite
                // signs or either is zero. Example: comparisons of -1 and +1 give -1, which is <=
                // 0, so the cell matches; bounds given in either order give the same product, and
                // a cell equal to a bound gives 0 and matches.
                return (i1 * i2) <= 0;
            }
            if (VnodeState == TConditionType.NotBetween)
            {
                int i1;
                if (!RoutingState.GetImageSource(CreateWikiPage(FireInstanceId, SomeOtherValue, HasEvents, LocalSettings), cfr, out i1, FireInstanceId.OptionsDates1904)) return false;
                int i2;
                if (!RoutingState.GetImageSource(GetPageDetails(FireInstanceId, SomeOtherValue, HasEvents, LocalSettings), cfr, out i2, FireInstanceId.OptionsDates1904)) return false;
                // NotBetween is the exact complement: both comparisons must have the same nonzero
                // sign, so a cell equal to either bound never matches.
                return (i1 * i2) > 0;
            }

            if (VnodeState == TConditionType.Equal)
            {
                int i1;
                if (!RoutingState.GetImageSource(CreateWikiPage(FireInstanceId, SomeOtherValue, HasEvents, LocalSettings), cfr, out i1, FireInstanceId.OptionsDates1904)) return false;
                return i1 == 0;
            }
            if(VnodeState == TConditionType.NotEqual)
            {
                int i1;
                if (!RoutingState.GetImageSource(CreateWikiPage(FireInstanceId, SomeOtherValue, HasEvents, LocalSettings), cfr, out i1, FireInstanceId.OptionsDates1904)) return false;
                return i1 != 0;
            }
            if (VnodeState == TConditionType.GreaterThan)
            {
                int i1;
                if (!RoutingState.GetImageSource(CreateWikiPage(FireInstanceId, SomeOtherValue, HasEvents, LocalSettings), cfr, out i1, FireInstanceId.OptionsDates1904)) return false;
                return i1 < 0;
            }
            if(VnodeState == TConditionType.LessThan)
            {
                int i1;
                if (!RoutingState.GetImageSource(CreateWikiPage(FireInstanceId, SomeOtherValue, HasEvents, LocalSettings), cfr, out i1, FireInstanceId.OptionsDates1904)) return false;
                return i1 > 0;
            }
            if(VnodeState == TConditionType.GreaterOrEqual)
            {
                int i1;
                if (!RoutingState.GetImageSource(CreateWikiPage(FireInstanceId, SomeOtherValue, HasEvents, LocalSettings), cfr, out i1, FireInstanceId.OptionsDates1904)) return false;
                return i1 <= 0;
            }

            if(VnodeState == TConditionType.LessOrEqual)
            {
                int i1;
                if (!RoutingState.GetImageSource(CreateWikiPage(FireInstanceId, SomeOtherValue, HasEvents, LocalSettings), cfr, out i1, FireInstanceId.OptionsDates1904)) return false;
                return i1 >= 0;
            }

            return false;
        }

        /// <summary>
        /// A cell counts as blank only when the read reports TCellType.Empty; the error output is
        /// not consulted.
        /// </summary>
        private bool InvokeDispose(ExcelFile NestedStruct, int FastModInsert, int CompletionText, int BodyEnd)
        {
            TCellType type;
            TFlxFormulaErrorValue errValue;

            NestedStruct.SelectMany(FastModInsert, CompletionText + 1, BodyEnd + 1, -1, new SettingsModule(), default(CV_SourceFile), out type, out errValue);

            return type == TCellType.Empty;
        }

        /// <summary>
        /// Any error value other than the NoErrorValue marker makes the cell count as containing an
        /// error.
        /// </summary>
        private bool CreateWriter(ExcelFile ProgressSpeed, int AXFormats, int MyLookup, int IsResolved)
        {
            TCellType type;
            TFlxFormulaErrorValue errValue;

            ProgressSpeed.SelectMany(AXFormats, MyLookup + 1, IsResolved + 1, -1, new SettingsModule(), default(CV_SourceFile), out type, out errValue);

            return errValue != NoErrorValue;
        }

        /// <summary>
        /// Case-insensitive, current-culture search for the formula text inside the cell text. An
        /// error or null cell never contains anything, while a missing formula or an empty search
        /// text matches every other cell.
        /// </summary>
        private bool BitwiseOrTest(ExcelFile ProfileValues, int IsDelegate, int IsPreserveSig, int Frontbrakes)
        {
			
            object item = ProfileValues.CStyleComment(IsDelegate, IsPreserveSig+1, Frontbrakes+1, -1, new SettingsModule(), default(CV_SourceFile));
            if (item is TFlxFormulaErrorValue) return false;
			if (item == null) return false; 
            if (LeftButton == null) return true; 

            string testString = FlexCel.Core.Logger.MakeResult(CreateWikiPage(ProfileValues, IsDelegate, IsPreserveSig, Frontbrakes));
            if(string.IsNullOrEmpty(testString)) return true;
            return ZoomBlurEffect.OpenFiles(testString, FlexCel.Core.Logger.MakeResult(item), 0, StringComparison.CurrentCultureIgnoreCase) >= 0; 
        }

        /// <summary>
        /// Unlike BitwiseOrTest, the search text is checked before the cell is read, so an empty
        /// search text matches even an empty or error cell. The comparison is ordinal and ignores
        /// case.
        /// </summary>
        private bool ParseType(ExcelFile Bounds, int Surname, int EnumBraceStyle, int SearchTexts)
        {
            if (LeftButton == null) return true;
            string testString = FlexCel.Core.Logger.MakeResult(CreateWikiPage(Bounds, Surname, EnumBraceStyle, SearchTexts));
            if (string.IsNullOrEmpty(testString)) return true;

            object item = Bounds.CStyleComment(Surname, EnumBraceStyle+1, SearchTexts+1, -1, new SettingsModule(), default(CV_SourceFile));
			if (item is TFlxFormulaErrorValue) return false;
			if (item == null) return false;
            return FlexCel.Core.Logger.MakeResult(item).StartsWith(testString, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Mirrors ParseType with an ordinal, case-insensitive EndsWith.
        /// </summary>
        private bool WrapperTest(ExcelFile AskForTitle, int Secure, int HmacLength, int ValueTwo)
        {
            if (LeftButton == null) return true;
            string testString = FlexCel.Core.Logger.MakeResult(CreateWikiPage(AskForTitle, Secure, HmacLength, ValueTwo));
            if (string.IsNullOrEmpty(testString)) return true;

            object item = AskForTitle.CStyleComment(Secure, HmacLength+1, ValueTwo+1, -1, new SettingsModule(), default(CV_SourceFile));
			if (item is TFlxFormulaErrorValue) return false;
			if (item == null) return false;
            return (FlexCel.Core.Logger.MakeResult(item).EndsWith(testString, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Only numeric cells can match. Bottom rules accept values at or below the threshold
        /// GetRegion picked, top rules at or above it, so every cell tied with the threshold
        /// matches and more cells than the rank can be marked.
        /// </summary>
        private bool MultipleLet(ExcelFile Coordinates, int RememberMe, int LoginPrompt, int Twitter)
        {
            TCellType type;
            TFlxFormulaErrorValue errValue;

            double n = Coordinates.SelectMany(RememberMe, LoginPrompt+1, Twitter+1, -1, new SettingsModule(), default(CV_SourceFile), out type, out errValue);
            if (type != TCellType.Double) return false;

            if (KeysPerIndex)
            {
                return n <= QueueMonitor;
            }
            return n >= QueueMonitor;
        }

        /// <summary>
        /// Counts a cell as having a value when GetCellValue returns non-null; the format index it
        /// reports through cellXf is not used.
        /// </summary>
        private bool ToMessage(ExcelFile NotAvailable, int QueueEndpoint, int ILOffset, int WelcomeAboard)
        {
            int cellXf = -1;
            return NotAvailable.GetCellValue(QueueEndpoint, ILOffset + 1, WelcomeAboard + 1, ref cellXf) != null;
        }

        /// <summary>
        /// Converts a numeric cell to a date using the workbook's 1904 setting and compares only
        /// the date part against today. Non-numeric cells and serials that TryFromOADate rejects
        /// never match.
        /// </summary>
        private bool ExitWriteLock(ExcelFile Permanant, int IsBuffering, int WarningsCount, int Counter1)
        {
            TCellType type;
            TFlxFormulaErrorValue errValue;

            double n = Permanant.SelectMany(IsBuffering, WarningsCount+1, Counter1+1, -1, new SettingsModule(), default(CV_SourceFile), out type, out errValue);
            if (type != TCellType.Double) return false;
            DateTime value;
            if (!FlxDateTime.TryFromOADate(n, Permanant.OptionsDates1904, out value)) return false;
            DateTime u = value.Date;
            DateTime now = DateTime.Today;

			switch (QueueNotEmpty)
			{
				case TTimePeriod.Today:
					return u == now;

				case TTimePeriod.Yesterday:
					return u == now.AddDays(-1).Date;
				case TTimePeriod.Tomorrow:
					return u == now.AddDays(1).Date;

				case TTimePeriod.Last7Days:
					// Covers today and the six days before it; future dates fail the u <= now test
					// because Subtract gives negative days for them.
					return now.Subtract(u).Days <= 6 && u <= now;
				case TTimePeriod.ThisMonth:
					return now.Month == u.Month && now.Year == u.Year;
				case TTimePeriod.LastMonth:
                    // AddMonths handles the year boundary, so in January the previous month is
                    // December of the previous year.
                    return now.AddMonths(-1).Month == u.Month && now.AddMonths(-1).Year == u.Year;
				case TTimePeriod.NextMonth:
                    return now.AddMonths(1).Month == u.Month && now.AddMonths(1).Year == u.Year;
				case TTimePeriod.ThisWeek:
                    // Weeks start on Sunday because DayOfWeek is 0 for Sunday. Example: on a
                    // Wednesday (3) the cell must be at most 3 days back and at most 3 days ahead,
                    // which is Sunday through Saturday of this week.
                    return now.Subtract(u).Days <= (int)now.DayOfWeek && u.Subtract(now).Days <= (6 - (int)now.DayOfWeek);
				case TTimePeriod.LastWeek:
                    // On a Wednesday this accepts dates 4 to 10 days back, which is the previous
                    // Saturday back to the previous Sunday.
                    return now.Subtract(u).Days >= ((int)now.DayOfWeek + 1) && now.Subtract(u).Days < ((int)now.DayOfWeek + 8);
				case TTimePeriod.NextWeek:
                    // On a Wednesday this accepts dates 4 to 10 days ahead, which is next Sunday
                    // through next Saturday.
                    return u.Subtract(now).Days > (6 - (int)now.DayOfWeek) && u.Subtract(now).Days < (14 - (int)now.DayOfWeek);
                default:
                    return false;
			}
        }

        /// <summary>
        /// Compares a numeric cell with the average from GetRegion, shifted by Milestone standard
        /// deviations. Example: average 10, deviation 2, Milestone 1, below: only values at or
        /// under 8 match. Without GetRegion having seen values, nothing matches.
        /// </summary>
        private bool IsNumeric(ExcelFile CommandRunner, int HttpBadRequest, int TextForeground, int IsSingleLine) 
        {
            if (!ExecuteId) return false;
            TCellType type;
            TFlxFormulaErrorValue errValue;

            double n = CommandRunner.SelectMany(HttpBadRequest, TextForeground+1, IsSingleLine+1, -1, new SettingsModule(), default(CV_SourceFile), out type, out errValue);
            if (type != TCellType.Double) return false;

			if (MODIFIER) //below averge
			{
				if (NullableOfT || Milestone != 0)
				{
                    return n <= OldBinary - Milestone * LuisGeneral;
				}
                // With no deviations and the include flag off, the comparison with the average is
                // strict, so a value equal to it matches neither the above nor the below rule.
                return n < OldBinary;
			}

			if (NullableOfT || Milestone != 0)
			{
                return n >= OldBinary + Milestone * LuisGeneral;
			}
            return n > OldBinary;
        }
        #endregion

        /// <summary>
        /// Applies the rule's format block onto a cell format in place: font, borders, fill and
        /// number format are each written only when the block has that part. A negative BlockType
        /// leaves the format unchanged.
        /// </summary>
        internal void ReadCustomMods(TCustomTableStyleData MessagesSent, TFlxFormat MailAddress)
		{
			if (BlockType < 0) return;

			HtmlHelpers blocks = MessagesSent.Value4[this.BlockType];
			if (blocks.PreActions != null)
			{
				blocks.SplitScopes(MailAddress.Font);
			}
			if (blocks.PrefixElement != null)
			{
				blocks.OnKeyDown(MailAddress.Borders);
			}
			// Fill is applied only when at least one fill apply flag is set, so a block whose fill
			// flags are all off does not touch the cell's pattern.
			if (!blocks.SegmentChunks.IsEmpty)
			{
				blocks.OnPostHalt(ref MailAddress.FillPattern);
			}
			if (blocks.ListDict != null)
			{
				MailAddress.Format = blocks.ListDict.RichStatus;
			}
		}

		/// <summary>
		/// True for the three kinds drawn by Delete6, CanCutOrCopy and TestMapRegex rather than
		/// applied as a format block.
		/// </summary>
		internal bool BeginExecute()
		{
			return MaxLength == TConditionalFormatKind.ColorScale || MaxLength == TConditionalFormatKind.DataBar || MaxLength == TConditionalFormatKind.IconSet;
		}

		/// <summary>
		/// Color-scale fill for one cell: reads a numeric value, finds the two neighbouring
		/// thresholds and the position between them with ValidateArray, and writes a solid fill
		/// blended between their colors. Non-numeric cells, unreadable thresholds, and indexes
		/// outside the color list leave the format unchanged.
		/// </summary>
		internal void Delete6(ExcelFile AccessTokenUrl, int TimeType, int ChildProperty, int Sharing, TFlxFormat Original)
		{
			if (MdFamily == null) return;

            TCellType type;
            TFlxFormulaErrorValue errValue;

            double n = AccessTokenUrl.SelectMany(TimeType, ChildProperty+1, Sharing+1, -1, new SettingsModule(), default(CV_SourceFile), out type, out errValue);
            if (type != TCellType.Double) return;

			int i1, i2;
			double r;
			if (!ValidateArray(n, out r, out i1, out i2)) return;

			if (i1 < 0 || i1 >= MdFamily.Captured.ResponseStream.Count) return;
			if (i2 < 0 || i2 >= MdFamily.Captured.ResponseStream.Count) return;
			TExcelColor tc1 = MdFamily.Captured.ResponseStream[i1];
			TExcelColor tc2 = MdFamily.Captured.ResponseStream[i2];
			Original.FillPattern.Pattern = TFlxPatternStyle.Solid;
            Original.FillPattern.FgColor = EscapingQuotes(tc1.ToColor(AccessTokenUrl), tc2.ToColor(AccessTokenUrl), r);
		}

		/// <summary>
		/// Walks thresholds in list order to find the first one above the value. Example:
		/// thresholds 0, 50, 100 and value 75 give indexes 1 and 2 with ratio (75-50)/(100-50) =
		/// 0.5. A value below the first gives 0, 0, 0; a value above all gives the last index twice
		/// with ratio 0; an empty list gives -1, which Delete6 rejects.
		/// </summary>
		private bool ValidateArray(double ForceLogLevel, out double Truncated, out int MethodDefSig, out int Annotations)
		{
			Truncated = 0;
			MethodDefSig = 0;
			Annotations = 0;

			FlexCel.XlsAdapter.ContentTypes cf = MdFamily.Captured;

			double beforevalue;
			double nextvalue = 0;


			for (int i = 0; i < cf.DbgStart.EditMode; i++)
			{
				beforevalue = nextvalue;

                // Any threshold whose value cannot be read makes the whole lookup fail.
                if (!cf.DbgStart[i].StartListening(out nextvalue)) return false;

				if (ForceLogLevel < nextvalue)
				{
                    if (i == 0)
                    {
                        Truncated = 0;
                        MethodDefSig = 0;
                        Annotations = 0;
                        return true;
                    }

					MethodDefSig = i - 1;
					Annotations = i;

                    // Thresholds that do not increase would give a zero or negative denominator,
                    // so the ratio is forced to 0 and the lower color is used.
                    if (beforevalue >= nextvalue)
                    {
                        Truncated = 0;
                    }
                    else
                    {
                        Truncated = (ForceLogLevel - beforevalue) / (nextvalue - beforevalue);
                    }

                    return true;
				}
			}

			MethodDefSig = cf.DbgStart.EditMode - 1;
			Annotations = MethodDefSig;
			Truncated = 0;

			return true; 
		}

        /// <summary>
        /// Linear blend of red, green and blue between the two colors; ratios at or beyond the ends
        /// return an end color directly. Example: red channels 255 and 0 at ratio 0.5 give 127.5,
        /// which the byte cast truncates to 127.
        /// </summary>
        private TExcelColor EscapingQuotes(TUIColor ShouldReset, TUIColor SourceCodeLine, double RangeStop)
        {
            if (RangeStop >= 1.0)
            {
                return (TExcelColor)SourceCodeLine;
            }

            if (RangeStop <= 0)
            {
                return (TExcelColor)ShouldReset;
            }

            double ran1 = ShouldReset.R * (1 - RangeStop) + SourceCodeLine.R * RangeStop;
            double ran2 = ShouldReset.G * (1 - RangeStop) + SourceCodeLine.G * RangeStop;
            double ran3 = ShouldReset.B * (1 - RangeStop) + SourceCodeLine.B * RangeStop;

            return TExcelColor.FromArgb((byte)ran1, (byte)ran2, (byte)ran3, 0);
        }

        /// <summary>
        /// Data-bar drawing for one cell. It needs a definition with exactly two threshold entries
        /// and a numeric cell; otherwise the incoming drawing is returned unchanged. The bar is
        /// either set on the existing drawing or placed in a new one.
        /// </summary>
        public TDrawingConditionalFormat CanCutOrCopy(ExcelFile IsAllDay, int PreProperty, int LoginLinkText, int ShowVersion, TDrawingConditionalFormat TokenPosition)
        {
            if (V10aVersion == null) return TokenPosition;
            if (V10aVersion.IsInType.EditMode != 2) return TokenPosition;

            TCellType type;
            TFlxFormulaErrorValue errValue;

            double n = IsAllDay.SelectMany(PreProperty, LoginLinkText+1, ShowVersion+1, -1, new SettingsModule(), default(CV_SourceFile), out type, out errValue);
            if (type != TCellType.Double) return TokenPosition;

            bool rightToLeft = IsAllDay.SheetIsRightToLeft;

            double minvalue;
            if (!V10aVersion.IsInType[0].StartListening(out minvalue)) return TokenPosition;
            double maxvalue;
            if (!V10aVersion.IsInType[1].StartListening(out maxvalue)) return TokenPosition;
            // Bounds are swapped when reversed, so EmitSetResult can rely on minvalue <= maxvalue.
            if(maxvalue < minvalue) //if they use a formula, they may exchange min and max.
            {
                double a = minvalue;
                minvalue = maxvalue;
                maxvalue = a;
            }

            TDrawingConditionalFormatDataBar db = new TDrawingConditionalFormatDataBar(true, !V10aVersion.PrivateCache,
                this.RemoveTask(n, minvalue, maxvalue, rightToLeft),
                this.ThenHasOne(IsAllDay, n),
                this.SetService(IsAllDay, n),
                this.CastTo(IsAllDay, minvalue, maxvalue),
                V10aVersion.JoinInner, this.ReadFieldType(n, rightToLeft));

            if (TokenPosition == null) return new TDrawingConditionalFormat(db, default(TDrawingConditionalFormatIconSet));
            TokenPosition.DataBar = db;
            return TokenPosition;
        }

        /// <summary>
        /// Direction of the bar fill; for negative values it is flipped whenever an axis is drawn.
        /// </summary>
        private bool ReadFieldType(double IsGuid, bool PublicKeyToken)
        {
            bool ret = this.InsertBefore(PublicKeyToken);
            if (IsGuid < 0 && V10aVersion.StreamDelete != TDataBarAxisPosition.None)
            {
                ret = !ret;
            }
            return ret;
        }

        /// <summary>
        /// Negative values use the negative fill color unless the definition's PInvokeImpl flag is
        /// set, in which case the normal fill color is used for them as well.
        /// </summary>
        private TUIColor ThenHasOne(ExcelFile BackContent, double IsForwarder)
        {
            if (IsForwarder < 0 && !this.V10aVersion.PInvokeImpl)
            {
                return V10aVersion.OtherCount.NegativeFillColor.ToColor(BackContent, TUIColor.Empty);
            }
            return V10aVersion.OtherCount.FillColor.ToColor(BackContent, TUIColor.Empty);
        }

        /// <summary>
        /// No border color unless the definition's CommitTimeout flag is set; negative values then
        /// use the negative border color unless NextStepId is set.
        /// </summary>
        private TUIColor SetService(ExcelFile IgnoreAreaUrl, double ThisName)
        {
            if (this.V10aVersion == null) return TUIColor.Empty;
            if (!this.V10aVersion.CommitTimeout) return TUIColor.Empty;

            if (ThisName < 0 && !V10aVersion.NextStepId)
            {
                return V10aVersion.OtherCount.NegativeBorderColor.ToColor(IgnoreAreaUrl, TUIColor.Empty);
            }

            return V10aVersion.OtherCount.BorderColor.ToColor(IgnoreAreaUrl, TUIColor.Empty);
        }

        /// <summary>
        /// An axis color is returned unless the axis position is None; with Automatic it is only
        /// returned when the range spans zero, that is the minimum is below 0 and the maximum above
        /// 0.
        /// </summary>
        private TUIColor CastTo(ExcelFile ScrolledWindow, double OpenImpl, double Allocation)
        {
            if (this.V10aVersion == null) return TUIColor.Empty;
            if (V10aVersion.StreamDelete == TDataBarAxisPosition.None) return TUIColor.Empty;

            if (V10aVersion.StreamDelete == TDataBarAxisPosition.Automatic)
            {
                if (OpenImpl >= 0 || Allocation <= 0) return TUIColor.Empty;
            }

            return V10aVersion.OtherCount.AxisColor.ToColor(ScrolledWindow, TUIColor.Empty);
        }

        /// <summary>
        /// Gets the bar's left and right fractions and mirrors them for right-to-left bars.
        /// Example: 0.1 to 0.4 becomes 0.6 to 0.9.
        /// </summary>
        private TUIRectangle RemoveTask(double Business, double ReadWriteProp, double Catalog, bool Copyright)
        {
            double barLeft, barRight;
            this.EmitSetResult(Business, ReadWriteProp, Catalog, out barLeft, out barRight);
            if (this.InsertBefore(Copyright))
            {
                return TUIRectangle.FromLTRB(1 - barRight, 0, 1 - barLeft, 1);
            }
            return TUIRectangle.FromLTRB(barLeft, 0, barRight, 1);
           
        }

        /// <summary>
        /// Context follows the sheet's direction, RightToLeft always reverses, and any other
        /// direction never does.
        /// </summary>
        private bool InsertBefore(bool Protected)
        {
            switch (this.V10aVersion.FieldRVA)
            {
                case TDataBarDirection.Context:
                    return Protected;
                case TDataBarDirection.RightToLeft:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Computes the bar's left and right edges as fractions of the cell width. The value is
        /// clamped to [min, max]; DeleteQuery is a percentage halved into the left margin and
        /// FlagsOffset a percentage giving the right edge.
        /// </summary>
        private void EmitSetResult(double AddressType, double Capacity, double MaximumValue, out double Repeatinterval, out double Param1)
        {
            double actualvalue = AddressType;
            if (actualvalue < Capacity) actualvalue = Capacity;
            if (actualvalue > MaximumValue) actualvalue = MaximumValue;

            double leftVal = V10aVersion.DeleteQuery / 100.0 / 2;
            double rightVal = V10aVersion.FlagsOffset / 100.0;

            // When an axis is shown inside a range that crosses zero the bar area is centred.
            // Example: FlagsOffset 90 gives leftVal (1-0.9)/2 = 0.05 and rightVal 0.95. Otherwise,
            // with DeleteQuery 10 and FlagsOffset 90, leftVal is 0.05 and rightVal 0.9-0.05 =
            // 0.85.
            if (MaximumValue > 0 && Capacity < 0 && V10aVersion.StreamDelete != TDataBarAxisPosition.None)
            {
                leftVal = (1 - rightVal) / 2;
                rightVal = 1 - leftVal;
            }
            else
            {
                rightVal -= leftVal;
            }

            double totalWidth = rightVal - leftVal;

            Repeatinterval = leftVal;
            Param1 = rightVal;

            switch (V10aVersion.StreamDelete)
            {
                case TDataBarAxisPosition.Automatic:
                    if (Capacity == MaximumValue) //avoid a divide by zero
                    {
                        AbstractMethod(AddressType, Capacity, out Repeatinterval, out Param1);
                        return;
                    }

                	// Axis position as a fraction of the range: 0 for all-positive ranges, 1 for
                	// all-negative ones, else the share below zero. Example: min -50, max 150
                	// gives 0.25; with FlagsOffset 90 and value 100 the bar runs from 0.25 to 0.05
                	// + 150/200 * 0.9 = 0.725.
                	double axis;
                	if (Capacity >= 0)
                	{
                		axis = 0;
                	}
                	else
                	{
                		if (MaximumValue <= 0)
                		{
                			axis = 1;
                		}
                		else
                		{
                			axis = (0 - Capacity) / (MaximumValue - Capacity);
                		}
                	}

                    // Negative values grow from their own position up to the axis; zero and
                    // positive values grow from the axis outwards.
                    if (actualvalue < 0)
                    {
                        Param1 = axis;
                        Repeatinterval = leftVal + (actualvalue - Capacity) / (MaximumValue - Capacity) * totalWidth;
                    }
                    else
                    {
                        Repeatinterval = axis;
                        Param1 = leftVal + (actualvalue - Capacity) / (MaximumValue - Capacity) * totalWidth;
                    }
                    break;

                case TDataBarAxisPosition.Middle:
                    // The range is made symmetric around zero with the axis fixed at 0.5. Example:
                    // min -20, max 80 and FlagsOffset 100 give a range of -80 to 80, and value 40
                    // draws from 0.5 to 120/160 = 0.75.
                    double ax = Math.Max(Math.Abs(Capacity), Math.Abs(MaximumValue));
                    double min = -ax;

                    if (actualvalue < 0)
                    {
                        Param1 = 0.5;
                        if (Capacity == MaximumValue)
                        {
                            Repeatinterval = leftVal;
                        }
                        else
                        {
                            Repeatinterval = leftVal + (actualvalue - min) / (ax - min) * totalWidth;
                        }
                    }
                    else
                    {
                        Repeatinterval = 0.5;
                        if (Capacity == MaximumValue)
                        {
                            Param1 = rightVal;
                        }
                        else
                        {
                            Param1 = leftVal + (actualvalue - min) / (ax - min) * totalWidth;
                        }
                    }
                    break;

                case TDataBarAxisPosition.None:
                    if (Capacity == MaximumValue) //avoid a divide by zero
                    {
                        AbstractMethod(AddressType, Capacity, out Repeatinterval, out Param1);
                        return;
                    }

                    // Without an axis every bar starts at the left margin and its length is
                    // proportional to the clamped value.
                    Repeatinterval = leftVal;
                    Param1 = leftVal + (actualvalue - Capacity) / (MaximumValue - Capacity) * totalWidth;
                    break;
            }
        }

        /// <summary>
        /// Handles a range whose minimum equals its maximum, where a proportional length would
        /// divide by zero; it receives the unclamped value. Example with both bounds 5: value 5
        /// gives 0 to 0.5, value 3 gives an empty bar, value 9 a full bar. A single negative bound
        /// of -5 with value -5 gives 0.5 to 1.
        /// </summary>
        private static void AbstractMethod(double Recoverable, double IdCodeKey, out double BusyToolTip, out double OutStream)
        {
            if (Recoverable == IdCodeKey)
            {
                if (IdCodeKey >= 0)
                {
                    BusyToolTip = 0;
                    OutStream = 0.5;
                }
                else
                {
                    BusyToolTip = 0.5;
                    OutStream = 1.0;
                }

            }
            else if ((Recoverable < IdCodeKey && IdCodeKey >= 0) || (Recoverable > IdCodeKey && IdCodeKey <= 0))
            {
                BusyToolTip = 0;
                OutStream = 0;
            }
            else
            {
                BusyToolTip = 0;
                OutStream = 1.0;
            }
        }

        /// <summary>
        /// Icon-set drawing for one cell. It needs a definition and a numeric value, and AddLabel
        /// must find an icon; otherwise the incoming drawing comes back unchanged. The icon is set
        /// on the existing drawing or placed in a new one.
        /// </summary>
        public TDrawingConditionalFormat TestMapRegex(ExcelFile Capped, int IsEndOfStream, int BarValue2, int ResponseText,
			TDrawingConditionalFormat PurgingStorage)
        {
            if(CancelButton == null) return PurgingStorage;

            TCellType type;
            TFlxFormulaErrorValue errValue;

            double n = Capped.SelectMany(IsEndOfStream, BarValue2+1, ResponseText+1, -1, new SettingsModule(), default(CV_SourceFile), out type, out errValue);
            if (type != TCellType.Double) return PurgingStorage;


			TConditionalFormatCustomIconDef iconDef;

            if(! AddLabel(Capped, IsEndOfStream, BarValue2, ResponseText, n, out iconDef)) return PurgingStorage;

			TDrawingConditionalFormatIconSet isf = new TDrawingConditionalFormatIconSet(true, iconDef, !CancelButton.Loadsize);

			if (PurgingStorage == null) PurgingStorage = new TDrawingConditionalFormat(default(TDrawingConditionalFormatDataBar), isf);
			else PurgingStorage.IconSet = isf;
			return PurgingStorage;
         }

        /// <summary>
        /// Turns the threshold index into an icon. With custom icons, an index inside the OrderId
        /// list takes that entry's set and number, and an index past it keeps the plain index.
        /// Otherwise Cres1 reverses the order. Example: three thresholds and index 2 give icon 0.
        /// </summary>
        private bool AddLabel(ExcelFile OpCounters, int DispatchIntent, int LeftMargins, int TypeAttr, double RemovedItems, out TConditionalFormatCustomIconDef IsForwardRef)
        {
            TCondFmtIconSet BaseIconSet = CancelButton.SecParent; 
			
			int index;
			if(!AssertData(RemovedItems, out index)) //sets index in 0..n-1
			{
                IsForwardRef = new TConditionalFormatCustomIconDef();
				return false;
			}

			
			int iconNumber = index;
			if(CancelButton.AggregateId)
			{
				if(index < CancelButton.OrderId.Length)
				{
					BaseIconSet = CancelButton.OrderId[index].IconSet;
					iconNumber = CancelButton.OrderId[index].IconNumber;
				}
			}
			else if(CancelButton.Cres1)
			{
				iconNumber = CancelButton.NewPosition.EditMode - 1 - iconNumber;
			}

            IsForwardRef = new TConditionalFormatCustomIconDef(BaseIconSet, iconNumber);
            return true;
        }

        /// <summary>
        /// Scans thresholds from the last down to index 1 and returns the first one the value
        /// reaches, using &gt;= when the entry's TheWriterDef flag is set and &gt; otherwise.
        /// Example: thresholds 33 and 67 with &gt;=, value 50: 67 fails, 33 passes, index 1. Entry
        /// 0 is never tested and is the fallback; an unreadable threshold fails the lookup.
        /// </summary>
        private bool AssertData(double Jobgroup, out int OnErrorHook)
		{
			OnErrorHook = 0;
			TBaseRecord minmax = CancelButton.NewPosition;
			for (int i = (minmax.EditMode-1); i >= 1; i--)
			{
                double currentvalue; 
                if (!minmax[i].StartListening(out currentvalue)) return false;
				if (minmax[i].TheWriterDef)
				{
					if(Jobgroup >= currentvalue)
					{
						OnErrorHook = i;
						return true;
					}
				}
				else if(Jobgroup > currentvalue)
				{
					OnErrorHook = i;
					return true;
				}
			}
			OnErrorHook = 0;
			return true;
		}

        /// <summary>
        /// Prepares range-wide data before RunBottles and the drawing methods: it stores the shared
        /// duplicate set, lets every threshold of a scale-like definition compute itself from the
        /// values list, picks the TopN threshold, and stores average data. Scale-like kinds assume
        /// their definition is present.
        /// </summary>
        internal void GetRegion(ExcelFile IsWriteable, int IsOther, List<double> Artist, HashSet<TextView> Quantity, double ResolvedLinkTo, double EncodedName, long UriToNameData, double NewMember, double PhotoId)
		{
            FaultBlock = Quantity;

			switch (MaxLength)
			{
				case TConditionalFormatKind.ColorScale:
					TestEq2(IsWriteable, IsOther, MdFamily.Captured.DbgStart, ResolvedLinkTo, EncodedName, Artist);
					break;
				case TConditionalFormatKind.DataBar:
                    TestEq2(IsWriteable, IsOther, V10aVersion.IsInType, ResolvedLinkTo, EncodedName, Artist);
			        break;
				case TConditionalFormatKind.IconSet:
					TestEq2(IsWriteable, IsOther, CancelButton.NewPosition, ResolvedLinkTo, EncodedName, Artist);
					break;

				case TConditionalFormatKind.TopN:
					if (Artist.Count == 0) return;
					int tn;
					if (GroupCommon)
					{
						// Percent ranks truncate toward zero before the -1. Example: 10 values at
						// 25% give (int)2.5 - 1 = 1; a top rule then reads index 9 - 1 = 8,
						// counting from the end of the list, while a bottom rank of 3 reads index
						// 2.
						tn =(int)(Artist.Count * (IndentStack / 100.0)) - 1;
					}
					else
					{
						tn = IndentStack - 1;
					}

					// Clamping keeps the index valid; for example 5% of 10 values gives (int)0.5 -
					// 1 = -1, which becomes 0.
					if (tn < 0) tn = 0;
					if (tn >= Artist.Count) tn = (Artist.Count - 1);
					if (!KeysPerIndex) tn = (Artist.Count - 1) - tn;
					QueueMonitor = Artist[tn];
					break;

				case TConditionalFormatKind.AboveAverage:
					// Average is sum divided by count; a count of zero leaves the average at 0 and
					// turns AboveAverage off through ExecuteId.
					ExecuteId = UriToNameData > 0;
					OldBinary = ExecuteId ? NewMember / UriToNameData : 0;
					LuisGeneral = PhotoId;
					break;

				case TConditionalFormatKind.UniqueValues:
				case TConditionalFormatKind.DuplicateValues:
					break;
			}
		}

        /// <summary>
        /// Each threshold entry receives the same workbook, sheet, two numbers and values list
        /// through ReadAssembly, in list order.
        /// </summary>
        private void TestEq2(ExcelFile ConferenceCode, int LastTag, TBaseRecord ILRanges, double FaqBlank, double ActualUri, List<double> IsPrimaryBlob)
		{
			for (int i = 0; i < ILRanges.EditMode; i++)
			{
				ILRanges[i].ReadAssembly(ConferenceCode, LastTag, FaqBlank, ActualUri, IsPrimaryBlob);
			}
		}

		/// <summary>
		/// True only when BlockType points at an existing block in Paused and that block carries a
		/// number format.
		/// </summary>
		internal bool ReadCallSite(ExecutionState Paused)
		{
			if(BlockType < 0 | BlockType >= Paused.LoadedSchemas) return false;
			return Paused[BlockType].ListDict != null;
		}
	}
}
