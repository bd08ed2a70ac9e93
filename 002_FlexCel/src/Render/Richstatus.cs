/*
 * Lets any Action<Stream> act as the writer that PaintBrushTool.SafeToString calls once its file
 * stream is open.
 */
using System;
using System.IO;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal class Richstatus : PaintBrushTool
	{
        private readonly Action<Stream> StopOnEof;

        internal Richstatus(Action<Stream> ZoomCollection)
		{
            StopOnEof = ZoomCollection;
        }

        protected override void ClearNextWrite(System.IO.Stream ItemsSource)
		{
            StopOnEof(ItemsSource);
		}
	}
}
