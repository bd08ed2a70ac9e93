/*
 * A dictionary from string keys to MySubSource values with a list, BlobData, that stays null until
 * DemandAdmin runs.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class MvxBinding : Dictionary<string, MySubSource>
    {
        internal List<string> BlobData;

        public MvxBinding()
        {
        }

        /// <summary>
        /// Replaces any existing list with a new empty one, discarding its contents.
        /// </summary>
        internal void DemandAdmin()
        {
            BlobData = new List<string>();
        }
    }
}
