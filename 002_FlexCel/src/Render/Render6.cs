/*
 * QueryBuilder holds six values set by its constructor and, unlike PdbHelper, left writable
 * afterwards. OrderStatus is a plain list of them, which LeaseDuration creates empty.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 162 // unreachable code
#pragma warning disable 219
#pragma warning disable 219 // unused variables
#pragma warning disable 414 // unused private members
#pragma warning disable 168 // declared but unused variables
namespace FlexCel.Render
{
    internal class QueryBuilder
    {
        #region Variables
        internal string WriteConcern;
        internal int NoStream;
        internal THtmlImageFormat ParentItem;
        internal bool DestWithList;
        internal string Reader4;
        internal int Array1;
        #endregion

        #region Construction
        /// <summary>
        /// wrOffset goes to Array1, wrLength to NoStream, wrName to WriteConcern, wrRowOutlineLevel
        /// to DestWithList, wrImageSize to ParentItem and needsHash to Reader4.
        /// </summary>
        internal QueryBuilder(int wrOffset, int wrLength, string wrName, bool wrRowOutlineLevel, THtmlImageFormat wrImageSize, string needsHash)
        {
            Array1 = wrOffset;
            NoStream = wrLength;
            WriteConcern = wrName;
            DestWithList = wrRowOutlineLevel;
            ParentItem = wrImageSize;
            Reader4 = needsHash;
        }
        #endregion
    }

    internal class OrderStatus : List<QueryBuilder>
    {
        #region Construction
        /// <summary>
        /// Creates an empty instance of the class.
        /// </summary>
        public OrderStatus() { }
        #endregion
    }
}//end of namespace
