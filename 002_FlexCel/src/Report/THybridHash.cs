/*
 * Two integer-keyed dictionaries whose indexers return a default for a missing key instead of
 * throwing. InventoryItem gives null and FixedField gives false. Setting through either indexer
 * adds or replaces. InventoryItem's Dispose disposes each stored value that implements
 * IDisposable.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class InventoryItem : System.Collections.Generic.Dictionary<int, LastfmBase>, IDisposable
    {
        public LastfmBase this[int RetryToolTip]
        {
            get
            {
                LastfmBase Result;

                // A missing key and a key stored with null both read as null.
                if (!TryGetValue(RetryToolTip, out Result)) return null;
                return Result;
            }
            set
            {
                base[RetryToolTip] = value;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            foreach (KeyValuePair<int, LastfmBase> Val in this)
            {
                IDisposable d = Val.Value as IDisposable;
                if (d != null) d.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    internal class FixedField : Dictionary<int, bool>
    {
        public bool this[int MoveLayerUp]
        {
            get
            {
                bool Result;

                // A missing key and a key stored as false both read as false.
                if (!TryGetValue(MoveLayerUp, out Result)) return false;
                return Result;
            }
            set
            {
                base[MoveLayerUp] = value;
            }
        }
    }
}
