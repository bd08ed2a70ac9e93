/*
 * Decodes a line-format record into chart line options: color from offset 0, style from offset 4,
 * weight from offset 6 and a flag word from offset 8. DependsOnIis and GetFavorites build the same
 * line, and GetFavorites also passes bit 0x01 of the flag word as a series option.
 */
using FlexCel.Core;
using System.Drawing;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A ctLineProp, used to specify line properties (currently used for the drop lines only).
	/// </summary>
	internal class MvxMessage:FlexCel.Core.ButtonMixin
	{
        internal MvxMessage(int WhitespaceText, byte[] FEBuildNumber, DebuggerObject debuggerObject)
            : base(WhitespaceText, FEBuildNumber, debuggerObject)
        {
			// Keeps bit 0x0008 of byte 8 consistent with the value 0x4D at offset 10: when the bit
			// is set, offset 10 is forced to 0x4D, and otherwise a stored 0x4D sets the bit.
			if ((this.DirtyBaseText[8] & 0x0008) != 0)
			{
				this.BuildTextMap(10, 0x4D);
			}
			else if (GetThisValue(10) == 0x4D)
			{
				//Size was not present in original file, so read it, but don't save it.
				this.DirtyBaseText[8] |= 0x0008;
			}

        }

		/// <summary>
		/// Color in RGB.
		/// </summary>
		internal int IsPrivate
		{
			// The checked cast throws OverflowException when the stored value exceeds int range.
			get{return checked((int)RemoveFolding(0));}
		}

		internal TChartLineStyle Called
		{
			get{return (TChartLineStyle)GetThisValue(4);}
		}

		internal int Beaker
		{
			get{return GetThisValue(6);}
		}

		internal int IsIterator
		{
			get
			{
                // Weight codes map to fixed widths, for example Medium to 25400; any unrecognized
                // code gets 12700, the same as Narrow.
                switch (unchecked((TChartLineWeight)(short)GetThisValue(6)))
                {
                    case TChartLineWeight.Hair: return 3175;
                    case TChartLineWeight.Narrow: return 12700;
                    case TChartLineWeight.Medium: return 25400;
                    case TChartLineWeight.Wide: return 38100;
                    default: return 12700;
                }
			}
		}

		internal int DaysFormat
		{
			get{return GetThisValue(8);}
		}

		internal int NodeData
		{
			get{return GetThisValue(10);}
		}

		internal ChartLineOptions DependsOnIis()
		{
			return new ChartLineOptions(
                                    new TShapeLine(Called != TChartLineStyle.None, new TLineStyle(new TSolidFill(
                                        Input1CheckerA.BlockCopyChars(IsPrivate)),IsIterator, null, null, null, MembersBuiltin(Called))));
		}

        /// <summary>
        /// Maps the line style to a dash pattern, and LightGray and any unlisted style become
        /// solid; whether the line is shown at all is decided separately by the Called != None
        /// check.
        /// </summary>
        private static TLineDashing? MembersBuiltin(TChartLineStyle EmptyContent)
        {
            switch (EmptyContent)
            {
                case TChartLineStyle.Solid: return TLineDashing.Solid;
                case TChartLineStyle.Dash: return TLineDashing.LongDashGEL;
                case TChartLineStyle.Dot: return TLineDashing.DashSys;
                case TChartLineStyle.DashDot: return TLineDashing.LongDashDotGEL;
                case TChartLineStyle.DashDotDot: return TLineDashing.LongDashDotDotGEL;
                case TChartLineStyle.LightGray: default: return TLineDashing.Solid;
            }
        }

		/// <summary>
		/// Constructs an equivalent ChartSeriesLineOptions structure
		/// </summary>
		public ChartSeriesLineOptions GetFavorites()
		{
            return new ChartSeriesLineOptions(
                                    new TShapeLine(Called != TChartLineStyle.None, new TLineStyle(new TSolidFill(
                                        Input1CheckerA.BlockCopyChars(IsPrivate)),IsIterator, null, null, null, MembersBuiltin(Called))), ((DaysFormat & 0x01) != 0));
		}
	}
}
