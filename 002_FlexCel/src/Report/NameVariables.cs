/*
 * A one-column table whose only column is the row-position column. Its states are UpdateFinished
 * objects, and the table's arguments are ignored when a state is created. The locale is read from
 * NextPosition, so NextPosition must be set before Locale is used.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class NameVariables: VirtualDataTable
	{
		#region Variables
		internal string PublicLink;

        #pragma warning disable CA2213
        /// <summary>
        /// Borrowed rather than owned, so this table does not dispose it.
        /// </summary>
        [Borrower]
        internal BuiltinTypes NextPosition;
        #pragma warning restore CA2213

        internal int ChunkLower;

        public int BodyBlock;
        #endregion

        public NameVariables(string Title, VirtualDataTable ZTest5, string RequireProperty5, int OnMouseDownResults) : base(Title, ZTest5)
		{
			PublicLink = RequireProperty5;
			ChunkLower = OnMouseDownResults;
	    }
		
        public override CultureInfo Locale
        {
            get
            {
                return NextPosition.ClientMode;
            }
        }
        public override VirtualDataTableState CreateState(string Standalone, TMasterDetailLink[] RowKind, TSplitLink C4IgnoreFocus)
	    {
	        return new UpdateFinished(this);
	    }

		
        public override int ColumnCount
		{
			get {return 1;}
		}

        public override int GetColumn(string LiteralValues)
		{
            // The name is matched ignoring case, giving column 0; any other name gives -1.
            if (string.Equals(LiteralValues, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase))
                return 0;
			return -1;
		}

		public override string GetColumnName(int I)
		{
			// The same name is returned for any index, because there is only one column.
			return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int I)
		{
			return ReportTag.StrRowPosColumn;
		}
	}
}
