/*
 * Pairs a table state with an integer in one small value type, both set by its constructor.
 */
namespace FlexCel.Report
{
    internal struct AsyncAction
    {
        public VirtualDataTableState Dinosaur;
        public int YouTube;

        public AsyncAction(VirtualDataTableState LabelToken, int MoveLayerUp)
        {
            Dinosaur = LabelToken;
            YouTube = MoveLayerUp;
        }
    }
}
