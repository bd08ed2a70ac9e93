/*
 * A record of an image entry. The constructor stores left and top, two strings, a flag and an
 * image format into fields, with no logic.
 */
using System.Drawing.Imaging;
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
	internal class VdirInput
	{
		internal int ResizeCursorH;
		internal int Softness;
		internal string Discovery;
		internal string ResponseBytes;
		internal bool LambdaStart;
		internal THtmlImageFormat CurrentVersion;

		internal VdirInput(int left, int top, string arrowToken, bool isDate, THtmlImageFormat servId, string extRef)
		{
			ResizeCursorH = left;
			Softness = top;
			Discovery = arrowToken;
			LambdaStart = isDate;
			CurrentVersion = servId;
			ResponseBytes = extRef;
		}
	}

}
