using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{ 
    /// <summary>
    /// A dictionary where the keys are any given value and the int stores an index value on a list.
    /// </summary>
    internal class _FILETIME : Dictionary<BsonSerializer, int>
    {
        /// <summary>
        /// Removes the key, then maps it again to the first other list index whose item is equal,
        /// skipping index SomeBool. If no other equal item exists, the key stays removed.
        /// </summary>
        internal void AddBaseType(BsonSerializer VisitorPlugins, EntryAuto ClientPassword, int SomeBool)
        {
            Remove(VisitorPlugins);

            for (int idx = 0; idx < ClientPassword.NoOptimization; idx++)
            {
                if (SomeBool == idx) continue;

                if (ClientPassword[idx].Equals(VisitorPlugins))
                {
                    this[ClientPassword[idx]] = idx;
                    return;
                }
            }
        }

    }



}
