/*
 * Caches lookup results for each lookup definition: ParseNull reads every row of a state once and
 * maps the key field values to the result field value, and ReadSymbolFile then answers lookups
 * from that map. FindAncestor tells whether a definition is already loaded, and it must be true
 * before ReadSymbolFile, which otherwise throws KeyNotFoundException. Key arrays are compared by
 * DoExpression, which normalizes each value with TExcelTypes.ConvertToAllowedObject.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class SC_ACTION
    {
        internal bool FindAncestor(TLookupFieldDefinition EmptyMember)
        {
            return StreamVersion.ContainsKey(EmptyMember);
        }

        internal void ParseNull(VirtualDataTableState MarshalInfo, TLookupFieldDefinition LockToken)
        {
            // Key arrays are compared by content, not by reference; when two rows share a key, the
            // later row overwrites the earlier one.
            Dictionary<object[], object> Keys = new Dictionary<object[], object>(StackDepth);
            MarshalInfo.MoveFirst();
            while (!MarshalInfo.Eof())
            {
                object[] K = new object[LockToken.KeyFields.Length];
                for (int i = 0; i < K.Length; i++)
                {
                    K[i] = MarshalInfo.GetValue(LockToken.KeyFields[i]);
                }

                Keys[K] = MarshalInfo.GetValue(LockToken.ResultField);
                MarshalInfo.ParseGetAcl();
            }
            // Add throws ArgumentException when the definition is already loaded, so FindAncestor
            // is checked before calling this.
            StreamVersion.Add(LockToken, Keys);
        }

        internal object ReadSymbolFile(TLookupFieldDefinition TargetFolder, object[] MaxCount)
        {
            // A key with no matching row gives null.
            if (StreamVersion[TargetFolder].TryGetValue(MaxCount, out object r))
            {
                return r;
            }

            return null;
        }

        private Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> StreamVersion = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();
        private static DoExpression StackDepth = new DoExpression();
    }

    internal class DoExpression : IEqualityComparer<object[]>
    {
        #region IEqualityComparer<object[]> Members

        public bool Equals(object[] IsDefined, object[] QuotedName)
        {
            // Arrays of different lengths never match; equal lengths are compared element by
            // element after normalization.
            if (IsDefined.Length != QuotedName.Length) return false;

            for (int i = 0; i < IsDefined.Length; i++)
            {
                if (!object.Equals(TExcelTypes.ConvertToAllowedObject(IsDefined[i], true), TExcelTypes.ConvertToAllowedObject(QuotedName[i], true))) return false;
            }
            
            return true;
        }

        public int GetHashCode(object[] IsOneInteger)
        {
            // The hash is computed from the converted array through InstanceOption.PopToken;
            // arrays that Equals treats as equal must produce the same hash, or lookups miss.
            return InstanceOption.PopToken(TExcelTypes.ConvertToAllowedObject(IsOneInteger, true));
        }
        #endregion
    }
}
