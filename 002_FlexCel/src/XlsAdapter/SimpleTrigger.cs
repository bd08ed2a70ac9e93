/*
 * Keeps a series' error bars and trendline and converts the error bars both ways between the
 * stored TXlsxErrorBars form and TChartErrorBars. GetConstructor writes the stored bars out to a
 * ChartSeries. ReadUInt16 rebuilds the stored array from a first and a second TChartErrorBars
 * through DeepEquals. Private switch helpers map the bar-type, value-type and direction enums in
 * each direction. The remaining overrides each call the base first, then pass the same arguments
 * to every non-null error bar and to the object nested two levels inside the trendline.
 */
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.Core;
using System.Runtime.InteropServices;



namespace FlexCel.XlsAdapter
{
    internal abstract class SimpleTrigger : OpenIdButton
    {
        #region Variables
        /// <summary>
        /// Holds null, or one or two entries after ReadUInt16; entries may be null and are skipped
        /// by most loops.
        /// </summary>
        internal TXlsxErrorBars[] ErrorBars;
        internal TXlsxTrendline Extension;
        /// <summary>The trendline (Extension), under the names XlsxChart sets and reads it by.</summary>
        internal ref TXlsxTrendline Report => ref Extension;
        internal ref TXlsxTrendline Trendline => ref Extension;
        /// <summary>The trendline and the error bars under the names the chart reader and writer use.</summary>
        internal ref TXlsxTrendline n95f01bb424e44a37a8c3773852ae5afa => ref Extension;
        internal ref TXlsxErrorBars[] uc1491e8c2d3b4de4afb795469780a63b => ref ErrorBars;
        #endregion

        #region Methods

        /// <summary>
        /// The copy gets an array of the same length: null entries stay null and the rest are
        /// copied one by one through OutputJson3. The trendline is copied through FromHexChar only
        /// when present.
        /// </summary>
        public override void TestEditHue2(TXlsxChartSeries target)
        {
            base.TestEditHue2(target);
            SimpleTrigger dest = ((SimpleTrigger)target);
            if (ErrorBars != null)
            {
                dest.ErrorBars = new TXlsxErrorBars[ErrorBars.Length];
                for (int i = 0; i < ErrorBars.Length; ++i)
                {
                    if (ErrorBars[i] != null)
                        dest.ErrorBars[i] = ErrorBars[i].OutputJson3();
                }
            }
            if (Extension != null)
            {
                dest.Extension = Extension.FromHexChar();
            }
        }


        /// <summary>
        /// Each stored bar sets either HorizontalErrorBars or VerticalErrorBars on the series. If
        /// two bars have the same direction, the later one replaces the earlier one.
        /// </summary>
        protected override void GetConstructor(ChartSeries series, ExcelFile xls, int sheet, TCellList context, FermionTerm options)
        {
            base.GetConstructor(series, xls, sheet, context, options);
            if (ErrorBars == null || ErrorBars.Length == 0)
                return;

            foreach (TXlsxErrorBars errorBar in ErrorBars)
            {
                if (errorBar != null)
                {
                    // Line options are built only when the stored bar has a ShapeBorder. The
                    // series receives a Clone of that border, not the stored object itself.
                    ChartLineOptions lineOptions = (errorBar.z10bcb9ca488f45abad0c9329dbc34226 == null || errorBar.z10bcb9ca488f45abad0c9329dbc34226.ShapeBorder == null) ? null : new ChartLineOptions(errorBar.z10bcb9ca488f45abad0c9329dbc34226.ShapeBorder.Clone());

                    // Only the direction value GetBody gives to Horizontal counts as horizontal;
                    // every other value goes to the vertical bars.
                    if (errorBar.f6cf0a48c5b29445899e4cce6c64997c5 == TXlsxErrorBarDirection.u0b7170a066774951a317db6837ae8c2b)
                    {
                        // The ide826054de954852b82ce2e33e4c231a flag is negated here because
                        // DeepEquals stores it as !IsTShaped. The plus and minus values each pass
                        // through WriteObject for the definition and ExecuteNext for the values.
                        series.HorizontalErrorBars = new TChartErrorBars(
                            TChartErrorBarDirection.Horizontal, DecompileType(errorBar.ebc463c32c01d46849a89d8ffa6e62f90), LoadInputFile(errorBar.tcc97e6828a6c4f27bcf1c9309226c310),
                            !errorBar.ide826054de954852b82ce2e33e4c231a, errorBar.v2f725b0d20754cb3b3fdd73d9b79a4b0, lineOptions,
                            WriteObject(errorBar.ne65ca3a19c704124aa7184abbc836b19, context, options), ExecuteNext(errorBar.ne65ca3a19c704124aa7184abbc836b19, xls, sheet),
                            WriteObject(errorBar.x06c5663d269545f0aa28eb784b8d6cc7, context, options), ExecuteNext(errorBar.x06c5663d269545f0aa28eb784b8d6cc7, xls, sheet));
                    }
                    else
                    {
                        series.VerticalErrorBars = new TChartErrorBars(
                            TChartErrorBarDirection.Vertical, DecompileType(errorBar.ebc463c32c01d46849a89d8ffa6e62f90), LoadInputFile(errorBar.tcc97e6828a6c4f27bcf1c9309226c310),
                            !errorBar.ide826054de954852b82ce2e33e4c231a, errorBar.v2f725b0d20754cb3b3fdd73d9b79a4b0, lineOptions,
                            WriteObject(errorBar.ne65ca3a19c704124aa7184abbc836b19, context, options), ExecuteNext(errorBar.ne65ca3a19c704124aa7184abbc836b19, xls, sheet),
                            WriteObject(errorBar.x06c5663d269545f0aa28eb784b8d6cc7, context, options), ExecuteNext(errorBar.x06c5663d269545f0aa28eb784b8d6cc7, xls, sheet));
                    }
                }

            }
        }

        /// <summary>
        /// Existing bars are always dropped, so two null arguments leave ErrorBars null.
        /// </summary>
        protected override void ReadUInt16(ExcelFile xls, int sheet, TChartErrorBars firstBars, TChartErrorBars secondBars)
        {

            base.ReadUInt16(xls, sheet, firstBars, secondBars);
            ErrorBars = null;
            int num;
            // num counts the non-null arguments. For example, first null and second set gives num
            // 1, and the second bar lands at index 0.
            if (firstBars == null)
            {
                if (secondBars == null) return;
                num = 1;
            }
            else
            {
                if (secondBars != null)
                    num = 2;
                else
                    num = 1;
            }

            ErrorBars = new TXlsxErrorBars[num];
            int index = 0;
            if (firstBars != null)
            {
                ErrorBars[index] = DeepEquals(xls, sheet, firstBars);
                index++;
            }
            if (secondBars != null)
            {
                ErrorBars[index] = DeepEquals(xls, sheet, secondBars);
                index++;
            }

        }

        /// <summary>
        /// Turns one TChartErrorBars into its stored form, mapping each enum through the helpers
        /// below.
        /// </summary>
        private TXlsxErrorBars DeepEquals(ExcelFile xls, int sheet, TChartErrorBars bars)
        {
            TXlsxErrorBars result = new TXlsxErrorBars();
            result.f6cf0a48c5b29445899e4cce6c64997c5 = GetBody(bars.Direction);
            result.ebc463c32c01d46849a89d8ffa6e62f90 = RemoveField(bars.BarType);
            result.tcc97e6828a6c4f27bcf1c9309226c310 = ToGuid(bars.ErrorType);
            // Stored inverted; GetConstructor negates it again when reading back.
            result.ide826054de954852b82ce2e33e4c231a = !bars.IsTShaped;
            result.v2f725b0d20754cb3b3fdd73d9b79a4b0 = bars.NumValue;
            // The line settings are stored only when both LineOptions and its Line are non-null.
            if (bars.LineOptions != null && bars.LineOptions.Line != null)
            {
                OnConnection(ref result.z10bcb9ca488f45abad0c9329dbc34226);
                result.z10bcb9ca488f45abad0c9329dbc34226.ShapeBorder = bars.LineOptions.Line.Clone();
            }
            result.ne65ca3a19c704124aa7184abbc836b19 = TryGetOneEntry(xls, sheet, bars.CustomDefPlus, bars.CustomValuesPlus);
            result.x06c5663d269545f0aa28eb784b8d6cc7 = TryGetOneEntry(xls, sheet, bars.CustomDefMinus, bars.CustomValuesMinus);

            return result;
        }

        /// <summary>
        /// Gives null only when the definition is null or empty and the values are also null. An
        /// empty definition with values still goes to AddHorzJoin.
        /// </summary>
        private WrappingReader TryGetOneEntry(ExcelFile xls, int sheet, string definition, object[] values)
        {
            if (string.IsNullOrEmpty(definition) && values == null)
                return null;

            return AddHorzJoin(xls, sheet,
                definition, values, null);

        }

        /// <summary>
        /// Custom, None and any unknown type all map to the same stored value. LoadInputFile maps
        /// that value to Custom, so None comes back as Custom.
        /// </summary>
        private TXlsxErrorValueType ToGuid(TChartErrorBarErrorType errorType)
        {
            return errorType switch
            {
                TChartErrorBarErrorType.Percentage => TXlsxErrorValueType.f6fffcf39b98d4612937ff1e7a8c5fdf2,
                TChartErrorBarErrorType.FixedValue => TXlsxErrorValueType.i7aa645272a874d68a028b3053919ee1b,
                TChartErrorBarErrorType.StdDev => TXlsxErrorValueType.u2fbe5f477ae1424e957180dc78493eae,
                TChartErrorBarErrorType.Custom => TXlsxErrorValueType.o63a42e5835de4bdf982c361826802833, 
                TChartErrorBarErrorType.StdErr => TXlsxErrorValueType.eb2392dc109914134876af8c297458bcc,
                TChartErrorBarErrorType.None => TXlsxErrorValueType.o63a42e5835de4bdf982c361826802833,

                _ => TXlsxErrorValueType.o63a42e5835de4bdf982c361826802833,
            };
        }

        private TXlsxErrorBarType RemoveField(TChartErrorBarBarType barType)
        {
            return barType switch
            {
                TChartErrorBarBarType.None => TXlsxErrorBarType.v1af8144aebb84fd1babcdf84a9488649,
                TChartErrorBarBarType.Both => TXlsxErrorBarType.v1af8144aebb84fd1babcdf84a9488649,
                TChartErrorBarBarType.Plus => TXlsxErrorBarType.qd94c0f2cae824eb1926021437bacbdda,
                TChartErrorBarBarType.Minus => TXlsxErrorBarType.f6260410e9bc844789b9444c357ef6691, _ => TXlsxErrorBarType.v1af8144aebb84fd1babcdf84a9488649,
            };
        }

        /// <summary>
        /// Any direction other than Horizontal becomes the second stored value, which
        /// GetConstructor treats as vertical.
        /// </summary>
        private TXlsxErrorBarDirection GetBody(TChartErrorBarDirection direction)
        {
            if (direction == TChartErrorBarDirection.Horizontal)
                return TXlsxErrorBarDirection.u0b7170a066774951a317db6837ae8c2b;
            else
                return TXlsxErrorBarDirection.b8f5f2b0426a945a78c8f7758661ce064;
        }

        /// <summary>
        /// Gives null when there is no source or its inner lac8939332644404c952d629907ba7d68 part
        /// is missing. Otherwise it converts that part's i4b374617dd714d5a92368b5fb777c1da through
        /// PseudoClass.
        /// </summary>
        private string WriteObject(WrappingReader source, TCellList context, FermionTerm options)
        {
            if (source == null || source.lac8939332644404c952d629907ba7d68 == null)
                return null;

            return PseudoClass(source.lac8939332644404c952d629907ba7d68.i4b374617dd714d5a92368b5fb777c1da, context, options);
        }

        /// <summary>
        /// Only the returned values are used; the texts and flag outputs are dropped, and
        /// nonGeneral starts false.
        /// </summary>
        private object[] ExecuteNext(WrappingReader source, ExcelFile xls, int sheet)
        {
            if (source == null)
                return null;

            string[] texts;
            bool flag;
            bool nonGeneral = false;

            return ParseNumber(source, xls, sheet, false, out texts, ref nonGeneral, true, out flag);
        }

        /// <summary>
        /// Stored values outside the three known ones come back as None.
        /// </summary>
        private TChartErrorBarBarType DecompileType(TXlsxErrorBarType barType)
        {
            return barType switch
            {
                TXlsxErrorBarType.v1af8144aebb84fd1babcdf84a9488649 => TChartErrorBarBarType.Both,
                TXlsxErrorBarType.f6260410e9bc844789b9444c357ef6691 => TChartErrorBarBarType.Minus,
                TXlsxErrorBarType.qd94c0f2cae824eb1926021437bacbdda => TChartErrorBarBarType.Plus, _ => TChartErrorBarBarType.None,
            };
        }

        /// <summary>
        /// Unknown stored values come back as None.
        /// </summary>
        private TChartErrorBarErrorType LoadInputFile(TXlsxErrorValueType errorType)
        {
            return errorType switch
            {
                TXlsxErrorValueType.o63a42e5835de4bdf982c361826802833 => TChartErrorBarErrorType.Custom,
                TXlsxErrorValueType.i7aa645272a874d68a028b3053919ee1b => TChartErrorBarErrorType.FixedValue,
                TXlsxErrorValueType.f6fffcf39b98d4612937ff1e7a8c5fdf2 => TChartErrorBarErrorType.Percentage,
                TXlsxErrorValueType.u2fbe5f477ae1424e957180dc78493eae => TChartErrorBarErrorType.StdDev,
                TXlsxErrorValueType.eb2392dc109914134876af8c297458bcc => TChartErrorBarErrorType.StdErr, _ => TChartErrorBarErrorType.None,
            };
        }

        /// <summary>
        /// The trendline part is reached only when both Extension and its
        /// fa92889342a1042518100fb1ef164ff04 member are non-null. The same guard is repeated in the
        /// overrides below.
        /// </summary>
        internal override void SafeGet(TXlsCellRange range, int rowCount, int colCount, TCopyContext sheetInfo)
        {
            base.SafeGet(range, rowCount, colCount, sheetInfo);
            if (ErrorBars != null)
            {
                foreach (TXlsxErrorBars errorBar in ErrorBars)
                {
                    if (errorBar != null)
                        errorBar.CsvHeaderTest(range, rowCount, colCount, sheetInfo);
                }
            }
            if (Extension != null && Extension.fa92889342a1042518100fb1ef164ff04 != null)
            {
                if (Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea != null)
                    Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea.MergeInto(range, rowCount, colCount, sheetInfo);
            }
        }

        internal override void Ordering(TXlsCellRange range, int rowCount, int colCount, TCopyContext sheetInfo)
        {
            base.Ordering(range, rowCount, colCount, sheetInfo);
            if (ErrorBars != null)
            {
                foreach (TXlsxErrorBars errorBar in ErrorBars)
                {
                    if (errorBar != null)
                        errorBar.LogCustomEvent(range, rowCount, colCount, sheetInfo);
                }
            }
            if (Extension != null && Extension.fa92889342a1042518100fb1ef164ff04 != null)
            {
                if (Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea != null)
                    Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea.IsKeyDown(range, rowCount, colCount, sheetInfo);
            }
        }

        /// <summary>
        /// Gives each error bar and the trendline part the same old and new name pair after the
        /// base has handled it.
        /// </summary>
        internal override void StoreResult(string oldName, string newName)
        {
            base.StoreResult(oldName, newName);
            if (ErrorBars != null)
            {
                foreach (TXlsxErrorBars errorBar in ErrorBars)
                {
                    if (errorBar != null)
                        errorBar.MoveTo(oldName, newName);
                }
            }
            if (Extension != null && Extension.fa92889342a1042518100fb1ef164ff04 != null)
            {
                if (Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea != null)
                    Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea.BitXor(oldName, newName);
            }
        }

        /// <summary>
        /// Forwards the copy context alone, with no range, to the error bars and the trendline
        /// part.
        /// </summary>
        internal override void ProcessHeaders(TCopyContext sheetInfo)
        {
            base.ProcessHeaders(sheetInfo);
            if (ErrorBars != null)
            {
                foreach (TXlsxErrorBars errorBar in ErrorBars)
                {
                    if (errorBar != null)
                        errorBar.IListIndexOf(sheetInfo);
                }
            }
            if (Extension != null && Extension.fa92889342a1042518100fb1ef164ff04 != null)
            {
                if (Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea != null)
                    Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea.SetAnchor(sheetInfo);
            }
        }

        /// <summary>
        /// Takes no arguments and forwards the call to each error bar and the trendline part.
        /// </summary>
        internal override void EscapeHtml()
        {
            base.EscapeHtml();
            if (ErrorBars != null)
            {
                foreach (TXlsxErrorBars errorBar in ErrorBars)
                {
                    if (errorBar != null)
                        errorBar.CreateOutRec();
                }
            }
            if (Extension != null && Extension.fa92889342a1042518100fb1ef164ff04 != null)
            {
                if (Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea != null)
                    Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea.IsCorrupt();
            }
        }

        /// <summary>
        /// Forwards the from and to indexes with the copy context, in the same order as the base
        /// call.
        /// </summary>
        internal override void LogTest(int fromIndex, int toIndex, TCopyContext sheetInfo)
        {
            base.LogTest(fromIndex, toIndex, sheetInfo);
            if (ErrorBars != null)
            {
                foreach (TXlsxErrorBars errorBar in ErrorBars)
                {
                    if (errorBar != null)
                        errorBar.RemoveRule(fromIndex, toIndex, sheetInfo);
                }
            }
            if (Extension != null && Extension.fa92889342a1042518100fb1ef164ff04 != null)
            {
                if (Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea != null)
                    Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea.WriteAttribute(fromIndex, toIndex, sheetInfo);
            }
        }

        /// <summary>
        /// The base is checked first and the search stops at the first part that reports true. The
        /// answer is false only when the base, every error bar and the trendline part all report
        /// false.
        /// </summary>
        internal override bool WriteIndent()
        {
            if (base.WriteIndent()) return true;
            if (ErrorBars != null)
            {
                foreach (TXlsxErrorBars errorBar in ErrorBars)
                {
                    if (errorBar.GetModuleList())
                        return true;
                }
            }
            if (Extension != null && Extension.fa92889342a1042518100fb1ef164ff04 != null)
            {
                if (Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea != null)
                {
                    if (Extension.fa92889342a1042518100fb1ef164ff04.vd121b99d25814211b0ee0ee9c74e1dea.StatusMessage7())
                        return true;
                }
            }
            return false;
        }
        #endregion
    }
}
