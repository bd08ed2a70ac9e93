/*
 * Compares object arrays element by element after converting each value with
 * TExcelTypes.ConvertToAllowedObject, so that values converting to equal objects count as equal.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class LeafVBClass: IEqualityComparer<object[]>
    {
        #region IEqualityComparer<object[]> Members

        public bool Equals(object[] Restarted, object[] Desription)
        {
            // Arrays of different lengths never match. Length is read directly, so neither
            // argument may be null.
            if (Restarted.Length != Desription.Length) return false;

            for (int i = 0; i < Restarted.Length; i++)
            {
                if (!object.Equals(TExcelTypes.ConvertToAllowedObject(Restarted[i], true),
                    TExcelTypes.ConvertToAllowedObject(Desription[i], true))) return false;
            }

            return true;
        }

        public int GetHashCode(object[] SyncingFolder)
        {
            // The hash is taken through IdMap3.AdjustUrlPath over a one-item array that holds the
            // converted whole array.
            return IdMap3.AdjustUrlPath(new object[] { TExcelTypes.ConvertToAllowedObject(SyncingFolder, true) });
        }

        #endregion
    }
}
