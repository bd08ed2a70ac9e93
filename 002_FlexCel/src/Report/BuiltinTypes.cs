/*
 * Wraps one report level's data table and the cursor state opened on it, linked to the enclosing
 * levels. The constructor walks the chain of outer Subscribe nodes and collects links from known
 * relations and from two manual relationship lists. It records at most one split source whose name
 * matches and passes everything to CreateState. Other members forward column lookups to the table,
 * and navigation, values and aggregates to the state.
 */
using FlexCel.Core;
using System;
using System.Globalization;

namespace FlexCel.Report
{
	internal class BuiltinTypes : IDisposable
	{
		private readonly VirtualDataTable MyOpenId;

		/// <summary>
		/// Set to null by Dispose; members that use it must not run afterwards.
		/// </summary>
		private VirtualDataTableState ExtendedData;

		private readonly TMasterDetailLink[] InternalIpJson;

		internal TSplitLink NLength;

		private readonly string LineDown;

		public BuiltinTypes(string IsSized, VirtualDataTable DBDatabase, SqlCeDialect LastExtentSize, SqlCeDialect HttpsRequired, Subscribe ElseBlock, string DialogName, TypeRankPair EndPointIndex)
		{
			this.NLength = null;
			Subscribe selStructure = ElseBlock;
			GoToStatement goToStatement = new GoToStatement();
			// FirstChild holds the BuiltinTypes of an outer level; nodes without one are skipped,
			// and the walk follows SpaRoom1 until null.
			while (selStructure != null)
			{
				if (selStructure.FirstChild != null)
				{
					// A relation that the outer table reports with this table links the outer
					// state to this level.
					TRelation relationWith = selStructure.FirstChild.MyOpenId.GetRelationWith(DBDatabase);
					if (relationWith != null)
					{
						goToStatement.TestIsNumber(selStructure.FirstChild.ExtendedData, relationWith);
					}
					// Matched case-insensitively under the current culture; a second match throws,
					// so at most one split link is kept.
					if (selStructure.FirstChild.ExtendedData is UpdateFinished rmSelStructure && string.Equals(rmSelStructure.SelectedThread, IsSized, StringComparison.CurrentCultureIgnoreCase))
					{
						if (this.NLength != null)
						{
							FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, new object[] { IsSized, rmSelStructure.TableName, this.NLength.ParentDataSource.TableName });
						}
						this.NLength = new TSplitLink(rmSelStructure, rmSelStructure.OpenFailed);
					}
					// Manual relationships are checked against every outer level, not only the
					// nearest.
					BuiltinTypes.GenVarValue(EndPointIndex, DBDatabase, LastExtentSize, selStructure, goToStatement);
					BuiltinTypes.GenVarValue(EndPointIndex, DBDatabase, HttpsRequired, selStructure, goToStatement);
				}
				selStructure = selStructure.SpaRoom1;
			}
			this.InternalIpJson = goToStatement.ToArray();
			this.MyOpenId = DBDatabase;
			this.ExtendedData = DBDatabase.CreateState(DialogName, this.InternalIpJson, this.NLength);
			this.ExtendedData.ColorBurn = IsSized;
			this.LineDown = IsSized;
		}

		/// <summary>
		/// Adds a link for each manual relationship whose two named datasets resolve to the outer
		/// table and this table; a name with no dataset or no table throws.
		/// </summary>
		private static void GenVarValue(TypeRankPair StatusId, VirtualDataTable IsSubClass, SqlCeDialect RBracketToken, Subscribe FaultedMessage, GoToStatement ImageFormats)
		{
			foreach (MvxApplicable mvxApplicable in RBracketToken)
			{
				StateMachine bitArray = StatusId.GetBitArray(mvxApplicable.Managed);
				if (bitArray == null || bitArray.PurgingStore == null)
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, new object[] { mvxApplicable.Managed });
				}
				StateMachine stateMachine = StatusId.GetBitArray(mvxApplicable.Changed);
				if (stateMachine == null || stateMachine.PurgingStore == null)
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, new object[] { mvxApplicable.Changed });
				}
				// LowerCaseTest also accepts tables this one was created from, so a relationship
				// named on a source table applies to tables built from it.
				if (BuiltinTypes.LowerCaseTest(stateMachine.PurgingStore, IsSubClass) && BuiltinTypes.LowerCaseTest(bitArray.PurgingStore, FaultedMessage.FirstChild.MyOpenId))
				{
					// Columns are first required on the named tables, throwing if one is missing;
					// on the actual tables a missing column makes the lookup null and the link is
					// skipped.
					BuiltinTypes.ToBigInteger(bitArray.PurgingStore, mvxApplicable.Aggregator, true);
					BuiltinTypes.ToBigInteger(stateMachine.PurgingStore, mvxApplicable.NominalType, true);
					int[] nominalTypes = BuiltinTypes.ToBigInteger(IsSubClass, mvxApplicable.NominalType, false);
					int[] aggregators = BuiltinTypes.ToBigInteger(FaultedMessage.FirstChild.MyOpenId, mvxApplicable.Aggregator, false);
					if (nominalTypes != null && aggregators != null)
					{
						ImageFormats.TestIsNumber(FaultedMessage.FirstChild.ExtendedData, new TRelation(FaultedMessage.FirstChild.MyOpenId, IsSubClass, aggregators, nominalTypes));
					}
				}
			}
		}

		/// <summary>
		/// Maps column names to indexes in order; a missing name throws when AnyElement is true and
		/// returns null otherwise.
		/// </summary>
		private static int[] ToBigInteger(VirtualDataTable DefaultOffset, string[] PointerAddress, bool AnyElement)
		{
			int[] numArray = new int[checked((int)PointerAddress.Length)];
			checked
			{
				for (int i = 0; i < checked((int)numArray.Length); i++)
				{
					int column = DefaultOffset.GetColumn(PointerAddress[i]);
					if (column < 0)
					{
						if (!AnyElement)
						{
							return null;
						}
						FlxMessages.ThrowException(FlxErr.ErrColumNotFound, new object[] { PointerAddress[i], DefaultOffset.TableName });
					}
					numArray[i] = column;
				}
				return numArray;
			}
		}

		/// <summary>
		/// Walks StoreColor and its CreatedBy chain for a table with CatchToken's name; two nulls
		/// match, and one null does not. Example: StoreColor created from A matches CatchToken A on
		/// the second step.
		/// </summary>
		private static bool LowerCaseTest(VirtualDataTable CatchToken, VirtualDataTable StoreColor)
		{
			if (StoreColor == null)
			{
				return CatchToken == null;
			}
			if (CatchToken == null)
			{
				return false;
			}
			if (CatchToken.TableName == StoreColor.TableName)
			{
				return true;
			}
			return BuiltinTypes.LowerCaseTest(CatchToken, StoreColor.CreatedBy);
		}

		/// <summary>
		/// Throws for an unknown column, naming it and this level, while ReadByte returns the
		/// negative index instead.
		/// </summary>
		public int BindDouble(string NullOne)
		{
			int column = this.MyOpenId.GetColumn(NullOne);
			if (column < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrColumNotFound, new object[] { NullOne, this.Levels });
			}
			return column;
		}

		public int ReadByte(string GuidId)
		{
			return this.MyOpenId.GetColumn(GuidId);
		}

		public VirtualDataTable IsNullOrEmpty()
		{
			return this.MyOpenId;
		}

		public CultureInfo ClientMode
		{
			get
			{
				return this.MyOpenId.Locale;
			}
		}

		public NameVariables IsMasterResult
		{
			get
			{
				return this.MyOpenId as NameVariables;
			}
		}

		internal int AddToLog()
		{
			return this.ExtendedData.FilteredRowCount(this.InternalIpJson);
		}

		public void InitOngoing()
		{
			this.ExtendedData.MoveMasterRecord(this.InternalIpJson, this.NLength);
		}

		public int IsConnected
		{
			get
			{
				return this.ExtendedData.RowCount;
			}
		}

		public int ScopeOption
		{
			get
			{
				return this.ExtendedData.Position;
			}
		}

		public void BindThenBy()
		{
			this.ExtendedData.GetComment();
		}

		public void GetSizeInBytes()
		{
			this.ExtendedData.GetScriptState();
		}

		public bool TestMethod()
		{
			return this.ExtendedData.Eof();
		}

		/// <summary>
		/// Reads the current row: column -1 gives the row count even at end, -2 gives the position,
		/// other negatives throw, and any other read at end throws.
		/// </summary>
		public object ParseExternal(int NameToken)
		{
			if (NameToken == -1)
			{
				return this.ExtendedData.RowCount;
			}
			if (this.TestMethod())
			{
				FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			}
			if (NameToken < 0)
			{
				if (NameToken == -2)
				{
					return this.ExtendedData.Position;
				}
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			return this.ExtendedData.GetValue(NameToken);
		}

		/// <summary>
		/// Reads any row by index with the same column codes; the row must be in 0..RowCount-1
		/// except for code -1.
		/// </summary>
		public object MoveToElement(int IsWrapper, int DefaultAccents)
		{
			if (DefaultAccents == -1)
			{
				return this.ExtendedData.RowCount;
			}
			if (IsWrapper >= this.IsConnected)
			{
				FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			}
			if (IsWrapper < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			}
			if (DefaultAccents < 0)
			{
				if (DefaultAccents == -2)
				{
					return this.ExtendedData.Position;
				}
				FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, new object[] { DefaultAccents });
			}
			// The current row uses the single-argument read; other rows use the row-indexed
			// overload.
			if (IsWrapper == this.ExtendedData.Position)
			{
				return this.ExtendedData.GetValue(DefaultAccents);
			}
			return this.ExtendedData.GetValue(IsWrapper, DefaultAccents);
		}

		public int WaitQueueSize
		{
			get
			{
				return this.MyOpenId.ColumnCount;
			}
		}

		public int BucketColumn
		{
			get
			{
				return this.MyOpenId.FullDataSetColumnCount;
			}
		}

		internal int CreateBindings(int SectionType)
		{
			return this.MyOpenId.GetFullDataSetColumn(SectionType);
		}

		public string HeaderExpose(int Instagram)
		{
			return this.MyOpenId.GetColumnCaption(Instagram);
		}

		public string Levels
		{
			get
			{
				return this.LineDown;
			}
		}

		/// <summary>
		/// Nulling the state makes a second Dispose do nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.ExtendedData != null)
			{
				this.ExtendedData.Dispose();
			}
			this.ExtendedData = null;
			GC.SuppressFinalize(this);
		}

		internal VirtualDataTable GetMemberList(string ClientUsername, VirtualDataTable DefaultMode)
		{
			return this.MyOpenId.GetDetail(ClientUsername, DefaultMode);
		}

		internal bool GetCaretPoint(TAggregateType UserAgent, int MaxPageSize, out object SubProp)
		{
			return this.ExtendedData.TryAggregate(UserAgent, MaxPageSize, out SubProp);
		}

		internal bool TestQueryAll()
		{
			return this.ExtendedData.Eof();
		}
	}
}
