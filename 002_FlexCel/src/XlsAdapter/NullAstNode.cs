using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The TXO record (438) of a text box or comment, as the loader reads it after the object's drawing
	/// records (RunCRAWorker): the text options in the record data, the text and its formatting runs in
	/// the continuation records that follow it. (The generic NullAstNode&lt;T&gt; of ReadDirection.cs is
	/// another class.)
	/// </summary>
	internal class NullAstNode : TXlsRecord
	{
		internal NullAstNode(int id, byte[] data, TContinueRecord continuation) : base(id, data, continuation)
		{
		}
	}
}
