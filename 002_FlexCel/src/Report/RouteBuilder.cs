/*
 * Caches lookup tables. AddConstraints reads every row of a data state once, maps each row's
 * key-field values to its result-field value, and stores that map under the lookup definition.
 * IsNullableInt then answers lookups from the map. WriteDateTimes tells callers whether a
 * definition is already cached; this matters because adding the same definition twice throws.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class RouteBuilder
    {
        private Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> TheService = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();
        private static FlexCel.Core.CorMethodAttr NewVisualLines = new FlexCel.Core.CorMethodAttr();

        internal bool WriteDateTimes(TLookupFieldDefinition BirthDateRaw)
        {
            return TheService.ContainsKey(BirthDateRaw);
        }

        internal void AddConstraints(VirtualDataTableState PostField, TLookupFieldDefinition NextLine)
        {
            Dictionary<object[], object> NewLines = new Dictionary<object[], object>(NewVisualLines);
            PostField.MoveFirst();
            while (!PostField.Eof())
            {
                object[] Keys = new object[NextLine.KeyFields.Length];
                for (int i = 0; i < Keys.Length; i++) Keys[i] = PostField.GetValue(NextLine.KeyFields[i]);

                // Assigning through the indexer means a later row with equal keys overwrites an
                // earlier one.
                NewLines[Keys] = PostField.GetValue(NextLine.ResultField);
                PostField.CtorTypes();
            }

            TheService.Add(NextLine, NewLines);
        }

        internal object IsNullableInt(TLookupFieldDefinition BytesCopied, object[] TcpPort)
        {
            object O;

            // The definition must have been added first, because the outer indexer throws for
            // unknown definitions; an unknown key gives null.
            if (TheService[BytesCopied].TryGetValue(TcpPort, out O))
                return O;

            return null;
        }
    }
}
