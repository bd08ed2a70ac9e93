/*
 * Wraps a source table so that its row count is padded up to a minimum and rounded up to a
 * multiple of an alignment factor. The base class gets dataTable1 as the parent table, while
 * InMeasure supplies the columns, the locale and the row states. CreateState creates InMeasure's
 * state and wraps it in a LeafDefArg together with the minimum, the alignment and the blank value.
 * That state reports the larger of the real row count and PasswordLength, rounded up to a multiple
 * of JsonEncoded, and returns NsSymbol for rows past the real data. For example, 5 real rows with
 * a minimum of 3 and an alignment of 4 report 8 rows, and rows 5 to 7 read as blank.
 */
using FlexCel.Core;
using System;
using System.Globalization;


namespace FlexCel.Report
{
	/// <summary>
	/// Represents a data table whose row count is padded to a minimum and aligned to a factor.
	/// </summary>
	internal class Concrete : VirtualDataTable
	{
		#region Private Variables
        /// <summary>
        /// Source of the real data. Column lookups, the locale and relations are all forwarded to
        /// this table.
        /// </summary>
        internal VirtualDataTable InMeasure;
        internal int PasswordLength;
        /// <summary>
        /// An alignment of 1 or less leaves the row count unrounded.
        /// </summary>
        internal int JsonEncoded;
        internal object NsSymbol;
        #endregion

		#region streams

        public Concrete(string tableName, VirtualDataTable dataTable1, VirtualDataTable dataTable2, int minRows, int align, object blankValue)
			:base(tableName, dataTable1)
		{
            InMeasure = dataTable2;
            PasswordLength = minRows;
            JsonEncoded = align;
            NsSymbol = blankValue;
		}

		#endregion

		#region Properties

		/// <include file='FlexCel.xml' path='doc/prop[@name="TableNT_VirtualDataTableProps.Locale"]/*' />
		public override CultureInfo Locale { get { return InMeasure.Locale; } }

		#endregion

		#region Abstract Methods
		public override VirtualDataTableState CreateState(string extraVariables, TMasterDetailLink[] defaultOrExportFilter, TSplitLink captionWidnowsNames)
		{

			// The inner state gets the same filter and split arguments, so padding is applied only
			// after the source has filtered its rows.
			return new LeafDefArg(this, PasswordLength, JsonEncoded, NsSymbol, InMeasure.CreateState(extraVariables, defaultOrExportFilter, captionWidnowsNames));
		}

		/// <include file='FlexCel.xml' path='doc/prop[@name="TableNT_VirtualDataTableProps.ColumnCount"]/*' />
		public override int ColumnCount
		{
			get
			{
				return InMeasure.ColumnCount;
			}
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTabl_VirtualDataTableMethods.GetColumn"]/*' />
		public override int GetColumn(string columnName)
		{
			return InMeasure.GetColumn(columnName);
		}


		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumnName"]/*' />
		public override string GetColumnName(int I1)
		{
			return InMeasure.GetColumnName(I1);
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumnCaption"]/*' />
		public override string GetColumnCaption(int Index)
		{
			return InMeasure.GetColumnCaption(Index);
		}
		#endregion

		#region ICloneable

        public override VirtualDataTable FilterData(string tableName, string whereCondition)
		{
            // Filtering is done on the source table, and the result is wrapped again with the same
            // padding settings, so a filtered view stays padded and aligned. This table becomes
            // the parent of the new one.
            return new Concrete(tableName, this, InMeasure.FilterData(tableName, whereCondition), PasswordLength, JsonEncoded, NsSymbol);
        }

		public override VirtualDataTable GetDistinct(string tableName, int[] columns)
		{
			return new Concrete(tableName, this, InMeasure.GetDistinct(tableName, columns), PasswordLength, JsonEncoded, NsSymbol);
		}

        /// <summary>
        /// Relations are resolved against the source table, not this wrapper.
        /// </summary>
        public override TRelation GetRelationWith(VirtualDataTable dataTable2)
        {
            return InMeasure.GetRelationWith(dataTable2);
        }


		#endregion
	}
}
