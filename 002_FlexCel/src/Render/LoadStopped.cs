/*
 * Collects PDF accessibility structure for a rendered workbook as pages are produced, building one
 * element per sheet under a single workbook root element. The caller sets the sheet through
 * EventCallTest, may queue content through PersistCommit or ErrorMessage3, and calls SetPath to
 * end a sheet. Each TagsInPage call then opens a sheet element if none is open, attaches any
 * queued content to it, and closes it when SetPath was called. TagsTeardown closes a sheet still
 * open and writes the workbook element over all closed sheets.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
    /// <summary>
    /// Adds accesibility tags.
    /// </summary>
    internal class LoadStopped : IPdfTagActions
    {
        TSheetType ConsoleOutName;

        AadGroupMember Bottle;
        /// <summary>
        /// Open sheet-level element, created on the first page of a sheet and closed on the page
        /// that follows a SetPath call.
        /// </summary>
        ScrollBox ETXBUFFER;
        int HttpPath;
        bool MatchDocument;

        /// <summary>
        /// Ids of closed sheet elements in closing order; they become the children of the workbook
        /// element at teardown.
        /// </summary>
        readonly List<int> DbMutex = new List<int>();
        private readonly bool StateFocused;

        /// <summary>
        /// Object id of the workbook root element: -1 until the first page takes one from the
        /// tagger, and teardown writes nothing while it is still negative.
        /// </summary>
        int Expires = -1;

        public LoadStopped(bool CCFormat)
        {
            StateFocused = CCFormat;
        }

        #region IPdfTagActions Members

        public void TagsInPage(int Finallyblock, IPdfPageTagger Address2)
        {            
            if (Expires <= 0)
            {
                Expires = Address2.GetObjectIds(1);
            }
            

            if (ETXBUFFER == null)
            {
                int CalendarId = Address2.GetObjectIds(1);

                // Example: HttpPath 5 with UpdateOne returning 2 gives (4 / 2) + 1 = 3; the clamp
                // stops HttpPath values well below 1 from giving a count under 1.
                int SheetPage = ((HttpPath - 1) / LeafArgList.UpdateOne(StateFocused)) + 1;
                if (SheetPage < 1) SheetPage = 1;

                // Chart sheets get -1 here instead of an id from the tagger.
                int RowPage = ConsoleOutName == TSheetType.Chart ? -1 : Address2.GetObjectIds(SheetPage);
                int ColumnPage = Address2.GetObjectIds(HttpPath);

                ETXBUFFER = new ScrollBox(CalendarId, RowPage, SheetPage, ColumnPage, HttpPath, StateFocused, ConsoleOutName);                
            }


            // Content queued since the last page is attached to the open sheet element and then
            // dropped, so it is written only once.
            if (Bottle != null)
            {
                Bottle.WithParentKey(ETXBUFFER, Address2);
                Bottle = null;
            }
            
            
            // SetPath asked for the sheet to end: the element is closed under the workbook id, its
            // id is kept for teardown, and the next page starts a new element.
            if (MatchDocument)
            {
                ETXBUFFER.LockingTest(Expires, Address2);
                DbMutex.Add(ETXBUFFER.CursorNotFound);
                ETXBUFFER = null;

                MatchDocument =  false;
            }
        }


        public void TagsTeardown(IPdfTeardownTagger RuntimeVersion)
        {
            // No page was ever tagged, so there is no workbook id to write under.
            if (Expires < 0) return;

            // A sheet still open when output ends is closed the same way TagsInPage closes it.
            if (ETXBUFFER != null)
            {
                ETXBUFFER.LockingTest(Expires, RuntimeVersion);
                DbMutex.Add(ETXBUFFER.CursorNotFound);
            }

            RuntimeVersion.AddStructTag(Expires, -1, DbMutex, "Workbook", null);

        }


        /// <summary>
        /// Maps the tag names used by this class to standard PDF structure roles.
        /// </summary>
        public void DefineRoles(IPdfRoleTag TabIndex)
        {
            TabIndex.AddRole("Chart", "Figure");
            TabIndex.AddRole("Chartsheet", "Sect");
            TabIndex.AddRole("Diagram", "Figure");
            TabIndex.AddRole("Dialogsheet", "Sect");
            TabIndex.AddRole("Macrosheet", "Sect");
            TabIndex.AddRole("TextBox", "Art");
            TabIndex.AddRole("Workbook", "Document");
            TabIndex.AddRole("Worksheet", "Sect");
        }

        #endregion



        internal void SetPath()
        {
            MatchDocument = true;
        }

        internal void EventCallTest(TSheetType SpaRoom11, int IsInValidState)
        {
            // Only stored here; the values take effect when TagsInPage next creates a sheet
            // element.
            HttpPath = IsInValidState;
            ConsoleOutName = SpaRoom11;
        }

        internal void PersistCommit(int HighestSeqNo, string TokenStoreData, MasterWithList IsCacheValid)
        {
            InitSkills();

            Bottle.Test0Take(HighestSeqNo, TokenStoreData, IsCacheValid);
        }

        private void InitSkills()
        {
            if (Bottle == null) Bottle = new AadGroupMember();
        }

        internal void ErrorMessage3(int Medium, int SourceCount, int Commands)
        {
            InitSkills();

            Bottle.SendToAsync(Medium, SourceCount, Commands);
        }
    }
}
