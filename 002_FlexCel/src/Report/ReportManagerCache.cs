using System;
using System.Data;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Represents an intermediate step while reading the data before returning a DataTable.
    /// </summary>
    internal class ToUnixTime
    {
        [Borrower]
        private VirtualDataTable VierwportWidth;

        private readonly string DataFormat;
        private readonly bool OnProperyChangingFormats;
        private readonly bool IsJson;
        private readonly ItemsSample SItries;

        /// <summary>
        /// Creates a new ToUnixTime from a filter and a sort expression.
        /// </summary>
        /// <param name="nameInDataSet"></param>
        /// <param name="data"></param>
        /// <param name="filterExpression"></param>
        /// <param name="sortExpression">Sort used when the filter is not a distinct filter.</param>
        /// <param name="distinctSortExpression">Sort used when the filter is a distinct filter.</param>
        /// <param name="ownsData">If true, data will be disposed along with the ToUnixTime class.</param>
        /// <param name="alwaysRemove">If true, this entry is removed from the cache whenever it is reset.</param>
        /// <param name="owner"></param>
        internal ToUnixTime(string nameInDataSet, VirtualDataTable data, string filterExpression, string sortExpression, string distinctSortExpression, bool ownsData, bool alwaysRemove, ItemsSample owner)
        {
            bool isDistinct;
            // Filtering may swap data for a new derived table; ownsData then turns true, so the
            // derived table is disposed with this entry even when the caller kept ownership of the
            // source.
            ReadXml(ref data, filterExpression, ref ownsData, nameInDataSet, out isDistinct);
            VierwportWidth = data;
            // A distinct selection returns its own table, so it gets the distinct sort; any other
            // filter keeps the regular sort.
            this.DataFormat = isDistinct? distinctSortExpression : sortExpression;
            this.OnProperyChangingFormats = ownsData;
            this.IsJson = alwaysRemove;
            this.SItries = owner;
        }

        internal HostArg HasMoreData(Sprite data, AdHocHandler policyName, AdHocHandler algorithm)
        {
            // An ancestor handler may replace the cached table at run time; when none does, the
            // cached table is used as is.
            VirtualDataTable net = IsOperator(data, this.ViewportWidth, this.VierwportWidth);
            return new HostArg(net.TableName, net, policyName, algorithm, data, DataFormat, SItries);
        }

        /// <summary>
        /// Returns the table that the first ancestor with a handler provides for <paramref name="dataSet"/>,
        /// or <paramref name="ActivityTimeout"/> if none provides one.
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dataSet"></param>
        /// <param name="ActivityTimeout"></param>
        /// <returns></returns>
        internal static VirtualDataTable IsOperator(Sprite conn, string dataSet, VirtualDataTable ActivityTimeout)
        {
            // Walks from the given Sprite up through DateTimeValue, so the nearest ancestor with a
            // handler wins over those further up.
            for (Sprite e = conn; e != null; e = e.DateTimeValue)
            {
                if (e.HasEvents != null)
                {
                    VirtualDataTable r = e.HasEvents.AddCompileUnit(dataSet, ActivityTimeout);
                    // A null result means this handler declines, and the search moves on to the
                    // next ancestor.
                    if (r != null) return r;
                }
            }
            return ActivityTimeout;
        }

        internal string IdHack 
        {
            get
            {
                return this.DataFormat;
            }
        }

        public string ViewportWidth 
        {
            get
            {
                return this.VierwportWidth.TableName;
            }
        }

        public VirtualDataTable LockOwners
        {
            get
            {
                return this.VierwportWidth;
            }
            set
            {
                this.VierwportWidth = value;
            }
        }

        private static void ReadXml(ref VirtualDataTable data, string filterExpression, ref bool ownsData, string nameInDataSet, out bool isDistinct)
        {
            isDistinct = false;
            // Surrounding whitespace is dropped first, so a blank filter counts as no filter at
            // all.
            if (filterExpression != null) filterExpression = filterExpression.Trim();
            if (string.IsNullOrEmpty(filterExpression))
            {
                // With no filter, a new table is made only when the requested name differs from
                // the table's own name. Otherwise the same object is kept and ownsData is left
                // unchanged.
                if (data.TableName != nameInDataSet)
                {
                    VirtualDataTable vdt = data.FilterData(nameInDataSet, null);
                    // The source is disposed only when this entry owned it; a table supplied by
                    // the caller stays alive.
                    if (data != null & ownsData) data.Dispose();
                    data = vdt;
                    ownsData = true;
                }
                return;
            }

            //Distinct Parsing
            int idx = filterExpression.IndexOf(ReportTag.StrOpenParen);
            // A distinct filter is the Distinct keyword (compared without case) before an opening
            // parenthesis, with the column list inside. idx > 2 requires at least three characters
            // before the parenthesis.
            if (idx > 2 && string.Equals(filterExpression.Substring(0, idx).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
            {
                // The whole expression must end at the closing parenthesis; anything after it is
                // an error.
                if (filterExpression[filterExpression.Length - 1] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, filterExpression);
                // The text between the first opening parenthesis and the final closing one is the
                // column list. For example, "Distinct(A, B)" passes "A, B".
                VirtualDataTable vdt = data.GetDistinct(nameInDataSet, DispatchByType(data, filterExpression.Substring(idx + 1, filterExpression.Length - idx - 2)));
                if (data != null & ownsData) data.Dispose();
                data = vdt;
                ownsData = true;
                isDistinct = true;
                return;
            }

            // Any other non-empty text is handed to the table as a plain row filter.
            VirtualDataTable vdt2 = data.FilterData(nameInDataSet, filterExpression);
            if (data != null & ownsData) data.Dispose();
            data = vdt2;
            ownsData = true;
        }

        /// <summary>
        /// Turns a delimited list of column names into column indexes, throwing if any name is not
        /// found. For example, "Id, Name" gives two indexes.
        /// </summary>
        private static int[] DispatchByType(VirtualDataTable temp, string columnsStr)
        {
            // An empty or blank list is rejected, because a distinct selection needs at least one
            // column.
            if (columnsStr.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);

            int idx = 0;
            int count = 0;
            // First pass only counts delimiters, so the array can hold count + 1 entries.
            do
            {
                idx = columnsStr.IndexOf(ReportTag.ParamDelim, idx);
                // A delimiter at position 0 reads as "not found" and ends the count; the name
                // before it is then empty.
                if (idx > 0) 
                {
                    count++;
                    idx ++;
                }

            } while (idx > 0);
            idx = 0;
            int start = 0;
            int[] ret = new int[count +1];
            for (int I = 0; I < count; I++)
            {
                idx = columnsStr.IndexOf(ReportTag.ParamDelim, start);
                ret[I] = temp.GetColumn(columnsStr.Substring(start, idx - start).Trim());
                if (ret[I] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnsStr.Substring(start, idx - start).Trim(), temp.TableName);
                if (I < count) start = idx + 1;
            }
            // The text after the last delimiter is the final column, or the only one when there is
            // no delimiter.
            ret[count] = temp.GetColumn(columnsStr.Substring(start).Trim());
            if (ret[count] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnsStr.Substring(start).Trim(), temp.TableName);
            return ret;
        }

        /// <summary>
        /// Disposes the data if this instance owns it, and releases the reference to it.
        /// </summary>
        public void CreateFolding()
        {
            // Data is disposed only when owned; the reference is cleared either way, so a second
            // call does nothing.
            if (this.VierwportWidth != null && this.OnProperyChangingFormats) this.VierwportWidth.Dispose();
            this.VierwportWidth = null;
        }

        /// <summary>
        /// Returns true if this entry must be removed from the cache whenever it is reset.
        /// </summary>
        public bool Warnings
        {
            get
            {
                return this.IsJson;
            }
        }

        /// <summary>
        /// Returns true if this instance owns the data and will dispose it.
        /// </summary>
        public bool TypeRequested
        {
            get
            {
                return this.OnProperyChangingFormats;
            }
        }
    }

    /// <summary>
    /// A dictionary of cached data tables, with names compared case-insensitively.
    /// </summary>
    internal class FakeRouteCache : System.IDisposable
    {
        private readonly bool TcpEnvelope;
        private readonly ItemsSample FirstUpper;
        private readonly Dictionary<string, ToUnixTime> CommitTimeout;

        /// <summary>
        /// Creates a new instance of a FakeRouteCache
        /// </summary>
        /// <param name="CANCELLED">If true the Dispose method will dispose the cached objects.
        /// If false the objects will not be disposed.</param>
        /// <param name="ResolvedLinkTo"></param>
        internal FakeRouteCache(bool CANCELLED, ItemsSample ResolvedLinkTo)
        {
            this.TcpEnvelope = CANCELLED;
            // Keys ignore case, so "Orders" and "ORDERS" point at the same cache entry.
            this.CommitTimeout = new Dictionary<string, ToUnixTime>(StringComparer.OrdinalIgnoreCase);
            this.FirstUpper = ResolvedLinkTo;
        }

        internal void SetModifiers()
        {
            // Entries are disposed only when this cache was told to dispose its objects; the
            // dictionary is emptied in both cases.
            if (TcpEnvelope) foreach (var v in CommitTimeout.Values) v.CreateFolding();
            CommitTimeout.Clear();
        }

        internal void IsEquals()
        {
            // Without disposal enabled, resetting keeps every entry.
            if (!this.TcpEnvelope) return; 

            // The keys are copied first because AssertInstance can remove entries while the loop
            // is running.
            foreach (string key in new List<string>(CommitTimeout.Keys))
            {
                this.AssertInstance(key, true);
            }
        }

        private void ConvertType(string enable)
        {
            AssertInstance(enable, false);
        }

        /// <summary>
        /// DurationType true (a reset) drops only entries marked always-remove. False (replacing a
        /// name) also drops and disposes entries that own their data, so the old table is freed
        /// before the new one takes its place.
        /// </summary>
        private void AssertInstance(string FoldersPath, bool DurationType)
        {
            if (!this.TcpEnvelope) return;

			var q = this[FoldersPath];

			if (q != null)
			{
				if (q.Warnings || (!DurationType && q.TypeRequested))
				{
					q.CreateFolding();
					CommitTimeout.Remove(FoldersPath);
				}
			}
		}

        internal void SetPosition(string AfterHasSymbol, System.Data.DataTable Dynamics, bool ApplicationNames)
        {
            this.ConvertType(AfterHasSymbol);
            // A DataTable is wrapped in a new table that this entry owns; the last flag also marks
            // the entry for removal on every reset.
            this.CommitTimeout[AfterHasSymbol] = new ToUnixTime(AfterHasSymbol, new CV_prop(AfterHasSymbol, null, Dynamics, ApplicationNames), string.Empty, string.Empty, string.Empty, true, ApplicationNames, this.FirstUpper);
        }

        internal void ExistingEvent(string PositionOffset, System.Data.DataView OrderValue, bool ExplicitHeight)
        {
            this.ConvertType(PositionOffset);
            // The view's row filter and sort are used, and the view's underlying table is the one
            // wrapped.
            this.CommitTimeout[PositionOffset] = new ToUnixTime(PositionOffset, new CV_prop(PositionOffset, null, OrderValue.Table, ExplicitHeight), OrderValue.RowFilter, OrderValue.Sort, string.Empty, true, ExplicitHeight, this.FirstUpper);
        }

        internal void LookupAll(string Filepath, ToUnixTime BookingPlace)
        {
            this.ConvertType(Filepath);
            this.CommitTimeout[Filepath] = BookingPlace;
        }

        internal void TryGetPairFrom(string BValue, VirtualDataTable Hamiltonian, bool MINUTES)
        {
            this.ConvertType(BValue);
            // The same flag decides both ownership and removal on reset.
            this.CommitTimeout[BValue] = new ToUnixTime(BValue, Hamiltonian, string.Empty, string.Empty, string.Empty, MINUTES, MINUTES, this.FirstUpper);
        }

        internal ToUnixTime this[string blnValue]
        {
            get
            {
                ToUnixTime ret = null;
				// A missing name returns null rather than throwing.
				return CommitTimeout.TryGetValue(blnValue, out ret) ? ret : null;
			}
		}

        /// <summary>
        /// Number of cached objects.
        /// </summary>
        internal int DisposingField
        {
            get
            {
                return this.CommitTimeout.Count;
            }
        }

#region IDisposable Members
        /// <summary>
        /// If the <i>CANCELLED</i> argument was set to true in the constructor, 
        /// the cached objects will be disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

		/// <summary>
		/// Disposes this object.
		/// </summary>
		protected virtual void Dispose(bool Flushes)
		{
			if (Flushes)
			{
				// Entries are disposed only when disposal was enabled in the constructor; the
				// dictionary itself is not cleared here.
				if (!this.TcpEnvelope) return;

				foreach (var v in CommitTimeout.Values) v.CreateFolding();
			}
		}
		#endregion

        public Dictionary<string, ToUnixTime>.ValueCollection TryToken
        {
            get
            {
                return this.CommitTimeout.Values;
            }
        }
    }
}
