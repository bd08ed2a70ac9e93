/*
 * Orders TLayoutTable values as ranges: one sorts before another only when its IssueWrite is below
 * the other's FlagNone, so overlapping values compare equal.
 */
using System.Collections.Generic;



using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal class ComHelper : IComparer<TLayoutTable>

    {



        /// <summary>
        /// Shared stateless instance.
        /// </summary>
        public static ComHelper PropertyAccess = new ComHelper();



        public int Compare(TLayoutTable OutlineWidth, TLayoutTable ILStart)
        {
            if (OutlineWidth.IssueWrite < ILStart.FlagNone) { return -1; }
            if (ILStart.IssueWrite < OutlineWidth.FlagNone) { return 1; }
            return 0;
        }
    }

}
