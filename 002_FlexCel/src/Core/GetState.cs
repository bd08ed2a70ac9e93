namespace FlexCel.Core
{
	/// <summary>
	/// Formula function that ignores its arguments and always evaluates to the boolean false.
	/// </summary>
	internal sealed class GetState : BooksService
	{
		internal GetState(MouseLLHook Insertions, ThreadScope DelaySign): base(0, Insertions, DelaySign)
		{
		}

		internal override object ConsoleOutTest(BsonTypeMapper Failed, SimpleList LowerDashes, TypeConverter Chrome, ModelDto3 Quantity, Migration DownloadPath)
		{
			return false;
		}
	}
}
