/*
 * Builds tagged-PDF structure entries for a table: one TR entry per row and one Table entry per
 * block of rows. Blocks hold Discriminator rows, so with trueStyle each table has at most 8000
 * rows, and otherwise all rows fall in one table. PutBlockImpl gathers each row's child entries
 * before UnloadSymbols writes them.
 */
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    internal class GradientTool
    {
        public readonly int FavoriteColor;
        public readonly int StateHasItems;
        public readonly int YyFinal;

        private List<SimpleService>[] Aliases;

        public readonly int Discriminator;

        public GradientTool(int baseStructId, int bookmarksStructId, int yUpAxisStructId, int patternCount, bool trueStyle)
        {
            FavoriteColor = baseStructId;
            StateHasItems = bookmarksStructId;
            YyFinal = yUpAxisStructId;
            Aliases = new List<SimpleService>[patternCount];
            Discriminator = ParseDateIso(trueStyle);
        }

        internal void UnloadSymbols(int page, IPdfTagger tagger)
        {
            int patternCount = PatternCount;
            for (int i = 0; i < patternCount; i++)
            {
                // Row i gets id YyFinal + i under table FavoriteColor + i / Discriminator; with
                // 8000 rows per table, row 16500 goes to table FavoriteColor + 2.
                tagger.AddStructTag(YyFinal + i, FavoriteColor + i / Discriminator, GetWedges(i), "TR", null);
            }

            // GetUseBlock clamps the last block, so with 20000 rows table 2 lists rows 16000 to
            // 19999.
            for (int pl = 0; pl < StateHasItems; pl++)
            {
                tagger.AddStructTag(FavoriteColor + pl, page, GetUseBlock(patternCount, pl), "Table", null);

            }
        }

        private int PatternCount
        {
            get
            {
                return Aliases.Length;
            }
        }

        private IEnumerable<int> GetWedges(int patternNo)
        {
            var l=Aliases[patternNo];
            if (l != null)
                foreach (var shd in l)
                    for (int k = 0; k < shd.SubSource; k++)
                        yield return YyFinal + shd.ExpectedJson + k;
        }

        private IEnumerable<int> GetUseBlock(int patternCount, int pl)
        {
            int xMax = (pl + 1) * Discriminator;
            if (xMax > patternCount) xMax = patternCount;
            for (int i = pl * Discriminator; i < xMax; i++)
                yield return YyFinal + i;
        }

        /// <summary>
        /// xPos is one-based; a row's list is created on its first entry.
        /// </summary>
        internal void PutBlockImpl(int pattern, int xPos, int count)
        {
            if (Aliases[xPos - 1] == null)
                Aliases[xPos - 1] = new List<SimpleService>();

            Aliases[xPos - 1].Add(new SimpleService(pattern, count));
        }


        internal static int ParseDateIso(bool trueStyle)
        {
            return trueStyle ? 8000 : int.MaxValue;
        }
    }

}
