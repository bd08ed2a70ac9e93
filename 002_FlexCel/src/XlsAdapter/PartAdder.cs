/*
 * Keeps lookup tables and sorted row ranges. TintFunction removes duplicates by returning the
 * index of an equal existing entry or of a newly appended one. TypedValue<T> holds ranges
 * [Folders, ThreadAgnostic] sorted by start inside 0..MaxFr. Lookups binary-search the starts,
 * while inserting, clearing, copying and row insertion or deletion split, trim, shift and merge
 * neighbouring ranges. The private ListBlobs does the cutting and leaves an index that tells
 * callers where to insert. DatabaseSchema gives subclasses default no-op or shared-value members.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using SharedCode;

namespace FlexCel.XlsAdapter
{
    #region MvxCoordinates
    internal class MvxCoordinates
    {
        internal int Latest;

        internal MvxCoordinates(int mv)
        {
            Latest = mv;
		}

	}
	#endregion

    #region TintFunction
	internal class TintFunction: List<LocalMinima>
	{
		/// <summary>
		/// Linear scan for the first entry whose DrawSpline accepts (fr, lr). With no match, a
		/// Sprite for the pair is appended and Count - 1 is its index.
		/// </summary>
		internal int DefineLabel(int fr, int lr)
		{
			for (int i = 0; i < this.Count; i++)
				if (this[i].DrawSpline(fr, lr)) return i;
			this.Add(new Sprite(fr, lr));

			return Count - 1;
		}

		/// <summary>
		/// Same lookup, keyed by three strings through FiltersTest. A miss appends a PdbConstant,
		/// so repeated equal triples share one index.
		/// </summary>
		internal int ParseArguments(string role, string args, string item)
		{
			for (int i = 0; i < this.Count; i++)
				if (this[i].FiltersTest(role, args, item)) return i;
			this.Add(new PdbConstant(role, args, item));

			return Count - 1;
		}

	}
	#endregion

    #region PdbConstant

	internal class PdbConstant: LocalMinima
	{
		internal string CommitLimit;
		internal string Cstyle;
		internal string Pixels;

		internal PdbConstant(string str, string bc, string et)
		{
			CommitLimit = str;
            Cstyle = bc;
            Pixels = et;
		}

        /// <summary>
        /// A string-keyed entry never matches an integer-pair lookup in DefineLabel.
        /// </summary>
        internal override bool DrawSpline(int fare, int vare)
        {
            return false;
        }

        internal override
            bool FiltersTest(string type, string description, string expire)
        {
			// All three strings must match, ignoring case under ordinal rules; the static
			// string.Equals treats two nulls as equal.
			return string.Equals(CommitLimit, type, StringComparison.OrdinalIgnoreCase) && string.Equals(Cstyle, description, StringComparison.OrdinalIgnoreCase) && string.Equals(Pixels, expire, StringComparison.OrdinalIgnoreCase);
		}

        internal override
            int LocateView(int fr, SubDest1 state)
        {
			// The result comes from state.TopIntent using the three stored strings.
			return state.TopIntent(CommitLimit, Cstyle, Pixels);
		}
	}
	#endregion

    #region TypeRefProps
	internal class TypeRefProps
	{
		public int OrderedKeys;
		public int CneHasValue;
		public int AssyGen;
	}
    #endregion

    #region TypedValue

	/// <summary>
	/// ReadyForStage holds the ranges sorted by Folders; Birthday is the highest row a range may
	/// reach, taken from MaxFr.
	/// </summary>
	internal class TypedValue <T>
		where T : AFunction, new()
	{
		private readonly List<T> ReadyForStage;
		private readonly int Birthday;

		public TypedValue(int MaxFr)
		{
			Birthday = MaxFr;
			ReadyForStage = new List<T>();
		}

		#region Private Methods

		private int FindOrderSeats(int fr)
		{
			// Binary search on range starts. A hit returns its index; a miss returns -(insertion
			// point + 1). For example, with starts 2, 10, 20 and fr = 12, lo ends at 2, so the
			// result is -3.
			int loIndex = 0;
			int hiIndex = ReadyForStage.Count - 1;

			while (loIndex <= hiIndex)
			{
				int i = (loIndex + hiIndex) / 2;
				int RebarCage = ReadyForStage[i].Folders;

				if (RebarCage < fr)
					loIndex = i + 1;
				else if (RebarCage > fr)
					hiIndex = i - 1;
				else
					return i;
			}

			return -(loIndex + 1);
		}

		#endregion

		#region Find

		internal T IsTrue(int fr, out int index)
		{
			// Callers read index even when the result is null; for fr outside 0..Birthday it stays
			// 0.
			index = 0;
			if (fr < 0 || fr > Birthday) return null;
			index = FindOrderSeats(fr);
			if (index >= 0)
				return ReadyForStage[index];

			//If we didn't find the row, see if it is contained on the previous range.
			index = ~index - 1;
			if (index >= 0 && index < ReadyForStage.Count && ReadyForStage[index].Folders <= fr && ReadyForStage[index].ThreadAgnostic >= fr)
				return ReadyForStage[index];

			return null;
		}
		#endregion

		#region Add

		internal void ImportedType(T LineVertical)
		{
			// Clamp the new range into 0..Birthday before searching.
			if (LineVertical.Folders < 0)
				LineVertical.Folders = 0;

			if (LineVertical.ThreadAgnostic > Birthday)
				LineVertical.ThreadAgnostic = Birthday;

			int index;
			T TargetType = this.IsTrue(LineVertical.Folders, out index);

			// The range at index may end exactly at Folders - 1. If AllocConsole accepts the new
			// range, that neighbour becomes the target, so adjacent compatible ranges coalesce.
			if (index >= 0
				&& this.ReadyForStage[index].ThreadAgnostic == LineVertical.Folders - 1
				&& this.ReadyForStage[index].AllocConsole(LineVertical))
			{
				TargetType = this.ReadyForStage[index];
			}

			// Same check one slot earlier, for when IsTrue hit a range starting exactly at
			// Folders. Index moves back so the trimming loop starts after the merged range.
			if (index >= 1
				&& this.ReadyForStage[index - 1].ThreadAgnostic == (LineVertical.Folders - 1)
				&& this.ReadyForStage[index - 1].AllocConsole(LineVertical))
			{
				index--;
				TargetType = this.ReadyForStage[index];
			}

			// When compatible, the target absorbs the new range by extending its end. LineVertical
			// is then rebound to the target, so the loop below trims later ranges against the
			// merged one.
			if (LineVertical.AllocConsole(TargetType))
			{
				TargetType.ThreadAgnostic = Math.Max(TargetType.ThreadAgnostic, LineVertical.ThreadAgnostic);
				LineVertical = TargetType;
			}
			else
			{
				// Otherwise cut the span out of the target. ListBlobs leaves index on the range
				// before the gap, so index + 1 keeps the list sorted. For example, with [0-5]
				// present and an incompatible [4-9] added, [0-5] becomes [0-3] and the new range
				// goes in at index 1.
				if (TargetType != null) this.ListBlobs(TargetType, ref index, LineVertical.Folders, LineVertical.ThreadAgnostic);

				index++;
				this.ReadyForStage.Insert(index, LineVertical);
			}

			// Later ranges wholly covered by the new end are removed. The first one starting at or
			// before end + 1 is either merged (the new range takes its end) or has its start
			// pushed to end + 1, and it is removed if that empties it. Continuing the example, a
			// following [8-12] becomes [10-12].
			int i = index + 1;
			while (i < this.ReadyForStage.Count)
			{
				if (this.ReadyForStage[i].ThreadAgnostic <= LineVertical.ThreadAgnostic)
					this.ReadyForStage.RemoveAt(i);
				else if (this.ReadyForStage[i].Folders <= (LineVertical.ThreadAgnostic + 1))
				{
					if (this.ReadyForStage[i].AllocConsole(LineVertical))
					{
						LineVertical.ThreadAgnostic = this.ReadyForStage[i].ThreadAgnostic;
						this.ReadyForStage.RemoveAt(i);
						break;
					}
					else
					{
						this.ReadyForStage[i].Folders = LineVertical.ThreadAgnostic + 1;
						if (this.ReadyForStage[i].ThreadAgnostic >= this.ReadyForStage[i].Folders) break;
						this.ReadyForStage.RemoveAt(i);
						break;
					}
				}
				else
					break;
			}
		}
		#endregion

		#region Get
		internal T HasReaders(int fr)
		{
			int index;
			return IsTrue(fr, out index);
		}

		internal T BaseDirTest(int index)
		{
			return this.ReadyForStage[index];
		}

		#endregion

		#region Delete

		internal void Process1()
		{
			this.ReadyForStage.Clear();
		}

		internal void TestOutMerge(int fr, int x)
		{
			// Deleting x rows from fr: rows fr..lr go away and every later row moves up by x.
			int lr = fr + x - 1;

			int index;
			T TargetType = this.IsTrue(fr, out index); // deleted range
			if (TargetType != null) this.ListBlobs(TargetType, ref index, fr, lr);

			int RangesToDelete = 0;

			// Ranges ending inside the deleted block are counted for removal; they sit directly
			// after index because the list is sorted. Others shift up by x, with their start
			// clamped to fr. For example, with fr = 5 and x = 3 (lr = 7), [6-15] becomes [5-12]
			// and [10-20] becomes [7-17].
			for (int i = index + 1; i < this.ReadyForStage.Count; i++)
			{
				if (this.ReadyForStage[i].ThreadAgnostic <= lr)
					RangesToDelete++;
				else
				{
					if (this.ReadyForStage[i].Folders <= this.Birthday) this.ReadyForStage[i].Folders = this.ReadyForStage[i].Folders - x;
					if (this.ReadyForStage[i].Folders < fr) this.ReadyForStage[i].Folders = fr;

					// Ends at Birthday - 1 or above are not shifted, so ranges reaching the last
					// rows keep reaching them.
					if (this.ReadyForStage[i].ThreadAgnostic < (this.Birthday - 1)) this.ReadyForStage[i].ThreadAgnostic = this.ReadyForStage[i].ThreadAgnostic - x;
				}
			}

			if (RangesToDelete > 0)
				this.ReadyForStage.RemoveRange(index + 1, RangesToDelete);

			// Closing the gap can make the range before it touch the next one; if AllocConsole
			// accepts, the two merge into one.
			if (index >= 0 && index + 1 < this.ReadyForStage.Count && this.ReadyForStage[index].ThreadAgnostic + 1 == this.ReadyForStage[index + 1].Folders && this.ReadyForStage[index].AllocConsole(this.ReadyForStage[index + 1]))
			{
				this.ReadyForStage[index].ThreadAgnostic = this.ReadyForStage[index + 1].ThreadAgnostic;
				this.ReadyForStage.RemoveAt(index + 1);
			}
		}

        internal void AddBlockMap(int fr, int x)
		{
			// Inserting x rows at fr. A range that starts before fr and covers it is split: the
			// original ends at fr - 1 and an AddPart result starting at fr is placed after it, so
			// only that part moves. For example, [3-8] with 2 rows inserted at 5 keeps [3-4] and
			// shifts the part starting at 5 to start at 7.
			int index;
			T TargetType = this.IsTrue(fr, out index);		//where we are going to copy from

			T NewType = null;
			if (TargetType != null)	//if row is inside an interval
			{
				if (TargetType.Folders < fr)
				{
					NewType = (T)TargetType.AddPart();
					NewType.Folders = fr;							//define the new RowRange
					this.ReadyForStage.Insert(index + 1, NewType);		//and insert it after
					TargetType.ThreadAgnostic = fr - 1;				//change the last of the original range
				}
				else
					index--;
			}

			// A range starting exactly at fr had index decremented above, so it moves as a whole;
			// every range after index shifts by x.
			for (int i = this.ReadyForStage.Count - 1; i > index; i--)		//update all rows later
			{
				this.ReadyForStage[i].Folders = this.ReadyForStage[i].Folders + x;
				this.ReadyForStage[i].ThreadAgnostic = this.ReadyForStage[i].ThreadAgnostic + x;
			}
		}

		internal int LocalBinding
		{
			get
			{
				return this.ReadyForStage.Count;
			}
		}

		#endregion

		#region Add/Remove

		internal void FileUpdated(TypedValue<T> CellEditor)
		{
			// Appends an AddPart of each range of CellEditor, in its order, after the ranges
			// already held.
			for (int i = 0; i < CellEditor.LocalBinding; i++)
				this.ReadyForStage.Add((T)CellEditor.BaseDirTest(i).AddPart());
		}

		internal void GetContents(int fr, int lr, Action<T> SendFailureIn, Func<int, int, T> IsRetryable)
		{
			// Walks fr..lr in pieces. Inside an existing range, the piece is an AddPart of that
			// range clipped to lr. In a gap, the factory IsRetryable builds one from x up to the
			// next range start - 1 or lr. Each non-null piece is passed to SendFailureIn and
			// stored with ImportedType; a null factory result leaves the gap empty.
			int i;
			T TargetType2 = IsTrue(fr, out i);		//where we are going to insert values

			for (int x = fr; x <= lr;)
			{
				int MinLR;
				T NewType;
				if (TargetType2 == null)			//if row is outside an interval
				{
					if ((i + 1) < LocalBinding)
						MinLR = Math.Min(ReadyForStage[i + 1].Folders - 1, lr);
					else
						MinLR = lr;

					NewType = IsRetryable.Invoke(x, MinLR);
				}
				else
				{
					MinLR = Math.Min(TargetType2.ThreadAgnostic, lr);
					NewType = (T)TargetType2.AddPart();
					NewType.Folders = x;
					NewType.ThreadAgnostic = MinLR;
				}

				if (NewType != null)
				{
					SendFailureIn(NewType);		//Apply changes

					ImportedType(NewType);

					// ImportedType may insert, merge or remove ranges, so i is re-synced to the
					// last range starting at or before x.
					if (i >= ReadyForStage.Count) i = ReadyForStage.Count - 1;
					while (i > 0 && ReadyForStage[i].Folders > x) i--;
					while (i + 1 < ReadyForStage.Count && ReadyForStage[i + 1].Folders <= x) i++;
				}

				// Advance past the piece. If x has reached the next range's start, that range
				// becomes the next target; otherwise the next piece is a gap. For example, with
				// only [5-9] held and fr = 3, lr = 12 (factory pieces not merged with it), the
				// pieces are 3-4, 5-9 and 10-12.
				x = MinLR + 1;

				if ((i + 1) >= ReadyForStage.Count || x < ReadyForStage[i + 1].Folders)
					TargetType2 = null;
				else
				{
					i++;
					TargetType2 = ReadyForStage[i];
				}
			}
		}

		internal void AddConverter(int fr, int lr)
		{
			// Clears rows fr..lr: ListBlobs cuts the covering range, ranges ending by lr are
			// removed, and the next one has its start raised to lr + 1. For example, [2-6], [8-9],
			// [11-15] cleared over 4..12 leaves [2-3] and [13-15].
			int index;
			T TargetType = this.IsTrue(fr, out index);		//deleted range
			if (TargetType != null)
				this.ListBlobs(TargetType, ref index, fr, lr);

			index++;
			int RangesToDelete = 0;
			for (int i = index; i < this.ReadyForStage.Count; i++)
				if (this.ReadyForStage[i].ThreadAgnostic > lr)
					break;
				else
					RangesToDelete++;

			if (RangesToDelete > 0) this.ReadyForStage.RemoveRange(index, RangesToDelete);
			if (index >= this.ReadyForStage.Count) return;

			TargetType = this.ReadyForStage[index];
			if (TargetType.Folders < lr + 1) TargetType.Folders = lr + 1;
		}
		#endregion

		#region Helper methods
		private void ListBlobs(T BackupInfo, ref int IndexOfPrevious, int fr, int lr)
		{
			// Removes fr..lr from the one range at IndexOfPrevious. A range starting before fr
			// keeps its head [start, fr - 1]; if it also reaches past lr, a tail from lr + 1 is
			// inserted after it, and the index still names the head. Otherwise the range is
			// trimmed to start at lr + 1 or removed, and the index steps back one. Either way,
			// IndexOfPrevious + 1 is where anything starting at fr belongs.
			if (BackupInfo.Folders < fr)
			{
				if (BackupInfo.ThreadAgnostic > lr)
				{
					T Res = (T)BackupInfo.AddPart();
					Res.Folders = lr + 1;

					this.ReadyForStage.Insert(IndexOfPrevious + 1, Res);
				}

				BackupInfo.ThreadAgnostic = fr - 1;
				return;
			}
			else if (BackupInfo.ThreadAgnostic > lr)
				BackupInfo.Folders = lr + 1;
			else
				this.ReadyForStage.RemoveAt(IndexOfPrevious);

			IndexOfPrevious = IndexOfPrevious - 1;
		}

		#endregion

		#region Delete/Add
		internal void Substitute14(int fr, int x)
		{
			// Row x takes what row fr has: a one-row AddPart of the range covering fr, or a
			// cleared row if none covers it; an x outside 0..Birthday is skipped. Row fr is
			// cleared afterwards, so the setting moves. The lookup runs first, so the copy
			// reflects fr before any change.
			T TargetType = HasReaders(fr);
			if (x >= 0 && x <= Birthday)
			{
				if (TargetType == null)
					AddConverter(x, x);
				else
				{
					T Res = (T)TargetType.AddPart();
					Res.Folders = x;
					Res.ThreadAgnostic = x;
					ImportedType(Res);
				}
			}
			
			AddConverter(fr, fr);
		}

        internal void CreateViews(int fr, int x)
		{
			// Same as Substitute14, except that row fr is left alone, so the setting is copied
			// rather than moved.
			T TargetType = HasReaders(fr);
            if (x >= 0 && x <= Birthday)
			{
				if (TargetType != null)
				{
					T Res = (T)TargetType.AddPart();
					Res.Folders = x;
					Res.ThreadAgnostic = x;
					ImportedType(Res);
				}
				else
					AddConverter(x, x);
			}
		}
 
		#endregion
	}

	#endregion

    #region MvcApplication
	internal struct MvcApplication
	{
		
		public MvcApplication(bool BestFit, bool Hidden, bool AutoFilter)
		{
			BestFitEnabled = BestFit;
			FakeDnsDefault = Hidden;
			Thing = AutoFilter;
		}
		
		public bool BestFitEnabled;
		public bool FakeDnsDefault;
		public bool Thing;
	}
    #endregion

    #region DatabaseSchema
    /// <summary>
    /// Subclasses must supply IdForCall and BuildAnyQuery; every other member here has a default.
    /// </summary>
    internal abstract class DatabaseSchema : CommentBug
    {
        #region Abstract methods

        abstract internal double IdForCall(out TCellType t, out TFlxFormulaErrorValue err);
        internal abstract void BuildAnyQuery(Router3 Values1, int lcid, ChildPrivate District2, MvcApplication Valve1);

        #endregion

        #region Virtual methods

        /// <summary>
        /// By default there is no value and null is returned.
        /// </summary>
        [return: Alias("TCellValue")]
        internal virtual object MoveOffsetTo(ULongConstant ivnt, ref Histogram Histogram)
        {
            return null;
        }

        #endregion

        #region Constructor

        internal DatabaseSchema()
        {
        }

        /// <summary>
        /// Data is not kept; only the base constructor runs.
        /// </summary>
        internal DatabaseSchema(Byte[] Data): base()
        {
        }
        #endregion

        #region Sst

        #region Read-only
        internal override int HistCount()
        {
            return base.HistCount() + 2;
        }

        /// <summary>
        /// These three hooks do nothing unless overridden.
        /// </summary>
        internal virtual void ResetHistogram(JReMatcher sst, CompletionData Unique, int SstBlockCount, int SstCount, int BlockReal, int CurrentTile)
        {
        }

        internal virtual void BodyAsXml(JReMatcher sst, int count, CompletionData jar)
        {
        }

        internal virtual void ParseTestCase(JReMatcher sst, int count, int ValCount, CompletionData Valufffff)
        {
        }

        /// <summary>
        /// The three getters below share GetIntProperty, so unless overridden they return the same
        /// value.
        /// </summary>
        internal virtual int GetAppDomain()
        {
            return GetIntProperty();
        }

        internal virtual int RoutePrefixUrl()
        {
            return GetIntProperty();
        }

        internal virtual int InvokePartial()
        {
            return GetIntProperty();
        }
        #endregion


        internal void AsInt64(CaseExpr Participant)
        {
        }

        #endregion
    }
    #endregion
}
