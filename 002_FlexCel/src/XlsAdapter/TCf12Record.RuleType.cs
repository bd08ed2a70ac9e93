namespace FlexCel.XlsAdapter {
    internal partial class TCf12Record {
        /// <summary>
        /// The rule type byte at offset 12 of a CF12 record, which decides the kind of rule and
        /// the extension that follows the formulas.
        /// </summary>
        internal enum TRuleType : byte {
            /// <summary>No rule: the record reads as null.</summary>
            OrdersRepo = 0,
            /// <summary>Cell value compared with one or two formulas.</summary>
            Required32Bit = 1,
            /// <summary>Formula.</summary>
            CancelOrder = 2,
            /// <summary>Color scale.</summary>
            AuthProvider = 3,
            /// <summary>Data bar.</summary>
            ThisSym = 4,
            /// <summary>Top/bottom N (filter).</summary>
            DarkCyan = 5,
            /// <summary>Icon set.</summary>
            Vectors = 6
        }
    }
}
