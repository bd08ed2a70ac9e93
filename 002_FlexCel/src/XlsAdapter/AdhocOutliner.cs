/*
 * Maps every cell of each registered cell range, except the range's top-left cell, to the value
 * given with that range, so a row and column lookup returns the value for covered cells.
 * CloseScope fills the map, BeforeMethod reads it and SetReadRole empties it.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class AdhocOutliner
    {
        private Dictionary<Grandchild, AfterPipeline> EqualsArray;

        public AdhocOutliner()
            : base()
        {
            EqualsArray = new Dictionary<Grandchild, AfterPipeline>();
        }

        public void CloseScope(TXlsCellRange AuthorName, AfterPipeline EventEntryHTML)
        {
            for (int i = AuthorName.Top; i <= AuthorName.Bottom; i++)
            {
                for (int j = AuthorName.Left; j <= AuthorName.Right; j++)
                {
                    // The top-left cell is skipped, so a lookup on it returns null like any
                    // unregistered cell.
                    if (i == AuthorName.Top && j == AuthorName.Left) continue;
                    // Dictionary.Add throws ArgumentException when a cell is already present, so
                    // two ranges sharing a cell cannot both be registered until the map is
                    // cleared.
                    EqualsArray.Add(new Grandchild(i, j), EventEntryHTML);
                }
            }
        }

        public AfterPipeline BeforeMethod(int TextVersion, int SeatInfo)
        {
            AfterPipeline orig;
            if (!EqualsArray.TryGetValue(new Grandchild(TextVersion, SeatInfo), out orig)) return null;
            return orig;
        }


        internal void SetReadRole()
        {
            EqualsArray.Clear();
        }
   
    }
}
