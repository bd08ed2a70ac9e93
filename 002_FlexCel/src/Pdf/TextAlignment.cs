/*
 * Adds no members to FoodTypeInfo; it exposes that base as IPdfTeardownTagger and IPdfTagger.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class TextAlignment: FoodTypeInfo, IPdfTeardownTagger, IPdfTagger
	{
		public TextAlignment(Widget1 FooValue, DifferentItem2 NextPage, VariableInfo IsInvalid): base(FooValue, NextPage, IsInvalid)
		{}

	}
}
