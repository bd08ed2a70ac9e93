using System.Collections.Generic;
using System;
using System.Diagnostics;

namespace FlexCel.XlsAdapter
{
	internal class CV_special2<T> where T: SampleWcf
	{
		#region Variables
		private TailWriter<T> NoRequest;
		#endregion

		#region Methods
		/// <summary>
		/// The root may change when an item falls outside it, so the returned node replaces the
		/// stored one.
		/// </summary>
		public void CompileLayout(T FriendlyDate)
		{
			if (NoRequest == null)
			{
				NoRequest = new TailWriter<T>(FriendlyDate);
				return;
			}
			else
			{
				NoRequest = NoRequest.EndClearPages(FriendlyDate);
			}
		}

		public List<T> ReadFlyweight(int ShowVersion, int FileSuffix, out SampleWcf ImageId)
		{
			if (NoRequest == null)
			{
				ImageId = null;
				return null;
			}

			return NoRequest.CachedVarName(ShowVersion, FileSuffix, out ImageId);
		}

		/// <summary>
		/// Clears the quadtree. Use this once you have finished the calculations,
		/// to release the memory the qt is using.
		/// </summary>
		internal void GetBlobStorage()
		{
			NoRequest = null;
		}

		/// <summary>
		/// Efficiently scans all the qt only querying the areas that intersect the rect.
		/// </summary>
		internal void AppendFormat(int TestStream, int Political, int SkipFrames, int SomeString, bool SimpleValue, Action<T> LineContent)
		{
			if (NoRequest == null) return;
			NoRequest.RightShift(TestStream, Political, SkipFrames, SomeString, SimpleValue, LineContent);
		}
		#endregion
	}

	/// <summary>
	/// An expanding quadtree used to find items by their bounds.
	/// 
	/// Each node keeps up to a fixed number of items in an array. When the array is full, the node splits and
	/// its items are moved to four child quadrants. Items that don't fit inside a single quadrant stay in the node.
	/// 
	/// The expanded quadtree is a quadtree that can expand as needed. This way, you don't need to guess an area where your data will
	/// be bound to. When an item falls outside the limits, a bigger node is created that holds the old one as a child.
	/// 
	/// A point that is exactly on the middle of a node goes to the left or down quadrant.
	/// </summary>
	internal class TailWriter<T> where T: SampleWcf
	{
		/// <summary>
		/// Capacity of a leaf node; when this many items are stored the leaf splits into quadrants.
		/// </summary>
		private const int Final = 10;
		#region Variables
		private int MinX, MinY, MaxX, MaxY;
		private List<T> PersonsName;
		private T[] Editing;
		private int RaiseEventRole;
		private TailWriter<T> GreenChannel, Filter2,NonScheduled, OrderedKeys;
		#endregion

		#region Constructors
		public TailWriter(T PersistCommit)
		{
			// The first item is stored at index 0 and the count starts at 1, so the next insert
			// goes to slot 1.
			Editing = new T[Final];
			Editing[0] = PersistCommit;
			RaiseEventRole = 1;

			MinX = PersistCommit.MaxFileAge;
			MinY = PersistCommit.FnDo2;
			MaxX = PersistCommit.Person;
			MaxY = PersistCommit.TypeDef;
		}

		public TailWriter(T IsByRef, int OAuthChannel, int ResponseFlags, int EntireSurface, int SchedulerType)
		{
			Editing = new T[Final];
			Editing[0] = IsByRef;
			RaiseEventRole = 1;

			MinX = OAuthChannel;
			MinY = ResponseFlags;
			MaxX = EntireSurface;
			MaxY = SchedulerType;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Builds the parent for an expanding tree: bounds cover the new item and the old root,
		/// then snap to powers of two so the old root falls in exactly one quadrant.
		/// </summary>
		public TailWriter(T ExtraParam, TailWriter<T> FalseBool)
		{
			MinX = ExtraParam.MaxFileAge;
			MinY = ExtraParam.FnDo2;
			MaxX = ExtraParam.Person;
			MaxY = ExtraParam.TypeDef;

			RebuildCache(FalseBool);
			HttpUrl4();

			PersonsName = new List<T>();
			PersonsName.Add (ExtraParam);

			int MinT;
			int MinU;
			ToBoolean(out MinT, out MinU);
			// The old root must sit wholly on one side of both midlines; otherwise the tree is
			// inconsistent and an internal error is raised.
			if (FalseBool.MaxY <= MinU)
			{
				if (FalseBool.MaxX <= MinT)
					GreenChannel = FalseBool;
				else if (FalseBool.MinX > MinT)
					NonScheduled = FalseBool;
				else SparkleGitBin.EnumSamples(XlsErr.ErrInternal);
			}
			else if (FalseBool.MinY > MinU)
			{
				if (FalseBool.MaxX <= MinT)
					Filter2 = FalseBool;
				else if (FalseBool.MinX > MinT)
					OrderedKeys = FalseBool;
				else SparkleGitBin.EnumSamples(XlsErr.ErrInternal);
			}
			else SparkleGitBin.EnumSamples(XlsErr.ErrInternal);
		}

		internal TailWriter<T> EndClearPages(T Verified)
		{
			if (Editing != null)
			{
				Editing[RaiseEventRole] = Verified;
				RaiseEventRole++;
				if (Verified.MaxFileAge < MinX) MinX = Verified.MaxFileAge;
				if (Verified.FnDo2 < MinY) MinY = Verified.FnDo2;

				if (Verified.Person > MaxX) MaxX = Verified.Person;
				if (Verified.TypeDef > MaxY) MaxY = Verified.TypeDef;

				// Until the array is full the node stays a leaf and keeps growing its bounds to
				// cover each new item.
				if (RaiseEventRole < Final) return this;
				// Bounds are snapped to a power-of-two square before splitting, so every split
				// halves evenly down to single cells.
				HttpUrl4();
				ReadField();
				// Count reset and array cleared mark this node as split; later inserts go through
				// the quadrant path below.
				RaiseEventRole = 0;
				Editing = null;
				return this;
			}

			// An item wholly inside this node is routed to a quadrant, or kept here if it
			// straddles the middle.
			if ((Verified.MaxFileAge >= MinX) && (Verified.Person <= MaxX)
				&& (Verified.FnDo2 >= MinY) && (Verified.TypeDef <= MaxY))
			{
				int MinT;
				int MinU;
				ToBoolean(out MinT, out MinU);

				ShowVars(MinT, MinU, Verified);
				return this;
			}

			// An item outside the bounds makes a bigger parent that holds this node as a child, so
			// the caller must keep the returned root.
			return new TailWriter<T>(Verified, this);
		}

		private void ReadField()
		{
			int MinT;
			int MinU;
			ToBoolean(out MinT, out MinU);

			for (int i = 0; i < RaiseEventRole; i++)
			{
				T p = Editing[i];
				Debug.Assert(p.MaxFileAge >= MinX && p.Person <= MaxX &&
					p.FnDo2 >= MinY && p.TypeDef <= MaxY);

				ShowVars(MinT, MinU, p);
			}
		}

		/// <summary>
		/// Items are pushed into a child only if they fit entirely in one quadrant; anything
		/// crossing a midline, or any item in a one-cell node, stays in this node's list.
		/// </summary>
		private void ShowVars(int StateReason, int TotalSize, T IsResolved)
		{
			if (MaxX > MinX && MaxY > MinY)
			{
				if (IsResolved.TypeDef <= TotalSize)
				{
					if (IsResolved.Person <= StateReason)
					{
						OtherOperators(ref GreenChannel, IsResolved, MinX, MinY, StateReason, TotalSize);
						return;
					}
					else if (IsResolved.MaxFileAge > StateReason)
					{
						OtherOperators(ref NonScheduled, IsResolved, StateReason + 1, MinY, MaxX, TotalSize);
						return;
					}
				}
				else if (IsResolved.FnDo2 > TotalSize)
				{
					if (IsResolved.Person <= StateReason)
					{
						OtherOperators(ref Filter2, IsResolved, MinX, TotalSize + 1, StateReason, MaxY);
						return;
					}
					else if (IsResolved.MaxFileAge > StateReason)
					{
						OtherOperators(ref OrderedKeys, IsResolved, StateReason + 1, TotalSize + 1, MaxX, MaxY);
						return;
					}
				}
			}

			// The list is created lazily, as most split nodes keep few straddling items.
			if (PersonsName == null) PersonsName = new List<T>();
			PersonsName.Add(IsResolved);

		}

		/// <summary>
		/// Creates the child with the quadrant bounds, inserts into it, or, if the item falls
		/// outside the child's current bounds, wraps the child in a bigger node.
		/// </summary>
		private void OtherOperators(ref TailWriter<T> CellEditor, T RealmUrl, int WholeSalePrice, int LastName, int KeepTemp, int IncludeNdc)
		{
			if (CellEditor == null)
				CellEditor = new TailWriter<T>(RealmUrl, WholeSalePrice, LastName, KeepTemp, IncludeNdc);
			else if (EscapesSpaces(CellEditor, RealmUrl.MaxFileAge, RealmUrl.FnDo2, RealmUrl.Person, RealmUrl.TypeDef))
				CellEditor.EndClearPages(RealmUrl);
			else
				CellEditor = new TailWriter<T>(RealmUrl, CellEditor);
		}

		private bool EscapesSpaces(TailWriter<T> IsSized, int AuthorCountry, int PreviousPath, int DotToken, int PrecedingQuery)
		{
			return (AuthorCountry >= IsSized.MinX && DotToken <= IsSized.MaxX
				&& PreviousPath >= IsSized.MinY && PrecedingQuery <= IsSized.MaxY);

		}

		private void RebuildCache(TailWriter<T> ArrayIndex)
		{
			if (MinX > ArrayIndex.MinX) MinX = ArrayIndex.MinX;
			if (MinY > ArrayIndex.MinY) MinY = ArrayIndex.MinY;
			if (MaxX < ArrayIndex.MaxX) MaxX = ArrayIndex.MaxX;
			if (MaxY < ArrayIndex.MaxY) MaxY = ArrayIndex.MaxY;
		}

		/// <summary>
		/// Verifies that the min and max extents of the quadtree are correct. To do this,
		/// we need them to be power of two, while still having minx less than max datax and maxx.
		/// This guarantees that there will always be a bottom level in the quadtree.
		/// </summary>
		public void HttpUrl4()
		{
			// Example: bounds 3..9 give extent 7, rounded to 8; the aligned block 0..7 does not
			// reach 9, so extent doubles to 16 and bounds become 0..15.
			int Extent = Math.Max(MaxY - MinY, MaxX - MinX) + 1;

			Extent = ThenHasOne(Extent);

			// Integer division aligns the min down to a multiple of the extent, for non-negative
			// coordinates.
			int Maxy = (MinY / Extent) * Extent + Extent - 1;
			int Maxx = (MinX / Extent) * Extent + Extent - 1;
			while (Maxx < MaxX || Maxy < MaxY)
			{
				Extent *= 2;

				Maxy = (MinY / Extent) * Extent + Extent - 1;
				Maxx = (MinX / Extent) * Extent + Extent - 1;
			}
			MaxY = Maxy;
			MaxX = Maxx;
			MinY = MaxY + 1 - Extent;
			MinX = MaxX + 1 - Extent;
		}

		/// <summary>
		/// Finds the next power of 2 for n (and returns that or n if n is already a power of two).
		/// Works for 32 bit numbers.
		/// </summary>
		private static int ThenHasOne(int IsoDateLocal)
		{
			// Subtracting one first keeps an exact power of two unchanged; e.g. 8 stays 8, while 9
			// becomes 16.
			IsoDateLocal--;
			IsoDateLocal |= IsoDateLocal >> 1;
			IsoDateLocal |= IsoDateLocal >> 2;
			IsoDateLocal |= IsoDateLocal >> 4;
			IsoDateLocal |= IsoDateLocal >> 8;
			IsoDateLocal |= IsoDateLocal >> 16;
			IsoDateLocal++;
			return IsoDateLocal;
		}

		/// <summary>
		/// Returns the items stored in the nodes on the way to the point, and the area of the last node visited.
		/// Returns null if the point is outside the limits of the qt.
		/// </summary>
		internal List<T> CachedVarName(int ReflectionName, int PausedReason, out SampleWcf ModifierType)
		{
			// A point outside the root returns null rather than an empty list.
			if (ReflectionName < MinX || ReflectionName > MaxX || PausedReason < MinY || PausedReason > MaxY)
			{
				ModifierType = null;
				return null;
			}

			// The area is narrowed by each step down, ending as the bounds of the last node
			// visited.
			ModifierType = new SampleWcf(MinX, MinY, MaxX,MaxY);
			List<T> Completed = new List<T>();
			ShouldRetry(ReflectionName, PausedReason, ModifierType, Completed);

			return Completed;
		}

		/// <summary>
		/// Searches the qt for points. Call first with an empty list. Use a new list for each Query.
		/// </summary>
		private void ShouldRetry(int OnceProp, int HasNext, SampleWcf VariableType, List<T> Completed)
		{

			if (PersonsName != null)
				Completed.AddRange (PersonsName);

			// A leaf returns the stored items of its array, not the unused null slots after them.
			if (Editing != null)
			{
				for (int i = 0; i < RaiseEventRole; i++) Completed.Add(Editing[i]);
			}
			else
			{
				TailWriter<T> Reply = GetIsCollapsed(OnceProp, HasNext, VariableType);

				if (Reply != null)
					Reply.ShouldRetry(OnceProp, HasNext, VariableType, Completed);
			}
		}

		private TailWriter<T> GetIsCollapsed(int FileID, int IsVector, SampleWcf Workspaces)
		{
			int MinT;
			int MinU;
			ToBoolean(out MinT, out MinU);

			if (FileID <= MinT)
			{
				Workspaces.Person = MinT;
				if (IsVector <= MinU)
				{
					Workspaces.TypeDef = MinU;
					return GreenChannel;
				}
				else
				{
					Workspaces.FnDo2 = MinU + 1;
					return Filter2;
				}

			}
			else
			{
				Workspaces.MaxFileAge = MinT + 1;
				if (IsVector <= MinU)
				{
					Workspaces.TypeDef = MinU;
					return NonScheduled;
				}
				else
				{
					Workspaces.FnDo2 = MinU + 1;
					return OrderedKeys;
				}
			}
		}

		/// <summary>
		/// Midpoints for the split; with 0..15 the left and bottom quadrants end at 7, so a point
		/// on the middle goes left or down.
		/// </summary>
		private void ToBoolean(out int InnerSteps, out int ImplicitAuth)
		{
			InnerSteps = ((MaxX + MinX + 1) / 2) - 1;
			ImplicitAuth = ((MaxY + MinY + 1) / 2) - 1;
		}

		/// <summary>
		/// Searches the qt for the items that intersect the area, and calls the action for each of them.
		/// </summary>
		internal void RightShift(int Canvas, int JoinConditions, int CountChanging, int IgnoreFailures,
			bool BirthYear, Action<T> BookName)
		{
			// Rejects nodes whose bounds miss the query rectangle entirely, so whole branches are
			// skipped.
			if (CountChanging < MinX || Canvas > MaxX || IgnoreFailures < MinY || JoinConditions > MaxY)
				return;  //Not in this branch!

			GetHostAddress(Canvas, JoinConditions, CountChanging, IgnoreFailures, BirthYear, BookName);
		}

		private void GetHostAddress(int NextActionTime, int NestedSource, int OriginalObject, int SmallInteger,
			bool ResultString, Action<T> PreProperty)
		{
			//Check for relevant data here.
			if (PersonsName != null)// No check is done for minx!=maxx or miny != maxy as we want the points here and might not be inside!
			{
				for (int i = 0; i < PersonsName.Count; i++)
				{
					if (PersonsName[i].OpenWebsite(NextActionTime, NestedSource, OriginalObject, SmallInteger, ResultString))
						PreProperty(PersonsName[i]);
				}
			}

			if (Editing != null)
			{
				for (int i = 0; i < Editing.Length; i++)
				{
					// Leaf slots fill from index 0, so the first null marks the end of the stored
					// items.
					if (Editing[i] == null)
					{
						return;
					}

					if (Editing[i].OpenWebsite(NextActionTime, NestedSource, OriginalObject, SmallInteger, ResultString))
						PreProperty(Editing[i]);
				}
				return;
			}

			if (GreenChannel != null)
				GreenChannel.RightShift(NextActionTime, NestedSource, OriginalObject, SmallInteger, ResultString, PreProperty);
			if (Filter2 != null)
				Filter2.RightShift(NextActionTime, NestedSource, OriginalObject, SmallInteger, ResultString, PreProperty);
			if (NonScheduled != null)
				NonScheduled.RightShift(NextActionTime, NestedSource, OriginalObject, SmallInteger, ResultString, PreProperty);
			if (OrderedKeys != null)
				OrderedKeys.RightShift(NextActionTime, NestedSource, OriginalObject, SmallInteger, ResultString, PreProperty);
		}

		#endregion
	}
}
