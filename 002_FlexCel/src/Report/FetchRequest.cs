/*
 * Helper types for report data fetching. FetchRequest keeps a DataView and the field values it was
 * fetched for, and CachedResponse is a case-insensitive cache of these requests. LeafFieldList is
 * a plain list of ResultReport items. GetStatistics reads a whole table state once into
 * key-to-result dictionaries. Those dictionaries compare key arrays with MetaDataImport, so a
 * lookup matches on values converted by TExcelTypes.ConvertToAllowedObject rather than on array
 * identity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region TFetchRequest
    internal class FetchRequest :IDisposable
    {

        internal DataView DataView;
        internal DataRowView DataRowView;
        internal object[] Fields;


        internal FetchRequest(DataView DataView)
        {
            this.DataView = DataView;
        }

        /// <summary>
        /// Returns true only when Fields has been set, has the same length as Values, and every
        /// pair is equal. A null field matches only a null value. Because object.Equals is used, a
        /// boxed int 1 does not match a boxed long 1.
        /// </summary>
        internal bool MatchNumber(object[] Values)
        {
            if (Fields == null) return false;

            if (Values == null || Fields.Length != Values.Length) return false;

            for (int i = 0; i < Fields.Length; i++)
            {
                if (Fields[i] == null)
                {
                    if (Values[i] != null) return false;
                }
                else if (!(Fields[i].Equals(Values[i]))) return false;
            }
            return true;
        }

        /// <summary>
        /// Disposes the view and clears the reference, so a second call finds null and disposes
        /// nothing more.
        /// </summary>
        public void Dispose()
        {
            if (DataView!=null) DataView.Dispose();
            DataView = null;
            GC.SuppressFinalize(this);
        }
    }
    #endregion

    #region TCachedResponse
    /// <summary>
    /// Keys compare by ordinal ignoring case, so "Orders" and "ORDERS" reach the same request.
    /// </summary>
    internal sealed class CachedResponse : Dictionary<string, FetchRequest>
    {
        public CachedResponse()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
    #endregion

    #region TLeafFieldList
    internal sealed class LeafFieldList : IEnumerable<ResultReport>
    {
        private List<ResultReport> LastFlush;

        /// <summary>
        /// Removes every item; later Test3x2 calls fill the list again from empty.
        /// </summary>
        public void UpdateFiles()
        {
            LastFlush.Clear();
        }

        public LeafFieldList()
        {
            LastFlush = new List<ResultReport>();
        }

        public void Test3x2(ResultReport Author)
        {
            LastFlush.Add(Author);
        }

        /// <summary>
        /// Out-of-range indexes throw as List&lt;T&gt; does.
        /// </summary>
        public ResultReport this[int Index]
        {
            get
            {
                return LastFlush[Index];
            }
        }

        public int Count
        {
            get
            {
                return LastFlush.Count;
            }
        }

        #region IEnumerable<TLeafField> Members

        IEnumerator<ResultReport> IEnumerable<ResultReport>.GetEnumerator()
        {
            return LastFlush.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return LastFlush.GetEnumerator();
        }

        #endregion
    }
    #endregion

    #region TGetStatistics
    internal class GetStatistics
    {
        /// <summary>
        /// One dictionary per lookup definition, mapping an array of key values to the looked-up
        /// result.
        /// </summary>
        private Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> GroupName = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();
        /// <summary>
        /// Static, so every instance shares it. It makes the inner dictionaries compare key arrays
        /// by content instead of by reference.
        /// </summary>
        private static MetaDataImport ColumnJobClass = new MetaDataImport();

        /// <summary>
        /// UseMockAdapter stores with Dictionary.Add, which throws for a definition already
        /// present, so this check lets callers load each definition once.
        /// </summary>
        internal bool GetCompletions(TLookupFieldDefinition Column)
        {
            return GroupName.ContainsKey(Column);
        }

        internal void UseMockAdapter(VirtualDataTableState DataState, TLookupFieldDefinition LookupField)
        {
            Dictionary<object[], object> Values = new Dictionary<object[], object>(ColumnJobClass);

            // Scans the state from MoveFirst until Eof, and the loop ends only if TestFileDoes
            // moves the state forward. When two rows share the same key values, the later row's
            // result overwrites the earlier one.
            DataState.MoveFirst();
            while (!DataState.Eof())
            {
                object[] Key = new object[LookupField.KeyFields.Length];
                for (int i = 0; i < Key.Length; i++)
                {
                    Key[i] = DataState.GetValue(LookupField.KeyFields[i]);
                }

                Values[Key] = DataState.GetValue(LookupField.ResultField);
                DataState.TestFileDoes();
            }

            GroupName.Add(LookupField, Values);
        }

        /// <summary>
        /// Throws KeyNotFoundException if Column was never loaded. A key with no matching row
        /// yields null.
        /// </summary>
        internal object Unnamed(TLookupFieldDefinition Column, object[] Key)
        {
            object Result;
            if (GroupName[Column].TryGetValue(Key, out Result)) return Result;
            return null;
        }
    }
    #endregion

    #region TMetaDataImport
    internal class MetaDataImport : IEqualityComparer<object[]>
    {
        #region IEqualityComparer<object[]> Members

        /// <summary>
        /// Both arrays must be non-null. Each pair of elements is compared after passing through
        /// ConvertToAllowedObject, so keys match on the converted values.
        /// </summary>
        public bool Equals(object[] x, object[] y)
        {
            if (x.Length != y.Length) return false;

            for (int i = 0; i < x.Length; i++)
            {
                    if (!object.Equals(TExcelTypes.ConvertToAllowedObject(x[i], true), TExcelTypes.ConvertToAllowedObject(y[i], true))) return false;
            }
            return true;
        }

        /// <summary>
        /// The hash comes from BoolLiteral.GetIdMemberMap over a one-element array that holds the
        /// converted key array.
        /// </summary>
        public int GetHashCode(object[] obj)
        {
            return BoolLiteral.GetIdMemberMap(new object[] { TExcelTypes.ConvertToAllowedObject(obj, true) });
        }

        #endregion
    }
    #endregion
}
