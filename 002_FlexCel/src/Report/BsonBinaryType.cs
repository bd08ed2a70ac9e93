/*
 * Builds and manages a tree of report nodes. Each node holds a cell range, an optional data source
 * (SeatCreated), a child list and links to a parent and to a second related node. Nodes order
 * themselves by range, so a child list can be sorted with enclosing ranges first. LengthRange and
 * LogTest step this node's data source, then move each child's source to the current master record
 * before recursing. Counting helpers add up values kept on sibling nodes reached through the
 * parent's OtherCount node. Disposal walks the children, and a per-node counter can postpone a
 * node's own disposal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A node in the tree that holds all that is needed to export a report.
	/// </summary>
	/// <remarks>Equality and less comparisons are done on the range, but not on the dataset or the children.</remarks>
	[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "ResourceXslt")]
	[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "ServerUserKey")]
	internal class BsonBinaryType : IComparable, OutputWriter
	{
		private SeatCreated 
#region  Fields 
			DayMap;

		/// <summary>
		/// Number of GetArgArray calls to absorb before the node is really disposed; while it is
		/// above zero, each call only decrements it.
		/// </summary>
		internal int LastPaletteDir;
		
		/// <summary>
		/// Parent node, exposed as IsEmptyChanged; ThisIsHome and GetInnermost walk this chain
		/// upward.
		/// </summary>
		[WeakRef]
		private BsonBinaryType 
			ResourceXslt;
		[WeakRef]
		private BsonBinaryType 
			ServerUserKey;
		private readonly GeneralItem 
			CurrentHandler;
		/// <summary>
		/// Range used for ordering and for the BaseDeleteTask to IsDefaultPort coordinates; the
		/// constructor may widen it to whole rows or whole columns.
		/// </summary>
		private readonly TXlsCellRange 
			BehaviorIds;
		/// <summary>
		/// Unwidened copy of the constructor's range, compared only when the widened ranges tie.
		/// </summary>
		private readonly TXlsCellRange 
			UpdateSubject;
		private NativeJob 
			ResetAllData;
		private string 
			ScrollExtent;
		private string 
			ShardID;
		private readonly bool 
			AnalyzedEvent;
		/// <summary>
		/// Each non-null entry is disposed when the node is disposed.
		/// </summary>
		internal BaseEntity[] MarshalAs;
		
	

		#endregion

		#region MasterOnly Fields
		internal FieldProps CronEx;
		internal JsonModule LowerBound;
		internal bool RepeatInterval;
		internal int 
			OrderDate, 
			FFunction, 
			SourceBundle, 
			Fsync, 
			NamespaceStack;
		internal LeafList 
			RecordRead, 
			Color;
		internal bool CbBlock;
		internal int NullHandle;
		internal bool StateDisplay;
		[WeakRef]
		internal BsonBinaryType 
			OtherCount;
		internal bool StateMachine;
		internal int Intersection;
		
		#endregion

		internal BsonBinaryType(JProperty IsMissing, SeatCreated MergePolicy, BsonBinaryType NewEndTime, BsonBinaryType ApprovedScope, TXlsCellRange LoginLabel, string CorEval2, NativeJob Shopping, bool Favicon, string IdeTokenCache, bool DefaultOffset)
		{
			// Registers the node in the caller's collection so GetArgArray can later take it out
			// again.
			if (IsMissing != null) IsMissing.Add(this);
			DayMap = MergePolicy;
			ResourceXslt = NewEndTime;
			ServerUserKey = ApprovedScope;

			CurrentHandler = new GeneralItem();
			
			// Must be set before the widening below, which reads it back through OnlyFor.
			ResetAllData = Shopping;
			ScrollExtent = CorEval2;
			ShardID = IdeTokenCache;
			AnalyzedEvent = Favicon;
			
			if (LoginLabel != null)
			{
				// Cloned twice so that widening BehaviorIds changes neither the caller's range nor
				// UpdateSubject.
				BehaviorIds = (TXlsCellRange)LoginLabel.Clone();
				UpdateSubject = (TXlsCellRange)LoginLabel.Clone();
			
				if (DefaultOffset)
				{
					// Initial and IndexDelegate widen to every row (Top 1, Bottom Max_Rows + 1)
					// and keep the columns; AclWrite and None widen to every column; any other
					// kind keeps the range as given.
					if (OnlyFor == NativeJob.Initial || OnlyFor == NativeJob.IndexDelegate)
					{
						BehaviorIds.Top = 1;
						BehaviorIds.Bottom = FlxConsts.Max_Rows + 1;
					}
					if (OnlyFor == NativeJob.AclWrite || OnlyFor == NativeJob.None)
					{
						BehaviorIds.Left = 1;
						BehaviorIds.Right = FlxConsts.Max_Columns + 1;
					}
				}
			}
			else
			{
				UpdateSubject = null;
				BehaviorIds = null;
			}
		}

		/// <summary>
		/// Passes the same node as both the parent and SubValue.
		/// </summary>
		internal BsonBinaryType(JProperty Fragment, SeatCreated ConnectionType, BsonBinaryType LogOnText, TXlsCellRange DateTimeField, string HistorySize, NativeJob BaseReader, bool BaseStream, string ClosingBracket, bool AreSame):
			this(Fragment, ConnectionType, LogOnText, LogOnText, DateTimeField, HistorySize, BaseReader, BaseStream, ClosingBracket, AreSame)
		{}

		internal SeatCreated DefaultModel
		{
			get {return DayMap;}
			set {DayMap = value;}
		}

		internal int MultipleEntry
		{
			get
			{
				// A node without a data source counts as one row.
				if (DefaultModel == null) return 1;
				return DefaultModel.RequestedScope;
			}
		}

		internal int ScfEnergy
		{
			get
			{
				// Rows left after NullHandle, never below 1: with 5 rows and NullHandle 2 the
				// result is 3, and with NullHandle 7 it is 1.
				int Result = MultipleEntry - NullHandle;
				if (Result < 1) Result = 1;
				return Result;
			}
		}

		/// <summary>
		/// Only for a data source that is a CaptureStorage: each given node whose Quality matches
		/// FnDo3 supplies its filtered row count (StopTotal) to build InputStream, and the last
		/// match wins.
		/// </summary>
		internal void IListSyncRoot(BsonBinaryType[] LocalVarToken)
		{
			if (DefaultModel != null && DefaultModel.ByStreams != null)
			{
				CaptureStorage aStandardDataSet = DefaultModel.ByStreams;
				for (int i = 0; i < LocalVarToken.Length; i++)
				{
					if (LocalVarToken[i] != null && aStandardDataSet.FnDo3 == LocalVarToken[i].Quality)
					{
						aStandardDataSet.InputStream = LeafMember.GetForeignKey(LocalVarToken[i].DefaultModel.StopTotal(), aStandardDataSet.BodyResult);
					}
				}
			}
		}

		internal void GetIsCollapsed(int GetOnly, int RawImage, int AllSchedulers, int Sprites)
		{
			// Created lazily on the first call, from this node's left column plus the last
			// argument; the arguments are then passed on in a different order.
			if (RecordRead == null) RecordRead = new LeafList(Devices.Left + Sprites);
			RecordRead.IsArray(RawImage, AllSchedulers, GetOnly);

		}

		internal void TestPolygon3D(int FileSuffix, int Dialogs, int Assets, int IsXrds)
		{
			// Adds to this node's total, then records the same call in the parent's RecordRead
			// list.
			OrderDate += FileSuffix;
			if (IsEmptyChanged != null) IsEmptyChanged.GetIsCollapsed(FileSuffix, Dialogs, Assets, IsXrds);
		}

		internal void TestForeignKey(int UriToNameData, int MyCollection, int ReadBufferFull, int DefaultTimeout)
		{
			// Same lazy pattern as GetIsCollapsed, but based on the top row and the Color list.
			if (Color == null) Color = new LeafList(Devices.Top + DefaultTimeout);
			Color.IsArray(MyCollection, ReadBufferFull, UriToNameData);
		}

		internal void ReadObjectId(int SpacePaths, int RequestMessage, int GrandParent, int RawValue)
		{
			FFunction += SpacePaths;
			if (IsEmptyChanged != null) IsEmptyChanged.TestForeignKey(SpacePaths, RequestMessage, GrandParent, RawValue);
		}

		/// <summary>
		/// Steps this node's source through GetHandle and stops on None; otherwise each child's
		/// source is moved to the current master record before the child recurses.
		/// </summary>
		internal void LogTest(WCount TotalIndexSize)
		{
			if (DefaultModel != null) DefaultModel.GetHandle();
			if (TotalIndexSize == WCount.None) return;
			WCount aCalcM = TotalIndexSize;
			// Permission reaches children as HasWin32Caret, so only the first level below sees
			// Permission.
			if (TotalIndexSize == WCount.Permission) aCalcM = WCount.HasWin32Caret;
			for (int i = 0; i < Deselect.IndexValue; i++)
			{
				SeatCreated aDataTableAdapter = Deselect[i].DefaultModel;
				if (aDataTableAdapter != null) aDataTableAdapter.AddCollection();
				Deselect[i].LogTest(aCalcM);
			}
		}

		internal void LengthRange(WCount OffLabel)
		{
			// Unlike LogTest, a node without a data source stops here and does not cascade;
			// children still recurse through LogTest.
			if (DefaultModel == null) return;
			DefaultModel.GetRight();
			if (OffLabel == WCount.None) return;
			WCount aCalcM = OffLabel;
			if (OffLabel == WCount.Permission) aCalcM = WCount.HasWin32Caret;
			for (int i = 0; i < Deselect.IndexValue; i++)
			{
				SeatCreated aDataTableAdapter = Deselect[i].DefaultModel;
				if (aDataTableAdapter != null) aDataTableAdapter.AddCollection();
				Deselect[i].LogTest(aCalcM);
			}
		}

		internal bool Get2CDigit()
		{
			// A node without a data source counts as already at its end.
			if (DefaultModel == null) return true;
			return DefaultModel.RangeOfNumbers();
		}

		internal void GetRelease(bool JoinConditions)
		{
			RepeatInterval = JoinConditions;
			if (Deselect != null)
			{
				// Sets the flag on every descendant, depth first.
				for (int i = Deselect.IndexValue - 1; i >= 0; i--)
				{
					Deselect[i].GetRelease(JoinConditions);
				}
			}
		}

		internal TXlsCellRange Devices
		{
			get {return BehaviorIds;}
		}

		internal TXlsCellRange IsCharSetAuto
		{
			get {return UpdateSubject;}
		}

		internal BsonBinaryType IsEmptyChanged
		{
			get {return ResourceXslt;} set {ResourceXslt = value;}
		}

		internal BsonBinaryType SubValue
		{
			get {return ServerUserKey;} set {ServerUserKey = value;}
		}

		internal GeneralItem Deselect
		{
			get {return CurrentHandler;}
		}

		internal NativeJob OnlyFor
		{
			get {return ResetAllData;} set {ResetAllData = value;}
		}
		internal bool NoInlining
		{
			get {return AnalyzedEvent;}
		}
		public string Quality
		{
			get {return ShardID;} set {ShardID = value;}
		}
		public string InSendBytes
		{
			get {return ScrollExtent;} set {ScrollExtent = value;}
		}
		public int CompareTo(object SharedSet)
		{
			BsonBinaryType aSource = SharedSet as BsonBinaryType;
			// Anything that is not a node sorts before this one.
			if (aSource == null) return 1;
			TXlsCellRange aR = aSource.Devices;
			int Result = CreateMatch(BehaviorIds, aR);
			if (Result != 0) return Result;
			
			TXlsCellRange aP = aSource.IsCharSetAuto;
			Result = CreateMatch(UpdateSubject, aP);
			return Result;
		}

		private static int CreateMatch(TXlsCellRange DuplicateLayer, TXlsCellRange BaseIdentifier)
		{
			// The same instance, including both null, ties; null sorts first. Left and Top sort
			// ascending, while Right and Bottom sort descending. For example, A1:C3 sorts before
			// A1:B2 because both Left and Top tie and 3 > 2, so an enclosing range comes first.
			if (DuplicateLayer == BaseIdentifier) return 0;
			if (DuplicateLayer == null) return -1;
			if (BaseIdentifier == null) return 1;

			if (DuplicateLayer.Left < BaseIdentifier.Left) return -1;
			if (DuplicateLayer.Left > BaseIdentifier.Left) return 1;

			if (DuplicateLayer.Top < BaseIdentifier.Top) return -1;
			if (DuplicateLayer.Top > BaseIdentifier.Top) return 1;

			if (DuplicateLayer.Right > BaseIdentifier.Right) return -1;
			if (DuplicateLayer.Right < BaseIdentifier.Right) return 1;

			if (DuplicateLayer.Bottom > BaseIdentifier.Bottom) return -1;
			if (DuplicateLayer.Bottom < BaseIdentifier.Bottom) return 1;

			return 0;
		}

		/// <summary>
		/// These coordinates come from the widened range; ThreadIDHelper orders by Top, then Left.
		/// </summary>
		public int BaseDeleteTask {get {return Devices.Top;}}
		public int NewEventStatus {get {return Devices.Left;}}
		public int Plugin{get {return Devices.Bottom;}}
		public int IsDefaultPort{get {return Devices.Right;}}

		/// <summary>
		/// Decrements the counter instead of disposing while uses are pending; otherwise takes the
		/// node out of the collection and disposes it and its children.
		/// </summary>
		public void GetArgArray(JProperty JsonEncode)
		{
			if (LastPaletteDir > 0)
			{
				LastPaletteDir--;
				return;
			}
			
			if (JsonEncode != null && JsonEncode.Contains(this))
			{
				JsonEncode.Remove(this);
			}
			IsActive(JsonEncode, true);
		}

		public void AsSucceeded()
		{
			IsActive(null, false);
		}

		private void IsActive(JProperty Downloadurl, bool IsNoMangle)
		{
			// Disposes the data source, the MarshalAs entries, CronEx and LowerBound. Children are
			// disposed only when IsNoMangle is set.
			if (DayMap != null) DayMap.Dispose();
			if (MarshalAs != null)
				foreach (BaseEntity aRs in MarshalAs)
				{
					if (aRs != null) aRs.Dispose();
				}
			if (CronEx != null) CronEx.Dispose();
			if (LowerBound != null) LowerBound.Dispose();
			
			if (IsNoMangle)
				for (int i = 0; i < Deselect.IndexValue; i++)
				{
					BsonBinaryType aSr = Deselect[i];
					// Without a collection, children are disposed outright, ignoring their
					// counters; with one, GetArgArray honours each child's counter.
					if (Downloadurl == null)
						aSr.IsActive(null, true);
					else
						aSr.GetArgArray(Downloadurl);
				}

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Sums over children of the parent's OtherCount node that have StateMachine set and start
		/// left of MapPath. Each adds (Intersection − 1, floored at 0) × its column count; for
		/// example, Intersection 3 over 2 columns adds 4.
		/// </summary>
		internal int BetterFunction(int MapPath)
		{
			if (IsEmptyChanged == null) return 0;
			if (IsEmptyChanged.OtherCount == null) return 0;
			int Result = 0;
			GeneralItem aC = IsEmptyChanged.OtherCount.Deselect;
			for (int i = 0; i < aC.IndexValue; i++)
			{
				if (aC[i].StateMachine && aC[i].NewEventStatus < MapPath)
				{
					int aLvl = aC[i].Intersection;
					if (aLvl > 0) aLvl--;
					Result += aLvl * aC[i].Devices.ColCount;
				}
			}
			return Result;
		}

		/// <summary>
		/// Same sum as BetterFunction, but over this node's own children.
		/// </summary>
		internal int Recalculate(int AuthorityUrl)
		{
			int Result = 0;
			for (int i = 0; i < Deselect.IndexValue; i++)
			{
				if (Deselect[i].StateMachine && Deselect[i].NewEventStatus < AuthorityUrl)
				{
					int aLvl = Deselect[i].Intersection;
					if (aLvl > 0) aLvl--;
					Result += aLvl * Deselect[i].Devices.ColCount;
				}
			}
			return Result;
		}

		/// <summary>
		/// Sums Intersection, without the decrement, over the parent's OtherCount children that
		/// have StateMachine set and start above CaretOffset.
		/// </summary>
		internal int ElemMatch(int CaretOffset)
		{
			if (IsEmptyChanged == null) return 0;
			if (IsEmptyChanged.OtherCount == null) return 0;
			int Result = 0;
			GeneralItem aC = IsEmptyChanged.OtherCount.Deselect;
			for (int i = 0; i < aC.IndexValue; i++) 
			{
				if (aC[i].StateMachine && aC[i].BaseDeleteTask < CaretOffset)
				{
					Result += aC[i].Intersection;
				}
			}
			return Result;
		}

		/// <summary>
		/// Depth-first search that stops at the first node in this subtree with OtherCount set.
		/// </summary>
		internal bool Announce()
		{
			if (OtherCount != null) return true;
			for (int i = 0; i < Deselect.IndexValue; i++)
			{
				if (Deselect[i].Announce()) return true;
			}
			return false;
		}

		internal bool ThisIsHome()
		{
			// True only if every node on the chain from this one up that has a data source is at
			// position 0; nodes without a source are skipped.
			for (BsonBinaryType aRaw = this; aRaw != null; aRaw = aRaw.IsEmptyChanged)
			{
				if (aRaw.DefaultModel != null && aRaw.DefaultModel.OtherMethods != 0) return false;
			}

			return true;
		}

		internal bool GetInnermost()
		{
			for (BsonBinaryType aRaw = this; aRaw != null; aRaw = aRaw.IsEmptyChanged)
			{
				// True only if every sourced node on the chain sits on its last row; for example,
				// 4 rows requires position 3.
				if (aRaw.DefaultModel != null && aRaw.DefaultModel.OtherMethods != aRaw.MultipleEntry - 1) return false;
			}

			return true;
		}
	}
}
