using System.Drawing;
using FlexCel.Core;
using FlexCel.Pdf;


#if(WPF)
#elif(WINDOWS_UWP)
using Rectangle = Windows.Foundation.Rect;
using RectangleF = Windows.Foundation.Rect;
using Point = Windows.Foundation.Point;
using PointF = Windows.Foundation.Point;
using SizeF = Windows.Foundation.Size;
#elif (MONOMAC)
#elif (COCOA)
#elif (MONOMOBILE)
using FlexCel.Drawing;
#elif (FRAMEWORK20)
#else
using System.Drawing.Imaging;
#endif

namespace FlexCel.Render
{
	internal struct NodeOutput
	{
		internal bool ThreadPattern;
		internal bool ConfirmCreate;
		internal bool[] Ambdata;
		/// <summary>
		/// The list of points for the geometry
		/// </summary>
		internal TPointF[][] PQQRTermType;

		internal NodeOutput(bool isGradient, bool isPattern)
		{
			Ambdata = null;
			ThreadPattern = isGradient;
			ConfirmCreate = isPattern;
			PQQRTermType = null;
		}

		internal bool CopyValue()
		{
			if (PQQRTermType == null) return false;

			checked
			{
				for (int i = 0; i < PQQRTermType.Length; i++)
				{
					if (PQQRTermType[i] != null && PQQRTermType[i].Length > 0) return true;
				}
			}
			return false;
		}
	}


    internal class TShadowPass
	{
		internal TShadowMode Mode;
		internal int ShadowIndex;

		internal TShadowPass(TShadowMode functionState, int elementIndex)
		{ 
			Mode = functionState;
			ShadowIndex = elementIndex;
		}
	}
}
