/*
 * Base for functions that combine several ranges or arrays cell by cell. The first argument fills
 * a table through PrepareMessage, and each later argument merges into it through ExecuteCount. A
 * parallel flag table marks cells that held a non-number so they are left out. TestLength1 reads
 * each argument in turn, sending arrays to SyncDownBase and references to WriteOutImages; both
 * allocate on their first call and merge on later ones. The default Evaluate sums the unflagged
 * cells.
 */
using System;

namespace FlexCel.Core
{
internal abstract class PTableHeader: TFunctionToken
{
	/// <summary>
	/// When true, a later argument with a different shape but an equal cell count is read in
	/// row-major order, and a different count gives #N/A. When false, any difference in shape gives
	/// #VALUE!.
	/// </summary>
	private readonly bool Refanytype;

	protected abstract double PrepareMessage(double FavIcon);
	protected abstract double ExecuteCount(double BarValue2, double NameList);

    internal PTableHeader(int ParameterCount, TParsedTokenKind InnerException, TFunctionAndCache Endtime, bool Library): base(ParameterCount, InnerException, Endtime)
    {
		Refanytype = Library;
    }

	/// <summary>
	/// Handles an array argument. With AnyElement set, first-pass values go to ElementMethod and
	/// RelevantFormat stays all zeros. Later passes always merge into RelevantFormat.
	/// </summary>
	private object SyncDownBase(ref double[,] RelevantFormat, ref double[,] ElementMethod, ref bool[,] HasBeenStopped, object[,] ErrorSubcode, bool AnyElement, bool LongPrimitiveN)
	{
		if (RelevantFormat == null)
		{
			RelevantFormat = new double[ErrorSubcode.GetLength(0), ErrorSubcode.GetLength(1)];
			if (AnyElement) ElementMethod = new double[ErrorSubcode.GetLength(0), ErrorSubcode.GetLength(1)];
			HasBeenStopped = new bool[ErrorSubcode.GetLength(0), ErrorSubcode.GetLength(1)];

			for (int i = 0; i < RelevantFormat.GetLength(0); i++)
				for (int j = 0; j < RelevantFormat.GetLength(1); j++)
				{
					object ov = TParsedToken.ReadFile(ErrorSubcode[i,j], LongPrimitiveN);
					if (ov is TFlxFormulaErrorValue) return ov;
					if (ov is double) 
					{
						if (AnyElement) ElementMethod[i, j] = PrepareMessage((double)ov);
						else RelevantFormat[i, j] = PrepareMessage((double)ov);
					}

					else HasBeenStopped[i,j] = true;

				}
		}
		else
		{
			if (Refanytype)
			{if ((RelevantFormat.GetLength(0) != ErrorSubcode.GetLength(0) || RelevantFormat.GetLength(1) != ErrorSubcode.GetLength(1))&& RelevantFormat.GetLength(0) * RelevantFormat.GetLength(1) != ErrorSubcode.GetLength(0)* ErrorSubcode.GetLength(1)) return TFlxFormulaErrorValue.ErrNA;}
			else if (RelevantFormat.GetLength(0) != ErrorSubcode.GetLength(0) || RelevantFormat.GetLength(1) != ErrorSubcode.GetLength(1)) return TFlxFormulaErrorValue.ErrValue;

			int k = 0;
			int l = 0;

			// k and l walk the source row by row, independently of i and j. Example: merging a 3x2
			// array into a 2x3 table pairs destination (0,2) with source (1,0).
			int lastCol = ErrorSubcode.GetLength(1)-1;
			for (int i = 0; i < RelevantFormat.GetLength(0); i++)
				for (int j = 0; j < RelevantFormat.GetLength(1); j++)
				{
					object ov = TParsedToken.ReadFile(ErrorSubcode[k,l], LongPrimitiveN);
					if (ov is TFlxFormulaErrorValue) return ov;
					if (ov is double) RelevantFormat[i, j] = ExecuteCount(RelevantFormat[i, j], (double)ov);
					else 
					{
						// A non-number zeroes the merged cell and flags it. Flags are never
						// cleared, so a non-number in any argument drops that cell from the
						// result.
						HasBeenStopped[i,j] = true;
						RelevantFormat[i, j] = 0;
					}

					if (l < lastCol) l++;
					else
					{
						l = 0;
						k++;
					}
				}
		}
		return null;
	}

	private object WriteOutImages(ExcelFile ClassType, ref double[,] HasTypes, ref double[,] DisplayText, ref bool[,] AllowEmpty, CsvColumn SourceFooValue, TEvalState NumParams, TEvaluationId MasterName, bool IsAssembly)
	{
		// Only a single area is accepted. Its first entry holds one or two cell references, and a
		// single cell stands for a 1x1 range.
		if (SourceFooValue.ReadPreference != 1) return TFlxFormulaErrorValue.ErrValue;

		if (SourceFooValue[0].Length < 1 || SourceFooValue[0].Length > 2) return TFlxFormulaErrorValue.ErrValue;
		TCellRef a = SourceFooValue[0][0];
		TCellRef b = a;
		if (SourceFooValue[0].Length > 1) b = SourceFooValue[0][1];

		if (a == null || b == null) return TFlxFormulaErrorValue.ErrNA;

		// Both corners must come from the same Defaulto object and the same FireMethod value, or
		// the result is #REF!.
		if (!ReferenceEquals(a.Defaulto, b.Defaulto) || a.FireMethod != b.FireMethod) return TFlxFormulaErrorValue.ErrRef;

		TParsedToken.DrawShadow(ref a, ref b);

		int MinR = Math.Min(a.GetterRole, b.GetterRole);
		int MinC = Math.Min(a.Scrollable, b.Scrollable);
		// MaxR holds the larger Scrollable value, and it serves as the last column where the merge
		// walk wraps FooC back to MinC.
		int MaxR = Math.Max(a.Scrollable, b.Scrollable);

		if (HasTypes == null)
		{
			// The table has the GetterRole span plus one rows by the Scrollable span plus one
			// columns. Example: corners at 2 and 4 give 3.
			HasTypes = new double[Math.Abs(a.GetterRole - b.GetterRole) + 1, Math.Abs(a.Scrollable - b.Scrollable) + 1];
			if (IsAssembly) DisplayText = new double[Math.Abs(a.GetterRole - b.GetterRole) + 1, Math.Abs(a.Scrollable - b.Scrollable) + 1];
			AllowEmpty = new bool[Math.Abs(a.GetterRole - b.GetterRole) + 1, Math.Abs(a.Scrollable - b.Scrollable) + 1];

			for (int i = 0; i < HasTypes.GetLength(0); i++)
				for (int j = 0; j < HasTypes.GetLength(1); j++)
				{
					object ov = TParsedToken.ReadFile(a.Defaulto.Adjust(a.FireMethod, i + MinR, j + MinC, -1, NumParams, MasterName), ClassType.OptionsDates1904);
					if (ov is TFlxFormulaErrorValue) return ov;
					if (ov is double) 
					{
						if (IsAssembly) DisplayText[i,j] = PrepareMessage((double)ov);
						else HasTypes[i,j] = PrepareMessage((double)ov);
					}
					else AllowEmpty[i,j] = true;

				}
		}
		else
		{
			if (Refanytype) 
			{
				if (HasTypes.GetLength(0)*HasTypes.GetLength(1) != (Math.Abs(a.GetterRole - b.GetterRole) + 1)*(Math.Abs(a.Scrollable - b.Scrollable) + 1)) return TFlxFormulaErrorValue.ErrNA;
			}
			else if (HasTypes.GetLength(0) != Math.Abs(a.GetterRole - b.GetterRole) + 1 
				  || HasTypes.GetLength(1) != Math.Abs(a.Scrollable - b.Scrollable) + 1) return TFlxFormulaErrorValue.ErrValue;

			// FooR and FooC walk the referenced cells row by row from the top-left corner,
			// matching the array walk in SyncDownBase.
			int FooR = MinR;
			int FooC = MinC;
			for (int i = 0; i < HasTypes.GetLength(0); i++)
				for (int j = 0; j < HasTypes.GetLength(1); j++)
				{
					object ov = TParsedToken.ReadFile(a.Defaulto.Adjust(a.FireMethod, FooR, FooC, -1, NumParams, MasterName), ClassType.OptionsDates1904);
					if (ov is TFlxFormulaErrorValue) return ov;
					if (ov is double) HasTypes[i,j] = ExecuteCount(HasTypes[i,j], (double)ov);
					else 
					{
						AllowEmpty[i,j] = true;
						HasTypes[i,j] = 0;
					}

					if (FooC < MaxR) FooC++;
					else
					{
						FooC = MinC;
						FooR++;
					}
				}
		}

		return null;
	}

	internal override object Evaluate(TParsedTokenList StreamRevision, TFormulaCellContext PackageId, TRangeAggregator HasVariables, TEvalState TimeLocked, TEvaluationId PageSize) 
	{
		double[,] a = null;
		bool[,] ac = null;
        // ParentVisitor is raised for the whole evaluation and lowered in finally, so it is
        // restored after early error returns and exceptions.
        PackageId.ParentVisitor++;
        try
        {
            object Error4 = SetOffset(StreamRevision, PackageId, TimeLocked, PageSize, ref ac, ref a);
            if (Error4 != null) return Error4;

            double Result = 0;
            for (int r = 0; r < a.GetLength(0); r++)
                for (int c = 0; c < a.GetLength(1); c++)
                {
                    if (!ac[r, c]) Result += a[r, c];
                }

            return Result;
        }
        finally
        {
            PackageId.ParentVisitor--;
        }
	}

    protected object SetOffset(TParsedTokenList IsCharSetAuto, TFormulaCellContext AuthorSummary, TEvalState ClientState, TEvaluationId Dashes, ref bool[,] ElementType, ref double[,] ZoomToWindow)
    {
        double[,] foox = null;
        // foox receives the unused second table, and false sends first-pass values into
        // ZoomToWindow.
        return TestLength1(IsCharSetAuto, AuthorSummary, ClientState, Dashes, ref ElementType, ref ZoomToWindow, ref foox, false);
    }

    protected object TestLength1(TParsedTokenList TargetPort, TFormulaCellContext IndentBlocks, TEvalState EndExpression, TEvaluationId SelectAny, ref bool[,] LeafChildren, ref double[,] CorEval2, ref double[,] Actions, bool TheProperty)
    {
        // Each pass consumes the next argument, which PossibleNames returns either as an array in
        // foo or as references in Values. Any result other than the value 255 is returned as the
        // error.
        for (int i = 0; i < FArgCount; i++)
        {
            CsvColumn Values = null;
            object[,] foo = null;
            TFlxFormulaErrorValue Error4 = TParsedToken.PossibleNames(TargetPort, IndentBlocks, EndExpression, SelectAny, out Values, out foo, TFlxFormulaErrorValue.ErrRef, true, true, true);
            if (Error4 != (TFlxFormulaErrorValue)255) return Error4;

            if (foo != null)
            {
                object Error4s = SyncDownBase(ref CorEval2, ref Actions, ref LeafChildren, foo, TheProperty, IndentBlocks.Dates1904);
                if (Error4s != null) return Error4s;
            }
            else
            {
                object Error4i = WriteOutImages(IndentBlocks.Workbook, ref CorEval2, ref Actions, ref LeafChildren, Values, EndExpression, SelectAny, TheProperty);
                if (Error4i != null) return Error4i;
            }
        }

        // The table is still null when no argument filled it, for example when there are zero
        // arguments.
        if (CorEval2 == null)
            return TFlxFormulaErrorValue.ErrNA;

        return null;
    }
}
}
