/*
 * Indexes chart labels by a pair of integers, a series index and a chart-options index, with -1 in
 * the slot not used. The constructor files each chart-level default label under (-1, options
 * index) and each series data label under (series index, -1). Each entry is an EndArgSym mapping
 * data point index to a TaggerUtil. HandleMore looks up a series first and otherwise builds and
 * caches a per-series copy of the chart defaults, cloned through TaggerUtil.LogReplyError together
 * with its DockBar.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class CorTokenType : Dictionary<NetworkUser, EndArgSym>
	{

#region Creation
		internal CorTokenType(TDataLabel[] SpecificName, TChartOptions[] HoistedReturn)
		{
			for (int i = 0; i < HoistedReturn.Length; i++)
			{
				if (HoistedReturn[i].DefaultLabel != null)
				{
					// Setting both indices to -1 files the default label under data point key -1
					// in its EndArgSym; HandleMore later rewrites SeriesIndex on each copy.
					HoistedReturn[i].DefaultLabel.DataPointIndex = -1;
					HoistedReturn[i].DefaultLabel.SeriesIndex = -1;
					Primitives2(-1, new TaggerUtil(TUIRectangle.Empty, HoistedReturn[i].DefaultLabel, 0, false, null), i);
				}
			}

			// Only labels linked as data labels are registered; every other TLinkOption is ignored
			// here.
			foreach (TDataLabel L in SpecificName)
			{
				if (L.LinkedTo == TLinkOption.DataLabel)
				{
					Primitives2(L.SeriesIndex, new TaggerUtil(TUIRectangle.Empty, L, 0, false, null), -1);
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Reuses the entry HandleMore finds or adds one under the exact key given. ImportField
		/// uses Dictionary.Add, so a second label with the same data point index under one key
		/// throws.
		/// </summary>
		private void Primitives2(int VersionFile, TaggerUtil IsBuiltIn, int SourceTypeID)
		{
			EndArgSym TempVar = HandleMore(VersionFile, SourceTypeID);
			EndArgSym L = TempVar;
			if (TempVar == null)
			{
				L = new EndArgSym();
				Add(new NetworkUser(VersionFile, SourceTypeID), L);
			}

			L.ImportField(IsBuiltIn.Upgrading.DataPointIndex, IsBuiltIn);
		}

		/// <summary>
		/// The series key (IsOnce, -1) wins, even when its stored value is null. Otherwise the
		/// defaults under (-1, WrappedMap) are deep-copied, each copy's SeriesIndex set to IsOnce,
		/// and stored under the series key, so later calls for that series get the same copy and
		/// edits to it persist. Returns null when neither key exists.
		/// </summary>
		internal EndArgSym HandleMore(int IsOnce, int WrappedMap)
		{
			EndArgSym Ret; 
			if (TryGetValue(new NetworkUser(IsOnce, -1), out Ret))
			{
				return Ret;
			}

			if (TryGetValue(new NetworkUser(-1, WrappedMap), out Ret) && Ret != null)
			{
				EndArgSym Ret2 = new EndArgSym();
				foreach (int P in Ret.Keys)
				{
					TaggerUtil Cue = Ret[P].LogReplyError();
					if (Cue.Upgrading != null)
					{
						Cue.Upgrading.SeriesIndex = IsOnce;
					}
					Ret2.ImportField(P, Cue);
				}
				Ret = Ret2;
				Add(new NetworkUser(IsOnce, -1), Ret);
				return Ret;
			}
			return null;
		}
	}

	/// <summary>
	/// BlockList holds the largest data point index added and starts at 0: keys -1, 3 and 1 leave
	/// it at 3, a lone -1 leaves it at 0.
	/// </summary>
	internal class EndArgSym : Dictionary<int, TaggerUtil>
	{
		internal int BlockList;

		/// <summary>
		/// Hides the base indexer so a missing index yields null instead of the
		/// KeyNotFoundException Dictionary throws.
		/// </summary>
		new internal TaggerUtil this[int InsertSQL]
		{
			get 
			{
				TaggerUtil L;
				if (!TryGetValue(InsertSQL, out L)) return null;
				return L;
			}
		}

		internal void ImportField(int ModelResult, TaggerUtil AreaName)
		{
			if (ModelResult > BlockList) BlockList = ModelResult;
			Add(ModelResult, AreaName);
		}
	}

	internal struct RedirectType
	{
		internal TUIRectangle Deserializer;
		internal bool SelectNone;
		internal bool FIsAggregate;

		public RedirectType(TUIRectangle UrlReferrer, bool StreetName, bool MenuOrder)
		{
			this.Deserializer = UrlReferrer;
			this.SelectNone = StreetName;
			this.FIsAggregate = MenuOrder;
		}

		public RedirectType(TUIRectangle ObjectName)
			: this(ObjectName, false, false)
		{
		}

	}
	// A Label Tag can be a marker, a datalabel, or an annotation.
	internal class TaggerUtil
	{
		internal RedirectType TestMethod;
		internal TDataLabel Upgrading;
		internal double AllModifiers;
		internal bool EnclosingClass;
		[Borrower] //This should be a weak reference, only readonly members used.
		internal ChartLineOptions GenderLabel;
		internal LeafOneMethod AllKeys;
		internal MongoQueryable Literal;
		internal double LocalMachine;
		internal double CharsRest;
		internal TPointF StreamId;
		internal TUIRectangle QuerySource;
		internal bool TimeTriggers;
		internal int OnRemove;
		[Borrower] //This only belongs to the LabelItem it is contained in.
		internal RpcTypes FakeDnsJson; //this points to the "Preferred" position for this particular label, as calculated by the GarbageCollectLabel method. 
		[Borrower] //This only belongs to the LabelItem it is contained in.
		internal RpcTypes Executing;
		internal DockBar NewThreadState;

		/// <summary>
		/// Fills TestMethod from the rectangle with both flags false and sets fixed enum defaults
		/// in AllKeys and Literal; other fields keep their default values until set elsewhere.
		/// </summary>
		internal TaggerUtil(TUIRectangle DurationType, TDataLabel IntegralSets, double Counter2, bool Variable, ChartLineOptions JsonEncode)
		{
			this.TestMethod = new RedirectType(DurationType);
			this.Upgrading = IntegralSets;
			this.AllModifiers = Counter2;
			this.AllKeys = LeafOneMethod.TimeRemaining;
			this.Literal = MongoQueryable.OriginalDest;
			this.EnclosingClass = Variable;
			this.GenderLabel = JsonEncode;
		}

		//We have to clone text that has been modified.
		public TaggerUtil LogReplyError()
		{	
			// MemberwiseClone copies every field shallowly; the label, line options and DockBar
			// are then replaced by their own copies, while FakeDnsJson, Executing and other
			// reference fields stay shared with the source.
			TaggerUtil L = (TaggerUtil)this.MemberwiseClone();
			if (Upgrading != null) L.Upgrading = (TDataLabel)this.Upgrading.Clone();
			if (GenderLabel != null) L.GenderLabel = (ChartLineOptions)this.GenderLabel.Clone();
			if (NewThreadState != null) L.NewThreadState = NewThreadState.VisualMode1();

			return L;
		}
		

	}

	/// <summary>
	/// This class contains information to force label on the picture.
	/// It doesn't cointain any results of GarbageCollectLabel.
	/// </summary>
	internal class DockBar
	{
		internal double TwoFactorApp;
		internal double STRUCT;
		internal double ObjectArray;
		internal double DoubleColon;
		internal double ClientJoin;
		internal TUIRectangle IsLocked;
		
		internal LeafOneMethod Restrictions;
		internal MongoQueryable Intrinsic;
		internal double NoInlining;
		internal double SecParent;

		/// <summary>
		/// Parameters do not follow field order: the first goes to STRUCT, the second to
		/// ObjectArray, the third to TwoFactorApp; IsLocked, Restrictions, Intrinsic, NoInlining
		/// and SecParent keep default values.
		/// </summary>
		public DockBar(double TextBackground, double RelativePath , double RetryText, double TargetPath , double SomeValue) 
		{
			this.STRUCT = TextBackground;
			this.ObjectArray = RelativePath;
			this.TwoFactorApp = RetryText;
			this.DoubleColon = TargetPath;
			this.ClientJoin = SomeValue;
		}

		/// <summary>
		/// MemberwiseClone copies each field as is; LogReplyError relies on it to give a cloned
		/// label its own DockBar.
		/// </summary>
		public DockBar VisualMode1()
		{
			return (DockBar)this.MemberwiseClone();
		}
	}
}
