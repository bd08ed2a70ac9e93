/*
 * Value type that pairs a counter, PropertyMaps, starting at zero, with a TExcelObjectList.
 * RemoveMappings passes the counter to the list's CompileImpl and returns the long array it
 * produces.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Serializable]
    internal struct CastExpression
    {
        #region Sections Constructors
        internal CastExpression(int LocalFileName)
        {
            PropertyMaps = 0;
            Unknown = new TExcelObjectList(true);
        }
        #endregion Sections Constructors
        #region Internal Properties
        internal int PropertyMaps;
        internal TExcelObjectList Unknown;
        #endregion Internal Properties
        #region Internal Methods
        internal long[] RemoveMappings()
        {
            return Unknown.CompileImpl(PropertyMaps);
        }
        #endregion Internal Methods
    }
}
