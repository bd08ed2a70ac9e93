using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The trendline of an xlsx chart series (trendline): name, spPr, type, order, period, forward, backward,
	/// intercept, dispRSqr, dispEq, its label and the extensions kept as read, as the chart reader
	/// (TXlsxChartReader.SeriesTrendlinesErrorBars.cs) fills it, the writer (TXlsxChartWriter.ParseRule) writes it and the series
	/// (SimpleTrigger) and XlsxChart keep and convert it. Ported from its twin TypeExpression, whose names and field
	/// types match none of these callers; FlexCel.Core's TXlsxTrendline is another class.
	/// </summary>
	internal class TXlsxTrendline
	{
		internal string Name;
		internal TObjectProperties SpPr;
		/// <summary>Linear is the default trend type, as the reader reads a missing or unknown type.</summary>
		internal TXlsxTrendlineType TrendlineType = TXlsxTrendlineType.qcfea85e3f32147fc90e5c5b331a10142;
		/// <summary>The degree of a polynomial trendline: 2 to 6, 2 when not read.</summary>
		internal int Order = 2;
		/// <summary>The period of a moving average: 2 or more, 2 when not read.</summary>
		internal long Period = 2;
		internal double Forward;
		internal double Backward;
		internal double? Intercept;
		internal bool DispRSqr;
		internal bool DispEq;
		internal BlueFoo Label;
		public TKeptXmlElementList ExtLst;

		public TXlsxTrendline()
		{
		}

		/// <summary>
		/// The stored form of a public trendline. A null trendline throws ErrNullParameter.
		/// </summary>
		public TXlsxTrendline(TChartTrendline trendline)
		{
			if (trendline == null)
			{
				FlxMessages.ThrowException(FlxErr.ErrNullParameter, "trendline");
			}

			Name = trendline.Name;
			// The properties are always created; only their border comes from the line options.
			SpPr = new TObjectProperties();
			if (trendline.LineOptions != null) SpPr.ShapeBorder = trendline.LineOptions.Line;
			TrendlineType = ToStored(trendline.TrendlineType);
			Order = trendline.Order;
			Period = trendline.Period;
			Forward = trendline.Forward;
			Backward = trendline.Backward;
			Intercept = trendline.Intercept;
			DispRSqr = trendline.DisplayRSquared;
			DispEq = trendline.DisplayEquation;
			if (trendline.LineLabel != null)
			{
				Label = new BlueFoo(trendline.LineLabel);
			}
		}

		/// <summary>
		/// A deep copy: the properties are cloned, the label copied, the extensions through GetRootScope.
		/// </summary>
		internal TXlsxTrendline FromHexChar()
		{
			TXlsxTrendline result = new TXlsxTrendline();
			result.Name = Name;
			if (SpPr != null) result.SpPr = (TObjectProperties)SpPr.Clone();
			result.TrendlineType = TrendlineType;
			result.Order = Order;
			result.Period = Period;
			result.Forward = Forward;
			result.Backward = Backward;
			result.Intercept = Intercept;
			result.DispRSqr = DispRSqr;
			result.DispEq = DispEq;
			if (Label != null) result.Label = Label.SimpleFieldSet();
			result.ExtLst = TKeptXmlElementList.GetRootScope(ExtLst);
			return result;
		}

		internal void CanBind(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtLst, encoder);
		}

		/// <summary>
		/// The public trendline; the fields map one to one with the constructor, so a round trip keeps them.
		/// Only the border of the properties comes back.
		/// </summary>
		internal TChartTrendline CheckMethod()
		{
			TChartTrendline result = new TChartTrendline();
			result.Name = Name;
			result.LineOptions = SpPr == null ? null : new ChartLineOptions(SpPr.ShapeBorder);
			result.TrendlineType = ToPublic(TrendlineType);
			result.Order = Order;
			result.Period = Period;
			result.Forward = Forward;
			result.Backward = Backward;
			result.Intercept = Intercept;
			result.DisplayRSquared = DispRSqr;
			result.DisplayEquation = DispEq;
			if (Label != null) result.LineLabel = Label.IsJobStateful();
			return result;
		}

		private static TChartTrendlineType ToPublic(TXlsxTrendlineType type)
		{
			switch (type)
			{
				case TXlsxTrendlineType.i5677b97fb85b4a268d91a7bb763f46fd: return TChartTrendlineType.Exponential;
				case TXlsxTrendlineType.qcfea85e3f32147fc90e5c5b331a10142: return TChartTrendlineType.Linear;
				case TXlsxTrendlineType.pf601ef5233e24c408c2385d2d301f7aa: return TChartTrendlineType.Logarithmic;
				case TXlsxTrendlineType.nad7ae88ab0374a97861572032d78ff4a: return TChartTrendlineType.MovingAverage;
				case TXlsxTrendlineType.f28805cf760ee471093ab3b8ae8f89c1d: return TChartTrendlineType.Polynomial;
				case TXlsxTrendlineType.idcaf15f952f4440aa159f57e28adce06: return TChartTrendlineType.Power;
				default: FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "trendlineType", (int)type, "exp", "power"); return TChartTrendlineType.Linear;
			}
		}

		private static TXlsxTrendlineType ToStored(TChartTrendlineType type)
		{
			switch (type)
			{
				case TChartTrendlineType.Exponential: return TXlsxTrendlineType.i5677b97fb85b4a268d91a7bb763f46fd;
				case TChartTrendlineType.Linear: return TXlsxTrendlineType.qcfea85e3f32147fc90e5c5b331a10142;
				case TChartTrendlineType.Logarithmic: return TXlsxTrendlineType.pf601ef5233e24c408c2385d2d301f7aa;
				case TChartTrendlineType.MovingAverage: return TXlsxTrendlineType.nad7ae88ab0374a97861572032d78ff4a;
				case TChartTrendlineType.Polynomial: return TXlsxTrendlineType.f28805cf760ee471093ab3b8ae8f89c1d;
				case TChartTrendlineType.Power: return TXlsxTrendlineType.idcaf15f952f4440aa159f57e28adce06;
				default: FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "trendlineType", (int)type, "TChartTrendlineType.Exponential", "TChartTrendlineType.Power"); return TXlsxTrendlineType.qcfea85e3f32147fc90e5c5b331a10142;
			}
		}

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref string j69bb4704c6c344a788a78435279cb606 => ref Name;
		internal ref TObjectProperties w2a7770bb449b43d2850f60e633312884 => ref SpPr;
		internal ref TXlsxTrendlineType nae42663b6b394c0f99d20b9be014fd28 => ref TrendlineType;
		internal ref int w3ff108bb777348a58ee278d8c65e50ed => ref Order;
		internal ref long z2fdd5c7ca4c849cda844e6122ffd1375 => ref Period;
		internal ref double gbc19103be2914a18bc75e205f316ac88 => ref Forward;
		internal ref double qa84efb7a05fa4c1a93b72078cfcadf10 => ref Backward;
		internal ref double? x3a67ac7165ec4f9aae86be4123b0aaa1 => ref Intercept;
		internal ref bool vd83ad9bde1e840d68cc25fc5003cffb5 => ref DispRSqr;
		internal ref bool s8a4ff6fc1dae4cc1b0f2588b008f9f64 => ref DispEq;
		internal ref BlueFoo fa92889342a1042518100fb1ef164ff04 => ref Label;
		internal ref TKeptXmlElementList u7742c43e87ef4617bdaa9cf2deb33db6 => ref ExtLst;
		#endregion
	}
}
