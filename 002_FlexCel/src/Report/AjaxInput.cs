/*
 * Stacks several data tables one after another into one table, whose columns are the union of the
 * source columns matched by name, ignoring case. AjaxInput builds the merged column list once, in
 * its constructor, and keeps the caption from the first table that has each name. CreateState
 * passes that list and the source tables to DtoChildObject, which creates one state per source.
 * The state reports the sum of the source row counts and walks the sources in order. It maps each
 * merged column index to the current source's own column index, and returns null where that source
 * lacks the column.
 */
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Public Interface

	/// <summary>
	/// Pairs a merged column's name (AliasKeyword) with its caption (ConfigsEnv); DtoChildObject
	/// looks the column up in each source by the name.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct MyCoolResolver
	{
		public string AliasKeyword;
		public string ConfigsEnv;

		/// <summary>
		/// Takes the name first and the caption second.
		/// </summary>
		public MyCoolResolver(string Patterns, string TheInt1)
		{
			ConfigsEnv = TheInt1;
			AliasKeyword = Patterns;
		}
	}

	internal class AjaxInput: VirtualDataTable
	{
		/// <summary>
		/// Merged columns, indexed by merged column number and filled by MakeUrl.
		/// </summary>
		private MyCoolResolver[] BlobMD5;
		internal List<VirtualDataTable> LineInput;
		/// <summary>
		/// Maps each merged name, ignoring case, to its index in BlobMD5, so GetColumn needs a
		/// single lookup.
		/// </summary>
		private Dictionary<string, int> NewOffset;

		public AjaxInput(string IsDynamic, VirtualDataTable RootElement, VirtualDataTable[] PInvokeInfo): base(IsDynamic, RootElement)
		{
			LineInput = new List<VirtualDataTable>(PInvokeInfo.Length);
			LineInput.AddRange(PInvokeInfo);
			MakeUrl();
		}

		/// <summary>
		/// Example: table A has Id and Name, table B has ID and Price. The result is Id(0),
		/// Name(1), Price(2). B's ID is skipped because the dictionary ignores case, and column 0
		/// keeps A's caption.
		/// </summary>
		private void MakeUrl()
		{
			NewOffset = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
			List<MyCoolResolver> TC = new List<MyCoolResolver>();
			
			for (int t = 0; t < LineInput.Count; t++)
				for (int i = 0, cnt = LineInput[t].ColumnCount; i < cnt; i++)
				{
					string Cn = LineInput[t].GetColumnName(i);
					if (!NewOffset.ContainsKey(Cn))
					{
						// NewOffset.Count before the Add is the next free index, which keeps the
						// dictionary values equal to positions in TC.
						NewOffset.Add(Cn, NewOffset.Count);
						TC.Add(new MyCoolResolver(Cn, LineInput[t].GetColumnCaption(i)));
					}
				}

			BlobMD5 = TC.ToArray();
		}

		public override CultureInfo Locale
		{
			get 
			{
				// Takes the first source's locale, so an empty source list fails here.
				return LineInput[0].Locale;
			}
		}
		
		public override VirtualDataTableState CreateState(string AllDayLower, TMasterDetailLink[] IsBsonDocument, TSplitLink Frames)
		{
			return new DtoChildObject(this, BlobMD5, LineInput, AllDayLower, IsBsonDocument, Frames);
		}
		
		public override int ColumnCount
		{
			get 
			{
				return BlobMD5.Length;
			}
		}

		public override int GetColumn(string Matching)
		{
			int Cr;
			// Unknown names give -1 instead of raising an error.
			if (NewOffset.TryGetValue(Matching, out Cr)) return Cr;

			return -1;
		}

		public override string GetColumnName(int CurrentEntries)
		{
			if (CurrentEntries >= 0 && CurrentEntries < BlobMD5.Length)
				return BlobMD5[CurrentEntries].AliasKeyword;

			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, CurrentEntries);
			return string.Empty;
		}

		public override string GetColumnCaption(int WrappedTarget)
		{
			if (WrappedTarget >= 0 && WrappedTarget < BlobMD5.Length)
				return BlobMD5[WrappedTarget].ConfigsEnv;

			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, WrappedTarget);
			return string.Empty;
		}

	}

	#endregion

	#region Private classes

	internal class DtoChildObject: VirtualDataTableState
	{
		/// <summary>
		/// One state per source table, in the same order as LineInput.
		/// </summary>
		private readonly List<VirtualDataTableState> DeltaLineEnd;
		private readonly MyCoolResolver[] Helper;
		/// <summary>
		/// Total row count over all sources, recomputed by StrongConnect.
		/// </summary>
		private int ChunkIsDirty;
		/// <summary>
		/// Index of the source whose state holds the cursor.
		/// </summary>
		private int DayOfYear;
		/// <summary>
		/// Source column index for each merged column in the current source, or -1 where that
		/// source lacks it.
		/// </summary>
		private int[] Author;

		public DtoChildObject(VirtualDataTable SegmentCount, MyCoolResolver[] RecordCount, List<VirtualDataTable> AsRegex, 
			string RelevantFormat, TMasterDetailLink[] OtherIds, TSplitLink MemberProvider): base(SegmentCount)
		{
			DeltaLineEnd = new List<VirtualDataTableState>(AsRegex.Count);
			Helper = RecordCount;
			for (int i = 0; i < AsRegex.Count; i++)				
				DeltaLineEnd.Add(AsRegex[i].CreateState(RelevantFormat, OtherIds, MemberProvider));
			// Must run after the states exist, because it sums their row counts.
			StrongConnect();
		}

		public override int RowCount
		{
			get 
			{
				return ChunkIsDirty;
			}
		}

		public override object GetValue(int HasLoadError)
		{
			VirtualDataTableState R = DeltaLineEnd[DayOfYear];
			if (R == null) return null;
			if (R.Eof()) return null;

			if (Author[HasLoadError] < 0) return null;

			return R.GetValue(Author[HasLoadError]);
		}

		/// <summary>
		/// Example: sources with 3 and 5 rows, row 4 resolves to source 1 with Offset 3, so local
		/// row 1 is read.
		/// </summary>
		public override object GetValue(int AppVirtualPath, int BuildingEngine)
		{
			int Offset;
			int[] Ofs;
			VirtualDataTableState R = EchoTableEntry(AppVirtualPath, out Offset, out Ofs);
			if (R == null) return null;
			if (R.Eof()) return null;

			if (Ofs[BuildingEngine] < 0) return null;

			return R.GetValue(AppVirtualPath - Offset, Ofs[BuildingEngine]);
		}

		private VirtualDataTableState EchoTableEntry(int DesiredHeight, out int IsNotPublic, out int[] Deletejob)
		{
			VirtualDataTableState R = null;
			IsNotPublic = 0;
			for (int i = 0; i < DeltaLineEnd.Count; i++)				
			{
				int C = DeltaLineEnd[i].RowCount;
				// A row at or past the total leaves R null, and the callers then return null.
				if ((DesiredHeight - IsNotPublic) < C)
				{
					R = DeltaLineEnd[i];
					break;
				}
				IsNotPublic += C;
			}

			Deletejob = TestElements(R);
			return R;
		}
		
		/// <summary>
		/// Skips leading empty sources but stops at the last one even if it is empty, then
		/// refreshes the column map for the source it lands on.
		/// </summary>
		public override void MoveFirst()
		{	
			DayOfYear = 0;
			DeltaLineEnd[0].ValidateNull();
			while (DeltaLineEnd[DayOfYear].RowCount == 0 && DayOfYear < DeltaLineEnd.Count - 1)
			{
				DayOfYear++;
				DeltaLineEnd[DayOfYear].ValidateNull();
			}
			GetNamedColor();
		}

		public override void MoveNext()
		{		
			// Advances within the current source while it has rows left, otherwise moves on to the
			// next non-empty source.
			if (DeltaLineEnd[DayOfYear].Position < (DeltaLineEnd[DayOfYear].RowCount - 1))
			{
				DeltaLineEnd[DayOfYear].ErrorMessage1();
			}
			else
			{
				while (DayOfYear < DeltaLineEnd.Count - 1)
				{
					DayOfYear++;
					GetNamedColor();
					DeltaLineEnd[DayOfYear].ValidateNull();
					if (DeltaLineEnd[DayOfYear].RowCount > 0) break;
				}
			}
		
		}

		private void GetNamedColor() 
		{
			Author = TestElements(DeltaLineEnd[DayOfYear]);
		}
	
		/// <summary>
		/// Looks each merged name up in the source's table; a missing name gives -1, which GetValue
		/// turns into null.
		/// </summary>
		private int[] TestElements(VirtualDataTableState Backend)
		{
			if (Backend == null) return Combinator.SetItemsSource<int>();

			int[] Ret = new int[Helper.Length];
			for (int i = 0; i < Ret.Length; i++)
				Ret[i] = Backend.TableData.GetColumn(Helper[i].AliasKeyword);
			return Ret;
		}

		public override void MoveMasterRecord(TMasterDetailLink[] MobileUrl, TSplitLink CCFormat)
		{
			for (int i = 0; i < DeltaLineEnd.Count; i++)				
				DeltaLineEnd[i].MoveMasterRecord(MobileUrl, CCFormat);

			// Filtering by a new master record changes the child row counts, so the cached total
			// is rebuilt.
			StrongConnect();
		}

		private void StrongConnect()
		{
			ChunkIsDirty = 0;			
			for (int i = 0; i < DeltaLineEnd.Count; i++)				
				ChunkIsDirty += DeltaLineEnd[i].RowCount;			
		}

		/// <summary>
		/// Sums the filtered counts of every source, matching how RowCount is built.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] FieldOfView) 
		{
			int Cnt = 0;
			for (int i = 0; i < DeltaLineEnd.Count; i++)				
				Cnt += DeltaLineEnd[i].FilteredRowCount(FieldOfView);

			return Cnt;
		}
		
		protected override void Dispose(bool FloatGlobalId)
		{
			base.Dispose(FloatGlobalId);
			// Child states are disposed only on explicit disposal.
			if (FloatGlobalId)
			{
				foreach (VirtualDataTableState State in DeltaLineEnd)
					if (State != null) State.Dispose();
			}
		}


	}
	#endregion

}
