/*
 * Binds one named report dataset to a VirtualDataTable and to a state created from it. The
 * constructor climbs from the owning query through every ancestor, collecting the relations that
 * link each ancestor's data to this table. It also looks for the single ancestor whose split
 * source shares this dataset's name. Once all links are known it creates the state. Navigation,
 * position and value reads then go to that state, while column metadata comes from the table.
 * Dispose releases the state.
 */
using FlexCel.Data;
using FlexCel.Core;
using System;

namespace FlexCel.Report
{
    internal class BsonObjectId : IDisposable
    {
        private VirtualDataTable vRec;
        private VirtualDataTableState vstate;
        private TMasterDetailLink[] GrpsArr;
        internal TSplitLink DbLock;
        private string sName;

    /// <summary>
    /// Relations are gathered from three sources per ancestor: the table's own GetRelationWith, and
    /// the manual relations in gDetails and gGrps. All of them must be in place before CreateState,
    /// because the state is built with the final array.
    /// </summary>
    public BsonObjectId(string aAttName, VirtualDataTable vData, TDeferredAction gDetails, TDeferredAction gGrps, UnaryPixelOp myq, string sQry, PathIsSlash arri)
        {
            DbLock = null;
            UnaryPixelOp parent = myq;
            Source1 relations = new Source1();

            // Walks from the nearest query up to the root; ancestors without a dataset are
            // skipped, but the climb continues past them.
            while(parent != null)
            {

                if (parent.ExpectedType != null)
                {
                    TRelation r = parent.ExpectedType.vRec.GetRelationWith(vData);
                    if (r != null) relations.AssertName(parent.ExpectedType.vstate, r);

				    BsonDouble bs = parent.ExpectedType.vstate as BsonDouble;

                    // Names are matched ignoring case under the current culture. A second matching
                    // ancestor throws, so at most one split master can exist.
                    if (bs != null && String.Equals(bs.GivenName, aAttName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (DbLock != null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrSplitNeedsOnlyOneMaster, aAttName, bs.TableName, DbLock.ParentDataSource.TableName);
                        DbLock = new TSplitLink(bs, bs.RequestQueue);
                    }

                    FillDetailRelationList(arri, vData, gDetails, parent, relations);
                    FillDetailRelationList(arri, vData, gGrps, parent, relations);
                }
                parent = parent.Aggregator;
            }

            GrpsArr = relations.ToArray();
            vRec = vData;
            // NodeStartIndex is set only after the state exists, and it receives the dataset name.
            vstate = vData.CreateState(sQry, GrpsArr, DbLock);
            vstate.NodeStartIndex = aAttName;
            sName = aAttName;
        }

        /// <summary>
        /// Each manual relation names a parent and a detail dataset. Both must resolve through
        /// readerImp, or an error is thrown. The relation is used only when its detail table
        /// matches vData and its parent table matches this ancestor's table, either directly or
        /// through a table they were created from. Column names are checked strictly against the
        /// declared tables, then looked up leniently in the actual tables. If any column is missing
        /// there, the relation is dropped without error.
        /// </summary>
        private static void FillDetailRelationList(PathIsSlash readerImp, VirtualDataTable vData, TDeferredAction list, UnaryPixelOp myq, Source1 relations)
        {
            foreach (ArgModel r in list)
            {
                ConstantFold parentRel = readerImp.CreateIterator(r.Chrome);
                if (parentRel == null || parentRel.RelatedSymbols == null)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, r.Chrome);
                }

                ConstantFold detailRel = readerImp.CreateIterator(r.ModuleCompiled);
                if (detailRel == null || detailRel.RelatedSymbols == null)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, r.ModuleCompiled);
                }

                if (!VolatileRead(detailRel.RelatedSymbols, vData)) continue;
                if (!VolatileRead(parentRel.RelatedSymbols, myq.ExpectedType.vRec)) continue;

                EmitEquality(parentRel.RelatedSymbols, r.AvatarUrl, true);
                EmitEquality(detailRel.RelatedSymbols, r.SequenceID, true);
                int[] detailColumns = EmitEquality(vData, r.SequenceID, false);
                int[] parentColumns = EmitEquality(myq.ExpectedType.vRec, r.AvatarUrl, false);

                if (detailColumns != null && parentColumns != null)
                    relations.AssertName(myq.ExpectedType.vstate, new TRelation(myq.ExpectedType.vRec, vData, parentColumns, detailColumns));
            }

        }

        /// <summary>
        /// Maps column names to indices in the same order. With fail set, a missing name throws;
        /// otherwise the whole lookup returns null. An empty name list gives an empty array.
        /// </summary>
        private static int[] EmitEquality(VirtualDataTable table, string[] names, bool fail)
        {
            int[] ret = new int[names.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                int n = table.GetColumn(names[i]);
                if (n < 0)
                {
                    if (fail) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, names[i], table.TableName);
                    else return null;
                }
                ret[i] = n;
            }
            return ret;
        }

        /// <summary>
        /// Compares by TableName, then retries against the table dataTable was created from,
        /// following CreatedBy until it runs out. For example, a filtered view created from
        /// "Orders" matches a relation declared on "Orders" at the second step. Two nulls count as
        /// a match.
        /// </summary>
        private static bool VolatileRead(VirtualDataTable rel, VirtualDataTable dataTable)
        {
            if (dataTable == null)
                return (rel == null);

            if (rel == null) return false;
            if (rel.TableName == dataTable.TableName) return true;
            return VolatileRead(rel, dataTable.CreatedBy);
        }

        /// <summary>
        /// Strict column lookup: a missing column throws, naming this dataset, so the result is
        /// never negative.
        /// </summary>
        public int Authenticate(string columnName)
        {
			
                int ret = vRec.GetColumn(columnName);
                if (ret < 0)
                {
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, columnName, sName);
                }
                return ret;
        }

		/// <summary>
		/// Lenient lookup: returns GetColumn's result unchanged, including a negative value for a
		/// missing column, without throwing.
		/// </summary>
		public int HasNestedTypes(string columnName)
		{
			return vRec.GetColumn(columnName);
		}

		public VirtualDataTable ForData()
		{
			return this.vRec;
		}


        public System.Globalization.CultureInfo InvalidDSig
        {
            get {return vRec.Locale;}
        }

        public CacheAttribute Groups
        {
            // Null when the underlying table is not a CacheAttribute.
            get {return vRec as CacheAttribute;}
        }

		/// <summary>
        /// Returns the number of records left after applying the master links.
        /// </summary>
        internal int IsWhitespace()
        {
            // Counts rows using the same master links the state was created with.
            return vstate.FilteredRowCount(GrpsArr);

        }

        public void PrettyPrint()
        {
			// Repositions the state to the records that match the current master rows and the
			// split link, if there is one.
			vstate.MoveMasterRecord(GrpsArr, DbLock);
        }

        public int FlushTimeout
        {
            get
            {
                return vstate.RowCount;
            }
        }

        public int ConnectionMode
        {
            get
            {
                return vstate.Position;
            }
        }

        public void CreateLayout()
        {
            vstate.TestPercentage();
        }

        public void JoinTest()
        {
            vstate.Donate();
        }
        
        public bool ExitReadLock()
        {
            return vstate.Eof();
        }

        /// <summary>
        /// Column -1 returns the row count, even at end of data. Other reads throw past the end.
        /// Other negative columns are treated as YammerConsumer codes, and only GetCount is
        /// accepted, which returns the current position.
        /// </summary>
        public object GetHTMLLog(int column)
        {
            if (column == -1)
            {
                return this.vstate.RowCount;
            }
            if (ExitReadLock()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);

            if (column < 0)
            {
                YammerConsumer v = (YammerConsumer)column;
                if (v == YammerConsumer.GetCount) return this.vstate.Position;
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            return vstate.GetValue(column);
        }

	   /// <summary>
	   /// Same conventions as GetHTMLLog, but for any row. The row must lie in 0..RowCount-1 and
	   /// the column must be below ColumnCount. A request for the current row is served through the
	   /// cheaper current-record read.
	   /// </summary>
	   public object GetCachedValue(int rowNum, int column)
       {
           if (column == -1)
           {
               return this.vstate.RowCount;
           }
           if (rowNum >= FlushTimeout) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
           if (rowNum < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
           if (column >= StringProperty)
           {
               FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
           }

           if (column < 0)
           {
               YammerConsumer v = (YammerConsumer)column;
               if (v == YammerConsumer.GetCount) return this.vstate.Position;
               FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
           }

           if (rowNum == vstate.Position) return vstate.GetValue(column); 
           return vstate.GetValue(rowNum, column);
        }

        /// <summary>
        /// Number of visible columns; GetCachedValue rejects any column index at or above it.
        /// </summary>
        public int StringProperty
        {
            get
            {
                return vRec.ColumnCount;
            }
        }

        public int MarkerBrush
        {
            get
            {
                // Column count of the full data set, which can differ from the visible count
                // above.
                return vRec.FullDataSetColumnCount;
            }
        }

		internal int AsJsonString(int fullDataSetColumn)
		{
			return vRec.GetFullDataSetColumn(fullDataSetColumn);
		}
        
        public string ParseLong(int i)
        {
            return vRec.GetColumnCaption(i);
        }

        public string ListItemValue
        {
            get { return sName; }
        }

        #region IDisposable Members

        /// <summary>
        /// The state is set to null, so a second Dispose does nothing. After disposal, members that
        /// read the state can no longer be used.
        /// </summary>
        public void Dispose()
        {
            if (vstate != null) vstate.Dispose();
            vstate = null;
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Variables to Drill
        internal VirtualDataTable ReaderSkip(string sTable, VirtualDataTable vDataTable)
        {
            return vRec.GetDetail(sTable, vDataTable);
        }

        #endregion

        internal bool TryHandle(TAggregateType aggregateType, int columnIndex, out double? result)
        {
            // Lets the state compute an aggregate itself; a false result means it could not, and
            // the caller must compute the value another way.
            return vstate.TryAggregate(aggregateType, columnIndex, out result);
        }
        internal bool LogonUser()
        {
            // Same end-of-data test as ExitReadLock.
            return vstate.Eof();
        }
    }
}
