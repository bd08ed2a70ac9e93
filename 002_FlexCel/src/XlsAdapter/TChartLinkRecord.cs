/*
 * Holds one chart link value, which is either a parsed formula in PlainText or literal text kept
 * as a FileFormat entry in StateUnfocused, and reads and writes it as an 8-byte header followed by
 * encoded formula tokens. IsEvaluator decides which kind a given string becomes and sets
 * KeyboardMap to match. The copy, move and rename helpers adjust the formula's references, and
 * they reuse a cached TFormulaReferences between calls. For evaluation, GetAddress calls
 * AddDefaultItem, which runs the formula, collects cell formats through DisableAsync and
 * ColumnBytes, and has Unprocessed flatten a two-dimensional result into one item per row or
 * column. EqualKey and Rotl32 reshape values and formats into two-dimensional arrays.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class TChartLinkRecord:TChartRecord
	{
		/// <summary>
		/// The values 0, 1 and 2 are the mode argument that GetAddress casts to this enum;
		/// Automatic and any value out of range make it return null.
		/// </summary>
		private enum IsTypeMode { Automatic, CalculateFormula, CalculateAddress };

		/// <summary>
		/// The parsed formula. Most helpers skip their work when this list is empty.
		/// </summary>
		private FlexCel.Core.TParsedTokenList PlainText;

		#region Igu Node
		/// <summary>
		/// Written as the low byte of the first header word, with KeyboardMap as the high byte.
		/// </summary>
		internal int SpanStack;
		/// <summary>
		/// 0 if there is no value, 1 if it is literal text, 2 if it is a formula.
		/// </summary>
		internal int KeyboardMap;
		/// <summary>
		/// Set from the index passed to IsEvaluator; RenameProject remaps it when a copy goes to
		/// another workbook.
		/// </summary>
		internal int Buckets;
		/// <summary>
		/// Flags
		/// </summary>
		internal int EmptyVersion;
		#endregion

		/// <summary>
		/// Cached reference data that Sanity reuses between calls; WriteMaxKey and RenameProject
		/// drop it.
		/// </summary>
		private TFormulaReferences CopyIdMismatch;

		private TChartLinkRecord(int aId): base(aId){}

        	
		private TChartLinkRecord(TNameList globals, int aId, byte[] data, FlexCel.Core.TTokenCache context)
			: this(aId)
		{
			// The layout is the one SaveToStream writes: byte 0 SpanStack, byte 1 KeyboardMap,
			// then 16-bit EmptyVersion at 2, Buckets at 4 and the formula size at 6, with the
			// formula bytes from offset 8.
			SpanStack = data[0];
			KeyboardMap = data[1];
			EmptyVersion = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2);
			Buckets = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 4);
			bool CachedBools, BreakTillCache;
			// The formula length is read from offset 6 and its tokens from offset 8; the two out
			// flags are not used.
			PlainText = PixelateEffect.TestJavaScript(globals, -1, -1, data, 8, FlexCel.Core.ByteArrayConverter.GetUInt16(data, 6), false, context, out CachedBools, out BreakTillCache);
		}

		internal static TChartLinkRecord BeginChange(TNameList globals, int aId, byte[] data, FlexCel.Core.TTokenCache context)
		{return new TChartLinkRecord(globals, aId, data, context);}

		internal static TChartLinkRecord IntSize(FlexCel.Core.ExcelFile xls, byte id, string text, TypeManager typeManager, int index, bool clearFlag)
		{
			// The record starts with an empty token list, so that a null text leaves no formula
			// behind.
			TChartLinkRecord bValue = new TChartLinkRecord(4177);

			bValue.PlainText = new FlexCel.Core.TParsedTokenList(FlexCel.Core.ValidateResult.GetStringIndex<FlexCel.Core.TParsedToken>());
			bValue.SpanStack = id;

            		bValue.IsEvaluator(xls, text, typeManager, index, clearFlag);

			return bValue;
		}

		internal void IsEvaluator(FlexCel.Core.ExcelFile xls, string text, TypeManager typeManager, int index, bool clearFlag)
		{
			// Any earlier FileFormat entries are removed first, walking backwards so that each
			// removal leaves the indexes still to be visited unchanged.
			if (StateUnfocused != null) 
			{
				for (int z = StateUnfocused.h3afd4e0c73584368a0ef42f3ce351f21 - 1; z >= 0; z--)
				{
					if (StateUnfocused[z] is FileFormat) StateUnfocused.DrawEllipse(z);
				}
			}

			if (text == null) 
			{
				KeyboardMap = 0;
			}
			else if (text.StartsWith(FlexCel.Core.TBaseFormulaParser.TokenString(FlexCel.Core.TFormulaToken.fmEQ), StringComparison.Ordinal))
			{
				// Text that starts with the formula-equals token is parsed into PlainText; any
				// other non-null text is stored as literal text.
				KeyboardMap = 2;
				GetLanguage(xls, text);
			}
			else 
			{
				KeyboardMap = 1;
				
				if(StateUnfocused == null) 
				{ 
					// Literal text needs a StateUnfocused list to hold its FileFormat, so one is
					// created on first use.
					ValidateCache(new NewFolding(typeManager));
				}
				
				StateUnfocused.Teardown(FileFormat.IncrementTest(text));
			}
			Buckets = index;

			// Only bit 0 of EmptyVersion depends on clearFlag; the other bits are kept.
			if (clearFlag) EmptyVersion &= ~1;
			else EmptyVersion |= 1;

		}

		internal override TBaseRecord RenameProject(TypeManager typeManager, TCopyContext info)
		{
			TChartLinkRecord bValue = (TChartLinkRecord)base.RenameProject(typeManager, info);
			if (PlainText != null) {bValue.PlainText = PlainText.Reshow();}

			TWorkbookGlobals source = info.Conditional;
			TWorkbookGlobals dest = info.ScssOption;

			// Buckets indexes the source workbook's Formats, so for a copy into another workbook
			// it is turned into a key and looked up in the destination.
			if (!ReferenceEquals(source, dest) && source != null && dest != null)
			{
				string key = source.Formats.CreateComment(Buckets);
				bValue.Buckets = dest.Formats.TimeDecode(key);
			}

			// The copy starts without cached references, so its first adjustment builds fresh
			// ones.
			bValue.CopyIdMismatch = null;
			return bValue;
		}


		internal override void SaveToStream(IXlsStreamWriter writer, TSaveData saveData, int position)
		{
			int formulaSize;
			byte[] data = TFormulaEncoder.Encode(saveData.EndXPos.Names, PlainText, TFormulaKind.ArgList, out formulaSize);
			// Inside checked, any size or field above 65535 throws OverflowException instead of
			// writing a truncated ushort.
			checked
			{
                
				writer.MakeVariable((ushort)OriginalAsset, (ushort)(data.Length + 8)); //8 = SpanStack and KeyboardMap (2 bytes) + EmptyVersion (2 bytes) + Buckets (2 bytes) + formula size (2 bytes)
				writer.ExpandNodes((ushort)(SpanStack + (KeyboardMap << 8)));
				writer.ExpandNodes((ushort)EmptyVersion);
				writer.ExpandNodes((ushort)Buckets);
				writer.ExpandNodes((ushort)formulaSize);

				writer.CreatePush(data, data.Length);
			}
			// The attached records, including any literal-text FileFormat, are written after the
			// formula record.
			if (StateUnfocused != null) StateUnfocused.SimpleType(writer, saveData, position);
		}

		internal override int TotalDataSize()
		{
			int textSize = StateUnfocused == null ? 0 : checked((int)StateUnfocused.f9dd3dd66e9c34d52a2e495f2e55193b9);
			// 8 header bytes plus the encoded formula plus the size of the attached records.
			return checked(8 + PixelateEffect.Test2x0(PlainText, TFormulaKind.ArgList) + textSize);
		}

		internal override int TotalStreamSize()
		{
			int textSize = StateUnfocused == null ? 0 : checked((int)StateUnfocused.e279926d871864f6eb4fb720e18169eed);
			// Same as TotalDataSize plus 4 more bytes, with the text size taken from a different
			// measure of the attached records.
			return checked(8 + PixelateEffect.Test2x0(PlainText, TFormulaKind.ArgList) + textSize + 4);
		}

		
		#region Sanity
		public void WriteMaxKey()
		{
			if (CopyIdMismatch != null)
			{
				// The cache is kept only while both ExitTime and FinallySym are still -1.
				if (CopyIdMismatch.ExitTime != -1 || CopyIdMismatch.FinallySym != -1)
				{
					CopyIdMismatch = null;
				}
			}
		}

		private void WriteToTargets()
		{
			if (CopyIdMismatch == null)
			{
				CopyIdMismatch = new TFormulaReferences();
			}
			else
			{
				// An existing cache is reused through TestPull instead of being allocated again.
				CopyIdMismatch.TestPull();
			}
		}

		
		private void Sanity(FlexCel.Core.TXlsCellRange range, int rowCount, int colCount, int rowOffset, int colOffset, TCopyContext info)
		{
		    	try
			{
				// When there is no offset and ClassInit accepts the cached references for this
				// range and these counts, the tokens are not adjusted again.
				if (CopyIdMismatch != null && 
				    rowOffset == 0 &&
				    colOffset == 0 && 
				    CopyIdMismatch.ClassInit(range, info, rowCount, colCount))
				{
					return;
				}

				WriteToTargets();
				PixelateEffect.AddAcceptType(PlainText, range, -1, -1, rowCount, colCount, rowOffset, colOffset, info, false, CopyIdMismatch);
			}
			catch (ETokenException ex)
			{
				// Token errors come back as ErrBadChartFormula carrying the failing token.
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
		}


		private void AssertNewIndex(FlexCel.Core.TXlsCellRange range, int rowCount, int colCount, TCopyContext info)
		{
		    	try
			{
				WriteToTargets();
				PixelateEffect.ShiftLeftTest(PlainText, range, -1, -1, rowCount, colCount, info, CopyIdMismatch);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
		}


		internal void AssertHasFile(FlexCel.Core.TXlsCellRange range, int rowCount, int colCount, TCopyContext info)
		{
			if (PlainText.Count > 0)
			{
				Sanity(range, rowCount, colCount, 0, 0, info);
			}
		}

		internal void AsNumber(FlexCel.Core.TXlsCellRange range, int rowCount, int colCount, TCopyContext info)
		{
			if (PlainText.Count > 0)
			{
				AssertNewIndex(range, rowCount, colCount, info);
			}
		}
		#endregion


		internal void RemoveTriggers(string oldName, string newName)
		{
			if (PlainText.Count > 0) PlainText.RemoveTail(oldName, newName);
		}
		

		internal void AddOptions(TCopyContext info)
		{
			if (PlainText.Count == 0) return;

		    	try
			{
				PixelateEffect.SetBoundary(PlainText, info);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
		}

		internal void PerformUp(int rowOffset, int colOffset, TCopyContext info)
		{
			if (PlainText.Count > 0)
			{
				// Only the offsets matter here, so the range is passed with -1 ends and zero
				// counts.
				Sanity(new FlexCel.Core.TXlsCellRange(0, 0, -1, -1), 0, 0, rowOffset, colOffset, info);
			}
		}

        		internal bool APITest()
		{
		    	try
			{
				return PixelateEffect.GetTranslation(PlainText, false);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}

			// Reached only if ThrowException returns.
			return false;
		}

		internal void ResumeJobs(TNameUsageMap data)
		{
		    	try
			{
				PixelateEffect.ConvertAlias(PlainText, data);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}
		}

		#region TestAllNulls

		private static string[] ColumnBytes(FlexCel.Core.ExcelFile xls, FlexCel.Core.TCellRef[] range)
		{
			int minCol = Math.Min(range[0].GetterRole, range[1].GetterRole);
			int maxCol = Math.Max(range[0].GetterRole, range[1].GetterRole);
			int minRow = Math.Min(range[0].Scrollable, range[1].Scrollable);
			int maxRow = Math.Max(range[0].Scrollable, range[1].Scrollable);
			int minSheet = Math.Min(range[0].FireMethod, range[1].FireMethod);
			int maxSheet = Math.Max(range[0].FireMethod, range[1].FireMethod);

			// The size is the cell count of the box between the two corners; for example, 2 by 3
			// cells on one sheet gives 6 entries.
			string[] formats = new string[(((maxCol - minCol + 1) * (maxRow - minRow + 1)) * (maxSheet - minSheet + 1))];
			int i = 0;
			checked
			{
				// The order is FireMethod outermost, then GetterRole, then Scrollable innermost,
				// so one GetterRole value's cells are contiguous.
				for (int s = minSheet; s <= maxSheet; s++)
				{
					for (int c = minCol; c <= maxCol; c++)
					{
						for (int r = minRow; r <= maxRow; r++)
						{
							formats[i] = xls.GetCellVisibleFormatDef(s, c, r).Format;
							i++;
						}
					}
				}
			}
			return formats;
		}


		private static string[] DisableAsync(FlexCel.Core.ExcelFile xls, object reference)
		{
			FlexCel.Core.TCellRef col = reference as FlexCel.Core.TCellRef;
			if (col != null) return new string[] {xls.GetCellVisibleFormatDef(col.FireMethod, col.GetterRole, col.Scrollable).Format};

			FlexCel.Core.TCellRef[] cola = reference as FlexCel.Core.TCellRef[];
			// Only a two-element array is treated as a pair of corners.
			if (cola != null && cola.Length == 2) return ColumnBytes(xls, cola);

			FlexCel.Core.ParserService addr = reference as FlexCel.Core.ParserService;


			if (addr != null)
			{
				System.Collections.Generic.List<string> colb = new System.Collections.Generic.List<string>();
				checked
				{
					// Areas are visited from the last one to the first, and their formats are
					// appended in that order.
					for (int i = addr.PaddingLeft - 1; i >= 0; i--)
					{
						string[] columnbytedef = ColumnBytes(xls, addr[i]);
						if (columnbytedef != null && columnbytedef.Length > 0)
						{
							for (int j = 0; j < columnbytedef.Length; j++)
							{
								colb.Add(columnbytedef[j]);
							}
						}
					}
				}
				// An area list that yields no formats gives null, not an empty array.
				if (colb.Count == 0) return null;
				return colb.ToArray();
			}

			return null;
		}

		internal object[] TestAllNulls(int mode, FlexCel.Core.ExcelFile xls, int sheet, FooLayout tokens, bool needFormats, out string[] formats, bool selectMode)
		{
			bool CachedBools = true;
			bool BreakTillCache;
			// itemsInRows starts as true, orientation is not fixed and returnMatrix is false, so
			// AddDefaultItem does not hand back the raw two-dimensional array.
			return (object[]) GetAddress(mode, xls, sheet, tokens, needFormats, out formats, false, ref CachedBools, selectMode, out BreakTillCache, false);
		}
		#endregion


		#region GetAddress
		internal object GetAddress(int mode, FlexCel.Core.ExcelFile xls, int sheet, FooLayout tokens, bool needFormats, out string[] formats, bool fixedOrientation, ref bool itemsInRows, bool selectMode, out bool isEmpty, bool returnMatrix)
		{
			isEmpty = false;
			formats = null;

			switch ((IsTypeMode)mode)
			{
				case IsTypeMode.CalculateFormula:
					FileFormat fAdapter;

					if (tokens.ReadMethodBody<FileFormat>(out fAdapter)) 
					{
						// Literal-text mode returns the stored text as a single item, without
						// evaluating anything.
						return new object[]{fAdapter.dd6a7cf1e2c9d44bcb85df0e81e4bb844};
					}
					return null;
				case IsTypeMode.CalculateAddress:
					return AddDefaultItem(PlainText, xls, sheet, needFormats, ref formats, fixedOrientation, ref itemsInRows, selectMode, out isEmpty, returnMatrix, "");
				default:
					return null;
			}
		}

		public static object AddDefaultItem(FlexCel.Core.TParsedTokenList formula, FlexCel.Core.ExcelFile xls, int sheet, bool needFormats, ref string[] formats, bool fixedOrientation, ref bool itemsInRows, bool selectMode, out bool isEmpty, bool returnMatrix, string locale)
		{
			isEmpty = false;

			if (formula.Count == 0) return null;

			FlexCel.Core.TFormulaCellContext dp = new FlexCel.Core.TFormulaCellContext(xls, sheet, 0, 0, 0, 0, 0, 0, true);
			// The formula is evaluated at position 0,0 of the given sheet.
			object rv = TFormulaRecord.MixinCall(selectMode ? FlexCel.Core.PositionMode.TheDescription : FlexCel.Core.PositionMode.Amount, formula, dp, false);

			object[,] value = rv as object[,];
			// A second evaluation asks for the reference instead of values, but only when formats
			// are wanted or the result has more than one row and more than one column.
			if (needFormats || NumberComplex(value))
			{
				object rv2 = TFormulaRecord.MixinCall(null, formula, dp, true);
				formats = DisableAsync(xls, rv2);
			}

			if (value != null)
			{
				// A matrix with zero rows or zero columns is reported through isEmpty.
				if (value.GetLength(0) == 0 || value.GetLength(1) == 0) 
				{
					isEmpty = true;
					return FlexCel.Core.ValidateResult.GetStringIndex<object>();
				}
				if (returnMatrix) return value;

				return Unprocessed(xls, needFormats, ref formats, fixedOrientation, ref itemsInRows, value, locale);
			}

			// A scalar result becomes a one-element array.
			return new object[]{rv};
		}

		#region ToArray
		public static object[] Unprocessed(FlexCel.Core.ExcelFile xls, bool needFormats, ref string[] formats, bool fixedOrientation, ref bool itemsInRows, object[,] values, string locale)
		{
			int itemDim = 0;
			int partDim = 1;
			// Items run along the second dimension when there is at most one row, or when there
			// are several columns and itemsInRows is false; otherwise each row is an item. For
			// example, a 3x2 matrix with itemsInRows true gives 3 items of 2 parts each.
			if (values.GetLength(0) <= 1)
			{
				itemDim = 1;
				partDim = 0;
			}
			else if (values.GetLength(1) > 1 && !itemsInRows)
			{
				itemDim = 1;
				partDim = 0;
			}

			if (!fixedOrientation) itemsInRows = (itemDim == 0);

			int count = values.GetLength(partDim);
			int itemCount = values.GetLength(itemDim);
			object[] result = new object[itemCount];

			checked
			{
				for (int i = 0; i < itemCount; i++)
				{
					for (int j = 0; j < count; j++)
					{
						object value = itemDim == 0 ? values[i, j] : values[j, i];

						// The first part is stored as it is. Each later part is converted to text
						// and put before the text built so far, so parts "A" and "B" become
						// "B\nA".
						if (j == 0) result[i] = value;
						else
						{
							int row = itemDim == 0 ? i : j;
							int col = itemDim == 0 ? j : i;
							int count2 = itemDim == 0 ? count : itemCount;

							result[i] = TestOperator(xls, value, formats, row, col, count2, locale) + "\n" + TestOperator(xls, result[i], formats, row, 0, count2, locale);
						}
					}
				}

				// A combined label no longer matches a single cell format, so formats is replaced
				// by an all-null array of one entry per item.
				if (needFormats && count > 1) formats = new string[result.Length];
				return result;
			}
		}

		private static bool NumberComplex(object[,] values)
		{
			if (values == null) return false;

			bool hasRows = values.GetLength(0) > 1;
			bool hasCols = values.GetLength(1) > 1;

			return (hasRows && hasCols);
		}

		private static string TestOperator(FlexCel.Core.ExcelFile xls, object value, string[] formats, int row, int col, int count, string locale)
		{
			string text = value as string;
			if (text != null) return text;

			// The format index is row times the column count plus col, where count is always the
			// number of columns of the values.
			int index = checked(row * count + col);
			// A missing or short formats array falls back to an empty format.
			string format = formats != null && index < formats.Length ? formats[index] : string.Empty;
			FlexCel.Core.TUIColor color = FlexCel.Core.TUIColor.Empty;
			return FlexCel.Core.ReactiveList.ValueToText(FlexCel.Core.TFlxNumberFormat.AliasedType(value, format, ref color, xls, false, locale));
		}
		#endregion
		#endregion


		internal string GroupContains(TCellList names, FlexCel.Core.FermionTerm options)
		{
			
			// 1 returns the literal text from StateUnfocused, 2 renders PlainText as text at 0,0,
			// and any other value gives null.
			switch (KeyboardMap)
			{
				case 1:
					FileFormat fAdapter;

					if (StateUnfocused != null && StateUnfocused.ReadMethodBody<FileFormat>(out fAdapter)) return fAdapter.dd6a7cf1e2c9d44bcb85df0e81e4bb844;

					return null;
				case 2:
					return TFormulaToText.CtorsCache(PlainText, 0, 0, names, options);
				default:
					return null;
			}

		}


		#region Names & IntToName
		internal void GetLanguage(FlexCel.Core.ExcelFile xls, string text)
		{
			checked
			{
				// The text is parsed against the active sheet, and parse errors are raised unless
				// the parser is recovering.
				FlexCel.Core.TFormulaParser parser = new FlexCel.Core.TFormulaParser(xls, false, xls.ActiveSheet, true, text, FlexCel.Core.TParseErrorMode.RaiseUnlessRecovering, false, true, xls.SheetName, FlexCel.Core.TFmReturnType.Ref, true);
				parser.Parse();
				PlainText = parser.GetParsedTokens();
			}
		}
		#endregion


		#region Transform
		/// <summary>
		/// Arranges the formats in the same shape as the values.
		/// </summary>
		public static string[,] EqualKey(bool byColumns, object data, string[] formats)
		{
			object[,] value = data as object[,];
			if (value != null)
			{
				int index = -1;
				string[,] result = new string[value.GetLength(0), value.GetLength(1)];

				checked
				{
					for (int i = 0; i < value.GetLength(0); i++)
					{
						for (int t = 0; t < value.GetLength(1); t++)
						{
							// With byColumns the formats are read column by column; in a 2x3
							// matrix, cell [1,2] takes index 2*2+1 = 5. Otherwise they are read in
							// row order.
							if (byColumns) index = t * value.GetLength(0) + i;
							else index++;

							// Cells without a matching format are left null.
							if (formats != null && index < formats.Length)
							{
								result[i, t] = formats[index];
							}
						}
					}

					return result;
				}
			}

			object[] col4 = data as object[];
			if (col4 != null)
			{
				// A one-dimensional array becomes one column of n rows.
				string[,] col5 = new string[col4.Length, 1];
				checked
				{
					for (int i = 0; i < col4.Length; i++)
					{
						if (formats != null && i < formats.Length)
						{
							col5[i, 0] = formats[i];
						}
					}
				}

				return col5;
			}


            			// Any other value is treated as a single cell that takes the first format.
            			string[,] col6 = new string[1, 1];
			if (formats != null && formats.Length > 0) col6[0, 0] = formats[0];

			return col6;
		}

		/// <summary>
		/// Converts the value into a two-dimensional array, transposing it when needed.
		/// </summary>
		public static object[,] Rotl32(bool vertical, object data)
		{
			if (data == null) {return null;}

            			object[,] src = data as object[,];
			if (src != null)
			{
				// The array comes back unchanged when vertical is set and there is more than one
				// row, or whenever there is only one column; in any other case it is transposed,
				// so a 1x4 row becomes 4x1.
				if (vertical && src.GetLength(0) != 1 || src.GetLength(1) == 1) return src;

				object[,] result = new object[src.GetLength(1), src.GetLength(0)];
				checked
				{
					for (int r = 0; r < src.GetLength(0); r++)
					{
						for (int c = 0; c < src.GetLength(1); c++)
						{
							result[c, r] = src[r, c];
						}
					}
				}

				return result;
			}

			object[] arr = data as object[];
			if (arr != null)
			{
				// A one-dimensional array becomes one column of n rows, without being transposed.
				object[,] result2 = new object[arr.Length, 1];
				checked
				{
					for (int i = 0; i < arr.Length; i++)
					{
						result2[i, 0] = arr[i];
					}
				}

				return result2;
			}

			return new object[,]{{data}};
		}
		#endregion

	}

}
