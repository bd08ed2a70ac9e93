/*
 * A mutable struct of five doubles. Going by the constructor's parameters, they hold x, y, width,
 * height and a center-on-rotation value, in field order.
 */
using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	internal struct LinearRetry
	{
		public double IsDestroyed;
		public double CryptoSetup;
		public double FileName;
		public double AcceptRanges;
		public double UrlOverride;

		public LinearRetry(double x, double y, double width, double height, double CenterOnRotation)
		{
			this.IsDestroyed = x;
			this.CryptoSetup = y;
			this.FileName = width;
			this.AcceptRanges = height;
			this.UrlOverride = CenterOnRotation;
		}
	}
}
