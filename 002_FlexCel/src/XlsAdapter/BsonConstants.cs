/*
 * Holds one record whose payload is a parsed formula plus a few small header fields. It reads the
 * record from bytes, rebuilds it from a string, copies it between sheets, writes it back and
 * evaluates it into labels. The constructor reads the header and parses the token list into ptg,
 * PopComments rebuilds the content kind and ptg from a string, and Download writes the header back
 * in the same byte order. The guarded methods skip an empty ptg and route work through
 * TypeSpecTable, sharing cachedConditionals between calls. Evaluation runs TestOneE, then
 * CreateVDirApp, then ReadLongFixed, which flattens a 2D result into one string per row or column.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;

// ReSharper disable once CheckNamespace
namespace FlexCel.XlsAdapter
{
	internal class BsonConstants : ReplyMessage
	{
		/// <summary>
		/// Scratch state handed to TypeSpecTable between calls. PutSetting creates or resets it,
		/// Rollback reuses it only at row 0, col 0, and NoEvents3 and RemapToken drop it.
		/// </summary>
		private HttpParameter cachedConditionals;
		/// <summary>
		/// Parsed token list. Its LastFinished count gates the formula-handling methods below, and
		/// zero means there is nothing to process.
		/// </summary>
		private CodeMappings ptg;
		internal int NicknameRow;
		/// <summary>
		/// Content kind: 0 for no value, 1 for a literal held in ThreadRand, 2 for a formula in
		/// ptg. AddAction switches on the same three values that PopComments sets.
		/// </summary>
		internal int RightParen;
		/// <summary>
		/// Index read from bytes 4–5; RemapToken translates it when a copy moves to another sheet.
		/// </summary>
		internal int Floating;
		/// <summary>
		/// Flag word from bytes 2–3; PopComments sets or clears only bit 0.
		/// </summary>
		internal int LazyGrid;

		private BsonConstants(int length): base(length)
		{}

		/// <summary>
		/// Byte layout: offsets 0 and 1 are single bytes, offsets 2, 4 and 6 are two-byte values,
		/// and token data starts at offset 8. The value at offset 6 is the count passed to
		/// ProcessChar. Download writes the same positions in this order.
		/// </summary>
		private BsonConstants(ListingContext XlsFile, int length, byte[] data, CircularList outNames): this(length)
		{
			NicknameRow = data[0];
			RightParen = data[1];
			LazyGrid = StringPair.FromGammaValue(data, 2);
			Floating = StringPair.FromGammaValue(data, 4);
			bool _;
			bool __;
			ptg = TypeSpecTable.ProcessChar(XlsFile, -1, -1, data, 8, StringPair.FromGammaValue(data, 6), false, outNames, out _, out __);
		}

		internal static BsonConstants AddDefines(ListingContext xls, int length, byte[] data, CircularList outNames)
		{
			return new BsonConstants(xls, length, data, outNames);
		}

		internal static BsonConstants Test1x1x2(ExcelFile xls, byte byteValue, string stringValue, XmlFoldStart inExternalSheet, int intValue, bool isExtended)
		{
			// The record is built with 4177 passed to the base constructor. ptg starts as an empty
			// token list, so the LastFinished guards skip it until a formula is parsed into it.
			var small = new BsonConstants(4177)
			{
				ptg = new CodeMappings(ArraySeq.AddDeclarator<TNameUsageMap>()), NicknameRow = byteValue
			};
			small.PopComments(xls, stringValue, inExternalSheet, intValue, isExtended);
			return small;

		}

		internal void PopComments(ExcelFile xls, string stringValue, XmlFoldStart inExternalSheet, int intValue, bool isExtended)
		{
			if (ThreadRand != null)
			{
				for (var i = ThreadRand.Numerator - 1; i >= 0; i--)
				if (ThreadRand[i] is BehaviorNode)
					ThreadRand.UpdateIndices(i);
			}

			if (stringValue == null) 
			{
				RightParen = 0;
			}
			else
			if (stringValue.StartsWith(FlexCel.Core.GenderEncoder.AssertData(TFormulaToken.fmEQ), StringComparison.Ordinal))
			{
				RightParen = 2;
				LookAhead(xls, stringValue);
			}
			else
			{
				RightParen = 1;
				if (ThreadRand == null)
					TryMoveTo(new BotController(inExternalSheet));
				ThreadRand.DeleteEmail(BehaviorNode.ReadReference(stringValue));
			}
			Floating = intValue;
			// Example: LazyGrid 0x0004 becomes 0x0005 when not extended, and stays 0x0004 when
			// extended.
			if (isExtended) LazyGrid &= ~1;
			else LazyGrid |= 1;
		}

		internal override MvxSetupState RemapToken(XmlFoldStart table, FooLayout context)
		{
			var small = (BsonConstants)base.RemapToken(table, context);

			// The copy is given the result of TestEditRed rather than the original's token list
			// reference.
			if (ptg != null) small.ptg = ptg.TestEditRed();
			OwinHttpWriter sourceSheet = context.RestorePending;
			OwinHttpWriter targetSheet = context.PropertyValue;

			// Floating is translated only when moving between two distinct, non-null sheets. The
			// source sheet's table turns the index into a string, and the target sheet's table
			// turns that string into its own index.
			if (sourceSheet != targetSheet && sourceSheet != null && targetSheet != null)
			{
				string shared = sourceSheet.ConsumerSecret.CreateNewType(Floating);
				small.Floating = targetSheet.ConsumerSecret.CreateChange(shared);
			}
			// The cache belongs to the original's tokens, so the copy starts without one.
			small.cachedConditionals = null;
			return small;

		}

		internal override void Download(ExistsCommand cache, FubuRuntime formatInfo, int position)
		{
			int externalSst;
			byte[] formula = AttributesBag.TestBlue(formatInfo.Bipart.RealObject, ptg, VenuesResponse.BaseMockUri, out externalSst);

			// The length is the formula bytes plus the 8 header bytes; checked makes a total above
			// 65535 throw instead of wrapping.
			checked
			{
				cache.ShowWidget((ushort) base.BeginNodeDict, (ushort)(unchecked(formula.Length) + 8));
			}
			// Packs the bytes read from data[0] and data[1] back into one word, low byte first.
			// For example, NicknameRow 5 and RightParen 2 give 5 + 2*256 = 517; a result outside
			// the ushort range throws.
			cache.TestNameUnique(checked ((ushort)(NicknameRow + (RightParen * 256))));
			cache.TestNameUnique(checked((ushort)LazyGrid));
			cache.TestNameUnique(checked((ushort)Floating));
			// The fourth word holds the count TestBlue reports, at the offset that the constructor
			// reads back for ProcessChar.
			cache.TestNameUnique(checked((ushort)externalSst));
			cache.WriteConstant(formula, formula.Length);
			// Child records are written after the formula bytes and are not counted in the length
			// written above.
			if (ThreadRand != null) ThreadRand.UpdateLevels(cache, formatInfo, position);
		}

		internal override int EmitContainer()
		{
			// Size is the 8 header bytes, the encoded formula and any ThreadRand children.
			// SimplePInvoke counts DefaultAnswer instead of IsDelegate and adds 4 more.
			int left = ThreadRand == null? 0: checked((int)ThreadRand.IsDelegate);

			return checked (8 + TypeSpecTable.EmitExposers(ptg,VenuesResponse.BaseMockUri) + left);
		}
		internal override int SimplePInvoke()
		{
			int left = ThreadRand == null? 0: checked((int)ThreadRand.DefaultAnswer);
			return checked(8 + TypeSpecTable.EmitExposers(ptg, VenuesResponse.BaseMockUri) + left + 4);
		}

		public void NoEvents3()
		{
			if (cachedConditionals != null)
			{
				// A cache whose RightBound or FavoriteSites is not -1 is dropped, so the next
				// Rollback or Rulesets call builds a fresh one.
				if (cachedConditionals.RightBound != -1 || cachedConditionals.FavoriteSites != -1) cachedConditionals = null;
			}
		}
		private void PutSetting()
		{
			// An existing cache object is reset with DrawShadow instead of being replaced.
			if (cachedConditionals == null) cachedConditionals = new HttpParameter();
			else cachedConditionals.DrawShadow();
		}

		private void Rollback(TXlsCellRange cellRange, int localRow, int localCol, int row, int col, FooLayout context)
		{
			try
			{
				// The cache shortcut applies only at offset 0,0 and only when Singularize accepts
				// it. Otherwise the cache is reset and passed to PrintIntOctHex along with the
				// tokens.
				if (cachedConditionals != null
					&& row == 0 && col == 0
					&& cachedConditionals.Singularize(cellRange, context, localRow, localCol)) return;

				PutSetting();
				TypeSpecTable.PrintIntOctHex(ptg, cellRange, -1, -1, localRow, localCol, row, col, context, false, cachedConditionals);
			}
			catch (ETokenException e)
			{
				// Token errors are rethrown as a bad chart formula error that carries the failing
				// token.
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, e.Token);
			}
		}

		private void Rulesets(TXlsCellRange cellRange, int localRow, int localCol, FooLayout context)
		{
			try
			{
				PutSetting();
				TypeSpecTable.Simplify(ptg, cellRange, -1, -1, localRow, localCol, context, cachedConditionals);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, e.Token);
			}
		}

		internal void SetShowCmd(TXlsCellRange cellRange, int localRow, int localCol, FooLayout context)
		{
			// Row and column are fixed at 0, so Rollback may use its cache shortcut.
			if (ptg.LastFinished > 0) Rollback(cellRange, localRow, localCol, 0, 0, context);
		}

		internal void FindToken(TXlsCellRange cellRange, int localRow, int localCol, FooLayout context)
		{
			if (ptg.LastFinished > 0) Rulesets(cellRange, localRow, localCol, context);
		}

		internal void GetExtensions(string tokenString, string tokenValue)
		{
			if (ptg.LastFinished > 0) ptg.SetReadRole(tokenString, tokenValue);
		}

		internal void IsSpecial(FooLayout tokenH)
		{
			if (ptg.LastFinished == 0) return;
			try
			{
				TypeSpecTable.InitializeTest(ptg, tokenH);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, e.Token);
			}
		}

		internal void HasBodyData(int row, int col, FooLayout context)
		{
			// Uses the range (0,0,-1,-1) with zero local offsets, so only row and col carry the
			// shift; when both are 0 the cache shortcut can apply.
			if (ptg.LastFinished > 0) Rollback(new TXlsCellRange(0, 0, -1, -1), 0, 0, row, col, context);
		}

		internal bool TestHourShift()
		{
			try
			{
				return TypeSpecTable.Unmap2(ptg, false);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, e.Token);
			}
			// Reached only if ThrowException returns; C# needs a value on this path.
			return false;
		}

		internal void CompareBinding(ActionEndpoint rowColInfo)
		{
			try
			{
				TypeSpecTable.EnumConstant(ptg, rowColInfo); 
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, e.Token);
			}
		}

		private static string[] GetLabel(ExcelFile xls, ThreadIDHelper[] rect)
		{
			// The two corners may come in any order, and min/max normalizes them. Cells are
			// visited by sheet, then column, then row, so row changes fastest. For example,
			// columns 1–2 and rows 3–5 on one sheet give 6 entries, starting (1,3), (1,4), (1,5),
			// (2,3).
			int left = Math.Min(rect[0].ReplayFromByte, rect[1].ReplayFromByte);
			int right = Math.Max(rect[0].ReplayFromByte, rect[1].ReplayFromByte);

			int top = Math.Min(rect[0].ServiceLogPath, rect[1].ServiceLogPath);
			int bottom = Math.Max(rect[0].ServiceLogPath, rect[1].ServiceLogPath);

			int toSheet = Math.Min(rect[0].WholeDocument, rect[1].WholeDocument);
			int fromSheet = Math.Max(rect[0].WholeDocument, rect[1].WholeDocument);

			string[] ret = new string[(right - left + 1) * (bottom - top + 1) * (fromSheet - toSheet + 1)];
			int pos = 0;
			for (int sheet = toSheet; sheet <= fromSheet; sheet++)
				for (int col = left; col <= right; col++)
					for (int row = top; row <= bottom; row++)
					{
						ret[pos] = xls.GetCellVisibleFormatDef(sheet, col, row).Format;
						pos++;
					}

			return ret;
		}

		private static string[] CheckReshow(ExcelFile xls, object val)
		{
			// Accepts a single reference, a two-corner area or an IntRect list; anything else
			// yields null.
			ThreadIDHelper cr = val as ThreadIDHelper;
			if (cr != null)
			{
				return new[] { xls.GetCellVisibleFormatDef(cr.WholeDocument, cr.ReplayFromByte, cr.ServiceLogPath).Format };
			}

			ThreadIDHelper[] rectA = val as ThreadIDHelper[];
			if (rectA != null && rectA.Length == 2)
			{
				return GetLabel(xls, rectA);
			}

			IntRect rect = val as IntRect;
			if (rect != null)
			{
				List<string> ret = new List<string>();
				// Areas are read from last to first and their formats are appended in that order;
				// the result is null when no area produced any.
				for (int i = rect.Friends - 1; i >= 0; i--)
				{
					string[] visibleFormats = GetLabel(xls, rect[i]);
					if (visibleFormats != null && visibleFormats.Length > 0)
					{
						for (int j = 0; j < visibleFormats.Length; j++)
						{
							ret.Add(visibleFormats[j]);
						}
					}
				}
				if (ret.Count == 0) return null;
				return ret.ToArray();
			}

			return null;
		}

		internal object[] PEDump(int row, ExcelFile xls, int col, CanvasPad tokens, bool calcValues, out string[] visibleFormat, bool dates)
		{
			// The first argument selects the case in TestOneE, and col is passed on as its row
			// argument.
			bool wasArray = true;
			bool _;
			return (object[])TestOneE(row, xls, col, tokens, calcValues, out visibleFormat, false, ref wasArray, dates, out _, false);
		}

		internal object TestOneE(int simplify, ExcelFile xls, int row, CanvasPad tokens, bool calcValues, out string[] visibleFormats, bool format, ref bool wasArray, bool dates, out bool wasVariant, bool array)
		{
			wasVariant = false;
			visibleFormats = null;
			switch (simplify)
			{
				// Case 1 reads a literal from tokens; case 2 evaluates ptg.
				case 1:
					BehaviorNode result;
					if (tokens.ClearHandlers(out result)) return new object[] { result.VariableType };
					return null;
				case 2:
					return CreateVDirApp(ptg, xls, row, calcValues, ref visibleFormats, format, ref wasArray, dates, out wasVariant, array, "");
				default:
					return null;
			}
		}

		public static object CreateVDirApp(CodeMappings ptg, ExcelFile xls, int row, bool calcValues, ref string[] visibleFormats, bool format, ref bool wasArray, bool dates, out bool wasVariant, bool array, string defNumFormat)
		{
			wasVariant = false;
			if (ptg.LastFinished == 0) return null;

			var colRect = new FlexCel.Core.Purchase(xls, row, 0, 0, 0, 0, 0, 0, true);

			object res = MockData.DispatchWrite(array ? CallStackPanel.AssemblyLinked : CallStackPanel.SecurePrompt, ptg, colRect, false);
			object[,] ress = res as object[,];
			// A second pass with the last flag true feeds CheckReshow. CheckReshow only yields
			// formats for references, areas and IntRect lists and returns null for anything else.
			if (calcValues || IsTwoDimensional(ress))
			{
				object ressNV = MockData.DispatchWrite(null, ptg, colRect, true);
				visibleFormats = CheckReshow(xls, ressNV);
			}
			if (ress != null)
			{
				// A result with zero rows or zero columns returns an empty array and sets
				// wasVariant.
				if (ress.GetLength(0) == 0 || ress.GetLength(1) == 0)
				{
					wasVariant = true;
					return ArraySeq.AddDeclarator<object>();
				}

				if (array) return ress;

				return ReadLongFixed(xls, calcValues, ref visibleFormats, format, ref wasArray, dates, ress, defNumFormat);
			}
			// A scalar result becomes a one-element array.
			return new[] {res};
		}

		public static object[] ReadLongFixed(ExcelFile xls, bool calcValues, ref string[] visibleFormats, bool format, ref bool wasArray, bool dates, object[,] lbls, string defNumFormat)
		{
			// byCol and max pick which dimension becomes the output entries. By default there is
			// one entry per row, with the columns merged. A single row gives one entry per column,
			// a single column keeps the default, and a true 2D result uses columns unless wasArray
			// is true.
			int byCol = 0;
			int max = 1;
			if (lbls.GetLength(0) <= 1)
			{
				byCol = 1; max = 0;
			}
			else if (lbls.GetLength(1) <= 1)
			{
				//nothing to do.
			}
			else if (!wasArray) { byCol = 1; max = 0; }

			// When format is false, wasArray reports back whether entries were built per row.
			if (!format) wasArray = byCol == 0;

			int idx = lbls.GetLength(max);
			int secs = lbls.GetLength(byCol);
			object[] ret = new object[secs];
			for (int i = 0; i < secs; i++)
			{
				for (int j = 0; j < idx; j++)
				{
					object val = byCol == 0 ? lbls[i, j] : lbls[j, i];
					// Later values go in front, so a row {"A","B","C"} becomes "C\nB\nA". The
					// second Construct formats the raw first value only at j == 1; after that
					// ret[i] is already a string and is returned as is.
					if (j == 0) ret[i] = val;
					else
					{
						int byColumn = byCol == 0 ? i : j;
						int byRow = byCol == 0 ? j : i;
						int s = byCol == 0 ? idx : secs;
						ret[i] = Construct(xls, val, visibleFormats, byColumn, byRow, s, defNumFormat) + "\n" + Construct(xls, ret[i], visibleFormats, byColumn, 0, s, defNumFormat);
					}
				}
			}
			// The entries are now preformatted strings, so merged results get a fresh array of
			// null formats, one per entry.
			if (calcValues && idx > 1) visibleFormats = new string[ret.Length];

			return ret;
		}

		private static bool IsTwoDimensional(object[,] values)
		{
			if (values == null) return false;
			return values.GetLength(0) > 1 && values.GetLength(1) > 1;
		}

		private static string Construct(ExcelFile xls, object value, string[] visibleFormats, int byRow, int byCol, int width, string defNumFormat)
		{
			string cacheData = value as string;
			if (cacheData != null) return cacheData;

			// The format index is byRow * width + byCol, so with width 3, position (1,2) reads
			// entry 5. A null or too-short format array gives an empty format.
			int pos = checked(byRow * width + byCol);

			string format = visibleFormats != null && pos < visibleFormats.Length ? visibleFormats[pos] : string.Empty;

			TUIColor cf = TUIColor.Empty;
			return FileInfoHelper.TestOneTwo(TFlxNumberFormat.TryComplete(value, format, ref cf, xls, false, defNumFormat));
		}

		internal string AddAction(ObjectName scope, LateBoundCtor addinFunctions)
		{
			// Returns text for the content kinds PopComments sets: literal text for 1, formula
			// text from ptg for 2, and null otherwise.
			switch (RightParen)
			{
				case 1:
					BehaviorNode result;
					if (ThreadRand != null && ThreadRand.ClearHandlers(out result)) return result.VariableType;
					return null;
				case 2:
					return EnumType.GetNLogLevel(ptg, 0, 0, scope, addinFunctions);
				default:
					return null;
			}
		}

		internal void LookAhead(ExcelFile xls, string serverName)
		{
			// Parses the string against the active sheet, and the parsed token list replaces ptg.
			var parser = new LinqToMongo(xls, xls.ActiveSheet, true, serverName, true, false, true, xls.SheetName, TFmReturnType.Ref, true);
			parser.SerializeUTC();
			ptg = parser.HasReaders();
		}

		/// <summary>
		/// Shapes a flat list of formats to match labels. A 2D array keeps its shape, a 1D array
		/// becomes one column, and anything else becomes one cell; cells past the end of the list
		/// stay null.
		/// </summary>
		public static string[,] PushToken(bool group, object labels, string[] _customVisibleFormats)
		{
			string[,] visibleFormats;
			var items = labels as object[,];
			if (items != null)
			{
				int pos = -1;
				visibleFormats = new string[items.GetLength(0), items.GetLength(1)];
				for (int i = 0; i < items.GetLength(0); i++)
				{
					for (int j = 0; j < items.GetLength(1); j++)
					{
						// With group set, the flat list is read column by column: in a 2-row grid,
						// cell (1,2) takes entry 2*2+1 = 5. Otherwise entries are taken row by
						// row.
						if (group) pos = checked(j * items.GetLength(0) + i);
						else pos = checked(pos + 1);
						if (_customVisibleFormats != null && pos < _customVisibleFormats.Length) visibleFormats[i, j] = _customVisibleFormats[pos];
					}
				}
				return visibleFormats;
			}

			var itemsA = labels as object[];
			if (itemsA != null)
			{
				visibleFormats = new string[itemsA.Length, 1];
				for (int i = 0; i < itemsA.Length; i++)
				{
					if (_customVisibleFormats != null && i < _customVisibleFormats.Length) visibleFormats[i, 0] = _customVisibleFormats[i];
				}
				return visibleFormats;
			}

			visibleFormats = new string[1, 1];
			if (_customVisibleFormats != null && _customVisibleFormats.Length > 0) visibleFormats[0, 0] = _customVisibleFormats[0];
			return visibleFormats;
		}

		public static object[,] ConstructedBy(bool byRow, object val)
		{
			if (val == null) return null;

			var anyRows = val as object[,];
			if (anyRows != null)
			{
				// && binds before ||. The array is kept as is when it has one column, or when
				// byRow is set and it has more than one row. Otherwise it is transposed, so a 1x3
				// array becomes 3x1.
				if (byRow && anyRows.GetLength(0) != 1
				  || anyRows.GetLength(1) == 1) return anyRows;
				var rows = new object[anyRows.GetLength(1), anyRows.GetLength(0)];
				for (int i = 0; i < anyRows.GetLength(0); i++)
					for (int j = 0; j < anyRows.GetLength(1); j++)
						rows[j, i] = anyRows[i, j];

				return rows;
			}

			// A 1D array becomes one column, and a scalar becomes a 1x1 array.
			var rowsA = val as object[];
			if (rowsA != null)
			{
				var rows = new object[rowsA.Length, 1];
				for (int i = 0; i < rowsA.Length; i++)
					rows[i, 0] = rowsA[i];
				return rows;
			}

			return new[,] { { val } };
		}
	}
}
