using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Caches lookup results per lookup definition, keyed by the values of its key fields.
    /// </summary>
    internal class MyOwnUrlMaker
    {
        #region Fields
        private Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> Lookups = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();
        private static ScreenFunction KeyComparer = new ScreenFunction();
        #endregion

        #region Public Methods
        internal bool GetPlugins(TLookupFieldDefinition lookupField)
        {
            return Lookups.ContainsKey(lookupField);
        }

        internal void GetLocations(VirtualDataTableState dataState, TLookupFieldDefinition lookupField)
        {
            // Arrays compare by reference by default, so the comparer is needed to match keys by
            // content.
            Dictionary<object[], object> dict = new Dictionary<object[], object>(KeyComparer);
            dataState.MoveFirst();
            while (!dataState.Eof())
            {
                // A fresh array per row is required because the dictionary keeps the array as its
                // key.
                object[] k = new object[lookupField.KeyFields.Length];
                for (int i = 0; i < k.Length; i++)
                {
                    k[i] = dataState.GetValue(lookupField.KeyFields[i]); //Do not use TAString or culture specific conversions as it could fail with very long keys.
                }

                //Replace, in case there are more than one value for the same key. (we don't know which one is the right one, so could as well get just any.)
                dict[k] = dataState.GetValue(lookupField.ResultField);
                dataState.HasView();
            }
            // Add throws if this definition was already loaded, so callers check GetPlugins first.
            Lookups.Add(lookupField, dict);
        }

        internal object GetLocation(TLookupFieldDefinition lookupField, object[] keys)
        {
            object value;
            // A key with no match gives null instead of throwing.
            if (Lookups[lookupField].TryGetValue(keys, out value)) return value;
            return null;
        }
        #endregion
    }
	#region ArrayIEComparer
    /// <summary>
    /// Compares key arrays element by element after converting each value with
    /// ConvertToAllowedObject, so differently typed but equal values can match.
    /// </summary>
    internal class ScreenFunction : IEqualityComparer<object[]>
    {
        public bool Equals(object[] x, object[] y)
        {
            // Arrays of different length are never equal.
            if (x.Length != y.Length) return false;
            for (int i = 0; i < x.Length; i++)
            {
                if (!object.Equals(TExcelTypes.ConvertToAllowedObject(x[i], true), TExcelTypes.ConvertToAllowedObject(y[i], true))) return false;
            }
            return true;
        }

        public int GetHashCode(object[] obj)
        {
            return Comparison.FromServiceXml(new object[] { TExcelTypes.ConvertToAllowedObject(obj, true) });
        }

    }
	#endregion
}
