using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class DtoType : CommonSteps, IPdfPageTagger, IPdfTagger
    {
        private readonly int Postion;
        private readonly List<int> ListName;

        public DtoType(ComponentDTO AverageRating, CatchClause SmallInteger, InsightWindow IsShadowing, int PurgeStorage)
            : base(AverageRating, SmallInteger, IsShadowing)
        {
            Postion = PurgeStorage;
            ListName = new List<int>();
        }

       



        #region IPdfPageTagger Members
        /// <summary>
        /// Adds a content tag. Used when calling PdfTagger.CreatePageTagger or PdfPageTagger.AddContentTag.
        /// </summary>
        /// <param name="HttpSource">The ObjNum of the content tag</param>
        /// <param name="MojePrezime">The page index (0 based).</param>
        /// <param name="IsDefaultPort">The index of the content tag.</param>
        /// <param name="VirtualPaths">The structure type of the content tag.</param>
        /// <param name="ViewModel">The language of the content tag. null or empty for no language.</param>
        public void AddContentTag(int HttpSource, int MojePrezime, int IsDefaultPort, string VirtualPaths, string ViewModel)
        {
            GenAccess(HttpSource, MojePrezime, VirtualPaths, ViewModel, () =>
                {
                    AQueryClause.TryGetIndex(ForPattern, TPdfToken.KName, IsDefaultPort);
                    AQueryClause.IntersectWith(ForPattern, TPdfToken.PgName, GeneralDTO.GetKeyNames(Postion));
                });

            // The list grows with -1 holes so tags can arrive in any index order.
            for (int i = ListName.Count; i <= IsDefaultPort; i++)
            {
                ListName.Add(-1);
            }
            ListName[IsDefaultPort] = HttpSource;
        }
        #endregion

        /// <summary>
        /// Writes the page's array of tag objects and returns its object number, or -1 when there
        /// are no tags.
        /// </summary>
        internal int PeekReturnsVal()
        {
            if (ListName.Count <= 0) return -1;
            int LocationId = EventId1.TestMin();

            GeneralDTO.Test0x0x0(EventId1, ForPattern, LocationId);

            SeatsReserved.ModifyBy(ForPattern, TGsubTable.IsVisible(TPdfToken.OpenArray));

            foreach (int s in ListName)
            {
                // Indexes never set are written as null to keep the positions.
                if (s < 0) SeatsReserved.DeleteFold2(ForPattern, TGsubTable.IsVisible(TPdfToken.NullText));
                else GeneralDTO.GetJobNames(ForPattern, s);
            }

            SeatsReserved.DeleteFold2(ForPattern, TGsubTable.IsVisible(TPdfToken.CloseArray));

            
            GeneralDTO.CreatePointer(ForPattern);
            return LocationId;
        }
    }
}
