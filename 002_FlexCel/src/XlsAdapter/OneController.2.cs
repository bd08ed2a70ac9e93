/*
 * Abstract base for a controller that owns a list of items and a filtered array of RestClient
 * attributes. It forwards calculation calls to each item, writes itself through a MediaType
 * writer, and clones itself. SessionParam must run before SetEnd has anything to write, since
 * SetEnd returns at once while the attribute array is null. SetEnd writes the stored attributes,
 * then the optional flags, then each item, and finishes with MergeImpl. TestBit builds a new
 * instance through the subclass's ReplyError, copies each non-null item through
 * WhitespaceNode.GetDbCommand, and copies the attribute array.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal abstract class OneController<T> where T : XmlResponse
    {
        /// <summary>
        /// Null until SessionParam runs, and SetEnd writes nothing while it is null.
        /// </summary>
        private RestClient[] ClearJobs;
        protected List<T> AllValidators;

        internal abstract long IgnoreProxy { get; }
        internal abstract OneController<T> ReplyError();

        protected OneController()
        {
            AllValidators = new List<T>();
        }


        protected void SessionParam(QValueList ExpirationDate, bool Website)
        {
            List<RestClient> l = new List<RestClient>();
            // When Website is true, an extra attribute built from "invalid" and "true" goes first.
            // Incoming attributes named id, invalid, refreshOnLoad or upgradeOnRefresh are
            // dropped. Of these, invalid comes from the Website flag here, and refreshOnLoad and
            // upgradeOnRefresh come from the ReturnToken flag in SetEnd.
            if (Website) l.Add(new RestClient("", "invalid", "true", ""));
            foreach (RestClient a in ExpirationDate.WithStatusCode())
            {
                if (a.Calendars != "id" && a.Calendars != "invalid" && a.Calendars != "refreshOnLoad" && a.Calendars != "upgradeOnRefresh") l.Add(a);
            }
            this.ClearJobs = l.ToArray();
        }

        internal void SetEnd(MediaType IsDead, string TimeMillis, bool ReturnToken)
        {
            if (ClearJobs == null) return;
            IsDead.GetUsername(TimeMillis, true);
            foreach (RestClient a in ClearJobs)
            {
                // Attributes in the XML namespace-declaration namespace are skipped.
                if (a.VERSION == "http://www.w3.org/2000/xmlns/") continue;
                // For cacheId, the value written is this controller's IgnoreProxy, not the stored
                // attribute value.
                if(a.Calendars == "cacheId") IsDead.SetDropDups("cacheId", this.IgnoreProxy);
                else IsDead.PushNewItem(a.FileFlags, a.VERSION, a.Calendars, a.ParseLock);
            }
            if (ReturnToken)
            {
                IsDead.OpenAssembly("refreshOnLoad", true);
                IsDead.OpenAssembly("upgradeOnRefresh", true);
            }

            // Items are written only after all attributes and flags, and MergeImpl runs after
            // them.
            foreach (T Validator in this.AllValidators) Validator.RunIteration(IsDead);
            IsDead.MergeImpl();

        }

        #region Calc Methods

        internal void TestSlaveOk(TXlsCellRange CurrentLayer, int ImageFormats, int PaidDate, ParseMode HasStrongName)
        {
            for (int i = 0; i < AllValidators.Count; i++)
            {
                T Cmmn = AllValidators[i];
                if (Cmmn != null) Cmmn.GoHome(CurrentLayer, ImageFormats, PaidDate, HasStrongName);
            }
        }

        internal void TestGetIndexes(TXlsCellRange WasSuccessful, int AsDateTime, int RequiredText, ParseMode TimeExecution)
        {
            for (int i = 0; i < AllValidators.Count; i++)
            {
                T Cmmn = AllValidators[i];
                if (Cmmn != null) Cmmn.ChainMatches(WasSuccessful, AsDateTime, RequiredText, TimeExecution);
            }
        }

        internal void LoadBaml(int Northing, int SupportsMeta, IdType ReplaceMode)
        {
            for (int i = 0; i < AllValidators.Count; i++)
            {
                T Cmmn = AllValidators[i];
                if (Cmmn != null) Cmmn.DependsOnMsmq(Northing, SupportsMeta, ReplaceMode);
            }
        }

        #endregion

        internal virtual OneController<T> TestBit(ParseMode FixedInstances)
        {
            // ReplyError supplies an empty instance of the concrete subclass to fill.
            OneController<T> Res = ReplyError();
            for (int i = 0; i < AllValidators.Count; i++)
            {
                T Cmmn = AllValidators[i];
                if (Cmmn != null) Res.AllValidators.Add((T)(object)WhitespaceNode.GetDbCommand((WhitespaceNode)(object)Cmmn, FixedInstances));
            }

            if (this.ClearJobs != null)
            {
                // The clone gets its own array, so replacing elements in one does not affect the
                // other. The elements themselves are assigned, not cloned.
                Res.ClearJobs = new RestClient[ClearJobs.Length];
                for (int i = 0; i < ClearJobs.Length; i++)
                {
                    Res.ClearJobs[i] = ClearJobs[i];
                }
            }

            return Res;


        }
    }

}
