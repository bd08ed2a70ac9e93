/*
 * Maps a (series, data point) key to a Type1Point2 of data label entries. The constructor stores
 * chart-level defaults under (-1, chart options index) and per-series labels under (series, -1).
 * RepeatMagic resolves a series from its own entry, or else from a chart-level default that it
 * deep-copies and caches under the series key.
 */
using System.Collections.Generic;
using FlexCel.Core;

using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	internal class CV_CFL_DATA:System.Collections.Generic.Dictionary<SafeModeResult,Type1Point2>
	{
		#region Private members



		#endregion

		#region Private methods

		/// <summary>
		/// Finds the key's Type1Point2 or creates an empty one, then calls Directives with the
		/// label's own DataPointIndex, which is -1 for chart defaults.
		/// </summary>
		private void SetUnique(int seriesIndex, JsonObject JsonObject, int dataPointIndex)
		{
			Type1Point2 values = RepeatMagic(seriesIndex, dataPointIndex);
			if (values == null)
			{
				values = new Type1Point2();
				Add(new SafeModeResult(seriesIndex, dataPointIndex), values);
			}

			values.Directives(JsonObject.Refanyval.DataPointIndex, JsonObject);
		}

		#endregion

		#region Internal Members

		internal Type1Point2 RepeatMagic(int seriesIndex, int dataPointIndex)
		{
			Type1Point2 result;
			if (TryGetValue(new SafeModeResult(seriesIndex, -1), out result)) return result;
			// FillType copies each entry, so changing SeriesIndex leaves the shared default
			// untouched. Caching the copy under (seriesIndex, -1) makes later calls succeed on the
			// first lookup.
			if (TryGetValue(new SafeModeResult(-1, dataPointIndex), out result) && result != null)
			{
				Type1Point2 newValues = new Type1Point2();
				foreach (int i in result.Keys)
				{
					JsonObject JsonObject = result[i].FillType();
					if (JsonObject.Refanyval != null) JsonObject.Refanyval.SeriesIndex = seriesIndex;
					newValues.Directives(i, JsonObject);
				}

				result = newValues;
				
				Add(new SafeModeResult(seriesIndex, -1), result);
				return result;
			}

			return null;
		}

		#endregion

		#region Friend Members

		internal CV_CFL_DATA(TDataLabel[] dataLabels, TChartOptions[] chartProperties)
		{

			//Add the default data labels that come with the chart definition.
			for (int index = 0; index < chartProperties.Length; index++)
				if (chartProperties[index].DefaultLabel != null)
				{
					// Both indexes are reset to -1 before storing, so inside its Type1Point2 the
					// default sits at -1.
					chartProperties[index].DefaultLabel.DataPointIndex = -1;
					chartProperties[index].DefaultLabel.SeriesIndex = -1;
					SetUnique(-1, new JsonObject(FlexCel.Core.TUIRectangle.Empty, chartProperties[index].DefaultLabel, 0, false, null), index);
				}

			foreach (TDataLabel dataLabel in dataLabels)
			{
				if (dataLabel.LinkedTo == TLinkOption.DataLabel) SetUnique(dataLabel.SeriesIndex, new JsonObject(FlexCel.Core.TUIRectangle.Empty, dataLabel, 0, false, null), -1);
			}
		}
		#endregion
	}
}
