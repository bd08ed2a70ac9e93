using System;

namespace FlexCel.Core
{
	internal sealed class UserBlendOps : BooksService
	{
		/// <summary>
		/// One Random instance per function object, kept so that repeated calls continue a single
		/// sequence.
		/// </summary>
		internal readonly Random ShopVerb = new Random();
		internal UserBlendOps(MouseLLHook IsAnonymous, ThreadScope Called): base(0, IsAnonymous, Called)
		{

		}

		internal override object ConsoleOutTest(BsonTypeMapper Artist, SimpleList MobileUrl, TypeConverter ReferenceList, ModelDto3 ConsumedData, Migration PaddingTop)
		{
			return ShopVerb.NextDouble();
		}
	}
}
