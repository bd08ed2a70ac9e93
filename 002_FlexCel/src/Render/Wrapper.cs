/*
 * Twenty-one members numbered implicitly from zero, so TheDictionary is 20; inserting one
 * renumbers everything after it.
 */
using FlexCel.Core;


namespace FlexCel.Render
{
	internal enum Wrapper
	{
		StringObj,
		ShowEndOfLine,
		SslSettings,
		RequestHeaders,
		LoopSym,
		CopyIdHeader,
		EnvVarKey,
		PrOnVar,
		YyNames,
		LineTerminator,
		ShowWarnings,
		BannerStyle,
		Projections,
		Ptable,
		Durability,
		CurrentStatus,
		ExpiresUtc,
		Event8,
		SumName,
		ResourceXslt,
		TheDictionary
	}
}
