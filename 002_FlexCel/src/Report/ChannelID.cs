/*
 * Pairs a DataView with a current row view and an array of values, and checks that array element
 * by element against another array. A dictionary keyed by case-insensitive names maps to these
 * holders, and disposing a holder disposes its view.
 */
using System;
using System.Data;

namespace FlexCel.Report
{
    internal class ChannelID: IDisposable
    {
        internal DataView TfEofPosition;
        internal DataRowView AutoShowDelay;
        internal object[] FreeText;
        internal ChannelID(DataView view)
        {
            TfEofPosition = view;
        }

        /// <summary>
        /// Returns false whenever no values are stored, even if values is also null; otherwise both
        /// arrays must match in length and in each position.
        /// </summary>
        internal bool TypeListEquals(object[] values)
        {
            if (FreeText == null) return false;
            if (values == null || FreeText.Length != values.Length) return false;

            for (int i = 0; i < FreeText.Length; i++)
            {
                // A stored null matches only a null; any other stored element decides equality
                // through its own Equals, so a null in values gives false there.
                if (FreeText[i] == null)
                {
                    if (values[i] != null) return false;
                }
                else
                {
                    if (!FreeText[i].Equals(values[i])) return false;
                }

            }
            
            return true;
        }

        public void Dispose()
        {
            if (TfEofPosition != null) TfEofPosition.Dispose();
            TfEofPosition = null;
            GC.SuppressFinalize(this);
        }
    }

    internal sealed class JsonController:System.Collections.Generic.Dictionary<string, ChannelID>
    {
     /// <summary>
     /// Ordinal ignore-case keys make "Main" and "MAIN" the same entry, so adding both throws.
     /// </summary>
     public JsonController() :base(StringComparer.OrdinalIgnoreCase) {}
    }
}
