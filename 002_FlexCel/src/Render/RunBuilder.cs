using System.Collections.Generic;
using System.Security;
using FlexCel.Core;
using System.Linq.Expressions;

#if (MONOTOUCH || ANDROID)
using FlexCel.Mobile;
using FlexCel.XlsAdapter;
#else


#endif



#if MONOTOUCH
using Math = FlexCel.Mobile.FlxMath;
#else
#endif

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global

namespace FlexCel.Render
{
	/// <summary>
	/// Builds runs, based on the results of the layout operations.
	/// </summary>
	class RunBuilder
	{
        internal bool Disjunction(int NumberReturned, int BinaryNull)
        {
            for (int i = 0; i < BinaryNull; i++)
            {
                if (!HasBeenSet.ContainsKey(NumberReturned + i))
                {
                    if (BinaryNull == 1) HasBeenSet.Add(NumberReturned, true);
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Indexes in inExtent that are already set and have had their position calculated.
        /// </summary>
        private readonly Dictionary<int, bool> HasBeenSet = new Dictionary<int, bool>();
    }
}
