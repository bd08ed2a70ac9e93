/*
 * Turns a chart style id, its IsExtended flag and a SubDestination into fill and line settings,
 * and picks a theme color and tint for each data series. ResolveDns builds fill entries and
 * LogOutResponse builds line entries, each a LinearDiamond of formatting type, theme color, tint
 * and an integer; both read only style.Id and style.IsExtended. The private lookup tables split
 * ids into bands of eight (1-8, 9-16 and so on up to 48), and most test upper bounds in rising
 * order, so the first bound an id fits decides.
 */
namespace FlexCel.Render
{
	using FlexCel.Core;

	internal static class CryptoService
	{
		/// <summary>
		/// Returns the amount unchanged while Darken negates it, so the tint tables read as a
		/// direction plus a size.
		/// </summary>
		private static double Lighten(double amount)
		{
			return amount;
		}

		private static double Darken(double amount)
		{
			return -amount;
		}

		internal static LinearDiamond ResolveDns(SubDestination destination, ChartStyle style)
		{
			// Destinations missing from this switch get default(LinearDiamond), which is distinct
			// from the explicit entries with a -1 formatting type, TThemeColor.None, tint 0 and
			// integer 0.
			switch (destination)
			{
				case SubDestination.Messenger:
				case SubDestination.MarkerType:
				case SubDestination.ValueToString:
				case SubDestination.GetMore:
				case SubDestination.Gender:
				case SubDestination.Boundary:
					return new LinearDiamond(
						(TFormattingType)(-1),
						TThemeColor.None, 0d, 0
					);

				// Example: id 13 gives Subtle, theme value 4 + (13 - 11) = 6 and tint 0.25.
				case SubDestination.XmlOpenEndTag:
					return new LinearDiamond(
						GetFillFormattingType(style.Id),
						GetFillColor(style.Id),
						GetFillTint(style.Id),
						1
					);

				// Same formatting type as the fill case but the gradient tables, so id 13 gives
				// theme value 6 darkened by 0.25.
				case SubDestination.Subscriptions:
					return new LinearDiamond(
						GetFillFormattingType(style.Id),
						GetGradientColor(style.Id),
						GetGradientTint(style.Id),
						1
					);

				case SubDestination.UsernameKey:
					return new LinearDiamond(
						TFormattingType.Subtle,
						GetPlainFillColor(style.Id),
						GetPlainFillTint(style.Id),
						1
					);

				case SubDestination.LastException:
					return new LinearDiamond(
						TFormattingType.Subtle,
						GetExtendedFillColor(style.Id),
						GetExtendedFillTint(style.Id, style.IsExtended),
						1
					);

				case SubDestination.Writelog:
				case SubDestination.GetProperty:
				case SubDestination.MotionUtil:
				case SubDestination.RecoveryAction:
				case SubDestination.IdentifierPart:
				case SubDestination.Scroll:
					return new LinearDiamond(
						(TFormattingType)(-1),
						TThemeColor.None, 0d, 0
					);

				case SubDestination.KEYWORD:
				case SubDestination.SetCount:
					return new LinearDiamond(
						(TFormattingType)(-1),
						TThemeColor.None, 0d, 0
					);

				default:
					return default(LinearDiamond);
			}
		}

		private static TFormattingType GetFillFormattingType(int id)
		{
			if (id <= 16)
				return TFormattingType.Subtle;
			if (id <= 32)
				return TFormattingType.Intense;
			if (id <= 40)
				return TFormattingType.Subtle;
			return TFormattingType.Intense;
		}

		/// <summary>
		/// In each band the first two ids use Dark1 and the other six step through TThemeColor
		/// values 4 to 9; ids 33 to 40 and 42 use Light1 instead, 41 uses Dark1, and ids above 48
		/// fall back to Dark1.
		/// </summary>
		private static TThemeColor GetFillColor(int id)
		{
			if (id <= 2)
				return TThemeColor.Dark1;
			if (id <= 8)
				return (TThemeColor)(4 + (id - 3));
			if (id <= 10)
				return TThemeColor.Dark1;
			if (id <= 16)
				return (TThemeColor)(4 + (id - 11));
			if (id <= 18)
				return TThemeColor.Dark1;
			if (id <= 24)
				return (TThemeColor)(4 + (id - 19));
			if (id <= 26)
				return TThemeColor.Dark1;
			if (id <= 32)
				return (TThemeColor)(4 + (id - 27));
			if (id <= 40)
				return TThemeColor.Light1;
			if (id <= 41)
				return TThemeColor.Dark1;
			if (id <= 42)
				return TThemeColor.Light1;
			if (id <= 48)
				return (TThemeColor)(4 + (id - 43));
			return TThemeColor.Dark1;
		}

		/// <summary>
		/// Positive values lighten and negative values darken. Ids 33-40 return 1, like the other
		/// Light1 ids.
		/// </summary>
		private static double GetFillTint(int id)
		{
			// Within bands 1 to 32 the second id of each band gets 0.5 and the rest 0.25, so id 10
			// gives 0.5 and id 11 gives 0.25.
			if (id <= 1)
				return Lighten(0.25);
			if (id <= 2)
				return Lighten(0.5);
			if (id <= 8)
				return Lighten(0.25);
			if (id <= 9)
				return Lighten(0.25);
			if (id <= 10)
				return Lighten(0.5);
			if (id <= 16)
				return Lighten(0.25);
			if (id <= 17)
				return Lighten(0.25);
			if (id <= 18)
				return Lighten(0.5);
			if (id <= 24)
				return Lighten(0.25);
			if (id <= 25)
				return Lighten(0.25);
			if (id <= 26)
				return Lighten(0.5);
			if (id <= 32)
				return Lighten(0.25);
			if (id <= 40)
				return Lighten(1d);
			if (id <= 41)
				return Lighten(0.25);
			if (id <= 42)
				return Lighten(1d);
			if (id <= 48)
				return Lighten(0.25);
			return Lighten(1d);
		}

		/// <summary>
		/// Matches GetFillColor up to id 32, then keeps the two-dark-then-six-colors pattern for 33
		/// to 40, so id 36 gives 4 + (36 - 35) = 5.
		/// </summary>
		private static TThemeColor GetGradientColor(int id)
		{
			if (id <= 2)
				return TThemeColor.Dark1;
			if (id <= 8)
				return (TThemeColor)(4 + (id - 3));
			if (id <= 10)
				return TThemeColor.Dark1;
			if (id <= 16)
				return (TThemeColor)(4 + (id - 11));
			if (id <= 18)
				return TThemeColor.Dark1;
			if (id <= 24)
				return (TThemeColor)(4 + (id - 19));
			if (id <= 26)
				return TThemeColor.Dark1;
			if (id <= 32)
				return (TThemeColor)(4 + (id - 27));
			if (id <= 34)
				return TThemeColor.Dark1;
			if (id <= 40)
				return (TThemeColor)(4 + (id - 35));
			if (id <= 42)
				return TThemeColor.Dark1;
			if (id <= 48)
				return (TThemeColor)(4 + (id - 43));
			return TThemeColor.Dark1;
		}

		/// <summary>
		/// In each band the first id is lightened 0.85, the second 0.95 and the six colored ids
		/// darkened 0.25, except that id 42 and ids above 48 get 1.
		/// </summary>
		private static double GetGradientTint(int id)
		{
			if (id <= 1)
				return Lighten(0.85);
			if (id <= 2)
				return Lighten(0.95);
			if (id <= 8)
				return Darken(0.25);
			if (id <= 9)
				return Lighten(0.85);
			if (id <= 10)
				return Lighten(0.95);
			if (id <= 16)
				return Darken(0.25);
			if (id <= 17)
				return Lighten(0.85);
			if (id <= 18)
				return Lighten(0.95);
			if (id <= 24)
				return Darken(0.25);
			if (id <= 25)
				return Lighten(0.85);
			if (id <= 26)
				return Lighten(0.95);
			if (id <= 32)
				return Darken(0.25);
			if (id <= 33)
				return Lighten(0.85);
			if (id <= 34)
				return Lighten(0.95);
			if (id <= 40)
				return Darken(0.25);
			if (id <= 41)
				return Lighten(0.85);
			if (id <= 42)
				return Lighten(1d);
			if (id <= 48)
				return Darken(0.25);
			return Lighten(1d);
		}

		/// <summary>
		/// Background1 up to 32, Light1 for 33 to 40 and Dark1 above; the paired GetPlainFillTint
		/// returns 1 whatever the id.
		/// </summary>
		private static TThemeColor GetPlainFillColor(int id)
		{
			if (id <= 32)
				return TThemeColor.Background1;
			if (id <= 34)
				return TThemeColor.Light1;
			if (id <= 40)
				return TThemeColor.Light1;
			return TThemeColor.Dark1;
		}

		private static double GetPlainFillTint(int id)
		{
			return Lighten(1d);
		}

		/// <summary>
		/// Mirrors GetGradientColor for 33 to 40 but uses Background1 through 32 and Dark1 above
		/// 40.
		/// </summary>
		private static TThemeColor GetExtendedFillColor(int id)
		{
			if (id <= 32)
				return TThemeColor.Background1;
			if (id <= 34)
				return TThemeColor.Dark1;
			if (id <= 40)
				return (TThemeColor)(4 + (id - 35));
			return TThemeColor.Dark1;
		}

		private static double GetExtendedFillTint(int id, bool isExtended)
		{
			if (id <= 32)
				return Lighten(1d);
			if (id <= 34)
				return Lighten(0.2);
			// Ids 35 to 40 get 1 when IsExtended is false and 0.2 when true, so extended id 36
			// gives theme value 5 at tint 0.2.
			if (id <= 40)
			{
				if (!isExtended)
					return Lighten(1d);
				return Lighten(0.2);
			}
			return Lighten(0.95);
		}

		/// <summary>
		/// Line counterpart of ResolveDns: Messenger through Gender and SetCount share the outline
		/// tables, and KEYWORD carries no color but takes its integer from GetMarkerLineWidth.
		/// </summary>
		internal static LinearDiamond LogOutResponse(
			SubDestination destination,
			ChartStyle style
		)
		{
			switch (destination)
			{
				case SubDestination.Messenger:
				case SubDestination.MarkerType:
				case SubDestination.ValueToString:
				case SubDestination.GetMore:
				case SubDestination.Gender:
					return new LinearDiamond(
						TFormattingType.Subtle,
						GetOutlineColor(style.Id),
						GetOutlineTint(style.Id, style.IsExtended),
						1
					);

				case SubDestination.KEYWORD:
					return new LinearDiamond(
						TFormattingType.Subtle,
						TThemeColor.None,
						0d,
						GetMarkerLineWidth(style.Id)
					);

				case SubDestination.XmlOpenEndTag:
				case SubDestination.Subscriptions:
					return new LinearDiamond(
						TFormattingType.Subtle,
						GetBorderColor(style.Id),
						GetBorderTint(style.Id),
						GetBorderWidth(style.Id)
					);

				case SubDestination.UsernameKey:
					return new LinearDiamond(
						TFormattingType.Subtle,
						GetFrameColor(style.Id),
						GetFrameTint(style.Id),
						GetFrameWidth(style.Id)
					);

				case SubDestination.Writelog:
				case SubDestination.GetProperty:
					return new LinearDiamond(
						TFormattingType.Subtle,
						GetGridLineColor(style.Id),
						GetGridLineTint(style.Id, style.IsExtended),
						1
					);

				case SubDestination.MotionUtil:
					return new LinearDiamond(
						TFormattingType.Subtle,
						GetAxisColor(style.Id, style.IsExtended),
						GetAxisTint(style.Id),
						1
					);

				case SubDestination.Boundary:
				case SubDestination.LastException:
				case SubDestination.RecoveryAction:
				case SubDestination.IdentifierPart:
				case SubDestination.Scroll:
					return new LinearDiamond(
						(TFormattingType)(-1),
						TThemeColor.None, 0d, 0
					);

				case SubDestination.SetCount:
					return new LinearDiamond(
						TFormattingType.Subtle,
						GetOutlineColor(style.Id),
						GetOutlineTint(style.Id, style.IsExtended),
						1
					);

				default:
					return default(LinearDiamond);
			}
		}

		/// <summary>
		/// Ids 1 to 8 give 3, 9 to 24 give 5, 25 to 32 give 7 and anything above 32 gives 5.
		/// </summary>
		private static int GetMarkerLineWidth(int id)
		{
			if (id <= 8)
				return 3;
			if (id <= 24)
				return 5;
			if (id <= 32)
				return 7;
			return 5;
		}

		/// <summary>
		/// Only ids 35 to 40 without IsExtended are darkened by 0.25; every other case returns 1.
		/// </summary>
		private static double GetOutlineTint(int id, bool isExtended)
		{
			if (id >= 35 &&
					id <= 40 &&
					!isExtended)
				return Darken(0.25);

			return Lighten(1d);
		}

		private static TThemeColor GetOutlineColor(int id)
		{
			if (id <= 32)
				return TThemeColor.Foreground1;
			if (id <= 34)
				return TThemeColor.Dark1;
			if (id <= 40)
				return TThemeColor.Dark1;

			return TThemeColor.Light1;
		}

		/// <summary>
		/// Ids 17 to 32 and above 40 get TThemeColor.None, matching width 0 from GetBorderWidth;
		/// ids 35 to 40 take theme values 4 to 9, which GetBorderTint darkens by 0.25.
		/// </summary>
		private static TThemeColor GetBorderColor(int id)
		{
			if (id <= 16)
				return TThemeColor.Foreground1;
			if (id <= 32)
				return TThemeColor.None;
			if (id <= 34)
				return TThemeColor.Dark1;
			if (id <= 40)
				return (TThemeColor)(4 + (id - 35));
			return TThemeColor.None;
		}

		private static double GetBorderTint(int id)
		{
			if (id >= 35 && id <= 40)
				return Darken(0.25);

			return Lighten(1d);
		}

		private static int GetBorderWidth(int id)
		{
			if (id <= 16)
				return 1;
			if (id <= 32)
				return 0;
			if (id <= 40)
				return 1;
			return 0;
		}

		private static TThemeColor GetFrameColor(int id)
		{
			if (id <= 32)
				return TThemeColor.Foreground1;
			if (id <= 34)
				return TThemeColor.Dark1;
			if (id <= 40)
				return TThemeColor.Dark1;
			return TThemeColor.Light1;
		}

		/// <summary>
		/// Ids up to 40 get tint 0.75 and, from GetFrameWidth, width 1; higher ids get tint 0 and
		/// width 0.
		/// </summary>
		private static double GetFrameTint(int id)
		{
			if (id <= 40)
				return Lighten(0.75);
			return Lighten(0d);
		}

		private static int GetFrameWidth(int id)
		{
			if (id <= 40)
				return 1;
			return 0;
		}

		private static TThemeColor GetGridLineColor(int id)
		{
			if (id <= 32)
				return TThemeColor.Foreground1;
			return TThemeColor.Dark1;
		}

		private static double GetGridLineTint(int id, bool isExtended)
		{
			if (isExtended)
				return Lighten(0.75);
			return Lighten(0d);
		}

		/// <summary>
		/// Dark1 only for extended styles with id 33 or more; GetAxisTint gives 0.5 up to id 40 and
		/// 0.9 above.
		/// </summary>
		private static TThemeColor GetAxisColor(int id, bool isExtended)
		{
			if (isExtended && id >= 33)
				return TThemeColor.Dark1;
			return TThemeColor.Foreground1;
		}

		private static double GetAxisTint(int id)
		{
			if (id <= 40)
				return Lighten(0.5);
			return Lighten(0.9);
		}

		/// <summary>
		/// Id 41 is tested first because 41 % 8 is 1 and would otherwise select the gray series.
		/// Remainder 1 gives gray, remainder 2 the colorful cycle, and the rest one accent value 4
		/// + ((id - 3) % 8), so id 8 gives 4 + 5 = 9.
		/// </summary>
		internal static TExcelColor CtorBlank(
			int index,
			ChartStyle style,
			int count
		)
		{
			if (style.Id == 41)
			{
				return GetStyle41SeriesColor(index);
			}

			switch (style.Id % 8)
			{
				case 1:
					return GetGraySeriesColor(index);
				case 2:
					return GetColorfulSeriesColor(index, count);
				default:
					return GetAccentSeriesColor(
						(TThemeColor)(4 + ((style.Id - 3) % 8)),
						index,
						count
					);
			}
		}

		private static TExcelColor GetAccentSeriesColor(
			TThemeColor color,
			int index,
			int count
		)
		{
			double tint = GetAccentSeriesTint(index, count);

			return TExcelColor.FromTheme(color, tint);
		}

		/// <summary>
		/// Counts below 2 make half 0 and give tint 0. Earlier series darken from -0.35 toward 0
		/// and later ones lighten: with count 6, half is 3, index 0 gives -0.35, index 3 gives 0
		/// and index 5 gives 1.5 * 2 / 6 = 0.5.
		/// </summary>
		private static double GetAccentSeriesTint(int index, int count)
		{
			int half = count / 2;
			if (half < 1) return 0d;

			if (index < half)
			{
				return 0.35 * (index - half) / half;
			}

			return 1.5 * (index - half) / count;
		}

		/// <summary>
		/// Six fixed tints of Dark1 repeat every six series, and each full cycle adds 0.1, so index
		/// 7 gives 0.7 + 0.1 = 0.8.
		/// </summary>
		private static TExcelColor GetGraySeriesColor(int index)
		{
			double tint = 0d;
			switch (index % 6)
			{
				case 0:
					tint = 0.38;
					break;
				case 1:
					tint = 0.7;
					break;
				case 2:
					tint = 0.51;
					break;
				case 3:
					tint = 0.31;
					break;
				case 4:
					tint = 0.58;
					break;
				case 5:
					tint = 0.855;
					break;
			}

			tint += 0.1 * (index / 6);

			return TExcelColor.FromTheme(
				TThemeColor.Dark1, tint
			);
		}

		private static TExcelColor GetColorfulSeriesColor(
			int index,
			int count
		)
		{
			double tint = GetColorfulSeriesTint(index, count);

			// The theme value cycles through 4 to 9 by index while the tint changes only once per
			// cycle of six.
			TThemeColor color = (TThemeColor)(4 + (index % 6));
			return TExcelColor.FromTheme(color, tint);
		}

		/// <summary>
		/// A is the cycle of six that index falls in; B is the number of cycles count needs. With
		/// an odd B, the middle cycle keeps tint 0. Earlier cycles spread from -d toward +d and later
		/// ones use the wider dd, capped at 0.35 and 0.75. Example: count 13, index 0 gives B 3, d
		/// 0.1678 and tint -0.1678.
		/// </summary>
		private static double GetColorfulSeriesTint(int index, int count)
		{
			// Index 6 to 11 with count 13 gives A = B / 2 = 1 and tint 0.
			int A = index / 6;
			// B is count divided by 6 rounded up, so count 13 gives 18 / 6 = 3.
			int B = (count + 5) / 6;
			if (B % 2 == 1 && A == B / 2) return 0d;

			// Reached with count 6 or less and an index past the first cycle, or with count 0;
			// returning here also keeps B - 1 from being 0 in the divisions below.
			if (B < 2)
			{
				return 0d;
			}

			if (A < B / 2)
			{
				// d reaches the 0.35 cap from B = 12; count 24 gives B 4 and d 0.1904, and index 6
				// (A 1) gives -0.1904 + 0.3808 / 3, about -0.0635.
				double d = 0.0226 * B + 0.1;
				if (d > 0.35) d = 0.35;
				return -d + 2 * d * ((double)A / (double)(B - 1));
			}

			// dd reaches the 0.75 cap from B = 12; count 13 with index 12 gives A 2, dd 0.4239 and
			// tint +0.4239.
			double dd = 0.037 * B + 0.3129;
			if (dd > 0.75) dd = 0.75;
			return -dd + 2 * dd * ((double)A / (double)(B - 1));
		}

		/// <summary>
		/// Same cycle-of-six scheme as GetGraySeriesColor with its own tints, called only for style
		/// id 41; index 6 gives 0.95 + 0.1 = 1.05.
		/// </summary>
		private static TExcelColor GetStyle41SeriesColor(int index)
		{
			double tint = 0d;
			switch (index % 6)
			{
				case 0:
					tint = 0.95;
					break;
				case 1:
					tint = 0.7;
					break;
				case 2:
					tint = 0.51;
					break;
				case 3:
					tint = 0.93;
					break;
				case 4:
					tint = 0.58;
					break;
				case 5:
					tint = 0.75;
					break;
			}

			tint += 0.1 * (index / 6);

			return TExcelColor.FromTheme(
				TThemeColor.Dark1, tint
			);
		}
	}
}
