/*
 * A list of FilterComparer items sorted by MethodFactory. ToStream sorts only when needed, then
 * binary searches for a key and returns the match or the insertion index.
 */
using System.Linq;

namespace FlexCel.XlsAdapter;

internal class Murmur2Unsafe : InfoModule<FilterComparer>
{
	private static readonly MethodFactory DefaultComparer = new MethodFactory();

	internal Murmur2Unsafe()
	{
		this.VariableRefB = Murmur2Unsafe.DefaultComparer;
	}

	internal bool ToStream(int key, ref int index)
	{
		if (!this.BoundRemotely)
		{
			this.UpdateChooser();
		}

		index = this.GENERICINST.BinarySearch(0, this.GENERICINST.Count, new FilterComparer(key), this.VariableRefB);
		bool Found = index >= 0;
		if (index < 0)
		{
			index = ~index;
		}

		return Found;
	}

	/// <summary>
	/// After any change, numbers the items 1, 2, 3 and so on in list order, then clears the change
	/// flag.
	/// </summary>
	internal void FillCollection()
	{
		if (!this.ThisName)
		{
			return;
		}

		for (int i = 0; i < this.ImageLinks; i++)
		{
			this.GENERICINST[i].TargetsByLevel = i + 1;
		}
		this.ThisName = false;
	}
}
