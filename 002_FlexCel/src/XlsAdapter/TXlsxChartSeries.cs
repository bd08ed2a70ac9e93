using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The base of a series of an xlsx chart (ser): its index (idx), order, text (tx), frame (spPr)
	/// and the extensions kept as read. AreNotSame is the copy entry point: CreateNodes supplies the
	/// concrete type, and TestEditHue2 fills in the fields.
	/// </summary>
	internal abstract class TXlsxChartSeries
	{
		internal long Idx;
		internal long Order;
		internal ResultPair Tx;
		internal TObjectProperties SpPr;
		internal TKeptXmlElementList ExtLst;

		internal ref long w5b5b2eaee6f747bebc749ede271d1963 => ref Idx;
		internal ref long td115f3aaa312462984fdd5fb5ea3ade0 => ref Order;
		internal ref TKeptXmlElementList nee3b09733ce4416a8f600cdf710834de => ref ExtLst;

		/// <summary>
		/// Idx and Order under the names XlsxChart reads them by when it looks for the highest index in use.
		/// </summary>
		internal long calendarService => Idx;
		internal long enumToken => Order;

		public abstract TXlsxChartSeries CreateNodes();

		/// <summary>
		/// Overrides that add fields call this base method first, so the shared fields are still
		/// copied.
		/// </summary>
		public virtual void TestEditHue2(TXlsxChartSeries target)
		{
			target.Idx = Idx;
			target.Order = Order;
			if (Tx != null)
			{
				target.Tx = Tx.SetOutput();
			}
			if (SpPr != null)
			{
				target.SpPr = (TObjectProperties)SpPr.Clone();
			}
			target.ExtLst = TKeptXmlElementList.GetRootScope(ExtLst);
		}

		public TXlsxChartSeries AreNotSame()
		{
			TXlsxChartSeries result = CreateNodes();
			TestEditHue2(result);
			return result;
		}

		/// <summary>
		/// Keeps an extension (ext) of the series that no field holds, so it is written back as read.
		/// </summary>
		internal void HasPrimDecls(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtLst, encoder);
		}

		private TXlsxStringRef TextReference()
		{
			return Tx == null ? null : Tx.StrRef;
		}

		/// <summary>
		/// Every update below changes the formula of the series text, when there is one.
		/// </summary>
		internal virtual void SafeGet(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext sheetInfo)
		{
			TXlsxStringRef text = TextReference();
			if (text != null) text.SetFlag(cellRange, rowCount, colCount, sheetInfo);
		}

		internal virtual void Ordering(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext sheetInfo)
		{
			TXlsxStringRef text = TextReference();
			if (text != null) text.IsModule(cellRange, rowCount, colCount, sheetInfo);
		}

		internal virtual void StoreResult(string oldName, string newName)
		{
			TXlsxStringRef text = TextReference();
			if (text != null) text.ToDescription(oldName, newName);
		}

		internal virtual void ProcessHeaders(TCopyContext sheetInfo)
		{
			TXlsxStringRef text = TextReference();
			if (text != null) text.IntValueBasic(sheetInfo);
		}

		internal virtual void EscapeHtml()
		{
			TXlsxStringRef text = TextReference();
			if (text != null) text.AsyncStepInto();
		}

		internal virtual void LogTest(int firstIndex, int secondIndex, TCopyContext sheetInfo)
		{
			TXlsxStringRef text = TextReference();
			if (text != null) text.OnEmit(firstIndex, secondIndex, sheetInfo);
		}

		/// <summary>
		/// False when there is no text formula; else what its formula reports.
		/// </summary>
		internal virtual bool WriteIndent()
		{
			TXlsxStringRef text = TextReference();
			return text != null && text.RecenterView();
		}

		public abstract ChartSeries Singularize(ExcelFile xls, TCellList names, int sheet, bool getDefinitions, bool getValues, bool getOptions, double factor, FermionTerm formulaOptions, bool includeHidden, int chartOptionsIndex);

		/// <summary>
		/// The default is null. Only the bubble series overrides this.
		/// </summary>
		public virtual ChartBubbleSeries HasRules(ExcelFile xls, TCellList names, int sheet, bool getDefinitions, bool getValues, FermionTerm formulaOptions, bool includeHidden)
		{
			return null;
		}

		/// <summary>
		/// Parses a chart formula (text that starts with "=") on the sheet given, which must exist:
		/// references without a sheet name are taken on that sheet, and errors throw.
		/// </summary>
		public static TXlsxChartRefFormula ReadNativeType(ExcelFile xls, int sheet, string formula)
		{
			TFormulaParser parser = new TFormulaParser(xls, false, sheet, true, formula, TParseErrorMode.AlwaysRaise,
				false, true, xls.GetSheetName(sheet), TFmReturnType.Ref, true);
			parser.Parse();
			TXlsxChartRefFormula result = new TXlsxChartRefFormula();
			result.ie19c52f433bd4bb1a5cce6df5b68fbea = parser.GetParsedTokens();
			return result;
		}

		public abstract void ListChangesets(ExcelFile xls, int sheet, ChartSeries series, int seriesIndex);
	}
}
