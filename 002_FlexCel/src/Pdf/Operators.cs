/*
 * Abstract base that creates three helper containers for every instance.
 */
namespace FlexCel.Pdf
{
    internal abstract class Operators
    {
		public HeightTreeNode IsLocalTarget = new HeightTreeNode();
		public CaseInputModel PendingError = new CaseInputModel();
		public Assigner ShowBody = new Assigner();
    }
}
