/*
 * Wraps one VirtualDataTable for a report band, along with a per-band state created from it. The
 * constructor walks outward through the enclosing ExpandoAddress levels. It gathers master-detail
 * relations that the tables report themselves, plus manually declared ones, and picks at most one
 * split master. Only after that does it create the state, because the state receives those
 * relations. Row count, position, value reads, master moves and aggregates then go through the
 * state, while column lookups, captions and locale go straight to the table.
 */
using FlexCel.Core;
using System;
using System.Globalization;


namespace FlexCel.Report
{
    internal class Applications : IDisposable
	{
		private VirtualDataTable FCreated;
		private VirtualDataTableState FState;

		/// <summary>
		/// Relations to every enclosing master, fixed in the constructor. The same array is handed
		/// to CreateState, FilteredRowCount and MoveMasterRecord, so all three see one set of
		/// masters.
		/// </summary>
		private TMasterDetailLink[] GetDetails;
		/// <summary>
		/// Stays null unless an enclosing state is a BlendConstant whose Milliseconds equals the
		/// name given as ASplit, compared ignoring case in the current culture.
		/// </summary>
		internal TSplitLink ShowHelpEnv;
        /// <summary>
        /// Kept so that GetNextToken can name this object in its column error through ILStart.
        /// </summary>
        private string FCollectionItemName;

        public Applications(string ASplit, VirtualDataTable ACreated,
                                            FirstClass AMaximized, FirstClass AMinimized,
                                            ExpandoAddress AImageSearch, string ARestored, ScopeWrapper AMaximizedChildClass)
		{

            ShowHelpEnv = null;
            ScriptPack Details = new ScriptPack();
			// Visits this level's parent, then that one's parent, until EscChar is null; levels
			// with no ExpectedUser add nothing.
			for (ExpandoAddress XT = AImageSearch; XT != null; XT = XT.EscChar)
			{
				if (XT.ExpectedUser != null)
				{
					// Relations the parent table declares itself with this table are added before
					// any manual ones for the same level.
					TRelation DataMember = XT.ExpectedUser.FCreated.GetRelationWith(ACreated);
					if (DataMember != null)
					{
						Details.SizeRequest(XT.ExpectedUser.FState, DataMember);
					}

					BlendConstant AActiveState = XT.ExpectedUser.FState as BlendConstant;
					if (AActiveState != null && string.Equals(AActiveState.Milliseconds, ASplit, StringComparison.CurrentCultureIgnoreCase))
					{
						// A second matching master at any level reports
						// ErrSplitNeedsOnlyOneMaster, so one split name may link to a single
						// master.
						if (ShowHelpEnv != null)
						{
							FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, ASplit, AActiveState.TableName, ShowHelpEnv.ParentDataSource.TableName);
						}
						ShowHelpEnv = new TSplitLink(AActiveState, AActiveState.Boolean2); 
					}


					// Manual relationships from both lists are checked against every enclosing
					// level, not only the nearest.
					GetDefaultSize(AMaximizedChildClass, ACreated, AMaximized, XT, Details);
					GetDefaultSize(AMaximizedChildClass, ACreated, AMinimized, XT, Details);
				}
			}
			GetDetails = Details.ToArray();

			FCreated = ACreated;
			// Created after the loop so it gets the complete relation array and split link.
			FState = ACreated.CreateState(ARestored, GetDetails, ShowHelpEnv);
			FState.NeverVertical = ASplit;
            FCollectionItemName = ASplit;
        }

        /// <summary>
        /// For each manual relationship, looks up the datasets named by NestedDocument (master
        /// side) and InKeyword (detail side); a missing or unbound dataset reports
        /// ErrInvalidManualRelationshipDatasetNull. The relation is added only when the detail
        /// dataset's table matches AOld, or a table AOld was created from, and the master dataset's
        /// table likewise matches this parent level's table.
        /// </summary>
        private static void GetDefaultSize(ScopeWrapper AOwner, VirtualDataTable AOld,
                                           FirstClass AList, ExpandoAddress AParent, ScriptPack AResults)
		{
			foreach (DomainImplA R in AList)
			{
				DbUtil ACurrentDataSet = AOwner.UIntPrecision(R.NestedDocument);
				if (ACurrentDataSet == null || ACurrentDataSet.IsBound == null){FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, R.NestedDocument); }

                DbUtil AFilterString= AOwner.UIntPrecision(R.InKeyword);
                if (AFilterString == null || AFilterString.IsBound == null) { FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, R.InKeyword); }

                if (TestTakeWhile(AFilterString.IsBound, AOld) && TestTakeWhile(ACurrentDataSet.IsBound, AParent.ExpectedUser.FCreated))
				{
					// Column names are first checked on the dataset tables with errors on, then
					// resolved on the actual tables with errors off; if either resolution gives
					// null the relationship is skipped rather than failing.
					WriteMemory(ACurrentDataSet.IsBound, R.ResponseType, true);
					WriteMemory(AFilterString.IsBound, R.BytesSent, true);
					int[] AChildRelationColumns= WriteMemory(AOld, R.BytesSent, false);
					int[] AParentRelationColumns = WriteMemory(AParent.ExpectedUser.FCreated, R.ResponseType, false);
					if (AChildRelationColumns != null && AParentRelationColumns != null)
					{
						AResults.SizeRequest(AParent.ExpectedUser.FState, new TRelation(AParent.ExpectedUser.FCreated, AOld, AParentRelationColumns, AChildRelationColumns));
					}
				}
			}
		}

		/// <summary>
		/// Returns the column indexes of AFieldNames in the same order; an empty list gives an
		/// empty array. A name whose GetColumn result is negative either reports ErrColumNotFound
		/// or, with AThrowErrors false, makes the whole result null.
		/// </summary>
		private static int[] WriteMemory(VirtualDataTable PDataSet, string[] AFieldNames, bool AThrowErrors)
		{
			int[] Result = new int[AFieldNames.Length];
			for (int i = 0; i < Result.Length; i++)
			{
				int TempField = PDataSet.GetColumn(AFieldNames[i]);
				if (TempField < 0)
				{
					if (AThrowErrors)
					{
						FlxMessages.ThrowException(FlxErr.ErrColumNotFound, AFieldNames[i], PDataSet.TableName);
					}
					else
					{
						return null;
					}
				}
				Result[i] = TempField;
			}
			return Result;
		}

        /// <summary>
        /// True when APoint has the same TableName as AValue or as any table reached by following
        /// CreatedBy from AValue. Example: AValue named "Filtered" with CreatedBy named "Orders",
        /// and APoint named "Orders", fails the first compare and matches on the recursive call.
        /// Two nulls count as a match; names are compared with ==, so case matters.
        /// </summary>
        private static bool TestTakeWhile(VirtualDataTable APoint, VirtualDataTable AValue)
		{
			if (AValue == null) return APoint == null;
			if (APoint == null) return false;

			if (APoint.TableName == AValue.TableName) return true;

			return TestTakeWhile(APoint, AValue.CreatedBy);
		}

		public int GetNextToken(string ABooleans)
		{
			int Field = FCreated.GetColumn(ABooleans);
			if (Field < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ABooleans, ILStart);
			}

			return Field;
        }

        /// <summary>
        /// Unlike GetNextToken, a missing column comes back as the negative GetColumn result
        /// without an error.
        /// </summary>
        public int GetConverter(string AREFTYPE)
        {
            return FCreated.GetColumn(AREFTYPE);
        }

        public VirtualDataTable TestAsDateTime()
		{
			return FCreated;
		}

        public CultureInfo IsInitOnly
        {
            get { return FCreated.Locale; }
        }

        public NonRequest TargetFolder
        {
            get { return FCreated as NonRequest; }
        }

        internal int TestExec()
		{
			return FState.FilteredRowCount(GetDetails);
		}

        public void WriteComment()
        {
            FState.MoveMasterRecord(GetDetails, ShowHelpEnv);
        }

        public int CanTimeout
        {
			get {return FState.RowCount;}
		}

        public int ReadAs
        {
			get {return FState.Position;}
		}

        public void VisitSpan()
        {
            FState.OnScopeChanged();
        }

        public void AddRepository()
        {
            FState.ToJsonBytes();
        }

        public bool ShouldEqual()
        {
            return FState.Eof();
        }

        /// <summary>
        /// An index of -1 returns the row count before the end-of-data check, so it still works
        /// past the last row. Another negative index is accepted only when it equals
        /// FloatLiteral.MultiStream, which yields the current position; any other negative reports
        /// ErrInternal.
        /// </summary>
        public object StartPeek(int AIndex)
        {
            if (AIndex == -1)
			{
				return FState.RowCount;
			}

            if (ShouldEqual())
            {
                FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            }

            if (AIndex < 0)
            {
                FloatLiteral Const = (FloatLiteral)AIndex;
                if (Const == FloatLiteral.MultiStream) return FState.Position;

                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            return FState.GetValue(AIndex);
		}

		/// <summary>
		/// Reads any row, not only the current one. An index of -1 returns the row count before any
		/// bounds check. Otherwise ALine must lie in 0..CanTimeout-1 and AIndex must be below
		/// LastCheckpoint, with the same MultiStream exception for negative indexes as StartPeek.
		/// </summary>
		public object CurrentSearch3(int ALine, int AIndex)
		{
			if (AIndex == -1)
            {
                return FState.RowCount;
            }

			if (ALine >= CanTimeout) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (ALine < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			if (AIndex >= LastCheckpoint) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, AIndex);
			if (AIndex < 0)
			{
				FloatLiteral Const = (FloatLiteral)AIndex;
                if (Const == FloatLiteral.MultiStream)
                {
                    return FState.Position;
                }

				FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, AIndex);
			}

            // When the requested row is the current one, the single-argument GetValue overload is
            // used.
            if (ALine == FState.Position)
            {
                return FState.GetValue(AIndex);
            }
            
            return FState.GetValue(ALine, AIndex);
        }

        public int LastCheckpoint
        {
            get { return FCreated.ColumnCount; }
        }

        public int IncludeDeleted
        {
            get { return FCreated.FullDataSetColumnCount; }
        }

        internal int ResolveMember(int ADataColumn)
        {
            return FCreated.GetFullDataSetColumn(ADataColumn);
        }

        public string CreateScanner(int AIndex)
        {
            return FCreated.GetColumnCaption(AIndex);
        }

        public string ILStart
        {
            get { return FCollectionItemName; }
        }

        #region IDisposable Members

        /// <summary>
        /// FCreated is not disposed here; nulling FState makes a second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if (FState != null)
            {
                FState.Dispose();
            }

            FState = null;

            GC.SuppressFinalize(this); //No finalizer, but shutting up FxCop.
        }
        #endregion

        internal VirtualDataTable ResumeTriggers(string ASortOrder, VirtualDataTable ASortColumns)
		{
            return FCreated.GetDetail(ASortOrder, ASortColumns);
		}


		internal bool Rebase(TAggregateType ANotification, int AIndex, out double? Value)
		{
			return FState.TryAggregate(ANotification, AIndex, out Value);
		}

        /// <summary>
        /// Gives the same result as ShouldEqual.
        /// </summary>
        internal bool SetResult()
        {
            return FState.Eof();
        }

    }
}
