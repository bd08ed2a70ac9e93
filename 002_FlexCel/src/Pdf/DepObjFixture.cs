/*
 * Five-member enum stored as ushort, numbered implicitly from zero through four.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
	internal enum DepObjFixture : ushort
	{
		Gen1Size,
		FirstToSecond,
		Breakpoint,
		SetterBuilder,
		ServiceName
	}
}
