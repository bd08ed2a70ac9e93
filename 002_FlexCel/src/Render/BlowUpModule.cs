/*
 * Twenty-four members taking implicit values 0 to 23, in declaration order.
 */
namespace FlexCel.Render
{
	internal enum BlowUpModule
	{
		PutRequest,
		DownFilename,
		StackTraces,
		InlineTok,
		InnerFactory,
		BufferStream,
		CsrfHookName,
		ItemsRemoved,
		MinPageSize,
		NewElements,
		File4,
		CharSetUnicode,
		DocsList,
		SomeProp,
		TabControl1,
		TypeElement,
		HttpClient,
		IEnumerableOfT,
		OrderIds,
		DelegateEqual,
		CommentRegEx,
		MessageType,
		CurrentOffset,
		/// <summary>
		/// Last member, at 23; inserting one earlier shifts all later values.
		/// </summary>
		HandlerAMock,
	}
}
