/*
 * Maps an encoded (row, col) key to the Wrapping entries at that cell. AsNormal adds entries one
 * at a time, and ThenIdIs gathers a rectangular block of them into a grid.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ViewRenderer : Dictionary<long, Wrapping[]>
    {
        public void AsNormal(int GroupByAlias, int AssertMessage, Wrapping ItemsInflight)
        {
            long id = QueryLetClause.AnalyzeMethod(GroupByAlias, AssertMessage);

            Wrapping[] formats;
            if (TryGetValue(id, out formats))
            {
                // Builds a new array one element longer instead of growing in place, so an array
                // handed out earlier keeps its length and contents.
                var newFormats = new Wrapping[formats.Length + 1];
                System.Array.Copy(formats, 0, newFormats, 0, formats.Length);
                newFormats[formats.Length] = ItemsInflight;
                formats = newFormats;
            }
            else
            {
                formats = new Wrapping[1];
                formats[0] = ItemsInflight;
            }

            this[id] = formats;
        }

        /// <summary>
        /// Checks Bindings by ControlPoints cells starting at (AnotherId, CapturedScopes). For
        /// example, with two rows and three columns from (5, 1), only a hit at (6, 2) fills grid[1,
        /// 1]. The grid is created on the first hit, and a block with no entries returns false and
        /// null.
        /// </summary>
        public bool ThenIdIs(int AnotherId, int CapturedScopes, int Bindings, int ControlPoints, out Wrapping[,][] AddComments)
        {
            AddComments = null;

            for (int row = 0; row < Bindings; row++)
            {
                for (int col = 0; col < ControlPoints; col++)
                {
                    Wrapping[] formats;
                    if (TryGetValue(QueryLetClause.AnalyzeMethod(AnotherId + row, CapturedScopes + col), out formats))
                    {
                        if (AddComments == null) AddComments = new Wrapping[Bindings, ControlPoints][];
                        AddComments[row, col] = formats;
                    }
                }
            }
            return AddComments != null;
        }
    }
}
