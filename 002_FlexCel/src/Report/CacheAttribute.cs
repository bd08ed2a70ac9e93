/*
 * Provides two report data adapters. The first is a table with a single column, the row-position
 * column. The second is a state wrapper that caps another state's row count at a fixed limit. It
 * passes value reads, cursor moves and master-record moves straight to the wrapped state, so the
 * limit is seen only through the row counts it reports.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A VirtualDataTable with a single column containing numbers on each row.
	/// </summary>
	/// <internalapi/>
	internal class CacheAttribute: VirtualDataTable
	{
		#region VirtualDataTable members

		internal string AclWrite;
		internal BsonObjectId Journal;
        internal int Truncator;

		public int MandatorySize = 0;


		public CacheAttribute(string BrushWidth, VirtualDataTable TokenLength, string Domain, int CounterName): base(BrushWidth, TokenLength)
		{
			AclWrite = Domain;
			Truncator = CounterName;
		}

		public override CultureInfo Locale 
		{
			get {return Journal.InvalidDSig;}
		}

		public override VirtualDataTableState CreateState(string DateTime1, TMasterDetailLink[] Confidence, TSplitLink IdentifierType)
		{
			return new BsonDouble(this);
		}

		public override int ColumnCount
        {
			get {return 1;}
		}

		/// <summary>
		/// Matching uses the current culture and ignores case. Any other name gives -1, meaning the
		/// column is absent.
		/// </summary>
		public override int GetColumn(string IsModifiable)
		{
			if (string.Equals(IsModifiable, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase)) return 0;
			return -1;
		}

		/// <summary>
		/// Every index returns the same name, since the table has only one column.
		/// </summary>
		public override string GetColumnName(int CurrentEntries)
		{
			return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int Exponent)
		{
			return ReportTag.StrRowPosColumn;						
		}

		#endregion
	}

	/// <summary>
	/// A "Top" to a VirtualDataTableState. Chops the source state to X records
	/// </summary>
	class SiblingType: VirtualDataTableState
	{
        /// <summary>
        /// The state whose rows are exposed; all reads and moves are forwarded to it.
        /// </summary>
        private VirtualDataTableState TokenizeOnly;
        private int OnNext;

        public SiblingType(VirtualDataTable ColonToken, int IsAnsiClass, VirtualDataTableState KeyNonceStore): base(ColonToken)
		{
			TokenizeOnly = KeyNonceStore;
			OnNext = IsAnsiClass;
		}

		/// <summary>
		/// Reports the smaller of the wrapped count and the limit. With a limit of 10, a source of
		/// 25 rows reports 10 and a source of 4 rows reports 4.
		/// </summary>
		public override int RowCount
		{
			get 
			{
				if (TokenizeOnly.RowCount < OnNext) return TokenizeOnly.RowCount;
				return OnNext;
			}
		}


		/// <summary>
		/// Reads are not bounded here; the cap acts only through RowCount and FilteredRowCount.
		/// </summary>
		public override object GetValue(int IsRecurContext)
		{
			return TokenizeOnly.GetValue(IsRecurContext);
		}

		public override object GetValue(int IsAuthorized, int BodyEnd)
		{
			return TokenizeOnly.GetValue(IsAuthorized, BodyEnd);
		}

		public override void MoveFirst()
		{
			TokenizeOnly.TestPercentage();
		}

		public override void MoveNext()
		{
			TokenizeOnly.Donate();
		}

		public override int Position
		{
			get {return TokenizeOnly.Position;}
		}

		public override void MoveMasterRecord(TMasterDetailLink[] RevertToSelf, TSplitLink StrokeColor)
		{
			TokenizeOnly.MoveMasterRecord(RevertToSelf, StrokeColor);
		}

        /// <summary>
        /// Applies the same cap as RowCount, but to the count left after master-detail filtering.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] DefaultAccents)
        {
            int IsReadable = TokenizeOnly.FilteredRowCount(DefaultAccents);
            if (IsReadable < OnNext) return IsReadable;
            return OnNext;
        }

	}
}
