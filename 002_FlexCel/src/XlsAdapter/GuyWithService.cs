/*
 * Builds and reads the record tree for one chart series. RunItemFunc creates a new series record
 * whose ColumnDecProp1 list holds title, data and category definitions, tagged 0, 1 and 2, plus
 * marker records. It also puts a 0x1006 record with the series index and number in CultureNames.
 * GetDefault walks ColumnDecProp1 to rebuild a ChartSeries, using CreateFolder for each 0x1006
 * options record and ApplySubSeries for error bars taken from child records. StartListener writes
 * a ChartSeries back into an existing record. Child records gathered through ProcessOrder are kept
 * in SubSeries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.IO;

namespace FlexCel.XlsAdapter
{
	internal class GuyWithService: EnumSpec
	{
		/// <summary>
		/// Child series records appended by ProcessOrder. ApplySubSeries reads them as error-bar
		/// sources, and ClampToByte forwards its call to each of them.
		/// </summary>
		List<GuyWithService> SubSeries;

		internal GuyWithService(int Id, byte[] Data, ValueConverter Converter): base(Id, Data, Converter)
		{
			SubSeries = new List<GuyWithService>();
		}

		internal static GuyWithService RunItemFunc(ExcelFile Xls, ChartSeries Series, int SheetIndex, AbortException Context, bool Flag, DockedPane Extra)
		{
			// The 12-byte buffer backs the five int properties below, which live at byte offsets
			// 0, 2, 4, 6 and 8.
			GuyWithService Result = new GuyWithService(0x1003, new byte[12], null);

			// As in StartListener, AddLeft runs before ColumnDecProp1 is used, so the records
			// appended below have a list to go into.
			Result.AddLeft(new FlexCel.Core.DtoBase(Context));
			Result.ColumnDecProp1.LogOutResponse(new AccountStrings(0x1033, NamingRule.EndRenewLease<byte>(), null));

			// The second argument tags each definition: 0 title, 1 data, 2 categories. GetDefault
			// and StartListener switch on this same tag through Postfixes.
			Result.ColumnDecProp1.LogOutResponse(BsonUndefined.SetNavigator(Xls, 0, Series.TitleDefinition, Context, 0, true));
			BsonUndefined DataDef = BsonUndefined.SetNavigator(Xls, 1, Series.DataDefinition, Context, 0, true);
			Result.ColumnDecProp1.LogOutResponse(DataDef);
			BsonUndefined CatDef = BsonUndefined.SetNavigator(Xls, 2, Series.CategoriesDefinition, Context, 0, true);
			Result.ColumnDecProp1.LogOutResponse(CatDef);


			// The 8-byte payload of the 0x1006 record starts with 0xFF, 0xFF, then holds
			// SeriesIndex at offset 2 and SeriesNumber at offset 4.
			byte[] B = new byte[8];
			B[0] = (byte)0xFF;
			B[1] = (byte)0xFF;
			AXmlContainer.SimpleFieldGet(B, 2, Series.SeriesIndex);
			AXmlContainer.SimpleFieldGet(B, 4, Series.SeriesNumber);

			// These two records go into CultureNames, not ColumnDecProp1. The GetJoinClauses calls
			// below are given this list.
			Result.CultureNames.LogOutResponse(new ImageActions(0x1006, B, null));
			Result.CultureNames.LogOutResponse(new AccountStrings(0x1033, NamingRule.EndRenewLease<byte>(), null));

			Result.ColumnDecProp1.LogOutResponse(new UsersSample(0x1034, NamingRule.EndRenewLease<byte>(), null));


			// The 0x1045 record is written only for values strictly between 0 and 0xFFFF, stored
			// as a 2-byte ushort. For example, 0 or 70000 adds no record.
			if (Series.ChartOptionsIndex > 0 && Series.ChartOptionsIndex < 0xFFFF)
			{
				Result.ColumnDecProp1.LogOutResponse(new EnumSpec(0x1045, BitConverter.GetBytes ((ushort)Series.ChartOptionsIndex), null));
			}

			Result.ColumnDecProp1.LogOutResponse(new UsersSample(0x1034, NamingRule.EndRenewLease<byte>(), null));

			string[] NumberFormatsCats;
			object[] Cats = CatDef.GetJoinClauses(CatDef.FreeShipping, Xls, SheetIndex, Result.CultureNames, false, out NumberFormatsCats, Flag);
			object[] Data = DataDef.GetJoinClauses(DataDef.FreeShipping, Xls, SheetIndex, Result.CultureNames, false, out NumberFormatsCats, Flag);

			// NumericCats is true only when Cats is non-null and every item is a double. {1.0,
			// 2.0} gives 1 below; {1.0, "a"} or null gives 3; an empty array gives 1.
			bool NumericCats = (Cats != null);
			if (Cats != null)
			{
				foreach (object C in Cats)
				{
					if (!(C is double))
					{
						NumericCats = false;
						break;
					}
				}
			}
			
			
			// NavigateUri and AuthorName hold the category and value counts, or 0 when a read
			// returned null.
			Result.Political = NumericCats ? 1 : 3;
			Result.ValueToCompare = 1;
			Result.NavigateUri = Cats == null ? 0 : Cats.Length;
			Result.AuthorName = Data == null ? 0 : Data.Length;
			Result.Unread = 1;

			return Result;
		}


		/// <summary>
		/// Each property reads or writes the int at its byte offset in the record data through
		/// MultipleDots and RemoveFolder.
		/// </summary>
		internal int Political
		{
			get
			{
				return MultipleDots(0);
			}
			set
			{
				RemoveFolder(0, value);
			}
		}

		internal int ValueToCompare
		{
			get
			{
				return MultipleDots(2);
			}
			set
			{
				RemoveFolder(2, value);
			}
		}

		internal int NavigateUri
		{
			get
			{
				return MultipleDots(4);
			}
			set
			{
				RemoveFolder(4, value);
			}
		}

		internal int AuthorName
		{
			get
			{
				return MultipleDots(6);
			}
			set
			{
				RemoveFolder(6, value);
			}
		}

		internal int Unread
		{
			get
			{
				return MultipleDots(8);
			}
			set
			{
				RemoveFolder(8, value);
			}
		}

		/// <summary>
		/// Finds the TagsSample entry in PlotRecords and builds the plot area from the OrderItem
		/// right after it. Flag is passed on inverted.
		/// </summary>
		internal static TChartPlotArea GetTables(ExcelFile Xls, StorageMessage PlotRecords, TChartPlotAreaPosition Position, bool Flag)
		{
			int idx = PlotRecords.TestOneMinute<TagsSample>();
			// The found entry needs a successor. With NameList 5, an idx of 4 returns null, as
			// does a missing entry (idx -1).
			if (idx < 0 || idx >= PlotRecords.CultureNames.NameList - 1) return null;
			OrderItem Horz = PlotRecords.CultureNames[idx + 1] as OrderItem;
			if (Horz == null) return null;

			return new TChartPlotArea(Horz.GetCorrectPath(Xls, false), Position, !Flag);
		}

		/// <summary>
		/// Turns the child records of one 0x1006 record into ChartSeriesOptions, switching on each
		/// child's Localizer. Order matters: later records overwrite earlier ones, 0x08A4 and
		/// 0x089E read marker and fill options set before them, and 0x1009 uses the BitmapFill left
		/// by an earlier 0x1066.
		/// </summary>
		internal static ChartSeriesOptions CreateFolder(ExcelFile Xls, ImageActions SeriesRecord)
		{
			// A null record gives null. A record with no children gives options holding only
			// HasWidget.
			if (SeriesRecord == null) return null;
			ChartSeriesOptions Result = new ChartSeriesOptions(SeriesRecord.HasWidget, null, null, null, null, null, false);
			if (SeriesRecord.CultureNames == null) return Result;

			RedFixture BitmapFill = null;
			for (int i = 0; i < SeriesRecord.CultureNames.NameList; i++)
			{
				object r = SeriesRecord.CultureNames[i];
				ActionJackson ro = r as ActionJackson;
				if (ro == null) continue;

				switch (ro.Localizer)
				{
					case 0x1007:
						KeywordEntry CF = (KeywordEntry)r;
						Result.LineOptions = CF.AsByteArray();
						break;

					case 0x100A:
						Invoice F = (Invoice)r;
						// Bit 0 of IsThreadSafe feeds the third argument and bit 1 the fourth. For
						// example, 3 sets both and 2 sets only the fourth.
						Result.FillOptions = new ChartSeriesFillOptions(MimeTypes.GetEmptyString(F.CanAccept), F.SourcePath, (F.IsThreadSafe & 1) != 0, (F.IsThreadSafe & 2) != 0);
						break;


					case 0x08A4:
						ThreadSafeList Sp = (ThreadSafeList)r;
						// Only the NoContent variant replaces line and fill. It keeps
						// InvertNegativeValues from the earlier fill, and blip fills are not
						// applied here.
						if (Sp.SymbolEqual(Xls) == OverlayBlendOp.NoContent)
						{
							bool AutomaticColors = false;
							bool InvertNeg = false;
							if (Result.FillOptions != null)
							{
								InvertNeg = Result.FillOptions.InvertNegativeValues;
								AutomaticColors = Sp.TestNotEmpty(Xls);
								Result.FillOptions.AutomaticColors = AutomaticColors;
							}

							bool SmoothLine = Sp.MouseUp(Xls);
							TLineStyle BorderColor = Sp.ParseAstType(Xls);
							if (BorderColor != null)
							{
								Result.LineOptions = new ChartSeriesLineOptions(new TShapeLine(!(BorderColor.Fill is TNoFill), BorderColor), SmoothLine);
							}
							else
							{
								// With no border style, a visible line with a null style and
								// smoothing on is used.
								Result.LineOptions = new ChartSeriesLineOptions(new TShapeLine(true, (TLineStyle)null), true);
							}
							TFillStyle FS = Sp.NormalCurve(Xls);
							if (FS != null && !(FS is TBlipFill))
							{
								Result.FillOptions = new ChartSeriesFillOptions(new TShapeFill(!(FS is TNoFill), FS), (TShapeFill)null, AutomaticColors, InvertNeg);
							}
						}

						// The UrlGenerator variant only updates marker options created by an
						// earlier 0x1009. If it comes first, it is ignored.
						if (Sp.SymbolEqual(Xls) == OverlayBlendOp.UrlGenerator && Result.MarkerOptions != null)
						{
							Result.MarkerOptions.AutomaticLineColors = Sp.MouseUp(Xls);
							Result.MarkerOptions.AutomaticFillColors = Sp.TestNotEmpty(Xls);
							Sp.GetPosts(Result.MarkerOptions, Xls);
						}
						// XlsxMode is set for every 0x08A4 record, whichever branch ran.
						Result.XlsxMode = true;
						break;

					case 0x100B:
						TabTextElement LM = (TabTextElement)r;
						Result.PieOptions = new ChartSeriesPieOptions(LM.HasRows);
						break;

					case 0x1009:
						GuidUtil Ah = (GuidUtil)r;
						TFillStyle MarkerFill;
						// TimeFormatDay flags: 0x10 means no fill, 0x20 means an invisible line,
						// and 0x01 feeds three boolean arguments. For example, 0x30 gives no fill
						// and no line.
						if ((Ah.TimeFormatDay & 0x10) != 0) 
						{
							MarkerFill = new TNoFill();
						}
						else
						{
							MarkerFill = new TSolidFill((TDrawingColor)MimeTypes.GetEmptyString(Ah.SelectKeyword));
						}

						ChartLineOptions MarkerLine = (Ah.TimeFormatDay & 0x20) == 0 ? Ah.PushWrapped() : new ChartLineOptions(new TShapeLine(false, (TLineStyle)null));
						Result.MarkerOptions = new ChartSeriesMarkerOptions(MarkerLine, MarkerFill, (TChartMarkerType)Ah.Decimal2, 
							(Ah.TimeFormatDay & 0x01) != 0, (Ah.TimeFormatDay & 0x01) != 0 , Ah.DefaultStatus, new TUISize(0,0), (Ah.TimeFormatDay & 0x01) != 0);

						// An image marker is only built when a 0x1066 record earlier in the list
						// set BitmapFill.
						if (BitmapFill == null) break;
						TShapeProperties Props = new TShapeProperties();

						Props.ShapeOptions = BitmapFill.InstallService();
						if (Props.ShapeOptions == null) break;

						TUIImageAttributes ia = null;
						// The finally disposes the image attributes even if HidePreview or the
						// blip construction throws. The stream is disposed by the using.
						try
						{
							double ImageWidth, ImageHeight;
							using (MemoryStream ms = Props.HidePreview(Xls, TFillType.Picture, false, out ia, out ImageWidth, out ImageHeight))
							{
								if (ms != null)
								{
									Result.MarkerOptions.Fill = new TBlipFill(0, true,  new TBlip(TBlipCompression.None,  ms.ToArray(), (string)null, "", BitmapFill.MixinWithArgs(), BitmapFill.ParentHost.ObjectStart, BitmapFill.ParentHost.SavedIdx, BitmapFill.ParentHost.CloudAnonAsync), null, null);
									Result.MarkerOptions.MarkerImageSize = new TUISize(ImageWidth, ImageHeight);
									Result.MarkerOptions.AutomaticFillColors = false;
									// The marker type becomes Image only when the fillType option
									// equals 3. Otherwise the blip fill is kept with the type from
									// Decimal2.
									if (Props.ShapeOptions.ParseOneGate(TShapeOption.fillType, 0) == 3)
									{
										Result.MarkerOptions.MarkerType = TChartMarkerType.Image;
									}
								}
							}
						}
						finally
						{
							if (ia != null) ia.Dispose();
						}
						break;

					case 0x105D:
						SpinFunction Mg = (SpinFunction)r;
						// Bits 0, 1 and 2 of LockObject map to the three booleans in order.
						Result.MiscOptions = new ChartSeriesMiscOptions((Mg.LockObject & 0x1) != 0, (Mg.LockObject & 0x2) != 0, (Mg.LockObject & 0x4) != 0);
						break;

					case 0x1066:
						AdalConfig cp = r as AdalConfig;
						if (cp == null) break;
						// MakeUop takes i by ref, so it can move the loop past the records it
						// consumes, and the loop continues after them.
						BitmapFill = cp.MakeUop(SeriesRecord.CultureNames, ref i, null);
						TShapeFill PerPointFill = BitmapFill.Replace3(Xls, true, true);
						Result.FillOptions = new ChartSeriesFillOptions(PerPointFill, (TShapeFill)null, false, false);
						break;

					case 0x089E:
						ActionHandlers ap = (ActionHandlers)r;
						if (Result.MarkerOptions != null)
						{
							Result.MarkerOptions.MarkerType = ap.IntersectEdges(Result.MarkerOptions.MarkerType);
						}
						break;

					default: break;
				}
			}

			return Result;
		}

		/// <summary>
		/// Rebuilds a ChartSeries from ColumnDecProp1. GetDefinitions, GetValues and GetOptions
		/// pick which parts are filled, and SubSeries error bars are merged in last.
		/// </summary>
		internal ChartSeries GetDefault(ExcelFile Xls, ByteEnum Names, int SheetIndex, bool GetDefinitions, bool GetValues, bool GetOptions, double Factor, UnknownOption FmlaOptions, bool Flag)
		{
			ChartSeries Result = new ChartSeries();
			if (ColumnDecProp1 == null) return Result;

			// IsConsecutive is shared by ref across the CreateArray calls, so the data record can
			// change it before the categories record reads it.
			bool IsConsecutive = true;

			for (int i = 0; i < ColumnDecProp1.NameList; i++)
			{
				object r = ColumnDecProp1[i];
				MimeTypes ro = r as MimeTypes;
				if (ro == null) continue;

				switch (ro.Localizer)
				{
					case 0x1051:
						BsonUndefined df = r as BsonUndefined;
						if (df == null) break;

						switch (df.Postfixes)
						{
							case 0:
								if (GetDefinitions) Result.TitleDefinition = df.Error1599(Names, FmlaOptions);
								if (!GetValues) break;

								string[] TitleNumberFormat;
								object[] Values = df.GetJoinClauses(df.FreeShipping, Xls, SheetIndex, ColumnDecProp1, true, out TitleNumberFormat, Flag);
								if (Values == null || Values.Length == 0) break;

								// Title values are joined with single spaces. Each value uses the
								// format at its index, or an empty format when formats are missing
								// or fewer. For example, with 3 values and 2 formats the third
								// uses string.Empty.
								StringBuilder sb = new StringBuilder();
								for(int j = 0; j < Values.Length; j++)
								{
									if (j > 0) sb.Append(" ");
									string Format = TitleNumberFormat == null || j >= TitleNumberFormat.Length ? string.Empty : TitleNumberFormat[j];
									TUIColor fc = TUIColor.Empty;
									
									sb.Append((string)TFlxNumberFormat.CheckCharacter(Values[j], Format, ref fc, Xls, false));
								}

								Result.TitleValue = sb.ToString();
								break;

							case 1:
								if (GetDefinitions) Result.DataDefinition = df.Error1599(Names, FmlaOptions);
								if (!GetValues) break;
								bool GuessHorizontalValues;
								string[] DataNumberFormats;
									Result.DataValues = (object[])df.CreateArray(df.FreeShipping, Xls, SheetIndex, ColumnDecProp1, true, out DataNumberFormats, false, ref IsConsecutive, Flag, out GuessHorizontalValues, false);
								Result.DataFormats = DataNumberFormats;
								Result.DataValuesHidden = GuessHorizontalValues;
								break;

							case 2:
								if (GetDefinitions) Result.CategoriesDefinition = df.Error1599(Names, FmlaOptions);
								if (!GetValues) break;

								string[] NumberFormats;
								bool CategoriesHidden;
								// Categories are read twice. First comes the flat list; then the
								// final true argument gives the array form, which CommandRan2 and
								// GetSegment shape using IsConsecutive. NumberFormats is
								// overwritten by the second read.
								Result.CategoriesValues = (object[])df.CreateArray(df.FreeShipping, Xls, SheetIndex, ColumnDecProp1, true, out NumberFormats, true, ref IsConsecutive, Flag, out CategoriesHidden, false);
								Result.CategoriesFormats = NumberFormats;

								Result.CategoriesValuesArray = BsonUndefined.CommandRan2(IsConsecutive, df.CreateArray(df.FreeShipping, Xls, SheetIndex, ColumnDecProp1, true, out NumberFormats, true, ref IsConsecutive, Flag, out CategoriesHidden, true));
								Result.CategoriesFormatsArray = BsonUndefined.GetSegment(!IsConsecutive, Result.CategoriesValuesArray, NumberFormats);
								break;
						}
						

						break;

					case 0x1045:
						Result.ChartOptionsIndex = AXmlContainer.EndOfLine4(ro.HmacSha384, 0);
						break;

					case 0x1006:
						ImageActions PS = (ImageActions)r;

						// Index and number are copied only when HasWidget is -1. Options are added
						// whenever GetOptions is set, whatever HasWidget is.
						if (PS.HasWidget == -1)
						{
							Result.SeriesIndex = PS.IsBsonMaxKey;
							Result.SeriesNumber = PS.IsRendering;
						}
						if (!GetOptions) break;
						Result.Options.Add(CreateFolder(Xls, PS));
						break;

					case 0x1043:
						AddressOp cr = (AddressOp)r;

						// Legend options are keyed by the record's DefaultObject.
						if (GetOptions) Result.LegendOptions.Add(cr.DefaultObject, cr.ListChangesets(Xls, Factor));
						break;
					
					default: break;
				}
			}

			if(SubSeries.Count > 0) ApplySubSeries(Result, Names, FmlaOptions, Xls, SheetIndex);
			
			return Result;
		}

		/// <summary>
		/// For each sub-series, scans its records in order. A 0x1051 tagged 2 supplies a label
		/// formula and values, a 0x1006 supplies a line style, and the first 0x105B builds or
		/// merges an error bar. Records after that 0x105B are skipped, so the formula and line must
		/// come before it.
		/// </summary>
		private void ApplySubSeries(ChartSeries Series, ByteEnum Names, UnknownOption FmlaOptions, ExcelFile Xls, int SheetIndex)
		{
			for (int ii = 0; ii < SubSeries.Count; ii++)
			{
				string LabFmla = null;
				object[] LabVls = null;
				bool Changed = false;
				ChartLineOptions LO = null;

				for (int i = 0; i < SubSeries[ii].CultureNames.NameList; i++)
				{
					object r = SubSeries[ii].CultureNames[i];
					MimeTypes ro = r as MimeTypes;
					if (ro == null) continue;

					switch (ro.Localizer)
					{
						case 0x1051:
							BsonUndefined q1 = (BsonUndefined)r;
							if (q1.FreeShipping == 2)
							{
								LabFmla = q1.Error1599(Names, FmlaOptions);
								if (LabFmla != null)
								{
									string[] NumberFormats;
									LabVls = q1.GetJoinClauses(q1.FreeShipping, Xls, SheetIndex, ColumnDecProp1, false, out NumberFormats, false);
								}
							}
							break;

						case 0x1006:
							KeywordEntry LineFormat = ro.GetJson<KeywordEntry>();
							if (LineFormat != null) LO = LineFormat.ContainsItem();
							Invoice AreaFormat = ro.GetJson<Invoice>();
							AdalConfig GelFrame = ro.GetJson<AdalConfig>();
							foreach (ThreadSafeList item in ((ImageActions)r).OutlineType<ThreadSafeList>())
							{
								// The extended style applies only to NoContent items when a line
								// format exists and AddBlockMap accepts the bytes from
								// GetLineFormatData.
								if (item != null && item.SymbolEqual(Xls) == OverlayBlendOp.NoContent && LineFormat != null && item.AddBlockMap(GetLineFormatData(LineFormat, AreaFormat, GelFrame)))
								{
									TLineStyle BorderColor = item.ParseAstType(Xls);
									if (BorderColor != null)
									{
										LO = new ChartLineOptions(new TShapeLine(!(BorderColor.Fill is TNoFill), BorderColor));
									}
								}
							}
							break;

						case 0x105B:
							PropertyProps e1 = (PropertyProps)r;
							// The record's direction chooses which existing error bars are merged
							// and then replaced.
							TChartErrorBars Err = e1.ActiveElements == TChartErrorBarDirection.Horizontal ? Series.HorizontalErrorBars : Series.VerticalErrorBars;
							TChartErrorBarBarType Bt = MergeBarType(e1, Err);

							// A line style already on the existing error bars takes precedence
							// over one read from this sub-series.
							if (Err != null && Err.LineOptions != null) LO = Err.LineOptions;
							string Plus = Err == null ? null : Err.CustomDefPlus;
							string Moins = Err == null ? null : Err.CustomDefMinus;
							object[] PlusValues = Err == null ? null : Err.CustomValuesPlus;
							object[] MinusValues = Err == null ? null : Err.CustomValuesMinus;

							// Only the side named by the record takes the label formula and
							// values. The other side keeps the existing custom definition; other
							// bar types keep both.
							switch (e1.QnAServices)
							{
								case TChartErrorBarBarType.Plus:
									Plus = LabFmla;
									PlusValues = LabVls;
									break;

								case TChartErrorBarBarType.Minus:
									Moins = LabFmla;
									MinusValues = LabVls;
									break;
							}

							Err = new TChartErrorBars(e1.ActiveElements, Bt, e1.EscChar, e1.HeaderTemplate, e1.InputItems, LO, Plus, PlusValues, Moins, MinusValues);
							if (e1.ActiveElements == TChartErrorBarDirection.Horizontal)
							{
								Series.HorizontalErrorBars = Err;
							}
							else
							{
								Series.VerticalErrorBars = Err;
							}

							Changed = true;
							break;

						default: break;
					}
					// Changed ends the scan of this sub-series after its first error-bar record.
					if (Changed) break;
				}
			}
		}

		private byte[] GetLineFormatData(KeywordEntry LineFormat, Invoice AreaFormat, AdalConfig GelFrame)
		{
			// Extra 9 bytes are added only when AreaFormat exists, its bit 0 is clear and there is
			// no GelFrame. That makes 17 bytes instead of 8.
			int SizeExtra = AreaFormat == null || (AreaFormat.IsThreadSafe & 1) != 0 || GelFrame != null ? 0 : 9;
			byte[] B = new byte[8 + SizeExtra];

			B[0] = (byte)LineFormat.DaysExcluded;
			B[1] = (byte)(int)LineFormat.HasThis;
			// ItemBox is stored plus one, so 0 becomes 1. Each byte cast keeps only the low 8
			// bits.
			B[2] = (byte)(LineFormat.ItemBox + 1);
			B[3] = (byte)(LineFormat.Siblings & 1);
			AXmlContainer.CreatePush(B, 4, LineFormat.ListingContext);

			if (SizeExtra == 9)
			{
				AXmlContainer.CreatePush(B, 8, AreaFormat.CanAccept);
				AXmlContainer.CreatePush(B, 12, AreaFormat.WriteRole);
				B[16] = (byte)AreaFormat.SourcePath;
			}
			return B;
		}

		/// <summary>
		/// Merges a new error-bar record's type with the existing bars. No existing bars means the
		/// record's type. Plus with Minus, or Minus with Plus, gives Both. Plus with Plus stays
		/// Plus, and an existing Both stays Both.
		/// </summary>
		private static TChartErrorBarBarType MergeBarType(PropertyProps ErrorBarRecord, TChartErrorBars Existing)
		{
			TChartErrorBarBarType Result = Existing == null ? TChartErrorBarBarType.None : Existing.BarType;

			switch (Result)
			{
				case TChartErrorBarBarType.None:
					Result = ErrorBarRecord.QnAServices;
					break;

				case TChartErrorBarBarType.Plus:
					if (ErrorBarRecord.QnAServices == TChartErrorBarBarType.Minus)
					{
						Result = TChartErrorBarBarType.Both;
					}
					break;

				case TChartErrorBarBarType.Minus:
					if (ErrorBarRecord.QnAServices == TChartErrorBarBarType.Plus)
					{
						Result = TChartErrorBarBarType.Both;
					}
					break;

			}

			return Result;
		}

		/// <summary>
		/// Writes the series' three definitions into the matching 0x1051 records and appends any
		/// that are missing. It also writes ChartOptionsIndex into an existing 0x1045 record.
		/// </summary>
		internal void StartListener(ExcelFile Xls, ChartSeries Series, AbortException Context, DockedPane Extra)
		{
			if (ColumnDecProp1 == null)
			{
				AddLeft(new FlexCel.Core.DtoBase(Context));
			}
			bool HasTitle = false;
			bool HasDataDef = false;
			bool HasCatDef = false;

			// The loop runs backwards, and appending happens only after it, so new records are not
			// revisited.
			for (int i = ColumnDecProp1.NameList - 1; i >= 0; i--)
			{
				object r = ColumnDecProp1[i];
				MimeTypes ro = r as MimeTypes;
				if (ro == null) continue;

				switch (ro.Localizer)
				{
					case 0x1051:

						BsonUndefined N9 = ColumnDecProp1[i] as BsonUndefined;
						if (N9 == null) break;

						switch (N9.Postfixes)
						{
							case 0:
								N9.StatusOnColon1(Xls, Series.TitleDefinition, Context, 0, true);
								HasTitle = true;
								break;

							case 1:
								N9.StatusOnColon1(Xls, Series.DataDefinition, Context, 0, true);
								HasDataDef = true;
								break;

							case 2:
								N9.StatusOnColon1(Xls, Series.CategoriesDefinition, Context, 0, true);
								HasCatDef = true;
								break;
						}
						break;

					case 0x1045:
						// The index is written into the existing record's bytes. Unlike
						// RunItemFunc, no 0x1045 record is added when none exists.
						AXmlContainer.SimpleFieldGet(ro.HmacSha384, 0, Series.ChartOptionsIndex);
						break;
					default: break;
				}
			}

			// Missing definitions are appended at the end of ColumnDecProp1 with their 0, 1 or 2
			// tags.
			if (!HasTitle) ColumnDecProp1.LogOutResponse(BsonUndefined.SetNavigator(Xls, 0, Series.TitleDefinition, Context, 0, true));
			if (!HasDataDef) ColumnDecProp1.LogOutResponse(BsonUndefined.SetNavigator(Xls, 1, Series.DataDefinition, Context, 0, true));
			if (!HasCatDef) ColumnDecProp1.LogOutResponse(BsonUndefined.SetNavigator(Xls, 2, Series.CategoriesDefinition, Context, 0, true));
		}

		/// <summary>
		/// Forwards the same arguments to each child's GetImports, in list order.
		/// </summary>
		internal void ClampToByte(FileActions Target, InstanceProxy Imports, int Index)
		{
			for (int i = 0; i < SubSeries.Count; i++)
			{
				SubSeries[i].GetImports(Target, Imports, Index);
			}
		}

		internal void ProcessOrder(GuyWithService Child)
		{
			SubSeries.Add(Child);
		}

		/// <summary>
		/// Returns SetPinvokeMap minus one, or -1 when no RopeCacheEntry is found. A SetPinvokeMap
		/// value of 0 also gives -1.
		/// </summary>
		internal int ResolveType()
		{
			RopeCacheEntry W = GetJson<RopeCacheEntry>();
			if (W == null) return -1;

			return W.SetPinvokeMap() - 1;
		}

		internal override StartReader UnsetPrelight(AbortException Context, ClientMap Map)
		{
			// The copy is given a new empty SubSeries list, so it starts with no child records.
			GuyWithService Result = (GuyWithService)base.UnsetPrelight(Context, Map);
			Result.SubSeries = new List<GuyWithService>();
			return Result;
		}
	}
}
