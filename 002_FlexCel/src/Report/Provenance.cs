/*
 * Concatenates the rows of several source tables into one state. The constructor creates one inner
 * state per table with the same arguments. The total row count is the sum of their counts and is
 * recomputed after each master-record move. Sequential reads track a current source and a map from
 * the requested columns to that source's column positions, so the same column can sit at different
 * positions in each source. Reads by row number first find the source holding that row.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
	#region Composite
	/// <summary>
	/// Joins the states of several tables one after the other.
	/// </summary>
	internal class Provenance: VirtualDataTableState
	{
		#region Variables
		private List<VirtualDataTableState> Html4Colors;
        /// <summary>
        /// Requested columns; each item's IterationCode is looked up by name in every source.
        /// </summary>
        private ScopeEncoder[] SimpleTypeName;
		private int RootType;
		/// <summary>
		/// Index of the source that sequential reads come from.
		/// </summary>
		private int Neutral;
		/// <summary>
		/// Column positions in the current source for each requested column, with -1 where the
		/// source lacks it.
		/// </summary>
		private int[] HTTOPRIGHT;
		#endregion

		#region Constructors
		public Provenance(VirtualDataTable LifetimeEvent, ScopeEncoder[] WasProcessed, List<VirtualDataTable> Virtual, string DelegateToken, TMasterDetailLink[] SecondsRunning, TSplitLink IndexSizes)
			: base(LifetimeEvent)
		{
			Html4Colors = new List<VirtualDataTableState>(Virtual.Count);
            SimpleTypeName = WasProcessed;

			for (int i = 0; i < Virtual.Count; i++)
			{
				Html4Colors.Add(Virtual[i].CreateState(DelegateToken, SecondsRunning, IndexSizes));
			}
            EnsureChars();
		}

		#endregion

		#region Methods
		public override int RowCount {get
			{
				return RootType;
			}}

		public override object GetValue(int RightMost)
		{
			VirtualDataTableState calc = Html4Colors[Neutral];
			if (calc == null) return null;
			if (calc.Eof()) return null;
			// A requested column that is missing in the current source reads as null instead of
			// failing.
			if (HTTOPRIGHT[RightMost] < 0) return null;

			return calc.GetValue(HTTOPRIGHT[RightMost]);
		}

		public override object GetValue(int IsCovariant, int ToolToolBar)
		{
			int IsRendering;
            int[] TryEnd;
			VirtualDataTableState Calc = IsTableChain(IsCovariant, out IsRendering, out TryEnd);
			if (Calc == null) return null;
			if (Calc.Eof()) return null;
			if (TryEnd[ToolToolBar] < 0) return null;

			return Calc.GetValue(IsCovariant - IsRendering, TryEnd[ToolToolBar]); 
		}

		private VirtualDataTableState IsTableChain(int TargetKeyword, out int IsRendering, out int[] TryEnd)
		{
			VirtualDataTableState calc = null;
			IsRendering = 0;
			for (int c = 0; c < Html4Colors.Count; c++)
			{
				int rc = Html4Colors[c].RowCount;
				// Example: with sources of 3 and 5 rows, row 4 fails the first test (4 is not
				// below 3), so the offset becomes 3, and it lands in the second source at local
				// row 1. A row past the total leaves the result null.
				if (TargetKeyword - IsRendering < rc)
				{
					calc = Html4Colors[c];
					break;
				}

				IsRendering += rc;
			}

			// The map is built on each call here, because the source can change from row to row.
			TryEnd = GetMonthNumber(calc);
			return calc;
		}
		
		public override void MoveFirst()
		{
			Neutral = 0;
			// Only the first source with rows (and any empty sources before it) is reset here;
			// later sources are reset as MoveNext reaches them.
			Html4Colors[0].Setting();
			while (Html4Colors[Neutral].RowCount == 0 && Neutral < Html4Colors.Count - 1)
			{
				Neutral++;
				Html4Colors[Neutral].Setting();
			}
			// The map has to be rebuilt once Neutral settles, since GetValue(int) reads through
			// it.
			TestDefaults();
		}

		public override void MoveNext()
		{
			// Advances inside the current source until its last row, then moves to the next
			// source with rows; past the last row nothing moves.
			if (Html4Colors[Neutral].Position < Html4Colors[Neutral].RowCount - 1)
			{
				Html4Colors[Neutral].WriteIndent();
			}
			else
			{
				while (Neutral < Html4Colors.Count - 1)
				{
					Neutral++;
					TestDefaults();
					Html4Colors[Neutral].Setting();
					// Empty sources are skipped; if every later source is empty, the last one
					// stays current.
					if (Html4Colors[Neutral].RowCount > 0) break;
				}
			}
		}

		private void TestDefaults()
		{
			HTTOPRIGHT = GetMonthNumber(Html4Colors[Neutral]);
		}

		private int[] GetMonthNumber(VirtualDataTableState UriFormatText)
		{
			if (UriFormatText == null) return new int[0];
			int[] Ret = new int[SimpleTypeName.Length];
			for (int i = 0; i < Ret.Length; i++)
			{
				Ret[i] = UriFormatText.TableData.GetColumn(SimpleTypeName[i].IterationCode);
			}
			return Ret;
		}


		public override void MoveMasterRecord(TMasterDetailLink[] FindBy, TSplitLink FavIcon)
		{
			for (int c = 0; c < Html4Colors.Count; c++)
			{
				Html4Colors[c].MoveMasterRecord(FindBy, FavIcon);
			}
			// Inner counts can change with the master row, so the cached total is recomputed.
			EnsureChars();
		}

		private void EnsureChars()
		{
			RootType = 0;
			for (int c = 0; c < Html4Colors.Count; c++)
			{
				RootType += Html4Colors[c].RowCount;
			}
		}

		public override int FilteredRowCount(TMasterDetailLink[] GitCommitId)
		{
			int TotalRowCount = 0;
			for (int c = 0; c < Html4Colors.Count; c++)
			{
				// The filtered count is summed fresh on each call and is not cached.
				TotalRowCount += Html4Colors[c].FilteredRowCount(GitCommitId);
			}

			return TotalRowCount;
		}

		
		#endregion

		#region IDisposable Members
		protected override void Dispose(bool MoreData)
		{
			base.Dispose(MoreData);
			// The inner states belong to this state and are disposed only on explicit disposal.
			if (MoreData)
			{
				foreach (VirtualDataTableState d in Html4Colors)
				{
					if (d != null) d.Dispose();
				}
			}
		}
		#endregion

	}
	#endregion

}
