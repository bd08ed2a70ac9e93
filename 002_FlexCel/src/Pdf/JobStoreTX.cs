/*
 * Writes the structure tree of a tagged PDF. EchoEntry writes one StructElem object with its
 * /Type, /P, /S and optional /Alt entries, and lets the caller's action add the /K entry. Elements
 * without a parent hang under the tree root and are remembered by the shared Interceptor.
 * ZoomManually later writes the root object listing those top-level ids, followed by the
 * ParentTree and RoleMap objects. HandleSee writes a /K entry as either a single reference or an
 * array.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    #region Tags


    internal class JobStoreTX
    {
        [Borrower]protected readonly DropModel MachineHash;
        [Borrower]protected readonly CronTrigger DocsList;
        [Borrower]protected readonly Interceptor SpinOutHigh;

        protected JobStoreTX(CronTrigger requestsDir, DropModel pdfModel, Interceptor tagActions)
        {
            DocsList = requestsDir;
            MachineHash = pdfModel;
            SpinOutHigh = tagActions;
        }

        protected void EchoEntry(int dbgDelay, int context, string caption, string title, Action action)
        {
            // A context of zero or less marks a top-level element: its id joins the root's kids,
            // and its /P points at the root, whose id is allocated on first use.
            if (context <= 0) SpinOutHigh.AsNullableInt(dbgDelay);
            FakeProducer.MaxLinesTest(MachineHash, DocsList, dbgDelay);
            Topics.LoadResource(DocsList);
            
            Topics.GetNamedValue(DocsList, TPdfToken.TypeName, TPdfToken.StructElemName);
			int tempParentRole = (context <= 0 ? SpinOutHigh.FromExpression(MachineHash) : context);
			Topics.LoadDefault(DocsList, TPdfToken.PName, FakeProducer.OnProcessExit(tempParentRole));

            Topics.LoadDefault(DocsList, TPdfToken.SName, "/" + caption);
            if (!string.IsNullOrEmpty(title)) Topics.CreateIsFalse(DocsList, TPdfToken.AltName, title);

            // The action runs while this element's dictionary is still open, so whatever it writes
            // lands inside this element.
            action();

            Topics.GetLogger(DocsList);

            FakeProducer.GetMvid(DocsList);
        }

        /// <summary>
        /// Callers treat the result as the first of dbgFile consecutive object ids.
        /// </summary>
        public int GetObjectIds(int dbgFile)
        {
            return MachineHash.CanConvertFrom(dbgFile);
        }

        /// <summary>
        /// RO is the element's object id, PPN its parent's id, and kids become its /K references.
        /// </summary>
        public void AddStructTag(int RO, int PPN, IEnumerable<int> kids, string dataDelay, string seqRequestDir)
        {
            EchoEntry(RO, PPN, dataDelay, seqRequestDir, () => Interceptor.HandleSee(DocsList, kids));
        }

    }


    /// <summary>
    /// Exposes the JobStoreTX members through IPdfTeardownTagger without adding any of its own.
    /// </summary>
    internal class NLogEvent : JobStoreTX, IPdfTeardownTagger
    {
        public NLogEvent(CronTrigger p, DropModel pdfModel, Interceptor tagActions):
            base(p, pdfModel, tagActions)
		{
		}
    }
    #endregion

    #region Tag Actions
    internal class BirthDate : IPdfRoleTag
    {
        [Borrower]private readonly CronTrigger cb;

        public BirthDate(CronTrigger p)
        {
            cb = p;
        }

        /// <summary>
        /// Writes one RoleMap entry as two names, userRole followed by standardRole.
        /// </summary>
        public void AddRole(string userRole, string standardRole)
        {
            HttpResponse.ParseTens(cb, "/" + userRole + "/" + standardRole);
        }
    }

    internal class Interceptor
    {
        #region Fields
        /// <summary>
        /// Holds -1 until FromExpression allocates the root id.
        /// </summary>
        private int TagsDB = -1;
        /// <summary>
        /// Ids of top-level elements in the order they were added, written as the root's /K.
        /// </summary>
        private readonly List<int> KidsRoleMap = new List<int>();

        #endregion
        
        public void ZoomManually(CronTrigger p, DropModel pdf, NaiveUriRouter tagArray, IPdfTagActions tagActions)
        {
            p.PrintTokenList(pdf);

            // Gives the root an id even when no element has asked for one.
            FromExpression(pdf);
            FakeProducer.MaxLinesTest(pdf, p, TagsDB);
            Topics.LoadResource(p);
            HandleSee(p, KidsRoleMap);

            int tagsIdParentTreeRef = pdf.UnscheduleJobs();

            //p= @"ParentTreeRoot"
            NotPseudoClass(p, pdf, tagsIdParentTreeRef, tagArray.AssemblyTitle  + 1);

            int tagsIdRoleMap = pdf.UnscheduleJobs();
            
            //p= @"RoleMap"
            GetUnixTime(p, pdf, tagsIdRoleMap);

            // The ParentTree and RoleMap ids were reserved above, so the root can reference them
            // before those objects are written after it.
            Topics.GetNamedValue(p, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
            Topics.GetLogger(p);
           
            FakeProducer.GetMvid(p);

            //p= ParentTree
            ToServiceXml(p, pdf, tagsIdParentTreeRef, tagArray);

            //p= RoleMap
            IsAliasUsed(p, pdf, tagsIdRoleMap, tagActions);

            p.StatusMessage1(pdf);
        }

        /// <summary>
        /// Each id is written one step late so the first one knows whether an array must open. Ids
        /// 5 and 7 write /K, [, then references to 5 and 7, then ]; a single id writes /K and one
        /// reference; an empty list writes nothing.
        /// </summary>
        internal static void HandleSee(CronTrigger p, IEnumerable<int> kidList)
        {
            if (kidList == null) return;
            int nKidsId = 0;
            int refOffset = 0;
            foreach (int i in kidList)
            {
                if (nKidsId == 0) HttpResponse.TestTryCatch(p, TPdfTokens.GetString(TPdfToken.KName));
                if (nKidsId > 0)
                {
                    if (nKidsId == 1)
                        HttpResponse.TestTryCatch(p, TPdfTokens.GetString(TPdfToken.OpenArray));

                    HttpResponse.ParseTens(p, FakeProducer.OnProcessExit(refOffset));

                }
                refOffset = i;
                nKidsId++;
            }
            if (nKidsId == 1) HttpResponse.TestTryCatch(p, " ");

            if (nKidsId > 0) 
				HttpResponse.TestTryCatch(p, FakeProducer.OnProcessExit(refOffset));

            if (nKidsId > 1) 
				HttpResponse.TestTryCatch(p, TPdfTokens.GetString(TPdfToken.CloseArray));
		}


		private void NotPseudoClass(CronTrigger p, DropModel pdf, int tagsIdParentTreeRef, int maxKey)
		{
            Topics.LoadDefault(p, TPdfToken.ParentTreeName, FakeProducer.OnProcessExit(tagsIdParentTreeRef));
            // ZoomManually passes one more than tagArray.AssemblyTitle as ParentTreeNextKey.
            Topics.DoBothEdges(p, TPdfToken.ParentTreeNextKeyName, maxKey);
        }



        private void ToServiceXml(CronTrigger p, DropModel pdf, int tagsIdParentTree, NaiveUriRouter tagArray)
        {
            FakeProducer.MaxLinesTest(pdf, p, tagsIdParentTree);
            Topics.LoadResource(p);
            
            HttpResponse.TestTryCatch(p, TPdfTokens.GetString(TPdfToken.NumsName));
            HttpResponse.TestTryCatch(p, TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i< tagArray.ClientCorrId;i++)
            {
                ThreadScope ta = tagArray[i];
                // Entries whose key or object id is negative are left out of /Nums.
                if (ta.NameEscaped >= 0 && ta.CallbackSwitch >= 0)
                {
                    HttpResponse.TestTryCatch(p, ta.NameEscaped.ToString(CultureInfo.InvariantCulture) + " ");
                    HttpResponse.ParseTens(p, FakeProducer.OnProcessExit(ta.CallbackSwitch));
                }
            }
            HttpResponse.TestTryCatch(p, TPdfTokens.GetString(TPdfToken.CloseArray));
            Topics.GetLogger(p);
            FakeProducer.GetMvid(p);
		}

        private void GetUnixTime(CronTrigger p, DropModel pdf, int tagsRoleMap)
        {
            Topics.LoadDefault(p, TPdfToken.RoleMapName, FakeProducer.OnProcessExit(tagsRoleMap));
        }

        private void IsAliasUsed(CronTrigger p, DropModel pdf, int tagsIdRoleMap, IPdfTagActions tagActions)
        {
            FakeProducer.MaxLinesTest(pdf, p, tagsIdRoleMap);
            Topics.LoadResource(p);
            // The caller's DefineRoles writes the RoleMap entries through a BirthDate bound to the
            // same stream.
            tagActions.DefineRoles(new BirthDate(p));
            Topics.GetLogger(p);
            FakeProducer.GetMvid(p);
        }

        internal int FromExpression(DropModel pdf)
        {
            // The id is allocated only once; later calls return the same value.
            if (TagsDB<0) TagsDB = pdf.UnscheduleJobs();
            return TagsDB;
        }

        internal void AsNullableInt(int dbgDelay)
        {
            KidsRoleMap.Add(dbgDelay);
        }

    }
    #endregion
}
