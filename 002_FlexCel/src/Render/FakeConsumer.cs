/*
 * Bundles a chart series with its point array, its series options and two ValueSource settings
 * into one value that CountDownLatch stores in order. The constructor only copies its five
 * arguments into the fields, in the order they are given.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct FakeConsumer
	{
		internal ChartSeries NoInstruction;
		internal TPointF[] BlockCaret;
        internal ChartSeriesOptions TfPosition;

		internal ValueSource ArgLocals;
		internal ValueSource ReadonlyField;

        internal FakeConsumer(ChartSeries Products, TPointF[] NewReference, ChartSeriesOptions MaximumLength, ValueSource ToExpression, ValueSource RotationZ)
		{
			this.NoInstruction= Products;
            this.BlockCaret = NewReference;
            this.TfPosition = MaximumLength;
			this.ArgLocals = ToExpression;
			this.ReadonlyField = RotationZ;
		}
	}
}
