/*
 * A ListEx shift, with the first argument limited to -53..53 and flagged.
 */
namespace FlexCel.Core
{
	internal class MultiFn: ListEx
	{
		internal MultiFn(TParsedTokenKind SomeBool,TFunctionAndCache AddToDo):base(SomeBool, AddToDo, -53, 53, 0, ListEx.ReadBatchSize, true, false)
		{}
		protected override object GetLine(long WriteEncoding, long Humidity)
		{
			// A negative count shifts right and a positive one shifts left. For example, (-2, 8)
			// gives 2 and (3, 1) gives 8.
			if (WriteEncoding < 0) return Humidity >> unchecked((int)(-WriteEncoding));
			return Humidity << unchecked((int)WriteEncoding);
		}
	}
}
