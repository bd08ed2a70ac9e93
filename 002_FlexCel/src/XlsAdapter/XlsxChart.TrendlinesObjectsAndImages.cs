using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	public partial class XlsxChart: XlsBaseChart
	{
		/// <summary>
		/// Indexes are 1-based; chartIndex and seriesIndex are range-checked before being converted
		/// to 0-based lookups.
		/// </summary>
		public override void SetTrendline(int chartIndex, int seriesIndex, TChartTrendline trendline)
		{
			CheckConnected();
			CheckRange(chartIndex, 1, SubchartCount, FlxParam.SeriesIndex);
			CheckRange(seriesIndex, 1, SeriesInSubchart(chartIndex), FlxParam.SeriesIndex);
			// A series whose payload is not a SimpleTrigger cannot take a trendline, and that case
			// throws below.
			SimpleTrigger simpleTrigger = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.ChartsList[checked(chartIndex - 1)].GetPayload(checked(seriesIndex - 1)) as SimpleTrigger;
			if (simpleTrigger == null)
			{
				XlsMessages.ThrowException(XlsErr.ErrCantAddTrendLineToChart);
			}
			simpleTrigger.Report = new TXlsxTrendline(trendline);
		}

		public override int ObjectCount
		{
			get
			{
				CheckConnected();
				// An object added from code (AddImage, AddAutoShape) is given its place among the shapes drawn over the chart, as on saving.
				TDrawingMLWriter.ChartOf(PixAutoHide);
				// A chart with no drawings reports zero objects instead of failing.
				if (ka60b8189f02742babbcaa48a79c03acf.TargetDrawings == null)
				{
					return 0;
				}
				return ka60b8189f02742babbcaa48a79c03acf.TargetDrawings.Count;
			}
		}

		public override TShapeProperties GetObjectProperties(int objectIndex, bool GetShapeOptions)
		{
			CheckConnected();
			CheckRange(objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			SparkleGitBin point = ka60b8189f02742babbcaa48a79c03acf.TargetDrawings[checked(objectIndex - 1)];
			// The drawing's group count also bounds the index, separately from the object count
			// checked above.
			CheckRange(objectIndex, 1, point.ExtDir.CommandCaches.Count, FlxParam.ObjectIndex);
			TContainerRecord group = point.ExtDir.CommandCaches[objectIndex] as TContainerRecord;
			TShapeProperties result = PixAutoHide.NonceLock.ParseBlockItem(Workbook, group, checked(objectIndex - 1), null, GetShapeOptions, StackFrameNode.SchemeField);
			// The anchor's edges (left, top, right, bottom) are fractions of the chart, given as rows (y) then columns (x) as the reader's anchor; each is scaled
			// by 4000 and truncated to int, so a left edge of 0.25 gives 1000 and 0.00012 gives 0. Checked arithmetic throws on overflow rather than wrapping.
			// An absSizeAnchor (Resume) has no to point, only a size in EMU, so it spans from its from point to itself, as the reader's anchor.
			// A group has no anchor of its own (its frame, child 1, holds it), as on a sheet; given one, its body is drawn and has no shape options.
			if (result.Anchor != null) result.Anchor = checked(new TClientAnchor(true, TFlxAnchorType.MoveAndResize, (int)(point.ConnectLivePlayer * 4000.0), 0, (int)(point.BlackListingConfig * 4000.0), 0, (int)((point.Resume ? point.ConnectLivePlayer : point.BaseMetro) * 4000.0), 0, (int)((point.Resume ? point.BlackListingConfig : point.InitialAutonomy) * 4000.0), 0));
			return result;
		}

		public override void SetObjectText(int objectIndex, string objectPath, string text)
		{
			CheckConnected();
			// The object path is validated together with the index before the text is replaced.
			CheckRangeObjPath(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			PixAutoHide.NonceLock.SetText(Workbook, null, checked(objectIndex - 1), objectPath, null, (TDrawingRichString)text, Workbook, null, 0);
		}

		public override void SetObjectText(int objectIndex, string objectPath, TRichString text)
		{
			CheckConnected();
			CheckRangeObjPath(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			PixAutoHide.NonceLock.SetText(Workbook, null, checked(objectIndex - 1), objectPath, text, TDrawingRichString.FromRichString(text, Workbook, TDrawingAlignment.Left), Workbook, null, 1);
		}

		public override void SetObjectText(int objectIndex, string objectPath, TDrawingRichString text)
		{
			CheckConnected();
			CheckRangeObjPath(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			PixAutoHide.NonceLock.SetText(Workbook, null, checked(objectIndex - 1), objectPath, null, text, Workbook, null, 2);
		}

		public override void DeleteObject(int objectIndex)
		{
			CheckConnected();
			CheckRange(objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			PixAutoHide.DeleteObject(checked(objectIndex - 1));
			ka60b8189f02742babbcaa48a79c03acf.TargetDrawings.RemoveAt(checked(objectIndex - 1));
		}

		public override void DeleteObject(int objectIndex, string objectPath)
		{
			CheckConnected();
			CheckRangeObjPath(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			// An empty path, or one that finds a top-level object, removes that object as on a sheet, and its entry in the list of drawn objects.
			int topLevel = string.IsNullOrEmpty(objectPath) ? checked(objectIndex - 1) : PixAutoHide.NonceLock.BasicQuerying(checked(objectIndex - 1), true, objectPath, false);
			if (topLevel >= 0)
			{
				DeleteObject(topLevel + 1);
				return;
			}
			PixAutoHide.DeleteObject(checked(objectIndex - 1), objectPath);
		}

		public override void GetImage(int imageIndex, string objectPath, ref TXlsImgType imageType, Stream outStream, bool usesObjectIndex)
		{
			CheckConnected();
			// With usesObjectIndex the index is checked against drawn objects and the object path,
			// otherwise against the image count.
			if (usesObjectIndex)
			{
				CheckRangeObjPath(objectPath, imageIndex, 1, ObjectCount, FlxParam.ImageIndex);
			}
			else
			{
				CheckRange(imageIndex, 1, PixAutoHide.NonceLock.ImageCount, FlxParam.ImageIndex);
			}
			// The caller's imageType is passed through unchanged, so any value it already holds
			// reaches GetImage.
			PixAutoHide.NonceLock.GetImage(checked(imageIndex - 1), objectPath, outStream, ref imageType, usesObjectIndex, TShapeOption.pib, false, false);
		}

		public override void GetImageAlternate(int imageIndex, string objectPath, out TXlsImgType imageType, Stream outStream, bool usesObjectIndex)
		{
			CheckConnected();
			if (usesObjectIndex)
			{
				CheckRangeObjPath(objectPath, imageIndex, 1, ObjectCount, FlxParam.ImageIndex);
			}
			else
			{
				CheckRange(imageIndex, 1, PixAutoHide.NonceLock.ImageCount, FlxParam.ImageIndex);
			}
			// An out parameter must be assigned before it can be passed by ref, so the type starts
			// as Unknown and GetImage may overwrite it.
			imageType = TXlsImgType.Unknown;
			PixAutoHide.NonceLock.GetImage(checked(imageIndex - 1), objectPath, outStream, ref imageType, usesObjectIndex, TShapeOption.pib, false, true);
		}

		public override void DeleteImage(int imageIndex, bool usesObjectIndex, string objectPath)
		{
			CheckConnected();
			CheckRangeObjPathOrImageIndex(imageIndex, usesObjectIndex, objectPath);
			// A top-level picture goes as DeleteObject removes it, with its entry among the shapes drawn over the chart.
			int topLevel = PixAutoHide.NonceLock.BasicQuerying(checked(imageIndex - 1), usesObjectIndex, objectPath, false);
			if (topLevel >= 0) DeleteObject(checked(topLevel + 1));
			else base.DeleteImage(imageIndex, usesObjectIndex, objectPath);
		}
	}
}
