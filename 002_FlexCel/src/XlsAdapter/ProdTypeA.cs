using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Per-cell lookup of TFormulaRecord values, kept in two separate tables keyed by (row, col).
    /// </summary>
    internal class ProdTypeA: ISharedFormulaSource
    {
        [Borrower]
        private readonly ExcelFile MainTryCatch;
        [Borrower]
        private readonly TWorkbook RvaTarget;

        #region Sheets
        private readonly Dictionary<DefaultMaker, TFormulaRecord> DataSet;
		[ValueBorrower]
        private readonly Dictionary<DefaultMaker, TFormulaRecord> MyTolerance;
		#endregion


        #region Constructors

        /// <summary>
        /// Both tables start empty and are filled through CloneTo and GetBinder.
        /// </summary>
        internal ProdTypeA(ExcelFile workbook, TWorkbook source)
        {
			RvaTarget = source;
			MainTryCatch = workbook;
			DataSet  = new Dictionary<DefaultMaker, TFormulaRecord>();
			MyTolerance  = new Dictionary<DefaultMaker, TFormulaRecord>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// False both when the cell has no entry and when its entry has no TArrayRecord, so a
        /// stored entry can still yield false.
        /// </summary>
        public bool GetCompiler(int row, int col, out TArrayRecord result)
        {
            result = null;
            TFormulaRecord cellRange;
            if (!DataSet.TryGetValue(new DefaultMaker(row, col), out cellRange)) return false;
            result = cellRange.id03f0af05382403e9b4d0325851df9a7;
            return result != null;

        }


        public bool ResetNotebook(int row, int col, out TDataTableRecord result)
        {
            result = null;
            TFormulaRecord cellRange;
            if (!MyTolerance.TryGetValue(new DefaultMaker(row, col), out cellRange)) return false;
            result = cellRange.l09c8f38f4115436baa54236e13dc8bb7;
            return result != null;
        }


		/// <summary>
		/// Null when the cell is absent, when it has no TArrayRecord, or when that helper's
		/// AdminDb is null.
		/// </summary>
		public TParsedTokenList ClassCleanup(int row, int col)
		{
			TFormulaRecord checkedCellRanges;
			if (!DataSet.TryGetValue(new DefaultMaker(row, col), out checkedCellRanges)) return null;
			TArrayRecord helper = checkedCellRanges.id03f0af05382403e9b4d0325851df9a7;
			if (helper == null) return null;
			return helper.AdminDb;
		}
		public TDataTableRecord CreateHmac(int row, int col)
		{
			TFormulaRecord cellRange;
			if (!MyTolerance.TryGetValue(new DefaultMaker(row, col), out cellRange)) return null;
			TDataTableRecord helper = cellRange.l09c8f38f4115436baa54236e13dc8bb7;
			if (helper == null) return null;
			return helper;
		}


        #region Properties
		public ExcelFile Workbook { get { return MainTryCatch; } }

        public TWorkbookGlobals TWorkbookGlobals {get{ return RvaTarget.Globals;}}

        /// <summary>The workbook data of the source workbook (<see cref="TWorkbookGlobals"/>).</summary>
        public TWorkbookGlobals Globals { get { return TWorkbookGlobals; } }

        /// <summary>The workbook data of the source workbook (<see cref="TWorkbookGlobals"/>).</summary>
        public TWorkbookGlobals FormatStreamContent { get { return TWorkbookGlobals; } }

        #endregion

        #endregion

        #region Internal Methods

        /// <summary>
        /// Dictionary.Add throws on a repeated cell, so each (row, col) may be stored once until
        /// AttachHistory clears it.
        /// </summary>
        public void CloneTo(int row, int col, TFormulaRecord value)
        {
            DataSet.Add(new DefaultMaker(row, col), value);
        }

		public void GetBinder(int row, int col, TFormulaRecord value)
        {
			MyTolerance.Add(new DefaultMaker(row, col), value);
        }


        /// <summary>
        /// Empties both tables together so lookups never mix data from two reads.
        /// </summary>
        public void AttachHistory()
        {
            DataSet.Clear();
			MyTolerance.Clear();
        }
        #endregion




    }
}
