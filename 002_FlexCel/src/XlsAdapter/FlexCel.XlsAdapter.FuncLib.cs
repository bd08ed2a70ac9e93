using System;


using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class GetCultureInfo
	{
		/// <summary>
		/// Returns null for an unknown type, otherwise fills the shape-specific fields and then
		/// reads the stop list.
		/// </summary>
		public static TExcelGradient BlockCopyChars(byte[] Data, int Pos)
		{
			TExcelGradient result = null;
			int Type = QValue.Test1x0x0(Data, Pos);

			switch (Type)
			{
				case 0:
					result = new TExcelLinearGradient();
                     ((TExcelLinearGradient)result).RotationAngle = System.BitConverter.ToDouble(Data, Pos + 4);

					break;

				case 1:
					result = new TExcelRectangularGradient()
					{
						Left = System.BitConverter.ToDouble(Data, Pos + 12),
						Right = System.BitConverter.ToDouble(Data, Pos + 20),
						Top = System.BitConverter.ToDouble(Data, Pos + 28),
						Bottom = System.BitConverter.ToDouble(Data, Pos + 36)
					};

					break;
				default:
					return null;
			}

			// Both gradient kinds read the stop count at Pos + 44, so a linear gradient skips the
			// bytes that hold the rectangle values.
			int StopCount = QValue.Test1x0x0(Data, Pos + 44);
			int StopPos = Pos + 48;
			// Each stop takes 22 bytes from Pos + 48: a 100-byte buffer at Pos 0 allows (100 - 48)
			// / 22 = 2 stops.
			if (StopCount < 0 || StopCount > (Data.Length - StopPos) / 22)
				throw new ArgumentOutOfRangeException("Data");

			result.Stops = new TGradientStop[StopCount];

			for (int i = 0; i < result.Stops.Length; i++)
			{
                 // The position is a double 6 bytes into the stop.
                 result.Stops[i].Position = System.BitConverter.ToDouble(Data, StopPos + 6);
                 result.Stops[i].Color = TExcelColor.LoadBindings(Data, StopPos + 0, StopPos + 14, StopPos + 2, StopPos + 2, false, -1);
				 StopPos += 22;
			}

			return result;
		}
	}
}
