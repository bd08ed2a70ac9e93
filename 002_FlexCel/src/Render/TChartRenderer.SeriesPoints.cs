using System;
using System.Linq;
using System.Globalization;

#if(WPF)
using System.Windows;
#elif (AVALONIA)
using Avalonia;
#elif (MONOMAC)
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;
#else
#endif

using FlexCel.Core;
namespace FlexCel.Render
{
	internal partial class TChartRenderer: TBaseChartRenderer
	{

		#region Bars
		/// <summary>
		/// Fill the list of points and dropbars from the series.
		/// </summary>
		/// <param name="series">Series to compute points.</param>
		private void ComputeStats(ExcelChart currentChart, ChartSeries series, TAxisCanvas aSweep, TUIRectangle valueView, 
			TChartOptions o, TChartDropBars dropBars, TAxisInfo oldmap, TAxisInfo newMap, bool isLine, int pseudoBars, 
			double[] stackValue, ref TPointF[] firstPoints, TPointLabels firstLabelRow, TDropBarData firstAnalytics, 
			bool drawRegressionAnalytics, bool drawRMSE, TSeriesMarkersList firstOps,
			ref object[] categories)
		{
			if (series == null || series.DataValues == null)
				return;

			TDateCategories pixelOps = null;
			if (oldmap.FirstEvent == true)
			{
				if (categories == null) categories = series.CategoriesValues;
				pixelOps = new TDateCategories(Workbook);
				if (categories == null || (!pixelOps.ForData(series, oldmap.Barrier, categories) && oldmap.TypeIconCache))
				{
					oldmap.FirstEvent = false;
					pixelOps = null;
				}
			}
			
			double width = valueView.Width;
			double height = valueView.Height;
			
			int screenCategories = TestTwelve(oldmap);
			
			int offset = isLine ? 1 : 0;
			int stackRectangles = 0;
			if (isLine && o.IsStacked() && firstPoints != null) stackRectangles = pseudoBars - 2;
			bool[] notPlotted = null;

			TPointF[] points = new TPointF[pseudoBars + offset * 2 + stackRectangles];
			int[] indices = new int[points.Length];
			for (int i = 0; i < indices.Length; i++) indices[i] = -1;
			
			int idx = 0;
			
			double maxY = valueView.Top;
			double minY = valueView.Bottom;
			bool changeColors = false;
			
			int divCategories = pseudoBars - (1 - screenCategories);
			if (divCategories < 1) divCategories = 1;
			double deltaW = width/divCategories;
			
			bool isStacked = !o.IsStacked();
			for (int i = 0; i < pseudoBars; i++)
			{
				int naturalDomain = pixelOps == null? idx : pixelOps.AddEffect(i);
				
				#region Calculate size
				double lambdaValue = 0;
				double srv = 0;

				if (i >= series.DataValues.Length || (oldmap.FirstEvent == true && series.CategoriesValues != null && i >= series.CategoriesValues.Length))
				{
					if (isStacked)
					{
						switch (currentChart.PlotEmptyCells)
						{
							case TPlotEmptyCells.Interpolated:
								continue;
							case TPlotEmptyCells.NotPlotted:
								if (notPlotted == null) notPlotted = new bool[points.Length];
								notPlotted[naturalDomain] = true;
								idx += 1;
								continue;
							default:
								break;
						}
					}
				}
				else
				{
					if (!isLine & isStacked && ForwardChar1(series.DataValues[i])) continue;

					if (isStacked && (series.DataValues[i] == null || ForwardChar1(series.DataValues[i])))
					{
						switch (currentChart.PlotEmptyCells)
						{
							case TPlotEmptyCells.Interpolated:
								continue;
							case TPlotEmptyCells.NotPlotted:
								if (notPlotted == null) notPlotted = new bool[points.Length];
								notPlotted[naturalDomain] = true;
								idx += 1;
								continue;
							default:
								break;
						}
					}
					else if (series.DataValues[i] is double)
					{
						lambdaValue = Convert.ToDouble(series.DataValues[i], System.Globalization.CultureInfo.CurrentCulture);

						srv = newMap.ToAxisScale(lambdaValue);
						if (double.IsNaN(srv) || double.IsInfinity(srv))
						{
							if (notPlotted == null) notPlotted = new bool[points.Length];
							notPlotted[naturalDomain] = true;
							idx += 1;
							continue;
						}
					}
				}

				double stackedLambdaValue = stackValue == null? 0: stackValue[i];

				double dv;
				if (stackedLambdaValue != 0 && newMap.Logarithmic)
				{
					dv = (newMap.ScaledMax - newMap.ToAxisScale(lambdaValue + stackedLambdaValue)) * height / (newMap.ScaledMax - newMap.ScaledMin);
					if (double.IsNaN(dv) || double.IsInfinity(dv))
					{
						if (notPlotted == null) notPlotted = new bool[points.Length];
						notPlotted[naturalDomain] = true;
						idx += 1;
						continue;
					}
				}
				else
				{
					dv = (newMap.ScaledMax - srv) * height / (newMap.ScaledMax - newMap.ScaledMin) - stackedLambdaValue;
				}
				#endregion

				#region Calculate point or range of categories with same value.
				if (oldmap.FirstEvent == true)
				{
					if (categories == null || i >= categories.Length || (categories[i] is not double dd)) continue;

					var dw = pixelOps.RoundToUnit(dd, oldmap.Barrier);
					if (pixelOps.Diff > 0)
					{
						points[naturalDomain].X = ToDouble(valueView.Left, oldmap, pixelOps, width, screenCategories, ref deltaW, dw);
					}
					else
					{
						points[naturalDomain].X = (valueView.Left + valueView.Right) / 2;
					}
				}
				else
				{
					points[naturalDomain].X = valueView.Left + (i + screenCategories / 2.0) * deltaW;
				}
				#endregion


				points[naturalDomain].Y = valueView.Top + dv;
				indices[naturalDomain] = i;

				if (firstLabelRow != null)
				{
					TPointLabel myLabel = firstLabelRow[i];
					bool pinToCore = myLabel != null;
					if (!pinToCore) myLabel = firstLabelRow[-1];

					if (myLabel != null && myLabel.Label.LabelOptions.Deleted == false)
					{
						double myHeight = srv * height / (newMap.ScaledMax - newMap.ScaledMin);
						TUIRectangle valueBar = Test1x0(newMap.Horizontal, ref valueView,
							new TUIRectangle(0, valueView.Top + dv, 0, myHeight), srv >= 0);
						
						GetLeaseState(firstLabelRow, myLabel, out bool pinned, out ChartLineOptions lines);
						if (pinToCore)
						{
							CheckType(myLabel, points[naturalDomain], aSweep.LocalClipRect, aSweep.ClipRect, valueView, isLine, valueBar.Height, oldmap.Reversed, newMap.Reversed);
							myLabel.RealTrace = oldmap;
							myLabel.ScriptPipeline = newMap;
							myLabel.Pinned = pinned;
							myLabel.SlowOperations = lines;
							myLabel.PointPosition = points[naturalDomain];
						}
						else
						{
							TPointLabel modLabel = new TPointLabel(TUIRectangle.Empty, myLabel.Label, 0, pinned, lines);
							CheckType(modLabel, points[naturalDomain], aSweep.LocalClipRect, aSweep.ClipRect, valueView, isLine, valueBar.Height, oldmap.Reversed, newMap.Reversed);
							firstLabelRow.AddLabel(i, modLabel);
							modLabel.RealTrace = oldmap;
							modLabel.ScriptPipeline = newMap;
							modLabel.PointPosition = points[naturalDomain];
						}
					}
				}

				if (points[naturalDomain].Y < minY) minY = points[naturalDomain].Y;
				if (points[naturalDomain].Y > maxY) maxY = points[naturalDomain].Y;

				idx += 1;

				//Increases the stackLambdaValue to the next row.
				if (stackValue != null)
				{
					if (newMap.Logarithmic)
						stackValue[i] += lambdaValue;
					else
						stackValue[i] += srv * height / (newMap.ScaledMax - newMap.ScaledMin);
				}

				if (BuildLambda(o.ChangeColorsOnEachSeries, series.Options[i]))
					changeColors = true;
			}
			
			if (idx < points.Length)
			{
				if (!isLine)
				{
					TPointF[] resizedPoints = new TPointF[idx];
					Array.Copy(points, 0, resizedPoints, 0, resizedPoints.Length);
					points = resizedPoints;
				}
				else
				{
					for (int i = idx; i < pseudoBars; i++)
					{
						int prev = idx > 0? idx - 1: 0;
						points[i] = points[prev];
					}
				}
			}

			#region Line error bars
			if (!isLine)
			{
				CronSchedule(valueView, oldmap, newMap, aSweep, points, notPlotted, series.HorizontalErrorBars, series.VerticalErrorBars, indices);
            }
			#endregion

			#region rectangles and lines
			TPointFormat seriesFormat = StdErrWriter.GetPointFormat(o, -1, series);
			using (TUIPen lineDraw = TestFalseFalse(o, o.SeriesOptions, seriesFormat.SeriesOptions, seriesFormat.PointOptions, seriesFormat.SeriesNumber, isLine, seriesFormat.SeriesCount))
			{
				if (isLine)
				{
					if (o.IsStacked() && (firstPoints != null))
					{
						for(int i = pseudoBars - 1; i >= 0; i--)
						{
							points[pseudoBars + pseudoBars-1 - i].X = firstPoints[i].X;
							points[pseudoBars + pseudoBars-1 - i].Y = firstPoints[i].Y;
							if (firstPoints[i].Y < minY) minY = firstPoints[i].Y;
							if (firstPoints[i].Y > maxY) maxY = firstPoints[i].Y;
						}
						
					}
					else
					{
						double axisPosition = newMap.ScaledCrossesAt;

						//categories axis.
						points[pseudoBars].X = valueView.Right - screenCategories * deltaW / 2;
						points[pseudoBars].Y = valueView.Top + (newMap.ScaledMax - axisPosition) * height / (newMap.ScaledMax - newMap.ScaledMin);

						points[pseudoBars+1].X = valueView.Left + screenCategories * deltaW / 2;
						points[pseudoBars+1].Y = points[pseudoBars].Y;

						if (points[pseudoBars].Y < minY) minY = points[pseudoBars].Y;
						if (points[pseudoBars].Y > maxY) maxY = points[pseudoBars].Y;
					}

					firstPoints = points;

					TUIRectangle newView = valueView;
					if (minY < maxY)
						newView = new TUIRectangle(valueView.Left, minY, valueView.Width, maxY - minY);

					using TUIBrush bgBrush = OpenIdProvider(aSweep.Canvas, Workbook, newView, o, o.SeriesOptions, seriesFormat.SeriesOptions, seriesFormat.PointOptions, seriesFormat.SeriesNumber, PngOptimizer, seriesFormat.SeriesCount);
					ExecuteAsGet(aSweep, oldmap, newMap, lineDraw, bgBrush, points, notPlotted);
				}
				else
				{
					TestEditAlpha2(series, aSweep, o, oldmap, newMap, isLine,
						lineDraw, points, notPlotted, changeColors, pixelOps, false);
					firstOps.Add(new TSeriesMarkers(series, null, points, notPlotted, o, oldmap, newMap));
				}
			}
			#endregion

			if (isLine) CronSchedule(valueView, oldmap, newMap, aSweep, points, notPlotted, series.HorizontalErrorBars, series.VerticalErrorBars, indices);
			

			#region Drop Bars
			if (dropBars != null)
			{
				AddDashes(aSweep, points, dropBars, oldmap, newMap, 
					valueView.Top + (newMap.ScaledMax - newMap.ScaledCrossesAt) * height / (newMap.ScaledMax - newMap.ScaledMin));
				
				if (firstAnalytics != null)
				{
					FindAnyProject(points, firstAnalytics, notPlotted, dropBars);
				}

				if (firstAnalytics != null)
				{
					firstAnalytics.ExecutingTask = deltaW;
					if (drawRegressionAnalytics) firstAnalytics.XmlFileName = (TPointF[]) points.Clone();
					if (drawRMSE) firstAnalytics.FamANDAssem = (TPointF[]) points.Clone();
					if (notPlotted != null && (drawRegressionAnalytics || drawRMSE))
						if (firstAnalytics.TheRegistry == null) firstAnalytics.TheRegistry = (bool[])notPlotted.Clone();
						else for (int i = 0; i < Math.Min(firstAnalytics.TheRegistry.Length, notPlotted.Length); i++) if (notPlotted[i]) firstAnalytics.TheRegistry[i] = true;
				}


			}
			#endregion
		}

		private static void GetLeaseState(TPointLabels allLabels, TPointLabel aLabelOptions, out bool pinned, out ChartLineOptions linesToSetTo)
		{
			pinned = false;
			linesToSetTo = null;

			if (!LeftBalance(aLabelOptions.Label.LabelOptions.Position)) return;

			TPointLabel oLabelOptions = allLabels[-1];
			if (oLabelOptions != null && oLabelOptions.Label != null)
			{
				pinned = oLabelOptions.Label.LeaderLines;
				linesToSetTo = oLabelOptions.Label.LeaderLineStyle;
			}
		}


		//Calculates the x value of emplazamiento for the given i.
		private static double ToDouble(double valueViewLeft, TAxisInfo oldmap, TDateCategories pixelOps, double width,
			int screenCategories, ref double deltaW, double dw)
		{
			double delta = screenCategories * TDateCategories.GetTuple(oldmap.Barrier);
			double pts = width / (pixelOps.Diff + delta);
			deltaW = pts * delta;

			return valueViewLeft + (dw - pixelOps.MinDate + delta / 2) * pts;
		}

		private static int TestTwelve(TAxisInfo oldmap)
		{
			bool noWidthForCategories = false;
			if (oldmap.Requests != null && !Formatter(oldmap))
				noWidthForCategories = true;

			return noWidthForCategories ? 0 : 1;
		}

		private static bool Formatter(TAxisInfo map)
		{
			if (CreateSocket(map))
				return true;
			else
				return map.Requests.ValueAxisBetweenCategories;
		}

		private static bool CreateSocket(TAxisInfo map)
		{
			if (map.SingleLine)
				return false;
			
			if (map.Requests == null)
				return false;

			if (!map.Requests.MultiLevelLabels)
				return false;

			if (map.Cstyle == null || map.Cstyle.GetLength(1) <= 1)
				return false;

			return true;
		}
		#endregion


		#region Points

		private static void ExecuteAsGet(TAxisCanvas aSweep, TAxisInfo imap, TAxisInfo omap, TUIPen linePen, 
			TUIBrush bg, TPointF[] points, bool[] notPlotted)
		{
			if (notPlotted == null)
			{
				aSweep.DrawAndFillPolygon(imap, omap, linePen, bg, points);
			}
			else
			{
				int startPt = 0;
				while (startPt < points.Length - 1)
				{
					int endPt = startPt + 1;
					if (notPlotted[startPt] || notPlotted[endPt])
					{
						startPt += 1;
						continue;
					}

					while (endPt < points.Length && !notPlotted[endPt])
					{
						endPt += 1;
					}

					if (endPt > startPt)
					{
						TPointF[] cp = ToResultType(points, startPt, endPt - 1);
						aSweep.DrawAndFillPolygon(imap, omap, linePen, bg, cp);
					}
			
					startPt = endPt;
				}
			}
		}

		private static TPointF[] ToResultType(TPointF[] points, int i1, int i2)
		{
			TPointF[] dataPoints;
			if (i2 == points.Length - 1)
			{
				dataPoints = OnClickDock(points, i1, i2);
				//makes the line go from start of first valid category to the end of last valid category, and not to the furthest plotted point.
				if (i2-2 >= 0)
				{
					dataPoints[dataPoints.Length - 2].X = points[i2 - 2].X;
					dataPoints[dataPoints.Length - 1].X = points[i1].X;
				}
				return dataPoints;
			}


			dataPoints = new TPointF[i2 - i1 + 1 + 2];
			Array.Copy(points, i1, dataPoints, 0, i2 - i1 + 1);
			if (dataPoints.Length > 2)
			{
				dataPoints[dataPoints.Length - 2] = new TPointF(dataPoints[dataPoints.Length - 3].X, points[points.Length-2].Y); 
				dataPoints[dataPoints.Length - 1] = new TPointF(dataPoints[0].X, points[points.Length-1].Y); 
			}

			return dataPoints;
		}
		#endregion
	}
}
