/*
 * Base class for aggregate tags. It holds the source column, the data source, an optional value
 * expression, an optional filter and a caption. Its helpers read a row's value and decide whether
 * a row is skipped.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal abstract class TaskEntry : Migration
	{
        protected int Ldarga;
		[Borrower]
        protected DefaultImpl RestRootUrl;
        protected StringLower MaxRevision;
        protected StringLower VALUETYPE;
        protected string DbConnection;

		protected TaskEntry(string dataField, TOneCellValue formulaCell, DefaultImpl src, int column, StringLower valueExpression, StringLower filter, string caption, TValueType valueType)
			: base(dataField, valueType, -1)
		{
            Ldarga = column;
            RestRootUrl = src;
            MaxRevision = valueExpression;
            VALUETYPE = filter;
            DbConnection = caption;
		}

		#region Private Methods
		/// <summary>
		/// The value expression takes priority over the column whenever it exists.
		/// </summary>
		protected object CloseDocument(Address ca, int row, int col, int rowOffset, int colOffset, CaseLabel nc)
		{
			if (MaxRevision != null)
                return MaxRevision.PrepareJsonp(row, col, rowOffset, colOffset, nc.MetaInfo, nc.ReturnToArgs); 

            int column = ToByte(nc); 
            return ca.AppendCookie(column);
		}

		/// <summary>
		/// A column of 0 or more is shifted by ReturnToArgs, so column 3 with ReturnToArgs 2 reads
		/// column 5. A column of -1 is returned unchanged.
		/// </summary>
		protected int ToByte(CaseLabel nc)
		{
            if (Ldarga >= 0)
                return Ldarga + nc.ReturnToArgs;

            return Ldarga;
		}

		/// <summary>
		/// Returns true when the current row should be skipped, that is when the filter evaluates
		/// to false. With no filter, no row is skipped. A filter result that is not boolean throws,
		/// naming the caption.
		/// </summary>
		protected bool Delete4(Address ca, int row, int col, int rowOffset, int colOffset, CaseLabel nc)
		{
            if (VALUETYPE == null) return false;

            bool b2;
            if (ResourceLoader.AtomDollar4(VALUETYPE.PrepareJsonp(row, col, rowOffset, colOffset, nc.MetaInfo, nc.ReturnToArgs), out b2))
                return !b2;
            else
                FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, DbConnection);
            return false;
		}
		#endregion

	}
}
