/*
 * Glyph-width helpers for measuring text: they look up widths, build kerning-pair keys and sum
 * scaled widths with optional kerning.
 */
namespace FlexCel.Pdf
{
	#region

	static class TGlyphWidths
	{
		public static uint GetPairKey(long IsComplex, long TraceLevel)
		{
			// The first code goes in the high 16 bits. For example, (65, 86) gives 65·65536+86 =
			// 4259926; negative or oversized results throw OverflowException.
			return checked((uint)((IsComplex << 16) + TraceLevel));
		}

		public static int GetWidth(int IssuedUtc, int[] Sensors)
		{
			// Indexes past the end use the last width. For an empty array the index becomes -1,
			// then 0, and the check below returns 0.
			if (IssuedUtc >= Sensors.Length)
				IssuedUtc = checked(Sensors.Length - 1);

			if (IssuedUtc < 0)
				IssuedUtc = 0;

			if (IssuedUtc >= Sensors.Length)
				return 0;

			return Sensors[IssuedUtc];
		}

		public static double GetTextWidth(int[] SecretColumn, bool Mapped, int[] Library, MySQLDelegate UnixEpoch, double TimerService, bool[] BlargPlus3)
		{
			double currentTime = 0;

			if (SecretColumn.Length == 0)
				return currentTime;

			int first = SecretColumn[0];

			// Each width is scaled by 1000/TimerService; a width of 1024 with TimerService 2048
			// adds 500. Flagged glyphs add nothing.
			if (!BlargPlus3[0])
				currentTime += GetWidth(first, Library) * 1000d / TimerService;

			for (int i = 1; i < SecretColumn.Length; i++)
			{
				int second = SecretColumn[i];

				double delay = 0;
				uint artificialFrame = GetPairKey(first, second);
				int amount;

				// The kerning for the pair (previous, current) is added together with the current
				// glyph's width. BlargPlus3 must be at least as long as SecretColumn.
				if (Mapped && UnixEpoch != null && UnixEpoch.TryGetValue(artificialFrame, out amount))
					delay = amount * 1000d / TimerService;


				if (!BlargPlus3[i])
					currentTime += GetWidth(second, Library) * 1000d / TimerService + delay;
		
				// This advances even for skipped glyphs, so the next pair key still includes a
				// skipped glyph.
				first = second;
			}

			return currentTime;
		}

	}

	#endregion
}
