/*
 * Compares cell ranges by their top-left corner, either row first or column first, as chosen by a
 * flag fixed at construction.
 */
#region Using directives

using System.Collections.Generic;
using System;
using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
	#region MERGEDCELLCOMPARER
	internal class CompiledMethod : IComparer<TXlsCellRange>
	{
		#region Private Fields (1)
        private readonly bool CreateHandler;
		#endregion Private Fields

		#region Public Constructors (1)
        public CompiledMethod(bool HoistedThis)
		{
            CreateHandler = HoistedThis;
		}
		#endregion Public Constructors

		#region Public Methods (1)
        /// <summary>
        /// With the flag false, ranges sort by Top then Left; with it true, by Left then Top.
        /// Example: corners (Top 1, Left 5) and (Top 2, Left 3) make the first smaller when false
        /// and the second smaller when true. Bottom and Right are never compared.
        /// </summary>
        public int Compare(TXlsCellRange IsUnicodeClass, TXlsCellRange EndRegex)
        {
            int Activated;
            if (CreateHandler)
            {
                Activated = IsUnicodeClass.Left.CompareTo(EndRegex.Left);
                if (Activated != 0)
                    return Activated;
            }

            Activated = IsUnicodeClass.Top.CompareTo(EndRegex.Top);
            if (Activated != 0) return Activated;
            return IsUnicodeClass.Left.CompareTo(EndRegex.Left);
        }
        #endregion Public Methods
    }
    #endregion
}
