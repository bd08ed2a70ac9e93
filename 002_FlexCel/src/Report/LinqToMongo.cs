/*
 * Wraps a VirtualDataTable and the row-state cursor built from it for one named report range. The
 * constructor walks up the band chain and gathers master-detail links from every ancestor's
 * dataset, using both automatic relations and the two manual relation lists. It also finds at most
 * one split master, then creates the state with those links. The remaining members forward to the
 * state, for position, row count, values, filtered counts and aggregates, or to the table, for
 * column lookup and captions.
 */
using System;
using System.Data ;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Report
{
	internal class LinqToMongo:IDisposable
	{
		/// <summary>
		/// The table itself; Dispose does not dispose it, only the state built from it.
		/// </summary>
		private VirtualDataTable MdReuseSlot;
		/// <summary>
		/// The cursor over the table, created in the constructor with the collected links; Dispose
		/// disposes it and sets it to null.
		/// </summary>
		private VirtualDataTableState CheckBlue;
		/// <summary>
		/// Links to master records, built once in the constructor and passed on every filtered
		/// count and master move.
		/// </summary>
		private TMasterDetailLink[] AclDelete;
		internal TSplitLink Permanent;

		/// <summary>
		/// The name given at construction; Allocation returns it, and missing-column errors report
		/// it.
		/// </summary>
		private string Produced;

		//We assume this class will remain valid for the life of the template.
		public LinqToMongo(string IsEndTag, VirtualDataTable RestartMessage, ExecuteMethod IsOverridable, ExecuteMethod UncheckedToken, People Authority, string OfType, MonoSymbolFile NamespaceURI)
		{
			Permanent = null;
			
			// Walks from the given band up through CurrentLayer to the root. Any ancestor with a
			// dataset can act as a master of this table.
			People Fatal = Authority;
			MapReduceCount UpdateSignalling = new MapReduceCount();
			while (Fatal != null)
			{
				if (Fatal.OptionIndex != null)
				{
					TRelation CurrentResult = Fatal.OptionIndex.MdReuseSlot.GetRelationWith(RestartMessage); //if we wanted multiple relations with the same dataset, we should return an array of TRelation here.
					if (CurrentResult != null ) UpdateSignalling.EmitDispose(Fatal.OptionIndex.CheckBlue, CurrentResult);

					NativeType e = Fatal.OptionIndex.CheckBlue as NativeType;
					// An ancestor whose Configurates matches this name, ignoring case, is the
					// split master. A second match throws ErrSplitNeedsOnlyOneMaster, naming both
					// tables.
					if (e != null && string.Equals(e.Configurates, IsEndTag, StringComparison.CurrentCultureIgnoreCase))
					{
						if (Permanent != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, IsEndTag, e.TableName, Permanent.ParentDataSource.TableName);
						Permanent = new TSplitLink(e, e.FilterChain);
					}

					// Both manual relation lists are checked against the current ancestor, and any
					// links they give go into the same collection.
					ProcessRelationList(NamespaceURI, RestartMessage, IsOverridable, Fatal, UpdateSignalling);
					ProcessRelationList(NamespaceURI, RestartMessage, UncheckedToken, Fatal, UpdateSignalling);
				}
				Fatal = Fatal.CurrentLayer;
			}

			// The state can only be created once every link is known, so this step comes after the
			// loop.
			AclDelete = UpdateSignalling.ToArray();

			MdReuseSlot = RestartMessage;
			CheckBlue = RestartMessage.CreateState(OfType, AclDelete, Permanent);
			CheckBlue.S2dLookupX = IsEndTag;
			Produced = IsEndTag;
		}

		/// <summary>
		/// Each manual relation names a parent and a child dataset; a null dataset or null table
		/// throws. The relation counts only when this table is the child table or derives from it,
		/// and the ancestor's table is the parent or derives from it. Column names are checked
		/// strictly in the relation's own tables, but looked up leniently in the real ones. If a
		/// column is missing there, the relation is skipped instead of linked.
		/// </summary>
		static void ProcessRelationList(MonoSymbolFile NoSpellCheck, VirtualDataTable RequiresSSL, ExecuteMethod FromAssetPath, People EventSourcing, MapReduceCount IsDeferred)
		{
			foreach (Target1 IsSynchronized in FromAssetPath)
			{
				ViewModel2 c = NoSpellCheck.CalculateMode(IsSynchronized.TheGuid1);
                if (c == null || c.IsOnce == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, IsSynchronized.TheGuid1);

                ViewModel2 e = NoSpellCheck.CalculateMode(IsSynchronized.IsUserDefined);
                if (e == null || e.IsOnce == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, IsSynchronized.IsUserDefined);

                if (AddPageData(e.IsOnce, RequiresSSL) && AddPageData(c.IsOnce, EventSourcing.OptionIndex.MdReuseSlot))
                {
                    TestInnerEnums(c.IsOnce, IsSynchronized.IsModified, true);
                    TestInnerEnums(e.IsOnce, IsSynchronized.SourceFiles, true);

                    int[] HashFunction = TestInnerEnums(RequiresSSL, IsSynchronized.SourceFiles, false);
                    int[] BuiltinMap = TestInnerEnums(EventSourcing.OptionIndex.MdReuseSlot, IsSynchronized.IsModified, false);

                    if (HashFunction != null && BuiltinMap != null)
                    {
                        IsDeferred.EmitDispose(EventSourcing.OptionIndex.CheckBlue, new TRelation(EventSourcing.OptionIndex.MdReuseSlot, RequiresSSL, BuiltinMap, HashFunction));
                    }
                }
            }
		}

		/// <summary>
		/// Maps column names to indices in order. A missing name throws ErrColumNotFound when the
		/// flag is true; otherwise the whole result is null. For example, ["Id","Name"] with Name
		/// missing gives null in lenient mode.
		/// </summary>
		private static int[] TestInnerEnums(VirtualDataTable Reason, string[] IsArbiter, bool IsFriend)
		{
			int[] Result = new int[IsArbiter.Length];
			for (int i = 0; i < Result.Length; i++)
			{
				int Column = Reason.GetColumn(IsArbiter[i]);
				if (Column < 0)
				{
					if (IsFriend) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, IsArbiter[i], Reason.TableName);
					else return null;
				}
			
				Result[i] =Column;
			}
			return Result;
		}

		//true if IsProcessed is the same or derived from WriteState, or IsProcessed is null and WriteState is null.
		static bool AddPageData(VirtualDataTable IsProcessed, VirtualDataTable WriteState)
		{
			if (WriteState == null) return IsProcessed == null;
			if (IsProcessed == null) return false;
			if (IsProcessed.TableName == WriteState.TableName) return true;
			return AddPageData(IsProcessed, WriteState.CreatedBy);
		}

		/// <summary>
		/// Throws ErrColumNotFound for an unknown column; IsLoadAddress returns the negative result
		/// instead.
		/// </summary>
		public int RemapStandard(string Capacity)
		{
			int Result = MdReuseSlot.GetColumn(Capacity);
			if (Result < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Capacity, Allocation);
			return Result;
		}

		public int IsLoadAddress(string AbsolutePath)
		{
			return MdReuseSlot.GetColumn(AbsolutePath);
		}

		public VirtualDataTable MouseUp()
		{
			return MdReuseSlot;
		}

		public CultureInfo SubName { get {return MdReuseSlot.Locale; } }
		
		public BreakOrigin EncryptedKey { get { return MdReuseSlot as BreakOrigin; } }

		internal int TestCStringId()
		{
			// Row count after filtering by the master links, as opposed to ElementType, which is
			// the state's RowCount.
			return CheckBlue.FilteredRowCount(AclDelete);
		}

		public void Test1Handler()
		{
			CheckBlue.MoveMasterRecord(AclDelete, Permanent);
		}

		public int ElementType { get { return CheckBlue.RowCount;} }

		public int NoOptimization { get { return CheckBlue.Position; } }

		public void TwoProperties()
		{
			CheckBlue.GetBooksByISBN();
		}

		public void ReadElem()
		{
			CheckBlue.NewArray();
		}

		public bool CreateClassMap()
		{
			return CheckBlue.Eof();
		}

		/// <summary>
		/// -1 returns the row count and works even at EOF. Every other read at EOF throws
		/// ErrReadAfterEOF. Of the other negative codes, only LongLiteral.MethodData is handled,
		/// returning the current position; any other code throws ErrInternal. Non-negative values
		/// are column indices read at the current row.
		/// </summary>
		public object PerformEnter(int WriteCount3)
		{
			if (WriteCount3 == -1) return CheckBlue.RowCount;
			if (CreateClassMap()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (WriteCount3 < 0) //relative position;
			{
				LongLiteral Relative = (LongLiteral)WriteCount3;
				switch(Relative)
				{
					case LongLiteral.MethodData:
						return CheckBlue.Position;

					default:
						FlxMessages.ThrowException(FlxErr.ErrInternal);
						break;
				}
			}

			return CheckBlue.GetValue(WriteCount3);
		}

		/// <summary>
		/// Reads a column at any row. -1 returns the row count before any bound check, then row and
		/// column are range-checked. The current row uses the single-argument GetValue, and other
		/// rows use the row-and-column overload.
		/// </summary>
		public object SpecTestSub(int ExitFlag, int Elements)
		{
			if (Elements == -1) return CheckBlue.RowCount;
			if (ExitFlag >= ElementType) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (ExitFlag < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			if (Elements >= FilePattern) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Elements);

			// A negative code reaches here only after the column bound check. Only MethodData is
			// handled; any other code throws ErrInvalidColumn.
			if (Elements < 0) //relative position;
			{
				LongLiteral Relative = (LongLiteral)Elements;
				switch(Relative)
				{
					case LongLiteral.MethodData:
						return CheckBlue.Position;

					default:
						FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Elements);
						break;
				}
			}

			if (ExitFlag == CheckBlue.Position) 
				return CheckBlue.GetValue(Elements);
			else
				return CheckBlue.GetValue(ExitFlag, Elements);
		}

		/// <summary>
		/// ColumnCount bounds the columns SpecTestSub accepts; SourceLevel reports the table's
		/// FullDataSetColumnCount separately.
		/// </summary>
		public int FilePattern { get { return MdReuseSlot.ColumnCount; } }
		public int SourceLevel { get { return MdReuseSlot.FullDataSetColumnCount; } }

		internal int HasActions(int ObjectCount)
		{
			return MdReuseSlot.IntRangeTest(ObjectCount);
		}

		public string GetBottomPt(int SyncingFolder)
		{
			return MdReuseSlot.GetColumnCaption(SyncingFolder);
		}

		public string Allocation { get {return Produced;} }

		/// <summary>
		/// A second call finds the state already null and only calls SuppressFinalize.
		/// </summary>
		public void Dispose()
		{

			if (CheckBlue != null) CheckBlue.Dispose();
			CheckBlue = null;

			GC.SuppressFinalize(this);
		}

		internal VirtualDataTable CleanName(string LocalIndex, VirtualDataTable ActivityType)
		{
			return MdReuseSlot.GetDetail(LocalIndex, ActivityType);
		}

		internal bool AddFormatter(TAggregateType BodyEnd, int ArrayOfArrays, out System.Nullable<double> IsRetargetable)
		{
			return CheckBlue.TryAggregate(BodyEnd, ArrayOfArrays, out IsRetargetable);
		}
		
		/// <summary>
		/// Same result as CreateClassMap: whether the state is at EOF.
		/// </summary>
		internal bool GetMapping()
		{
			return CheckBlue.Eof();
		}
	}
}
