/*
 * Builds chart frame line and fill options by scanning a container's child records and turning
 * each known record id into line, fill or corner settings. GetNodeAt runs the scan over this
 * record's own InvokeMethod children. Records are applied in container order, so a later record
 * overrides what an earlier one set.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlxLineOptions = FlexCel.Core.ChartLineOptions;
using FlxFillOptions = FlexCel.Core.ChartFillOptions;

namespace FlexCel.XlsAdapter
{
internal class ExprClass : ChildWindow
	{
		internal ExprClass(int typeId, byte[] data, ReaderChoice stream)
			: base(typeId, data, stream)
		{ }

		internal TChartFrameOptions GetNodeAt(ExcelFile xls, bool readSreg)
		{
			return GetSignarture(xls, InvokeMethod, readSreg);
		}

		internal int InitProperties()
		{
			return Replace1(2);
		}

		internal static TChartFrameOptions GetSignarture(ExcelFile xls, CanvasPad container, bool IsInput)
		{
			// Starts with no line, no fill and no rounded corners; a null container returns these
			// defaults.
			var optionso = new TChartFrameOptions(null, null, false);

			if (container == null) return optionso;


			for (int i = 0; i < container.Numerator; i++)
			{
				var record = container[i] as ChildWindow;
				if (record == null) continue;

				switch (record.BeginNodeDict)
				{
					case 0x1007:
						var lns = record as TableJoin;
						optionso.LineOptions = lns.AddText();
						continue;

					case 0x08AC:
						var frame = record as RouteConfig;
						if (frame != null)
						{
							// A missing line style gives a line whose visibility comes from
							// IsInput; a present style is visible unless its fill is TNoFill.
							TLineStyle tls = frame.Reload(xls);
							if (tls != null)
								optionso.LineOptions = new FlxLineOptions(new TShapeLine(!(tls.Fill is TNoFill), tls));
							else
							{
								optionso.LineOptions = new FlxLineOptions(new TShapeLine(IsInput, null));
							}

							TFillStyle ts = frame.CastFromInt(xls);
							if (ts != null)
							{
								// A picture fill is ignored and any fill set earlier is kept; a
								// missing fill clears FillOptions.
								if (!(ts is TBlipFill))
									optionso.FillOptions = new FlxFillOptions(new TShapeFill(!(ts is TNoFill), ts));
							}
							else
								optionso.FillOptions = null;
						}
						// XlsxMode is set for this record id even when the cast to RouteConfig
						// fails.
						optionso.XlsxMode = true;
						continue;

					case 0x100A:
						var ar = record as BooksService;
						optionso.FillOptions = new FlxFillOptions(ReplyMessage.TextInput(ar.ProxyType), ar.Hotels);
						optionso.RoundedCorners = ar.HasWidget;
						break;
					case 0x1066:
						var spPr = record as SpecialPath;
						if (spPr != null)
						{
							// SetRole takes i by reference and can move the loop past the records
							// it consumes.
							TShapeFill tsf = spPr.SetRole(container, ref i, null).DataTypesTest(xls, true, true);
							optionso.FillOptions = new FlxFillOptions(tsf);
						}
						break;
				}
			}
			return optionso;
		}
	}
}
