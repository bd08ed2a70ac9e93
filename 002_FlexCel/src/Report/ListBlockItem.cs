/*
 * Abstract base for cell values that read per-row values from a data source. Subclasses get a
 * row's value through TestTranslationOf and test a row against the optional filter through
 * TryObjectAt.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Report
{
	internal abstract class ListBlockItem : ExplicitBlock
	{
        protected int ColumnIndex;
        protected MethodSpec DataSource;
        protected OwinResponse ValueFormula;
        protected OwinResponse FilterFormula;
        protected string Range;

		protected ListBlockItem(string tagText, TOneCellValue parentValue, MethodSpec dataSource, int columnIndex, 
			OwinResponse aValueFormula, OwinResponse aFilterFormula, string aRange, TValueType ValueType)
            : base(tagText, ValueType, -1)
		{
		    ColumnIndex = columnIndex;
		    DataSource = dataSource;
		    ValueFormula = aValueFormula;
		    FilterFormula = aFilterFormula;
		    Range = aRange;
		}

	    /// <summary>
	    /// A value formula takes precedence. Without one, the value is read from orderIndex at the
	    /// column given by GetQueryIndex.
	    /// </summary>
	    protected object TestTranslationOf(SqlBlobStorage orderIndex, int row, int col, int rowOffset, 
			int colOffset, MyLogger valueLog)
		{
			if (ValueFormula != null)
			{
				return ValueFormula.Update3D(row, col, rowOffset, colOffset, valueLog.TextBufferImpl, valueLog.SpecOpts);
			}

			int fld3 = GetQueryIndex(valueLog);
			return orderIndex.CtorNull(fld3);
		}



	    /// <summary>
	    /// Non-negative indexes are shifted by the log's SpecOpts, so index 2 with SpecOpts 3 gives
	    /// 5. Negative indexes are returned unchanged.
	    /// </summary>
	    protected int GetQueryIndex(MyLogger valueLog)
	    {
	        if (ColumnIndex >= 0)
	            return ColumnIndex + valueLog.SpecOpts;

	        return ColumnIndex;
	    }

	    /// <summary>
	    /// Returns false when there is no filter. Otherwise it returns true when the filter
	    /// evaluates to false. A non-boolean filter result throws
	    /// ErrAggFilterMustReturnABooleanValue, naming Range.
	    /// </summary>
	    protected bool TryObjectAt(SqlBlobStorage orderIndex, int row, int col, int rowOffset, 
			int colOffset, MyLogger valueLog)
		{
			if (FilterFormula == null)
				return false;

			bool BooleanResult;
		    if (!AReference.TestCreation(FilterFormula.Update3D(row, col, rowOffset, colOffset, valueLog.TextBufferImpl, valueLog.SpecOpts),
		                      out BooleanResult))
			{
		        FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, Range);
			}

		    return !BooleanResult;
		}
	}
}
