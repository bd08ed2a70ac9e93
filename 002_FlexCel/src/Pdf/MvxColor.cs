/*
 * Plain holder for a 32-bit value, a 16-bit value and a UInt16 array that GetUrls stores.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;

    using FlexCel.Core;
    #endregion

    #region Class MvxColor

    internal class MvxColor
    {
        public UInt32 CtIntersection;
        internal UInt16 JobsByGroup;
        private UInt16[] TypeIdentity;

        internal void GetUrls(UInt16[] Reputation)
        {
            TypeIdentity = Reputation;
        }
    }
    #endregion
}
