/*
 * Caches lookup tables, each keyed by a lookup definition and mapping arrays of key values to a
 * result value. ReadListRange fills one such table by reading every row of a state, and GenLocal
 * answers lookups from it. Key arrays are compared by the shared ItemToMap comparer, so arrays
 * with equal elements find the same entry.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class RequestHeaders
    {
        private static readonly ItemToMap Scales = new ItemToMap();
        private readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> BannerArt = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();

        /// <summary>
        /// Returns true when the definition has already been loaded. Callers need this check,
        /// because ReadListRange uses Add, which throws on a repeated definition.
        /// </summary>
        internal bool ReplyNotFound(TLookupFieldDefinition Multiply)
        {
            return BannerArt.ContainsKey(Multiply);
        }

        /// <summary>
        /// The state is rewound and read until Eof. Each row's KeyFields values form the key, and
        /// its ResultField value is stored. When two rows share a key, the later row overwrites the
        /// earlier one. Parens advances the state.
        /// </summary>
        internal void ReadListRange(VirtualDataTableState RedoStack, TLookupFieldDefinition SubtypeId)
        {
            Dictionary<object[], object> NewOne = new Dictionary<object[], object>(Scales);
            RedoStack.MoveFirst();
            while (!RedoStack.Eof())
            {
                object[] Keys = new object[SubtypeId.KeyFields.Length];
                for (int i = 0; i < Keys.Length; i++)
                {                    
                    Keys[i] = RedoStack.GetValue(SubtypeId.KeyFields[i]);
                }

                NewOne[Keys] = RedoStack.GetValue(SubtypeId.ResultField);
                RedoStack.Parens();
            }

            BannerArt.Add(SubtypeId, NewOne);
        }

        /// <summary>
        /// The definition must already be loaded, or the indexer throws KeyNotFoundException. A key
        /// with no match returns null.
        /// </summary>
        internal object GenLocal(TLookupFieldDefinition BeginRegexType, object[] LineContent)
        {
            object Res;
            if (BannerArt[BeginRegexType].TryGetValue(LineContent, out Res)) return Res;
            return null;
        }
    }

    /// <summary>
    /// Arrays are equal when they have the same length and their elements are equal after
    /// conversion by TExcelTypes.ConvertToAllowedObject.
    /// </summary>
    internal class ItemToMap: IEqualityComparer<object[]>
    {
        public bool Equals(object[] MethodFlags, object[] ReaderStrategy)
        {
            if (MethodFlags.Length != ReaderStrategy.Length) return false;
            for (int i = 0; i < MethodFlags.Length; i++)
            {
                if (!object.Equals( TExcelTypes.ConvertToAllowedObject(MethodFlags[i], true), TExcelTypes.ConvertToAllowedObject(ReaderStrategy[i], true))) return false;
            }
            return true;
        }

        /// <summary>
        /// The hash is computed from the whole converted array.
        /// </summary>
        public int GetHashCode(object[] MaxPageSize)
        {
            return QSimCNOT.GetMappers(TExcelTypes.ConvertToAllowedObject(MaxPageSize, true));
        }

    }
}
