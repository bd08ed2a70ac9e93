/*
 * Twenty-one sequential values numbered 0 to 20, with DictionaryName last at 20; inserting or
 * reordering members shifts every later number.
 */
namespace FlexCel.Render
{
	internal enum HashSetHelper
	{
		LessEqual,
		Ifstack,
		ExcludeRules,
		DisabledState,
		OpenListType,
		Sections,
		UseFullRange,
		ThisName,
		OrderOfLoading,
		UnescapeIndex,
		OAuthConsumer,
		ButtonOk,
		SyncUp,
		READONLY,
		Commutes,
		VimBufferData,
		Records,
		Inflight,
		Namespace,
		Corrupt,
		DictionaryName

	}
}
