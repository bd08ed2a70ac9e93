/*
 * Stores rectangle-bounded items in a quadtree for point and overlap lookups. A node starts as a
 * leaf that buffers up to Broker items, and its bounds grow to cover them. When the buffer is
 * full, the bounds snap to an aligned power-of-two square, and each item moves into the quadrant
 * that wholly contains it or stays in Items. After that the bounds are fixed, and an item outside
 * them makes MultiplyTest return a new parent wrapping the node.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.XlsAdapter
{
	internal class PartialFilter<T> where T : NoCodec
	{
		public PartialFilter(T Version1)
		{
			Child = new T[Broker];
			Child[0] = Version1;
			Counters = 1;

			RepositoryPath = Version1.Bottle;
			Addend = Version1.QueryTimeout;
			ResizeCursorW = Version1.LBrace;
			Cstyle = Version1.UncachedChunk;
		}

		/// <summary>
		/// Builds a leaf for a quadrant whose bounds come from the parent rather than from the
		/// item, so later items in that quadrant fit without growing it.
		/// </summary>
		public PartialFilter(T RatingCount, int DummyParameter, int TheInt2, int IsByRef, int IsPositive)
		{
			Child = new T[Broker];
			Child[0] = RatingCount;
			Counters = 1;

			RepositoryPath = DummyParameter;
			Addend = TheInt2;
			ResizeCursorW = IsByRef;
			Cstyle = IsPositive;
		}

		/// <summary>
		/// Builds a parent above CacheFilename: the bounds become the aligned square covering both,
		/// and the new item goes into Items. The old node must fit wholly inside one quadrant, or
		/// an internal error is raised.
		/// </summary>
		public PartialFilter(T TildeToken, PartialFilter<T> CacheFilename)
		{
			RepositoryPath = TildeToken.Bottle;
			Addend = TildeToken.QueryTimeout;
			ResizeCursorW = TildeToken.LBrace;
			Cstyle = TildeToken.UncachedChunk;

			PEDump(CacheFilename);
			Filtered();

			Items = new List<T>();
			Items.Add(TildeToken);

			int MJson, MDev;
			Construct(out MJson, out MDev);

			// Tests the MDev split first and then the MJson split, using the same quadrant mapping
			// as GetBsonBuilder and BindToObject.
			if (CacheFilename.Cstyle < MDev || CacheFilename.Cstyle == MDev)
			{
				if (CacheFilename.ResizeCursorW <= MJson)
				{
					Jobs = CacheFilename;
					return;
				}
				else if (CacheFilename.RepositoryPath > MJson)
				{
					InKeywordRole = CacheFilename;
					return;
				}
			}
			else if (CacheFilename.Addend > MDev)
			{
				if (CacheFilename.ResizeCursorW <= MJson)
				{
					Names = CacheFilename;
					return;
				}
				else if (CacheFilename.RepositoryPath > MJson)
				{
					AccessmonitorPolicyBox = CacheFilename;
					return;
				}
			}
			MongoUrl.BuildResult(XlsErr.ErrInternal);
		}

		/// <summary>
		/// Returns the node to use from now on in place of this one: either this node, or a new
		/// parent when a split node cannot contain the item.
		/// </summary>
		internal PartialFilter<T> MultiplyTest(T TotalTime)
		{
			if (Child != null)
			{
				Child[Counters] = TotalTime;
				Counters++;

				if (TotalTime.Bottle < RepositoryPath) RepositoryPath = TotalTime.Bottle;
				if (TotalTime.QueryTimeout < Addend) Addend = TotalTime.QueryTimeout;
				if (TotalTime.LBrace > ResizeCursorW) ResizeCursorW = TotalTime.LBrace;
				if (TotalTime.UncachedChunk > Cstyle) Cstyle = TotalTime.UncachedChunk;

				// When the Broker-th item arrives, the leaf splits. The bounds are aligned first
				// so that the midpoints from Construct match the quadrants, and only then are the
				// buffered items redistributed.
				if (Counters >= Broker)
				{
					Filtered();

					GetCommitPoint();
					Counters = 0;
					Child = null;
				}
			}
			else
			{
				if (TotalTime.Bottle < RepositoryPath || TotalTime.LBrace > ResizeCursorW || TotalTime.QueryTimeout < Addend || TotalTime.UncachedChunk > Cstyle)
					return new PartialFilter<T>(TotalTime, this);

				int MJson, MDev;
				Construct(out MJson, out MDev);

				GetBsonBuilder(MJson, MDev, TotalTime);
			}
			return this;
		}

		private void GetCommitPoint()
		{
			int MJson, MDev;
			Construct(out MJson, out MDev);
			for (int i = 0; i < Counters; i++)
			{
				T TheT = Child[i];
				GetBsonBuilder(MJson, MDev, TheT);
			}
		}

		private void GetBsonBuilder(int ViewType, int SendEmails, T IsInMemory)
		{
			// Splitting needs at least two cells on both axes, and an item crossing a midpoint
			// stays in Items.
			if (ResizeCursorW > RepositoryPath && Cstyle > Addend)
			{
				if (IsInMemory.UncachedChunk <= SendEmails)
				{
					if (IsInMemory.LBrace <= ViewType) { GetJsonPath(ref Jobs, IsInMemory, RepositoryPath, Addend, ViewType, SendEmails); return; }
					else if (IsInMemory.Bottle > ViewType) { GetJsonPath(ref InKeywordRole, IsInMemory, ViewType + 1, Addend, ResizeCursorW, SendEmails); return; }
				}
				else if (IsInMemory.QueryTimeout > SendEmails)
				{
					if (IsInMemory.LBrace <= ViewType) { GetJsonPath(ref Names, IsInMemory, RepositoryPath, SendEmails + 1, ViewType, Cstyle); return; }
					else if (IsInMemory.Bottle > ViewType) { GetJsonPath(ref AccessmonitorPolicyBox, IsInMemory, ViewType + 1, SendEmails + 1, ResizeCursorW, Cstyle); return; }
				}
			}
			if (Items == null) Items = new List<T>();
			Items.Add(IsInMemory);
		}

		private void GetJsonPath(ref PartialFilter<T> InferenceScore, T FullUrl, int DnsSafeHost, int AssignmentsId, int EmployerIds, int NSDiag)
		{
			// The return value is ignored because containment was just checked, so the child
			// returns itself. An item the child cannot contain gets the child wrapped in a new
			// parent instead.
			if (InferenceScore == null) InferenceScore = new PartialFilter<T>(FullUrl, DnsSafeHost, AssignmentsId, EmployerIds, NSDiag);
			else if (ToEventInfo(InferenceScore, FullUrl.Bottle, FullUrl.QueryTimeout, FullUrl.LBrace, FullUrl.UncachedChunk)) InferenceScore.MultiplyTest(FullUrl);
			else InferenceScore = new PartialFilter<T>(FullUrl, InferenceScore);
		}

		private bool ToEventInfo(PartialFilter<T> SystemState, int PipelineHooks, int LockHandler, int Downloadurl, int Adress)
		{
			return !(PipelineHooks < SystemState.RepositoryPath || Downloadurl > SystemState.ResizeCursorW || LockHandler < SystemState.Addend || Adress > SystemState.Cstyle);
		}

		private void PEDump(PartialFilter<T> ExpirationDate)
		{
			if (RepositoryPath > ExpirationDate.RepositoryPath) RepositoryPath = ExpirationDate.RepositoryPath;
			if (Addend > ExpirationDate.Addend) Addend = ExpirationDate.Addend;
			if (ResizeCursorW < ExpirationDate.ResizeCursorW) ResizeCursorW = ExpirationDate.ResizeCursorW;
			if (Cstyle < ExpirationDate.Cstyle) Cstyle = ExpirationDate.Cstyle;
		}

		/// <summary>
		/// Snaps the bounds to a square of side s, where s is a power of two and the start is a
		/// multiple of s, doubling s until it covers the old bounds. Example:
		/// RepositoryPath..ResizeCursorW 5..9 and Addend..Cstyle 2..3 give s = 8 and ends 7 and 7,
		/// which misses 9. So s becomes 16, and both ranges become 0..15.
		/// </summary>
		public void Filtered()
		{
			int s = Math.Max(Cstyle - Addend, ResizeCursorW - RepositoryPath) + 1;
			s = AddAssemblies(s);
			int NewMaxCol = Addend / s * s + s - 1;
			int NewMaxRow = RepositoryPath / s * s + s - 1;
			while (NewMaxRow < ResizeCursorW || NewMaxCol < Cstyle)
			{
				s <<= 1;
				NewMaxCol = Addend / s * s + s - 1;
				NewMaxRow = RepositoryPath / s * s + s - 1;
			}

			Cstyle = NewMaxCol;
			ResizeCursorW = NewMaxRow;

			Addend = Cstyle + 1 - s;
			RepositoryPath = ResizeCursorW + 1 - s;
		}

		/// <summary>
		/// Rounds up to the next power of two by spreading the highest set bit of n - 1 into every
		/// lower bit: 5 gives 8, and 8 stays 8.
		/// </summary>
		private static int AddAssemblies(int ActionName)
		{
			ActionName--;
			ActionName |= ActionName >> 1;
			ActionName |= ActionName >> 2;
			ActionName |= ActionName >> 4;
			ActionName |= ActionName >> 8;
			ActionName |= ActionName >> 16;
			ActionName++;
			return ActionName;
		}

		/// <summary>
		/// Returns null when the point lies outside this node. Otherwise it returns every item held
		/// along the quadrant path to the point, which need not contain the point itself, and sets
		/// BrushWidth to the deepest block reached.
		/// </summary>
		internal List<T> GetStatistics(int AppDomains, int DirectDelegate, out NoCodec BrushWidth)
		{
			if (AppDomains < RepositoryPath || AppDomains > ResizeCursorW || DirectDelegate < Addend || DirectDelegate > Cstyle)
			{
				BrushWidth = null;
				return null;
			}

			BrushWidth = new NoCodec(RepositoryPath, Addend, ResizeCursorW, Cstyle);
			List<T> Result = new List<T>();
			ShouldBeTrue(AppDomains, DirectDelegate, BrushWidth, Result);
			return Result;
		}

		private void ShouldBeTrue(int BooleanValue, int Normal, NoCodec Headliner, List<T> SourceColumn)
		{
			if (Items != null) SourceColumn.AddRange(Items);

			if (Child != null)
			{
				for (int i = 0; i < Counters; i++) SourceColumn.Add(Child[i]);
				return;
			}

			PartialFilter<T> Result = BindToObject(BooleanValue, Normal, Headliner);

			if (Result != null) Result.ShouldBeTrue(BooleanValue, Normal, Headliner, SourceColumn);
		}

		/// <summary>
		/// Picks the quadrant that holds the point and shrinks IsNegative to that quadrant even
		/// when the child is null, so the reported block is as small as possible.
		/// </summary>
		private PartialFilter<T> BindToObject(int BuiltinTypes, int MinimumItems, NoCodec IsNegative)
		{
			int MJson; int MDev;
			Construct(out MJson, out MDev);

			if (BuiltinTypes <= MJson)
			{
				IsNegative.LBrace = MJson;
				if (MinimumItems <= MDev)
				{
					IsNegative.UncachedChunk = MDev;
					return Jobs;
				}
				IsNegative.QueryTimeout = MDev + 1;
				return Names;
			}
			IsNegative.Bottle = MJson + 1;
			if (MinimumItems <= MDev)
			{
				IsNegative.UncachedChunk = MDev;
				return InKeywordRole;
			}
			IsNegative.QueryTimeout = MDev + 1;
			return AccessmonitorPolicyBox;
		}

		/// <summary>
		/// Computes the last index of the low half on each axis. For 0..15, (15 + 0 + 1) / 2 - 1 =
		/// 7, which gives halves 0..7 and 8..15.
		/// </summary>
		private void Construct(out int AString, out int SchedName)
		{
			AString = (ResizeCursorW + RepositoryPath + 1) / 2 - 1;
			SchedName = (Cstyle + Addend + 1) / 2 - 1;
		}

		internal void ReplaceNumber(int PostField, int InnerException, int LocationsBag, int EmptyContent, bool FooBar, Action<T> RestCMD)
		{
			// Skips this subtree when the range PostField..LocationsBag by
			// InnerException..EmptyContent does not overlap this node.
			if (LocationsBag < RepositoryPath || PostField > ResizeCursorW || EmptyContent < Addend || InnerException > Cstyle)
				return;

			ConvertEnum(PostField, InnerException, LocationsBag, EmptyContent, FooBar, RestCMD);
		}

		private void ConvertEnum(int RegisterMap, int Participant, int OptionType, int DefaultClosed, bool KeyFile, Action<T> Symmetry)
		{
			if (Items != null)
				for (int i = 0; i < Items.Count; i++) if (Items[i].GroupEquals(RegisterMap, Participant, OptionType, DefaultClosed, KeyFile)) Symmetry(Items[i]);

			if (Child != null)
				for (int i = 0; i < Child.Length; i++)
				{
					// Slots past the last buffered item are null, so the scan stops at the first
					// null.
					if (Child[i] == null) break;
					if (Child[i].GroupEquals(RegisterMap, Participant, OptionType, DefaultClosed, KeyFile)) Symmetry(Child[i]);
				}
			else
			{
				if (Jobs != null) Jobs.ReplaceNumber(RegisterMap, Participant, OptionType, DefaultClosed, KeyFile, Symmetry);
				if (Names != null) Names.ReplaceNumber(RegisterMap, Participant, OptionType, DefaultClosed, KeyFile, Symmetry);
				if (InKeywordRole != null) InKeywordRole.ReplaceNumber(RegisterMap, Participant, OptionType, DefaultClosed, KeyFile, Symmetry);
				if (AccessmonitorPolicyBox != null) AccessmonitorPolicyBox.ReplaceNumber(RegisterMap, Participant, OptionType, DefaultClosed, KeyFile, Symmetry);
			}

		}
		/// <summary>
		/// Leaf buffer capacity.
		/// </summary>
		private const int Broker = 10;

		/// <summary>
		/// Inclusive bounds: RepositoryPath..ResizeCursorW come from Bottle..LBrace, and
		/// Addend..Cstyle come from QueryTimeout..UncachedChunk.
		/// </summary>
		private int RepositoryPath;
		private int Addend;
		private int ResizeCursorW;
		private int Cstyle;

		private List<T> Items;
		/// <summary>
		/// Leaf buffer with Counters filled slots, set to null once the node splits.
		/// </summary>
		private T[] Child;
		private int Counters;

		/// <summary>
		/// Quadrant children created on demand: Jobs is low on both axes, InKeywordRole is high
		/// only in RepositoryPath, Names is high only in Addend, and AccessmonitorPolicyBox is high
		/// on both.
		/// </summary>
		private PartialFilter<T> Jobs;
		private PartialFilter<T> InKeywordRole;
		private PartialFilter<T> Names;
		private PartialFilter<T> AccessmonitorPolicyBox;
	}

}
