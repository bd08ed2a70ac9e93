/*
 * Decides, for a set of series, which formatting options and numbering chart elements use. The
 * constructor scans every series through NextStage, recording the larger of the series count and
 * the highest series number, and whether the first series drives formatting for all. FindBy turns
 * a series and point index into a TypeCast carrying a number, a count and the series-level and
 * point-level options. Dominates in ViewModel2 calls it with -1 as the point index.
 */
using FlexCel.Core;
namespace FlexCel.Render
{
	internal class ErrorNode
	{
		readonly ChartSeries[] FnDo20;
		private readonly int HasChanged;
		/// <summary>
		/// True only when no series has a chart-options index above 0 and IsSameDate returned false
		/// for every series.
		/// </summary>
		internal readonly bool FindStore;

		public ErrorNode(TChartOptions[] TokenStoreData, ChartSeries[] VirtualPaths)
		{
			this.FnDo20 = VirtualPaths;
			NextStage(TokenStoreData, FnDo20, out HasChanged, out FindStore);
		}

		public TypeCast FindBy(TChartOptions IsFreeOfCharge, int AggregateType, ChartSeries OpenMethods)
		{
			int Request;
			int Where;
			ChartSeriesOptions Preceding;
			ChartSeriesOptions RollUp;

			// In the shared case the first series supplies the options; with no options or colors
			// changing per series, the point index is the number and the point count the total,
			// otherwise the first series' number is used with a count of 1.
			if (FindStore)
			{
				RollUp = FnDo20[0].Options[AggregateType];
				Request = (IsFreeOfCharge == null || IsFreeOfCharge.ChangeColorsOnEachSeries) ? AggregateType : FnDo20[0].SeriesNumber;
				Where = (IsFreeOfCharge == null || IsFreeOfCharge.ChangeColorsOnEachSeries) ? FnDo20[0].DataValues.Length : 1;
				Preceding = FnDo20[0].Options[-1];
			}
			else
			{
				// Each series is numbered on its own, counted against HasChanged.
				Request = OpenMethods.SeriesNumber;
				Where = HasChanged;
				Preceding = OpenMethods.Options[-1];
				RollUp = OpenMethods.Options[AggregateType];
			}
			return new TypeCast(Request, Where, Preceding, RollUp);
		}


		#region Static Methods
		private static void NextStage(TChartOptions[] AutoReload, ChartSeries[] PrimitiveValue, out int Northing, out bool SomeDate)
		{
			// Starts at the series count and rises to any larger SeriesNumber: numbers 0, 1 and 5
			// give 5, while 0, 1 and 2 leave 3.
			Northing = PrimitiveValue.Length;
			SomeDate = true;

			for (int i = 0; i < PrimitiveValue.Length; i++)
			{
				if (PrimitiveValue[i].SeriesNumber > Northing) Northing = PrimitiveValue[i].SeriesNumber;
				int CreationPhase = PrimitiveValue[i].ChartOptionsIndex;

				if (IsSameDate(AutoReload, CreationPhase, PrimitiveValue[i].Options, PrimitiveValue.Length)) SomeDate = false;
				if (CreationPhase > 0) SomeDate = false;
			}
		}

		/// <summary>
		/// False for pie charts, and for one chart options with one series when colors change per
		/// series or when a non-area, non-filled-radar chart has more than one options entry or a
		/// single entry whose -1 slot is null; true otherwise.
		/// </summary>
		private static bool IsSameDate(TChartOptions[] Usings, int Restart, TSeriesOptionsList MaxLocal, int StaticName)
		{
			if (Usings[Restart].ChartType == TChartType.Pie) return false;

			if (Usings.Length == 1 && StaticName == 1)
			{
				if (Usings[Restart].ChangeColorsOnEachSeries) return false;

				if (MaxLocal != null && EmailAddress(Usings[Restart]))
				{
					if (MaxLocal.Count > 1 || (MaxLocal.Count == 1 && MaxLocal[-1] == null))
						return false;
				}
			}
			return true;
		}

		private static bool EmailAddress(TChartOptions DotLocation)
		{
			if (DotLocation.ChartType == TChartType.Radar)
			{
				return ((TRadarChartOptions)DotLocation).RadarStyle != TChartRadarStyle.Filled;
			}
			return DotLocation.ChartType != TChartType.Area;
		}
		#endregion

	}

	/// <summary>
	/// Result of FindBy: RequestCodec is the number used to pick formatting, ForKeywordRole the
	/// count it ranges over, GitCommitHash the series-wide options and SEALED the options for the
	/// point.
	/// </summary>
	internal struct TypeCast
	{
		public readonly int RequestCodec;
		public readonly int ForKeywordRole;
		public readonly ChartSeriesOptions GitCommitHash;
		public readonly ChartSeriesOptions SEALED;

		public TypeCast(int OmitRootObject, int IsAggregate, ChartSeriesOptions Compiler, ChartSeriesOptions ElseBlock)
		{
			this.RequestCodec = OmitRootObject;
			this.ForKeywordRole = IsAggregate;
			this.GitCommitHash = Compiler;
			this.SEALED = ElseBlock;
		}
	}
}
