/*
 * Chart and shape rendering helpers: plain holders that carry rendering values between calls, a
 * two-level lookup of chart data labels, and a text-art shape that stretches its text to fill its
 * bounds. The label lookup keys each group of labels by a series number and an option index, with
 * -1 meaning "not given". Default labels stored per option index are copied into a series' own
 * group the first time that series is looked up with that option.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Stores the nine constructor arguments in protected fields, one field per argument, and adds
	/// no behaviour of its own.
	/// </summary>
	internal class OutputWriter
	{
		protected WidgetId IListGeneric;
		protected GuidGenerator AsKeywordRole;
		protected ExcelFile ChunkEndNumber;
		protected ExcelChart Immediatev1;
		protected TUIRectangle StateVariables;
		protected TUIRectangle HasSemantics;
		protected EofReached OpenId11;
		protected double TestTemplate;
		protected TChartOptions[] TypeMap;

		internal OutputWriter(WidgetId Member, ExcelFile InternalId, GuidGenerator RegexValidator, ExcelChart InQueryString, TUIRectangle DropDatabase, TUIRectangle ErrorPrinter, EofReached LineHeight, double OPIdentifier, TChartOptions[] ContinueKind)
		{
			IListGeneric = Member;
			AsKeywordRole = RegexValidator;
			Immediatev1 = InQueryString;
			HasSemantics = ErrorPrinter;
			StateVariables = DropDatabase;
			ChunkEndNumber = InternalId;
			OpenId11 = LineHeight;
			TestTemplate = OPIdentifier;
			TypeMap = ContinueKind;
		}
	}
	internal class ValueSet
	{
		internal string TextWithId;
		internal int ResultFoo;
		internal ValueSet(string FindNextText, int Following)
		{
			TextWithId = FindNextText;
			ResultFoo = Following;
		}
	}
	/// <summary>
	/// Maps a (series, option index) key to that group's labels, which are keyed by data point
	/// index. Per-option defaults are stored under series -1, and per-series labels under option
	/// -1.
	/// </summary>
	internal class ScopeEncoder: Dictionary<InstallCommand, LayerPosition>
	{
		internal ScopeEncoder(TDataLabel[] UselessOption2, TChartOptions[] LongCaption)
		{
			for (int i = 0; i < LongCaption.Length; i++)
			{
				if (LongCaption[i].DefaultLabel != null)
				{
					// Default labels get -1 for both point and series, so each is filed under
					// point key -1 in its option's group.
					LongCaption[i].DefaultLabel.DataPointIndex = -1;
					LongCaption[i].DefaultLabel.SeriesIndex = -1;
					Replace4(-1, new ToolBarSlider(TUIRectangle.Empty, LongCaption[i].DefaultLabel, 0), i);
				}
			}

			foreach (TDataLabel d in UselessOption2)
			{
				// Only labels linked to a data label are filed here; all others are skipped.
				if (d.LinkedTo == TLinkOption.DataLabel)
				{
					Replace4(d.SeriesIndex, new ToolBarSlider(TUIRectangle.Empty, d, 0), -1);
				}
			}
		}

		/// <summary>
		/// Finds or creates the group for the key, then adds the label under its data point index.
		/// A second label with the same point index in one group makes Dictionary.Add throw.
		/// </summary>
		private void Replace4(int Valufffff, ToolBarSlider PocoProperty, int NIndexesWas)
		{
			LayerPosition lp = StringifyHtml(Valufffff, NIndexesWas);
			if (lp == null)
			{
				lp = new LayerPosition();
				this.Add(new InstallCommand(Valufffff, NIndexesWas), lp);
			}
			lp.PrintToken(PocoProperty.Today.DataPointIndex, PocoProperty);
		}

		/// <summary>
		/// Returns the series' own group when there is one. Otherwise it copies the given option's
		/// default group, sets each copy's series to the requested one, and stores the result under
		/// (series, -1) so later calls return it directly. With neither group present it returns
		/// null. A series that already has its own group never gets the option's defaults merged
		/// in.
		/// </summary>
		internal LayerPosition StringifyHtml(int InterfaceName, int LogOnToolTip)
		{
			LayerPosition Result;

			if (TryGetValue(new InstallCommand(InterfaceName, -1), out Result))
			{
				return Result;
			}

			if (TryGetValue(new InstallCommand(-1, LogOnToolTip), out Result) && Result != null)
			{
				LayerPosition lp = new LayerPosition();
				foreach (int i in Result.Keys)
				{
					ToolBarSlider d = (ToolBarSlider)Result[i].Clone();
					if (d.Today != null) d.Today.SeriesIndex = InterfaceName;
					lp.PrintToken(i, d);
				}
				Result = lp;
				Add(new InstallCommand(InterfaceName, -1), Result);
				return Result;
			}
			return null;
		}
	}

	internal class LayerPosition: Dictionary<int, ToolBarSlider>
	{
		/// <summary>
		/// Largest point index added so far. It starts at 0, so the -1 keys of default labels leave
		/// it at 0.
		/// </summary>
		internal int Assign;

		/// <summary>
		/// A missing key gives null here, where the base indexer would throw.
		/// </summary>
		internal ToolBarSlider this[int DeleteLayer]
		{
			get
			{
				ToolBarSlider dl;
				if (!TryGetValue(DeleteLayer, out dl)) return null;
				return dl;
			}
		}
		internal void PrintToken(int HadErrors, ToolBarSlider IsMissing)
		{
			if (HadErrors > Assign) Assign = HadErrors;
			Add(HadErrors, IsMissing);
		}
	}

	internal struct BsonUndefined
	{
		internal ChartSeries Vbpoff;
		internal TPointF[] StringEmpty;
		internal ChartSeriesOptions LoggedInName;

		internal BsonChunk TargetSize;
		internal BsonChunk LazyGrid;
		internal BsonUndefined(ChartSeries AsGuid, TPointF[] IsBsonDateTime, ChartSeriesOptions IsHoisted, BsonChunk HasCreatorMaps, BsonChunk Sharded)
		{
			Vbpoff = AsGuid;
			StringEmpty = IsBsonDateTime;
			LoggedInName = IsHoisted;
			TargetSize = HasCreatorMaps;
			LazyGrid = Sharded;
		}
	}



	internal struct XmlFoldStart
{
		internal bool TypeMembers;
		internal bool JsonPath;
		internal bool BindingParser;
		internal TPointF[] NewSegments;

		internal XmlFoldStart(bool Jobname, bool String2, bool AmountChanged)
		{
			TypeMembers = Jobname;
			JsonPath = String2;
			BindingParser = AmountChanged;
			NewSegments = null;
		}
	}

	internal class CSharp718: EnumType
{
		public CSharp718(GuidGenerator Value2fff, ExcelFile RightMost, TShapeProperties XmlNamespace, PInvoke MyList, TUIRectangle EventParsing, double ContentVisible, TClippingStyle WhitelistHosts)
			: base(Value2fff, RightMost, XmlNamespace, MyList, EventParsing, ContentVisible, WhitelistHosts)
		{
		}
		/// <summary>
		/// Returns the shape's text, taking the Unicode text option before the RTF one. It is empty
		/// when the shape has no options or neither option is set.
		/// </summary>
		internal static string ShouldBeFalse(TShapeProperties LocalInfo)
		{
			if (LocalInfo.ShapeOptions == null) return string.Empty;
			string txt = LocalInfo.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
			if (txt != null) return txt;

			txt = LocalInfo.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
			if (txt != null) return txt;

			return string.Empty;
		}

		/// <summary>
		/// Without options the font is Arial 10. Otherwise the size defaults to 36 and the name to
		/// Arial. Bold and italic both come from the gtextFStrikethrough option, read with 5 and 4
		/// as the third argument.
		/// </summary>
		internal static TUIFont GetQueryObject(TShapeProperties ToolName)
		{
			if (ToolName.ShapeOptions == null)
			{
				return TUIFont.Create("Arial", 10);
			}

			double fs = ToolName.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
			string fn = ToolName.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");

			TUIFontStyle fstyle = TUIFontStyle.Regular;
			if (ToolName.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) fstyle |= TUIFontStyle.Bold;
			if (ToolName.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) fstyle |= TUIFontStyle.Italic;

			return ExcelFont.CreateFont(fn, fs, fstyle);
		}

		/// <summary>
		/// Draws the shape text stretched to fill Credentials. It measures every line, scales by
		/// the ratio of target size to text size, then draws each line centred horizontally.
		/// </summary>
		internal void InitDocument()
		{
			string txt = ShouldBeFalse(Principal);
			if (txt == null) return;

			// Line breaks are reduced to \r alone, and a trailing \r leaves an empty last item
			// that is not counted. For example, "AB\r\nC\r\n" splits into three items but gives
			// two lines, while empty text gives zero lines and returns.
			txt = txt.Replace("\n", string.Empty);
			string[] lines = txt.Split('\r');

			if (lines == null || lines.Length <= 0) return;
			int nLines = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;
			if (nLines <= 0) return;

			using (TUIFont f = GetQueryObject(Principal))
			using (TUIPen p = UpdateInfo())
			{
				// Paired with SimpleEdit1 in the finally block, which also runs on the early
				// return below.
				DayOfMonth.TestQueryNotIn();
				try
				{
					double descent = DayOfMonth.MapAliases(f);

					TUISize[] sizes = new TUISize[nLines];
					sizes[0] = DayOfMonth.GetSqlName(lines[0], f);
					// Descent is taken off the first line only, and it is added back as the
					// starting height when the lines are drawn.
					sizes[0].Height -= descent;
					TUISize res = sizes[0];
					for (int i = 1; i < nLines; i++)
					{
						sizes[i] = DayOfMonth.GetSqlName(lines[i], f);
						if (sizes[i].Width > res.Width) res.Width = sizes[i].Width;
						res.Height += (sizes[i].Height);
					}

					if (res.Width <= 0 || res.Height <= 0 || Credentials.Width <= 0 || Credentials.Height <= 0) return;

					// Example: a 200-wide target and 100-wide text give factorX 2, so the brush
					// and text positions divide the target's left and top by 2.
					double factorX = Credentials.Width / res.Width;
					double factorY = Credentials.Height / res.Height;

					DayOfMonth.PutIfAbsent(factorX, factorY);

					using (TUIBrush b = EnumType.ToMongoUrl(DayOfMonth, OVERRIDE, new TUIRectangle(Credentials.Left / factorX, Credentials.Top / factorY, res.Width, res.Height), Principal, StartingTime, NewThreadState, false, JsonLists.Separator))
					{
						double height = descent;

						for (int i = 0; i < nLines; i++)
						{
							height += (sizes[i].Height);
							// Centres each line within the widest one: with a total width of 100
							// and a line width of 60, the line starts 20 in.
							double left = (res.Width - sizes[i].Width) / 2;
							DayOfMonth.StringAndNull(lines[i], f, p, b, Credentials.Left / factorX + left, Credentials.Top / factorY + height, TFlxReadingOrder.Context);
						}
					}
				}
				finally
				{
					DayOfMonth.SimpleEdit1();
				}
			}
		}
	}
}
