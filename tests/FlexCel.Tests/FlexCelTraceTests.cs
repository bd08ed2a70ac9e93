/*
 * Checks that errors written to the static FlexCelTrace reach an OnError listener only while
 * Enabled is true; the shared static state is why the test sits in the GlobalSettings collection.
 */
using System.Collections.Generic;
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	[Collection("GlobalSettings")]
	public class FlexCelTraceTests
	{
		[Fact]
		public void ErrorsReachTheListenersOnlyWhileEnabled()
		{
			var seen = new List<TFlexCelErrorInfo>();
			System.Action<TFlexCelErrorInfo> listener = e => seen.Add(e);
			FlexCelTrace.OnError += listener;
			try
			{
				Assert.True(FlexCelTrace.HasListeners);
				FlexCelTrace.Write(new TRenderCorruptImageError("bad image"));

				FlexCelTrace.Enabled = false;
				Assert.False(FlexCelTrace.HasListeners);
				// This write happens while disabled, so seen should still hold just the image
				// error.
				FlexCelTrace.Write(new TMalformedUrlError("bad url", "http//x"));
			}
			finally
			{
				// Restoring both in finally keeps the static trace state from leaking into other
				// tests when an assert fails.
				FlexCelTrace.Enabled = true;
				FlexCelTrace.OnError -= listener;
			}

			Assert.Single(seen);
			Assert.Equal(FlexCelError.RenderCorruptImage, seen[0].Error);
			Assert.Equal("bad image", seen[0].Message);
		}
	}
}
