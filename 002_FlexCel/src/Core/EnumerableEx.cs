/*
 * Base for functions that combine several blocks of numbers cell by cell and then sum the result.
 * Each argument is read either as an array or as a single-area cell reference. The first argument
 * allocates the accumulator and the non-numeric flags and stores TestMapUInt32 of each value, and
 * later arguments fold in through IsCheckIntent. Evaluate sums the unflagged cells, so a cell that
 * is non-numeric in any argument drops out.
 */
using System;
using System.Drawing;
namespace FlexCel.Core;

internal abstract class EnumerableEx : TFunctionToken
{
	/// <summary>
	/// When true, a later block may differ in shape if its cell count matches and is read in
	/// row-major order; when false, shapes must match exactly.
	/// </summary>
	private readonly bool Column;

	internal EnumerableEx(int DoNewLine, TParsedTokenKind Uptime, TFunctionAndCache TypeUri, bool DataType)
		: base(DoNewLine, Uptime, TypeUri)
	{
		Column = DataType;
	}

	protected abstract double TestMapUInt32(double Valufffff);

	protected abstract double IsCheckIntent(double Offset, double LastTag);

	/// <summary>
	/// HasRootClass accumulates, AverageColor takes the mapped first values only when TestValue is
	/// true, and Tenant flags non-numeric cells; all three are allocated on the first call and
	/// reused afterwards.
	/// </summary>
	private object TestLength0(ref double[,] HasRootClass, ref double[,] AverageColor, ref bool[,] Tenant, object[,] TargetElement, bool TestValue, bool PreviousLine)
	{
		if (HasRootClass == null)
		{
			HasRootClass = new double[TargetElement.GetLength(0), TargetElement.GetLength(1)];
			if (TestValue)
			{
				AverageColor = new double[TargetElement.GetLength(0), TargetElement.GetLength(1)];
			}
			Tenant = new bool[TargetElement.GetLength(0), TargetElement.GetLength(1)];
			for (int row = 0; row < HasRootClass.GetLength(0); row = checked(row + 1))
			{
				for (int col = 0; col < HasRootClass.GetLength(1); col = checked(col + 1))
				{
					object value = TParsedToken.ReadFile(TargetElement[row, col], PreviousLine);
					if (value is TFlxFormulaErrorValue)
					{
						return value;
					}
					if (value is double)
					{
						if (TestValue)
						{
							AverageColor[row, col] = TestMapUInt32((double)value);
						}
						else
						{
							HasRootClass[row, col] = TestMapUInt32((double)value);
						}
					}
					else
					{
						// A flagged first-argument cell keeps the default 0.
						Tenant[row, col] = true;
					}
				}
			}
		}
		else
		{
			// Column mode returns ErrNA only when both shape and cell count differ; the
			// exact-shape check returns ErrValue instead.
			if (Column)
			{
				if ((HasRootClass.GetLength(0) != TargetElement.GetLength(0) || HasRootClass.GetLength(1) != TargetElement.GetLength(1)) && checked(HasRootClass.GetLength(0) * HasRootClass.GetLength(1) != TargetElement.GetLength(0) * TargetElement.GetLength(1)))
				{
					return TFlxFormulaErrorValue.ErrNA;
				}
			}
			else if (HasRootClass.GetLength(0) != TargetElement.GetLength(0) || HasRootClass.GetLength(1) != TargetElement.GetLength(1))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			// sourceRow and sourceCol walk the source in row-major order apart from the target
			// indices: a 3x2 source feeding a 2x3 target fills target [0,2] from source [1,0].
			int sourceRow = 0;
			int sourceCol = 0;
			int lastSourceCol = checked(TargetElement.GetLength(1) - 1);
			for (int row = 0; row < HasRootClass.GetLength(0); row = checked(row + 1))
			{
				for (int col = 0; col < HasRootClass.GetLength(1); col = checked(col + 1))
				{
					object value = TParsedToken.ReadFile(TargetElement[sourceRow, sourceCol], PreviousLine);
					if (value is TFlxFormulaErrorValue)
					{
						return value;
					}
					if (value is double)
					{
						HasRootClass[row, col] = IsCheckIntent(HasRootClass[row, col], (double)value);
					}
					else
					{
						// A non-numeric later value flags the cell and zeroes it; no flag is ever
						// cleared, so Evaluate skips that cell.
						Tenant[row, col] = true;
						HasRootClass[row, col] = 0.0;
					}
					if (sourceCol < lastSourceCol)
					{
						sourceCol = checked(sourceCol + 1);
						continue;
					}
					sourceCol = 0;
					sourceRow = checked(sourceRow + 1);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Accumulates like TestLength0 for a cell reference, which must hold exactly one entry of one
	/// or two cell refs (else ErrValue) sharing Defaulto and FireMethod (else ErrRef); a null cell
	/// gives ErrNA.
	/// </summary>
	private object ProvideValue(ExcelFile Namespaces, ref double[,] IsFatalEnabled, ref double[,] Superposition, ref bool[,] LineHeight, LuisEntities RawString, TEvalState ModuleName, TEvaluationId County, bool Millis)
	{
		if (RawString.TextView != 1)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		if (RawString[0].Length < 1 || RawString[0].Length > 2)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		TCellRef firstCell = RawString[0][0];
		TCellRef lastCell = firstCell;
		if (RawString[0].Length > 1)
		{
			lastCell = RawString[0][1];
		}
		if (firstCell == null || lastCell == null)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
		if (firstCell.Defaulto != lastCell.Defaulto || firstCell.FireMethod != lastCell.FireMethod)
		{
			return TFlxFormulaErrorValue.ErrRef;
		}
		TParsedToken.GetPageRanges(ref firstCell, ref lastCell);
		// The block spans the smaller to the larger row and column, so corner order does not
		// matter; cells are fetched through Adjust at firstRow + row and firstCol + col.
		int firstRow = Math.Min(firstCell.GetterRole, lastCell.GetterRole);
		int firstCol = Math.Min(firstCell.Scrollable, lastCell.Scrollable);
		int lastCol = Math.Max(firstCell.Scrollable, lastCell.Scrollable);
		if (IsFatalEnabled == null)
		{
			IsFatalEnabled = new double[checked(Math.Abs(firstCell.GetterRole - lastCell.GetterRole) + 1), checked(Math.Abs(firstCell.Scrollable - lastCell.Scrollable) + 1)];
			if (Millis)
			{
				Superposition = new double[checked(Math.Abs(firstCell.GetterRole - lastCell.GetterRole) + 1), checked(Math.Abs(firstCell.Scrollable - lastCell.Scrollable) + 1)];
			}
			LineHeight = new bool[checked(Math.Abs(firstCell.GetterRole - lastCell.GetterRole) + 1), checked(Math.Abs(firstCell.Scrollable - lastCell.Scrollable) + 1)];
			for (int row = 0; row < IsFatalEnabled.GetLength(0); row = checked(row + 1))
			{
				for (int col = 0; col < IsFatalEnabled.GetLength(1); col = checked(col + 1))
				{
					object value = TParsedToken.ReadFile(checked(firstCell.Defaulto.Adjust(firstCell.FireMethod, row + firstRow, col + firstCol, -1, ModuleName, County)), Namespaces.OptionsDates1904);
					if (value is TFlxFormulaErrorValue)
					{
						return value;
					}
					if (value is double)
					{
						if (Millis)
						{
							Superposition[row, col] = TestMapUInt32((double)value);
						}
						else
						{
							IsFatalEnabled[row, col] = TestMapUInt32((double)value);
						}
					}
					else
					{
						LineHeight[row, col] = true;
					}
				}
			}
		}
		else
		{
			// As in TestLength0, Column mode compares only cell counts: a 1x4 accumulator accepts
			// a 2x2 range, walked left to right and then down.
			if (Column)
			{
				if (checked(IsFatalEnabled.GetLength(0) * IsFatalEnabled.GetLength(1) != (Math.Abs(firstCell.GetterRole - lastCell.GetterRole) + 1) * (Math.Abs(firstCell.Scrollable - lastCell.Scrollable) + 1)))
				{
					return TFlxFormulaErrorValue.ErrNA;
				}
			}
			else if (checked(IsFatalEnabled.GetLength(0) != Math.Abs(firstCell.GetterRole - lastCell.GetterRole) + 1 || IsFatalEnabled.GetLength(1) != Math.Abs(firstCell.Scrollable - lastCell.Scrollable) + 1))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			// sheetRow and sheetCol start at the top-left corner and wrap to firstCol after
			// lastCol, apart from the accumulator's own indices.
			int sheetRow = firstRow;
			int sheetCol = firstCol;
			for (int row = 0; row < IsFatalEnabled.GetLength(0); row = checked(row + 1))
			{
				for (int col = 0; col < IsFatalEnabled.GetLength(1); col = checked(col + 1))
				{
					object value = TParsedToken.ReadFile(firstCell.Defaulto.Adjust(firstCell.FireMethod, sheetRow, sheetCol, -1, ModuleName, County), Namespaces.OptionsDates1904);
					if (value is TFlxFormulaErrorValue)
					{
						return value;
					}
					if (value is double)
					{
						IsFatalEnabled[row, col] = IsCheckIntent(IsFatalEnabled[row, col], (double)value);
					}
					else
					{
						LineHeight[row, col] = true;
						IsFatalEnabled[row, col] = 0.0;
					}
					if (sheetCol < lastCol)
					{
						sheetCol = checked(sheetCol + 1);
						continue;
					}
					sheetCol = firstCol;
					sheetRow = checked(sheetRow + 1);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// GroupName is raised for the whole evaluation and lowered in finally, so it is restored after
	/// errors and exceptions too.
	/// </summary>
	internal override object Evaluate(TParsedTokenList HasEndTag, TFormulaCellContext FontStyle, TRangeAggregator Identifiers, TEvalState InputType, TEvaluationId IsolationLevel)
	{
		double[,] Superposition = null;
		bool[,] LineHeight = null;
		FontStyle.GroupName = checked(FontStyle.GroupName + 1);
		try
		{
			object error = OnDragLeave(HasEndTag, FontStyle, InputType, IsolationLevel, ref LineHeight, ref Superposition);
			if (error != null)
			{
				return error;
			}
			// Superposition is non-null here because a missing accumulator has already returned
			// ErrNA; for cells 7 and 9 with the second flagged, the total is 7.
			double total = 0.0;
			for (int row = 0; row < Superposition.GetLength(0); row = checked(row + 1))
			{
				for (int col = 0; col < Superposition.GetLength(1); col = checked(col + 1))
				{
					if (!LineHeight[row, col])
					{
						total += Superposition[row, col];
					}
				}
			}
			return total;
		}
		finally
		{
			FontStyle.GroupName = checked(FontStyle.GroupName - 1);
		}
	}

	protected object OnDragLeave(TParsedTokenList Screen, TFormulaCellContext AnotherThing, TEvalState ThisVariable, TEvaluationId GitRepoRoot, ref bool[,] RouteInvoker, ref double[,] InitialCatalog)
	{
		double[,] Superposition = null;
		return IsRelativeTime(Screen, AnotherThing, ThisVariable, GitRepoRoot, ref RouteInvoker, ref InitialCatalog, ref Superposition, IdentityInsert: false);
	}

	/// <summary>
	/// Visits all FArgCount arguments in order and shares the ref arrays, so each later argument
	/// folds into what earlier ones built; the first error stops the loop. With IdentityInsert true
	/// the first argument's mapped values go into CompletionList while InputDateTime starts as
	/// zeros; OnDragLeave always passes false.
	/// </summary>
	protected object IsRelativeTime(TParsedTokenList TabSize, TFormulaCellContext ResultPaths, TEvalState OAuthTokens, TEvaluationId Subdomain, ref bool[,] SelectionLayer, ref double[,] InputDateTime, ref double[,] CompletionList, bool IdentityInsert)
	{
		for (int i = 0; i < FArgCount; i = checked(i + 1))
		{
			LuisEntities RawString = null;
			object[,] TargetElement = null;
			TFlxFormulaErrorValue flashPolicy = TParsedToken.WarnFormat(TabSize, ResultPaths, OAuthTokens, Subdomain, out RawString, out TargetElement, TFlxFormulaErrorValue.ErrRef, true, true, true);
			// Any WarnFormat result other than 255 is returned as is; 255 lets the argument
			// through.
			if (flashPolicy != (TFlxFormulaErrorValue)255)
			{
				return flashPolicy;
			}
			if (TargetElement != null)
			{
				object arrayError = TestLength0(ref InputDateTime, ref CompletionList, ref SelectionLayer, TargetElement, IdentityInsert, ResultPaths.Dates1904);
				if (arrayError != null)
				{
					return arrayError;
				}
			}
			else
			{
				object rangeError = ProvideValue(ResultPaths.Workbook, ref InputDateTime, ref CompletionList, ref SelectionLayer, RawString, OAuthTokens, Subdomain, IdentityInsert);
				if (rangeError != null)
				{
					return rangeError;
				}
			}
		}
		// With no arguments the accumulator is never allocated, so the call returns ErrNA.
		if (InputDateTime == null)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
		return null;
	}
}
