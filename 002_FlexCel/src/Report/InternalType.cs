/*
 * Caches lookup results per TLookupFieldDefinition. UniqueImports scans a state once and maps each
 * row's key-field values to its result field. CreateNew then answers lookups from that map, and
 * EmitMethods reports whether a definition has been loaded. UniqueImports must run before
 * CreateNew for a definition, because CreateNew indexes Lookups directly and throws
 * KeyNotFoundException otherwise. Loading the same definition twice throws at Lookups.Add.
 */
using System.Collections.Generic;
namespace FlexCel.Report
{
    internal class InternalType
    {
        private Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> Lookups = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();

        /// <summary>
        /// Shared by every instance; it compares key arrays by converted element values rather than
        /// by array reference.
        /// </summary>
        private static ResourcePath KeyComparer = new ResourcePath();

        internal bool EmitMethods(TLookupFieldDefinition definition)
        {
            return Lookups.ContainsKey(definition);
        }

        internal void UniqueImports(VirtualDataTableState state, TLookupFieldDefinition definition)
        {
            Dictionary<object[], object> dictionary = new Dictionary<object[], object>(KeyComparer);
            state.MoveFirst();
            while (!state.Eof())
            {
                // A new array is needed for each row because the dictionary keeps it as the key.
                object[] keys = new object[definition.KeyFields.Length];
                for (int i = 0; i < keys.Length; i++)
                {
                    keys[i] = state.GetValue(definition.KeyFields[i]);
                }
                // The indexer overwrites existing entries, so when two rows have equal keys the
                // later row's result is kept.
                dictionary[keys] = state.GetValue(definition.ResultField);
                // The loop ends only once PointToPalette leaves the state at Eof.
                state.PointToPalette();
            }
            Lookups.Add(definition, dictionary);
        }

        internal object CreateNew(TLookupFieldDefinition definition, object[] keys)
        {
            object value;
            // Keys go through ResourcePath, so they match if they are equal element by element
            // after conversion. A miss returns null, which callers cannot tell apart from a stored
            // null result.
            if (Lookups[definition].TryGetValue(keys, out value))
            {
                return value;
            }
            return null;
        }
    }
}
