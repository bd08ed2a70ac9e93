/*
 * Wraps one master dataset for a report band. The constructor walks the chain of enclosing
 * UpdateResult levels and collects master-detail links from declared relations and from the manual
 * relationships listed in SortLevels and DataSorts. It also records at most one split master whose
 * name matches this band. The finished links and split go into the state that CreateState builds,
 * and every later row move, read, count and aggregate goes through that state with the same Links
 * array.
 */
using System;
using System.Data;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ClassWithArray: IDisposable
	{
		private readonly VirtualDataTable CurrentDataSet;
		private VirtualDataTableState CurrentState;

		/// <summary>
		/// Fixed once the constructor ends; the same array goes to CreateState, FilteredRowCount
		/// and MoveMasterRecord, so all three filter by the same masters.
		/// </summary>
		private readonly TMasterDetailLink[] Links;
		internal TSplitLink SplitInfo;
		private readonly string Name;
		#region Interfaces

		public ClassWithArray(string InName, VirtualDataTable MasterDataSet, LeafQuad SortLevels, LeafQuad DataSorts, UpdateResult UpdateData, string FilterStr, RefCmp IdealTypes)
		{
			#region Create links Array

            SplitInfo = null;
			UpdateResult Dr = UpdateData;

			ReleasesSample TmpLinks = new ReleasesSample();

			// Follows ServiceBus outward level by level; a level without a JobStore adds nothing
			// but does not stop the walk.
			for (; Dr != null; Dr = Dr.ServiceBus)
			{
				if (Dr.JobStore != null)
				{
					TRelation rel = Dr.JobStore.CurrentDataSet.GetRelationWith (MasterDataSet);
					if (rel!=null) TmpLinks.CharTest1(Dr.JobStore.CurrentState, rel);

					// Only one enclosing level may split into this dataset, matched by name
					// ignoring case; a second match throws, naming both masters.
					if (Dr.JobStore.CurrentState is CielFixture split && string.Equals(split.ExceptionCode, InName, StringComparison.OrdinalIgnoreCase))
					{
						if (SplitInfo != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, InName, split.TableName, SplitInfo.ParentDataSource.TableName);
						SplitInfo = new TSplitLink(split, split.FileSuffix);
					}

					// Manual relationships are tried against every level, so one level can add
					// links from a relation and from both lists; ReleasesSample drops a child
					// field that is already linked.
					ReconnectTo(IdealTypes, MasterDataSet, SortLevels, Dr, TmpLinks);
					ReconnectTo(IdealTypes, MasterDataSet, DataSorts, Dr, TmpLinks);
				}
			}

			Links = TmpLinks.ToArray();

			#endregion

			CurrentDataSet = MasterDataSet;

			CurrentState = MasterDataSet.CreateState(FilterStr, Links, SplitInfo);
			CurrentState.ButtonReset = InName;

			this.Name = InName;
		}

		/// <summary>
		/// Each entry names a parent dataset (Object2) with fields CanonicalUrl and a child dataset
		/// (IsProtected) with fields DefaultIntent; unresolvable names throw. A link is added only
		/// when the child name matches this master or a dataset it was created from, and the parent
		/// name matches this level's dataset the same way.
		/// </summary>
		private static void ReconnectTo(RefCmp Navigator, VirtualDataTable CurrentDataSet, LeafQuad SortOrder, UpdateResult Root, ReleasesSample TmpLinks)
		{
			foreach (ScopeVariable FreshLink in SortOrder)
			{
				AccountStrings DsNameChain = Navigator.CreateComboBox(FreshLink.Object2);
				if (DsNameChain == null || DsNameChain.FunctionToken == null) 
					FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, FreshLink.Object2);
				
				AccountStrings LinkChain = Navigator.CreateComboBox(FreshLink.IsProtected);
				if (LinkChain == null || LinkChain.FunctionToken == null) 
					FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, FreshLink.IsProtected);

				if (AddToSetEach(LinkChain.FunctionToken, CurrentDataSet) && AddToSetEach(DsNameChain.FunctionToken, Root.JobStore.CurrentDataSet))
				{
					// Fields are first checked against the named datasets, where a missing column
					// throws; the lookups on the actual datasets below return null instead, and
					// the link is then skipped.
					RenderString(DsNameChain.FunctionToken, FreshLink.CanonicalUrl, true);
					RenderString(LinkChain.FunctionToken, FreshLink.DefaultIntent, true);

					int[] ChildCols = RenderString(CurrentDataSet, FreshLink.DefaultIntent, false);
					int[] ParentCols = RenderString(Root.JobStore.CurrentDataSet, FreshLink.CanonicalUrl, false);

					if (ChildCols != null && ParentCols != null)
						TmpLinks.CharTest1(Root.JobStore.CurrentState, new TRelation(Root.JobStore.CurrentDataSet, CurrentDataSet, ParentCols, ChildCols));
				}
			}
		}

		/// <summary>
		/// Maps each name to its column index in order; with ThrowException false, the first
		/// missing column makes the whole result null.
		/// </summary>
		private static int[] RenderString(VirtualDataTable EstimateDataSet, string[] FieldNames, bool ThrowException)
		{
			int[] Indexes = new int[FieldNames.Length];
			for (int i = 0; i < Indexes.Length; i++)
			{
				int Index = EstimateDataSet.GetColumn(FieldNames[i]);
				if (Index < 0) 
				{	
					if (ThrowException)
						FlxMessages.ThrowException(FlxErr.ErrColumNotFound, FieldNames[i], EstimateDataSet.TableName);
					else return null;
				}
				Indexes[i] = Index;
			}
			return Indexes;
		}

		/// <summary>
		/// True when Text has the table name of DestDataSet or of any dataset up its CreatedBy
		/// chain; e.g. if DestDataSet was created from a table named Orders, a Text named Orders
		/// matches one step up. A chain that ends without a match gives false.
		/// </summary>
		private static bool AddToSetEach(VirtualDataTable Text, VirtualDataTable DestDataSet)
		{
			if (DestDataSet == null) return Text == null;
			if (Text == null) return false;
			if (Text.TableName == DestDataSet.TableName) return true;

			return AddToSetEach(Text, DestDataSet.CreatedBy);
		}

		public int HomogenizeImpl(string FieldName)
		{
			int Index = CurrentDataSet.GetColumn(FieldName);
			if (Index < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, FieldName, this.Name);
			return Index;
		}

		public int SetEndLocation(string FieldName)
		{
			return CurrentDataSet.GetColumn(FieldName);
		}

		
		public VirtualDataTable OnTextInput()
		{
			return CurrentDataSet;
		}

		public CultureInfo WebRootUrl
		{
			get
			{
				return CurrentDataSet.Locale;
			}
		}

		public AsExpression ExampleText
		{
			get
			{
				return CurrentDataSet as AsExpression;
			}

		}

		internal int NewCommand()
		{
			return CurrentState.FilteredRowCount(Links);
		}

		public void Insert()				{ CurrentState.MoveMasterRecord(Links, SplitInfo); }
		public int ReduceFunction			{ get	{ return CurrentState.RowCount; } }				
		public int RelyingParty				{ get	{ return CurrentState.Position; } }				
		public void SeqReturnsSelf()			{ CurrentState.Copy4b(); }					
		public void OnMouseUp()				{ CurrentState.IsEquals(); }				
		public bool GetCertificate()			{ return CurrentState.Eof(); }			

		/// <summary>
		/// Index -1 returns the row count even at end of data; otherwise reading at EOF throws, -2
		/// returns the position and other negatives throw.
		/// </summary>
		public object GetParentPanel(int Index)
		{ 
			if (Index == -1) return CurrentState.RowCount;

			if (GetCertificate()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (Index < 0)
			{
				if (Index == -2) return CurrentState.Position;
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			return CurrentState.GetValue(Index);
		}

		/// <summary>
		/// Column -1 returns the row count before any row check; then rows outside 0..RowCount-1
		/// throw and -2 returns the position. The current row is read through the cursor, any other
		/// row by explicit index.
		/// </summary>
		public object GetChunkBytes(int RowIndex, int ColIndex)
		{ 
			if (ColIndex == -1) return CurrentState.RowCount;
			if (RowIndex >= ReduceFunction) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (RowIndex < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			if (ColIndex < 0)
			{
				if (ColIndex == -2) return CurrentState.Position;
				FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColIndex);
			}
			if (RowIndex == CurrentState.Position)
				return CurrentState.GetValue(ColIndex);
			else 
				return CurrentState.GetValue(RowIndex, ColIndex);
		}

		
		public int ConnectionType
		{
			get
			{
				return CurrentDataSet.ColumnCount; 
			}
		}

		public int CallInGuard(int OwnerName)
		{
			return CurrentDataSet.FullDataSetColumnCount(OwnerName);
		}


		internal int ThenOutputIs(int OwnerName, int Index)
		{
			return CurrentDataSet.GetFullDataSetColumn(OwnerName, Index);
		}

		/// <summary>
		/// Accepts the bare full-dataset tags, which map to an empty name, or Name followed by a
		/// dot and a tag; the substring drops the dot and tag and trims, so only Name is looked up.
		/// Anything else throws.
		/// </summary>
		internal int ReadListRange(string DsName)
		{
			if (string.Equals(DsName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || string.Equals(DsName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return CurrentDataSet.GetFullDataSetMapId(string.Empty);

			if (DsName.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase))
				return CurrentDataSet.GetFullDataSetMapId(DsName.Substring(0, DsName.Length - 1 - ReportTag.StrFullDs.Length).Trim());

			if (DsName.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return CurrentDataSet.GetFullDataSetMapId(DsName.Substring(0, DsName.Length - 1 - ReportTag.StrFullDsCaptions.Length).Trim());

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}


		public string TestTwoInts(int Col)
		{
			return CurrentDataSet.GetColumnCaption(Col);
		}

		public string ExampleUrl { get { return Name; } }

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			if (CurrentState != null) CurrentState.Dispose();
			CurrentState = null;
			GC.SuppressFinalize(this);
		}

		#endregion

		internal VirtualDataTable TestOperator(string DataFieldName, VirtualDataTable OpDataSet)
		{
			return CurrentDataSet.GetDetail(DataFieldName, OpDataSet);
		}

		internal bool SetParameters(TAggregateType AggrType, int FieldIndex, out object ResultValue)
		{
			return CurrentState.TryAggregate(AggrType, FieldIndex, out ResultValue);
		}

		internal bool EmitMain()
		{
			return CurrentState.Eof();
		}
	}
}
