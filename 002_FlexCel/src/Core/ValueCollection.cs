using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Base for the database functions. Each subclass gathers matching values through Reset1 into a
    /// Nested accumulator and turns the accumulator into a result.
    /// </summary>
    internal abstract class LinqTypeHelper : Evaluator
    {
        protected LinqTypeHelper(SortHelpers MethodGroup, ArrayWrapper BlogDate) : base(3, MethodGroup, BlogDate)
        {
        }

        /// <summary>
        /// Called once for each matching database row with that row's field value. A non-null
        /// return stops the scan and becomes the result, which is how errors and early failures
        /// propagate.
        /// </summary>
        protected abstract object Reset1(object DefaultCursor, Nested IconSize);

        internal object TestTwoInt64s(BaseClass BinaryValue, Nested Partitions, InsertMarker ReadSymbols, StopOption OpenRecent, MyEnum2 HeaderView)
        {
            object oFrom = BinaryValue.SetLabel(ReadSymbols, OpenRecent, HeaderView);
            if (oFrom is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;
			EventQuery lfFrom, rtFrom;
			TFlxFormulaErrorValue errOf = CheckIdWindow.GetUrlHelper(oFrom, out lfFrom, out rtFrom, TFlxFormulaErrorValue.ErrValue);
			if (errOf != (TFlxFormulaErrorValue)255) return errOf;
			// Both corners must come from the same workbook instance and the same sheet; 3D ranges
			// are rejected.
			if (!object.ReferenceEquals(lfFrom.FirstString, rtFrom.FirstString)) return TFlxFormulaErrorValue.ErrValue;
		    if (lfFrom.Chunk0 != rtFrom.Chunk0) return TFlxFormulaErrorValue.ErrValue;

            // The range needs a header row plus at least one data row, so a single-row range is
            // rejected.
            if (lfFrom.BotToUser >= rtFrom.BotToUser) return TFlxFormulaErrorValue.ErrValue;

			object oKey = BinaryValue.GetStore(ReadSymbols, LeafCmplx80.Underlying, OpenRecent, HeaderView);
            if (oKey is TFlxFormulaErrorValue) return oKey;

            object oWhere = BinaryValue.SetLabel(ReadSymbols, OpenRecent, HeaderView);
            if (oWhere is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;
            EventQuery lfWhrer, rtWhere;
            errOf = CheckIdWindow.GetUrlHelper(oWhere, out lfWhrer, out rtWhere, TFlxFormulaErrorValue.ErrValue);
            if (errOf != (TFlxFormulaErrorValue)255) return errOf;
			if (!object.ReferenceEquals(lfWhrer.FirstString, rtWhere.FirstString)) return TFlxFormulaErrorValue.ErrValue;
            if (lfWhrer.Chunk0 != rtWhere.Chunk0) return TFlxFormulaErrorValue.ErrValue;

            if (lfWhrer.BotToUser >= rtWhere.BotToUser) return TFlxFormulaErrorValue.ErrValue;

            string key = oKey as string;
            int k = -1;
            if (key != null)
            {
                // A text field is matched against the header row without regard to case. The first
                // match wins, and k is the 1-based column, so a match in the third column gives k
                // = 3.
                for (int i = lfWhrer.Thumbsup; i <= rtWhere.Thumbsup; i++)
                {
                    if (string.Equals(key, Convert.ToString(lfWhrer.FirstString.CanExecuteRedo(lfWhrer.Chunk0, lfWhrer.BotToUser, i, -1,
                        OpenRecent, HeaderView), CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase))
                        {
                            k = i - lfWhrer.Thumbsup + 1;
                            break;
                        }
                }
            }
            else
            {
                 double d;
                 if (!CheckIdWindow.SetHint(oKey, out d, ReadSymbols.PageWrite)) return TFlxFormulaErrorValue.ErrValue;

                 // A numeric field is floored to a column position, so 2.7 selects the second
                 // column. Values below 1 are caught by the range check that follows.
                 k = (int)Math.Floor(d);
            }

            // k must lie from 1 to the width of the range. For a range four columns wide, 0 and 5
            // both give #VALUE!.
            if( k <= 0 || k > rtWhere.Thumbsup - lfWhrer.Thumbsup + 1) return TFlxFormulaErrorValue.ErrValue;

			// The criteria are built against the database headers, then the rows of the database
			// are tested against those criteria.
			SubModule acValues = AddTopLevel(ReadSymbols.HeadersIndex, lfWhrer, rtWhere, OpenRecent, HeaderView);
			RemoveUnary(ReadSymbols.HeadersIndex, Partitions, lfFrom, rtFrom, acValues, OpenRecent, HeaderView, lfWhrer.BotToUser);

			// The column passed on is absolute: the left column of the database plus k - 1.
			return KeyDown6(ReadSymbols.HeadersIndex, Partitions, lfWhrer, rtWhere, lfWhrer.Thumbsup+k-1, OpenRecent, HeaderView);
        }

		/// <summary>
		/// Maps header text to its column number. Empty or null headers are skipped, and when a
		/// header repeats, the first column keeps it.
		/// </summary>
		private static SubModule AddTopLevel(ExcelFile ValueString, EventQuery AfterMap, EventQuery SessionState, StopOption Durable, MyEnum2 PublicProperty)
		{
			SubModule acValues = new SubModule();
			for (int thumbsup = AfterMap.Thumbsup; thumbsup <= SessionState.Thumbsup; thumbsup++)
			{
                object cv = CheckIdWindow.GetPart(AfterMap.FirstString.CanExecuteRedo(
                    AfterMap.Chunk0, AfterMap.BotToUser, thumbsup, -1, Durable, PublicProperty),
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
		/// For each criteria column, returns the database column with the same header, or -1 when
		/// no database header matches. The lookup is exact on the text, unlike the case-insensitive
		/// field match.
		/// </summary>
		private static int[] ClearChanges(ExcelFile SUCCEEDED, EventQuery MediaPath, EventQuery ThirdOne, SubModule IsBoolean, StopOption ByteProperty, MyEnum2 ItemType)		
		{
			int[] acIndexes = new int[ThirdOne.Thumbsup-MediaPath.Thumbsup+1];
			for (int i = MediaPath.Thumbsup; i <= ThirdOne.Thumbsup; i++)
			{
                string cv = Convert.ToString(CheckIdWindow.GetPart(MediaPath.FirstString.CanExecuteRedo(
                    MediaPath.Chunk0, MediaPath.BotToUser, i, -1, ByteProperty, ItemType), SUCCEEDED.OptionsDates1904),
                    CultureInfo.CurrentCulture);

				if (IsBoolean.TryGetValue(cv, out int idx))				
					acIndexes[i-MediaPath.Thumbsup] = idx;
				else
					acIndexes[i-MediaPath.Thumbsup] = -1;
			}
			return acIndexes;
		}

		/// <summary>
		/// Builds one clause row for each criteria row below the header, so a criteria range with
		/// rows 1 to 3 gives 2 rows. Clauses fill each row from the left, and any unused trailing
		/// slots stay null.
		/// </summary>
		private static void RemoveUnary(ExcelFile KeyMap, Nested ParsedValue, EventQuery LBracketToken, EventQuery BookingPlace, SubModule Comment, StopOption ContentVisible, MyEnum2 LineEnding, int EndTag)
		{

			int[] acIndexes = ClearChanges(KeyMap, LBracketToken, BookingPlace, Comment, ContentVisible, LineEnding);
			
			// The header row is excluded, hence bottom minus top with no +1.
			ParsedValue.ExpectedOutput = new Entity[BookingPlace.BotToUser-LBracketToken.BotToUser][];
			int row = 0;
			for (int j = LBracketToken.BotToUser+1;  j <= BookingPlace.BotToUser; j++)
			{
				int col = 0;
				ParsedValue.ExpectedOutput[row] = new Entity[BookingPlace.Thumbsup-LBracketToken.Thumbsup+1];
				for (int i = LBracketToken.Thumbsup; i <= BookingPlace.Thumbsup; i++)
				{
					int iIndex = acIndexes[i-LBracketToken.Thumbsup];
					if (iIndex < 0)
					{
						object obj = LBracketToken.FirstString.GetKey(LBracketToken.Chunk0, j, i, -1, ContentVisible, LineEnding);
						// An empty criteria cell adds no clause, so it restricts nothing.
						if  (obj == null) continue; //Null conditions are ignored.
						TFormula formula = obj as TFormula;
						if (formula != null)
						{
							//By Formula.
							ParsedValue.ExpectedOutput[row][col] = new Scenarios(formula.ToAbsolute, LBracketToken.FirstString, LBracketToken.Chunk0, new SuperKlass(j, 0, i, 0), EndTag);
							col++;
							continue;
						}
						else
						{
							bool ok;
							if (CheckIdWindow.HandleEsc(obj, out ok))
							{
								// A value that HandleEsc reports as acceptable is ignored like an
								// empty cell. Any other value in an unmatched column makes the
								// whole row an error clause.
								if (ok) continue;
							}
						}

						/////Error Value
						ParsedValue.ExpectedOutput[row][0] = new DockGroupType();
						break;
					}


					object cv = CheckIdWindow.GetPart(LBracketToken.FirstString.CanExecuteRedo(LBracketToken.Chunk0, j, i, -1, ContentVisible, LineEnding), KeyMap.OptionsDates1904);
					if (cv == null) continue;
					ParsedValue.ExpectedOutput[row][col] = MongoQueryable.IsContributing(cv, iIndex, true);
					col++;
					
				}
				row++;
			}
		}

		/// <summary>
		/// The clauses in one row are combined with AND. The first null slot ends the row, because
		/// clauses are packed from the left. A row with no clauses matches every record.
		/// </summary>
		private static bool MiDarkPurple(ExcelFile Coffeescript, StopOption Command1, MyEnum2 IsArbiterOnly, int BytesCopied, int NLogDir, Entity[] Setter)
		{
			for (int i = 0; i < Setter.Length; i++)
			{
				Entity clause = Setter[i];
				if (clause == null) return true;
				if (!clause.GetXsdType(Coffeescript, Command1, IsArbiterOnly, BytesCopied, NLogDir))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Criteria rows are combined with OR: a record matches if any single row accepts it.
		/// </summary>
		private static bool CaptureHeader(ExcelFile MonthlyToken, StopOption Studio, MyEnum2 OneTimeMode, Nested LoggedInUser, int TextLength, int JobHasFired)
		{
			for (int i = 0; i < LoggedInUser.ExpectedOutput.Length; i++)
			{
				if (MiDarkPurple(MonthlyToken, Studio, OneTimeMode, TextLength, JobHasFired, LoggedInUser.ExpectedOutput[i])) 
					return true;
			}
			return false;
		}

		/// <summary>
		/// Scans the database rows below the header and passes the field of each matching row to
		/// Reset1, in row order.
		/// </summary>
		private object KeyDown6(ExcelFile Services, Nested Renderers, EventQuery CorValue, EventQuery FooValue, int Elements, StopOption Invoker, MyEnum2 HasFields)
		{
			for (int i = CorValue.BotToUser+1; i <= FooValue.BotToUser; i++)
			{
				if (CaptureHeader(CorValue.FirstString, Invoker, HasFields, Renderers, CorValue.Chunk0, i))
				{				
					object oValue = CheckIdWindow.GetPart(CorValue.FirstString.CanExecuteRedo(CorValue.Chunk0, i, Elements, -1, Invoker, HasFields), Services.OptionsDates1904);
					object rs = Reset1(oValue, Renderers);
					if (rs != null) return rs;
				}
			}
			return null;
		}		
    }

    internal sealed class LeafModifier : LinqTypeHelper
    {
        internal LeafModifier(SortHelpers MainRuleSet, ArrayWrapper IsAggregate) : base(MainRuleSet, IsAggregate)
        {
        }

        /// <summary>
        /// Counts numeric fields only. Text, blanks and errors in matching rows are not counted and
        /// do not stop the scan.
        /// </summary>
        protected override object Reset1(object RequestedBy, Nested WaitingForLock)
        {
            if (RequestedBy is double)
            {
                WaitingForLock.ChildValidator++;
            }

            return null;
        }

        internal override object HashSettings(BaseClass TokenValidator, InsertMarker ObjectId, CastTask EpochPosition, StopOption CanEvaluate, MyEnum2 Website)
        {
            Nested internalTempAry;
            internalTempAry = new Nested();
            object rs = TestTwoInt64s(TokenValidator, internalTempAry, ObjectId,
                CanEvaluate, Website);
            
            if (rs != null) return rs;

            return (internalTempAry.ChildValidator);
        }
    }

    internal sealed class BsonTrie : LinqTypeHelper
    {
        internal BsonTrie(SortHelpers ReceiveCalls, ArrayWrapper ClassMap) : base(ReceiveCalls, ClassMap)
        {
        }

        /// <summary>
        /// Sums numbers. The first error value found in a matching row ends the evaluation with
        /// that error.
        /// </summary>
        protected override object Reset1(object Template, Nested IsFolded)
        {
            if (Template is TFlxFormulaErrorValue) return (Template);

            if (Template is double)
            {
                IsFolded.Paintcan = IsFolded.Paintcan + (double)Template;
            }

            return null;
        }
        internal override object HashSettings(BaseClass CanSet, InsertMarker Finder, CastTask TestCollection, StopOption Bounds, MyEnum2 ActiveRoute)
        {
            Nested internalTempAry;
            internalTempAry = new Nested();
            object rs = TestTwoInt64s(CanSet, internalTempAry, Finder,
                Bounds, ActiveRoute);
            
            if (rs != null) return rs;

            return (internalTempAry.Paintcan);
        }
    }

	internal sealed class FakeInputModel : LinqTypeHelper
	{
		internal FakeInputModel(SortHelpers InStream, ArrayWrapper FilteredItems) : base(InStream, FilteredItems)
		{}

		/// <summary>
		/// Minimum. While FuntionalTest is set, the next number is taken as the starting value, and
		/// later numbers replace it only if smaller.
		/// </summary>
		protected override object Reset1(object Buffers, Nested MetaWriteRole)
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
		internal override object HashSettings(BaseClass HasDynamic, InsertMarker IsHoisted, CastTask VariableInfo, StopOption EndDateTime, MyEnum2 LastChangeDate)
		{
			Nested internalTempAry;
			internalTempAry = new Nested();
			object rs = TestTwoInt64s(HasDynamic, internalTempAry, IsHoisted,
				EndDateTime, LastChangeDate);
            
			if (rs != null) return rs;

			return (internalTempAry.Paintcan);
		}
	}

	internal sealed class ServiceManager : LinqTypeHelper
	{
		internal ServiceManager(SortHelpers Assemblies, ArrayWrapper IsUnpausing) : base(Assemblies, IsUnpausing)
		{}

		/// <summary>
		/// Maximum, kept with the same FuntionalTest first-value rule as the minimum.
		/// </summary>
		protected override object Reset1(object NamespaceURI, Nested IsUnsafe)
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
		internal override object HashSettings(BaseClass Provider, InsertMarker AnotherValue, CastTask Declaration, StopOption OhlohUser, MyEnum2 Maximumspeed)
		{
			Nested internalTempAry;
			internalTempAry = new Nested();
			object rs = TestTwoInt64s(Provider, internalTempAry, AnotherValue,
				OhlohUser, Maximumspeed);
            
			if (rs != null) return rs;

			return (internalTempAry.Paintcan);
		}
	}

	internal sealed class StringLiteral : LinqTypeHelper
	{
		internal StringLiteral(SortHelpers ListItemValue, ArrayWrapper SharedSet) : base(ListItemValue, SharedSet)
		{}

		/// <summary>
		/// Keeps a count and a running total so the average is total / count. Fields of 2 and 4
		/// give 6 / 2 = 3.
		/// </summary>
		protected override object Reset1(object VimBuffer, Nested MySyntaxErrors)
		{
			if (VimBuffer is TFlxFormulaErrorValue) return (VimBuffer);

			if (VimBuffer is double)
			{
				MySyntaxErrors.ChildValidator++;
				MySyntaxErrors.Paintcan += (double)VimBuffer;
			}
			return null;
		}
		internal override object HashSettings(BaseClass CreateStream, InsertMarker DownloadedPath, CastTask LayoutName, StopOption Protection, MyEnum2 NextInChain)
		{
			Nested internalTempAry;
			internalTempAry = new Nested();
			object rs = TestTwoInt64s(CreateStream, internalTempAry, DownloadedPath,
				Protection, NextInChain);
            
			if (rs != null) return rs;
			// No numeric matches means a zero count, which is reported as #DIV/0!.
			if (internalTempAry.ChildValidator == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return (internalTempAry.Paintcan / internalTempAry.ChildValidator);
		}
	}

	internal sealed class PopOperation : LinqTypeHelper
	{
		internal PopOperation(SortHelpers PrimaryKeySql, ArrayWrapper Platform) : base(PrimaryKeySql, Platform)
		{}

		/// <summary>
		/// Single-value lookup. A second matching row gives #NUM!, whatever its value.
		/// </summary>
		protected override object Reset1(object CustomType, Nested Output)
		{
			//Can't check for errors here.
			if (Output.ChildValidator > 0) return TFlxFormulaErrorValue.ErrNum;
			Output.ChildValidator++;
			Output.StartPos = CustomType;
			return null;
		}
		internal override object HashSettings(BaseClass Active, InsertMarker VisibilityMask, CastTask CallLocation, StopOption MaxColor, MyEnum2 FavIcon)
		{
			Nested internalTempAry;
			internalTempAry = new Nested();
			object rs = TestTwoInt64s(Active, internalTempAry, VisibilityMask,
				MaxColor, FavIcon);
            
			if (rs != null) return rs;
			// Zero matches give #VALUE!. Exactly one gives the stored field as it is, which may be
			// an error or text.
			if (internalTempAry.ChildValidator != 1) return TFlxFormulaErrorValue.ErrValue;
			return (internalTempAry.StartPos);
		}
	}

	/// <summary>
	/// Takes the square root of the variance computed by the base class. Errors pass through
	/// unchanged.
	/// </summary>
	internal sealed class Twitter : SampleDialog
	{
		internal Twitter(SortHelpers PaymentId, ArrayWrapper Lexeme, int Answer) : base(PaymentId, Lexeme, Answer)
		{}
		internal override object HashSettings(BaseClass StartsWithAny, InsertMarker Value3, CastTask HasElements, StopOption ImportPaths, MyEnum2 NextRowKey)
		{
			object rs = base.HashSettings(StartsWithAny, Value3, HasElements, ImportPaths, NextRowKey);
			if(rs is double v1) return Math.Sqrt(v1);
			return rs;
		}
	}

	internal sealed class FakeRouteCache : Evaluator
	{
		internal FakeRouteCache(int DataUri, SortHelpers FormId, ArrayWrapper SpacePaths) :  base(DataUri, FormId, SpacePaths)
		{}
		internal override object HashSettings(BaseClass Sources, InsertMarker RootNamespace, CastTask Password, StopOption CurrentContext, MyEnum2 MaxPoolSize)
		{
		    object tempV1 = null;
			// Both arguments are always evaluated so that each one is taken off the evaluation
			// stack. An error in either is returned, but with two arguments the result is the
			// first value read.
			if (AllEscaped > 1)
			{
	            object temp1 = Sources.InsertItemAt(RootNamespace, CurrentContext, MaxPoolSize);
				if (temp1 is TFlxFormulaErrorValue) return temp1;
				tempV1 = temp1;
			}


            object tempV2 = Sources.InsertItemAt(RootNamespace, CurrentContext, MaxPoolSize);
			if (tempV2 is TFlxFormulaErrorValue) return tempV2;

			if(AllEscaped > 1) return tempV1;
			return tempV2;
		}
	}

	internal class SqlQuery : InfoModule //Bitwise And
	{
		/// <summary>
		/// Operands must lie from 0 to 0xFFFFFFFFFFFF, which is 2^48 - 1.
		/// </summary>
		internal SqlQuery(SortHelpers ShowEmails, ArrayWrapper SortDirection) : base(ShowEmails, SortDirection, 0, 0XFFFFFFFFFFFFL, 0, 0XFFFFFFFFFFFFL, false, false)
		{}

		protected override object ToUInt64(long SelectItem, long EmailContent)
		{
			return SelectItem & EmailContent;
		}
	}

	internal class ModuleTable : InfoModule //BitWise Or
	{
		internal ModuleTable(SortHelpers SiteUrl, ArrayWrapper Favicon) : base(SiteUrl, Favicon, 0, 0XFFFFFFFFFFFFL, 0, 0XFFFFFFFFFFFFL, false, false)
		{}

		protected override object ToUInt64(long Beaker, long SelectLambda)
		{
			return Beaker | SelectLambda;
		}
	}

	internal class HtmlStylizer : InfoModule //BitWise XOr
	{
		internal HtmlStylizer(SortHelpers UseProperties, ArrayWrapper FaqBlank) : base(UseProperties, FaqBlank, 0, 0XFFFFFFFFFFFFL, 0, 0XFFFFFFFFFFFFL, false, false)
		{}

		protected override object ToUInt64(long AsNullableGuid, long SelectionEnd)
		{
			return AsNullableGuid ^ SelectionEnd;
		}
	}

	internal class ForwardedModel : InfoModule //Shift left
	{
		/// <summary>
		/// The shift count may lie from -53 to 53, and a negative count shifts the other way.
		/// Shifting 1 by 3 gives 8, and shifting 8 by -3 gives 1.
		/// </summary>
		internal ForwardedModel(SortHelpers AddComments, ArrayWrapper FacebookName) : base(AddComments, FacebookName, -53, 53, 0, 0XFFFFFFFFFFFFL, true, false)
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
		/// The mirror of the left shift: a negative count shifts left instead.
		/// </summary>
		internal SspiHandle(SortHelpers SubClassMaps, ArrayWrapper NonceLength) : base(SubClassMaps, NonceLength, -53, 53, 0, 0XFFFFFFFFFFFFL, true, false)
		{}
		protected override object ToUInt64(long CollectionType, long RegisterMap)
		{
			if (CollectionType < 0) 
				return RegisterMap << (int)(-CollectionType); 

			return RegisterMap >> (int)(CollectionType); 
		}
	}

	internal sealed class InstallBuilder : Evaluator
	{
		internal InstallBuilder(int ShortcutKey, SortHelpers BuiltInClient, ArrayWrapper VisualLine) : base(ShortcutKey, BuiltInClient, VisualLine)
		{}

		internal override object HashSettings(BaseClass ParentItem, InsertMarker TypeExpression, CastTask IsAbsoluteUrl, StopOption EventCategory, MyEnum2 NonceStrength)
		{
			return SerializeNode(ParentItem, TypeExpression, IsAbsoluteUrl, EventCategory, NonceStrength, false);
		}

		private object SerializeNode(BaseClass WMajority, InsertMarker QueryUri, CastTask ImagePathName, StopOption TimerService, MyEnum2 ModelBinders, bool PreferTable)
		{
			// Stops lambda recursion beyond the configured depth with #NUM! before the stack runs
			// out.
			if (TimerService.Layer.SectionType > FlexCelConfig.MaxLambdaRecursion) 
				return TFlxFormulaErrorValue.ErrNum;

			if (AllEscaped < 1) 
				return TFlxFormulaErrorValue.ErrNA;


			// The last argument is the lambda itself, so AllEscaped - 1 values are bound. They are
			// taken off the stack last to first, which is why the array is filled from the end.
			ToDoStrings[] newd = new ToDoStrings[AllEscaped-1];
			for (int i = AllEscaped-2; i >= 0; i--)
			{
				int callIndex = WMajority.Collect();
				object val;
				if (PreferTable) 
					val = WMajority.SetLabel(QueryUri, TimerService, ModelBinders);
				else
					val = CheckIdWindow.AtMinute(WMajority.GetStore(QueryUri, EventC.Deleted, TimerService, ModelBinders), true, QueryUri.PageWrite);

                newd[i] = new ToDoStrings(null, val);

				// Moves back to the saved position after each argument is read. A failing
				// GetLines4 means the arguments could not be read, which gives #N/A.
				WMajority.TryMoveToAnyOf(callIndex);
				if (!WMajority.GetLines4()) return TFlxFormulaErrorValue.ErrNA;

			}

            int code = TimerService.Layer.SectionType;
            // The bound values are pushed for the duration of the call. The finally block pops
            // them even when an exception occurs, so the stack depth matches the recorded code
            // afterwards.
            TimerService.Layer.AddAssignment(newd);
            object str;
            try
            {
                CheckIdWindow ni1 = WMajority.CreateCommand();
                bool doLater = (ni1 != null) && ni1.ColorCompare(QueryUri);

                str = WMajority.InsertItemAt(QueryUri, TimerService, ModelBinders);
                // When a reference is expected and the name is a formula to be run later, anything
                // other than an error becomes #REF!.
                if (PreferTable & doLater)
                {
                    if (str is TFlxFormulaErrorValue) return str;
                    else return TFlxFormulaErrorValue.ErrRef;
                }

                // Only a lambda expression is invoked. Any other non-error value becomes #REF! for
                // a name node and #VALUE! otherwise.
                if (str is FnExpr fe)
                {
                    str = fe.ContainsPoint(QueryUri, ImagePathName, TimerService, ModelBinders);
                }
                else
                {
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
                TimerService.Layer.GetSentences4();
            }
            if (str is TFlxFormulaErrorValue) return str;
           

            // A changed depth means the push and pop calls did not balance, so the result is not
            // trusted.
            if (code != TimerService.Layer.SectionType)  //This should never happen.
                return TFlxFormulaErrorValue.ErrValue;

			return (str);
		}

		internal override object SwapPoints(BaseClass DateTime2, InsertMarker CodeSize, StopOption DelaySign, MyEnum2 ShowEndOfLine)
		{
			return SerializeNode(DateTime2, CodeSize, PersonError.SignedKey, DelaySign, ShowEndOfLine, true);
		}
	}

    /// <summary>
    /// Infrastructure
    /// </summary>
	internal class ColorFunction : CheckIdWindow
	{
		internal int DefaultLocale;
		private SortHelpers EqualValues;
		/// <summary>
		/// Incremented on each entry and decremented in finally, so it always reflects the current
		/// nesting depth, even after an exception.
		/// </summary>
		private int Template; //this is to find deep circular references, before the thread is exhausted and causes a stackoverflow.
		
		internal ColorFunction(SortHelpers HandlerFactory, int ScopeCompleted)
			: base(0)
		{
			EqualValues = HandlerFactory;
			DefaultLocale = ScopeCompleted;
		}

        internal override SortHelpers IncludeLinks
    	{
            get
			{
				return EqualValues;
			}
	    }
		internal override CheckIdWindow UnZipCatalog(SortHelpers ReservedSeats, EmailAdapter AddReferences)
		{
			EqualValues = ReservedSeats;
			return this;}

		/// <summary>
		/// Return value is an error or ErrName
		/// </summary>
		protected object TriggerInvoke(InsertMarker RotateCW, TUnsupportedFormulaErrorType ResultType, string EntireSurface)
		{
			RotateCW.GetCaretLine(ResultType, EntireSurface);
			return TFlxFormulaErrorValue.ErrName;
		}

        /// <summary>
        /// Return Value is an error or the result of the user defined function.
        /// </summary>
		protected object TrySetValue1(string MarginSize, InsertMarker NestedStruct, StopOption LuisServiceIds, MyEnum2 DECREASING)
		{
			// User-defined functions only run inside a pushed argument frame. Without one, the
			// name is unknown.
			if (LuisServiceIds.Layer.SectionType == 0) return TFlxFormulaErrorValue.ErrName;

			object[] args = LuisServiceIds.Layer.FolderExists(NestedStruct.PageWrite);

            // The active sheet is saved here and restored in finally, because the user function
            // may change it.
            int ActiveSheet = NestedStruct.HeadersIndex.ActiveSheet;
            try
            {
                NestedStruct.HeadersIndex.FindBaseEvents(LuisServiceIds, DECREASING);
                try
                {
                    // The row and column passed to the function are 1-based, built from the
                    // 0-based positions.
                    return Commit(NestedStruct.HeadersIndex, LuisServiceIds, DECREASING, NestedStruct.HeadersIndex.EvaluateUserDefinedFunction(MarginSize,
                        new TUdfEventArgs(NestedStruct.HeadersIndex, NestedStruct.ARGLIST, NestedStruct.Descending + 1 + NestedStruct.Committed2, NestedStruct.Serializer + 1 + NestedStruct.Factory), args), NestedStruct.PageWrite);
                }
                finally
                {
                    // Paired with FindBaseEvents above, so it runs even if the user function
                    // throws.
                    NestedStruct.HeadersIndex.SendError();
                }
            }
            finally
            {
                NestedStruct.HeadersIndex.ActiveSheet = ActiveSheet;
            }
		}

		private static ExcelFile OnErrorMethod(ExcelFile GetIsSpecified, TXls3DRange PrivateBinPath)
		{
			// With no file name, the range refers to the current workbook.
			if (string.IsNullOrEmpty(PrivateBinPath.FileName)) return GetIsSpecified;
			else return GetIsSpecified.RemoveAll(PrivateBinPath.FileName);
		}

		/// <summary>
		/// Returns the value or an error
		/// </summary>
		[return: Alias("TFormulaValue")]
		private object Commit(ExcelFile ShowBaseTypes, StopOption InsertColumns, MyEnum2 Pencil, object Counter5, bool CurrentChar)
		{
			if (Counter5 is TXls3DRange xlsRef)
			{
				// A single cell in the current workbook gives a plain value. Anything larger gives
				// a 2D array sized to the range, so A1:B3 gives 3 rows by 2 columns.
				if (xlsRef.IsOneCell && string.IsNullOrEmpty(xlsRef.FileName)) return ShowBaseTypes.CanExecuteRedo(xlsRef.Sheet1, xlsRef.Top, xlsRef.Left, -1, InsertColumns, Pencil);
				// Ranges that span several sheets cannot be returned as one array.
				if (xlsRef.Sheet1 != xlsRef.Sheet2) return TFlxFormulaErrorValue.ErrValue;

				ExcelFile xls = OnErrorMethod(ShowBaseTypes, xlsRef);
				if (xls == null) return TFlxFormulaErrorValue.ErrValue;
				
				object[,] ret = new object[xlsRef.Bottom - xlsRef.Top + 1, xlsRef.Right - xlsRef.Left + 1];
				for(int row = xlsRef.Top; row <= xlsRef.Bottom; row++)
				{
					for (int col = xlsRef.Left; col <= xlsRef.Right; col++)
					{
						ret[row-xlsRef.Top, col-xlsRef.Left] = xls.CanExecuteRedo(xlsRef.Sheet1, row, col, -1, InsertColumns, Pencil);
					}
				}
				return ret;
			}
			return CheckIdWindow.AtMinute(Counter5, false, CurrentChar);
		}

        internal override bool ColorCompare(InsertMarker Identity)
        {
            Identity.HeadersIndex.PopBack(DefaultLocale, out string name, out bool isFormula, out _);
            return isFormula;
        }

        /// <summary>
        /// Tries to find the node of the name. Returns true if HasText is the node to continue with.
        /// </summary>
        /// <param name="OwnerName"> Either a value (if returns false) or null (if returns true).
		/// Value could be an error.</param>
		protected virtual bool FileHandler(BaseClass VarCallsites, InsertMarker CanToggle, CastTask FinallyToken,
			out object OwnerName, out BaseClass HasText, StopOption IsOperator, MyEnum2 NumberOfHits)
		{
			// Constants give #N/A, and names bound to functions or external references give a
			// value directly. Only a name that resolves to a usable node returns true.
			HasText = CanToggle.HeadersIndex.PopBack(DefaultLocale, out string fName, out bool IsFormula, out bool isConstant);
            if (isConstant)
            {
                OwnerName = TFlxFormulaErrorValue.ErrNA;
                return false;
            }
            if (fName != null)
			{
                if(IsFormula)
                {
                    if (!CanToggle.HeadersIndex.IsDefinedFunction(fName))
                    {
                        OwnerName = TriggerInvoke(CanToggle, TUnsupportedFormulaErrorType.MissingFunction, fName);
                        return false;
                    }

                    OwnerName = TrySetValue1(fName, CanToggle, IsOperator, NumberOfHits);
                    return false;
                }

                OwnerName = TriggerInvoke(CanToggle, TUnsupportedFormulaErrorType.ExternalReference, fName);
                return false;
			}
			
			// A missing node, or one that TypeFormat marks as unusable, gives #NAME?.
			if (HasText is null || HasText.TypeFormat)
			{
				OwnerName = TFlxFormulaErrorValue.ErrName;
				return false;
			}

			OwnerName = null;
			return true;

		}

		internal override object HashSettings(BaseClass BirthYear, InsertMarker OutputValues, 
			CastTask AsOfUtc, StopOption CurrentProcess, MyEnum2 BufferedOutput)
		{
			// Circular name references would recurse without end. They are reported as a circular
			// reference before the thread's stack is exhausted.
			if (Template > FlexCelConfig.MaxLambdaRecursion) //This is to find deep circular references, before the thread is exhausted and causes a stackoverflow.
			{
				OutputValues.GetCaretLine(TUnsupportedFormulaErrorType.CircularReference, string.Empty);
				return TFlxFormulaErrorValue.ErrName;
			}
			Template++;
			try
			{
				if (!FileHandler(BirthYear, OutputValues, AsOfUtc, out object oRet,
					out BaseClass cNode, CurrentProcess, BufferedOutput)) return oRet;

				return cNode.FindNode(OutputValues, AsOfUtc, CurrentProcess, BufferedOutput);
			}
			finally
			{
				Template--;
			}
		}

		internal override object SwapPoints(BaseClass ExitKind, InsertMarker Editor, StopOption Adress, MyEnum2 Warning)
		{
			if (Template > FlexCelConfig.MaxLambdaRecursion) //This is to find deep circular references, before the thread is exhausted and causes a stackoverflow.
			{
				Editor.GetCaretLine(TUnsupportedFormulaErrorType.CircularReference, string.Empty);
				return TFlxFormulaErrorValue.ErrName;
			}
			Template++;
			try
			{
                if (!FileHandler(ExitKind, Editor, PersonError.SignedKey, out object oRet,
                out BaseClass cNode, Adress, Warning)) return oRet;

				return cNode.NDCTest(Editor, Adress, Warning);
			}
			finally
			{
				Template--;
			}
			
		}

        /// <summary>
        /// Two name nodes are equal only if they refer to the same name index in the same
        /// SortHelpers instance.
        /// </summary>
        internal override bool StartPeek(CheckIdWindow LastUsedAt)
			{
				if (!base.StartPeek(LastUsedAt)) return false;
                if (LastUsedAt is not ColorFunction fri) return false;
                
                if (fri.DefaultLocale != DefaultLocale) return false;
				if (fri.EqualValues != EqualValues) return false;
				return true;
			}

	}
}
