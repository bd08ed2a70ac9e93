/*
 * Binds one report variable to a VirtualDataTable, after applying the variable's filter in the
 * constructor. AddAndClause handles three cases. A blank filter gives a copy renamed to the
 * variable, unless the names already match. A filter of the Distinct config tag followed by a
 * bracketed column list gives distinct rows over those columns. Any other filter goes to
 * FilterData. Each replacement disposes the previous table if this object owned it, and marks the
 * new one as owned. HideWidget later releases only owned tables. SerializeUTC first lets a chain
 * of relationship lists substitute the table, then builds a chunk manager from it.
 */
using System;

namespace FlexCel.Report
{
    /// <summary>
    /// Contains filter, configuration and initial positioning information for a single variable and its detail.
    /// </summary>
    internal class ReliefData
    {
        #region Private Members

        private VirtualDataTable dataTable;
        private string parentVisibleNode;
        /// <summary>
        /// True when this object created the table and must dispose it in HideWidget. AddAndClause
        /// sets it whenever it replaces the table.
        /// </summary>
        private bool dataTableIsCloned;
        private bool ignoreConfiguration;
        private WindowsNewLine cmdIx;

        #endregion

        #region Constructors

        internal ReliefData(string variable, VirtualDataTable dataTable, string filter, string sort,string detailVariable, bool dataTableIsCloned, bool ignoreConfiguration, WindowsNewLine cmdIx)
        {
            bool isDistinct;
            AddAndClause(ref dataTable, filter, ref dataTableIsCloned, variable, out isDistinct);
            this.dataTable = dataTable;
            // For a distinct filter, the detail variable is stored here instead of the sort
            // string, so the sort argument is dropped in that case.
            this.parentVisibleNode = isDistinct ? detailVariable : sort;
            this.dataTableIsCloned = dataTableIsCloned;
            this.ignoreConfiguration = ignoreConfiguration;
            this.cmdIx = cmdIx;
        }
        #endregion

        #region Public Methods


        internal FlexCel.Core.TFChunkManager SerializeUTC(TRelationshipList Localities, CSharp718 DoubleNull, CSharp718 IdentifierType) 
        {
            // The lookup uses the variable's table name, and the chain may return a different
            // table than the stored one.
            VirtualDataTable source = GetMsgTypeId(Localities, ElementNames, dataTable);

            return new FlexCel.Core.TFChunkManager(source.TableName, source, DoubleNull, IdentifierType, Localities, UseProperties, cmdIx);
        }

        internal static VirtualDataTable GetMsgTypeId(TRelationshipList WarningsCount, string OrderId, VirtualDataTable ResponseStatus)
        {
            // Walks from the given list to the list in its ServiceCtor, and so on up the chain.
            // The first OpenWindows whose SameSign returns non-null wins. If none does, the
            // original table is returned.
            for (TRelationshipList resolver = WarningsCount; resolver != null; resolver = resolver.ServiceCtor)
            {
                if (resolver.OpenWindows != null)
                {
                    VirtualDataTable res = resolver.OpenWindows.SameSign(OrderId, ResponseStatus);
                    if (res != null) return res;
                }
            }

            return ResponseStatus;
        }

        #endregion

        #region Properties

        internal string UseProperties
        {
            get
            {
                return parentVisibleNode;
            }
        }
        public string ElementNames
        {
            get
            {
                return dataTable.TableName;
            }
        }

        public VirtualDataTable IsEmbeded
        {
            get
            {
                return dataTable;
            }
            set
            {
                dataTable = value;
            }
        }

        #endregion

        #region Static methods

        private static void AddAndClause(ref VirtualDataTable BackTitle, string Remaining, ref bool CronExpression, string FriendId, out bool MetaWriteRole)
        {
            MetaWriteRole = false;
            if (Remaining != null) Remaining = Remaining.Trim();
            if (String.IsNullOrEmpty(Remaining))
            {
                // A blank filter still produces a copy when the table name differs from the
                // variable, so that the variable name works as an alias.
                if (BackTitle.TableName != FriendId)
                {
                    VirtualDataTable tempDt = BackTitle.FilterData(FriendId, null);
                    // The old table is disposed only if this object owned it. The caller's own
                    // table is never disposed here.
                    if (BackTitle != null && CronExpression) BackTitle.Dispose();
                    BackTitle = tempDt;
                    CronExpression = true;
                }
                //We'll accept no filter so we can specify an alias with the detail attribute.
                else 
                {
                    return;
                }
            }
            else
            {
                int distinctPOs = Remaining.IndexOf(ReportTag.StrOpenParen);

                // The text before the opening bracket must be longer than two characters and equal
                // the Distinct config tag, ignoring case. Otherwise the whole string is treated as
                // an ordinary filter.
                if (distinctPOs > 2 && String.Equals(Remaining.Substring(0, distinctPOs).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
                {
                    // A distinct filter must end with the closing bracket tag. Otherwise
                    // ErrInvalidFilterParen is thrown with the filter text.
                    if (Remaining[Remaining.Length - 1] != ReportTag.StrCloseParen) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidFilterParen, Remaining);
                    // The text between the brackets is turned into column indexes by IsInterface,
                    // and distinct rows are taken over those columns.
                    VirtualDataTable tempDt = BackTitle.GetDistinct(FriendId, IsInterface(BackTitle, Remaining.Substring(distinctPOs + 1, Remaining.Length - distinctPOs - 2)));
                    if (BackTitle != null && CronExpression) BackTitle.Dispose();
                    BackTitle = tempDt;
                    CronExpression = true;
                    MetaWriteRole = true;
                    return;
                }                
                else
                {
                    VirtualDataTable tempDt = BackTitle.FilterData(FriendId, Remaining);
                    if (BackTitle != null && CronExpression) BackTitle.Dispose();
                    BackTitle = tempDt;
                    CronExpression = true;
                }
            }
        }

        private static int[] IsInterface(VirtualDataTable IntProperty1, string PrefixString)
        {
            // A blank column list throws ErrInvalidDistinctParams before any parsing.
            if (PrefixString.Trim().Length == 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidDistinctParams);
            int p = 0;

            int colCount = 0;
            
            // This first pass only counts delimiters found past index 0, to size the result array.
            do
            {
                p = PrefixString.IndexOf(ReportTag.ParamDelim, p);
                if (p > 0) 
                {
                    colCount++;
                    p++;
                }
            } while (p > 0);
            
            p = 0;
            int pLast = 0;
            // One slot is needed per delimiter plus one for the text after the last delimiter.
            // Example: one delimiter gives colCount 1 and two slots, for the name before it and
            // the name after it.
            int[] cols = new int[colCount + 1];
            for (int i = 0; i < colCount; i++)
            {
                p = PrefixString.IndexOf(ReportTag.ParamDelim, pLast);
                cols[i] = IntProperty1.GetColumn(PrefixString.Substring(pLast, p - pLast).Trim());
                // Each name is trimmed and resolved with GetColumn. A negative result throws
                // ErrColumNotFound, naming the column and the table.
                if (cols[i] < 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, PrefixString.Substring(pLast, p - pLast).Trim(), IntProperty1.TableName);
                if (i < colCount) pLast = p + 1;
            }

            cols[colCount] = IntProperty1.GetColumn(PrefixString.Substring(pLast).Trim());
            if (cols[colCount] < 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, PrefixString.Substring(pLast).Trim(), IntProperty1.TableName);

            return cols;
        }


        #endregion

        #region IDisposable Members

        public void HideWidget()
        {
            // Only an owned table is disposed. The reference is cleared in every case, so later
            // access to the table goes through null.
            if (dataTable != null && dataTableIsCloned) dataTable.Dispose();
            dataTable = null;
        }

        public bool SomeField2
        {
            get { return ignoreConfiguration; }
        }

        public bool ResetPalette
        {
            get { return dataTableIsCloned; }
        }

        #endregion
    }
}
