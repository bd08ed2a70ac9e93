using System;
using FlexCel.Core;
#if (COMPACTFRAMEWORK)
using FlexCel.Compact;
#else
using System.Drawing;
#endif

namespace FlexCel.XlsAdapter
{
	internal static class ChildDto
	{
		public static TExcelGradient Read(byte[] buf, int pos)
		{
			TExcelGradient result = null;
			int GradType = FlxConvert.ToInt32(buf, pos);
			switch (GradType)
			{
				case 0:
					result = new TExcelLinearGradient();
					((TExcelLinearGradient)result).RotationAngle = BitConverter.ToDouble(buf, pos + 4);
					break;
				case 1:
					result = new TExcelRectangularGradient()
					{
						Left = BitConverter.ToDouble(buf, pos + (4 + 8)),
						Right = BitConverter.ToDouble(buf, pos + (4 + 16)),
						Top = BitConverter.ToDouble(buf, pos + (4 + 24)),
						Bottom = BitConverter.ToDouble(buf, pos + (4 + 32))
					};
					break;
				default:
					return null;
			}

			int StopCount = FlxConvert.ToInt32(buf, pos + (4 + 40));
			int j = pos + 48;
			const int StopSize = 4 + 16 + 2;
			if (StopCount < 0 || j > buf.Length || StopCount > (buf.Length - j) / StopSize) return null;

			result.Stops = new TGradientStop[StopCount];
			for (int k = 0; k < result.Stops.Length; k++)
			{
				result.Stops[k].Position = BitConverter.ToDouble(buf, j + 2 + 4);
				result.Stops[k].Color = TExcelColor.FromArgb(buf, j, j + (4 + 4 + 4 + 2), j + 2, j + 2, false, -1);
				j += 4 + 16 + 2;
			}
			return result;
		}
	}
}
