/*
 * Builds the compiled nodes for several report tags: a lookup into a named data model, an array of
 * values, an if, a switch, a re-parsed evaluate, a reference to another cell, an include, a
 * regular expression and a formula marker. Each class derives from SystemTime. Its static factory
 * splits the tag parameters into arguments, compiles them into child values or TypeExpr objects,
 * and returns a node holding those children. At fill time Dictionary1 evaluates the node for a
 * cell position and writes the value into the DataApi passed in. The Dispose overrides release the
 * child values they hold and call base.Dispose in a finally block.
 */
namespace FlexCel.Report
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Concurrent;

	using System.Text.RegularExpressions;
	using System.Globalization;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;

	using FlexCel.Core;
	using System.Linq;

	/// <summary>
	/// Reads one cell of a data model by row and column. The column may be a number or a name. An
	/// optional default is returned when either index is out of range.
	/// </summary>
	internal class ReplayProxy: SystemTime
	{
		/// <summary>
		/// Row-index expression, which is null when the tag leaves it blank, and column expression,
		/// in that order.
		/// </summary>
		protected TypeExpr TestKey, TestLogger;
		private readonly TRichString DefaultValue;
		/// <summary>
		/// Data source entry matched by name at compile time; its DefaultModel is read again on
		/// every evaluation.
		/// </summary>
		[Borrower]
		protected BsonBinaryType LastStatement;

		protected ReplayProxy(string TagText, TOneCellValue Parent, BsonBinaryType DataModel, TypeExpr RowExpr, TypeExpr ColExpr, TRichString DefValue, TValueType ValueType)
			: base(TagText, ValueType)
		{
			LastStatement = DataModel;
			TestLogger = ColExpr;
			TestKey = RowExpr;
			DefaultValue = DefValue;
		}

		/// <summary>
		/// Expects up to four arguments: model name, row expression, column expression and an
		/// optional default. The first three must be present, and the name and column must be
		/// non-blank after trimming; a blank row leaves the row expression null. The name is
		/// matched case-insensitively along the SubValue chain of DataSources. When nothing
		/// matches, or the match has no DefaultModel, Report.TypeSupported resolves it instead.
		/// </summary>
		internal static SystemTime AddToHashtable(ExcelFile Xls, NonceDataTable Nesting, int Level, TOneCellValue Parent, TRichString TagText, TRichString TagParams, BsonBinaryType DataSources, FlexCelReport Report)
		{
			TRichString[] Args = new TRichString[4];
			TestSkip(TagText, TagParams, Args, true);
			if (Args[0] == null || Args[1] == null || Args[2] == null)
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText.ToString());

			string InputModelName = Args[0].ToString().Trim();
			string InputModelId = Args[1].ToString().Trim();
			string OutputModelName = Args[2].ToString().Trim();
			if (InputModelName.Length == 0 || OutputModelName.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText.ToString());

			BsonBinaryType CurrentModel = DataSources;
			while (CurrentModel != null && !string.Equals(CurrentModel.Quality, InputModelName, StringComparison.OrdinalIgnoreCase)) CurrentModel = CurrentModel.SubValue;

			if (CurrentModel == null || CurrentModel.DefaultModel == null) //if not found, try to get it at runtime
				CurrentModel = Report.TypeSupported(DataSources, InputModelName, TagText);

			TypeExpr ModelId = string.IsNullOrEmpty(InputModelId) ? null : new TypeExpr(InputModelId, Xls, DataSources, Report, Nesting);
			TypeExpr OutputModel = new TypeExpr(OutputModelName, Xls, DataSources, Report, Nesting);

			// Args[3] may be null, which means there is no default.
			return new ReplayProxy(Convert.ToString(TagText, CultureInfo.CurrentCulture), Parent, CurrentModel, ModelId, OutputModel, Args[3], TValueType.Aggregate);
		}

		protected override void Dictionary1(int Row, int Col, int RowOfs, int ColOfs, DataApi Result)
		{
			// Sets the result kind before any exit, so both the default path and the lookup path
			// carry it.
			Result.VersionElement = NetFxNotFound;
			SeatCreated CurrentModel = LastStatement.DefaultModel;

			// Without a row expression the row comes from the model's OtherMethods; either way the
			// value must be a double.
			object ModelId = TestKey == null ? (object)(double)CurrentModel.OtherMethods : TestKey.WrappedLines(Row, Col, RowOfs, ColOfs, Result.PackManager, Result.IsPersistent);
			if (!(ModelId is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, CustomLanguage.GetSecondaries(ModelId));

			// Convert.ToInt32 rounds to the nearest integer with halves going to even, so 2.5
			// gives 2 and 3.5 gives 4.
			int ModelIdNum = Convert.ToInt32(ModelId, CultureInfo.CurrentCulture);

			int ModeId = -1;
			// A numeric column result is used directly as an index; any other value is turned into
			// text and resolved through PortInUse.
			object OutputModelId = TestLogger.WrappedLines(Row, Col, RowOfs, ColOfs, Result.PackManager, Result.IsPersistent);
			if (OutputModelId is double) ModeId = Convert.ToInt32(OutputModelId, CultureInfo.CurrentCulture);
			else ModeId = CurrentModel.PortInUse(CustomLanguage.GetSecondaries(OutputModelId));

			// The row and column index ranges are half-open (below RequestedScope and
			// HandlerFactory); both bounds are checked before any lookup.
			if (ModelIdNum < 0 || ModelIdNum >= CurrentModel.RequestedScope || ModeId < 0 || ModeId >= CurrentModel.HandlerFactory)
				if (DefaultValue != null)
				{
					// The default only applies when an index is out of range; in-range lookups
					// never return it.
					Result.Visitor = DefaultValue;
					return;
				}

			// Reached for in-range indices, and also for out-of-range ones when no default was
			// given.
			Result.Visitor = CurrentModel.SelectTemplate(ModelIdNum, ModeId);
		}
	}

	/// <summary>
	/// Evaluates a list of tag arguments into an object array, one element per argument in argument
	/// order.
	/// </summary>
	internal class HostBase: SystemTime
	{
		/// <summary>
		/// All arguments share one level counter starting at -1. CompileResults may update it by
		/// reference, and the updated value is passed both to SafelyDispose and on to the next
		/// argument.
		/// </summary>
		internal static HostBase GetAddress(ExcelFile Xls, NonceDataTable Nesting, BsonBinaryType DataSources, FlexCelReport Report, TOneCellValue Parent, TRichString TagText, TRichString TagParams)
		{
			List<TRichString> Args = new List<TRichString>();

			int RowRangeVars = -1;
			OnSwitchMode(TagText, TagParams, Args);

			TOneCellValue[] Items = new TOneCellValue[Args.Count];
			for (int i = 0; i < Items.Length; i++)
			{
				Items[i] = SafelyDispose(CompileResults(Xls, Args[i], ref RowRangeVars), Xls, Nesting, RowRangeVars, DataSources, Report);
			}

			return new HostBase(TagText.ToString(), Parent, Items);
		}

		internal TOneCellValue[] Documents;
		internal HostBase(string TagText, TOneCellValue Parent, TOneCellValue[] Items)
			: base(TagText, TValueType.Array)
		{
			this.Documents = Items;
		}

		protected override void Dictionary1(int Row, int Col, int RowOfs, int ColOfs, DataApi Result)
		{
			// One scratch DataApi is reused for all items; each value is copied into Values right
			// after its evaluation, before the next item overwrites it.
			object[] Values = new object[Documents.Length];
			DataApi DataApi = new DataApi();

			for (int i = 0; i < Values.Length; i++)
			{
				// PagingEnabled is called and PackManager is reattached before every item, so each
				// child is evaluated on the scratch object under the caller's trace manager.
				DataApi.PagingEnabled();
				DataApi.PackManager = Result.PackManager;
				Documents[i].ReferenceClass(Row, Col, RowOfs, ColOfs, DataApi);
				Values[i] = DataApi.Visitor;
			}

			// The array itself becomes the result, and the kind marker is set after it.
			Result.Visitor = Values;
			Result.VersionElement = NetFxNotFound;
		}
	}

	/// <summary>
	/// Conditional node: tests a condition expression and then evaluates only the chosen branch
	/// into the caller's result.
	/// </summary>
	internal class EnumHelper: SystemTime
	{
		/// <summary>
		/// Original condition text, kept only for the trace entry.
		/// </summary>
		private readonly string ConditionText;
		private readonly TypeExpr Condition;
		private readonly TOneCellValue TrueValue, FalseValue;

		internal EnumHelper(string TagText, TOneCellValue Parent, string CondText, TypeExpr CondExpr, TOneCellValue IfTrue, TOneCellValue IfFalse)
			: base(TagText, TValueType.IF)
		{
			this.Condition = CondExpr;
			this.TrueValue = IfTrue;
			this.FalseValue = IfFalse;
			this.ConditionText = CondText;
		}

		/// <summary>
		/// Needs the condition as a non-blank first argument; the true and false branches are the
		/// second and third. Each branch gets its own level counter starting at Level, so compiling
		/// one branch cannot change the level used for the other.
		/// </summary>
		internal static EnumHelper CreateLookupY(ExcelFile Xls, NonceDataTable Nesting, int Level, BsonBinaryType DataSources, FlexCelReport Report, TOneCellValue Parent, TRichString TagText, TRichString TagParams)
		{
			TRichString[] Args = new TRichString[3];
			TestSkip(TagText, TagParams, Args, true);
			if (Args[0] == null || string.IsNullOrEmpty(Args[0].ToString().Trim())) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText.ToString());

			int RowRangeVars = Level;
			int ColRangeVars = Level;
			return new EnumHelper(TagText.ToString(), Parent, Args[0].ToString(), new TypeExpr(Args[0].ToString(), Xls, DataSources, Report, Nesting), SafelyDispose(CompileResults(Xls, Args[1], ref RowRangeVars), Xls, Nesting, RowRangeVars, DataSources, Report), SafelyDispose(CompileResults(Xls, Args[2], ref ColRangeVars), Xls, Nesting, ColRangeVars, DataSources, Report));
		}

		protected override void Dispose(bool Disposing)
		{
			try
			{
				if (Disposing)
				{
					if (TrueValue != null) TrueValue.Dispose();
					if (FalseValue != null) FalseValue.Dispose();
				}
			}
			finally
			{
				base.Dispose(Disposing);
			}

		}

		protected override void Dictionary1(int Row, int Col, int RowOfs, int ColOfs, DataApi Result)
		{
			// The base runs first, then the chosen branch writes into the same Result, so the
			// branch value is what remains.
			base.Dictionary1(Row, Col, RowOfs, ColOfs, Result);
			TOneCellValue Chosen = this.BitCount(Row, Col, RowOfs, ColOfs, Result.PackManager, Result.IsPersistent);
			// The trace records the condition text, with true exactly when the true branch object
			// was picked; reference comparison avoids any overridden equality.
			if (Result.PackManager != null) Result.PackManager.EvaluateAsInt(ConditionText, (object)Chosen == (object)TrueValue);
			Chosen.ReferenceClass(Row, Col, RowOfs, ColOfs, Result);
		}

		/// <summary>
		/// Returns the branch object without evaluating it.
		/// </summary>
		internal override TOneCellValue BitCount(int Row, int Col, int RowOfs, int ColOfs, FakeTableIndex Trace, int Level)
		{
			if (Condition.Test1x3(Row, Col, RowOfs, ColOfs, Trace, Level))
				return TrueValue;
			else return FalseValue;
		}
	}

	/// <summary>
	/// Switch node: evaluates one value and yields the result of the first case that matches it, or
	/// else a trailing default, or else #N/A.
	/// </summary>
	internal class AXmlDocument: SystemTime
	{
		/// <summary>
		/// Marks "no error" in the error output of IsSame; any other value makes the comparison a
		/// mismatch.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		private readonly TOneCellValue SwitchValue;
		private readonly ComplexEntity[] Cases;

		internal AXmlDocument(string TagText, TOneCellValue Parent, TOneCellValue Value, ComplexEntity[] CaseList, bool Uses1904)
			: base(TagText, TValueType.SWITCH)
		{
			this.SwitchValue = Value;
			this.Cases = CaseList;
			this.Dates1904 = Uses1904;
		}

		/// <summary>
		/// Arguments are the switch value, then case/result pairs, then an optional lone default;
		/// at least three are required. With n arguments there are n/2 entries. Four arguments [v,
		/// c1, r1, d] give the pair c1→r1 and the default d. Five arguments [v, c1, r1, c2, r2]
		/// give two pairs and no default.
		/// </summary>
		internal static AXmlDocument TestCompareTo(ExcelFile Xls, NonceDataTable Nesting, int Level, BsonBinaryType DataSources, FlexCelReport Report, TOneCellValue Parent, TRichString TagText, TRichString TagParams)
		{
			List<TRichString> Args = new List<TRichString>();
			OnSwitchMode(TagText, TagParams, Args);

			if (Args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText.ToString());
			ComplexEntity[] CaseList = new ComplexEntity[Args.Count / 2];

			for (int i = 0; i < CaseList.Length; i++)
			{
				int ArgPos = 1 + i * 2;
				// ArgPos < Count - 1 means a result follows this case value; otherwise
				// Args[ArgPos] is the default result and has no case expression. For four
				// arguments and i = 1, ArgPos is 3, which equals Count - 1, so Args[3] becomes the
				// default.
				if (ArgPos < Args.Count - 1)
				{
					CaseList[i].MyAmbrosia = Args[ArgPos].ToString();
					CaseList[i].FirstPrepareId = new TypeExpr(Args[ArgPos].ToString(), Xls, DataSources, Report, Nesting);
					// Moves ArgPos from the case value on to its result.
					ArgPos++;
				}
				else CaseList[i].MyAmbrosia = "(default)";

				// Each result is compiled with the level reset to Level.
				int RowRangeVars = Level;
				CaseList[i].Attached = SafelyDispose(CompileResults(Xls, Args[ArgPos], ref RowRangeVars), Xls, Nesting, RowRangeVars, DataSources, Report);
			}

			int ValueLevel = Level;
			return new AXmlDocument(TagText.ToString(), Parent, SafelyDispose(CompileResults(Xls, Args[0], ref ValueLevel), Xls, Nesting, ValueLevel, DataSources, Report), CaseList, Xls.OptionsDates1904);
		}
		/// <summary>
		/// Date system of the workbook, taken when the tag is compiled and used to convert both
		/// sides before comparing.
		/// </summary>
		private readonly bool Dates1904;

		protected override void Dispose(bool Disposing)
		{
			try
			{
				if (Disposing)
				{
					if (SwitchValue != null) SwitchValue.Dispose();
					if (Cases != null)
						for (int i = 0; i < Cases.Length; i++)
						{
							if (Cases[i].Attached != null) Cases[i].Attached.Dispose();
						}
				}
			}
			finally
			{
				base.Dispose(Disposing);
			}
		}

		protected override void Dictionary1(int Row, int Col, int RowOfs, int ColOfs, DataApi Result)
		{
			base.Dictionary1(Row, Col, RowOfs, ColOfs, Result);

			TOneCellValue Chosen = BitCount(Row, Col, RowOfs, ColOfs, Result.PackManager, Result.IsPersistent);
			// No case matched and there was no default.
			if (Chosen == null) Result.Visitor = TFlxFormulaErrorValue.ErrNA;
			else Chosen.ReferenceClass(Row, Col, RowOfs, ColOfs, Result);
		}

		/// <summary>
		/// Both values are converted to allowed cell types using the workbook's date system, then
		/// compared with IsSame. A comparison that reports an error counts as a mismatch and is not
		/// propagated.
		/// </summary>
		private bool ValuesMatch(object Value1, object Value2)
		{
			TFlxFormulaErrorValue Err;
			int Cmp = TParsedToken.IsSame(TExcelTypes.ConvertToAllowedObject(Value1, Dates1904), TExcelTypes.ConvertToAllowedObject(Value2, Dates1904), out Err);
			if (Err != NoError) return false;
			return Cmp == 0;
		}

		/// <summary>
		/// Evaluates the switch value once, then tests the cases in order and returns the first
		/// hit. A default has a null FirstPrepareId and matches unconditionally. Because the
		/// factory places it last, it applies only when no earlier case matched.
		/// </summary>
		internal override TOneCellValue BitCount(int Row, int Col, int RowOfs, int ColOfs, FakeTableIndex Trace, int Level)
		{
			DataApi Value = new DataApi(Trace);
			SwitchValue.ReferenceClass(Row, Col, RowOfs, ColOfs, Value);

			for (int i = 0; i < Cases.Length; i++)
			{
				if (Cases[i].FirstPrepareId == null || ValuesMatch(Value.Visitor, Cases[i].FirstPrepareId.WrappedLines(Row, Col, RowOfs, ColOfs, Trace, Level)))
				{
					// Trace text has the form (switch)value = case text, with "(default)" as the
					// case text for the default.
					if (Trace != null) Trace.EvaluateAsInt("(switch)" + CustomLanguage.GetSecondaries(Value.Visitor) + " = " + Cases[i].MyAmbrosia, true);
					return Cases[i].Attached;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Evaluate node: evaluates an expression and, given a count n, compiles the text of the result
	/// again as a new expression n - 1 times.
	/// </summary>
	internal class SsaForm: SystemTime
	{
		private readonly TypeExpr Expression, CountExpression;
		[Borrower]
		private readonly ExcelFile Xls;
		[Borrower]
		private readonly FlexCelReport Report;
		[Borrower]
		private readonly BsonBinaryType DataSources;
		/// <summary>
		/// Nesting level for expressions built at evaluation time, one deeper than the tag's own
		/// compile level.
		/// </summary>
		private readonly int Level;

		internal SsaForm(string TagText, TOneCellValue Parent, TypeExpr Expr, TypeExpr CountExpr, ExcelFile aXls, BsonBinaryType aDataSources, FlexCelReport aReport, int aLevel)
			: base(TagText, TValueType.Evaluate)
		{
			this.Expression = Expr;
			this.CountExpression = CountExpr;
			this.Xls = aXls;
			this.DataSources = aDataSources;
			this.Report = aReport;
			this.Level = aLevel;
		}

		/// <summary>
		/// Takes one or two arguments: the expression and an optional repeat count. Both are
		/// compiled here; further expressions are only created in Dictionary1.
		/// </summary>
		internal static SsaForm Activate(string TagText, TRichString TagParams, TOneCellValue Parent, ExcelFile Xls, BsonBinaryType DataSources, FlexCelReport Report, NonceDataTable Nesting)
		{
			List<TRichString> Args = new List<TRichString>();
			OnSwitchMode(TagText, TagParams, Args);

			if (Args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText);
			if (Args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, TagText);

			TypeExpr CountExpr = null;
			if (Args.Count > 1)
				CountExpr = new TypeExpr(Args[1].ToString(), Xls, DataSources, Report, Nesting);

			TypeExpr Expr = new TypeExpr(Args[0].ToString(), Xls, DataSources, Report, Nesting);

			return new SsaForm(TagText, Parent, Expr, CountExpr, Xls, DataSources, Report, Nesting.RecoveryMode + 1);
		}

		protected override void Dictionary1(int Row, int Col, int RowOfs, int ColOfs, DataApi Result)
		{
			int LoopCount = 1;

			if (CountExpression != null)
			{
				object CountValue = CountExpression.WrappedLines(Row, Col, RowOfs, ColOfs, Result.PackManager, Result.IsPersistent);
				if (!(CountValue is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", CustomLanguage.GetSecondaries(CountValue));

				// The checked cast truncates toward zero and throws OverflowException outside the
				// int range, so 2.9 gives 2. The count must then lie between 0 and 20.
				LoopCount = checked((int)(double)CountValue);
				if (LoopCount < 0 || LoopCount > 20) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "loop-count", LoopCount, 0, 20);
			}

			// Rejects nesting deeper than the report limit before any new expression is compiled.
			if (Level > Report.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, "<#evaluate>");
			// All re-parsed expressions share this nesting table at Level.
			NonceDataTable Nesting = new NonceDataTable(Level, null);
			TypeExpr Expr = Expression;
			// Count 3 means two re-parses and three evaluations in all. Counts 0 and 1 skip the
			// loop and evaluate the original expression once.
			for (int i = 0; i < LoopCount - 1; i++)
			{
				Expr = new TypeExpr(CustomLanguage.GetSecondaries(Expr.WrappedLines(Row, Col, RowOfs, ColOfs, Result.PackManager, Result.IsPersistent)), Xls, DataSources, Report, Nesting);
			}

			Result.Visitor = Expr.WrappedLines(Row, Col, RowOfs, ColOfs, Result.PackManager, Result.IsPersistent);
			Result.VersionElement = NetFxNotFound;
		}

		/// <summary>
		/// Delegates to the compiled expression rather than answering for this node.
		/// </summary>
		internal override TOneCellValue WebChat()
		{
			return Expression.GetSources();
		}
	}

	/// <summary>
	/// Refers to another cell: compiles that cell's content at compile time and forwards every
	/// evaluation to it.
	/// </summary>
	internal class SybevoEncoder: SystemTime
	{
		private readonly TOneCellValue Value;

		internal SybevoEncoder(string TagText, TOneCellValue Parent, TOneCellValue CellValue, int Level)
			: base(TagText, TValueType.Equal, Level)
		{
			this.Value = CellValue;
		}

		/// <summary>
		/// TagParams is a cell reference, optionally prefixed by a sheet name and the
		/// external-reference token. The active sheet is switched to that sheet for the lookup and
		/// restored in finally. Nesting.RecoveryMode is raised while the referenced cell compiles,
		/// so cells that refer back to each other pass ExpressionRecursionLimit and fail as a
		/// circular reference. The error names the upper-case sheet and the cell.
		/// </summary>
		internal static SybevoEncoder AddRight(ExcelFile Xls, NonceDataTable Nesting, int Level, BsonBinaryType DataSources, FlexCelReport Report, string TagText, TOneCellValue Parent, TRichString TagParams, int ValueLevel)
		{
			string CellRef = TagParams.ToString();
			int SaveActiveSheet = Xls.ActiveSheet;
			try
			{
				string Sep = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				int SepPos = CellRef.IndexOf(Sep, StringComparison.Ordinal);
				if (SepPos >= 0) { Xls.ActiveSheetByName = CellRef.Substring(0, SepPos); CellRef = CellRef.Substring(SepPos + 1); }

				// Parsed only after any sheet prefix has been removed.
				TCellAddress Address = new TCellAddress(CellRef);
				Nesting.RecoveryMode++;
				if (Nesting.RecoveryMode > Report.ExpressionRecursionLimit)
				{
					string FullRef = Xls.SheetName.ToUpperInvariant() + Sep + Address.CellRef;
					FlxMessages.ThrowException(FlxErr.ErrCircularReference, FullRef);
				}

				// The referenced cell is compiled with the caller's Level; ValueLevel is the level
				// stored on this node.
				SybevoEncoder Result = new SybevoEncoder(TagText, Parent,
													   SafelyDispose(Xls.GetCellValue(Address.Row, Address.Col), Xls, Nesting, Level, DataSources, Report), ValueLevel);
				// Lowers the counter once the referenced cell has compiled, so sibling references
				// do not add up.
				Nesting.RecoveryMode--;
				return Result;
			}
			finally
			{
				Xls.ActiveSheet = SaveActiveSheet;
			}
		}

		protected override void Dispose(bool Disposing)
		{
			try
			{
				if (Disposing && Value != null) Value.Dispose();
			}
			finally
			{
				base.Dispose(Disposing);
			}
		}

		/// <summary>
		/// Sets the kind marker first, then lets the referenced cell's value write into the same
		/// Result.
		/// </summary>
		protected override void Dictionary1(int Row, int Col, int RowOfs, int ColOfs, DataApi Result)
		{
			Result.VersionElement = NetFxNotFound;
			Value.ReferenceClass(Row, Col, RowOfs, ColOfs, Result);
		}

		internal override TOneCellValue BitCount(int Row, int Col, int RowOfs, int ColOfs, FakeTableIndex Trace, int Level)
		{
			return Value;
		}
	}

	/// <summary>
	/// Include node: resolves the included data and its arguments when compiled, then hands it to
	/// the result at fill time together with the cell position and header-copy flags.
	/// </summary>
	internal class ModuleRefTable: SystemTime
	{
		internal MyObject VoiceName;
		private readonly bool CopyRowsHeader, CopyColsHeader;
		internal ModuleRefTable(string TagText, TOneCellValue Parent, MyObject Include, bool CopyRows, bool CopyCols)
			: base(TagText, TValueType.Include)
		{
			this.VoiceName = Include;
			this.CopyRowsHeader = CopyRows;
			this.CopyColsHeader = CopyCols;
		}

		#region static methods
		/// <summary>
		/// Takes up to five arguments: the file, two values passed on to MyObject, a static/dynamic
		/// mode and a header-copy mode. The first three are required. Each of those three is
		/// compiled, and when compilation yields a value, that value is evaluated at position zero
		/// and replaced by its text.
		/// </summary>
		[RequiresUnreferencedCode("Part of FlexCelReport")]
		[RequiresDynamicCode("Part of FlexCelReport")]
		internal static ModuleRefTable GetCellBox(ExcelFile Xls, NonceDataTable Nesting, BsonBinaryType DataSources, FlexCelReport Report, TOneCellValue Parent, TRichString TagText, TRichString TagParams)
		{
			TRichString[] Args = new TRichString[5];
			TestSkip(TagText, TagParams, Args, true);

			for (int Count = 0; Count < 3; Count++)
			{
				if (Args[Count] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + Count.ToString(CultureInfo.InvariantCulture) + "]");
				TOneCellValue Calculation = SafelyDispose(Args[Count].ToString(), Xls, Nesting, -1, DataSources, Report);
				if (Calculation != null)
				{
					DataApi Da = new DataApi();
					Calculation.ReferenceClass(0, 0, 0, 0, Da);
					if (Da != null) Args[Count] = new TRichString(Convert.ToString(Da.Visitor, CultureInfo.CurrentCulture));
				}
			}

			GetIncludeEventArgs Ie = new GetIncludeEventArgs(Xls, Args[0].ToString(), null);
			// The OnGetInclude handler can supply the data, in which case FileName is cleared;
			// otherwise the data is read through MyObject.ReadForward.
			Report.OnGetInclude(Ie);
			if (Ie.IncludeData == null) Ie.IncludeData = MyObject.ReadForward(Ie, Xls);
			else Ie.FileName = String.Empty;

			// An empty mode counts as dynamic. Anything other than the static or dynamic keyword,
			// compared case-insensitively, is an error.
			string StaticInclude = Args[3] == null ? String.Empty : Args[3].ToString(CultureInfo.InvariantCulture);
			bool Static = String.Equals(StaticInclude, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			bool NotStatic = StaticInclude.Length == 0 || String.Equals(StaticInclude, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!Static && !NotStatic) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, StaticInclude, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

			// An empty value means no headers are copied; the rows-and-columns keyword sets both
			// flags.
			string CopyHeaders = Args[4] == null ? String.Empty : Args[4].ToString(CultureInfo.InvariantCulture);
			bool CopyRows = String.Equals(CopyHeaders, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool CopyCols = String.Equals(CopyHeaders, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool CopyAll = String.Equals(CopyHeaders, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
			if (CopyHeaders.Length > 0 && !CopyRows && !CopyCols && !CopyAll) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, CopyHeaders, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

			// The include is built one level deeper than the report's IsConstrained value.
			return new ModuleRefTable(TagText.ToString(), Parent, new MyObject(Ie.IncludeData, Args[1].ToString(), SetRefValue(Args[2].ToString(), TagText.ToString()), DataSources, TagParams.ToString(), Report.IsConstrained + 1, Report.Asymmetric(), Ie.FileName, Static, Report), CopyRows || CopyAll, CopyCols || CopyAll);
		}
		#endregion

		protected override void Dispose(bool Disposing)
		{
			try
			{
				if (Disposing)
				{
					if (VoiceName != null) VoiceName.Dispose();
					// Cleared so a second Dispose call does not dispose the include again.
					VoiceName = null;
				}
			}
			finally
			{
				base.Dispose(Disposing);
			}
		}

		protected override void Dictionary1(int Row, int Col, int RowOfs, int ColOfs, DataApi Result)
		{
			base.Dictionary1(Row, Col, RowOfs, ColOfs, Result);
			// Registers only when the result has a DesiredSize collector, passing the position as
			// Row + 1 and Col + 1.
			if (Result.DesiredSize != null) Result.DesiredSize.Sanity(new ClassA(VoiceName, Row + 1, Col + 1, CopyRowsHeader, CopyColsHeader));
		}
	}

	/// <summary>
	/// Regular-expression node: returns the first match in a source value or, with a replacement
	/// argument, the source with every match replaced.
	/// </summary>
	internal class AppBase: SystemTime
	{
		private readonly TOneCellValue SourceValue;
		private readonly TOneCellValue ReplaceValue;
		/// <summary>
		/// Built once in the constructor, so an invalid pattern makes Regex throw ArgumentException
		/// when the tag is compiled.
		/// </summary>
		private readonly Regex SearchRegex;
		internal AppBase(string TagText, TOneCellValue Parent, string Pattern, RegexOptions Options, TOneCellValue Source, TOneCellValue Replacement)
			: base(TagText, TValueType.Regex)
		{
			this.SearchRegex = new Regex(Pattern, Options);
			this.SourceValue = Source;
			this.ReplaceValue = Replacement;
		}

		/// <summary>
		/// Takes three or four arguments: ignore-case flag, pattern, source and an optional
		/// replacement. The pattern is compiled and turned into text here, so the same regex serves
		/// every evaluation. The flag must be exactly "1" or "0" after trimming.
		/// </summary>
		internal static AppBase GetXmlRoot(ExcelFile Xls, NonceDataTable Nesting, int Level, BsonBinaryType DataSources, FlexCelReport Report, TOneCellValue Parent, TRichString TagText, TRichString TagParams)
		{
			List<TRichString> Args = new List<TRichString>();
			OnSwitchMode(TagText, TagParams, Args);

			if (Args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText.ToString());
			if (Args.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, TagText.ToString());

			string Pattern = CustomLanguage.GetSecondaries(CompileResults(Xls, Args[1], ref Level));
			RegexOptions Options = RegexOptions.None;

			// Source and replacement share one level counter starting at -1.
			int RowRangeVars = -1;
			TOneCellValue SourceExpr = SafelyDispose(CompileResults(Xls, Args[2], ref RowRangeVars), Xls, Nesting, RowRangeVars, DataSources, Report);
			TOneCellValue ReplaceExpr = null;
			if (Args.Count > 3) ReplaceExpr = SafelyDispose(CompileResults(Xls, Args[3], ref RowRangeVars), Xls, Nesting, RowRangeVars, DataSources, Report);

			string Ic = (Args[0].ToString(CultureInfo.CurrentCulture)).Trim();
			if (Ic == "1") Options |= RegexOptions.IgnoreCase;
			else if (Ic != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), Ic, 0, 1);

			return new AppBase(TagText.ToString(), Parent, Pattern, Options, SourceExpr, ReplaceExpr);
		}

		protected override void Dispose(bool Disposing)
		{
			try
			{
				if (Disposing)
				{
					if (SourceValue != null) SourceValue.Dispose();
					if (ReplaceValue != null) ReplaceValue.Dispose();
				}
			}
			finally
			{
				base.Dispose(Disposing);
			}
		}

		protected override void Dictionary1(int Row, int Col, int RowOfs, int ColOfs, DataApi Result)
		{
			string ResultText = null;

			DataApi DataApi = new DataApi(Result.PackManager);
			SourceValue.ReferenceClass(Row, Col, RowOfs, ColOfs, DataApi);
			// Without a replacement, only the first match is returned, and an empty string when
			// nothing matches: for pattern \d+ and source ab12cd34 the result is 12.
			if (ReplaceValue != null)
			{
				DataApi DataApi2 = new DataApi(Result.PackManager);
				ReplaceValue.ReferenceClass(Row, Col, RowOfs, ColOfs, DataApi2);
				// Replace substitutes every match: the same pattern and source with replacement #
				// give ab#cd#.
				ResultText = SearchRegex.Replace(CustomLanguage.GetSecondaries(DataApi.Visitor), CustomLanguage.GetSecondaries(DataApi2.Visitor));
			}
			else
				ResultText = SearchRegex.Match(CustomLanguage.GetSecondaries(DataApi.Visitor)).ToString();

			Result.Visitor = ResultText;
			Result.VersionElement = NetFxNotFound;
		}
	}

	/// <summary>
	/// Formula node: flags the result through AddToCatalog and otherwise leaves evaluation to the
	/// base.
	/// </summary>
	internal class FlushFn: SystemTime
	{
		internal FlushFn(string TagText, TOneCellValue Parent) : base(TagText, TValueType.Formula) { }

		protected override void Dictionary1(int Row, int Col, int RowOfs, int ColOfs, DataApi Result)
		{
			// Set before the base call so the base evaluation already sees the flag.
			Result.AddToCatalog = true;
			base.Dictionary1(Row, Col, RowOfs, ColOfs, Result);
		}
	}
}
