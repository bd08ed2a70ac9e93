/*
 * Looks up NullProxy items by a long key in a list kept sorted by a shared ConnectionEx comparer.
 */
using System.Linq;

namespace FlexCel.XlsAdapter;

internal class MockDbFactory : InfoModule<NullProxy>
{
	private readonly NullProxy searchKey = new NullProxy(0);
	private static readonly ConnectionEx DefaultComparer = new ConnectionEx();

	internal MockDbFactory()
	{
		this.VariableRefB = MockDbFactory.DefaultComparer;
	}

	#region Public methods
	/// <summary>
	/// Sorts first if the list changed, then binary searches with the single reused searchKey;
	/// index is the match or the insertion point.
	/// </summary>
	internal bool OnEndOpen(long key, out int index)
	{
		if (!this.BoundRemotely)
		{
			this.UpdateChooser();
		}

		this.searchKey.EndpointOrder = key;
		index = this.GENERICINST.BinarySearch(0, this.GENERICINST.Count, this.searchKey, this.VariableRefB);
		bool Found = index >= 0;
		if (index < 0)
		{
			index = ~index;
		}

		return Found;
	}
	#endregion
}
