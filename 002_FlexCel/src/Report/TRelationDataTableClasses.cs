/*
 * Two small value pairs used by report relations: a table state with a nesting depth, and two
 * strings held together as MessageFormat and GetName.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    #region TChildRow
    internal struct ChildRow
    {
        public VirtualDataTableState VirtualDataTableState;
        public int Depth;

        public ChildRow(VirtualDataTableState VirtualDataTableState, int Depth)
        {
            this.VirtualDataTableState = VirtualDataTableState;
            this.Depth = Depth;
        }

    }
    #endregion

    #region TPrecedencePair
    internal struct TPrecedencePair
    {
        public string MessageFormat;
        public string GetName;
        public TPrecedencePair(string MessageFormat, string GetName)
        {
            this.GetName = GetName;
            this.MessageFormat = MessageFormat;
        }
    }
    #endregion
}
