/*
 * Builds one hash table per lookup definition, mapping the values of its key fields to the value
 * of its result field, then answers lookups from those tables. Keys are object arrays compared by
 * TKeyComparer, so two arrays with matching converted values find the same entry. Add must have
 * run for a definition before Get uses it.
 */
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class TMultiDictionary
    {
        /// <summary>
        /// lookup->Key->result
        /// </summary>
        readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> LookupTables = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();
        /// <summary>
        /// A single comparer is shared by all tables, since it keeps no state.
        /// </summary>
        static readonly TKeyComparer StaticComparer = new TKeyComparer();

        internal bool Contains(TLookupFieldDefinition LookupField)
        {
            return LookupTables.ContainsKey(LookupField);
        }

        internal void Add(VirtualDataTableState dst, TLookupFieldDefinition LookupField)
        {
            Dictionary<object[], object> HashedTable = new Dictionary<object[], object>(StaticComparer);

            dst.MoveFirst();
            while (!dst.Eof())
            {
                object[] key = new object[LookupField.KeyFields.Length];
                for (int i = 0; i < key.Length; i++)
                {
                    key[i] = dst.GetValue(LookupField.KeyFields[i]);
                }
                // Indexer assignment means a repeated key keeps the last row's result instead of
                // throwing.
                HashedTable[key] = dst.GetValue(LookupField.ResultField);

                dst.BoolComplex();
            }

            // Dictionary.Add throws if this definition was already added, so callers can check
            // Contains first.
            LookupTables.Add(LookupField, HashedTable);
        }

        internal object Get(TLookupFieldDefinition LookupField, object[] key)
        {
            object Ret;
            // The outer indexer throws KeyNotFoundException for a definition never added; an
            // unmatched key returns null, the same as a stored null result.
            if (LookupTables[LookupField].TryGetValue(key, out Ret))
            {
                return Ret;
            }
            return null;
        }
    }

    internal class TKeyComparer : IEqualityComparer<object[]>
    {
        public bool Equals(object[] x, object[] y)
        {
            // Same reference, including both null, is equal.
            if (x == y) return true;
            if (x == null) return false;

            if (x.Length != y.Length) return false;

            for (int i = 0; i < x.Length; i++)
            {
                // Both elements are converted the same way before comparing.
                if (!Equals(TExcelTypes.ConvertToAllowedObject(x[i], true), TExcelTypes.ConvertToAllowedObject(y[i], true))) return false;
            }
            return true;
        }

        public int GetHashCode(object[] obj)
        {
            return FlexCel.Core.AudienceScope.NDCTest1(new object[] { TExcelTypes.ConvertToAllowedObject(obj, true) }); //Hashcode might be the same, but object.Equals will make sure the right keys are used.
        }
    }
}
