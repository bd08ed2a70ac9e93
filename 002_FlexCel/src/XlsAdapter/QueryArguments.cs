/*
 * Builds a gradient fill object from a binary buffer at Offset. The value at Offset selects a
 * linear gradient (0) or a rectangular one (1), and any other value returns null. The stop list
 * that follows is then read into Stops.
 */
namespace FlexCel.XlsAdapter
{
	internal static class QueryArguments
	{
		#region Static Methods
		public static FlexCel.Core.TExcelGradient CastFromString(byte[] Buffer, int Offset)
		{
			FlexCel.Core.TExcelGradient Result = null;
			switch (FlexCel.Core.Preferences.CreateField(Buffer, Offset))
			{
				case 0:
				Result = new FlexCel.Core.TExcelLinearGradient();
				((FlexCel.Core.TExcelLinearGradient)Result).RotationAngle = System.BitConverter.ToDouble(Buffer, Offset + 4);
				break;

				case 1:
				Result = new FlexCel.Core.TExcelRectangularGradient()
				{
					Left = System.BitConverter.ToDouble(Buffer, Offset + 12),
					Right = System.BitConverter.ToDouble(Buffer, Offset + 20),
					Top = System.BitConverter.ToDouble(Buffer, Offset + 28),
					Bottom = System.BitConverter.ToDouble(Buffer, Offset + 36)
				};
				break;

				default:
				return null;
			}

			long StopCount = FlexCel.Core.Preferences.CreateField(Buffer, Offset + 44);
			int StackA0 = Offset + 48;
			// Stops start at Offset + 48 and take 22 bytes each. With a 100-byte buffer and Offset
			// 0, (100 - 48) / 22 = 2, so any count above 2 throws.
			if (StopCount < 0 || StopCount > (Buffer.Length - StackA0) / 22)
			{
				throw new System.ArgumentException("Invalid gradient record.");
			}

			Result.Stops = new FlexCel.Core.TGradientStop[StopCount];

			for (int i = 0; i < Result.Stops.Length; i++)
			{
				Result.Stops[i].Position = System.BitConverter.ToDouble(Buffer, StackA0 + 6);
				Result.Stops[i].Color = FlexCel.Core.TExcelColor.ReturnBuffer(Buffer, StackA0, StackA0 + 14, StackA0 + 2, StackA0 + 2, false, -1);
				StackA0 += 22;
			}

			return Result;
		}
		#endregion
	}
}
