using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Line format sub-record: 32-bit color at 0, style at 4, weight at 6, flags at 8, value at 10.
	/// </summary>
	internal class TLineFormatRecord : TChartDataRecord
	{
		internal TLineFormatRecord (int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
			// Keeps flag bit 0x8 at offset 8 and the value 0x4d at offset 10 in step: a set flag
			// forces 0x4d, and 0x4d alone sets the flag.
			if ((RecordData[8] & 0x8) != 0 )
			{
				IsTable(10, 0x4d);
			}
			else
			{
				if (GenericEnum(10) == (int)0x4d)
				{
					RecordData[8] |= 0x8;
				}
			}
		}

		internal int LineColor 
		{
			get
			{
				return (int) TryPeekAnyOf(0);
			}
		}
		internal TChartLineStyle TypeThumb 
		{
			get
			{
				return (TChartLineStyle) GenericEnum(4);
			}
		}
		internal int ThemeForeColor 
		{
			get
			{
				return GenericEnum(6);
			}
		}
		internal int LineWeightF 
		{
			get
			{
				// Weight codes map to line widths in EMU (12700 per point); for example Medium
				// gives 25400, a 2 pt line.
				switch ((TChartLineWeight)(short) GenericEnum(6))
				{
					case TChartLineWeight.Hair:
						return 3175;

					case TChartLineWeight.Narrow:
						return 12700;

					case TChartLineWeight.Medium:
						return 25400;

					case TChartLineWeight.Wide:
						return 38100;

					// Unknown codes fall back to the Narrow width.
					default:
						return 12700;
				}
			}
		}
		internal int ValidatedSummary 
		{
			get
			{
				return GenericEnum(8);
			}
		}
		internal int IdInfoAdapter 
		{
			get
			{
				return GenericEnum(10);
			}
		}


		internal ChartLineOptions EmitOperator()
		{
			// The line is shown unless the style is None; the color goes through
			// TChartRecord.PushEach before becoming a solid fill.
			return new ChartLineOptions(
				new TShapeLine(TypeThumb != TChartLineStyle.None, new TLineStyle(new TSolidFill((TDrawingColor)TChartRecord.PushEach(LineColor)), LineWeightF, null, null, null, OnEnter1(TypeThumb), null, null, null, null)));
		}

		/// <summary>
		/// LightGray has no dash pattern of its own, so it draws solid like any unknown style.
		/// </summary>
		private static TLineDashing? OnEnter1(TChartLineStyle typeThumb)
		{
			switch (typeThumb)
			{
				case TChartLineStyle.Solid:
					return TLineDashing.Solid;
				case TChartLineStyle.Dash:
					return TLineDashing.LongDashGEL;
				case TChartLineStyle.Dot:
					return TLineDashing.DashSys;
				case TChartLineStyle.DashDot:
					return TLineDashing.LongDashDotGEL;
				case TChartLineStyle.DashDotDot:
					return TLineDashing.LongDashDotDotGEL;
				case TChartLineStyle.LightGray:
				default:
					return TLineDashing.Solid;

			}
		}

		public ChartSeriesLineOptions NotReachable()
		{
			// Same line as EmitOperator, plus bit 0x1 of the flags at offset 8 as the extra series
			// option.
			return new ChartSeriesLineOptions(new TShapeLine(TypeThumb != TChartLineStyle.None, new TLineStyle(new TSolidFill((TDrawingColor)TChartRecord.PushEach(LineColor)), LineWeightF, null, null, null, OnEnter1(TypeThumb), null, null, null, null)), (ValidatedSummary & 0x1) != 0);
		}


		#region Names the chart reader (TChartRecords) uses
		// The LINEFORMAT record: the flags at 8 (automatic 0x1, axis shown 0x4).

		/// <summary>The flags word.</summary>
		internal int Flags { get { return ValidatedSummary; } }
		#endregion

		#region Names the series reader (TChartSeriesRecord.Attach) uses
		// The fields in the order the checksum of a SHAPEPROPSSTREAM record runs over them: colour
		// index, pattern, weight, flags, colour.

		/// <summary>The colour index at 10.</summary>
		internal int jd659c3b4fc8e4d6ca3c50f18f4d90d4f { get { return IdInfoAdapter; } }

		/// <summary>The line pattern at 4.</summary>
		internal TChartLineStyle j04797b0f81a14df9a4d4017b0e8fb763 { get { return TypeThumb; } }

		/// <summary>The weight code at 6 (-1 hairline to 2 wide).</summary>
		internal int ze8ee59ecba124ccf86f931d825ad9a8a { get { return ThemeForeColor; } }

		/// <summary>The flags word at 8.</summary>
		internal int v6eff741db584493c984a0761c1105ab1 { get { return ValidatedSummary; } }

		/// <summary>The colour at 0, 0x00BBGGRR.</summary>
		internal int sd0b611d6243a4278bfdd9b1f9bd50a05 { get { return LineColor; } }
		#endregion
	}
}
