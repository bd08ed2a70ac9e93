/*
 * Four-member enum with implicit values zero through three.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
	internal enum FooValidator
	{
		UIElements,
		IdlePool,
		DefaultShards,
		ThrowOnStart
	}

}
