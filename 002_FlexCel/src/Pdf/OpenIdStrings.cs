/*
 * Tags one page's content for a structure tree. AddContentTag writes a tagged object through
 * ShowWebPage, whose callback adds the K entry with the MCID and the Pg entry built from
 * FStructParents. It then records aObjId at index aMCID. FindBigWord1 later writes that list as an
 * array in a new object and returns that object's index, or -1 when nothing was tagged.
 */
using System.Linq;
using System.Collections.Generic;
using System;

using FlexCel.Core;

namespace FlexCel.Pdf 
{
    internal class OpenIdStrings : DynamicDrop, IPdfPageTagger, IPdfTagger
    {
        private int FStructParents;

        private List<int> FPageStructTags;

        #region Constructors

        public OpenIdStrings(LeafVFTPath aCos, ChunkedCons aDocument, ScriptResult aData, int aStructParents) : 
        base(aCos, aDocument, aData)
        {
            FStructParents = aStructParents;
            FPageStructTags = new List<Int32>();
        }

        #endregion

        #region IPdfPageTagger Members
        public void AddContentTag(int aObjId, int aParentObjId, int aMCID, string aTag, string aAttString)
        {
            ShowWebPage(aObjId, aParentObjId, aTag, aAttString, delegate()
                {
                    PolicyServer.RunTest(Cookies, TPdfToken.KName, aMCID);
                    PolicyServer.EnterIdle(Cookies, TPdfToken.PgName, PortableServer.Unprotect(FStructParents));
                });

            // Gaps are padded with -1: MCIDs 0 and 3 give [id0, -1, -1, id3].
            for (int i = FPageStructTags.Count; i <= aMCID; i++ )
                FPageStructTags.Add(-1);
            FPageStructTags[aMCID] = aObjId;
        }

        internal int FindBigWord1()
        {
            if (FPageStructTags.Count <= 0) return -1;

            // SetHeader and TryStart bracket the new object that holds the array.
            int pageIndex = SystemStats.GetNestedType();
            PortableServer.SetHeader(SystemStats, Cookies, pageIndex);
            ImportExpr.AddAssemblies(Cookies, TPdfTokens.GetString(TPdfToken.OpenArray));
            foreach (int i in FPageStructTags)
            {
                // Padding entries of -1 are written as null, and the rest as object references.
                if (i < 0)
                    ImportExpr.AnimateShow(Cookies, TPdfTokens.GetString(TPdfToken.NullText));
                else
                    PortableServer.PutBlockAsync(Cookies, i);
            }
            ImportExpr.AnimateShow(Cookies, TPdfTokens.GetString(TPdfToken.CloseArray));
            PortableServer.TryStart(Cookies);
            return pageIndex;
        }

        #endregion
    }
}
