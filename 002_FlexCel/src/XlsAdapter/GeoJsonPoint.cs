/*
 * Reads fields out of a raw record's bytes at fixed offsets, taking 16-bit words from GenericEnum
 * and 32-bit values from TryPeekAnyOf. Each query first checks the kind word at offset 18. If the
 * record is not of the expected shape, it returns its fallback: the passed value or null. The two
 * nullable queries read tagged entries starting at offset 20, and the 32-bit value at 12 gives
 * their total length.
 */
namespace FlexCel.XlsAdapter
{
	internal class GeoJsonPoint : TXlsRecord
	{
		internal GeoJsonPoint(int p_State_Length, byte[] p_State, TContinueRecord p_Mark_Length)
			: base(p_State_Length, p_State, p_Mark_Length)
		{
		}

        internal FlexCel.Core.ChartStyle SetRequisition(FlexCel.Core.ChartStyle v)
        {
            // The record needs at least 29 bytes so that the word at 24 can be read. For example,
            // kind 2 with word 22 = 3 and word 24 = 5 gives style 105.
            if (RecordData.Length > 28 && X_PerfFactor == 2 && GenericEnum(22) == 3)
            {
                return new FlexCel.Core.ChartStyle(100 + GenericEnum(24));
            }

            return v;
        }

        internal FlexCel.Core.TChartMarkerType TestBsonDouble(FlexCel.Core.TChartMarkerType v)
        {
            // Only a record of exactly 30 bytes, with kind 19 and word 22 equal to 34, carries a
            // marker. Its word at 24 then selects one of ten markers (codes 35 to 44), and any
            // other code keeps v.
            if (RecordData.Length != 30)
                return v;

            if (GenericEnum(18) != 19 || GenericEnum(22) != 34)
                return v;

            switch (GenericEnum(24))
            {
                case 35: return FlexCel.Core.TChartMarkerType.None;
                case 36: return FlexCel.Core.TChartMarkerType.Diamond;
                case 37: return FlexCel.Core.TChartMarkerType.Square;
                case 38: return FlexCel.Core.TChartMarkerType.Triangle;
                case 39: return FlexCel.Core.TChartMarkerType.X;
                case 40: return FlexCel.Core.TChartMarkerType.Star;
                case 41: return FlexCel.Core.TChartMarkerType.DowJones;
                case 42: return FlexCel.Core.TChartMarkerType.StandardDeviation;
                case 43: return FlexCel.Core.TChartMarkerType.Circle;
                case 44: return FlexCel.Core.TChartMarkerType.Plus;
                default: return v;
            }
        }

        internal int SkipCmpLStrA6 => GenericEnum(12);
        /// <summary>
        /// This kind word gates each query: 2 for SetRequisition, 19 for TestBsonDouble, 4 for
        /// ToFullPath and 5 for NullAndString.
        /// </summary>
        internal int X_PerfFactor => GenericEnum(18);

        /// <summary>The length of the entries (the 32-bit value at 12), under the name the legend record reads it by.</summary>
        internal long FileState => TryPeekAnyOf(12);

        /// <summary>The kind of the entries (the word at 18), under the name the legend record reads it by.</summary>
        internal int SubType => X_PerfFactor;

        public bool? ToFullPath()
        {
            if (X_PerfFactor != 4)
                return null;

            var stateLength = TryPeekAnyOf(12);

            // If the entries length is larger than the record itself, no answer is given.
            if (stateLength > RecordData.Length)
                return null;

            // The count starts at 4, so a length of 4 or less skips the loop and gives null.
            long currentLength = 4;
            int pos = 20;
            while (currentLength < stateLength)
            {
                if (pos + 4 > RecordData.Length)
                    return null;

                // Only the first entry is examined. Id 46 yields whether its byte at pos + 4 is 1,
                // and any other id yields null.
                if (GenericEnum(pos + 2) == 46)
                {
                    if (pos + 6 > RecordData.Length)
                        return null;

                    return RecordData[pos + 4] == 1;
                }
                else
                {
                    return null;
                }
            }

            return null;
        }

        public FlexCel.Core.TPlotEmptyCells? NullAndString()
        {
            if (X_PerfFactor != 5)
                return null;

            var stateLength = TryPeekAnyOf(12);

            if (stateLength > RecordData.Length)
                return null;

            long currentLength = 4;
            int pos = 20;
            while (currentLength < stateLength)
            {
                if (pos + 4 > RecordData.Length)
                    return null;

                // The id at pos + 2 decides how far to step. For example, with length 14, an id 89
                // entry moves the count to 8 and pos to 24. If the next entry is id 102 with value
                // 103, the result is NotPlotted.
                switch (GenericEnum(pos + 2))
                {
                    case 91:
                        currentLength += 6;
                        pos += 6;
                        break;

                    case 53:
                    case 54:
                        currentLength += 8;
                        pos += 8;
                        break;

                    case 89:
                        currentLength += 4;
                        pos += 4;
                        break;

                    case 30:
                    case 32:
                        {
                            if (pos + 8 > RecordData.Length)
                                return null;

                            // The step is the word at pos + 4 plus an 8-byte header, so a word of
                            // 10 advances 18 bytes.
                            int d = GenericEnum(pos + 4) + 2 * 4;
                            currentLength += d;
                            pos += d;
                        }
                        break;

                    case 100:
                        {
                            if (pos + 8 > RecordData.Length)
                                return null;

                            // Here the word at pos + 4 is doubled before the 8-byte header is
                            // added, so a word of 10 advances 28 bytes.
                            int d = GenericEnum(pos + 4) * 2 + 2 * 4;
                            currentLength += d;
                            pos += d;
                        }
                        break;
                    case 102:
                        if (pos + 6 > RecordData.Length)
                            return null;

                        switch (GenericEnum(pos + 4))
                        {
                            case 103:
                                return FlexCel.Core.TPlotEmptyCells.NotPlotted;
                            case 105:
                                return FlexCel.Core.TPlotEmptyCells.Interpolated;
                            // Any other value is skipped as a 6-byte entry, and the walk goes on.
                            default:
                                currentLength += 6;
                                pos += 6;
                                break;
                        }
                        break;

                    // An unknown id ends the walk with null, because its size cannot be known.
                    default:
                        return null;
                }
            }

            return null;
        }
    }
}
