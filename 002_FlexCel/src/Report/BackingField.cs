/*
 * Report item of type TValueType.DeleteRow that queues a deletion record during output.
 * ToSubdomain adds a new AdoConstants to IsObsolete.UrlElement only when that list exists, then
 * always lets the base class finish.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report

{
    [Serializable]

    internal class BackingField : SpecialModel
    {
        #region Sections Constructors
        internal BackingField(string Methodk, TOneCellValue Actual, AdoConstants Nullreal)
            : base(Methodk, TValueType.DeleteRow, -1)
        {
           MemorySet = Nullreal;
        }
        #endregion Sections Constructors
        #region Sections Private Fields
        private AdoConstants MemorySet;
        #endregion Sections Private Fields
        #region Internal Methods
        protected override void ToSubdomain(int TabCount, int DefaultCharset, int Hierarchical, int ListStore, Controller1 IsObsolete)
        {
            if (IsObsolete.UrlElement != null)
            {
                // Each call builds its own AdoConstants, so every queued record has its own
                // position. The span bounds are copied from the one given at construction, and
                // TabCount + 1 becomes the first value.
                AdoConstants MainStorageOut = new AdoConstants(TabCount + 1, MemorySet.MergeLayerDown, MemorySet.EmitTotal);
                IsObsolete.UrlElement.ReadStartArray(MainStorageOut);
            }
            base.ToSubdomain(TabCount, DefaultCharset, Hierarchical, ListStore, IsObsolete);
        }
        #endregion Internal Methods
    }
}
