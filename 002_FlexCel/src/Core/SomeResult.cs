/*
 * Evaluates functions that combine array or range arguments cell by cell and then sum the cells.
 * The first argument allocates a running array holding ResetsDefaults of each number, plus a flag
 * array marking non-numeric cells. Each later argument replaces every running cell with
 * CustomIndex of that cell and its partner, or flags and zeroes the cell. Evaluate then sums the
 * unflagged cells. The constructor flag decides whether later arguments may take a different shape
 * with the same cell count.
 */
using System;

namespace FlexCel.Core;

internal abstract class SomeResult: TFunctionToken
{
    /// <summary>
    /// Sentinel compared with GetStackValue's result; any other value is returned as the formula's
    /// error.
    /// </summary>
    private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

    /// <summary>
    /// When false, every later argument must match the running shape exactly or the result is
    /// #VALUE!.
    /// </summary>
    private readonly bool CacheMRUList;

    protected abstract double ResetsDefaults(double IsExtracted);
    protected abstract double CustomIndex(double IsGeneral, double ParentId);

    internal SomeResult(int IsOriginalFile, TParsedTokenKind LoadedScripts, TFunctionAndCache TypeLoadHelper, bool ExpiresColumn)
        : base(IsOriginalFile, LoadedScripts, TypeLoadHelper)
    {
        CacheMRUList = ExpiresColumn;
    }

    /// <summary>
    /// Array-argument path: a null running array means this is the first argument; otherwise the
    /// argument is checked against the running shape before it is combined in.
    /// </summary>
    private object IsEnabled(ref double[,] MetaReadRole, ref double[,] Logging, ref bool[,] EndTimeOfDay, object[,] SourceCodeLine, bool FileNames, bool IsNull)
    {
        if (MetaReadRole == null)
		{
		    MetaReadRole = new double[SourceCodeLine.GetLength(0), SourceCodeLine.GetLength(1)];
		    if (FileNames) Logging = new double[SourceCodeLine.GetLength(0), SourceCodeLine.GetLength(1)];
		    EndTimeOfDay = new bool[SourceCodeLine.GetLength(0), SourceCodeLine.GetLength(1)];
		    for (int i = 0; i < MetaReadRole.GetLength(0); i++)
			{
				for (int j = 0; j < MetaReadRole.GetLength(1); j++)
				{
					object o = TParsedToken.ReadFile(SourceCodeLine[i,j], IsNull);
					if (o is TFlxFormulaErrorValue) return o;
					if (o is double)
					{
						// With the side-array flag set, the first transformed values go to Logging
						// and the running array stays at zero.
						if (FileNames) Logging[i, j] = ResetsDefaults((double) o);
						else MetaReadRole[i, j] = ResetsDefaults((double) o);
					}
					else
						EndTimeOfDay[i, j] = true;
				}
			}
		}
		else
		{
			if (CacheMRUList)
			{
				// We only allow the array to be bigger in one direction, otherwise we return #NA for the whole thing, compatible with excel.
				if ((MetaReadRole.GetLength(0) != SourceCodeLine.GetLength(0) || MetaReadRole.GetLength(1) != SourceCodeLine.GetLength(1))
					&& MetaReadRole.GetLength(0) * MetaReadRole.GetLength(1) != SourceCodeLine.GetLength(0) * SourceCodeLine.GetLength(1))
					return TFlxFormulaErrorValue.ErrNA;
			}
			else
			{
				if (MetaReadRole.GetLength(0) != SourceCodeLine.GetLength(0) || MetaReadRole.GetLength(1) != SourceCodeLine.GetLength(1))
					return TFlxFormulaErrorValue.ErrValue;
			}
			// The argument is read in row-major order with its own cursor, wrapping at its last
			// column. Example: a 2×3 running array against a 3×2 argument pairs running [0,2] with
			// argument [1,0].
			int rowArg = 0;
			int colArg = 0;
			int arGLastCol = SourceCodeLine.GetLength(1) - 1;
			for (int i = 0; i < MetaReadRole.GetLength(0); i++)
			{
				for (int j = 0; j < MetaReadRole.GetLength(1); j++)
				{
					object o = TParsedToken.ReadFile(SourceCodeLine[rowArg, colArg], IsNull);
					if (o is TFlxFormulaErrorValue) return o;
					// A non-number in any argument flags the cell and zeroes it, so the cell drops
					// out of the sum even if earlier arguments held numbers there.
					if (o is double) MetaReadRole[i, j] = CustomIndex(MetaReadRole[i, j], (double) o);
					else {EndTimeOfDay[i, j] = true; MetaReadRole[i, j] = 0;}

					if (colArg < arGLastCol) colArg++;
					else
					{
						colArg = 0;
						rowArg++;
					}
				}
			}
		}

        return null;
    }

    internal override object Evaluate(TParsedTokenList GetProtocol, TFormulaCellContext HasRequests, TRangeAggregator AllowDeletes, TEvalState BaseConstructor, TEvaluationId ProfileRequests)
    {
        double[,] KeyToUse = null;
        bool[,] Allow = null;
        // A counter on the cell context is raised for the evaluation and lowered in finally, so
        // early returns and exceptions leave it balanced.
        HasRequests.MyAmbrosia++;
        try
        {
            object o = LessOrEqual(GetProtocol, HasRequests, BaseConstructor, ProfileRequests, ref Allow, ref KeyToUse);
            if (o != null) return o;
            double ret = 0;

            for (int i = 0; i < KeyToUse.GetLength(0); i++)
            {
                for (int j = 0; j < KeyToUse.GetLength(1); j++)
                {
                    // Flagged cells are left out of the total.
                    if (!Allow[i,j])
                        ret += KeyToUse[i, j];
                }
            }

            return ret;
        }
        finally
        {
            HasRequests.MyAmbrosia--;
        }
    }

	/// <summary>
	/// Runs the shared argument walk without the side array and hands the running and flag arrays
	/// to callers that total them their own way.
	/// </summary>
	protected object LessOrEqual(TParsedTokenList GetProtocol, TFormulaCellContext HasRequests, TEvalState BaseConstructor, TEvaluationId ProfileRequests, ref bool[,] UploadStream, ref double[,] UploadStreamTimeout)
	{
		double[,] KeyToTest = null;
		return PerformDown(GetProtocol, HasRequests, BaseConstructor, ProfileRequests, ref UploadStream, ref UploadStreamTimeout, ref KeyToTest, false);
    }

	/// <summary>
	/// Reads FArgCount arguments in order. Each arrives either as a value array or as a cell
	/// reference and goes to the matching path; any error stops the walk and is returned.
	/// </summary>
	protected object PerformDown(TParsedTokenList BaseReader, TFormulaCellContext RelativePath, TEvalState IsAlive, TEvaluationId Iterators, ref bool[,] InvalidScheme, ref double[,] IsOver9000, ref double[,] KeyContainer, bool HttpConflict)
	{
		for (int k = 0; k < FArgCount; k++)
		{
			CastExpression range = null;
			object[,] values = null;
			TFlxFormulaErrorValue error = TParsedToken.GetStackValue(BaseReader, RelativePath, IsAlive, Iterators, out range, out values, TFlxFormulaErrorValue.ErrRef, true, true, true);
			if (error != NoError) return error;

			if (values != null)
			{
				object o = IsEnabled(ref IsOver9000, ref KeyContainer, ref InvalidScheme, values, HttpConflict, RelativePath.Dates1904);
				if (o != null) return o;
			}
			else
			{
				object o = GetStart(RelativePath.Workbook, ref IsOver9000, ref KeyContainer, ref InvalidScheme, range, IsAlive, Iterators, HttpConflict);
				if (o != null) return o;
			}
		}

		// The running array is still null here only when no argument was read, which gives #N/A.
		if (IsOver9000 == null) return TFlxFormulaErrorValue.ErrNA;
		return null;
	}

    /// <summary>
    /// Range path: Master must be 1 and the first entry must hold one or two corners with matching
    /// Defaulto and FireMethod, and a single corner stands for a one-cell range. The size comes
    /// from the corner distances, and cells are read through Adjust using the workbook's 1904 date
    /// option.
    /// </summary>
    private object GetStart(ExcelFile ColumnNames1, ref double[,] HTMLAttributeProperties, ref double[,] KeySize, ref bool[,] Tags2, CastExpression InstancesProperty, TEvalState ProjectPath, TEvaluationId KeyForInstance, bool Countryiso)
	{
		if (InstancesProperty.Master != 1) return TFlxFormulaErrorValue.ErrValue; //#Value!
		if (InstancesProperty[0].Length < 1 || InstancesProperty[0].Length > 2) return TFlxFormulaErrorValue.ErrValue; //#Value!
		TCellRef topLeft = InstancesProperty[0][0];
		TCellRef bottomRight = topLeft;
		if (InstancesProperty[0].Length > 1) bottomRight = InstancesProperty[0][1]; //Otherwise both are the same.
		if (topLeft == null || bottomRight == null) return TFlxFormulaErrorValue.ErrNA;
		if (topLeft.Defaulto != bottomRight.Defaulto || topLeft.FireMethod != bottomRight.FireMethod)
			return TFlxFormulaErrorValue.ErrRef;
		// The corners pass through ToEditSpan before the bounds are taken from them.
		TParsedToken.ToEditSpan(ref topLeft, ref bottomRight);

		int RowTop = Math.Min(topLeft.GetterRole, bottomRight.GetterRole);
		int ColLeft = Math.Min(topLeft.Scrollable, bottomRight.Scrollable);
		int ColRight = Math.Max(topLeft.Scrollable, bottomRight.Scrollable);

		if (HTMLAttributeProperties == null)
		{
			HTMLAttributeProperties = new double[Math.Abs(topLeft.GetterRole - bottomRight.GetterRole) + 1, Math.Abs(topLeft.Scrollable - bottomRight.Scrollable) + 1];
			if (Countryiso) KeySize = new double[Math.Abs(topLeft.GetterRole - bottomRight.GetterRole) + 1, Math.Abs(topLeft.Scrollable - bottomRight.Scrollable) + 1];
			Tags2 = new bool[Math.Abs(topLeft.GetterRole - bottomRight.GetterRole) + 1, Math.Abs(topLeft.Scrollable - bottomRight.Scrollable) + 1];
			for (int j = 0; j < HTMLAttributeProperties.GetLength(0); j++)
			{
				for (int k = 0; k < HTMLAttributeProperties.GetLength(1); k++)
				{
					object o = TParsedToken.ReadFile(topLeft.Defaulto.Adjust(topLeft.FireMethod, j + RowTop, k + ColLeft, -1, ProjectPath, KeyForInstance),ColumnNames1.OptionsDates1904);
					if (o is TFlxFormulaErrorValue) return o;
					if (o is double)
					{
						if (Countryiso) KeySize[j, k] = ResetsDefaults((double) o);
						else HTMLAttributeProperties[j, k] = ResetsDefaults((double) o);
					}
					else
						Tags2[j, k] = true;
				}
			}
		}
		else
		{
			if (CacheMRUList)
			{
				// Only cell counts are compared here, so a 1×4 running array accepts a 2×2 range.
				if (HTMLAttributeProperties.GetLength(0) * HTMLAttributeProperties.GetLength(1) != (Math.Abs(topLeft.GetterRole - bottomRight.GetterRole) + 1) * (Math.Abs(topLeft.Scrollable - bottomRight.Scrollable) + 1))
					return TFlxFormulaErrorValue.ErrNA;
			}
			else
			{
				if (HTMLAttributeProperties.GetLength(0) != Math.Abs(topLeft.GetterRole - bottomRight.GetterRole) + 1 || HTMLAttributeProperties.GetLength(1) != Math.Abs(topLeft.Scrollable - bottomRight.Scrollable) + 1)
					return TFlxFormulaErrorValue.ErrValue; //The range has a different shape to the running total.
			}
			// RowArgCol walks rows from RowTop and RowArgRow walks columns from ColLeft, wrapping
			// at ColRight, so the range is read in row-major order. A 1×4 running array against
			// B2:C3 pairs its cells with B2, C2, B3 and C3.
			int RowArgCol = RowTop;
			int RowArgRow = ColLeft;

			for (int j = 0; j < HTMLAttributeProperties.GetLength(0); j++)
			{
				for (int k = 0; k < HTMLAttributeProperties.GetLength(1); k++)
				{
					object o = TParsedToken.ReadFile(topLeft.Defaulto.Adjust(topLeft.FireMethod, RowArgCol, RowArgRow, -1, ProjectPath, KeyForInstance), ColumnNames1.OptionsDates1904);
					if (o is TFlxFormulaErrorValue) return o;
					if (o is double) HTMLAttributeProperties[j, k] = CustomIndex(HTMLAttributeProperties[j, k], (double) o);
					else
					{
						Tags2[j, k] = true;
						HTMLAttributeProperties[j,k] = 0;
					}

					if (RowArgRow < ColRight) RowArgRow++;
					else
					{
						RowArgRow = ColLeft;
						RowArgCol++;
					}
				}
			}
		}

        return null;
    }
}
