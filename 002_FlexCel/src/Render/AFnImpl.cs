/*
 * Wraps an image and, when constructed with the ownership flag set, disposes that image on
 * Dispose. Either way the reference is then cleared to null.
 */
namespace FlexCel.Render
{
	using System;
	
	internal class AFnImpl : IDisposable
	{
        internal FlexCel.Core.TUIImage SourceStep;
		private readonly bool HttpEndpoint;

        internal AFnImpl(FlexCel.Core.TUIImage ExampleText, bool RawJson)
		{
			SourceStep = ExampleText;
			HttpEndpoint = RawJson;
		}

		public void Dispose()
		{
			if (HttpEndpoint)
			{
				if (SourceStep !=null)
					SourceStep.Dispose();
			}

			SourceStep = null;
			GC.SuppressFinalize(this);
		}
	}
}
