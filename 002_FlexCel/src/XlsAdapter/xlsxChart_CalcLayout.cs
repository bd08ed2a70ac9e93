/*
 * Converts chart axes between the in-memory model (TValueAxis, TCategoryAxis, TChartAxis) and XLSX
 * XML axis objects. For writing, TransformCall and GetRegex fill the scaling from the axis option
 * flags. Both then call the shared RunTestIn for position, lines, gridlines, title, number format,
 * ticks, font and crossing. VisitListInit supplies the cross-at-maximum test used by both. For
 * reading, ArrayDouble takes a pair of XML axes, builds one model axis for each slot from that XML
 * object's concrete type, and wraps them in a TChartAxis. Auto flags map to absent min/max values,
 * so an explicit limit survives writing and reading back.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	public partial class XlsxChart: XlsBaseChart
	{
		#region Axes
		/// <summary>
		/// Returns k593d… only for a category axis whose RangeOptions exist and have
		/// ValueAxisBetweenCategories set. Value axes, null and category axes without RangeOptions
		/// all get w80469….
		/// </summary>
		TXlsxCrossBetween FromRgba(TBaseAxis axis)
		{
			if (axis is TCategoryAxis category && category.RangeOptions != null && category.RangeOptions.ValueAxisBetweenCategories)
			{
				return TXlsxCrossBetween.k593d4624ddaf40938719d8d35056c61a;
			}

			return TXlsxCrossBetween.w80469504c7c6418486614647906a2917;
		}

		/// <summary>
		/// Writes a model value axis into xmlAxis. Scaling is replaced first, so nothing from an
		/// earlier scaling object survives.
		/// </summary>
		void TransformCall(TXlsxChartAxis xmlAxis, TValueAxis valueAxis, TBaseAxis crossAxis)
		{
			xmlAxis.Scaling = new TXlsxAxisScaling();

			// LogBase is 0 whenever the LogScale flag is clear, whatever valueAxis.LogBase holds.
			xmlAxis.Scaling.LogBase = (valueAxis.AxisOptions & TValueAxisOptions.LogScale) != 0 ? valueAxis.LogBase : 0;
			if ((valueAxis.AxisOptions & TValueAxisOptions.Reverse) != 0) xmlAxis.Scaling.Orientation = TXlsxAxisOrientation.j40a0190d4b3942c288d2e928102433c4;
			// Max and Min are written only when their Auto flag is clear, and are otherwise left
			// absent. On reading, FromNewFormat turns an absent value back into the Auto flag.
			if ((valueAxis.AxisOptions & TValueAxisOptions.AutoMax) == 0) xmlAxis.Scaling.h8677b84722064723b51d312d2f20c03d = valueAxis.Max;
			if ((valueAxis.AxisOptions & TValueAxisOptions.AutoMin) == 0) xmlAxis.Scaling.y8124c36ec772452d8a50366aabc8783e = valueAxis.Min;

			// RunTestIn sets Crosses whenever crossAxis is a TValueAxis or TCategoryAxis. The
			// fallback below therefore matters for other cross axes such as null, or when
			// RunTestIn stored the default value.
			RunTestIn(xmlAxis, valueAxis, crossAxis);

			// This fallback tests this axis's own AutoCross flag, not the cross axis's. With a
			// null crossAxis, VisitListInit returns false, so only AutoCross can change Crosses
			// here.
			if (xmlAxis.Crosses == default(TXlsxAxisCrosses))
			{
				if ((valueAxis.AxisOptions & TValueAxisOptions.AutoCross) != 0) xmlAxis.Crosses = TXlsxAxisCrosses.n9a42f8eed2704714b20440f46cc44ff5;
				else if (VisitListInit(crossAxis)) xmlAxis.Crosses = TXlsxAxisCrosses.m490c399fe395429cbd95fa5075f082d0;
			}
		}

		/// <summary>
		/// Category-axis counterpart of TransformCall. Orientation is reversed only when
		/// RangeOptions exist with ReverseCategories set. Limits follow the same Auto-flag rule.
		/// </summary>
		void GetRegex(TXlsxChartAxis xmlAxis, TCategoryAxis categoryAxis, TBaseAxis crossAxis)
		{
			xmlAxis.Scaling = new TXlsxAxisScaling();

			if (categoryAxis.RangeOptions != null && categoryAxis.RangeOptions.ReverseCategories) xmlAxis.Scaling.Orientation = TXlsxAxisOrientation.j40a0190d4b3942c288d2e928102433c4;
			if ((categoryAxis.AxisOptions & TCategoryAxisOptions.AutoMax) == 0) xmlAxis.Scaling.h8677b84722064723b51d312d2f20c03d = categoryAxis.Max;
			if ((categoryAxis.AxisOptions & TCategoryAxisOptions.AutoMin) == 0) xmlAxis.Scaling.y8124c36ec772452d8a50366aabc8783e = categoryAxis.Min;

			RunTestIn(xmlAxis, categoryAxis, crossAxis);

			// As in the value-axis path, this fallback applies only when RunTestIn left the
			// crossing mode at its default.
			if (xmlAxis.Crosses == default(TXlsxAxisCrosses))
			{
				// AutoCrossDate counts only together with the DateAxis flag; on a plain category
				// axis it is ignored.
				if ((categoryAxis.AxisOptions & TCategoryAxisOptions.DateAxis) != 0 && (categoryAxis.AxisOptions & TCategoryAxisOptions.AutoCrossDate) != 0) xmlAxis.Crosses = TXlsxAxisCrosses.n9a42f8eed2704714b20440f46cc44ff5;
				else if (VisitListInit(crossAxis)) xmlAxis.Crosses = TXlsxAxisCrosses.m490c399fe395429cbd95fa5075f082d0;
			}
		}

		/// <summary>
		/// Holds the steps shared by both axis types. crossAxis is the perpendicular axis, and its
		/// CrossValue and flags decide where xmlAxis is crossed.
		/// </summary>
		void RunTestIn(TXlsxChartAxis xmlAxis, TBaseAxis sourceAxis, TBaseAxis crossAxis)
		{
			xmlAxis.Deleted = sourceAxis.Deleted;
			xmlAxis.AxisPosition = TryAppend(sourceAxis.AxisPos);
			if (sourceAxis.AxisLineOptions != null)
			{
				if (sourceAxis.AxisLineOptions.MainAxis != null && sourceAxis.AxisLineOptions.MainAxis.Line != null)
				{
					// OpenIdButton.OnConnection receives the field by reference before any member
					// is set on it. Each assignment into ShapeProperties, MinorGridlines and
					// MajorGridlines depends on it leaving an instance there. Lines are cloned, so
					// the XML object does not share them with the model.
					OpenIdButton.OnConnection(ref xmlAxis.ShapeProperties);
					xmlAxis.ShapeProperties.ShapeBorder = sourceAxis.AxisLineOptions.MainAxis.Line.Clone();
				}

				// A gridline object is created even when it has no line of its own. The mere
				// presence of MinorGridLines or MajorGridLines in the model is carried over.
				if (sourceAxis.AxisLineOptions.MinorGridLines != null)
				{
					OpenIdButton.OnConnection(ref xmlAxis.MinorGridlines);
					if (sourceAxis.AxisLineOptions.MinorGridLines.Line != null)
					{
						xmlAxis.MinorGridlines.ShapeBorder = sourceAxis.AxisLineOptions.MinorGridLines.Line.Clone();
					}
				}

				if (sourceAxis.AxisLineOptions.MajorGridLines != null)
				{
					OpenIdButton.OnConnection(ref xmlAxis.MajorGridlines);
					if (sourceAxis.AxisLineOptions.MajorGridLines.Line != null)
					{
						xmlAxis.MajorGridlines.ShapeBorder = sourceAxis.AxisLineOptions.MajorGridLines.Line.Clone();
					}
				}
			}

			bool? captionFlag = null;
			AddNewJoin(Workbook, CurrentSheet, out xmlAxis.Title, sourceAxis.Caption, ref captionFlag);
			// NumberFormat is reset before its format string and linked-to-source flag are copied.
			xmlAxis.NumberFormat = default;

			xmlAxis.NumberFormat.i23fcfe4c14214a209212d12e99f34f67 = sourceAxis.NumberFormat;
			xmlAxis.NumberFormat.g44fb483570b345e892cb2a6d2f3a95e9 = sourceAxis.NumberFormatLinkedToSource;

			int rotation = 0;

			// With no TickOptions, the tick fields stay unset and rotation stays 0. A present
			// TickOptions with a null Rotation also gives 0.
			if (sourceAxis.TickOptions != null)
			{
				xmlAxis.MajorTickMark = sourceAxis.TickOptions.MajorTickType;
				xmlAxis.MinorTickMark = sourceAxis.TickOptions.MinorTickType;
				xmlAxis.TickLabelPosition = sourceAxis.TickOptions.LabelPosition;
				rotation = sourceAxis.TickOptions.Rotation ?? 0;
				// ShapeProperties may already hold the border from the main axis line; only
				// ShapeFill is set here, so the border is kept.
				OpenIdButton.OnConnection(ref xmlAxis.ShapeProperties);
				xmlAxis.ShapeProperties.ShapeFill = sourceAxis.TickOptions.LabelFill;
			}

			var font = sourceAxis.Font != null ? sourceAxis.Font.Font : null;
			// Runs even when the axis has no font, passing null with centered alignment and the
			// rotation found above.
			ConvertBlock(Workbook, rotation, TVFlxAlignment.center, THFlxAlignment.center, font, ref xmlAxis.TextProperties);

			// CrossesAt always takes the cross axis's CrossValue. The mode chosen below decides
			// whether that value is used.
			if (crossAxis is TValueAxis axis)
			{
				xmlAxis.CrossesAt = axis.CrossValue;
				TValueAxisOptions vOptions = axis.AxisOptions;
				if ((vOptions & TValueAxisOptions.AutoCross) != 0)
				{
					xmlAxis.Crosses = TXlsxAxisCrosses.n9a42f8eed2704714b20440f46cc44ff5;
				}
				else if ((vOptions & TValueAxisOptions.MaxCross) != 0)
				{
					xmlAxis.Crosses = TXlsxAxisCrosses.m490c399fe395429cbd95fa5075f082d0;
				}
				else
				{
					xmlAxis.Crosses = TXlsxAxisCrosses.m9d5e923cd7b34665a04940e17fd81754;
				}
			}
			else if (crossAxis is TCategoryAxis axisC)
			{
				xmlAxis.CrossesAt = axisC.CrossValue;
				TCategoryAxisOptions cOptions = axisC.AxisOptions;
				// The category branch reaches the same three modes as the value branch. AutoCross
				// needs both the DateAxis and AutoCrossDate flags, and the maximum mode comes from
				// RangeOptions.ValueAxisAtMaxCategory through VisitListInit.
				if ((cOptions & TCategoryAxisOptions.DateAxis) != 0 && (cOptions & TCategoryAxisOptions.AutoCrossDate) != 0)
				{
					xmlAxis.Crosses = TXlsxAxisCrosses.n9a42f8eed2704714b20440f46cc44ff5;
				}
				else if (VisitListInit(axisC))
				{
					xmlAxis.Crosses = TXlsxAxisCrosses.m490c399fe395429cbd95fa5075f082d0;
				}
				else
				{
					xmlAxis.Crosses = TXlsxAxisCrosses.m9d5e923cd7b34665a04940e17fd81754;
				}
			}
		}

		TXlsxAxisPos TryAppend(TChartAxisPos axisPos)
		{
			// These casts assume that TXlsxAxisPos and TChartAxisPos share the same underlying
			// numbering; ValidPath is the inverse.
			return (TXlsxAxisPos)axisPos;
		}

		TChartAxisPos ValidPath(TXlsxAxisPos axisPos)
		{
			return (TChartAxisPos)axisPos;
		}

		/// <summary>
		/// Returns false for null, for unknown axis types and for a category axis without
		/// RangeOptions.
		/// </summary>
		bool VisitListInit(TBaseAxis axis)
		{
			if (axis is TCategoryAxis caxis && caxis.RangeOptions != null) return caxis.RangeOptions.ValueAxisAtMaxCategory;
			if (axis is TValueAxis vAxis) return (vAxis.AxisOptions & TValueAxisOptions.MaxCross) != 0;
			return false;
		}

		/// <summary>
		/// Passes value to TestParam through CLIHeader and returns its int result unchanged.
		/// </summary>
		int ZipFill(long value)
		{
			return u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.TestParam(value);
		}

		/// <summary>
		/// Builds a TChartAxis from two XML axes. Each slot may hold either axis kind, so each XML
		/// object's concrete type decides whether a TValueAxis or a TCategoryAxis is built. A type
		/// matching no branch leaves that slot null.
		/// </summary>
		TChartAxis ArrayDouble(int axisIndex, TXlsxChartAxis xmlCatAxis, TXlsxChartAxis xmlValAxis)
		{
			// A null in either argument is reported through FlxMessages.ThrowException with
			// ErrInvalidXlsxFile. Both are dereferenced below.
			if (xmlCatAxis == null || xmlValAxis == null) FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);

			TBaseAxis bAxis = null;
			// Each model axis takes its cross value from the other XML axis's CrossesAt. This
			// mirrors RunTestIn, which stores the cross axis's CrossValue on the XML axis.
			if (xmlValAxis is TXlsxValueAxis valueWrapper)
			{
				bAxis = new TValueAxis(
					xmlValAxis.Scaling.y8124c36ec772452d8a50366aabc8783e ?? 0,
					xmlValAxis.Scaling.h8677b84722064723b51d312d2f20c03d ?? 0,
					valueWrapper.t93a29535a5b44b6da84fbebffe3eb0e9 ?? 0,
					valueWrapper.id5ca9abbac904e58b5ef6cd954d1b251 ?? 0,
					xmlCatAxis.CrossesAt,
					AddConsumer(valueWrapper, xmlCatAxis),
					SetClusterDns(xmlValAxis.TextProperties, DefaultAxisFont),
					xmlValAxis.NumberFormat.i23fcfe4c14214a209212d12e99f34f67,
					xmlValAxis.NumberFormat.g44fb483570b345e892cb2a6d2f3a95e9,
					AtomDollar2(xmlValAxis),
					GetClrType(xmlValAxis),
					GetChars(xmlValAxis,TLinkOption.YAxisTitle),
					ValidPath(valueWrapper.AxisPosition),
					xmlValAxis.Scaling.LogBase);
			}
			else if (xmlValAxis is SystemRoles cAxis)
			{
				// Checked casts raise OverflowException for out-of-range values. For example, a
				// Scaling maximum of 1e10 fails instead of wrapping. Missing min, max or order
				// become 0.
				int order = cAxis.h271a4bd45b34419daba0431b4f1a6325 != null ? checked((int)cAxis.h271a4bd45b34419daba0431b4f1a6325.Value) : 0;
				bAxis = checked(new TCategoryAxis(
					(int)xmlValAxis.Scaling.y8124c36ec772452d8a50366aabc8783e.GetValueOrDefault(), (int)xmlValAxis.Scaling.h8677b84722064723b51d312d2f20c03d.GetValueOrDefault(), order, TDateUnits.Days, 0, TDateUnits.Days, TDateUnits.Days, (int)xmlValAxis.CrossesAt, NoTimeout(cAxis), SetClusterDns(cAxis.TextProperties, DefaultAxisFont),
					cAxis.NumberFormat.i23fcfe4c14214a209212d12e99f34f67, xmlValAxis.NumberFormat.g44fb483570b345e892cb2a6d2f3a95e9, AtomDollar2(cAxis), GetClrType(cAxis), ClearTypeMap(cAxis, xmlValAxis), GetChars(cAxis, TLinkOption.XAxisTitle), ValidPath(cAxis.AxisPosition), (int)cAxis.i6890e5893372446282fad1aaabc946ee, cAxis.Scaling.LogBase));
			}

			TBaseAxis axis = null;
			// The same concrete-type dispatch as for xmlValAxis, with two extra cases:
			// TXlsxDateAxis and LeafVFuncOff.
			if (xmlCatAxis is SystemRoles cAxis1)
			{
				int order = cAxis1.h271a4bd45b34419daba0431b4f1a6325 != null ? checked((int)cAxis1.h271a4bd45b34419daba0431b4f1a6325.Value) : 0;
				axis = checked(new TCategoryAxis(
					(int)xmlCatAxis.Scaling.y8124c36ec772452d8a50366aabc8783e.GetValueOrDefault(), (int)xmlCatAxis.Scaling.h8677b84722064723b51d312d2f20c03d.GetValueOrDefault(), order, TDateUnits.Days, 0, TDateUnits.Days, TDateUnits.Days, (int)xmlValAxis.CrossesAt, NoTimeout(cAxis1), SetClusterDns(xmlCatAxis.TextProperties, DefaultAxisFont),
					xmlCatAxis.NumberFormat.i23fcfe4c14214a209212d12e99f34f67, xmlCatAxis.NumberFormat.g44fb483570b345e892cb2a6d2f3a95e9, AtomDollar2(xmlCatAxis), GetClrType(xmlCatAxis), ClearTypeMap(cAxis1, xmlValAxis), GetChars(xmlCatAxis, TLinkOption.XAxisTitle), ValidPath(cAxis1.AxisPosition), (int)cAxis1.i6890e5893372446282fad1aaabc946ee, cAxis1.Scaling.LogBase));
			}
			else if (xmlCatAxis is TXlsxValueAxis transWrapper)
			{
				axis = new TValueAxis(
					transWrapper.Scaling.y8124c36ec772452d8a50366aabc8783e ?? 0,
					transWrapper.Scaling.h8677b84722064723b51d312d2f20c03d ?? 0,
					transWrapper.t93a29535a5b44b6da84fbebffe3eb0e9 ?? 0,
					transWrapper.id5ca9abbac904e58b5ef6cd954d1b251 ?? 0,
					xmlValAxis.CrossesAt,
					AddConsumer(transWrapper, xmlValAxis),
					SetClusterDns(transWrapper.TextProperties, DefaultAxisFont),
					transWrapper.NumberFormat.i23fcfe4c14214a209212d12e99f34f67,
					transWrapper.NumberFormat.g44fb483570b345e892cb2a6d2f3a95e9,
					AtomDollar2(transWrapper),
					GetClrType(transWrapper),
					GetChars(transWrapper,TLinkOption.YAxisTitle),
					ValidPath(transWrapper.AxisPosition),
					transWrapper.Scaling.LogBase);
			}
			else if (xmlCatAxis is TXlsxDateAxis dateAxis)
			{
				// Each date unit falls back through EmbedImages to f3aa2b1…, then to Days. That
				// base unit defaults to its type's default value when absent.
				axis = checked(new TCategoryAxis(
					(int)xmlCatAxis.Scaling.y8124c36ec772452d8a50366aabc8783e.GetValueOrDefault(), (int)xmlCatAxis.Scaling.h8677b84722064723b51d312d2f20c03d.GetValueOrDefault(),
					(int)dateAxis.v04422ceca7224341bba7b7ee5cac567a, EmbedImages(dateAxis.p260bfe792c964472a1e7093b71d713fc, dateAxis.f3aa2b10c77304f348d7fbe4ddabd2b81), (int)dateAxis.we626b3fd9e2e440aa1b521e5b1dedc51, EmbedImages(dateAxis.db65bcb6d865547e4bc8a5b797cac78a7, dateAxis.f3aa2b10c77304f348d7fbe4ddabd2b81), dateAxis.f3aa2b10c77304f348d7fbe4ddabd2b81.GetValueOrDefault(),
					(int)xmlValAxis.CrossesAt, RaiseError(dateAxis), SetClusterDns(xmlCatAxis.TextProperties, DefaultAxisFont),
					xmlCatAxis.NumberFormat.i23fcfe4c14214a209212d12e99f34f67, xmlCatAxis.NumberFormat.g44fb483570b345e892cb2a6d2f3a95e9, AtomDollar2(xmlCatAxis), GetClrType(xmlCatAxis), Grouping2(dateAxis, xmlValAxis), GetChars(xmlCatAxis, TLinkOption.XAxisTitle), ValidPath(dateAxis.AxisPosition), (int)dateAxis.mc3ceb74d44b84f638213a792e2148ef6, dateAxis.Scaling.LogBase));
			}
			else if (xmlCatAxis is LeafVFuncOff cAxis2)
			{
				// This branch passes fixed values, 0 for the third argument and 100 for the
				// second-last, where the other category branches read XML fields.
				axis = checked(new TCategoryAxis(
					(int)xmlCatAxis.Scaling.y8124c36ec772452d8a50366aabc8783e.GetValueOrDefault(), (int)xmlCatAxis.Scaling.h8677b84722064723b51d312d2f20c03d.GetValueOrDefault(),
					0, TDateUnits.Days, 0, TDateUnits.Days, TDateUnits.Days, (int)xmlValAxis.CrossesAt, FromNewFormat(cAxis2), SetClusterDns(xmlCatAxis.TextProperties, DefaultAxisFont),
					xmlCatAxis.NumberFormat.i23fcfe4c14214a209212d12e99f34f67, xmlCatAxis.NumberFormat.g44fb483570b345e892cb2a6d2f3a95e9, AtomDollar2(xmlCatAxis), GetClrType(xmlCatAxis), GetMatches(cAxis2, xmlValAxis), GetChars(xmlCatAxis, TLinkOption.XAxisTitle), ValidPath(cAxis2.AxisPosition), 100, xmlCatAxis.Scaling.LogBase));
			}

			// The category-slot axis is passed before the value-slot axis. Deleted flags are
			// applied afterwards, only to set them true.
			var result = new TChartAxis(axisIndex, axis, bAxis);
			if (xmlCatAxis.Deleted) result.CategoryAxis.Deleted = true;
			if (xmlValAxis.Deleted) result.ValueAxis.Deleted = true;

			return result;
		}

		/// <summary>
		/// Returns the first non-null of units and baseUnits, else Days. For example, units null
		/// and baseUnits Months gives Months.
		/// </summary>
		TDateUnits EmbedImages(TDateUnits? units, TDateUnits? baseUnits)
		{
			if (units != null) return units.Value;
			if (baseUnits != null) return baseUnits.Value;
			return TDateUnits.Days;
		}

		/// <summary>
		/// Maps an absent Scaling minimum or maximum to AutoMin or AutoMax. An explicit minimum of
		/// 3 therefore gives no AutoMin, and its int cast keeps 3.
		/// </summary>
		TCategoryAxisOptions FromNewFormat(TXlsxChartAxis xmlAxis)
		{
			TCategoryAxisOptions result = TCategoryAxisOptions.None;
			if (xmlAxis.Scaling.y8124c36ec772452d8a50366aabc8783e == null) result |= TCategoryAxisOptions.AutoMin;
			if (xmlAxis.Scaling.h8677b84722064723b51d312d2f20c03d == null) result |= TCategoryAxisOptions.AutoMax;
			return result;
		}

		/// <summary>
		/// Adds AutoMajor and AutoMinor unconditionally, so category axes read through this path
		/// always get automatic major and minor units.
		/// </summary>
		TCategoryAxisOptions NoTimeout(SystemRoles xmlAxis)
		{
			return FromNewFormat(xmlAxis) | TCategoryAxisOptions.AutoMajor | TCategoryAxisOptions.AutoMinor;
		}
		#endregion
	}
}
