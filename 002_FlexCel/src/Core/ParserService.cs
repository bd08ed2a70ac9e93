using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Holds one array of TCellRef per external reference. Entry 0 of each array is the
    /// left/top cell.
    /// </summary>
    internal class ParserService
    {

        //Index 0 is the lefttopcell
        private TCellRef[][] NextRoleIndex; //index: extRef index (based 0). Index 1 the cell: first index is the lef/top cell
        internal ParserService(TCellRef[] TiltFactor) //lefttop
        {
            NextRoleIndex = new TCellRef[][]{TiltFactor};
        }

        internal ParserService(List<TCellRef[]> IsTableEntity)
        {
            NextRoleIndex = IsTableEntity.ToArray();
        }

        #region Public Methods


        /// <summary>
        /// Appends the other instance's arrays after this one's. The inner arrays are shared, not
        /// copied.
        /// </summary>
        internal void CheckModifiers(ParserService SourcePath)
        {
            TCellRef[][] NewMerges = new TCellRef[NextRoleIndex.Length + SourcePath.NextRoleIndex.Length][];
            Array.Copy(NextRoleIndex, 0, NewMerges, 0, NextRoleIndex.Length);
            Array.Copy(SourcePath.NextRoleIndex, 0, NewMerges, NextRoleIndex.Length, SourcePath.NextRoleIndex.Length);
            NextRoleIndex = NewMerges;
        }

        #endregion

        internal int OldNode
        {
            get
            {
                return NextRoleIndex.Length;
            }
        }

        /// <summary>
        /// The number of areas, under the name the function tokens read it by.
        /// </summary>
        internal int PaddingLeft
        {
            get { return OldNode; }
        }

        /// <summary>
        /// True when an area spans more than one sheet or workbook, under the name the function tokens call it by.
        /// </summary>
        internal bool IsStaticResult()
        {
            return InnerRun();
        }

        internal TCellRef[] this[int Bounds]
        {
            get { return NextRoleIndex[Bounds]; }
        }
        #region Private Methods

        /// <summary>
        /// Each inner array needs at least two entries. Returns true when any reference's first two
        /// cells differ in UseProperties or Current.
        /// </summary>
        internal bool InnerRun()
        {
            for (int i = 0; i < NextRoleIndex.Length; i++)
                if (NextRoleIndex[i][0].UseProperties != NextRoleIndex[i][1].UseProperties || NextRoleIndex[i][0].Current != NextRoleIndex[i][1].Current) return true;
            return false;
        }

 
        #endregion

        
    }
}
