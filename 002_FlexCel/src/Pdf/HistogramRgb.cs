#region Using directives

using FlexCel.Core;

#endregion

namespace FlexCel.Pdf
{
    /// <summary>
    /// This class represents the point in the file where the objects contained in an ObjStm dictionary are
    /// defined.  They must be set before we start parsing the file.
    /// </summary>
    internal struct HistogramRgb
    {
        /// <summary>
        /// Byte offset where the objects of the ObjStm are defined.
        /// </summary>
        public readonly long TriggerField;
        public readonly byte AddBraces;
        public bool TenGen;
        
        /// <summary>
        /// Builds an entry with no byte value; TenGen stays false.
        /// </summary>
        public HistogramRgb(long IsValidCss)
        {
            TriggerField = IsValidCss;
            AddBraces = 0;
            TenGen = false;
        }

        /// <summary>
        /// Builds an entry that carries a byte value, with TenGen set to true.
        /// </summary>
        public HistogramRgb(long FromPosition, byte SupportedTypes)
        {
            TriggerField = FromPosition;
            AddBraces = SupportedTypes;
            TenGen = true;
        }
    }
}
