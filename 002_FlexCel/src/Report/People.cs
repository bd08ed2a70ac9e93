/*
 * A node in the tree of report bands. Each node holds an optional dataset cursor, its parent
 * (CurrentLayer), its children (IsOneInteger) and two copies of its cell range. The constructor
 * registers the node in a LeafCmplx64 set; TestClose uses TypeArguments as a count of extra
 * references before disposing the node and, through the set, its subtree. The navigation methods
 * act on the node's dataset and re-sync child datasets to their masters recursively. Other members
 * sort bands by range, sum sizes of flagged sibling bands, and test whether every dataset up the
 * chain is at its first or last row.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
	internal class People:System.IComparable, FlexCel.Core.OrderStatusDto
	{
		/// <summary>
		/// Dataset cursor for this band, or null when the band has no data; DoDispose disposes it.
		/// </summary>
		private LinqToMongo NestingLevel;

		/// <summary>
		/// Extra references to this node. Each TestClose call consumes one and returns, and only a
		/// call at zero disposes.
		/// </summary>
		internal int TypeArguments;
		
		//parent
		[MessageSender]
		private People SwitchProxy;
		//CurrentList
		[MessageSender]
		private People ValidData;

		//children
		private DisabledOption StatusIcon;

		/// <summary>
		/// Range used for sorting and for SortDirection's edges; it may be widened in the
		/// constructor. ChunkFooter keeps the range as given and breaks sorting ties.
		/// </summary>
		private TXlsCellRange InternalIpCmd;
		private TXlsCellRange ChunkFooter;
		private Authorize ProtocolOn;

		private string GetCount;
		private string PlusMe;
		private bool TypeForwarder;
		
		internal ClassOverrides[] SyncLock;
		internal IsMatch SubSteps;
		internal bool NodeTotalCount;

		internal int TheValues;
		internal int Writing;
		internal int WExtra;
		internal int UselessOption1;
		internal MyEndpoints ReadOps;
		internal MyEndpoints RefCount;
		
		internal bool Chunk0;
		internal int RequestMethod;
		internal bool CurrentScope;
		internal People TargetNames;
		internal bool EndNode;
		internal int LerpAlphas;

		internal People(LeafCmplx64 IntRange, LinqToMongo AddComments, People FullyTrusted, People JoinConditions, TXlsCellRange ValueOne, string ThisName, Authorize MinCount, Boolean SomeString, string IsForwarder, Boolean ServicePath)
		{
			// The node joins the set before anything else; TestClose removes it from the set when
			// it is disposed.
			if (IntRange != null) IntRange.Add(this);

			NestingLevel = AddComments;
			SwitchProxy = FullyTrusted;
			ValidData = JoinConditions;
			StatusIcon = new DisabledOption();
			ProtocolOn = MinCount;
			GetCount = ThisName;
			PlusMe = IsForwarder;
			TypeForwarder = SomeString;
			
			if (ValueOne != null)
			{
				InternalIpCmd = (TXlsCellRange)ValueOne.Clone();
				ChunkFooter = (TXlsCellRange)ValueOne.Clone();
				// When the last flag is set, only the sorting range is widened. CheckedFunc and
				// Token bands span rows 1 to Max_Rows+1, and AsyncState and Canned bands span
				// columns 1 to Max_Columns+1.
				if (ServicePath)
				{
					if (KeysPerIndex == Authorize.CheckedFunc || KeysPerIndex == Authorize.Token)
					{
						InternalIpCmd.Top = 1;
						InternalIpCmd.Bottom = FlxConsts.Max_Rows + 1;
					}

					if (KeysPerIndex == Authorize.AsyncState || KeysPerIndex == Authorize.Canned)
					{
						InternalIpCmd.Left = 1;
						InternalIpCmd.Right = FlxConsts.Max_Columns + 1;
					}
				}
			}
			else
			{
				ChunkFooter = null;
				InternalIpCmd = null;
			}
		}

		/// <summary>
		/// Uses the same node as both parent (CurrentLayer) and LockHandler.
		/// </summary>
		internal People(LeafCmplx64 RefreshToken, LinqToMongo Drawable, People TabSize, TXlsCellRange Addresses, string MessageBuilder, Authorize Amount, Boolean Geometries, string RequestedScope, Boolean CanonicalID):this(RefreshToken, Drawable, TabSize, TabSize, Addresses,MessageBuilder, Amount,Geometries, RequestedScope, CanonicalID)
		{

		}

		internal LinqToMongo OptionIndex {get {return NestingLevel;} set {NestingLevel = value;}}

		internal int OrderDetails
		{
			get
			{
				if (OptionIndex == null) return 1; //a detail without dataset is still one item.
				else return OptionIndex.ElementType;
			}
		}

		internal int String3
		{
			get
			{
				// Rows left after RequestMethod, never below 1. For example, 5 rows with
				// RequestMethod 7 give -2, which becomes 1.
				int Rest = OrderDetails - RequestMethod;
				if (Rest < 1) Rest = 1;
				return Rest;
			}
		}

		//For master-detail links.
		internal void CanBeReference(People[] Boolean2)
		{
			// For each non-null node whose PrecedingQuery equals this dataset's DropData, sets
			// Catalog from that node's filtered row count. A later match overwrites an earlier
			// one.
			if (OptionIndex != null && OptionIndex.EncryptedKey != null)
			{
				BreakOrigin Dread = OptionIndex.EncryptedKey; //Member datasets should be BreakOrigin.
				
				for (int A = 0; A < Boolean2.Length; A++)
				{
					if (Boolean2[A] == null) continue;
					
					if (Dread.DropData == Boolean2[A].PrecedingQuery)
					{
						Dread.Catalog = NativeType.DisposeScript(Boolean2[A].OptionIndex.TestCStringId(), Dread.DbPathEnv);
					}
				}
			}
		}

		/// <summary>
		/// Adds to this node's total and records the entry in the parent's ReadOps. ReadOps is
		/// created on first use, with base parent Left + Prepend. SetLabel does the same with
		/// Writing, RefCount and parent Top.
		/// </summary>
		internal void ApplyModifiers(int ValueAsInt, int Value1, int InvalidSlug, int Prepend)
		{
			TheValues += ValueAsInt;
			if (CurrentLayer != null)
			{
				if (CurrentLayer.ReadOps == null) CurrentLayer.ReadOps = new MyEndpoints(CurrentLayer.SortDirection.Left + Prepend);
				CurrentLayer.ReadOps.TryGetValue(Value1, InvalidSlug, ValueAsInt);
			}
		}

		internal void SetLabel(int AccessTokenUrl, int MinVersion, int ImportFromFile, int MapPathsToWeb)
		{
			Writing += AccessTokenUrl;
			if (CurrentLayer != null)
			{
				if (CurrentLayer.RefCount == null) CurrentLayer.RefCount = new MyEndpoints(CurrentLayer.SortDirection.Top + MapPathsToWeb);
				CurrentLayer.RefCount.TryGetValue(MinVersion, ImportFromFile, AccessTokenUrl);
			}
		}

		/// <summary>
		/// Calls TwoProperties on this node's dataset, then, unless the token is Null, re-syncs
		/// each child's dataset to its master and recurses. RouteTries is passed to children as
		/// MethodPtr.
		/// </summary>
		internal void OrdinalTest(TokenElement OnlyInB)
		{
			if (OptionIndex != null) OptionIndex.TwoProperties();
			if (OnlyInB == TokenElement.Null) return;

			TokenElement Place = OnlyInB;
			if (OnlyInB == TokenElement.RouteTries) Place = TokenElement.MethodPtr;
			for (int i = 0; i < IsOneInteger.HasOutput; i++)
			{
				LinqToMongo Pessimistic = IsOneInteger[i].OptionIndex;
				if (Pessimistic != null) Pessimistic.Test1Handler();
				IsOneInteger[i].OrdinalTest(Place);
			}
		}

		/// <summary>
		/// Like OrdinalTest, but it calls ReadElem and stops at once when this band has no dataset,
		/// so its children are left untouched then.
		/// </summary>
		internal void CreateType(TokenElement MessageType)
		{
			if (OptionIndex == null) return;
			OptionIndex.ReadElem();
			if (MessageType == TokenElement.Null) return;

			TokenElement Place = MessageType;
			if (MessageType == TokenElement.RouteTries) Place = TokenElement.MethodPtr;
			for (int i = 0; i < IsOneInteger.HasOutput; i++)
			{
				LinqToMongo Pessimistic = IsOneInteger[i].OptionIndex;
				if (Pessimistic != null) Pessimistic.Test1Handler();
				IsOneInteger[i].OrdinalTest(Place);
			}
		}

		/// <summary>
		/// A band without a dataset counts as being at its end.
		/// </summary>
		internal bool MembersBuiltin()
		{
			if (OptionIndex == null) return true;
			return OptionIndex.CreateClassMap();
		}

		/// <summary>
		/// Sets the flag on the whole subtree, visiting children from last to first.
		/// </summary>
		internal void BadInput(bool DaysExcluded)
		{
			NodeTotalCount = DaysExcluded;
			if (IsOneInteger != null)
			{
				for (int i = IsOneInteger.HasOutput - 1; i >= 0; i--)
					IsOneInteger[i].BadInput(DaysExcluded);
			}
		}

		internal TXlsCellRange SortDirection
		{
			get
			{
				return InternalIpCmd;
			}		
		}

		internal TXlsCellRange RankCode { get { return ChunkFooter; } }

		internal People CurrentLayer { get { return SwitchProxy; } set { SwitchProxy = value; } }

		internal People LockHandler { get { return ValidData; } set { ValidData = value; } }

		internal DisabledOption IsOneInteger { get { return StatusIcon; } }
	
		internal Authorize KeysPerIndex { get { return ProtocolOn; } set { ProtocolOn = value; } }

		internal bool JumpList { get { return TypeForwarder; } }
	
		#region IComparable implementation

		/// <summary>
		/// Sorts by Left, then Top, both ascending, then by Right and Bottom descending, so an
		/// enclosing range comes before a range it contains at the same corner. For example, A1:C5
		/// precedes A1:B5 because Right 3 &gt; 2. RankCode ranges break ties.
		/// </summary>
		public int CompareTo(object ColorOutLow)
		{
			TXlsCellRange View = ((People)ColorOutLow).SortDirection;
			int MergeAll =  MarkAsInvalid(InternalIpCmd, View);
			if (MergeAll != 0) return MergeAll;

			TXlsCellRange CanonicalID = ((People)ColorOutLow).RankCode;
			return MarkAsInvalid(ChunkFooter, CanonicalID);
		}
		#endregion

		static int MarkAsInvalid(TXlsCellRange QueueId, TXlsCellRange PathAndQuery)
		{
			if (QueueId.Left < PathAndQuery.Left) return -1;
			if (QueueId.Left > PathAndQuery.Left) return 1;
			if (QueueId.Top < PathAndQuery.Top) return -1;
			if (QueueId.Top > PathAndQuery.Top) return 1;
			if (QueueId.Right > PathAndQuery.Right) return -1;
			if (QueueId.Right < PathAndQuery.Right) return 1;
			if (QueueId.Bottom > PathAndQuery.Bottom) return -1;
			if (QueueId.Bottom < PathAndQuery.Bottom) return 1;
			return 0;
		}

		public String PrecedingQuery
		{
			get { return PlusMe;}
			set { PlusMe = value; }
		}

		public String AllFolders
		{
			get { return GetCount; }
			set { GetCount = value; }
		}

		public int FloatProperty { get { return SortDirection.Top; } }
		public int PaidDate { get { return SortDirection.Left; } }
		public int TextSnapshot { get { return SortDirection.Bottom; } }
		public int EllipseOffset { get { return SortDirection.Right; } }

		#region Dispose
		/// <summary>
		/// With pending references, only decrements the count. Otherwise it leaves the set and
		/// disposes itself and its children, and each child goes through TestClose in turn.
		/// </summary>
		public void TestClose(LeafCmplx64 ImageUrl)
		{
			if (TypeArguments > 0)
			{
				TypeArguments--;
				return;
			}
			if (ImageUrl != null && ImageUrl.Contains(this)) ImageUrl.Remove(this);
			DoDispose(ImageUrl, true);
		}

		/// <summary>
		/// Disposes this node's own resources only; the children are not touched.
		/// </summary>
		public void SetOffset()
		{
			DoDispose(null, false);
		}

		/// <summary>
		/// Disposes the dataset, each non-null ClassOverrides and SubSteps. When the flag is set it
		/// also handles the children: directly without a set, or through TestClose so their
		/// reference counts apply.
		/// </summary>
		void DoDispose(LeafCmplx64 SomeList, bool ExplainEndKey)
		{
			if (NestingLevel != null) NestingLevel.Dispose();
			
			if (SyncLock != null)
            {
                foreach (ClassOverrides c in SyncLock) if (c != null) c.Dispose();
            }

			if (SubSteps != null) SubSteps.Dispose();

			if (ExplainEndKey)
			{
				for (int i = 0; i < IsOneInteger.HasOutput; i++)
				{
					People A = IsOneInteger[i];
					if (SomeList == null) A.DoDispose(null, true);
					else A.TestClose(SomeList);
				}
			}

			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// Looks at the children of the parent's TargetNames band. Each child with EndNode set that
		/// starts left of the given column adds (LerpAlphas - 1, at least 0) times its column
		/// count. For example, LerpAlphas 3 over 4 columns adds 8. Without a parent or TargetNames
		/// the result is 0.
		/// </summary>
		internal int TestBsonSymbol(int HttpCache)
		{
			if (CurrentLayer == null) return 0;
			if (CurrentLayer.TargetNames == null) return 0;
			int Result = 0;

			DisabledOption Col = CurrentLayer.TargetNames.IsOneInteger;
			for (int i = 0; i < Col.HasOutput; i++)
			{
				if (Col[i].EndNode && Col[i].PaidDate < HttpCache)
				{
					int C = Col[i].LerpAlphas;
					if (C > 0) C--;
					Result += C * Col[i].SortDirection.ColCount;
				}
			}

			return	Result;
		}

        /// <summary>
        /// Same sum as TestBsonSymbol, taken over this node's own children.
        /// </summary>
        internal int TestNoLock(int AddNewLines)
        {
            int Result = 0;

            DisabledOption Col = IsOneInteger;
            for (int i = 0; i < Col.HasOutput; i++)
            {
                if (Col[i].EndNode && Col[i].PaidDate < AddNewLines)
                {
                    int C = Col[i].LerpAlphas;
                    if (C > 0) C--;
                    Result += C * Col[i].SortDirection.ColCount;
                }
            }

            return Result;
        }

		/// <summary>
		/// Counts by rows instead: each flagged child of the parent's TargetNames band starting
		/// above the given row adds its full LerpAlphas, with no reduction by one.
		/// </summary>
		internal int ModifyResponse(int NewImageHeight)
		{
			if (CurrentLayer == null) return 0;
			if (CurrentLayer.TargetNames == null) return 0;
			int Result = 0;

			DisabledOption Col = CurrentLayer.TargetNames.IsOneInteger;
			for (int i = 0; i < Col.HasOutput; i++)
			{
				if (Col[i].EndNode && Col[i].FloatProperty < NewImageHeight)
				{
					Result += Col[i].LerpAlphas;
				}
			}

			return	Result;
		}

		/// <summary>
		/// True if this node or any descendant has TargetNames set.
		/// </summary>
		internal bool NotACmd()
		{
			if (TargetNames != null) return true;

			for (int i = 0; i < IsOneInteger.HasOutput; i++)
			{
				if (IsOneInteger[i].NotACmd()) return true;
			}

			return false;
		}

		/// <summary>
		/// True when every dataset from this band up to the root is at position 0. Bands without a
		/// dataset are skipped.
		/// </summary>
		internal bool SetProperty()
		{
			People CurrRow = this;
			while (CurrRow!= null)
			{
				if (CurrRow.OptionIndex != null)
				{
					if (CurrRow.OptionIndex.NoOptimization != 0) return false;
				}
				CurrRow = CurrRow.CurrentLayer;
			}
			return true;
		}

		/// <summary>
		/// True when every dataset up the chain is at its last row (OrderDetails - 1). Bands
		/// without a dataset are skipped.
		/// </summary>
		internal bool GetPartition()
		{
			People CurrRow = this;
			while (CurrRow!= null)
			{
				if (CurrRow.OptionIndex != null)
				{
					if (CurrRow.OptionIndex.NoOptimization != CurrRow.OrderDetails - 1) return false;
				}
				CurrRow = CurrRow.CurrentLayer;
			}
			return true;
		}
	}
}
