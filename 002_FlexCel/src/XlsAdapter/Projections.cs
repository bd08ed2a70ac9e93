/*
 * Maps OsFlavor values to their positions in the inherited list, so AddSort returns an existing
 * position instead of adding a duplicate. The DeleteBranch and GetRedirect overrides shift the
 * stored positions up or down by one around the affected position, keeping them aligned with the
 * list.
 */
namespace FlexCel.XlsAdapter
{
    internal class Projections: ChildPrivate<OsFlavor>
    {
        private readonly SqlQueryPager Redostack = new SqlQueryPager();

        /// <summary>
        /// AllModes tells the caller whether the returned position already existed (true) or was
        /// just added (false).
        /// </summary>
        internal int AddSort(OsFlavor PackingJsFile, out bool AllModes)
		{
            AllModes = true;
            int Id = -1;
            if (Redostack.TryGetValue(PackingJsFile, out Id)) return Id;

			TestMapByte(PackingJsFile);
            AllModes = false;
			return Changing - 1;
		}

        internal override void DeleteBranch(OsFlavor CurrentContext, int EventEntryHTML)
        {
            base.DeleteBranch(CurrentContext, EventEntryHTML);
            if (EventEntryHTML < Changing - 1)	SystemType(EventEntryHTML, 1);
            Redostack[CurrentContext] = EventEntryHTML;
        }

        internal override void GetRedirect(OsFlavor FooDependency, int OldPassword)
        {
            base.GetRedirect(FooDependency, OldPassword);
            if (Redostack.Count == 0) return;
            OsFlavor K = FooDependency;
            if (OldPassword <= Changing)SystemType(OldPassword + 1, -1);

            int Idx;
            if (Redostack.TryGetValue(K, out Idx) && Idx == OldPassword) Redostack.SendAsset(K, this, OldPassword);
        }

        private void SystemType(int LayoutNames, int LBraceToken)
        {
            // Loops over a copy of the keys so the map can be written inside the loop. For
            // example, a→2 and b→5 with SystemType(3, 1) becomes a→2 and b→6.
            foreach (OsFlavor Key in new System.Collections.Generic.List<OsFlavor>(Redostack.Keys))
            {
                if (Redostack[Key] >= LayoutNames) Redostack[Key] = Redostack[Key] + LBraceToken;
            }
        }
    }


}
