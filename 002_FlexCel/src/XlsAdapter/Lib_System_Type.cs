/*
 * Reads four values from the base record by passing the fixed arguments 0, 4, 8 and 10 to base
 * helpers. It also has three static writers, and each calls DeleteToken with its own code and 2,
 * then TestMax with one value.
 */
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
#pragma warning disable 1591
	internal class TypeArguments : VarExpr
	{

		internal TypeArguments(int aCustomerId, byte[] aCurrentLocale, CodeWScope aIsConfigurable) :
			base(aCustomerId, aCurrentLocale, aIsConfigurable)
		{
		}

		internal long CachedValues()
		{
			return FindTypeNode(0);
		}

		internal long OnStateChange()
		{
			return FindTypeNode(4);
		}

		internal int WriteNewEpoch()
		{
			return DateToString(8);
		}

		internal int IsNullOrBlank()
		{
			return DateToString(10);
		}

	}
	#region Internal Classes

	#region IStart

	internal class BufferManager : StoreResponse
	{
		internal static void CreateEventA(SomeSettings ViewModelType, bool MaxStackSize)
		{
			ViewModelType.DeleteToken(17, 2);
			// True is written as 1 and false as 0.
			if (MaxStackSize) ViewModelType.TestMax(1); else ViewModelType.TestMax(0);
		}
	}
	#endregion 

	#region IStartSentence
	internal class FakeModule : RESTCommand
	{
		internal static void StatusMessage5(SomeSettings AuthorSummary, int CamelCase)
		{

				AuthorSummary.DeleteToken(12, 2);
				// The unchecked ushort cast keeps only the low 16 bits, so 70000 is written as
				// 4464.
				AuthorSummary.TestMax((ushort)CamelCase);
		}
	}
	#endregion 

	#region IStartSentenceExceptFirstW
	internal class FakePublisher : RESTCommand
	{
		internal static void TestForEach(SomeSettings IsAttribute)
		{
			IsAttribute.DeleteToken(97, 2);
			// The value is always 0.
			IsAttribute.TestMax(0);
		}
	}

	#endregion 
	#endregion
}
