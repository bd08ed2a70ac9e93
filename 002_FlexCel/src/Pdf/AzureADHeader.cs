/*
 * Maps the glyph at buffer position 0 through SWithMeta to an index and, if that index is in
 * range, hands the buffer the glyph array stored for it.
 */
namespace FlexCel.Pdf
{
	internal class AzureADHeader: CloudsEffect
	{
		private ushort[][] UnitTests;
		internal void AddFilter(int count)
		{
			UnitTests = new ushort[count][];
		}

		internal void GetBoundaries(int index, ushort[] glyphs)
		{
			UnitTests[index] = glyphs;
		}

	    public override bool GetFolderValue(JsonTokenType buffer, LabelsRange lookups, int level, CrudReport filter, ushort lookupFlags)
	    {
			int x = SWithMeta.ReadMetadata(buffer.AddBlockMap(0));
			// A negative or too-large index leaves the buffer untouched and returns false.
			if (x < 0 || x >= UnitTests.Length) return false;
			buffer.CreateConsumer(0, UnitTests[x]);
			return true;
		}
	}
}
