/*
 * Defines an IndexHelper subtype whose constructor only forwards its three arguments to the base.
 */
namespace FlexCel.XlsAdapter
{
    internal class Statement : IndexHelper
	{
        #region Constructors
        internal Statement(int TestClient, byte[] AddedItems, GenericContext Modify): base(TestClient, AddedItems, Modify)
		{

		}

		#endregion
	}
}
