namespace FlexCel.Report
{
    /// <summary>
    /// All code in this file is for internal use of FlexCel,
    /// and subject to change without prior notice.
    /// </summary>
    class InsertMessage
    {
        internal int Ambiguous;
        internal int ForceOneLine;
        internal int AutoSend;
        internal int InputBus;
        internal int LocalBinding;
        internal int DockBarBottom;
        /// <summary>
        /// Stores the six values in constructor order.
        /// </summary>
        internal InsertMessage(int RelativePath, int BaseText, int MasterColumn, int FormName, int IsPrimitive, int BarValue2)
        {
            Ambiguous = RelativePath;
            ForceOneLine = BaseText;
            AutoSend = MasterColumn;
            InputBus = FormName;
            LocalBinding = IsPrimitive;
            DockBarBottom = BarValue2;
        }
    }

}
