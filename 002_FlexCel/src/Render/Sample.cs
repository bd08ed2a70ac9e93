using FlexCel.Core;

namespace FlexCel.Render
{
	#region ISamples

	/// <summary>
	/// Saves an image to a file stream in a given image format.
	/// </summary>
	internal class Sample: NodeOutput
	{
		private TUIImage LocalEndPoint;
		private THtmlImageFormat EffectData;

		#region ITestImage Members

		internal Sample(TUIImage LocalEndPoint, THtmlImageFormat EffectData)
		{
			this.LocalEndPoint = LocalEndPoint;
			this.EffectData = EffectData;
		}

		protected override void TestRoundTrip(System.IO.FileStream IsDisposed)
		{
			// The format is converted through LambdaBase.ParseInt before it reaches Save, which
			// takes the converted value.
			LocalEndPoint.Save(IsDisposed, LambdaBase.ParseInt(EffectData));
		}

		#endregion
	}

	#endregion 

}
