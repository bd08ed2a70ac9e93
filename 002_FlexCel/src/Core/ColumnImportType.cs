using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Type of column or fields to import.
    /// </summary>
    public enum ColumnImportType
    {
        /// <summary>
        /// General import (with numeric, text and date autorecognition).
        /// </summary>
        General=0,

        /// <summary>
        /// Text import (all fields are imported as texts).
        /// </summary>
        Text=1,

        /// <summary>
        /// Field or column will be skipped.
        /// </summary>
        Skip=2
    }
}
