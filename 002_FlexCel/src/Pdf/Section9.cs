/*
 * The base entry returns false from both virtual methods, so entries that override neither never
 * match. CloudsEffect adds the SWithMeta table used to test glyphs.
 */
namespace FlexCel.Pdf
{
	internal abstract class FileMetadata
	{
		public const int TcpPortEnv = 100;

		public virtual bool GetFolderValue(JsonTokenType buffer, LabelsRange lookups, int level, CrudReport filter, ushort lookupFlags)
		{
			return false;
		}

		public virtual bool SetRangeIL(JsonTokenType buffer, LabelsRange lookups, int level, int[] data, int dataIndex, CrudReport filter, ushort lookupFlags)
		{
			return false;
		}
	}

	internal abstract class CloudsEffect : FileMetadata
	{
		internal ImportExpr SWithMeta;
	}

	internal class ChainImported : CloudsEffect
	{
		public int Module32;

		public override bool GetFolderValue(JsonTokenType buffer, LabelsRange lookups, int level, CrudReport filter, ushort lookupFlags)
		{
			if (SWithMeta.ReadMetadata(buffer.AddBlockMap(0)) < 0) return false;
			// Adds Module32 to the glyph with ushort wraparound: 65535 + 1 gives 0, and 5 + (-10)
			// gives 65531.
			buffer.ParameterDesc(0, (ushort)(buffer.AddBlockMap(0) + Module32));
			return true;
		}
	}
}
