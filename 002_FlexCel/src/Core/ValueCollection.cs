/*
 * Evaluates spreadsheet functions that work over ranges and names. One family filters the rows of
 * a data range by a criteria range and folds one column of the matching rows into a count, sum,
 * minimum, maximum, average or single value. TestTwoInt64s reads the ranges and the field and
 * builds the criteria clauses into a BaseAuto. It then passes each matching value to the
 * subclass's Reset1, and the subclass's Evaluate turns that accumulated state into the result.
 * Other types take a square root of a base result, pick one of two values, apply bitwise and shift
 * operations, call a function value with argument values, and evaluate defined names or
 * user-defined functions with a recursion guard.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Base for the filtered-aggregate functions. Each subclass supplies only Reset1, which
    /// accumulates, and Evaluate, which creates the accumulator and reads the result from it.
    /// </summary>
    internal abstract class LinqTypeHelper : TFunctionToken
    {
        protected LinqTypeHelper(TParsedTokenKind MethodGroup, TFunctionAndCache BlogDate) : base(3, MethodGroup, BlogDate)
        {
        }

        /// <summary>
        /// Called once for each value taken from a matching data row. A non-null return stops the
        /// scan and becomes the function result, so an override returns an error object to abort or
        /// null to continue.
        /// </summary>
        protected abstract object Reset1(object DefaultCursor, BaseAuto IconSize);

        /// <summary>
        /// Pops the criteria range, the field and the data range, in that order. Each range must
        /// lie on one workbook and one sheet and span at least two rows, or ErrValue is returned.
        /// Returns null when the scan completes, so the caller then reads its answer from
        /// Partitions.
        /// </summary>
        internal object TestTwoInt64s(TParsedTokenList BinaryValue, BaseAuto Partitions, TFormulaCellContext ReadSymbols, TEvalState OpenRecent, TEvaluationId HeaderView)
        {
            // The first range read is used as the criteria: its header row is later matched
            // against the data header row.
            object oFrom = BinaryValue.TestMonthShift(ReadSymbols, OpenRecent, HeaderView);
            if (oFrom is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;
			TCellRef lfFrom, rtFrom;
			TFlxFormulaErrorValue errOf = TParsedToken.GetUrlHelper(oFrom, out lfFrom, out rtFrom, TFlxFormulaErrorValue.ErrValue);
			// Any result other than the cast 255 is an error and is returned as it is.
			if (errOf != (TFlxFormulaErrorValue)255) return errOf;
			if (!object.ReferenceEquals(lfFrom.Defaulto, rtFrom.Defaulto)) return TFlxFormulaErrorValue.ErrValue;
		    if (lfFrom.FireMethod != rtFrom.FireMethod) return TFlxFormulaErrorValue.ErrValue;

            // The first row of each range is a header, so a range of one row would leave no
            // criteria or data rows.
            if (lfFrom.GetterRole >= rtFrom.GetterRole) return TFlxFormulaErrorValue.ErrValue;

			object oKey = BinaryValue.EvaluateNextWith(ReadSymbols, PositionMode.TheDescription, OpenRecent, HeaderView);
            if (oKey is TFlxFormulaErrorValue) return oKey;

            object oWhere = BinaryValue.TestMonthShift(ReadSymbols, OpenRecent, HeaderView);
            if (oWhere is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;
            TCellRef lfWhrer, rtWhere;
            errOf = TParsedToken.GetUrlHelper(oWhere, out lfWhrer, out rtWhere, TFlxFormulaErrorValue.ErrValue);
            if (errOf != (TFlxFormulaErrorValue)255) return errOf;
			if (!object.ReferenceEquals(lfWhrer.Defaulto, rtWhere.Defaulto)) return TFlxFormulaErrorValue.ErrValue;
            if (lfWhrer.FireMethod != rtWhere.FireMethod) return TFlxFormulaErrorValue.ErrValue;

            if (lfWhrer.GetterRole >= rtWhere.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            // A text field is matched case-insensitively against the data header cells and gives a
            // 1-based column position. For example, headers in columns 3..6 with a match in column
            // 5 give k = 3.
            string key = oKey as string;
            int k = -1;
            if (key != null)
            {
                for (int i = lfWhrer.Scrollable; i <= rtWhere.Scrollable; i++)
                {
                    if (string.Equals(key, Convert.ToString(lfWhrer.Defaulto.Adjust(lfWhrer.FireMethod, lfWhrer.GetterRole, i, -1,
                        OpenRecent, HeaderView), CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase))
                        {
                            k = i - lfWhrer.Scrollable + 1;
                            break;
                        }
                }
            }
            else
            {
                 double d;
                 // A non-text field must convert to a number, which is floored, so 2.7 selects
                 // column position 2. A value that cannot convert gives ErrValue.
                 if (!TParsedToken.Whitespace(oKey, out d, ReadSymbols.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

                 k = (int)Math.Floor(d);
            }

            // k must lie in 1..width. With columns 3..6 the width is 4, so 0, 5, or the -1 left by
            // an unmatched text field all give ErrValue.
            if( k <= 0 || k > rtWhere.Scrollable - lfWhrer.Scrollable + 1) return TFlxFormulaErrorValue.ErrValue;

			// Criteria columns are tied to data columns through the header-text map. The data
			// header row is handed on so that formula clauses can use it.
			SubModule acValues = AddTopLevel(ReadSymbols.Workbook, lfWhrer, rtWhere, OpenRecent, HeaderView);
			RemoveUnary(ReadSymbols.Workbook, Partitions, lfFrom, rtFrom, acValues, OpenRecent, HeaderView, lfWhrer.GetterRole);

			// The absolute column to aggregate. With the data range starting at column 3 and k =
			// 3, this is 3+3-1 = 5.
			return KeyDown6(ReadSymbols.Workbook, Partitions, lfWhrer, rtWhere, lfWhrer.Scrollable+k-1, OpenRecent, HeaderView);
        }

		/// <summary>
		/// Maps header text to its absolute column across the given header row. Null or empty
		/// headers are skipped. A repeated header keeps its leftmost column, because later entries
		/// never overwrite an existing key.
		/// </summary>
		private static SubModule AddTopLevel(ExcelFile ValueString, TCellRef AfterMap, TCellRef SessionState, TEvalState Durable, TEvaluationId PublicProperty)
		{
			SubModule acValues = new SubModule();
			for (int thumbsup = AfterMap.Scrollable; thumbsup <= SessionState.Scrollable; thumbsup++)
			{
                object cv = TParsedToken.ReadFile(AfterMap.Defaulto.Adjust(
                    AfterMap.FireMethod, AfterMap.GetterRole, thumbsup, -1, Durable, PublicProperty),
                    ValueString.OptionsDates1904);

				if (cv == null) continue;
                
                string aKey = Convert.ToString(cv, CultureInfo.CurrentCulture);
				if (aKey == null || aKey.Length == 0) continue;

				if (!acValues.ContainsKey(aKey))
					acValues[aKey] = thumbsup;
			}
			return acValues;
		}

		/// <summary>
		/// For each criteria header column, gives the matching data column from the map, or -1 when
		/// the text is not present. The array is indexed relative to the left criteria column.
		/// </summary>
		private static int[] ClearChanges(ExcelFile SUCCEEDED, TCellRef MediaPath, TCellRef ThirdOne, SubModule IsBoolean, TEvalState ByteProperty, TEvaluationId ItemType)		
		{
			int[] acIndexes = new int[ThirdOne.Scrollable-MediaPath.Scrollable+1];
			for (int i = MediaPath.Scrollable; i <= ThirdOne.Scrollable; i++)
			{
                string cv = Convert.ToString(TParsedToken.ReadFile(MediaPath.Defaulto.Adjust(
                    MediaPath.FireMethod, MediaPath.GetterRole, i, -1, ByteProperty, ItemType), SUCCEEDED.OptionsDates1904),
                    CultureInfo.CurrentCulture);

				if (IsBoolean.TryGetValue(cv, out int idx))				
					acIndexes[i-MediaPath.Scrollable] = idx;
				else
					acIndexes[i-MediaPath.Scrollable] = -1;
			}
			return acIndexes;
		}

		/// <summary>
		/// Fills ParsedValue.StaticField with one clause array per criteria row below the header,
		/// each as wide as the criteria range. Clauses are packed from index 0, so empty cells
		/// leave trailing nulls, which MiDarkPurple reads as the end of the row.
		/// </summary>
		private static void RemoveUnary(ExcelFile KeyMap, BaseAuto ParsedValue, TCellRef LBracketToken, TCellRef BookingPlace, SubModule Comment, TEvalState ContentVisible, TEvaluationId LineEnding, int EndTag)
		{

			int[] acIndexes = ClearChanges(KeyMap, LBracketToken, BookingPlace, Comment, ContentVisible, LineEnding);
			
			ParsedValue.StaticField = new EventField[BookingPlace.GetterRole-LBracketToken.GetterRole][];
			int row = 0;
			for (int j = LBracketToken.GetterRole+1;  j <= BookingPlace.GetterRole; j++)
			{
				int col = 0;
				ParsedValue.StaticField[row] = new EventField[BookingPlace.Scrollable-LBracketToken.Scrollable+1];
				for (int i = LBracketToken.Scrollable; i <= BookingPlace.Scrollable; i++)
				{
					int iIndex = acIndexes[i-LBracketToken.Scrollable];
					// A criteria column whose header names no data column is only accepted when it
					// holds a formula or a value that UpdateSeats reports as ok.
					if (iIndex < 0)
					{
						object obj = LBracketToken.Defaulto.GetKey(LBracketToken.FireMethod, j, i, -1, ContentVisible, LineEnding);
						if  (obj == null) continue; //Null conditions are ignored.
						TFormula formula = obj as TFormula;
						if (formula != null)
						{
							//By Formula.
							ParsedValue.StaticField[row][col] = new UnfocusData(formula.ToAbsolute, LBracketToken.Defaulto, LBracketToken.FireMethod, new SuperKlass(j, 0, i, 0), EndTag);
							col++;
							continue;
						}
						else
						{
							bool ok;
							// A true result with ok set skips the cell. Every other value falls
							// through to the error clause below.
							if (TParsedToken.UpdateSeats(obj, out ok))
							{
								if (ok) continue;
							}
						}

						/////Error Value
						ParsedValue.StaticField[row][0] = new DockGroupType();
						break;
					}


					object cv = TParsedToken.ReadFile(LBracketToken.Defaulto.Adjust(LBracketToken.FireMethod, j, i, -1, ContentVisible, LineEnding), KeyMap.OptionsDates1904);
					if (cv == null) continue;
					// Builds a clause that tests a data row's value in column iIndex against this
					// criteria cell. Empty criteria cells add no clause.
					ParsedValue.StaticField[row][col] = SpecBaseBase.IsContributing(cv, iIndex, true);
					col++;
					
				}
				row++;
			}
		}

		/// <summary>
		/// Combines the clauses of one criteria row with AND. It returns true at the first null
		/// slot or at the end, and false at the first clause that does not hold. A row with no
		/// clauses therefore matches every data row.
		/// </summary>
		private static bool MiDarkPurple(ExcelFile Coffeescript, TEvalState Command1, TEvaluationId IsArbiterOnly, int BytesCopied, int NLogDir, EventField[] Setter)
		{
			for (int i = 0; i < Setter.Length; i++)
			{
				EventField clause = Setter[i];
				if (clause == null) return true;
				if (!clause.ExitProcess(Coffeescript, Command1, IsArbiterOnly, BytesCopied, NLogDir))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Combines the criteria rows with OR: a data row matches when any one criteria row accepts
		/// it.
		/// </summary>
		private static bool CaptureHeader(ExcelFile MonthlyToken, TEvalState Studio, TEvaluationId OneTimeMode, BaseAuto LoggedInUser, int TextLength, int JobHasFired)
		{
			for (int i = 0; i < LoggedInUser.StaticField.Length; i++)
			{
				if (MiDarkPurple(MonthlyToken, Studio, OneTimeMode, TextLength, JobHasFired, LoggedInUser.StaticField[i])) 
					return true;
			}
			return false;
		}

		/// <summary>
		/// Walks the data rows below the header in order. For each matching row it reads column
		/// Elements and feeds that value to Reset1, returning the first non-null result or null
		/// after the last row.
		/// </summary>
		private object KeyDown6(ExcelFile Services, BaseAuto Renderers, TCellRef CorValue, TCellRef FooValue, int Elements, TEvalState Invoker, TEvaluationId HasFields)
		{
			for (int i = CorValue.GetterRole+1; i <= FooValue.GetterRole; i++)
			{
				if (CaptureHeader(CorValue.Defaulto, Invoker, HasFields, Renderers, CorValue.FireMethod, i))
				{				
					object oValue = TParsedToken.ReadFile(CorValue.Defaulto.Adjust(CorValue.FireMethod, i, Elements, -1, Invoker, HasFields), Services.OptionsDates1904);
					object rs = Reset1(oValue, Renderers);
					if (rs != null) return rs;
				}
			}
			return null;
		}		
    }

    /// <summary>
    /// Counts the matching values that are numbers. Text, empty cells and errors are ignored, so 3,
    /// "a" and 5 give 2.
    /// </summary>
    internal sealed class LeafModifier : LinqTypeHelper
    {
        internal LeafModifier(TParsedTokenKind MainRuleSet, TFunctionAndCache IsAggregate) : base(MainRuleSet, IsAggregate)
        {
        }

        protected override object Reset1(object RequestedBy, BaseAuto WaitingForLock)
        {
            if (RequestedBy is double)
            {
                WaitingForLock.ChildValidator++;
            }

            return null;
        }

        /// <summary>
        /// A fresh BaseAuto per call keeps one evaluation's totals apart from the next. A non-null
        /// rs is an error from the arguments or from Reset1.
        /// </summary>
        internal override object Evaluate(TParsedTokenList TokenValidator, TFormulaCellContext ObjectId, TRangeAggregator EpochPosition, TEvalState CanEvaluate, TEvaluationId Website)
        {
            BaseAuto internalTempAry;
            internalTempAry = new BaseAuto();
            object rs = TestTwoInt64s(TokenValidator, internalTempAry, ObjectId,
                CanEvaluate, Website);
            
            if (rs != null) return rs;

            return (internalTempAry.ChildValidator);
        }
    }

    /// <summary>
    /// Sums the matching numbers, so 2 and 5 give 7. An error value in a matching cell stops the
    /// scan and is returned.
    /// </summary>
    internal sealed class BsonTrie : LinqTypeHelper
    {
        internal BsonTrie(TParsedTokenKind ReceiveCalls, TFunctionAndCache ClassMap) : base(ReceiveCalls, ClassMap)
        {
        }

        protected override object Reset1(object Template, BaseAuto IsFolded)
        {
            if (Template is TFlxFormulaErrorValue) return (Template);

            if (Template is double)
            {
                IsFolded.Paintcan = IsFolded.Paintcan + (double)Template;
            }

            return null;
        }
        internal override object Evaluate(TParsedTokenList CanSet, TFormulaCellContext Finder, TRangeAggregator TestCollection, TEvalState Bounds, TEvaluationId ActiveRoute)
        {
            BaseAuto internalTempAry;
            internalTempAry = new BaseAuto();
            object rs = TestTwoInt64s(CanSet, internalTempAry, Finder,
                Bounds, ActiveRoute);
            
            if (rs != null) return rs;

            return (internalTempAry.Paintcan);
        }
    }

	/// <summary>
	/// Minimum of the matching numbers. While FuntionalTest is set, the next number is taken as is
	/// and the flag is cleared; after that, only smaller numbers replace it. So 4, 1, 7 give 1.
	/// </summary>
	internal sealed class FakeInputModel : LinqTypeHelper
	{
		internal FakeInputModel(TParsedTokenKind InStream, TFunctionAndCache FilteredItems) : base(InStream, FilteredItems)
		{}

		protected override object Reset1(object Buffers, BaseAuto MetaWriteRole)
		{
			if (Buffers is TFlxFormulaErrorValue) return (Buffers);

			if (Buffers is double)
			{
				if (MetaWriteRole.FuntionalTest || ((double)Buffers < MetaWriteRole.Paintcan))
				{
					MetaWriteRole.Paintcan = (double)Buffers;
					MetaWriteRole.FuntionalTest = false;
				}
			}
			return null;
		}
		internal override object Evaluate(TParsedTokenList HasDynamic, TFormulaCellContext IsHoisted, TRangeAggregator VariableInfo, TEvalState EndDateTime, TEvaluationId LastChangeDate)
		{
			BaseAuto internalTempAry;
			internalTempAry = new BaseAuto();
			object rs = TestTwoInt64s(HasDynamic, internalTempAry, IsHoisted,
				EndDateTime, LastChangeDate);
            
			if (rs != null) return rs;

			return (internalTempAry.Paintcan);
		}
	}

	/// <summary>
	/// Maximum of the matching numbers, using the same first-value flag as the minimum. So 4, 1, 7
	/// give 7.
	/// </summary>
	internal sealed class ServiceManager : LinqTypeHelper
	{
		internal ServiceManager(TParsedTokenKind Assemblies, TFunctionAndCache IsUnpausing) : base(Assemblies, IsUnpausing)
		{}

		protected override object Reset1(object NamespaceURI, BaseAuto IsUnsafe)
		{
			if (NamespaceURI is TFlxFormulaErrorValue) return (NamespaceURI);

			if (NamespaceURI is double)
			{
				if (IsUnsafe.FuntionalTest || ((double)NamespaceURI > IsUnsafe.Paintcan))
				{
					IsUnsafe.Paintcan = (double)NamespaceURI;
					IsUnsafe.FuntionalTest = false;
				}
			}
			return null;
		}
		internal override object Evaluate(TParsedTokenList Provider, TFormulaCellContext AnotherValue, TRangeAggregator Declaration, TEvalState OhlohUser, TEvaluationId Maximumspeed)
		{
			BaseAuto internalTempAry;
			internalTempAry = new BaseAuto();
			object rs = TestTwoInt64s(Provider, internalTempAry, AnotherValue,
				OhlohUser, Maximumspeed);
            
			if (rs != null) return rs;

			return (internalTempAry.Paintcan);
		}
	}

	/// <summary>
	/// Average of the matching numbers: 3, 5 and 10 give a count of 3, a sum of 18 and a result of
	/// 6.
	/// </summary>
	internal sealed class StringLiteral : LinqTypeHelper
	{
		internal StringLiteral(TParsedTokenKind ListItemValue, TFunctionAndCache SharedSet) : base(ListItemValue, SharedSet)
		{}

		protected override object Reset1(object VimBuffer, BaseAuto MySyntaxErrors)
		{
			if (VimBuffer is TFlxFormulaErrorValue) return (VimBuffer);

			if (VimBuffer is double)
			{
				MySyntaxErrors.ChildValidator++;
				MySyntaxErrors.Paintcan += (double)VimBuffer;
			}
			return null;
		}
		internal override object Evaluate(TParsedTokenList CreateStream, TFormulaCellContext DownloadedPath, TRangeAggregator LayoutName, TEvalState Protection, TEvaluationId NextInChain)
		{
			BaseAuto internalTempAry;
			internalTempAry = new BaseAuto();
			object rs = TestTwoInt64s(CreateStream, internalTempAry, DownloadedPath,
				Protection, NextInChain);
            
			if (rs != null) return rs;
			// No numeric matches would divide by zero, so ErrDiv0 is returned instead.
			if (internalTempAry.ChildValidator == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return (internalTempAry.Paintcan / internalTempAry.ChildValidator);
		}
	}

	/// <summary>
	/// Returns the value from exactly one matching row.
	/// </summary>
	internal sealed class PopOperation : LinqTypeHelper
	{
		internal PopOperation(TParsedTokenKind PrimaryKeySql, TFunctionAndCache Platform) : base(PrimaryKeySql, Platform)
		{}

		protected override object Reset1(object CustomType, BaseAuto Output)
		{
			//Can't check for errors here.
			if (Output.ChildValidator > 0) return TFlxFormulaErrorValue.ErrNum;
			Output.ChildValidator++;
			Output.StartPos = CustomType;
			return null;
		}
		internal override object Evaluate(TParsedTokenList Active, TFormulaCellContext VisibilityMask, TRangeAggregator CallLocation, TEvalState MaxColor, TEvaluationId FavIcon)
		{
			BaseAuto internalTempAry;
			internalTempAry = new BaseAuto();
			object rs = TestTwoInt64s(Active, internalTempAry, VisibilityMask,
				MaxColor, FavIcon);
            
			if (rs != null) return rs;
			// Zero matching rows give ErrValue.
			if (internalTempAry.ChildValidator != 1) return TFlxFormulaErrorValue.ErrValue;
			return (internalTempAry.StartPos);
		}
	}

	/// <summary>
	/// Square root of the base result when it is a double, so 9 gives 3. Errors and other results
	/// pass through unchanged.
	/// </summary>
	internal sealed class Twitter : SampleDialog
	{
		internal Twitter(TParsedTokenKind PaymentId, TFunctionAndCache Lexeme, int Answer) : base(PaymentId, Lexeme, Answer)
		{}
		internal override object Evaluate(TParsedTokenList StartsWithAny, TFormulaCellContext Value3, TRangeAggregator HasElements, TEvalState ImportPaths, TEvaluationId NextRowKey)
		{
			object rs = base.Evaluate(StartsWithAny, Value3, HasElements, ImportPaths, NextRowKey);
			if(rs is double v1) return Math.Sqrt(v1);
			return rs;
		}
	}

	internal sealed class FakeRouteCache : TFunctionToken
	{
		internal FakeRouteCache(int DataUri, TParsedTokenKind FormId, TFunctionAndCache SpacePaths) :  base(DataUri, FormId, SpacePaths)
		{}
		internal override object Evaluate(TParsedTokenList Sources, TFormulaCellContext RootNamespace, TRangeAggregator Password, TEvalState CurrentContext, TEvaluationId MaxPoolSize)
		{
		    // With more than one argument, two values are popped. The first popped is returned,
		    // but only after the second also evaluates without error. With one argument, that
		    // value is returned. An error from either is returned first.
		    object tempV1 = null;
			if (FArgCount > 1)
			{
	            object temp1 = Sources.EvaluateNext(RootNamespace, CurrentContext, MaxPoolSize);
				if (temp1 is TFlxFormulaErrorValue) return temp1;
				tempV1 = temp1;
			}


            object tempV2 = Sources.EvaluateNext(RootNamespace, CurrentContext, MaxPoolSize);
			if (tempV2 is TFlxFormulaErrorValue) return tempV2;

			if(FArgCount > 1) return tempV1;
			return tempV2;
		}
	}

	/// <summary>
	/// The three bitwise classes pass the same constructor values to the base and differ only in
	/// the operator applied to the two longs.
	/// </summary>
	internal class SqlQuery : InfoModule //Bitwise And
	{
		internal SqlQuery(TParsedTokenKind ShowEmails, TFunctionAndCache SortDirection) : base(ShowEmails, SortDirection, 0, 0XFFFFFFFFFFFFL, 0, 0XFFFFFFFFFFFFL, false, false)
		{}

		protected override object ToUInt64(long SelectItem, long EmailContent)
		{
			return SelectItem & EmailContent;
		}
	}

	internal class ModuleTable : InfoModule //BitWise Or
	{
		internal ModuleTable(TParsedTokenKind SiteUrl, TFunctionAndCache Favicon) : base(SiteUrl, Favicon, 0, 0XFFFFFFFFFFFFL, 0, 0XFFFFFFFFFFFFL, false, false)
		{}

		protected override object ToUInt64(long Beaker, long SelectLambda)
		{
			return Beaker | SelectLambda;
		}
	}

	internal class HtmlStylizer : InfoModule //BitWise XOr
	{
		internal HtmlStylizer(TParsedTokenKind UseProperties, TFunctionAndCache FaqBlank) : base(UseProperties, FaqBlank, 0, 0XFFFFFFFFFFFFL, 0, 0XFFFFFFFFFFFFL, false, false)
		{}

		protected override object ToUInt64(long AsNullableGuid, long SelectionEnd)
		{
			return AsNullableGuid ^ SelectionEnd;
		}
	}

	internal class ForwardedModel : InfoModule //Shift left
	{
		/// <summary>
		/// The first operand is the shift count and the second is the value, and a negative count
		/// shifts the other way. So (2, 5) gives 20 and (-1, 8) gives 4.
		/// </summary>
		internal ForwardedModel(TParsedTokenKind AddComments, TFunctionAndCache FacebookName) : base(AddComments, FacebookName, -53, 53, 0, 0XFFFFFFFFFFFFL, true, false)
		{}
		protected override object ToUInt64(long ConfigLock, long MailSourceType)
		{
			if (ConfigLock < 0) 
				return MailSourceType >> (int)(-ConfigLock); 

			return MailSourceType << (int)(ConfigLock); 
		}
	}
    
	internal class SspiHandle : InfoModule //Shift right
	{
		/// <summary>
		/// The mirror of the left shift: (2, 20) gives 5 and (-2, 5) gives 20.
		/// </summary>
		internal SspiHandle(TParsedTokenKind SubClassMaps, TFunctionAndCache NonceLength) : base(SubClassMaps, NonceLength, -53, 53, 0, 0XFFFFFFFFFFFFL, true, false)
		{}
		protected override object ToUInt64(long CollectionType, long RegisterMap)
		{
			if (CollectionType < 0) 
				return RegisterMap << (int)(-CollectionType); 

			return RegisterMap >> (int)(CollectionType); 
		}
	}

	internal sealed class InstallBuilder : TFunctionToken
	{
		internal InstallBuilder(int ShortcutKey, TParsedTokenKind BuiltInClient, TFunctionAndCache VisualLine) : base(ShortcutKey, BuiltInClient, VisualLine)
		{}

		internal override object Evaluate(TParsedTokenList ParentItem, TFormulaCellContext TypeExpression, TRangeAggregator IsAbsoluteUrl, TEvalState EventCategory, TEvaluationId NonceStrength)
		{
			return SerializeNode(ParentItem, TypeExpression, IsAbsoluteUrl, EventCategory, NonceStrength, false);
		}

		private object SerializeNode(TParsedTokenList WMajority, TFormulaCellContext QueryUri, TRangeAggregator ImagePathName, TEvalState TimerService, TEvaluationId ModelBinders, bool PreferTable)
		{
			// Nesting deeper than MaxLambdaRecursion gives ErrNum before anything is evaluated.
			if (TimerService.VersionField.SectionType > FlexCelConfig.MaxLambdaRecursion) 
				return TFlxFormulaErrorValue.ErrNum;

			if (FArgCount < 1) 
				return TFlxFormulaErrorValue.ErrNA;


			// The final token is the callee, so only FArgCount-1 argument values are collected.
			GetCommand[] newd = new GetCommand[FArgCount-1];
			// Filled from the end because the token list yields the last argument first.
			for (int i = FArgCount-2; i >= 0; i--)
			{
				// The position saved here is handed to FillProperties after the argument is
				// evaluated. If Retrieve then reports false, the call gives ErrNA.
				int callIndex = WMajority.AssignTest();
				object val;
				// In reference context the argument is kept as it evaluates, possibly a range.
				// Otherwise it is reduced to a single value through GetValidators.
				if (PreferTable) 
					val = WMajority.TestMonthShift(QueryUri, TimerService, ModelBinders);
				else
					val = TParsedToken.GetValidators(WMajority.EvaluateNextWith(QueryUri, EventC.Deleted, TimerService, ModelBinders), true, QueryUri.Dates1904);

                newd[i] = new GetCommand(null, val);

				WMajority.FillProperties(callIndex);
				if (!WMajority.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

			}

            // The depth is read before NullSafeTrim pushes the arguments and compared again after
            // the finally block pops them. A mismatch gives ErrValue.
            int code = TimerService.VersionField.SectionType;
            TimerService.VersionField.NullSafeTrim(newd);
            object str;
            try
            {
                TParsedToken ni1 = WMajority.CreateCommand();
                // doLater holds only when a next token exists and LoadPublicKey accepts it for
                // this cell context.
                bool doLater = (ni1 != null) && ni1.LoadPublicKey(QueryUri);

                str = WMajority.EvaluateNext(QueryUri, TimerService, ModelBinders);
                // In reference context with doLater, the result cannot be a reference: an error is
                // passed on, and anything else becomes ErrRef.
                if (PreferTable & doLater)
                {
                    if (str is TFlxFormulaErrorValue) return str;
                    else return TFlxFormulaErrorValue.ErrRef;
                }

                // A callable result is resolved with the pushed arguments.
                if (str is ScriptBundle fe)
                {
                    str = fe.ResolvePrefix(QueryUri, ImagePathName, TimerService, ModelBinders);
                }
                else
                {
                    // A non-callable, non-error result becomes ErrRef when the callee is a name
                    // token, and ErrValue otherwise.
                    if (!doLater)
                    {
                        if (!(str is TFlxFormulaErrorValue))
                        {
                            if (ni1 is ColorFunction) str = TFlxFormulaErrorValue.ErrRef;
                            else str = TFlxFormulaErrorValue.ErrValue;
                        }
                    }
                }
            }
            finally
            {
                // Pops the argument frame even when evaluation throws or returns early, keeping
                // pushes and pops balanced.
                TimerService.VersionField.GetSessionID();
            }
            if (str is TFlxFormulaErrorValue) return str;
           

            if (code != TimerService.VersionField.SectionType)  //This should never happen.
                return TFlxFormulaErrorValue.ErrValue;

			return (str);
		}

		internal override object ReadResolution(TParsedTokenList DateTime2, TFormulaCellContext CodeSize, TEvalState DelaySign, TEvaluationId ShowEndOfLine)
		{
			// Entry point for reference context: the same call path with PreferTable set and
			// ContinueType.NextPos as the aggregator.
			return SerializeNode(DateTime2, CodeSize, ContinueType.NextPos, DelaySign, ShowEndOfLine, true);
		}
	}

    /// <summary>
    /// Infrastructure
    /// </summary>
	internal class ColorFunction : TParsedToken
	{
		/// <summary>
		/// Index of the name in the workbook, passed to PopBack and compared for equality in
		/// GetCursorPos.
		/// </summary>
		internal int DefaultLocale;
		/// <summary>
		/// Reported by TokenKind. ForController overwrites it on this same instance and returns the
		/// instance.
		/// </summary>
		private TParsedTokenKind EqualValues;
		/// <summary>
		/// Counts nested Evaluate and ReadResolution calls on this same instance. Each entry
		/// increments it and a finally block decrements it, so it returns to zero after the
		/// outermost call.
		/// </summary>
		private int Template; //this is to find deep circular references, before the thread is exhausted and causes a stackoverflow.
		
		internal ColorFunction(TParsedTokenKind HandlerFactory, int ScopeCompleted)
			: base(0)
		{
			EqualValues = HandlerFactory;
			DefaultLocale = ScopeCompleted;
		}

        internal override TParsedTokenKind TokenKind
    	{
            get
			{
				return EqualValues;
			}
	    }
		internal override TParsedToken ForController(TParsedTokenKind ReservedSeats, TTokenCache AddReferences)
		{
			EqualValues = ReservedSeats;
			return this;}

		/// <summary>
		/// Return value is an error or ErrName
		/// </summary>
		protected object GetScore(TFormulaCellContext RotateCW, TUnsupportedFormulaErrorType ResultType, string EntireSurface)
		{
			// Records the unsupported-formula kind and name on the cell context before answering
			// ErrName.
			RotateCW.ListIterations(ResultType, EntireSurface);
			return TFlxFormulaErrorValue.ErrName;
		}

        /// <summary>
        /// Return Value is an error or the result of the user defined function.
        /// </summary>
		protected object WordFromBlank(string MarginSize, TFormulaCellContext NestedStruct, TEvalState LuisServiceIds, TEvaluationId DECREASING)
		{
			// A SectionType of 0 means no argument frame is present, so there is nothing to call
			// with.
			if (LuisServiceIds.VersionField.SectionType == 0) return TFlxFormulaErrorValue.ErrName;

			// The arguments of the current frame, converted using the workbook's date system.
			object[] args = LuisServiceIds.VersionField.FolderExists(NestedStruct.Dates1904);

            // The active sheet is restored in the outer finally block whatever the user function
            // does to it.
            int ActiveSheet = NestedStruct.Workbook.ActiveSheet;
            try
            {
                // FindBaseEvents is paired with SendError in the inner finally block, so the
                // pairing holds on exceptions too.
                NestedStruct.Workbook.FindBaseEvents(LuisServiceIds, DECREASING);
                try
                {
                    // The row and column passed to the function are offset by 1. For example,
                    // Emails 4 with Committed2 0 gives 5.
                    return Commit(NestedStruct.Workbook, LuisServiceIds, DECREASING, NestedStruct.Workbook.EvaluateUserDefinedFunction(MarginSize,
                        new TUdfEventArgs(NestedStruct.Workbook, NestedStruct.Sheet, NestedStruct.Emails + 1 + NestedStruct.Committed2, NestedStruct.Serializer + 1 + NestedStruct.Factory), args), NestedStruct.Dates1904);
                }
                finally
                {
                    NestedStruct.Workbook.SendError();
                }
            }
            finally
            {
                NestedStruct.Workbook.ActiveSheet = ActiveSheet;
            }
		}

		/// <summary>
		/// An empty file name means the same workbook. Otherwise IsGlobal looks up the named file,
		/// and a null result gives ErrValue in Commit.
		/// </summary>
		private static ExcelFile OnErrorMethod(ExcelFile GetIsSpecified, TXls3DRange PrivateBinPath)
		{
			if (string.IsNullOrEmpty(PrivateBinPath.FileName)) return GetIsSpecified;
			else return GetIsSpecified.IsGlobal(PrivateBinPath.FileName);
		}

		/// <summary>
		/// Returns the value or an error
		/// </summary>
		[return: Alias("TFormulaValue")]
		private object Commit(ExcelFile ShowBaseTypes, TEvalState InsertColumns, TEvaluationId Pencil, object Counter5, bool CurrentChar)
		{
			// A single cell in the same file returns that cell's value. A range spanning two
			// sheets gives ErrValue. Otherwise a 2D array is built with [0,0] at the top-left
			// cell, so rows 2..4 and columns 1..2 give a 3×2 array.
			if (Counter5 is TXls3DRange xlsRef)
			{
				if (xlsRef.IsOneCell && string.IsNullOrEmpty(xlsRef.FileName)) return ShowBaseTypes.Adjust(xlsRef.Sheet1, xlsRef.Top, xlsRef.Left, -1, InsertColumns, Pencil);
				if (xlsRef.Sheet1 != xlsRef.Sheet2) return TFlxFormulaErrorValue.ErrValue;

				ExcelFile xls = OnErrorMethod(ShowBaseTypes, xlsRef);
				if (xls == null) return TFlxFormulaErrorValue.ErrValue;
				
				object[,] ret = new object[xlsRef.Bottom - xlsRef.Top + 1, xlsRef.Right - xlsRef.Left + 1];
				for(int row = xlsRef.Top; row <= xlsRef.Bottom; row++)
				{
					for (int col = xlsRef.Left; col <= xlsRef.Right; col++)
					{
						ret[row-xlsRef.Top, col-xlsRef.Left] = xls.Adjust(xlsRef.Sheet1, row, col, -1, InsertColumns, Pencil);
					}
				}
				return ret;
			}
			// Any other result is reduced through GetValidators with its flag set to false.
			return TParsedToken.GetValidators(Counter5, false, CurrentChar);
		}

        internal override bool ColorCompare(TFormulaCellContext Identity)
        {
            // True when PopBack reports this name as a formula; the name text and constant flag
            // are ignored.
            Identity.Workbook.PopBack(DefaultLocale, out string name, out bool isFormula, out _);
            return isFormula;
        }

        /// <summary>
        /// Tries to find the node of the name. Returns true if HasText is the node to continue with.
        /// </summary>
        /// <param name="OwnerName"> Either a value (if returns false) or null (if returns true).
		/// Value could be an error.</param>
		protected virtual bool DetectNetFx(TParsedTokenList VarCallsites, TFormulaCellContext CanToggle, TRangeAggregator FinallyToken,
			out object OwnerName, out TParsedTokenList HasText, TEvalState IsOperator, TEvaluationId NumberOfHits)
		{
			// Checks run in this order. A constant gives ErrNA. A formula name calls a defined
			// function, or gives a MissingFunction ErrName when none is defined. A non-formula
			// name gives an ExternalReference ErrName. A missing or empty definition gives
			// ErrName. Only what remains returns true with HasText.
			HasText = CanToggle.Workbook.PopBack(DefaultLocale, out string fName, out bool IsFormula, out bool isConstant);
            if (isConstant)
            {
                OwnerName = TFlxFormulaErrorValue.ErrNA;
                return false;
            }
            if (fName != null)
			{
                if(IsFormula)
                {
                    if (!CanToggle.Workbook.IsDefinedFunction(fName))
                    {
                        OwnerName = GetScore(CanToggle, TUnsupportedFormulaErrorType.MissingFunction, fName);
                        return false;
                    }

                    OwnerName = WordFromBlank(fName, CanToggle, IsOperator, NumberOfHits);
                    return false;
                }

                OwnerName = GetScore(CanToggle, TUnsupportedFormulaErrorType.ExternalReference, fName);
                return false;
			}
			
			if (HasText is null || HasText.IsEmpty)
			{
				OwnerName = TFlxFormulaErrorValue.ErrName;
				return false;
			}

			OwnerName = null;
			return true;

		}

		internal override object Evaluate(TParsedTokenList BirthYear, TFormulaCellContext OutputValues, 
			TRangeAggregator AsOfUtc, TEvalState CurrentProcess, TEvaluationId BufferedOutput)
		{
			// Past the limit, a CircularReference is recorded and ErrName is returned instead of
			// recursing further.
			if (Template > FlexCelConfig.MaxLambdaRecursion) //This is to find deep circular references, before the thread is exhausted and causes a stackoverflow.
			{
				OutputValues.ListIterations(TUnsupportedFormulaErrorType.CircularReference, string.Empty);
				return TFlxFormulaErrorValue.ErrName;
			}
			Template++;
			try
			{
				if (!DetectNetFx(BirthYear, OutputValues, AsOfUtc, out object oRet,
					out TParsedTokenList cNode, CurrentProcess, BufferedOutput)) return oRet;

				// The name's definition is evaluated with the same aggregator and state as the
				// caller.
				return cNode.FindNode(OutputValues, AsOfUtc, CurrentProcess, BufferedOutput);
			}
			finally
			{
				Template--;
			}
		}

		internal override object ReadResolution(TParsedTokenList ExitKind, TFormulaCellContext Editor, TEvalState Adress, TEvaluationId Warning)
		{
			if (Template > FlexCelConfig.MaxLambdaRecursion) //This is to find deep circular references, before the thread is exhausted and causes a stackoverflow.
			{
				Editor.ListIterations(TUnsupportedFormulaErrorType.CircularReference, string.Empty);
				return TFlxFormulaErrorValue.ErrName;
			}
			Template++;
			try
			{
                if (!DetectNetFx(ExitKind, Editor, ContinueType.NextPos, out object oRet,
                out TParsedTokenList cNode, Adress, Warning)) return oRet;

				// Reference-context evaluation of the definition goes through NDCTest instead of
				// FindNode.
				return cNode.NDCTest(Editor, Adress, Warning);
			}
			finally
			{
				Template--;
			}
			
		}

        /// <summary>
        /// Two name tokens are equal only when the base comparison holds, the other token is a
        /// ColorFunction, and both the name index and the token kind match.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken LastUsedAt)
			{
				if (!base.GetCursorPos(LastUsedAt)) return false;
                if (LastUsedAt is not ColorFunction fri) return false;
                
                if (fri.DefaultLocale != DefaultLocale) return false;
				if (fri.EqualValues != EqualValues) return false;
				return true;
			}

	}
}
