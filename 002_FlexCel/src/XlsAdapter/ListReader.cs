/*
 * Record wrapper over BsonTypeMapper that exposes, as SourceIds, the int RemoveTrigger returns at
 * offset 0.
 */
using System.Security;

namespace FlexCel.XlsAdapter;

internal class ListReader : BsonTypeMapper
{
	internal ListReader(int OptionFlags, byte[] UseV1MD5, ResolveResult Reviews)
		: base(OptionFlags, UseV1MD5, Reviews)
	{
	}

	internal int SourceIds
	{
		get
		{
			return RemoveTrigger(0);
		}
	}
}
