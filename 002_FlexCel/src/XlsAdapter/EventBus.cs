/*
 * Builds chart frame options (line, fill, rounded corners) by scanning a list of child records,
 * reading line and fill from legacy records or from an outline record that also switches the
 * result to xlsx mode. AsRange passes this record's PublicAccess list into the static CloseTarget,
 * and IdStrategyUsed reads the int that RemoveTrigger returns at offset 2.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class EventBus : BsonTypeMapper
{
    internal EventBus(int ExampleUrl, byte[] CorEval2, ResolveResult FillSelection)
        : base(ExampleUrl, CorEval2, FillSelection)
    {
    }

    internal TChartFrameOptions AsRange(ExcelFile Humidity, bool DoNewLine)
    {
        return CloseTarget(Humidity, PublicAccess, DoNewLine);
	}

    internal int IdStrategyUsed()
    {
        return RemoveTrigger(2);
    }

    /// <summary>
    /// Starts from empty options, and each later matching record overwrites what earlier ones set,
    /// so when several records set FillOptions the last one in the list generally wins.
    /// </summary>
    internal static TChartFrameOptions CloseTarget(ExcelFile UseRegexText, LeafOct Utilities, bool LBracketToken)
    {
        TChartFrameOptions Result = new TChartFrameOptions(null, null, false);
        // A null list returns the options built from null, null, false, unchanged.
        if (Utilities == null)
        {
            return Result;
        }

        //We can't use foreach here, because we may skip items in the array.
        int i = -1;
        // The index moves at the top of the loop, so case 4198 can push i forward by reference and
        // the next pass resumes after the records it consumed.
        while (i + 1 < Utilities.FireTimestamp)
        {
            i++;
            // Entries that are not BsonTypeMapper are ignored, and codes not listed in the switch
            // leave the result untouched.
            BsonTypeMapper Obj = Utilities[i] as BsonTypeMapper;
			if (Obj != null)
			{
				switch (Obj.OldLineCount)
				{
					case 4103:
						FlexCel.Core.SampleService Prop = Obj as FlexCel.Core.SampleService;
						Result.LineOptions = Prop.MaybeBox();
						break;

					case 2212:
						FlexCel.Core.Outline O = Obj as FlexCel.Core.Outline;
						if (O != null)
						{
							// A missing line style still produces line options whose visibility
							// comes from LBracketToken; a present style is visible unless its fill
							// is TNoFill.
							TLineStyle Line = O.GetAutoView(UseRegexText);
							if (Line != null)
							{
								Result.LineOptions = new ChartLineOptions(new TShapeLine(!(Line.Fill is TNoFill), Line));
							}
							else
							{
								Result.LineOptions = new ChartLineOptions(new TShapeLine(LBracketToken, null));
							}

							TFillStyle FillStyle = O.AllTaskGroups(UseRegexText);
							if (FillStyle != null)
							{
								// A TBlipFill is not converted and leaves any fill an earlier
								// record set, while a null style clears the fill.
								if (!(FillStyle is TBlipFill)) Result.FillOptions = new ChartFillOptions(new TShapeFill(!(FillStyle is TNoFill), FillStyle));
							}
							else
							{
								Result.FillOptions = null;
							}
						}
						// Set even when the cast to Outline fails.
						Result.XlsxMode = true;
						break;

					case 4106:
						BytesFormatter Fill = Obj as BytesFormatter;
						Result.FillOptions = new ChartFillOptions(ProxyOptions.AddCandidates(Fill.InitialValue), Fill.IsZeroInteger);
						Result.RoundedCorners = Fill.FriendlyName;
						break;

					case 4198:
						CompileHogan Group = Obj as CompileHogan;
						if (Group != null)
						{
							// NextOne takes i by reference and may advance it past grouped
							// records, which is why foreach can't be used.
							TShapeFill ShapeFill = Group.NextOne(Utilities, ref i, null).Succeed(UseRegexText, true, true);
							Result.FillOptions = new ChartFillOptions(ShapeFill);
						}
						break;
				}
			}
		}

		return Result;
	}
}
