/*
 * Equality comparer for object-array keys. Two arrays match when they have the same length and
 * each pair of elements is equal after TExcelTypes.ConvertToAllowedObject normalises them.
 */
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class ResourcePath : IEqualityComparer<object[]>
    {
        public bool Equals(object[] x, object[] y)
        {
            if (x.Length != y.Length)
            {
                return false;
            }
            for (int i = 0; i < x.Length; i++)
            {
                if (!object.Equals(TExcelTypes.ConvertToAllowedObject(x[i], true), TExcelTypes.ConvertToAllowedObject(y[i], true)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The hash comes from the converted array through FindAllCommand.ScalePoint. Keys that
        /// Equals treats as equal must hash the same, or dictionary lookups will miss them.
        /// </summary>
        public int GetHashCode(object[] obj)
        {
            return FindAllCommand.ScalePoint(TExcelTypes.ConvertToAllowedObject(obj, true));
        }
    }
}
