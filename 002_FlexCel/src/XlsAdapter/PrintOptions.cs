/*
 * Wraps chart records whose fields are read at fixed byte offsets of their data. AllQualifier
 * builds a TChartFrameOptions by walking a record tree in order, so when several records set the
 * same option, the later one wins. EnumValues and HelpOption expose long values at offsets 0 and
 * 4, and EnumValues also at 8 and 12. SomeEndpoint reads a run count and word pairs, and when
 * copied rewrites its data from the source to the target workbook globals.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region File Parts
	/// <summary>
	/// Class that stores chart options in a chart tree.
	/// </summary>
	internal class AllQualifier: TChartDataRecord
	{
		internal AllQualifier(int offset, byte[] baseStream, TContinueRecord container): base(offset, baseStream, container)
		{
		}

		/// <summary>
		/// Reads the options from this record's own tree field; see TestBlue.
		/// </summary>
		internal TChartFrameOptions SetMemberValue(ExcelFile xls, bool mustShapeOutline)
		{
			return TestBlue(xls, i0d08c72f9b794e85bc3ca20a2436f66a, mustShapeOutline);
		}

		internal int CreateEmpty()
		{
			return GenericEnum(2);
		}

		internal static TChartFrameOptions TestBlue(ExcelFile xls, FooLayout tree, bool mustShapeOutline)
		{
			// Starts with no line or fill options and XlsxMode false; a null tree returns this
			// default.
			TChartFrameOptions ret = new TChartFrameOptions(null, null, false);
			if (tree == null) 
				return ret;

			for (int i = 0; i < tree.h3afd4e0c73584368a0ef42f3ce351f21; i++)
			{
				// Entries that are not TChartDataRecord are skipped.
				TChartDataRecord record = tree[i] as TChartDataRecord;
				if (record == null)
					continue;

				switch (record.OriginalAsset)
				{
					case TFrameRecordIds.ChartFrame:
					{
						TLineFormatRecord frame = record as TLineFormatRecord;
						ret.LineOptions = frame.EmitOperator();

						break;
					}

					case TFrameRecordIds.ShapeFormatting:
					{
						TShapePropsStreamRecord shapeFormatting = record as TShapePropsStreamRecord;
						if (shapeFormatting != null)
						{
							TLineStyle line = shapeFormatting.EndExecute(xls);
							// A line style whose fill is TNoFill gives a hidden outline; with no
							// line style, visibility falls back to mustShapeOutline.
							if (line != null)
							{
								ret.LineOptions = new ChartLineOptions(new TShapeLine(!(line.Fill is TNoFill), line));
							}
							else ret.LineOptions = new ChartLineOptions(new TShapeLine(mustShapeOutline, null));
							
							TFillStyle fill = shapeFormatting.FindDetail(xls);
							// A blip fill leaves FillOptions as an earlier record set it, while a
							// missing fill clears it to null.
							if (fill != null)
							{
								if (!(fill is TBlipFill))
									ret.FillOptions = new ChartFillOptions(new TShapeFill(!(fill is TNoFill), fill));
							}
							else ret.FillOptions = null;
						}
						// Set for every ShapeFormatting id, even when the record is not a
						// TShapePropsStreamRecord.
						ret.XlsxMode = true;

						break;
					}

					case TFrameRecordIds.Escher:
					{
						AbstractParser container = record as AbstractParser;
						ret.FillOptions = new ChartFillOptions(TChartRecord.PushEach(container.xea34bb990b2346c4ae2a5a7908205498), container.naea42aa0012a42728fb38aa7ae2091e2);
						ret.RoundedCorners = container.n98856c5aeba64ff99532613d31ede4d5;
						break;
					}

 
					case TFrameRecordIds.ObjectLink:
					{
						PersonForJson link = record as PersonForJson;
						if (link != null)
						{
							// ExecuteLine gets i by reference, so it can move the loop past the
							// records it consumes.
							TShapeFill backFill = link.ExecuteLine(tree, ref i, null).RemoveFolder(xls, true, true);
							ret.FillOptions = new ChartFillOptions(backFill);
						}
						break;
					}
				}
			}
			// For example, a ChartFrame record followed by a ShapeFormatting record leaves the
			// line options from the latter.
			return ret;
		}
	}
	#endregion

	#region Private structs

	internal class EnumValues: TChartDataRecord
	{
		internal EnumValues(int offset, byte[] baseStream, TContinueRecord container): base(offset, baseStream, container)
		{
		}

		/// <summary>
		/// The setter writes back at the same offset through NameEndsWith; Long4, Long8 and Long12
		/// follow the same pattern.
		/// </summary>
		internal long Long0
		{
			get
			{
				return TryPeekAnyOf(0);
			}
			set
			{
				NameEndsWith(0, value);
			}
		}
		
		internal long Long4
		{
			get
			{
				return TryPeekAnyOf(4);
			}
			set
			{
				NameEndsWith(4, value);
			}
		}
		internal long Long8
		{
			get
			{
				return TryPeekAnyOf(8);
			}
			set
			{
				NameEndsWith(8, value);
			}
		}
		internal long Long12
		{
			get
			{
				return TryPeekAnyOf(12);
			}
			set
			{
				NameEndsWith(12, value);
			}
		}
			
		internal int Word10
		{
			get
			{
				return GenericEnum(10);
			}
		}

		internal int Word14
		{
			get
			{
				return GenericEnum(14);
			}
		}
	}

	internal class SomeEndpoint: TChartDataRecord
	{
		internal SomeEndpoint(int offset, byte[] baseStream, TContinueRecord container): base(offset, baseStream, container)
		{ 
		}

		internal TRTFRun[] GetReturnType()
		{
			// A count of zero or less returns null, not an empty array.
			int count = GenericEnum(0);
			if (count <= 0) return null;

			TRTFRun[] ret = new TRTFRun[count];
			// Runs follow the count as word pairs: for count 2, run 0 reads offsets 2 and 4, run 1
			// reads 6 and 8.
			int offset = 2;
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i].FirstChar = GenericEnum(offset);
				offset += 2;

				ret[i].FontIndex = GenericEnum(offset);
				offset += 2;
			}

			return ret;
		}

		internal override TBaseRecord RenameProject(TypeManager activeCell, TCopyContext oAuthWorkflow)
		{
			SomeEndpoint ret = (SomeEndpoint)base.RenameProject(activeCell, oAuthWorkflow);
			TWorkbookGlobals wio = oAuthWorkflow.Conditional;
			TWorkbookGlobals gb = oAuthWorkflow.ScssOption;

			// The copy's RecordData is passed by ref and rebuilt from this record's data, using
			// both workbook globals of the workflow.
			TChartRecord.BuildPipeline(2, 4, wio, gb, RecordData, ref ret.RecordData);
			return ret;
		}
	}
	#endregion

	#region Public structs

	internal class HelpOption: TChartDataRecord
	{
		internal HelpOption(int offset, byte[] baseStream, TContinueRecord container): base(offset, baseStream, container)
		{
		}

		/// <summary>
		/// Read-only, unlike EnumValues; there are no setters here.
		/// </summary>
		internal long Long0
		{
			get
			{
				return TryPeekAnyOf(0);
			}
		}

		internal long Long4
		{
			get
			{
				return TryPeekAnyOf(4);
			}
		}
	}
	#endregion
}
