/*
 * LocalVariable subclass that holds three SendOverHttp references and a jagged grid of
 * ChainsawTarget cells. NewLines sizes the outer array, TwoPartial allocates one row, and
 * InitConnect fills one cell. Calls must come in that order, or the cell write hits a null array.
 */
namespace FlexCel.Pdf
{
    internal class ReifyParser : LocalVariable
    {
        private SendOverHttp Permission;
        private SendOverHttp DeleteName;
        private SendOverHttp RightButton;
        private ChainsawTarget[][] DropData;

        internal void TestDouble(SendOverHttp ContainerType)
        {
            Permission = ContainerType;
        }

        internal void CountOfOneItem(SendOverHttp ThisParam)
        {
            DeleteName = ThisParam;
        }

        internal void Substitute1(SendOverHttp WhenExpression)
        {
            RightButton = WhenExpression;
        }

        internal void NewLines(int DefaultCursor)
        {
            // Rows stay null until TwoPartial sizes each one.
            DropData = new ChainsawTarget[DefaultCursor][];
        }

        internal void TwoPartial(int CanRead, int InnerContent)
        {
            DropData[CanRead] = new ChainsawTarget[InnerContent];
        }

        /// <summary>
        /// Replaces any earlier entry at [FirstRun][ShouldShow] with a new ChainsawTarget. The
        /// three ushort arrays and the NewLineType array are stored by reference, so the caller's
        /// later changes show through.
        /// </summary>
        internal void InitConnect(int FirstRun, int ShouldShow, ushort[] Fingerprint, ushort[] EscChar, ushort[] OptionKeyword, NewLineType[] TimeStamp)
        {
            DropData[FirstRun][ShouldShow] = new ChainsawTarget();
            DropData[FirstRun][ShouldShow].Command = Fingerprint;
            DropData[FirstRun][ShouldShow].PRIME1 = EscChar;
            DropData[FirstRun][ShouldShow].PhoneNumbers = OptionKeyword;
            DropData[FirstRun][ShouldShow].CreatorMaps = TimeStamp;
        }
    }
}
