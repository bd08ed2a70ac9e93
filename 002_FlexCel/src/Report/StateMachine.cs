/*
 * Keeps the data tables a report reads from, each possibly filtered or reduced to distinct rows,
 * and records which tables must be disposed. StateMachine builds its table in the constructor
 * through Augment and LoadModuleFile and remembers whether it owns the result. Before creating a
 * BuiltinTypes, it resolves the table name through a Subscribe chain. AttrRegSym stores
 * StateMachine entries by case-insensitive name and, when created with disposal enabled, releases
 * an entry's table before the name is reused, when it is cleared and when it is disposed.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
    /// <summary>
    /// Holds a data table, optionally filtered or made distinct.
    /// </summary>
    internal class StateMachine
    {
        /// <summary>
        /// The current table; CheckRed records whether this instance owns it.
        /// </summary>
        [Borrower]
        private VirtualDataTable DEFAULT;
        /// <summary>
        /// Chosen in the constructor: RequiresSSL when a DISTINCT clause was applied, IsAccessor
        /// otherwise.
        /// </summary>
        private readonly string NotReady;
        /// <summary>
        /// True when DEFAULT is owned here, so TestFloat must dispose it.
        /// </summary>
        private readonly bool CheckRed;
        /// <summary>
        /// Exposed as IndexCount; AttrRegSym.GetVenueAsync releases entries that have it set.
        /// </summary>
        private readonly bool DefaultSigSize;
        private readonly TypeRankPair MetaWriteRoles;

        public VirtualDataTable PurgingStore
        {
            get { return DEFAULT; }
            set { DEFAULT = value; }
        }

        public string TypeFormat
        {
            get { return this.DEFAULT.TableName; }
        }

        internal string EncryptedKey
        {
            get { return NotReady; }
        }

        internal StateMachine(string ConstructorMap, VirtualDataTable Configurates, string ParameterCount, string IsAccessor, string RequiresSSL,
            bool AbsolutePath, bool RollbackCalled, TypeRankPair CancelAdjust)
        {
            bool isDistinct;
            // Augment may replace the table and set AbsolutePath to true when it creates a new
            // one, so ownership is read only after the call.
            Augment(ref Configurates, ParameterCount, ref AbsolutePath, ConstructorMap, out isDistinct);
            this.DEFAULT = Configurates;
            this.NotReady = isDistinct? RequiresSSL: IsAccessor;
            this.CheckRed = AbsolutePath;
            this.DefaultSigSize = RollbackCalled;
            this.MetaWriteRoles = CancelAdjust;

        }


        internal BuiltinTypes ToName(Subscribe Manufacture, SqlCeDialect JobInstance, SqlCeDialect WeeklyToken)
        {
            // The table is first looked up by name through the Subscribe chain; the stored table
            // is used only when no link supplies one.
            VirtualDataTable ControlType = Counter(Manufacture, TypeFormat, this.DEFAULT);
            return new BuiltinTypes(ControlType.TableName, ControlType, JobInstance, WeeklyToken, Manufacture, this.NotReady, this.MetaWriteRoles);
        }

        /// <summary>
        /// Walks from the given Subscribe through its SpaRoom1 links, asking each FirstChild for a
        /// table under CurrentNode; the first non-null answer wins, so a match at the second link
        /// hides any match at the third. A null chain returns HeaderView unchanged.
        /// </summary>
        internal static VirtualDataTable Counter(Subscribe SchemaSet, string CurrentNode, VirtualDataTable HeaderView)
        {
            Subscribe ParInfo = SchemaSet;
            while (ParInfo != null)
            {
                if (ParInfo.FirstChild != null)
                {
                    VirtualDataTable TestDecLib = ParInfo.FirstChild.GetMemberList(CurrentNode, HeaderView);
                    if (TestDecLib != null) return TestDecLib;
                }
                ParInfo = ParInfo.SpaRoom1;
            }
            return HeaderView;
        }


        /// <summary>
        /// Applies either a filter or a DISTINCT(columns) clause to the table.
        /// </summary>
        private static void Augment(ref VirtualDataTable ProxyFormat, string Forename, ref bool NotNullOne, string PictureUrl, out bool Outputs)
        {
            // Replaces the table in place; NotNullOne tells the caller whether it now owns the
            // table, and Outputs tells it whether a DISTINCT clause was applied.
            Outputs = false;
            if (Forename != null) Forename = Forename.Trim();
            // With no filter text, a new table is made only when its name must differ from the
            // source, and FilterData with a null filter yields a copy under PictureUrl.
            if (string.IsNullOrEmpty(Forename))
            {
                if (ProxyFormat.TableName != PictureUrl)
                {
                    VirtualDataTable vd = ProxyFormat.FilterData(PictureUrl, null);
                    // The old table is disposed only if the caller already owned it; every
                    // replacement made here is owned.
                    if (ProxyFormat != null && NotNullOne) ProxyFormat.Dispose();
                    ProxyFormat = vd;
                    NotNullOne = true;
                }
                return;
            }

            int PostParams = Forename.IndexOf(ReportTag.StrOpenParen);

            // A DISTINCT clause needs the Distinct tag before an opening paren found past index 2
            // and a closing paren as the last character; the text between the parens becomes the
            // column list. Any other text is used as a filter.
            if (PostParams > 2 && String.Equals(Forename.Substring(0, PostParams).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
            {
                if (Forename[Forename.Length - 1] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, Forename);
                VirtualDataTable vd = ProxyFormat.GetDistinct(PictureUrl, LoadModuleFile(ProxyFormat, Forename.Substring(PostParams + 1, Forename.Length - PostParams - 2)));
                if (ProxyFormat != null && NotNullOne) ProxyFormat.Dispose();
                ProxyFormat = vd;
                NotNullOne = true;
                Outputs = true;
            }
            else
            {
                VirtualDataTable vd = ProxyFormat.FilterData(PictureUrl, Forename);
                if (ProxyFormat != null && NotNullOne) ProxyFormat.Dispose();
                ProxyFormat = vd;
                NotNullOne = true;
            }
        }

        /// <summary>
        /// Turns a delimited column list into column indexes. One pass counts delimiters, and a
        /// second slices and trims the names between them, so two delimiters give three indexes.
        /// Blank text or an unknown column name throws.
        /// </summary>
        private static int[] LoadModuleFile(VirtualDataTable PositionMode, string RotateCCW)
        {
            if (RotateCCW.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);
            int ba = 0;
            int Cant = 0;
            do
            {
                ba = RotateCCW.IndexOf(ReportTag.ParamDelim, ba);
                if (ba > 0)
                {
                    Cant++;
                    ba++;
                }
            } while (ba > 0);

            ba = 0;
            int st = 0;
            int[] cols = new int[Cant + 1];
            for (int i = 0; i < Cant; i++)
            {
                ba = RotateCCW.IndexOf(ReportTag.ParamDelim, st);
                cols[i] = PositionMode.GetColumn(RotateCCW.Substring(st, ba - st).Trim());
                if (cols[i] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, RotateCCW.Substring(st, ba - st).Trim(), PositionMode.TableName);
                if (i < Cant) st = ba + 1;
            }
            // The text after the last delimiter, or the whole text when there is no delimiter,
            // fills the final slot.
            cols[Cant] = PositionMode.GetColumn(RotateCCW.Substring(st).Trim());
            if (cols[Cant] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, RotateCCW.Substring(st).Trim(), PositionMode.TableName);
            return cols;
        }

    
        /// <summary>
        /// Disposes the table only when it is owned, and clears the reference either way, so a
        /// later call does nothing.
        /// </summary>
        public void TestFloat()
        {
            if (DEFAULT != null && CheckRed) DEFAULT.Dispose();
            DEFAULT = null;
        }

        public bool IndexCount
        {
            get
            {
                return DefaultSigSize;
            }
        }

        public bool CacheDiscovery
        {
            get
            {
                return CheckRed;
            }
        }


    }

    /// <summary>
    /// Keeps status of all queries processed. 
    /// </summary>
    internal class AttrRegSym: IDisposable
    {
        /// <summary>
        /// When false, this registry never disposes tables and PostEvent never drops entries.
        /// </summary>
        private readonly bool Overridable;
        /// <summary>
        /// Keyed case-insensitively, so names that differ only in case share one entry.
        /// </summary>
        private readonly Dictionary<string, StateMachine> StringField;
        private readonly TypeRankPair ParamPathKey;
 

    
        internal AttrRegSym(bool EmployerIds, TypeRankPair PageEnumerator)
        {
            this.Overridable = EmployerIds;
            this.StringField = new  Dictionary<string, StateMachine>(StringComparer.OrdinalIgnoreCase);
            ParamPathKey = PageEnumerator;
        }

        internal void DrawLine()
        {
            if (this.Overridable)
                foreach (StateMachine StdService in this.StringField.Values) StdService.TestFloat();
            this.StringField.Clear();
        }

        /// <summary>
        /// Releases entries flagged by IndexCount; the keys are copied first because PostEvent
        /// removes dictionary entries during the loop.
        /// </summary>
        internal void GetVenueAsync()
        {
            if (!Overridable) return;
            List<string> doc = new List<string>(this.StringField.Keys);
            foreach (string S in doc) this.PostEvent(S, true);

        }

        private void TestOneSecond(string LoggerOrdinal)
        {
            this.PostEvent(LoggerOrdinal, false);
        }


        /// <summary>
        /// With IssueDate true, only IndexCount entries are released; with false, entries that own
        /// their table are released too. Missing names are ignored.
        /// </summary>
        private void PostEvent(string MainToolBar, bool IssueDate)
        {
            if (!this.Overridable) return;
            StateMachine Ta = this[MainToolBar];
            if (Ta != null)
            {
                if (Ta.IndexCount || (!IssueDate && Ta.CacheDiscovery))
                {
                    Ta.TestFloat();
                    this.StringField.Remove(MainToolBar);
                }
            }
        }

        /// <summary>
        /// The previous entry under this name is released first when PostEvent's rules allow, so
        /// its table is not orphaned by the overwrite.
        /// </summary>
        internal void SetCapacity(string MINUTES, StateMachine AddReferences)
        {
            this.TestOneSecond(MINUTES);
            this.StringField[MINUTES] = AddReferences;
        }
        internal void StartSearch(string ActionName, VirtualDataTable EmptySubject, bool Deselect)
        {
            this.TestOneSecond(ActionName);
            // Empty filter text means no filter, and Deselect sets both ownership and IndexCount
            // for the new entry; ownership becomes true anyway when Augment copies the table under
            // a different name.
            this.StringField[ActionName] = new StateMachine(ActionName, EmptySubject, string.Empty, string.Empty, string.Empty, Deselect, Deselect, ParamPathKey);
        }

        internal StateMachine this[string IsArray]
        {
            get
            {
                StateMachine Mt = null;
                // A missing name returns null instead of throwing.
                if (this.StringField.TryGetValue(IsArray, out Mt)) return Mt;
                return null;
            }
        }

        internal int TypeOfParsing
        {
            get { return this.StringField.Count; }
        }

        #region " IDisposable "

        /// <summary>
        /// Disposes the stored tables.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Tables are disposed only when Overridable is set, and the entries stay in the
        /// dictionary.
        /// </summary>
        protected virtual void Dispose(bool PublicProperty)
        {
            if (PublicProperty)
            {
                if (!this.Overridable) return;
                foreach (StateMachine StdService in this.StringField.Values) StdService.TestFloat();
            }
        }
        #endregion

        public Dictionary<string, StateMachine>.ValueCollection Negotiate
        {
            get
            {
                return StringField.Values;
            }
        }
    }

}
