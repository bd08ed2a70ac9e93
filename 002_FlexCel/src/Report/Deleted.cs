using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Data.Common;

namespace FlexCel.Report
{
    /// <summary>
    /// All code in this file is for internal use of FlexCel,
    /// and subject to change without prior notice.
    /// </summary>
	class Deleted  : IComparer<VBDemo>
	{
        /// <summary>
        /// Orders by HasMethods first, then EndLine, both ascending.
        /// </summary>
        public int Compare(VBDemo x, VBDemo y)
        {
            if (x.HasMethods != y.HasMethods)
                return x.HasMethods.CompareTo(y.HasMethods);
            return x.EndLine.CompareTo(y.EndLine); //ascending
        }
	}
}
