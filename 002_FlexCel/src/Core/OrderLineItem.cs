/*
 * Implements database-style aggregates that scan a table range and fold one column of the rows
 * that match a criteria range. CalcNewSizes evaluates the criteria range, then the field, then the
 * data range. It checks that each range sits on one sheet of one workbook and has a header row
 * plus at least one more row, and it resolves the field to a column. It then compiles the criteria
 * rows into the BaseAuto accumulator and passes each matching cell value to ParseCRegTest, which
 * each subclass overrides to update that same accumulator. Each Evaluate reads its final value out
 * of the accumulator.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Shared base for the aggregates below. CalcNewSizes returns null when the scan completes; any
	/// non-null result is returned by the subclasses in place of the accumulated value.
	/// </summary>
	internal abstract class OrderLineItem: TFunctionToken
	{
		/// <summary>
		/// Receives one cell value from the chosen column of a matching row and updates the
		/// accumulator. A non-null return stops the scan, and that value becomes the result of
		/// CalcNewSizes.
		/// </summary>
		protected abstract object ParseCRegTest(object ChannelType, BaseAuto DelegateType);

		protected OrderLineItem(TParsedTokenKind RequiresSSL, TFunctionAndCache InStream) : base(3, RequiresSSL, InStream)
		{
			
		}


		/// <summary>
		/// Returns null on success and leaves the result in HasAwait. Every early return is an
		/// error value or a non-null ParseCRegTest result.
		/// </summary>
		internal object CalcNewSizes(TParsedTokenList Description, BaseAuto HasAwait, TFormulaCellContext MainWindow, TEvalState IsStartTag, TEvaluationId CompileUnits)
		{
			// The first value taken from Description is the criteria range. It gives ErrValue if
			// its corners differ in workbook or sheet, or if its first row is not above its last
			// row.
			object RangeObj = Description.TestMonthShift(MainWindow, IsStartTag, CompileUnits);
			if(RangeObj is TFlxFormulaErrorValue)
			{
				return  TFlxFormulaErrorValue.ErrValue;
			}

			TCellRef TheRange1 = null;
			TCellRef TheRange2 = null;

			// OnTextChanged splits the range into its two corners. Any result other than 255
			// counts as an error and is returned unchanged.
			TFlxFormulaErrorValue Err = TParsedToken.OnTextChanged(RangeObj, out TheRange1, out TheRange2, TFlxFormulaErrorValue.ErrValue);
			if(Err != (TFlxFormulaErrorValue)255) return Err;

			if(TheRange1.Defaulto != TheRange2.Defaulto || TheRange1.FireMethod != TheRange2.FireMethod)
			{
				return  TFlxFormulaErrorValue.ErrValue;
			}
			// A criteria range needs a header row and at least one row under it, so StaticField
			// later has at least one entry.
			if (TheRange1.GetterRole >= TheRange2.GetterRole) 
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// The field comes next. It is either header text or a column number.
			object StartFrom = Description.EvaluateNextWith(MainWindow, PositionMode.TheDescription, IsStartTag, CompileUnits);
			if (StartFrom is TFlxFormulaErrorValue) 
			{
				return StartFrom;
			}

			// The data range follows the same rules as the criteria range, and its first row is
			// the header row that field names are matched against.
			object BookmarkObj = Description.TestMonthShift(MainWindow, IsStartTag, CompileUnits);
			if(BookmarkObj is TFlxFormulaErrorValue)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			TCellRef TheBookmark1 = null;
			TCellRef TheBookmark2 = null;

			Err = TParsedToken.OnTextChanged(BookmarkObj, out TheBookmark1, out TheBookmark2, TFlxFormulaErrorValue.ErrValue);
			if(Err != (TFlxFormulaErrorValue)255) return Err;

			if(TheBookmark1.Defaulto != TheBookmark2.Defaulto || TheBookmark1.FireMethod != TheBookmark2.FireMethod)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (TheBookmark1.GetterRole >= TheBookmark2.GetterRole) 
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// ChosenBookmark is 1-based within the data range. Take a data range over columns 3 to
			// 6 with headers Name, Qty, Price, Cost: the field "price" matches at column 5,
			// ignoring case, and gives 5 - 3 + 1 = 3.
			int ChosenBookmark = -1;
			if (StartFrom is string)
			{
				for (int i = TheBookmark1.Scrollable; i <= TheBookmark2.Scrollable; i++)
				{
					if (string.Equals((string)StartFrom, Convert.ToString(TheBookmark1.Defaulto.Adjust(TheBookmark1.FireMethod, TheBookmark1.GetterRole, i, -1, IsStartTag, CompileUnits), CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase))
					{
						ChosenBookmark = i - TheBookmark1.Scrollable + 1;
						break;
					}
				}
			}
			else
			{
				// A non-text field is converted to a number and floored, so 2.7 picks the second
				// column. A value that cannot be converted gives ErrValue.
				double db;
				if (!TParsedToken.Whitespace(StartFrom, out db, MainWindow.Dates1904))
				{
					return TFlxFormulaErrorValue.ErrValue;
				}
				ChosenBookmark = (int)Math.Floor(db);
			}

			// Header text that matches nothing leaves -1. That, any number below 1, and any number
			// past the column count fail here, so with four columns only 1 to 4 pass.
			if (ChosenBookmark <= 0 || ChosenBookmark > TheBookmark2.Scrollable - TheBookmark1.Scrollable + 1)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// Maps each header text of the data range to its column, for use by the criteria
			// conditions.
			SetDelegate IndexLookup = VerifyString(MainWindow.Workbook, TheBookmark1, TheBookmark2, IsStartTag, CompileUnits);

			// Builds the criteria rows into HasAwait.StaticField, and this must happen before the
			// scan, because GetName reads them.
			HttpRequest(MainWindow.Workbook, HasAwait, TheRange1, TheRange2, IndexLookup, IsStartTag, CompileUnits, TheBookmark1.GetterRole);


			// The scanned column is the data range's first column plus ChosenBookmark - 1, which
			// is 3 + 3 - 1 = 5 in the example above.
			return OnInlineMethod(MainWindow.Workbook, HasAwait, TheBookmark1, TheBookmark2, TheBookmark1.Scrollable + ChosenBookmark - 1, IsStartTag, CompileUnits);
		}

		/// <summary>
		/// Reads the header row of the data range into a text-to-column lookup. Null and empty
		/// headers are skipped, and when a header text repeats, the leftmost column is kept.
		/// </summary>
		private static SetDelegate VerifyString(ExcelFile VirtualPaths, TCellRef Customer, TCellRef ConcreteType, TEvalState LuisAction, TEvaluationId Comparison)
		{
			SetDelegate IndexLookup = new SetDelegate();

			for (int i = Customer.Scrollable; i <= ConcreteType.Scrollable; i++)
			{
				object CellValue = TParsedToken.ReadFile(Customer.Defaulto.Adjust(Customer.FireMethod, Customer.GetterRole, i, -1, LuisAction, Comparison), VirtualPaths.OptionsDates1904);
				if (CellValue != null)
				{
					string s = Convert.ToString(CellValue, CultureInfo.CurrentCulture);
					if (s != null && s.Length > 0)
					{
						if (!IndexLookup.ContainsKey(s))
						{
							IndexLookup[s] = i;
						}
					}
				}
			}
			return IndexLookup;
		}

		/// <summary>
		/// For each column of the criteria header row, gives the data column whose header has the
		/// same text, or -1 when there is none. The array is indexed from 0 at the criteria range's
		/// first column. A null cell converts to an empty string, which is never a key.
		/// </summary>
		private static int[] AddRouteAlias(ExcelFile NewImageWidth, TCellRef NextStatement, TCellRef Clauses, SetDelegate IncludeLinks, TEvalState HasGetHashCode, TEvaluationId HadErrors)
		{
			int[] ret = new int[Clauses.Scrollable - NextStatement.Scrollable + 1];
			for (int i = NextStatement.Scrollable; i <= Clauses.Scrollable; i++)
			{
				string s = Convert.ToString(TParsedToken.ReadFile(NextStatement.Defaulto.Adjust(NextStatement.FireMethod, NextStatement.GetterRole, i, -1, HasGetHashCode, HadErrors), NewImageWidth.OptionsDates1904), CultureInfo.CurrentCulture);
				int idx;
				if (IncludeLinks.TryGetValue(s, out idx))
				{	
					ret[i - NextStatement.Scrollable] = idx;
				}
				else
				{
					ret[i - NextStatement.Scrollable] = -1;
				}
			}
			return ret;
		}


		/// <summary>
		/// Builds one condition array per criteria row below the header and stores them in
		/// PendingInvite.StaticField. Each array is as long as the criteria range is wide and is
		/// filled from index 0, so unused trailing slots stay null. IsBuiltIn is the data header
		/// row, passed on to formula conditions.
		/// </summary>
		private static void HttpRequest(ExcelFile BookName, BaseAuto PendingInvite, TCellRef Models, TCellRef IDontWork, SetDelegate RatingsCount, TEvalState LetKeyword, TEvaluationId NOrbitals, int IsBuiltIn)
		{
			int[] ratings = AddRouteAlias(BookName, Models, IDontWork, RatingsCount, LetKeyword, NOrbitals);

			PendingInvite.StaticField = new Dynamic[IDontWork.GetterRole - Models.GetterRole][];

			int o = 0;
			int visibleOpposites;
			// x walks the criteria rows under the header, and o is the matching index in
			// StaticField.
			for (int x = Models.GetterRole + 1; x <= IDontWork.GetterRole; x++)
			{
				int p = 0;
				PendingInvite.StaticField[o] = new Dynamic[IDontWork.Scrollable - Models.Scrollable + 1];

				for (int y = Models.Scrollable; y <= IDontWork.Scrollable; y++)
				{
					visibleOpposites = ratings[y - Models.Scrollable];
					// Under a matched header, each non-null cell becomes a condition on that data
					// column. Empty cells add nothing.
					if (visibleOpposites >= 0)
					{
						object RowVal = TParsedToken.ReadFile(Models.Defaulto.Adjust(Models.FireMethod, x, y, -1, LetKeyword, NOrbitals), BookName.OptionsDates1904);
						if (RowVal != null)
						{
							PendingInvite.StaticField[o][p] = SpecBaseBase.AddNamespaces(RowVal, visibleOpposites, true);
							p++;
						}
					}
					else
					{
						// Under an unmatched header, the raw cell content is read instead of its
						// value, so a formula can be kept as a condition together with its cell
						// position.
						object aobj = Models.Defaulto.OnLoggedIn(Models.FireMethod, x, y, -1, LetKeyword, NOrbitals);
						if (aobj == null) continue;

						TFormula f = aobj as TFormula;
						if (f != null)
						{
							PendingInvite.StaticField[o][p] = new RgbFixture(f.CopiedFiles, Models.Defaulto, Models.FireMethod, new NotJson2(x, 0, y, 0), IsBuiltIn);
							p++;    
							continue;
						}

						bool isvar;
						// Other content under an unmatched header is skipped when UpdateSeats
						// reports isvar. Anything else replaces slot 0 with a PixelateData and
						// stops filling that row.
						if (TParsedToken.UpdateSeats(aobj, out isvar))
						{	
							if (isvar) continue; //invalid var. no column
						}

						PendingInvite.StaticField[o][0] = new PixelateData();
						break;
					}
				}

				o++;
			}
		}    


		/// <summary>
		/// True when every condition in one criteria row accepts the given data row. The first null
		/// slot ends the list, so a criteria row with no conditions matches every data row.
		/// </summary>
		private static bool GetShortName(ExcelFile Updates, TEvalState JobInstance, TEvaluationId ActiveRoute, int TheTextBox, int HtmlAttributes, Dynamic[] Detector)
		{
			for (int j = 0; j < Detector.Length; j++)
			{
				Dynamic dc = Detector[j];
				if (dc == null) return true; //all nulls
                if (!dc.SchemaChanged(Updates, JobInstance, ActiveRoute, TheTextBox, HtmlAttributes))  return false;							
			}

			return true;
        }        
 
		/// <summary>
		/// A data row matches when any criteria row matches it. Conditions within one criteria row
		/// are combined with AND, and separate criteria rows with OR.
		/// </summary>
		private static bool GetName(ExcelFile IsPrimitive, TEvalState Religion, TEvaluationId HasInterfaces, BaseAuto ShowMinButton, int SomeProperty, int ClientType)
		{
			for (int j = 0; j < ShowMinButton.StaticField.Length;j++)
			{
				if (GetShortName(IsPrimitive, Religion, HasInterfaces, SomeProperty, ClientType, ShowMinButton.StaticField[j])) 
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Scans the data rows under the header from top to bottom. For each matching row, the cell
		/// in the chosen column goes through ReadFile and then ParseCRegTest, and the first
		/// non-null result ends the scan.
		/// </summary>
		private object OnInlineMethod(ExcelFile OutputCache, BaseAuto AddAnnotations, TCellRef Viewport, TCellRef RotationY, int UnexpectedType, TEvalState Confirmed, TEvaluationId Relations)
		{
			for (int i = Viewport.GetterRole + 1; i <= RotationY.GetterRole; i++)
			{
				if (GetName(Viewport.Defaulto, Confirmed, Relations, AddAnnotations, Viewport.FireMethod, i))
				{
					object CellValue = Viewport.Defaulto.Adjust(Viewport.FireMethod, i, UnexpectedType, -1, Confirmed, Relations);

					CellValue = TParsedToken.ReadFile(CellValue, OutputCache.OptionsDates1904);
					object ret = ParseCRegTest(CellValue, AddAnnotations);
					if (ret != null) 
					{
						return ret;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Sums the numeric values of the matching cells.
	/// </summary>
	internal sealed class SqlColumn : OrderLineItem
	{
		internal SqlColumn(TParsedTokenKind StepExpression, TFunctionAndCache ClientApp): base(StepExpression, ClientApp)
		{
		}


		protected override object ParseCRegTest(object NextCommandId, BaseAuto WrappedMap)
		{
			// Values that are not numbers are ignored, but an error value ends the scan and
			// becomes the result.
			if (!(NextCommandId is double))
			{
				if (NextCommandId is TFlxFormulaErrorValue) return NextCommandId;
				return null;
			}
			WrappedMap.RedirectUri += (double)NextCommandId;
			return null;
		}

        internal override object Evaluate(TParsedTokenList DBUserName, TFormulaCellContext VarianceToken, TRangeAggregator ReadState, TEvalState NamespaceID, TEvaluationId InnerContent)
		{
			BaseAuto s = new BaseAuto();
			object ret = this.CalcNewSizes(DBUserName, s, VarianceToken, NamespaceID, InnerContent); 
			// A non-null result here is an error, and it takes the place of the sum.
			if (ret != null) return ret;
			
			return s.RedirectUri;
		}
	}

	/// <summary>
	/// Keeps the smallest numeric value among the matching cells.
	/// </summary>
	internal sealed class TextDocument : OrderLineItem
	{
		internal TextDocument(TParsedTokenKind TypeToValidate, TFunctionAndCache CanEvaluate): base(TypeToValidate, CanEvaluate)
		{
		}


		protected override object ParseCRegTest(object Shortened, BaseAuto BoolValue)
		{
			if (!(Shortened is double))
			{
				if (Shortened is TFlxFormulaErrorValue) return Shortened;
				return null;
			}
			// While Geometry is set, the first number is taken as is and the flag is cleared.
			// After that, only smaller numbers replace it.
			if (BoolValue.Geometry || (double)Shortened < BoolValue.RedirectUri) 
			{
				BoolValue.RedirectUri = (double)Shortened;
				BoolValue.Geometry = false;
			}
			return null;
		}

        internal override object Evaluate(TParsedTokenList Conditions, TFormulaCellContext CountChanged, TRangeAggregator BaseAdress, TEvalState TryEnd, TEvaluationId ImageSource)
		{
			BaseAuto s = new BaseAuto();
			object ret = this.CalcNewSizes(Conditions, s, CountChanged, TryEnd, ImageSource); 
			if (ret != null) return ret;
			
			return s.RedirectUri;
		}
	}

	/// <summary>
	/// Averages the numeric values of the matching cells.
	/// </summary>
	internal sealed class MyCoolResolver : OrderLineItem
	{
		internal MyCoolResolver(TParsedTokenKind SampleSize, TFunctionAndCache TagCacheData): base(SampleSize, TagCacheData)
		{
		}


		protected override object ParseCRegTest(object InStandbyMode, BaseAuto IsHoisted)
		{
			if (!(InStandbyMode is double))
			{
				if (InStandbyMode is TFlxFormulaErrorValue) return InStandbyMode;
				return null;
			}
			// WarningLevel counts the numbers and RedirectUri sums them. For 2, 4 and 9 the result
			// is 15 / 3 = 5.
			IsHoisted.WarningLevel++;
			IsHoisted.RedirectUri += (double) InStandbyMode;
			return null;
		}

        internal override object Evaluate(TParsedTokenList FalseExpr, TFormulaCellContext Evaluating, TRangeAggregator MaximumSize, TEvalState TimeType, TEvaluationId ArrayProperty)
		{
			BaseAuto s = new BaseAuto();
			object ret = this.CalcNewSizes(FalseExpr, s, Evaluating, TimeType, ArrayProperty); 
			if (ret != null) return ret;

			// With no numeric match the count is 0, so ErrDiv0 is returned instead of dividing.
			if (s.WarningLevel == 0)
			{
				return TFlxFormulaErrorValue.ErrDiv0;
			}
			return s.RedirectUri / s.WarningLevel;
		}
	}

	/// <summary>
	/// Multiplies the numeric values of the matching cells.
	/// </summary>
	internal sealed class StackAlloc : OrderLineItem
	{
		internal StackAlloc(TParsedTokenKind Adapter, TFunctionAndCache VerifyText): base(Adapter, VerifyText)
		{
		}


		protected override object ParseCRegTest(object FacebookName, BaseAuto LocalFileName)
		{
			if (!(FacebookName is double))
			{
				if (FacebookName is TFlxFormulaErrorValue) return FacebookName;
				return null;
			}
			LocalFileName.RedirectUri *= (double) FacebookName;
			LocalFileName.Geometry = false;
			return null;
		}

        internal override object Evaluate(TParsedTokenList Int64Null, TFormulaCellContext LookupIndex, TRangeAggregator RawString, TEvalState HomePath, TEvaluationId AskForEndTime)
		{
			BaseAuto s = new BaseAuto();
			// Seeding with 1 makes the product after the first number equal to that number.
			s.RedirectUri = 1;
			object ret = this.CalcNewSizes(Int64Null, s, LookupIndex, HomePath, AskForEndTime); 
			if (ret != null) return ret;

			// If Geometry is still set, no number cleared it, and the result is 0 instead of the
			// seed 1.
			if (s.Geometry) return 0; //all +err

			return s.RedirectUri;
		}
	}

	/// <summary>
	/// Returns the single value found. Unlike the other aggregates, it accepts any value, not only
	/// numbers.
	/// </summary>
	internal sealed class OutlineData : OrderLineItem
	{
		internal OutlineData(TParsedTokenKind InsertBanner, TFunctionAndCache NullableInt): base(InsertBanner, NullableInt)
		{
		}

		protected override object ParseCRegTest(object String3, BaseAuto MaxBatchSize)
		{
			// A second matching row ends the scan with ErrNum.
			if (MaxBatchSize.WarningLevel > 0)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
			MaxBatchSize.WarningLevel++;
			MaxBatchSize.StateArray = String3;
			return null;
		}

        internal override object Evaluate(TParsedTokenList AdjustSubject, TFormulaCellContext UpdateDelay, TRangeAggregator Altitude, TEvalState OnCommitted, TEvaluationId EventHubName)
		{
			BaseAuto s = new BaseAuto();
			object ret = this.CalcNewSizes(AdjustSubject, s, UpdateDelay, OnCommitted, EventHubName); 
			if (ret != null) return ret;

			// Exactly one match is required here. Zero matches leave the count at 0 and give
			// ErrValue.
			if (s.WarningLevel != 1) 
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			return s.StateArray;
		}
	}

	internal sealed class GreenFixture : SourceRecorder
	{
		internal GreenFixture(TParsedTokenKind Orderings, TFunctionAndCache ForToken, int ChangeSets): base(Orderings, ForToken, ChangeSets)
		{
		}
	}
}
