/*
 * Models a node in a tree of cell ranges, each optionally bound to a FileUtil data source, with a
 * parent, a root and a ReadCacheStats list of children. Row and column inserts add to the node's
 * counters and, through AddPageTo and AddPageToDataSourceCountChange, to Forwarder objects created
 * on first use in the parent. ProcessPageSize and AddImages walk the children recursively, and
 * FreeResult and CreateText dispose data, shortcuts and cell cache down the tree.
 * ReadCacheStats.Sort orders children with CompareTo.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CookieValue: IComparable, SentinelType
	{
		private FileUtil _DataManager;
		internal int _SpotID;
		[RealInput]
		private CookieValue _AssemblyQualifiedName;
		[RealInput]
		private CookieValue _Alias;
		private ReadCacheStats _Symbols;
		private TXlsCellRange _Bounds;
		private TXlsCellRange _OriginalBounds;
		private NanoContainer _ServerType;
		private string _DataMemberName;
		private string _AnalysisPath;
		private bool _AutomaticallyDeleteServer;
		internal CaseExpr[] _Shortcuts;
		internal NullExpression _Data;
		internal bool _ContainsDeclaration;
		internal int _OpCodeShortcutMacro;
		internal int _OpCodeShortcutShift;
		internal int _OpCodeShortcutMacroAlt;
		internal int _OpCodeShortcutShiftAlt;
		internal Forwarder _Forwarder;
		internal Forwarder _CurrentForwarder;
		internal bool _MknowPath;
		internal int _OpCodeShortcutAlt;
		internal bool _AllowPropertyCreate;
		internal CookieValue _AutoPluginAssemblyFilenameReference;
		internal bool _IsList;
		internal int _OpCodeShortcut;

		/// <summary>
		/// Adds itself to FOwnerList when one is given; the range is cloned twice, so widening
		/// _Bounds here leaves OriginalBounds and the caller's range as given.
		/// </summary>
		internal CookieValue(Constructor FOwnerList, FileUtil AValue,
			CookieValue AParent, CookieValue ARootParent, TXlsCellRange AboveCopy, string ABelowItem, NanoContainer AType,
			bool AReadOnly, string AThisItem, bool ACalendarList)
		{
            if (FOwnerList != null)
            {
                FOwnerList.Add(this);
            }
			_DataManager = AValue;
			_AssemblyQualifiedName = AParent;
			_Alias = ARootParent;
			_Symbols = new ReadCacheStats();
			_ServerType = AType;
			_DataMemberName = ABelowItem;
			_AnalysisPath = AThisItem;
			_AutomaticallyDeleteServer = AReadOnly;
			if (AboveCopy != null)
			{
				_Bounds = (TXlsCellRange)AboveCopy.Clone();
				_OriginalBounds = (TXlsCellRange)AboveCopy.Clone();
				// For these lists, UNCHECKED and ORDERBY ranges grow to every row and
				// EditorOptions and CONTENT ranges grow to every column.
				if (ACalendarList)
				{
					if ((_ServerType == NanoContainer.UNCHECKED || _ServerType == NanoContainer.ORDERBY))
					{
						_Bounds.Top = 1;
						_Bounds.Bottom = FlxConsts.Max_Rows + 1;
					}
					if ((_ServerType == NanoContainer.EditorOptions) || (_ServerType == NanoContainer.CONTENT))
					{
						_Bounds.Left = 1;
						_Bounds.Right = FlxConsts.Max_Columns + 1;
					}
				}
			}
			else
			{
				// Without a range, Iteration, OutputProp, IsNotNull, ShowMinimized and CompareTo
				// dereference null, as does Forwarder setup in a child, so such nodes must not
				// reach them.
				_OriginalBounds = null;
				_Bounds = null;
			}
		}

		internal CookieValue(Constructor FOwnerList, FileUtil AValue,
			CookieValue AParent, TXlsCellRange AboveCopy, string ABelowItem, NanoContainer AType,
			bool AReadOnly, string AThisItem, bool ACalendarList)
			: this(FOwnerList, AValue, AParent, AParent, AboveCopy, ABelowItem, AType, AReadOnly, AThisItem, ACalendarList)
		{
		}

		internal FileUtil DataManager
		{
			get
			{
				return _DataManager;
			}
			set
			{
				_DataManager = value;
			}
		}

		internal int RecordCount
		{
			get
			{
                // A range without data is output as a single record.
                if (DataManager == null) return 1;
				return DataManager.Member1;
			}
		}

		internal int NormalCount
		{
			get
			{
				// Clamped to at least 1: 5 records with _OpCodeShortcutAlt 7 gives -2, returned as
				// 1.
				int result = RecordCount - _OpCodeShortcutAlt;
				if (result < 1) result = 1;
				return result;
			}
		}

		/// <summary>
		/// Matches ranges by StatsPeriodSec against BytesReceived.InputBus and sets Implements from
		/// the matching range's data; a match must have a DataManager, and with several matches the
		/// last one wins.
		/// </summary>
		internal void SubscribeToObjectProperty(CookieValue[] ADataRanges)
		{
			if (DataManager != null && DataManager.BytesReceived != null)
			{
				TcpAuthRequest TempReportPassword = DataManager.BytesReceived;
				for (int i = 0; i < ADataRanges.Length; i++)
				{
					if (ADataRanges[i] != null && TempReportPassword.InputBus == ADataRanges[i].StatsPeriodSec)
					{
						TempReportPassword.Implements = ExtensionBase.IsAlive(ADataRanges[i].DataManager.TestRgb(), TempReportPassword.LastPartition);
					}
				}
			}
		}

		/// <summary>
		/// Adds the row count to _OpCodeShortcutMacro and records it on the parent's _Forwarder.
		/// That forwarder is created on first use at the parent's left column plus
		/// AToPageContentChange, and later calls keep that first origin.
		/// </summary>
		internal void AddPageTo(int AToDataSourceContentCountVariation, int ANextChunkSize, int OpCode, int AToPageContentChange)
		{
			_OpCodeShortcutMacro += AToDataSourceContentCountVariation;
			if (Parent != null)
			{
				if (Parent._Forwarder == null)
				{
					Parent._Forwarder = new Forwarder(Parent.Bounds.Left + AToPageContentChange);
				}
				Parent._Forwarder.HasDefinedType(ANextChunkSize, OpCode, AToDataSourceContentCountVariation);
			}
		}


		/// <summary>
		/// Column counterpart of AddPageTo: it updates _OpCodeShortcutShift and the parent's
		/// _CurrentForwarder, whose origin is the parent's top row plus AToPageContentChange;
		/// FakeEngine passes -1 for a deleted column.
		/// </summary>
		internal void AddPageToDataSourceCountChange(int ResultToDataSourceContentCountToDataSourceContentCountVariation,
			int ANextChunkSize, int OpCode, int AToPageContentChange)
		{
			_OpCodeShortcutShift += ResultToDataSourceContentCountToDataSourceContentCountVariation;
			if (Parent != null)
			{
				if (Parent._CurrentForwarder == null)
				{
					Parent._CurrentForwarder = new Forwarder(Parent.Bounds.Top + AToPageContentChange);
				}
				Parent._CurrentForwarder.HasDefinedType(ANextChunkSize, OpCode, ResultToDataSourceContentCountToDataSourceContentCountVariation);
			}
		}


		/// <summary>
		/// Mix stops at this node. RoundtripKind becomes RefName for the children, so only this
		/// level sees it, and other values pass down unchanged.
		/// </summary>
		internal void ProcessPageSize(ShellService AResumeHint)
		{
			if (DataManager != null) DataManager.QueryCommits();
			if (AResumeHint == ShellService.Mix) return;
			ShellService NewMix = AResumeHint;
			if (AResumeHint == ShellService.RoundtripKind) NewMix = ShellService.RefName;
			for (int i = 0; i < _Symbols.Count; i++)
			{
				FileUtil FileUtil = _Symbols[i].DataManager;
				if (FileUtil != null) FileUtil.ForbiddenIfNot();
				_Symbols[i].ProcessPageSize(NewMix);
			}
		}

		/// <summary>
		/// Nothing happens without a data manager, and children are walked with ProcessPageSize, so
		/// SetIDList runs on this node only.
		/// </summary>
		internal void AddImages(ShellService AResumeHint)
		{
			if (DataManager == null) return;
			DataManager.SetIDList();
			if (AResumeHint == ShellService.Mix) return;
			ShellService NewMix = AResumeHint;
			if (AResumeHint == ShellService.RoundtripKind) NewMix = ShellService.RefName;
			for (int i = 0; i < _Symbols.Count; i++)
			{
				FileUtil ChildData = _Symbols[i].DataManager;
				if (ChildData != null) ChildData.ForbiddenIfNot();
				_Symbols[i].ProcessPageSize(NewMix);
			}
		}

		internal bool ProcessObject()
		{
			if (DataManager == null) return true;
			return DataManager.RepeatTest1();
		}

		internal void CheckMarginSize(bool AValue)
		{
			_ContainsDeclaration = AValue;
			if (_Symbols != null)
			{
				for (int i = _Symbols.Count - 1; i >= 0; i--)
				{
					_Symbols[i].CheckMarginSize(AValue);
				}
			}
		}

		internal TXlsCellRange Bounds
		{
			get
			{
				return _Bounds;
			}
		}

		internal TXlsCellRange OriginalBounds
		{
			get
			{
				return _OriginalBounds;
			}
		}

		internal CookieValue Parent
		{
			get
			{
				return _AssemblyQualifiedName;
			}
			set
			{
				_AssemblyQualifiedName = value;
			}
		}

		internal CookieValue RootParent
		{
			get
			{
				return _Alias;
			}
			set
			{
				_Alias = value;
			}
		}

		internal ReadCacheStats Child
		{
			get
			{
				return _Symbols;
			}
		}

		internal NanoContainer SourceType
		{
			get
			{
				return _ServerType;
			}
			set
			{
				_ServerType = value;
			}
		}

		internal bool OtherHasRef
		{
			get
			{
				return _AutomaticallyDeleteServer;
			}
		}

		public string StatsPeriodSec
		{
			get
			{
				return _AnalysisPath;
			}
			set
			{
				_AnalysisPath = value;
			}
		}

		public string IsMandatory
		{
			get
			{
				return _DataMemberName;
			}
			set
			{
				_DataMemberName = value;
			}
		}

		#region IComparable Members
		/// <summary>
		/// Orders by current bounds and breaks ties with OriginalBounds; obj must be a CookieValue
		/// with bounds.
		/// </summary>
		public int CompareTo(object obj)
		{
			TXlsCellRange r1 = ((CookieValue)obj).Bounds;
			int result = CompareRanges(_Bounds, r1);
			if (result != 0) return result;

			TXlsCellRange or1 = ((CookieValue)obj).OriginalBounds;
			return CompareRanges(_OriginalBounds, or1);
		}

		/// <summary>
		/// Ascending by left then top, but descending by right then bottom, so of two ranges
		/// starting at the same cell the larger sorts first: right 5, bottom 5 comes before right
		/// 3, bottom 3.
		/// </summary>
		private static int CompareRanges(TXlsCellRange r1, TXlsCellRange r2)
		{
			if (r1.Left < r2.Left) return -1;
			if (r1.Left > r2.Left) return 1;

			if (r1.Top < r2.Top) return -1;
			if (r1.Top > r2.Top) return 1;

			if (r1.Right > r2.Right) return -1;
			if (r1.Right < r2.Right) return 1;

			if (r1.Bottom > r2.Bottom) return -1;
			if (r1.Bottom < r2.Bottom) return 1;

			return 0;
		}
		#endregion

		public int Iteration
		{
			get 
			{
				return _Bounds.Top;
			}
		}

		public int OutputProp
		{
			get
			{
				return _Bounds.Left;
			}
		}

		public int IsNotNull
		{
			get 
			{
				return _Bounds.Bottom;
			}
		}

		public int ShowMinimized
		{
			get 
			{
				return _Bounds.Right;
			}
		}

		/// <summary>
		/// _SpotID acts as a use count: with a value of 2 the first two calls only decrement it,
		/// and the third removes the node from AOwnerList and disposes it with its children.
		/// </summary>
		public void FreeResult(Constructor AOwnerList)
		{
			if (_SpotID > 0) 
			{
				_SpotID--;
				return;
			}

			if (AOwnerList != null && AOwnerList.Contains(this)) AOwnerList.Remove(this);
			CreateText(AOwnerList, true);
		}

		/// <summary>
		/// Releases this node's own resources but leaves children and any owner list untouched.
		/// </summary>
		public void TestBsonArray()
		{
			CreateText(null, false);
		}
       
		/// <summary>
		/// With an outer list each child goes through FreeResult, so its own count and list removal
		/// apply; without one, children are disposed directly whatever their count.
		/// </summary>
		private void CreateText(Constructor AFromOuterList, bool Dispose)
		{
			if (_DataManager != null) _DataManager.Dispose();
			if (_Shortcuts != null) 
				foreach (CaseExpr Sc in _Shortcuts) if (Sc != null) Sc.Dispose();

			if (_Data != null) _Data.Dispose();

			if (Dispose)
			{
				for (int i = 0; i < _Symbols.Count; i++)
				{
					CookieValue CaseEntry = _Symbols[i];
					if (AFromOuterList == null) CaseEntry.CreateText(null, true);
					else CaseEntry.FreeResult(AFromOuterList);
				}
			}

			GC.SuppressFinalize(this);
		}

		#region Protection
		/// <summary>
		/// Sums the extra columns of ranges with _IsList left of AProtectionDataLevel among the
		/// children of the parent's linked range: copies minus one times width, e.g. 3 copies of a
		/// 2-column range give 4, and 0 stays 0.
		/// </summary>
		internal int SearchLastData(int AProtectionDataLevel)
		{
			if (Parent == null) return 0;
            if (Parent._AutoPluginAssemblyFilenameReference == null) return 0;

			int Result = 0;
			ReadCacheStats ChildRanges = Parent._AutoPluginAssemblyFilenameReference.Child;
			for (int i = 0; i < ChildRanges.Count; i++)
			{
				if (ChildRanges[i]._IsList && ChildRanges[i].OutputProp < AProtectionDataLevel)
				{
					int CopyCount = ChildRanges[i]._OpCodeShortcut;
					if (CopyCount > 0) CopyCount--;
					Result += CopyCount * ChildRanges[i].Bounds.ColCount;
				}
			}
			return Result;
		}

		/// <summary>
		/// Same sum as SearchLastData, taken over this node's own children.
		/// </summary>
		internal int IsCookieValid(int AValidCookieLevel)
		{
			int Result = 0;

			for (int i = 0; i < _Symbols.Count; i++)
			{
				if (_Symbols[i]._IsList && _Symbols[i].OutputProp < AValidCookieLevel)
				{
					int CopyCount = _Symbols[i]._OpCodeShortcut;
					if (CopyCount > 0)  CopyCount--;
					Result += CopyCount * _Symbols[i].Bounds.ColCount;
				}
			}
			return Result;
		}


		/// <summary>
		/// Counts raw copies of _IsList ranges above ANoCopyLevel, without the minus one or the
		/// size factor.
		/// </summary>
		internal int UpdateCopyRegion(int ANoCopyLevel)
		{
            if (Parent == null) return 0;
            if (Parent._AutoPluginAssemblyFilenameReference == null) return 0;

			int Result = 0;
			ReadCacheStats ChildRanges = Parent._AutoPluginAssemblyFilenameReference.Child;
			for (int i = 0; i < ChildRanges.Count; i++)
			{
				if (ChildRanges[i]._IsList && ChildRanges[i].Iteration < ANoCopyLevel)
				{
					Result += ChildRanges[i]._OpCodeShortcut; 
				}
			}
			return Result;
		}

		/// <summary>
		/// True when this node or any descendant has a linked range set.
		/// </summary>
		internal bool NeedTransform
		{
			get 
			{
				if (_AutoPluginAssemblyFilenameReference != null) return true;
				for (int i = 0; i < Child.Count; i++)
				{
					if (_Symbols[i].NeedTransform) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// True only when every data manager from here up to the root has ViewData 0; nodes without
		/// data are skipped.
		/// </summary>
		internal bool OkToMove()
		{
			for (CookieValue AddElement = this; AddElement != null; AddElement = AddElement.Parent)
			{
				if (AddElement.DataManager != null && AddElement.DataManager.ViewData != 0) return false;
			}
			return true;
		}

		/// <summary>
		/// Same walk, but each data manager's ViewData must equal its RecordCount minus one.
		/// </summary>
		internal bool TransformState()
		{
			for (CookieValue AddElement = this; AddElement != null; AddElement = AddElement.Parent)
			{
				if (AddElement.DataManager != null && AddElement.DataManager.ViewData != AddElement.RecordCount - 1) return false;
			}
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Child list of a CookieValue: Sort relies on CookieValue.CompareTo, AddParent appends at the
	/// end, and AddAtPos inserts at an index.
	/// </summary>
	internal class ReadCacheStats
	{
		internal static readonly Validate Global = new Validate();
		protected List<CookieValue> sortedDictionary;


        internal ReadCacheStats()
		{
			sortedDictionary = new List<CookieValue>();
		}

		internal void AddParent(CookieValue AChild)
		{
			sortedDictionary.Add(AChild);
		}


		internal void AddAtPos(int APos, CookieValue AChildRange)
		{
			sortedDictionary.Insert(APos, AChildRange);
		}

		internal CookieValue this[int Index]
		{
			get
			{
				return sortedDictionary[Index];
			}
			set
			{
				sortedDictionary[Index] =  value;
			}
		}

		internal int Count 
		{
			get 
			{
				return sortedDictionary.Count;
			}
		}

		internal void RemoveAt(int AParent)
		{
			sortedDictionary.RemoveAt(AParent);
		}

		internal void Sort()
		{
			sortedDictionary.Sort();
		}
	}

}
