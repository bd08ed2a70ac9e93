/*
 * A list of LeafVFTPath items that adds a swap, which clears the sorted flag, plus a count and
 * indexed reads; GetObjectData returns its argument unchanged.
 */
namespace FlexCel.XlsAdapter;

internal class EffectsActions : InfoModule<LeafVFTPath>
{
	internal EffectsActions()
		: base()
	{
	}

	#region Public methods
	internal void IsInRole(int index1, int index2)
	{
		LeafVFTPath Temp = this.GENERICINST[index1];
		this.GENERICINST[index1] = this.GENERICINST[index2];
		this.GENERICINST[index2] = Temp;

		this.BoundRemotely = false;
	}

	internal int EnqueueTask()
	{
		return this.GENERICINST.Count;
	}

	internal LeafVFTPath SetHeight(int index)
	{
		return this[index];
	}

	internal int GetObjectData(int value)
	{
		return value;
	}
	#endregion
}
