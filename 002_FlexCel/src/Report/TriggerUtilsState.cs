/*
 * Keeps one state per joined source and moves them together. A lookup array built in the
 * constructor maps each global column to its source state and to the global index of that source's
 * first column, so a read subtracts that offset. The row count is the largest source count, and
 * shorter sources yield null past their end. The count is recomputed after the master record
 * moves.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics;

namespace FlexCel.Report
{
	/// <summary>
	/// Pairs a source state with the global index where that source's columns start.
	/// </summary>
	internal struct ParameterBase
	{
		public VirtualDataTableState WriteShort;
		public int UsingScope;

		public ParameterBase(VirtualDataTableState Substring, int Version2)
		{
			this.WriteShort = Substring;
			this.UsingScope = Version2;
		}
	}

	/// <summary>
	/// The state for a TriggerUtils.
	/// </summary>
    internal class AppSettings : VirtualDataTableState
	{
        List<VirtualDataTableState> RealNameOffset;

		/// <summary>
		/// Has one entry per column of the joined table. With sources of 3 and 2 columns, entries 0
		/// to 2 carry offset 0 and entries 3 to 4 carry offset 3.
		/// </summary>
		ParameterBase[] Md5HashRef;
        /// <summary>
        /// Computed from the states as they are created, and again when the master record moves.
        /// </summary>
        int BeforeResponse; //the higher rowcount.

        public AppSettings(VirtualDataTable NoSpellCheck, List<VirtualDataTable> SysInfo, string SelectKeyword, TMasterDetailLink[] IsOnProvider, TSplitLink IsApproved)
            : base(NoSpellCheck)
		{
            RealNameOffset = new List<VirtualDataTableState>(SysInfo.Count);
			Debug.Assert(SysInfo.Count >= 1);
			// Sized by the joined table's column count, which must equal the sum of the source
			// column counts filled in below.
			Md5HashRef = new ParameterBase[NoSpellCheck.ColumnCount];
			BeforeResponse = 0;
			int o = 0;
			int offset = 0;
            for (int j = 0; j < SysInfo.Count; j++)
            {
                RealNameOffset.Add(SysInfo[j].CreateState(SelectKeyword, IsOnProvider, IsApproved));
                if (RealNameOffset[j].RowCount > BeforeResponse) BeforeResponse = RealNameOffset[j].RowCount;

                int k = SysInfo[j].ColumnCount;
				for (int i = 0; i < k; i++)
				{
					Md5HashRef[offset] = new ParameterBase(RealNameOffset[j], o);
					offset++;
				}
				o += k;
			}
		}


		public override int RowCount
		{
			get
			{
                return BeforeResponse;
			}
		}

		/// <summary>
		/// An index outside the joined columns gives a null state and an offset of -1.
		/// </summary>
		private VirtualDataTableState NestedLambda2(int FakeContainer, out int Employer)
		{
			if (FakeContainer < 0 || FakeContainer >= Md5HashRef.Length)
			{
				Employer = -1;
				return null;
			}

			Employer = Md5HashRef[FakeContainer].UsingScope;
			return Md5HashRef[FakeContainer].WriteShort;

		}


		/// <summary>
		/// A source that has reached its end yields null, so shorter sources show empty values
		/// while longer ones continue.
		/// </summary>
		public override object GetValue(int IsBoundary)
		{
			int UsingScope;
			VirtualDataTableState EstimatedPagesCount = NestedLambda2(IsBoundary, out UsingScope);
			if (EstimatedPagesCount == null) return null;
			if (EstimatedPagesCount.Eof()) return null;
			return EstimatedPagesCount.GetValue(IsBoundary - UsingScope);
		}

		/// <summary>
		/// Returns null when the row is past that source's own row count.
		/// </summary>
		public override object GetValue(int AutoCrop, int Repeatinterval)
		{
			int UsingScope;
			VirtualDataTableState EstimatedPagesCount = NestedLambda2(Repeatinterval, out UsingScope);
			if (EstimatedPagesCount == null) return null;
			if (AutoCrop >= EstimatedPagesCount.RowCount) return null;
			return EstimatedPagesCount.GetValue(AutoCrop, Repeatinterval - UsingScope);
		}

		public override void MoveFirst()
		{
			for (int i = 0; i < RealNameOffset.Count; i++)
            {
                RealNameOffset[i].TestPercentage();
			}
        }

		/// <summary>
		/// Only sources not yet at their end advance, so shorter sources stay at their end while
		/// the longest keeps moving.
		/// </summary>
		public override void MoveNext()
		{
			for (int i = 0; i < RealNameOffset.Count; i++)
			{
				if (!RealNameOffset[i].Eof()) RealNameOffset[i].Donate();
			}						
		}

        private int ThisExplicit()
		{
			int MaxRowCount = 0;
			for (int i = 0; i < RealNameOffset.Count; i++)
            {
                int rc = RealNameOffset[i].RowCount;
				if (MaxRowCount < rc) MaxRowCount = rc;
			}
			return MaxRowCount;
		}

		public override void MoveMasterRecord(TMasterDetailLink[] TheBool1, TSplitLink TopBlock)
		{
			for (int i = 0; i < RealNameOffset.Count; i++)
            {
                RealNameOffset[i].MoveMasterRecord(TheBool1, TopBlock);
			}
            BeforeResponse = ThisExplicit();
		}

		/// <summary>
		/// Takes the largest filtered count among the sources, matching how RowCount is computed.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] Jobname)
		{
			int RowCount = 0;
			for (int i = 0; i < RealNameOffset.Count; i++)
			{
				int r = RealNameOffset[i].FilteredRowCount(Jobname);
				if (RowCount < r) RowCount = r;
			}
			return RowCount;
		}

		/// <summary>
		/// The base disposal runs first; then, when disposing, every non-null source state is
		/// disposed.
		/// </summary>
		protected override void Dispose(bool IsPartialOnly)
		{
			base.Dispose(IsPartialOnly);			
			if (IsPartialOnly)
			{
                foreach (VirtualDataTableState v in RealNameOffset)
                {
                    if (v != null) v.Dispose();
				}
			}
		}
	}
}
