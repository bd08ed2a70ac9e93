/*
 * Builds a PDF structure tree for a workbook while its pages are tagged. Calls made between pages
 * queue entries in a FakePolicy1, created on demand. Each TagsInPage call reserves object ids from
 * the tagger, opening a NewsDialog element for the current sheet when none is open, then copies
 * the queued entries into it. After GetAssetUrls, the next page also writes that element and
 * records its SaveId. TagsTeardown writes any element still open and a root Workbook tag whose
 * children are the recorded ids.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;


namespace FlexCel.Render
{
    internal class CompilerAssign : IPdfTagActions
    {
        private FakePolicy1 FauxPassword;
        private NewsDialog SyncingUp;
        private int UriBaseV2;
        private bool AsymmetricKey;
        private readonly bool CommandDeploy;
        private TSheetType TypeLoaded;
        /// <summary>
        /// Id of the root Workbook element; it stays -1 until the first page is tagged.
        /// </summary>
        private int MaxBlobSize = -1;
        private readonly List<int> ThirdEvent = new List<int>();

        public CompilerAssign(bool structParams)
        {
            CommandDeploy = structParams;
            
        }

        #region IPdfTagActions

        public void TagsInPage(int pageElement, IPdfPageTagger tagger)
        {
            // Reserves the root id once, on the first page.
            if (MaxBlobSize <= 0) MaxBlobSize = tagger.GetObjectIds(1);

            if (SyncingUp == null)
            {
                int articleNumbering = tagger.GetObjectIds(1);
                // Ceiling division, for example a value of 10 and a divisor of 4 gives 9 / 4 + 1 =
                // 3; checked throws on overflow.
                int rows = checked((UriBaseV2 - 1) / Ensure.ShowNodes(CommandDeploy) + 1);
                if (rows < 1) rows = 1;
                // Chart sheets reserve no id here and pass -1.
                int cellsMin = TypeLoaded == TSheetType.Chart ? -1 : tagger.GetObjectIds(rows);
                int cellsMax = tagger.GetObjectIds(UriBaseV2);

                SyncingUp = new NewsDialog(articleNumbering, cellsMin, rows, cellsMax, UriBaseV2, CommandDeploy, TypeLoaded);
            }
            if (FauxPassword != null)
            {
                FauxPassword.OpenNamespace(SyncingUp, tagger);
                // Dropping the collector makes later calls start a new one instead of copying
                // entries twice.
                FauxPassword = null;
            }

            if (AsymmetricKey)
            {
                SyncingUp.PutPage(MaxBlobSize, tagger);
                ThirdEvent.Add(SyncingUp.SaveId);
                SyncingUp = null;

                AsymmetricKey = false;
            }
            
        }

        public void TagsTeardown(IPdfTeardownTagger tagger)
        {
            // Skips teardown when no page was ever tagged.
            if (MaxBlobSize < 0) return;

            if (SyncingUp != null)
            {
                SyncingUp.PutPage(MaxBlobSize, tagger);
                ThirdEvent.Add(SyncingUp.SaveId);
            }
            // Uses -1 as the parent id because the root has no parent.
            tagger.AddStructTag(MaxBlobSize, -1, ThirdEvent, "Workbook", null);
            
        }
        public void DefineRoles(IPdfRoleTag tagger)
        {
            // Maps each custom tag name to a standard PDF structure type.
            tagger.AddRole("Chart", "Figure");
            tagger.AddRole("Chartsheet", "Sect");
            tagger.AddRole("Diagram", "Figure");
            tagger.AddRole("Dialogsheet", "Sect");
            tagger.AddRole("Macrosheet", "Sect");
            tagger.AddRole("TextBox", "Art");
            tagger.AddRole("Workbook", "Document");
            tagger.AddRole("Worksheet", "Sect");
        }
        #endregion

        internal void GetAssetUrls()
        {
            AsymmetricKey = true;
        }

        internal void AfterInstall(TSheetType typ, int vMaxCol)
        {
            UriBaseV2 = vMaxCol;
            TypeLoaded = typ;
        }

        internal void LazyEnumerable(int row, string url, AdHocHandler v)
        {
            WriteStreamAcl();
            FauxPassword.AllText(row, url, v);
        }

        private void WriteStreamAcl()
        {
            if (FauxPassword == null) FauxPassword = new FakePolicy1();
        }

        internal void SetMaxDistance(int col, int v, int d)
        {
            WriteStreamAcl();
            FauxPassword.CreateApp(col, v, d);
        }

    }
}
