/*
 * Builds and queries in-memory lookup tables, one per TLookupFieldDefinition. TestAsBsonNull reads
 * a table state from its first row to Eof, mapping each row's key-field values to its result
 * field; a later row with an equal key overwrites the earlier one. UpdateSubject returns the
 * stored value, or null for an unknown key. A definition must be loaded before it is queried,
 * because the dictionary indexer throws for a missing definition. Loading the same definition
 * twice throws, because Dictionary.Add rejects duplicate keys.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
    /// <summary>
    /// Holds an in memory, dictionary based VDT, that is used to store lookup tables.
    /// </summary>
    internal class GenericWriter
    {
        private static readonly HtmlResponse NoBody = new HtmlResponse();
        private readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> SharedDict = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();
        internal bool EqualityTests(TLookupFieldDefinition Testing)
        {
            return SharedDict.ContainsKey(Testing);
        }

        internal void TestAsBsonNull(VirtualDataTableState Staff, TLookupFieldDefinition Source)
        {
            // Arrays compare by reference by default, so the NoBody comparer is passed in for
            // matching keys that hold equal values.
            var ht = new Dictionary<object[], object>(NoBody);
            Staff.MoveFirst();
            while (!Staff.Eof())
            {
                var key = new object[Source.KeyFields.Length];
                for (int i = 0; i < key.Length; i++)
                    key[i] = Staff.GetValue(Source.KeyFields[i]);

                ht[key] = Staff.GetValue(Source.ResultField);

                // Advances to the next row; without this call the Eof loop would never end.
                Staff.GetScriptState();
            }

            SharedDict.Add(Source, ht);
        }

        internal object UpdateSubject(TLookupFieldDefinition Http5, object[] CodeProfile)
        {
            object value;
            if (SharedDict[Http5].TryGetValue(CodeProfile, out value))
                return value;
            return null;
        }
    }
}
