/*
 * Append-only list of Target2 records: NewNonceRow adds one, the indexer reads by position, and
 * DropDatabase returns the count.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class ToggleSwitch
    {
        private readonly List<Target2> Loaded;
        internal ToggleSwitch()
        {
            Loaded = new List<Target2>();
        }

        public void NewNonceRow(Target2 MainAssembly)
        {
            Loaded.Add(MainAssembly);
        }

        public Target2 this[int HashBitLength]
        {
            // An index outside 0 to count-1 throws, as List does.
            get { return Loaded[HashBitLength]; }
        }

        public int DropDatabase
        {
            get { return Loaded.Count; }
        }
    }
}
