/*
 * One node in a tree of report ranges. Each node holds a working and an original cell range, an
 * optional CecilType source, a parent through ActualSize, a master through Callstack, and children
 * in ContentVisible. EqualKey and VerifyFileHash call into a node's source and move each child's
 * source to the current master record before recursing. PartialReset and GetRouteValues check
 * every source up the parent chain. CountColumnOffset and CountRowOffset sum contributions of
 * flagged children, and release runs down the tree subject to each node's Backward counter.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class SsaVariable: IComparable, LessWeb
    {
        /// <summary>
        /// Registers itself in variables when given. The range is cloned twice, so fRange can
        /// change without touching fOriginalRange or the caller's object. With expandToFull,
        /// IDENTIFIER and DwResetPeriod stretch fRange to rows 1 through Max_Rows+1, and IconMargin
        /// and QName stretch it to columns 1 through Max_Columns+1.
        /// </summary>
        internal SsaVariable(ColorFunction variables, CecilType dataSource, SsaVariable parent, SsaVariable master, TXlsCellRange range,
            string name, DisposeHandler kind, bool flag,	string dataSourceName, bool expandToFull)
        {
            if (variables != null) variables.Add(this);
            this.fDataSource = dataSource;
            this.fParent = parent;
            this.fMaster = master;
            this.fChildren = new MvxCoordinates();
            this.fKind = kind;
            this.fName = name;
            this.fDataSourceName = dataSourceName;
            this.fFlag = flag;
            if (range != null)
            {
              this.fRange = (TXlsCellRange)range.Clone();
              this.fOriginalRange = (TXlsCellRange)range.Clone();

              if (expandToFull)
              {
                  if (SourceColumn == DisposeHandler.IDENTIFIER || SourceColumn == DisposeHandler.DwResetPeriod)
                  {
                      fRange.Top = 1;
                      fRange.Bottom = FlxConsts.Max_Rows + 1;
                  }


                  if (SourceColumn == DisposeHandler.IconMargin || SourceColumn == DisposeHandler.QName)
                  {
                      fRange.Left = 1;
                      fRange.Right = FlxConsts.Max_Columns + 1;
                  }
              }
            }
            else
            {
              this.fOriginalRange = null;
              this.fRange = null;
            }

        }
        /// <summary>
        /// Same as the main constructor, with the parent also used as master.
        /// </summary>
        internal SsaVariable(ColorFunction variables, CecilType dataSource, SsaVariable parent, TXlsCellRange range, string name, DisposeHandler kind,
            bool flag, string dataSourceName, bool expandToFull)
            :this(variables, dataSource, parent, parent, range, name, kind, flag, dataSourceName, expandToFull)
        {}

        CecilType fDataSource;
        internal CecilType ExplainEndKey { get { return fDataSource; } set { fDataSource = value; } }

        /// <summary>
        /// Records to iterate: the source's RowCount, or 1 without a source.
        /// </summary>
        internal int SnapshotTime
        {
            get
            {
                return (ExplainEndKey == null ? 1 : ExplainEndKey.CreatedOnUtc);
            }
        }

        /// <summary>
        /// Never below 1: 5 rows with UserToken 2 give 3, while 1 row with UserToken 3 gives 1.
        /// </summary>
        internal int IsDefined
        {
            get
            {
                return Math.Max(SnapshotTime - UserToken, 1);
            }
        }

        /// <summary>
        /// Acts only when the source's table is a FlashTarget. Each non-null entry whose
        /// JsonConvert equals DivideInteger rebuilds IsCrossDomain from that entry's filtered row
        /// count, so the last match in the array wins.
        /// </summary>
        internal void ParseType(SsaVariable[] variables)
        {
            if (ExplainEndKey == null || ExplainEndKey.Param2 == null) return;
            FlashTarget target = ExplainEndKey.Param2;

            for (int i = 0; i < variables.Length; i++)
            {
                if (variables[i] != null && target.DivideInteger == variables[i].JsonConvert)
                    target.IsCrossDomain = ConferenceInfo.CreateTextView(variables[i].ExplainEndKey.GetImports(), target.Credentials);
            }
        }


        /// <summary>
        /// SigBlob is created on the first call at this range's Left plus offset; later calls reuse
        /// it and ignore offset.
        /// </summary>
        internal void Requires(int count, int start, int end, int offset)
        {
			if (SigBlob == null) SigBlob = new DiskIo(Streamable.Left + offset);
			SigBlob.CreatePipeline(start, end, count);
        }

        /// <summary>
        /// Adds count to SELECT and passes the column record to the parent's SigBlob; ReturnNode
        /// does the same for rows through FinallyScope and Upgrade.
        /// </summary>
        internal void GetStatistics(int count, int start, int end, int offset)
        {
            SELECT += count;
            if (ActualSize != null) ActualSize.Requires(count, start, end, offset);
        }

        /// <summary>
        /// Running totals increased by GetStatistics and ReturnNode.
        /// </summary>
        internal int SELECT;
        internal int FinallyScope;

        internal void CreateOutRec(int count, int start, int end, int offset)
        {
            if (Upgrade == null) Upgrade = new DiskIo(Streamable.Top + offset);
            Upgrade.CreatePipeline(start, end, count);
        }

        internal void ReturnNode(int count, int start, int end, int offset)
        {
            FinallyScope += count;
            if (ActualSize != null) ActualSize.CreateOutRec(count, start, end, offset);
        }

		/// <summary>
		/// Calls SyncBookmarks on this node's source and stops there for IDBasedLink. Otherwise
		/// each child's source is moved to the current master record before that child recurses,
		/// and TheLogs is passed down as Symwriter.
		/// </summary>
		internal void EqualKey(MD5Wrapper mode)
		{
			if (ExplainEndKey != null) ExplainEndKey.SyncBookmarks();
			if (mode == MD5Wrapper.IDBasedLink) return;
			
			MD5Wrapper childMode = mode;
			if (mode == MD5Wrapper.TheLogs) childMode = MD5Wrapper.Symwriter;//all variables must be computed

			for (int i = 0; i < ContentVisible.KeyUpdates; i++)
			{
				CecilType childSource = ContentVisible[i].ExplainEndKey;
				if (childSource != null) childSource.RShiftLong();
				ContentVisible[i].EqualKey(childMode);
			}
		}

		/// <summary>
		/// Does nothing without a source; otherwise it calls UrlEncode, then processes the children
		/// through EqualKey as above.
		/// </summary>
		internal void VerifyFileHash(MD5Wrapper mode)
		{
			if (ExplainEndKey == null) return;
			ExplainEndKey.UrlEncode();
			if (mode == MD5Wrapper.IDBasedLink) return;

			MD5Wrapper childMode = mode;
			if (mode == MD5Wrapper.TheLogs) childMode = MD5Wrapper.Symwriter;//all variables must be computed

			for (int i = 0; i < ContentVisible.KeyUpdates; i++)
			{
				CecilType childSource = ContentVisible[i].ExplainEndKey;
				if (childSource != null) childSource.RShiftLong();
				ContentVisible[i].EqualKey(childMode);
			}

		}

		/// <summary>
		/// True when there is nothing to read: no source, or its state is at EOF.
		/// </summary>
		internal bool AddAttributes()
		{
			return ExplainEndKey == null || ExplainEndKey.GetCookieToken();
		}

		/// <summary>
		/// Applies the flag to this node and every descendant.
		/// </summary>
		internal void SetSemantics(bool value)
		{
			ErrorDebugging = value;
			if (ContentVisible != null) for (int i = ContentVisible.KeyUpdates - 1; i >= 0; i--) ContentVisible[i].SetSemantics(value);
		}

        TXlsCellRange fRange;
        internal TXlsCellRange Streamable
        {
            get
            {
                return fRange;
            }
        }

        TXlsCellRange fOriginalRange;
        internal TXlsCellRange EvalContext
        {
            get
            {
                return fOriginalRange;
            }
        }

        [BlackBranch]
        SsaVariable fParent;
        internal SsaVariable ActualSize
        {
            get
            {
                return fParent;
            }
            set
            {
                fParent = value;
            }
        }

        [BlackBranch]
        SsaVariable fMaster;
        internal SsaVariable Callstack
        {
            get
            {
                return fMaster;
            }
            set
            {
                fMaster = value;
            }
        }

        MvxCoordinates fChildren;
        internal MvxCoordinates ContentVisible
        {
            get
            {
                return fChildren;
            }
        }

        DisposeHandler fKind;
        internal DisposeHandler SourceColumn
        {
            get
            {
                return fKind;
            }
            set
            {
                fKind = value;
            }
        }


        string fName;
        public string ExceptionInfo
        {
            get
            {
                return fName;
            }
            set
            {
                fName = value;
            }
        }

        string fDataSourceName;
        public string JsonConvert { get { return fDataSourceName; } set { fDataSourceName = value; } }

        bool fFlag;
        internal bool ColumnType { get { return fFlag; } }

        #region IComparable Members

        /// <summary>
        /// Compares working ranges first and falls back to the original ranges on a tie; the
        /// argument is cast straight to SsaVariable.
        /// </summary>
        public int CompareTo(object obj)
        {
            TXlsCellRange OtherRange = ((SsaVariable)obj).Streamable;
            int cmp = CompareRanges(fRange, OtherRange);
            if (cmp != 0) return cmp;

            TXlsCellRange OtherParentRange = ((SsaVariable)obj).EvalContext;
            return CompareRanges(fOriginalRange, OtherParentRange);
        }

        /// <summary>
        /// Left and Top ascend, then Right and Bottom descend, so of two ranges starting at one
        /// cell the larger comes first: A1:C3 sorts before A1:B2 because Right 3 &gt; 2 returns -1.
        /// </summary>
        private static int CompareRanges(TXlsCellRange range1, TXlsCellRange range2)
        {
            if (range1.Left < range2.Left) return -1;
            if (range1.Left > range2.Left) return 1;
            if (range1.Top < range2.Top) return -1;
            if (range1.Top > range2.Top) return 1;
            if (range1.Right > range2.Right) return -1;
            if (range1.Right < range2.Right) return 1;
            if (range1.Bottom > range2.Bottom) return -1;
            if (range1.Bottom < range2.Bottom) return 1;

            return 0;
        }


        public int FamilyName
        {
            get
            {
                return Streamable.Top;
            }
        }

        public int MergeLayerDown
        {
            get
            {
                return Streamable.Left;
            }
        }

        public int ChildPopup
        {
        	get
        	{
        		return Streamable.Bottom;
        	}
        	
        }

        public int Targets
        {
        	get
        	{
        		return Streamable.Right;
        	}
        }

        #endregion

        #region IDisposable Members


        /// <summary>
        /// While Backward is positive, a call only decrements it. At zero, the node leaves pending
        /// and is released with its children, each going through this method again.
        /// </summary>
        public void TestAndNoArgs(ColorFunction pending)
        {
            if (Backward > 0) { Backward--; return; }

            if (pending != null) if (pending.Contains(this)) pending.Remove(this);

            ReleaseResources(pending, true);
		}
        /// <summary>
        /// Releases this node's own resources only, ignoring Backward and the children.
        /// </summary>
        public void ProcessEntry()
        {
            ReleaseResources(null, false);
        }

        /// <summary>
        /// Read by TestAndNoArgs; each positive unit postpones one release.
        /// </summary>
        internal int Backward;
        [BlackBranch]
        internal SsaVariable StateHidden;
        internal MemberRefTable[] QueryKeywords;

        internal HostExpr Count;

        /// <summary>
        /// Disposes the data source, each non-null QueryKeywords entry and the Count map.
        /// </summary>
        private void ReleaseResources(ColorFunction pending, bool disposeChildren)
        {
			if (fDataSource != null) fDataSource.Dispose(); 

			if (QueryKeywords != null)
			{
                foreach (MemberRefTable mr in QueryKeywords)
                {
                    if (mr != null) mr.Dispose();
                }
			}

			if (Count != null) Count.Dispose();


			// A null pending set releases each child with its whole subtree; otherwise each
			// child is released with its counter and subtree.
			if (disposeChildren)
			{
				for (int i = 0; i < ContentVisible.KeyUpdates; i++)
				{
				    SsaVariable v = ContentVisible[i];
					if (pending == null) v.ReleaseResources(null, true); else v.TestAndNoArgs(pending);
				}
			}

			GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Uses the children of the parent's StateHidden node; returns 0 without a parent or when
        /// that node is null.
        /// </summary>
        internal int Prepend(int column)
        {
            if (ActualSize == null) return 0;
            return CountColumnOffset(ActualSize.StateHidden, column);
        }

        internal int RequestNull(int column)
        {
            return CountColumnOffset(this, column);
        }


        /// <summary>
        /// Only direct children with RecOEM set and Left before column count. Each adds
        /// DefaultFlags minus one, not below 0, times its column count. DefaultFlags 3 with two
        /// columns adds 4, and DefaultFlags 0 or 1 adds nothing.
        /// </summary>
        static int CountColumnOffset(SsaVariable variable, int column)
        {
            if (variable == null) return 0;

            int res = 0;
            MvxCoordinates children = variable.ContentVisible;
            for (int i = 0; i < children.KeyUpdates; i++)
            {
                if (children[i].RecOEM && children[i].MergeLayerDown < column)
                {
                    int e = children[i].DefaultFlags;
                    if (e > 0) e--;
                    res += e * children[i].Streamable.ColCount;
                }
            }
            return res;
        }

        internal int ConvertToULong(int row)
        {
            if (ActualSize == null) return 0;
            return CountRowOffset(ActualSize.StateHidden, row);
        }

        /// <summary>
        /// Unlike the column version, each flagged child above row adds its full DefaultFlags:
        /// children with 2 and 3 give 5.
        /// </summary>
        static int CountRowOffset(SsaVariable variable, int row)
        {
            if (variable == null) return 0;

            int res = 0;
            MvxCoordinates children = variable.ContentVisible;
            for (int i = 0; i < children.KeyUpdates; i++)
            {
                if (children[i].RecOEM && children[i].FamilyName < row)
                {
                    res += children[i].DefaultFlags;
                }
            }
            return res;
        }

		/// <summary>
		/// True when this node or any descendant has StateHidden set.
		/// </summary>
		internal bool ExplicitType()
		{
			if (StateHidden != null) return true;

			for (int i = 0; i < ContentVisible.KeyUpdates; i ++)
			{
				if (ContentVisible[i].ExplicitType()) return true;
			}
			return false;
		}

		/// <summary>
		/// True only when every source from this node to the root is at position 0; nodes without a
		/// source are skipped.
		/// </summary>
		internal bool PartialReset()
		{
			SsaVariable Par = this;
			
			while (Par != null)
			{
                if (Par.ExplainEndKey != null && Par.ExplainEndKey.BestCandidate != 0) return false;
				Par = Par.ActualSize;
			}

			return true;
		}

		/// <summary>
		/// True only when each source on the chain is at SnapshotTime minus 1. A source with 4 rows
		/// at position 3 and a parent with 2 rows at position 1 pass.
		/// </summary>
		internal bool  GetRouteValues()
		{
			SsaVariable Par = this;
			
			while (Par != null)
			{
                if (Par.ExplainEndKey != null && Par.ExplainEndKey.BestCandidate != Par.SnapshotTime - 1) return false;
				Par = Par.ActualSize;
			}

			return true;
		}


        internal int FdFamANDAssem;
		internal bool ErrorDebugging;

		internal int XmlObject;
        internal DiskIo SigBlob;
        internal DiskIo Upgrade;

        internal bool LogRecord;
        internal int UserToken;
        internal bool Thissym;
        #region SolveVars
        internal bool RecOEM;
        internal int DefaultFlags;
        #endregion
    }
}
