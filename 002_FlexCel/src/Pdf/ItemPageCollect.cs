/*
 * Collects the tagged content of one area: images with their alternate text, and table cells whose
 * marked-content ids are consecutive. It then hands them to an IPdfPageTagger as structure
 * elements. Callers record cells with ProcessError and images with AsLinked, then call AsBytes,
 * which takes object ids in blocks and passes the id ranges back to the NancyCookie table.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591
namespace FlexCel.Pdf
{
    /// <summary>
    /// Immutable record of one image: its marked-content id, its alternate text and its image kind.
    /// </summary>
    internal class LastfmBase
    {
        public readonly int OperatorRole;
        public readonly string RestorePending;
        public readonly GetImage SButton;

        public LastfmBase(int aMcid, string aAltText, GetImage aImageType)
        {
            OperatorRole = aMcid;
            RestorePending = aAltText;
            SButton = aImageType;
        }

        /// <summary>
        /// Structure tag name for this image: "Chart" for GetImage.Registration and "Figure" for
        /// every other kind.
        /// </summary>
        public string IsString
        {
            get
            {
                return TestReplace(SButton);
            }
        }



        /// <summary>
        /// Returns the name of the structure tag for an image. To be used when creating PDF tag contents.
        /// </summary>
        /// <param name="imageType"></param>
        /// <returns></returns>
        public static string TestReplace(GetImage imageType)
        {
            switch (imageType)
            {
                case GetImage.Registration:
                    return "Chart";
                default:
                    return "Figure";
            }
        }
    }

    internal class SpecialInput
    {
        List<LastfmBase> Images = new List<LastfmBase>();

        /// <summary>
        /// Number of cells in every row of the table, starting at the first row.
        /// </summary>
        List<int> CellsInRow = new List<int>();


        /// <summary>
        /// First row of the table. -1 if not in table.
        /// </summary>
        int FirstRow = -1;

        /// <summary>
        /// MCID of the first cell of the table. -1 if not in table.
        /// </summary>
        int FirstMcid = -1;
        /// <summary>
        /// Number of cells recorded so far. While it is zero no table has started, so the next
        /// ProcessError call sets FirstMcid and FirstRow.
        /// </summary>
        int CellCount = 0;
        internal void AsLinked(int mcid, string altText, GetImage imageType)
        {
            Images.Add(new LastfmBase(mcid, altText, imageType));
        }

        /// <summary>
        /// Cells must arrive with mcids FirstMcid, FirstMcid+1 and so on, and no row may be above
        /// FirstRow; otherwise an internal error is thrown. For example, the calls (row 5, mcid
        /// 10), (5, 11), (7, 12) give CellsInRow [2, 0, 1], and the skipped row 6 keeps zero cells.
        /// </summary>
        internal void ProcessError(int row, int col, int mcid)
        {
            if (CellCount == 0)
            {
                FirstMcid = mcid;
                FirstRow = row;
            }
            else
            {
                if (FirstMcid + CellCount != mcid)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                }

                if (row < FirstRow)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                }
            }
            CellCount++;

            for (int k = CellsInRow.Count; k <= row - FirstRow; k++)
            {
                CellsInRow.Add(0);
            }
            CellsInRow[row - FirstRow]++;
        }

        /// <summary>
        /// Cell object ids are handed out in the order the cells were recorded, so objectRow +
        /// cellIndex always pairs with FirstMcid + cellIndex. The TD parent is table.RecoverJobs()
        /// + FirstRow - 1 + j; with FirstRow 5, the first row's cells go under RecoverJobs() + 4.
        /// </summary>
        internal void AsBytes(NancyCookie table, IPdfPageTagger tagger)
        {
            if (table.ProjectItems)
            {
                int objectRow = tagger.GetObjectIds(CellCount);
                int cellIndex = 0;

                for (int j = 0; j < CellsInRow.Count; j++)
                {
                    table.WarningDisable(objectRow + cellIndex, FirstRow + j, CellsInRow[j]);
                    for (int k = 0; k < CellsInRow[j]; k++)
                    {
                        tagger.AddContentTag(objectRow + cellIndex, table.RecoverJobs() + FirstRow - 1 + j, FirstMcid + cellIndex, "TD", null);
                        cellIndex++;
                    }
                }
            }

            // Images are tagged after the table whether or not ProjectItems is set, each one under
            // table.PeakWorkingSet. The resulting id range is then passed to NullSafeTrim.
            int objectPos = tagger.GetObjectIds(Images.Count);
            for (int i = 0; i < Images.Count; i++)
            {
                tagger.AddContentTag(objectPos + i, table.PeakWorkingSet, Images[i].OperatorRole, Images[i].IsString, Images[i].RestorePending);
            }


            table.NullSafeTrim(new CloneContext(objectPos, Images.Count));
        }
    }
}
