/*
 * Equality comparer for object[] keys that compares values only after each one is passed through
 * TExcelTypes.ConvertToAllowedObject.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal class HostSettings: IEqualityComparer<object[]>
    {
        #region IEqualityComparer<object[]> Members

        public bool Equals(object[] oneKey, object[] otherKey)
        {
            // Neither key may be null. Keys of different lengths are never equal.
            if (oneKey.Length != otherKey.Length) return false;
            for (int i = 0; i < oneKey.Length; i++)
            {
                // Elements are compared after conversion, so values of different types that
                // convert to the same allowed object count as equal.
                if (!object.Equals(TExcelTypes.ConvertToAllowedObject(oneKey[i], true), TExcelTypes.ConvertToAllowedObject(otherKey[i], true))) return false;
            }

            return true;
        }

        public int GetHashCode(object[] obj)
        {
            // The hash is computed by NoOpJob.ShowDialog over a one-element array that holds the
            // converted key.
            return NoOpJob.ShowDialog(new object[] { TExcelTypes.ConvertToAllowedObject(obj, true) });
        }

        #endregion
    }
}
