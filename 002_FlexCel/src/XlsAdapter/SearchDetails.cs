/*
 * Values run implicitly from 4 to 11 after RoundingMode, then explicitly from 13 to 15.
 */
namespace FlexCel.XlsAdapter
{
	internal enum SearchDetails
	{
		RoundingMode = 4,
		ChunkIndex,
		VALUETYPE,
		Subsystems,
		StdCall,
		SetKeywordRole,
		MinimaList,
		SYMBOLS,
		MustOverride = 13,
		Ldvirtftn = 14,
		Conflict = 15,
	}
}
