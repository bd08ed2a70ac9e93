using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Caches data-label settings keyed by (series index, chart options index); -1 in either slot
	/// means "not tied to that one".
	/// </summary>
	internal class SpinFunction : Dictionary<LastfmBase, Render.LabelMarker>
	{
		#region Tools

		internal SpinFunction(TDataLabel[] dataLabels, TChartOptions[] chartOptions)
			: base()
		{
			for (int i = 0; i < chartOptions.Length; i++)
			{
				if (chartOptions[i].DefaultLabel != null)
				{
					// Marks the default label as belonging to no specific point or series before
					// it is stored.
					chartOptions[i].DefaultLabel.DataPointIndex = -1;
					chartOptions[i].DefaultLabel.SeriesIndex = -1;
					// Defaults are stored under series -1 so GenVar can copy them to any series
					// that has no labels of its own.
					AddLabel(-1, new LetFnExpr(TUIRectangle.Empty, chartOptions[i].DefaultLabel, 0, false, null), i);
				}
			}

			foreach (TDataLabel dl in dataLabels)
			{
				if (dl.LinkedTo == TLinkOption.DataLabel)
				{
					AddLabel(dl.SeriesIndex, new LetFnExpr(TUIRectangle.Empty, dl, 0, false, null), -1);
				}
			}
		}

		/// <summary>
		/// Add on the inner dictionary throws if the same data point index is registered twice for
		/// one key.
		/// </summary>
		private void AddLabel(int seriesIndex, LetFnExpr label, int optionsIndex)
		{
			LabelMarker dl = GenVar(seriesIndex, optionsIndex);
			if (dl == null)
			{
				dl = new Render.LabelMarker();
				Add(new LastfmBase(seriesIndex, optionsIndex), dl);
			}			

			dl.ShowInternal(label.ConfirmNo.DataPointIndex, label);
		}

		/// <summary>
		/// Looks first for labels set on the series itself, then falls back to cloning the chart
		/// options default and caching the clone under the series key, so later calls hit the first
		/// lookup.
		/// </summary>
		internal LabelMarker GenVar(int seriesIndex, int optionsIndex)
		{
			//The format of the data label does not depend on index, because it might not exist, but it depends on the type of series, and chart options,
			//which do always exist. If Index = 0, but series has no values, then we will default it to an irrelevant format, which is bad for the index0
			//but fine for nonexisting data points.
			Render.LabelMarker ucl;
			if (TryGetValue(new LastfmBase(seriesIndex, -1), out ucl))
				return ucl;

			if (TryGetValue(new LastfmBase(-1, optionsIndex), out ucl) && ucl != null)
			{
				Render.LabelMarker newucl = new Render.LabelMarker();
				foreach (int ucli in ucl.Keys)
				{
					LetFnExpr dl = ucl[ucli].CsvHeaderTest();
					// Clones are retargeted to this series so the shared default label is not
					// modified.
					if (dl.ConfirmNo != null) dl.ConfirmNo.SeriesIndex = seriesIndex;
					newucl.ShowInternal(ucli, dl);
				}
				ucl = newucl;
				Add(new LastfmBase(seriesIndex, -1), ucl);
				return ucl;
			}
			// Null when neither the series nor the options index has labels.
			return null;
		}

		#endregion
	}

}
