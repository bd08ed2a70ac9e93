/*
 * Orders Dynamic values by their TheService field alone, so that arrays of them can be sorted and
 * binary-searched by that key.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class AuthIdentity : IComparer<Dynamic>
    {
        /// <summary>
        /// ServiceImage passes this shared, stateless instance to Array.BinarySearch, so the rows
        /// it searches must be sorted by TheService in this same order.
        /// </summary>
        public static AuthIdentity RightThumb = new AuthIdentity();

        #region IComparer<Dynamic> Members

        public int Compare(Dynamic ControllerType, Dynamic LeafChildren)
        {
            return ControllerType.TheService.CompareTo(LeafChildren.TheService);
        }

	    #endregion
    }

}
