/*
 * Wraps a data table and its state for one report node. The constructor walks the node's ancestor
 * chain and gathers master-detail links from the relations each ancestor's table has with this
 * table and from the two lists of declared relationships. It also records at most one split link.
 * The state is then created with those links, and later reads go through it: cursor moves, row
 * count, position, end test, values and aggregates. MaxForwards is passed back on filtered counts
 * and master moves.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// The data source for a report node.
	/// </summary>
	/// <remarks>
	/// It is constructed even if the report doesn't use this table, just to know
	/// the relation with the master table.
	/// </remarks>
	internal class SeatCreated : IDisposable
	{
		private readonly VirtualDataTable SelectPerson;
		private VirtualDataTableState Model;
		/// <summary>
		/// Links collected from ancestors, nearest first; they are passed to the state on every
		/// filtered count and master move.
		/// </summary>
		private readonly TMasterDetailLink[] MaxForwards;
		/// <summary>
		/// Set only when an ancestor's table name matches TypeOfParsing; otherwise it stays null.
		/// </summary>
		internal readonly TSplitLink ShiftLeftRole;
		private readonly string Unused;
		
		public SeatCreated(string TypeOfParsing, VirtualDataTable ViewType, TRelationshipList IsSslRequired, TRelationshipList PostField, BsonBinaryType SpaDuration, string LastExpr, FloorFixture Passives)
		{
			ShiftLeftRole = null;
			BsonBinaryType aRaw = SpaDuration;
			OAuthPrincipal aDesignMasterLinks = new OAuthPrincipal();
			// Starts at the given parent node, so nearer ancestors add their links first and win
			// over farther ones for the same child field.
			for (; aRaw != null; aRaw = aRaw.IsEmptyChanged)
			{
				if (aRaw.DefaultModel != null)
				{
					TRelation aAr = aRaw.DefaultModel.SelectPerson.GetRelationWith(ViewType);
					if (aAr != null) aDesignMasterLinks.OpenMethod(aRaw.DefaultModel.Model, aAr);

					LeafMember aTable = aRaw.DefaultModel.Model as LeafMember;

					if (aTable != null && string.Equals(aTable.HttpSession, TypeOfParsing, StringComparison.OrdinalIgnoreCase))
					{
						// A second matching ancestor is an error, because a table may be split
						// from only one master.
						if (ShiftLeftRole != null)
							FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, TypeOfParsing, aTable.TableName, ShiftLeftRole.ParentDataSource.TableName);
						ShiftLeftRole = new TSplitLink(aTable, aTable.SpaRoom13);
					}

                    // Declared relationships are applied for each ancestor, after the automatic
                    // relation with that same ancestor.
                    NextQueueHash(Passives, ViewType, IsSslRequired, aRaw, aDesignMasterLinks);
                  NextQueueHash(Passives, ViewType, PostField, aRaw, aDesignMasterLinks);
				}
			}

            MaxForwards = aDesignMasterLinks.ToArray();
			SelectPerson = ViewType;
			// The state is created only after the whole chain has been walked, so it receives
			// every link and the split link.
			Model = ViewType.CreateState(LastExpr, MaxForwards, ShiftLeftRole);
			Model.SkipWhile = TypeOfParsing;
			Unused = TypeOfParsing;
		}

		/// <summary>
		/// For each declared relationship, resolves both datasets and throws if either is missing
		/// or has no table.
		/// </summary>
		private static void NextQueueHash(FloorFixture OnExpression, VirtualDataTable OptionalValue, TRelationshipList ShouldIgnore, BsonBinaryType SpaceId, OAuthPrincipal SourceBarValue)
		{
			foreach (TRelationship aDsm in ShouldIgnore)
			{
				ServiceSuspend aDv = OnExpression.AddPlugin(aDsm.MasterTable);
				if (aDv == null || aDv.ControlName == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, aDsm.MasterTable);
				ServiceSuspend aDv2 = OnExpression.AddPlugin(aDsm.DetailTable);
				if (aDv2 == null || aDv2.ControlName == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, aDsm.DetailTable);

				// Applies only when the declared detail matches this table, or a table it was
				// created from, and the declared master matches the ancestor's table in the same
				// way.
				if (GetReturnee(aDv2.ControlName, OptionalValue) && GetReturnee(aDv.ControlName, SpaceId.DefaultModel.SelectPerson))
				{
					// Declared columns must exist in the declared tables; a missing one throws.
					MetaWraps2(aDv.ControlName, aDsm.ReadSymbols, true);
                    MetaWraps2(aDv2.ControlName, aDsm.CaretBrush, true);

                    // Columns are then looked up in the real tables without throwing; if either
                    // lookup fails, the relationship is skipped.
                    int[] aPa = MetaWraps2(OptionalValue, aDsm.CaretBrush, false);
					int[] aCa = MetaWraps2(SpaceId.DefaultModel.SelectPerson, aDsm.ReadSymbols, false);

					if (aPa != null && aCa != null)
					{
						SourceBarValue.OpenMethod(SpaceId.DefaultModel.Model, new TRelation(SpaceId.DefaultModel.SelectPerson, OptionalValue, aCa, aPa));
					}
				}
			}
		}

		private static int[] MetaWraps2(VirtualDataTable MinimumValue, string[] IsTryCast, bool SpaRoom3)
		{
			// Maps column names to indexes. A missing name throws when SpaRoom3 is set and returns
			// null otherwise.
			int[] Result = new int[IsTryCast.Length];
			for (int i = 0; i < Result.Length; i++)
			{
				int aCol = MinimumValue.GetColumn(IsTryCast[i]);
				if (aCol < 0) 
				{
					if (SpaRoom3) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, IsTryCast[i], MinimumValue.TableName);
					else return null;
				}
				Result[i] = aCol;
			}

			return Result;
		}

		private static bool GetReturnee(VirtualDataTable IsGetter, VirtualDataTable IsForwardRef)
		{
			// Compares table names exactly, climbing the CreatedBy chain of the second table; a
			// null second table matches only a null first table.
			if (IsForwardRef == null) return IsGetter == null;
			if (IsGetter == null) return false;
			if (IsGetter.TableName == IsForwardRef.TableName) return true;
			return GetReturnee(IsGetter, IsForwardRef.CreatedBy);
		}

		#region SeatCreated Members

		public int PortInUse(string LoadedAssembly)
		{
			int Result = SelectPerson.GetColumn(LoadedAssembly);
			// The error names the column and the table name given to the constructor.
			if (Result < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, LoadedAssembly, ClientApp);
			return Result;
		}

		public int ReadAttribulte(string AsDouble)
		{
			// Returns the raw index, which is negative when the column is missing.
			return SelectPerson.GetColumn(AsDouble);
		}

		public VirtualDataTable HandleDrop()
		{
			return SelectPerson;
		}

		public CultureInfo OutputCount
		{
			get { return SelectPerson.Locale; }
		}

		public CaptureStorage ByStreams
		{
			get { return SelectPerson as CaptureStorage; }
		}

		internal int StopTotal()
		{
			return Model.FilteredRowCount(MaxForwards);
		}

		public void AddCollection()
		{
			Model.MoveMasterRecord(MaxForwards, ShiftLeftRole);

		}

		public int RequestedScope
		{
			get { return Model.RowCount; }
		}

		public int OtherMethods
		{
			get { return Model.Position; }
		}

		public void GetHandle()
		{
			Model.EscapeTest();
		}

		public void GetRight()
		{
			Model.HexToBinary();
		}

		public bool RangeOfNumbers()
		{
			return Model.Eof();
		}

		public object IAmSomeMethod(int CurrentFrame)
		{
			// Column −1 returns the row count even at end of data; −2 returns the position; any
			// other negative value is an internal error; otherwise the value comes from the
			// current row.
			if (CurrentFrame == -1) return Model.RowCount;
			if (RangeOfNumbers()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (CurrentFrame < 0)
			{
				if (CurrentFrame == -2) return Model.Position;

				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			return Model.GetValue(CurrentFrame);
		}

		public object SelectTemplate(int IsEmbeded, int ProcessId)
		{
			if (ProcessId == -1) return Model.RowCount;
			// The row must lie in the range 0 to RowCount − 1; reading the current row uses the
			// cheaper current-row read.
			if (IsEmbeded >= RequestedScope) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (IsEmbeded < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			if (ProcessId < 0)
			{
				if (ProcessId == -2) return Model.Position;

				FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ProcessId);
			}
			if (IsEmbeded == Model.Position) return Model.GetValue(ProcessId);
			return Model.GetValue(IsEmbeded, ProcessId);
		}

		public int HandlerFactory
		{
			get { return SelectPerson.ColumnCount; }
		}

		public int MiLightPurple(int OrderVersion)
		{
			return SelectPerson.FullDataSetColumnCount(OrderVersion);
		}

		internal int SendFile(int MediaType, int ToplevelTypes)
		{
			return SelectPerson.GetFullDataSetColumn(MediaType, ToplevelTypes);
		}

		internal int Intersects(string StringProperty)
		{
            // A bare tag maps to the empty name. "Orders." followed by a tag maps to "Orders",
            // with the dot and tag removed and the rest trimmed. Any other string is an internal
            // error.
            if (String.Equals(StringProperty, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)
              || String.Equals(StringProperty, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
                return SelectPerson.GetFullDataSetMapId("");

            if (StringProperty.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase))
            {
                return SelectPerson.GetFullDataSetMapId(StringProperty.Substring(0, StringProperty.Length - 1 - ReportTag.StrFullDs.Length).Trim());
            }

            if (StringProperty.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
            {
                return SelectPerson.GetFullDataSetMapId(StringProperty.Substring(0, StringProperty.Length - 1 - ReportTag.StrFullDsCaptions.Length).Trim());
            }
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		public string OnGetPing(int ValueUser)
		{
			return SelectPerson.GetColumnCaption(ValueUser);
		}

		public string ClientApp
		{
			get { return Unused; }
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
            // Nulls the state after disposing it, so a second call disposes nothing.
            if (Model != null) Model.Dispose();
            Model = null;

           GC.SuppressFinalize(this);
		}

		#endregion


		internal VirtualDataTable ToStartup(string WindowCommands, VirtualDataTable BufferedEvents)
		{
			return SelectPerson.GetDetail(WindowCommands, BufferedEvents);
		}

		internal bool Substitute2(TAggregateType WebRootUrl, int IsAutoClass, out object BtmRightPoint)
		{
			return Model.TryAggregate(WebRootUrl, IsAutoClass, out BtmRightPoint);
		}

		internal bool TestMonthShift()
		{
			return Model.Eof();
		}

	}
}
