/*
 * Models a chart's plot area: a list of chart groups, the axes they plot against, an optional data
 * table, shape properties and kept XML. GetExpecting appends a group for a chart type and, for
 * every type but pie, links it to an axis pair, either reusing a pair that earlier groups use or
 * creating a new primary or secondary pair. New axis ids come from SetModel, which keeps them
 * distinct from existing ids. IntParse maps a flat index across all groups to one group's entry,
 * and GetLeaseStatus copies the whole area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Drawing.Drawing2D;
using FlexCel.Report;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
	internal class ReplayProxy
	{

		/// <summary>
		/// Every field is a value or a single reference and is assigned as is, so the copy shares
		/// the same Service object.
		/// </summary>
		internal ReplayProxy DoExecuteAsGet()
		{
			return new ReplayProxy() {
				FirstFlag = FirstFlag,
				SecondFlag = SecondFlag,
				ThirdFlag = ThirdFlag,
				Service = Service,
				Value = Value
			};
		}

		internal bool FirstFlag;
		internal bool SecondFlag;
		internal bool ThirdFlag;
		internal TXlsxPictureFormat Service;
		internal double Value;

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref bool gca418bb502a94009b57a5d99b32c2741 => ref FirstFlag;
		internal ref bool m531f73d4f6554cc0a8510a3b7c8fd3b9 => ref SecondFlag;
		internal ref bool i799ec034f48547c5bd3d4a750ea72d68 => ref ThirdFlag;
		internal ref TXlsxPictureFormat ke5fc2af2e02542f185c78ddc94039c03 => ref Service;
		internal ref double s81f4bf84bb9c4241b1346d735f422d64 => ref Value;
		#endregion
	}

	internal class TPlotArea
	{
		/// <summary>
		/// Groups are copied through UseNancy, axes through TestUtcNow and the data table through
		/// TestTextIndex; members that are null are left null in the copy.
		/// </summary>
		internal TPlotArea GetLeaseStatus()
		{
			TPlotArea t = new TPlotArea();

			if (Layout != null) t.Layout = Layout.ResolveSizeOf();

			// The capacity is set before adding so the target list does not reallocate while the
			// loop adds one copy per source item.
			t.ChartGroups.Capacity = ChartGroups.Capacity;
			for (int i = 0; i < ChartGroups.Count; i++) t.ChartGroups.Add(ChartGroups[i].UseNancy());

			t.Axes.Capacity = Axes.Capacity;
			for (int i = 0; i < Axes.Count; i++) t.Axes.Add(Axes[i].TestUtcNow());


			if (DataTable != null) t.DataTable = DataTable.TestTextIndex();

			if (ShapeProperties != null) t.ShapeProperties = (TObjectProperties)ShapeProperties.Clone();

			t.ExtraData = TKeptXmlElementList.GetRootScope(ExtraData);

			return t;
		}

		internal void Encode(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtraData, encoder);
		}

		internal Redirectable Layout;
		internal List<TChartGroupBase> ChartGroups = new List<TChartGroupBase>();
		internal List<TXlsxChartAxis> Axes = new List<TXlsxChartAxis>();

		/// <summary>
		/// Each instance, including each copy made by GetLeaseStatus, gets its own generator from
		/// this initializer.
		/// </summary>
		private readonly Random IdGenerator = Penalize();
		internal TChartDataTable DataTable;
		internal TObjectProperties ShapeProperties;

		public TKeptXmlElementList ExtraData;
		/// <summary>
		/// Subtracts each group's Different count from the index until it falls inside a group.
		/// With groups giving 2 and 3, index 3 becomes 1 after the first group, so groupIndex is 1
		/// and GetPayload(1) is returned.
		/// </summary>
		public TXlsxChartSeries IntParse(int index, out int groupIndex)
		{
			if (ChartGroups == null) FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);

			int i = index;
			for (int j = 0; j < ChartGroups.Count; j++)
			{
				int ind = ChartGroups[j].Different();
				if (i >= ind)
				{
					i -= ind;
				}
				else
				{
					groupIndex = j;
					return ChartGroups[j].GetPayload(i);
				}
			}
			// An index at or past the sum of all counts throws; the two lines after it only
			// satisfy the out parameter and return value.
			FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);
			groupIndex = 0;
			return null;
		}

		/// <summary>
		/// Each case appends one group and then calls ToTypeSystem, which sets axis ids on that
		/// newly added last group, so the order here matters.
		/// </summary>
		public void GetExpecting(TChartType chartType, int axisIndex)
		{
			switch (chartType)
			{
				case TChartType.Area:
					ChartGroups.Add(new LabelSym32());

					ToTypeSystem(false, axisIndex);
					break;

				case TChartType.Bar:
					ChartGroups.Add(new TXlsxBarChart());

					ToTypeSystem(false, axisIndex);
					break;

				case TChartType.Line:
					ChartGroups.Add(new ToolBoxPad());

					ToTypeSystem(false, axisIndex);
					break;

				// Pie groups get no axes, so ToTypeSystem is not called.
				case TChartType.Pie:
					ChartGroups.Add(new Animal());
					break;

				case TChartType.Radar:
					ChartGroups.Add(new PowFixture());

					ToTypeSystem(true, axisIndex);
					break;

				case TChartType.Scatter:
					ChartGroups.Add(new MethodFactory());

					ToTypeSystem(true, axisIndex);
					break;

				case TChartType.Surface:
					throw (new Exception("Surface charts are not currently supported."));

				case TChartType.Stock:
				ChartGroups.Add(new TXlsxStockChart());

					ToTypeSystem(true, axisIndex);
					break;

				case TChartType.Bubble:
					ChartGroups.Add(new PintaCanvas());

					ToTypeSystem(true, axisIndex);
					break;

				default:
					XlsMessages.ThrowException(XlsErr.ErrInvalidChart);
					break;
			}
		}

		/// <summary>
		/// Returns the position in Axes of the first axis with that id, or -1 when none matches.
		/// </summary>
		public int TestParam(long axisId)
		{
			for (int i = 0; i < Axes.Count; i++)
			{
				if (axisId == Axes[i].Id) return i;
			}
			return -1;
		}

		/// <summary>
		/// h holds the distinct first axis ids of the groups that already have axes. An index at or
		/// past its count creates a new pair; a lower one reuses the pair at that position. For
		/// example, with one pair in use, index 0 reuses it and index 1 creates a secondary pair.
		/// </summary>
		private void ToTypeSystem(bool valueAxes, int axisIndex)
		{
			HashSet<long> h = HavingToWhere();

			long modelId, childRelationId;
			if (axisIndex >= h.Count)
			{
				TXlsxChartAxis lastType;

				if (valueAxes)
				{
					TXlsxValueAxis ms = new TXlsxValueAxis();
					ms.Id = SetModel();
					ms.Scaling = new TXlsxAxisScaling();
					ms.Scaling.Orientation = TXlsxAxisOrientation.p94cf98e7fdba4f319d23f99908eb67b4;

					Axes.Add(ms);
					modelId = ms.Id;
					lastType = ms;
				}
				else
				{
					SystemRoles hor = new SystemRoles();
					hor.Id = SetModel();
					hor.Scaling = new TXlsxAxisScaling();
					hor.Scaling.Orientation = TXlsxAxisOrientation.p94cf98e7fdba4f319d23f99908eb67b4;

					Axes.Add(hor);
					modelId = hor.Id;
					lastType = hor;
				}

				// The second axis of a new pair is always a value axis; the first depends on
				// valueAxes.
				TXlsxValueAxis st = new TXlsxValueAxis();
				st.Id = SetModel();
				st.Scaling = new TXlsxAxisScaling();
				st.Scaling.Orientation = TXlsxAxisOrientation.p94cf98e7fdba4f319d23f99908eb67b4;

				Axes.Add(st);
				// A secondary pair is drawn on the far side: its value axis crosses at the other's end, its other axis hidden.
				if (axisIndex > 0) { st.Crosses = TXlsxAxisCrosses.max; st.AxisPosition = TXlsxAxisPos.r; lastType.Deleted = true; }
				else lastType.AxisPosition = TXlsxAxisPos.b; // a primary pair: the value axis at the left, the other at the bottom

				// Both axes point at each other, so either one leads back to the pair.
				lastType.CrossAxisId = st.Id;
				st.CrossAxisId = modelId;

				childRelationId = st.Id;
			}
			else
			{
				// The reused pair's other axis is read from CrossAxisId rather than searched for.
				int ri = ReadOffset(h, axisIndex);
				modelId = Axes[ri].Id;
				childRelationId = Axes[ri].CrossAxisId;
			}

			// Only the last group is given ids, and only when it is a PropertyNode; the first id
			// is the one HavingToWhere collects.
			PropertyNode p = ChartGroups[ChartGroups.Count - 1] as PropertyNode;
			if (p != null) p.AxisIds = new long[] { modelId, childRelationId };
		}

		/// <summary>
		/// Counts, in Axes order, only axes whose id is in usedIds and returns the list index of
		/// the one at position; not finding it throws an internal error.
		/// </summary>
		private int ReadOffset(HashSet<long> usedIds, int position)
		{
			int j2 = 0;
			for (int i = 0; i < Axes.Count; i++)
			{
				if (!usedIds.Contains(Axes[i].Id)) continue;

				if (j2 == position) return i;
				j2++;
			}
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}

		public HashSet<long> HavingToWhere()
		{
			HashSet<long> h = new HashSet<long>();
			for (int i = 0; i < ChartGroups.Count; i++)
			{
				PropertyNode p = ChartGroups[i] as PropertyNode;
				if (p != null && p.AxisIds != null && p.AxisIds.Length > 0) h.Add(p.AxisIds[0]);
			}
			return h;
		}

		/// <summary>
		/// Draws a random id below int.MaxValue and swaps zero for a fixed nonzero value. If the
		/// draw equals an existing axis id, it uses the largest existing id plus one instead, e.g.
		/// existing 5 and 9 with a draw of 9 gives 10, which exceeds every existing id.
		/// </summary>
		private long SetModel()
		{
			long m = IdGenerator.Next(int.MaxValue); if (m == 0) m = 41;
			long q1 = 0;
			bool q2 = false;
			for (int i = 0; i < Axes.Count; i++)
			{
				if (Axes[i].Id > q1) q1 = Axes[i].Id;
				if (Axes[i].Id == m) q2 = true;
			}
			if (q2) m = q1 + 1;

			return m;
		}

		private static Random Penalize()
		{
			return new Random();
		}


		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref List<TChartGroupBase> PivotFunctions => ref ChartGroups;
		internal ref List<TChartGroupBase> handlers => ref ChartGroups;
		internal ref List<TChartGroupBase> Subcharts => ref ChartGroups;
		internal ref List<TChartGroupBase> ChartsList => ref ChartGroups;
		internal ref List<TXlsxChartAxis> Order => ref Axes;
		// OneRowTable's names, as it walks every series (each group) and every axis title and fill.
		internal ref List<TChartGroupBase> _yDataSeries => ref ChartGroups;
		internal ref List<TXlsxChartAxis> _errBars => ref Axes;
		internal ref Redirectable GetRequests => ref Layout;
		internal ref TObjectProperties toNamespacedPath => ref ShapeProperties;
		#endregion
	}
}
