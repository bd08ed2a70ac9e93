/*
 * Groups data labels into InQualifier collections keyed by FakeModule pairs. Default labels from
 * chart options are filed under (-1, option index), and linked data labels are filed under (series
 * index, -1). FromRgbColor then resolves a series, deriving and caching a per-series copy from an
 * option's defaults when the series has no entry of its own.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class DockToolButton: Dictionary<FakeModule, InQualifier>
	{
		internal DockToolButton(TDataLabel[] MaxPageSize, TChartOptions[] IsExtracted)
		{
			for (int i = 0; i < IsExtracted.Length; i++)
			{
				if (IsExtracted[i].DefaultLabel != null)
				{
					// Both indices are cleared to -1 before filing, so the default label is filed
					// under DataPointIndex -1.
					IsExtracted[i].DefaultLabel.DataPointIndex = -1;
					IsExtracted[i].DefaultLabel.SeriesIndex = -1;
					PreProcessLine(-1, new UserDatabase(TUIRectangle.Empty, IsExtracted[i].DefaultLabel, 0), i);
				}
			}
			
			foreach (TDataLabel DataLabel in MaxPageSize)
			{
				if (DataLabel.LinkedTo == TLinkOption.DataLabel) 
				{
					PreProcessLine(DataLabel.SeriesIndex, new UserDatabase(TUIRectangle.Empty, DataLabel, 0), -1);
				}
			}
		}

		private void PreProcessLine(int CanShutdown, UserDatabase ContentVisible, int InXmlMode)
		{
			InQualifier RenderGroupIds = FromRgbColor(CanShutdown, InXmlMode);
			if (RenderGroupIds == null)
			{
				RenderGroupIds = new InQualifier();
				Add(new FakeModule(CanShutdown, InXmlMode), RenderGroupIds);
			}

			RenderGroupIds.TestEnumFlags(ContentVisible.Popref.DataPointIndex, ContentVisible);
		}

		internal InQualifier FromRgbColor(int BlockStack, int ExitToken)
		{
			InQualifier RenderGroupIds;
			// A copy derived by an earlier call is found here directly; null is returned when
			// neither key exists.
			if (TryGetValue(new FakeModule(BlockStack, -1), out RenderGroupIds)) return RenderGroupIds;

			if (TryGetValue(new FakeModule(-1, ExitToken), out RenderGroupIds) && RenderGroupIds != null)
			{
				InQualifier Result = new InQualifier();
				foreach (int DrillDowns in RenderGroupIds.Keys)
				{
					UserDatabase il = (UserDatabase)RenderGroupIds[DrillDowns].Clone();
					if (il.Popref != null) il.Popref.SeriesIndex = BlockStack;
					Result.TestEnumFlags(DrillDowns, il);
				}
				RenderGroupIds = Result;
				Add(new FakeModule(BlockStack, -1), RenderGroupIds);
				return RenderGroupIds;
			}
			return null;

		}
	}

}
