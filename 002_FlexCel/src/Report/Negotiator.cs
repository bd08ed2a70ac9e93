/*
 * Builds in-memory lookup tables from a data source and answers lookups from them. For one lookup
 * definition, ReadXmlDoc walks every row of a state, builds a key array from the key fields and
 * stores the result field under it. NormalMode2 then finds a result by key array. Keys are
 * compared through ParamModel, which converts each element before comparing, so keys of different
 * but convertible types can match.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class Negotiator
    {
        private static readonly ParamModel KeyComparer = new ParamModel();

        private readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> Lookups = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();

        /// <summary>
        /// Callers can check this before ReadXmlDoc, since loading the same lookup twice throws
        /// from Dictionary.Add.
        /// </summary>
        internal bool ParseMetadata(TLookupFieldDefinition lookup) { return Lookups.ContainsKey(lookup); }

        internal void ReadXmlDoc(VirtualDataTableState state, TLookupFieldDefinition lookup)
        {
            Dictionary<object[], object> values = new Dictionary<object[], object>(KeyComparer);
            state.MoveFirst();
            // The loop ends only when Eof reports true, so the call at the end of each pass is
            // what must move the state on.
            while (!state.Eof())
            {
                object[] Keys = new object[lookup.KeyFields.Length];
                for (int i = 0; i < Keys.Length; i++)
                {
                    Keys[i] = state.GetValue(lookup.KeyFields[i]);
                }

                // The indexer overwrites, so when two rows share a key the later row's result
                // wins.
                values[Keys] = state.GetValue(lookup.ResultField);
                state.ErrorMessage1();
            }

            Lookups.Add(lookup, values);
        }

        /// <summary>
        /// Needs ReadXmlDoc for this lookup first; an unloaded lookup throws KeyNotFoundException,
        /// while a loaded one with no matching key returns null.
        /// </summary>
        internal object NormalMode2(TLookupFieldDefinition lookup, object[] keys)
        {
            object result;
            return Lookups[lookup].TryGetValue(keys, out result) ? result : null;
        }
    }

    internal class ParamModel : IEqualityComparer<object[]>
    {
        /// <summary>
        /// Same reference, including both null, is equal; a null x against a non-null y is unequal.
        /// </summary>
        public bool Equals(object[] x, object[] y)
        {
            if (x == y) return true;
            if (x == null) return false;
            if (x.Length != y.Length) return false;

            for (int i = 0; i < x.Length; i++)
            {
                if (!Equals(TExcelTypes.ConvertToAllowedObject(x[i], true), TExcelTypes.ConvertToAllowedObject(y[i], true))) return false;
            }

            return true;
        }

        /// <summary>
        /// Must give equal hashes for arrays that Equals accepts, or the dictionary cannot find
        /// matching keys.
        /// </summary>
        public int GetHashCode(object[] keys)
        {
            return LogLevel.TestReplaceAll(new object[] { TExcelTypes.ConvertToAllowedObject(keys, true) });
        }
    }
}
