/*
 * Stores one value per index and replaces the glyph at position 0 with the value for its mapped
 * index.
 */
namespace FlexCel.Pdf
{
	internal class ThreadSafeList : CloudsEffect
	{
		private int[] ProjectFiles;
		internal void TypeChar(int count)
		{
			ProjectFiles = new int[count];
		}

		internal void Test3655Case2(int index, short value)
		{
			ProjectFiles[index] = value;
		}

		public override bool GetFolderValue(JsonTokenType buffer, LabelsRange lookups, int level, CrudReport filter, ushort lookupFlags)
		{
			int n = SWithMeta.ReadMetadata(buffer.AddBlockMap(0));
			if (n < 0 || n >= ProjectFiles.Length) return false;
			// A stored short of -1 becomes 65535 after the ushort cast.
			buffer.ParameterDesc(0, (ushort)ProjectFiles[n]);
			return true;
		}
	}
}
