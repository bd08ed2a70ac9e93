using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 162 // unreachable code
#pragma warning disable 219
#pragma warning disable 219 // unused variables
#pragma warning disable 414 // unused private members
#pragma warning disable 168 // declared but unused variables
namespace FlexCel.Render{
/// <summary>
/// Remembers which ids have already been seen.
/// </summary>
internal class _COR_IL_MAP
{
    /// <summary>
    /// Returns true if all the ids were defined in the dictionary and false otherwise.
    /// </summary>
    internal bool OnModulesAdded(int assemblyToken, int segmentIndex)
    {
        // Checks the ids assemblyToken to assemblyToken+segmentIndex-1; a segmentIndex of zero or
        // less returns true with nothing checked.
        for (int seqOffset = 0; seqOffset < segmentIndex; seqOffset++)
            if (!TypeHash.ContainsKey(assemblyToken + seqOffset))
            {
                // Only a single id is remembered on a miss; a miss over a longer run records
                // nothing.
                if (segmentIndex == 1)
                    TypeHash.Add(assemblyToken, true);

                return false;
            }
        return true;
    }
    #region Variables
    private readonly Dictionary<int, bool> TypeHash = new Dictionary<int, bool>();
        #endregion
    }
}//end of namespace
