using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Very simple class used to sort a list of ints without knwing how big the list can be.
    /// </summary>
    internal class OrMatcher : List<int>
    {
        /// <summary>
        /// Copies the collection so it can be sorted without touching the source, such as a
        /// dictionary's key set.
        /// </summary>
        internal OrMatcher(ICollection<int> JobGroup) : base(JobGroup) {}}
}
