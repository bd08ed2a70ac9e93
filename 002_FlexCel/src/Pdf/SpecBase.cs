/*
 * Holds five unsigned ints and orders instances by TopicClient alone.
 */
using System;

namespace FlexCel.Pdf;

internal class SpecBase : IComparable
{
	internal uint SortBy;

	internal uint TopicClient;

	internal uint TheResult;

	internal uint LiteralString;

	internal uint Character;

	internal SpecBase(uint IsConnected, uint Public, uint EndExpression, uint KeysAsStrings, uint Method)
	{
		SortBy = IsConnected;
		TopicClient = Public;
		TheResult = EndExpression;
		LiteralString = KeysAsStrings;
		Character = Method;
	}

	/// <summary>
	/// A null or non-SpecBase argument returns -1; the other four fields are ignored, so items
	/// equal in TopicClient compare as 0.
	/// </summary>
	public int CompareTo(object ThirdItem)
	{
		SpecBase specBase = ThirdItem as SpecBase;
		if (specBase == null)
		{
			return -1;
		}
		return TopicClient.CompareTo(specBase.TopicClient);
	}
}
