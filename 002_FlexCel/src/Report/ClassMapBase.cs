#pragma warning disable 1591

using System;
using System.Collections.Generic;
#if (MONOTOUCH || ANDROID)
#else
#endif
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal static class ClassMapBase
	{
		internal static int RegisterFile(int pos1, int pos2)
		{
			if (pos1 >= 0)
			{
				if (pos2 >= 0) return Math.Min(pos1, pos2);
				return pos1;
			}

			if (pos2 >= 0) return pos2;

			return -1;
		}
		private static void DeleteSuccess(object source, string text, int endPos, ref int startPos, TOneCellValue cellValue)
		{
			object part = text.Substring(startPos, endPos - startPos);
			TRichString richSource = source as TRichString;
			if (richSource != null) part = new TRichString((string)part, richSource, startPos);

			cellValue.RegisterAction(new ThingTwo(cellValue, part));
			startPos = endPos;
		}
		internal static void GetMessageById(string cmd, ref int pos, bool stopAtTagEnd)
		{
			int tagLevel = 0;
			int parenLevel = 0;
			bool inQuotes = false;
			while (pos < cmd.Length)
			{
				if (cmd[pos] == ReportTag.StrQuote)
				{
					if (!inQuotes)
					{
						inQuotes = true;
					}
					else if (pos + 1 < cmd.Length && cmd[pos + 1] == ReportTag.StrQuote)
					{
						pos++;
					}
					else
					{
						inQuotes = false;
					}
				}
				else if (!inQuotes)
				{
					if (cmd[pos] == ReportTag.StrOpenParen)
					{
						parenLevel++;
					}
					else if (cmd[pos] == ReportTag.StrCloseParen)
					{
						parenLevel--;
						if (parenLevel < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, cmd[pos], pos, cmd);
					}
					else if (parenLevel == 0)
					{
						if (cmd.IndexOf(ReportTag.StrOpen, pos, StringComparison.Ordinal) == pos)
						{
							tagLevel++;
						}
						else if (cmd.IndexOf(ReportTag.StrClose, pos, StringComparison.Ordinal) == pos && tagLevel > 0)
						{
							tagLevel--;
							if ((tagLevel == 0) && stopAtTagEnd) break;
							if (tagLevel < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, pos, cmd);
						}
						else if (tagLevel == 0 && cmd[pos] == ReportTag.ParamDelim) break;
					}
				}
				pos++;
			}
			if (inQuotes) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, cmd);
			if (parenLevel > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, cmd);
			if (tagLevel > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, cmd);
		}
		internal static TRichString PutTimeout(TRichString prop)
		{
			if (prop == null) return prop;

			if (prop.Length >= 2)
			{
				if (prop[0] == ReportTag.StrQuote && prop[prop.Length - 1] == ReportTag.StrQuote) return prop.Substring(1, prop.Length - 2);
			}
			return prop;
		}
		internal static object CompileResults(ExcelFile workbook, TRichString value, ref int xf)
		{
			if (value == null) return null;

			if (value.Length >= 2)
			{
				if (value[0] == ReportTag.StrQuote && value[value.Length - 1] == ReportTag.StrQuote) return value.Substring(1, value.Length - 2);
			}

			return workbook.ConvertString(value, ref xf);
		}
		internal static void NormalIf(TRichString sourceString, out string tagName, out TRichString tagParams)
		{
			string sourceText = sourceString.ToString();
			int parenPos = sourceText.IndexOf(ReportTag.StrOpenParen);
			if (parenPos < 0) parenPos = sourceText.Length;
			tagName = sourceText.Substring(0, parenPos).Trim().ToUpperInvariant();

			tagParams = new TRichString();
			if (parenPos + 1 < sourceText.Length)
			{
				tagParams = sourceString.Substring(parenPos).Trim();
				if (tagParams[0] != ReportTag.StrOpenParen || tagParams[tagParams.Length - 1] != ReportTag.StrCloseParen)
				{
					tagName = sourceText;
					tagParams = new TRichString();
					return;
				}
				tagParams = tagParams.Substring(1, tagParams.Length - 2);
			}
		}
		private static bool GetValidators(TRichString tag, out string tagName, out TRichString tagParams, ref TValueType tagType)
		{
			NormalIf(tag, out tagName, out tagParams);

			return ReportTag.TryGetTag(tagName, out tagType);
		}
		internal static void GetFrom(TRichString tag, TRichString tagParams, TRichString[] args)
		{
			TestSkip(tag, tagParams, args, false);
		}
		internal static void TestSkip(TRichString tag, TRichString tagParams, TRichString[] args, bool optional)
		{
			int pos = 0;
			for (int i = 0; i < args.Length; i++)
			{
				int start = pos;
				GetMessageById(tagParams.ToString(), ref pos, false);
				if (pos > tagParams.Length)
				{
					if (optional) return;
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag.ToString());
				}
				args[i] = tagParams.Substring(start, pos - start);
				pos++; //skip paramdelim
			}

			if (pos < tagParams.Length)	FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag.ToString());
		}
		internal static void OnSwitchMode(TRichString tag, TRichString tagParams, List<TRichString> list)
		{
			int pos = 0;
			do
			{
				int start = pos;
				GetMessageById(tagParams.ToString(), ref pos, false);
				if (pos <= tagParams.Length) list.Add(tagParams.Substring(start, pos - start));

                pos++; //skip paramdelim
			} while (pos <= tagParams.Length); // When pos == length, we also have to add an empty element.
		}
		internal static NativeJob SetRefValue(string rangeType, string tag)
		{
			if (string.Equals(rangeType, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return NativeJob.Initial;
			if (string.Equals(rangeType, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return NativeJob.AclWrite;
			if (string.Equals(rangeType, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return NativeJob.EventId1;
			if (string.Equals(rangeType, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return NativeJob.Rankdir;
			if (string.Equals(rangeType, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase)) return NativeJob.QueriedType;

			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, rangeType, tag);

			return NativeJob.ChatWrite;
		}
		private static EventProps LogException(TypeIcon expression, TRichString tag, TRichString tagParams, ExcelFile workbook, NonceDataTable data, BsonBinaryType band, FlexCelReport report)
		{
			List<TRichString> list = new List<TRichString>();
			int xf = -1;
			OnSwitchMode(tag, tagParams, list);
			EventProps parameters = null;
            if (expression.Importer != null && expression.Importer.Length > 0)
            {
                parameters = new EventProps();
                if (list.Count < expression.Importer.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag.ToString());
                if (list.Count > expression.Importer.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag.ToString());
                for (int i = 0; i < expression.Importer.Length; i++) parameters.Add(expression.Importer[i].Trim(), SafelyDispose(CompileResults(workbook, list[i], ref xf), workbook, data, xf, band, report));
            }
            else
            {
                if (tagParams.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag);
            }
			return parameters;
		}
#pragma warning disable CS8604
        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "This will propagate to all classes in FlexCelReport, which isn't AOT compatible anyway.")]
        [UnconditionalSuppressMessage("AOT", "IL3050:Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality when AOT compiling.", Justification = "This will propagate to all classes in FlexCelReport, which isn't AOT compatible anyway.")]
		internal static TOneCellValue SafelyDispose(object value, ExcelFile workbook, NonceDataTable data, int xf, BsonBinaryType band, FlexCelReport report)
        {
            return BitwiseAndTest(value, workbook, data, xf, band, report, false, 0, 0);
		}

		[RequiresUnreferencedCode("Part of FlexCelReport")]
		[RequiresDynamicCode("Part of FlexCelReport")]
		internal static TOneCellValue BitwiseAndTest(object value, ExcelFile workbook, NonceDataTable data, int xf, BsonBinaryType band, FlexCelReport report, bool flag, int offset1, int offset2)
		{
			SymbolicValue values = null;
			if (report != null) values = report.UrlRegex;
			LayersPad expressions = null;
			if (report != null) expressions = report.ExpiryDate;
			CharSerializer userFunctions = null;
			if (report != null) userFunctions = report.ClassNameRegex;

			TOneCellValue result = new TOneCellValue(workbook);
			result.BytesPerRead = xf;
			result.ActiveRoute = new ReduceProduct(null, null);
			result.EnumValue = new ReduceProduct(null, null);
			result.IsAuthorized = null;
			result.HTBOTTOMRIGHT = null;
			result.ChildNode = null;
			result.DomainToken = null;

			if (!(value is string) && !(value is TRichString))
			{
				result.RegisterAction(new ThingTwo(result, value));
				return result;
			}

			string text = value.ToString();
			TRichString richText = value as TRichString;
			if (richText == null) richText = new TRichString(text);

			int pos = 0;
			do
			{
				int tagStart = text.IndexOf(ReportTag.StrOpen, pos, StringComparison.Ordinal);
				int otherStart = -1;
				int nextPos = RegisterFile(tagStart, otherStart);

				if (nextPos != pos)
				{
					if (nextPos < 0) nextPos = text.Length;
					DeleteSuccess(value, text, nextPos, ref pos, result);
					continue;
				}
				else
				{
					int tagEnd = nextPos;
					int prefixLen = 0;
					int suffixLen = 0;
					if (nextPos == tagStart)
					{
						GetMessageById(text, ref tagEnd, true);
						suffixLen = 1;
						prefixLen = ReportTag.StrOpen.Length;
						if (nextPos + ReportTag.StrOpen.Length < text.Length && text[nextPos + ReportTag.StrOpen.Length] == '#') prefixLen++;
					}
					else
					{
						tagEnd = text.Length - 1;
						prefixLen = 2;
					}
					if (tagEnd < 0)
					{
						DeleteSuccess(value, text, text.Length, ref pos, result);
						continue;
					}
					else
					{
						TRichString tag = richText.Substring(pos + prefixLen, tagEnd - (pos + prefixLen) - suffixLen + 1);
						TRichString tagParams = null;
						string tagName = string.Empty;
						TValueType tagType = TValueType.Comment;
						if (GetValidators(tag, out tagName, out tagParams, ref tagType))
						{
							switch (tagType)
							{
								case TValueType.Comment:
									break;
								case TValueType.Hyperlink:
									break;
								case TValueType.IF:
									result.RegisterAction(EnumHelper.CreateLookupY(workbook, data, xf, band, report, result, tag, tagParams));
									break;
								case TValueType.IFS:
									result.RegisterAction(BasicBehavior.TestAndGtLt(workbook, data, xf, band, report, result, tag, tagParams));
									break;
								case TValueType.SWITCH:
									result.RegisterAction(AXmlDocument.TestCompareTo(workbook, data, xf, band, report, result, tag, tagParams));
									break;

								case TValueType.Evaluate:
									result.RegisterAction(SsaForm.Activate(tag.ToString(), tagParams, result, workbook, band, report, data));
									break;
								case TValueType.Equal:
									result.RegisterAction(SybevoEncoder.AddRight(workbook, data, xf, band, report, tag.ToString(), result, tagParams, -1));
									break;
								case TValueType.Preprocess:
									result.OperationsRaw = true;
									break;
								case TValueType.Defined:
									result.RegisterAction(new GoToStatement(result, tag, tagParams, data, report, band));
									break;
								case TValueType.DefinedFormat:
									if (report == null) break;
									int formatXf = -1;
									TOneCellValue formatValue = SafelyDispose(tagParams.ToString(), workbook, data, formatXf, band, report);
									ReduceProduct formatSize = new ReduceProduct(report.Update, report.DefaultSize);
									result.RegisterAction(PdbLine.Packages(tag.ToString(), result, formatValue, formatSize));
									break;
								case TValueType.FormatCell:
									if (report == null) break;
									List<TRichString> cellArgs = new List<TRichString>();
									OnSwitchMode(tag, tagParams, cellArgs);
									if (cellArgs.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag.ToString());
									int cellXf = -1;
									TOneCellValue cellFormat = SafelyDispose(cellArgs[0].ToString(), workbook, data, cellXf, band, report);
									TOneCellValue[] cellParams = BindSetIndex(workbook, data, band, report, cellArgs, 1);
									ReduceProduct cellSize = new ReduceProduct(report.Update, report.DefaultSize);
									result.RegisterAction(TransformToSsa.BuildClaims(tag.ToString(), result, new CObjectId(cellSize, null, cellFormat, cellParams, offset1, offset2)));
									break;
								case TValueType.Html:
									TRichString[] htmlArgs = new TRichString[1];
									GetFrom(tag, tagParams, htmlArgs);
									bool htmlEncode = false;
									if (string.Equals(htmlArgs[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
									{
										htmlEncode = true;
									}
									else if (!string.Equals(htmlArgs[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
									{
										FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, htmlArgs[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
									}
									result.RegisterAction(new UriUtil(tag.ToString(), result, htmlEncode));
									break;
								case TValueType.FormatRange:
									if (report == null) break;
									List<TRichString> rangeArgs = new List<TRichString>();
									OnSwitchMode(tag, tagParams, rangeArgs);
									if (rangeArgs.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag.ToString());

									int rangeXf = -1;
									TOneCellValue rangeValue = SafelyDispose(rangeArgs[0].ToString(), workbook, data, rangeXf, band, report);
									TOneCellValue rangeFormat = SafelyDispose(rangeArgs[1].ToString(), workbook, data, rangeXf, band, report);
									TOneCellValue[] rangeParams = BindSetIndex(workbook, data, band, report, rangeArgs, 2);

									ReduceProduct rangeSize = new ReduceProduct(report.Update, report.DefaultSize);
									result.RegisterAction(new CancelStrings(tag.ToString(), result, new CObjectId(rangeSize, rangeValue, rangeFormat, rangeParams, offset1, offset2)));
									break;
								case TValueType.FormatRow:
									if (report == null) break;
									List<TRichString> rowArgs = new List<TRichString>();
									OnSwitchMode(tag, tagParams, rowArgs);
									if (rowArgs.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag.ToString());
									int rowXf = -1;
									TOneCellValue rowFormat = SafelyDispose(rowArgs[0].ToString(), workbook, data, rowXf, band, report);
									result.IsAuthorized = rowFormat;
									result.ChildNode = BindSetIndex(workbook, data, band, report, rowArgs, 1);
									ReduceProduct rowSize = new ReduceProduct(report.Update, report.DefaultSize);
									result.ActiveRoute = rowSize;
									result.RegisterAction(new SystemTime(tag.ToString(), tagType, -1));
									break;
								case TValueType.FormatCol:
									if (report == null) break;
									List<TRichString> colArgs = new List<TRichString>();
									OnSwitchMode(tag, tagParams, colArgs);
									if (colArgs.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag.ToString());
									int colXf = -1;
									TOneCellValue colFormat = SafelyDispose(colArgs[0].ToString(), workbook, data, colXf, band, report);
									result.HTBOTTOMRIGHT = colFormat;
									result.DomainToken = BindSetIndex(workbook, data, band, report, colArgs, 1);
									ReduceProduct colSize = new ReduceProduct(report.Update, report.DefaultSize);
									result.EnumValue = colSize;
									result.RegisterAction(new SystemTime(tag.ToString(), tagType, -1));
									break;
								case TValueType.RowHeight:
									TRichString[] rowHeightArgs = new TRichString[5];
									TestSkip(tag, tagParams, rowHeightArgs, true);
									result.RegisterAction(new MessageBus(tag.ToString(), result, rowHeightArgs, workbook, data, band, report));
									break;
								case TValueType.ColumnWidth:
									TRichString[] colWidthArgs = new TRichString[5];
									TestSkip(tag, tagParams, colWidthArgs, true);
									result.RegisterAction(new AttributeRoute(tag.ToString(), result, colWidthArgs, workbook, data, band, report));
									break;
								case TValueType.SheetVisible:
									TRichString[] sheetVisibleArgs = new TRichString[1];
									TestSkip(tag, tagParams, sheetVisibleArgs, false);
									result.RegisterAction(new SQLiteCommand(tag.ToString(), result, sheetVisibleArgs, workbook, data, band, report));
									break;
								case TValueType.AutofitSettings:
									TRichString[] autofitArgs = new TRichString[5];
									TestSkip(tag, tagParams, autofitArgs, true);
									result.RegisterAction(new TcpServiceType(tag.ToString(), result, autofitArgs[0].ToString().Trim(),
										CustomLanguage.GetSecondaries(autofitArgs[1]).Trim(), CustomLanguage.GetSecondaries(autofitArgs[2]).Trim(), CustomLanguage.GetSecondaries(autofitArgs[3]).Trim(), CustomLanguage.GetSecondaries(autofitArgs[4]).Trim()));
									break;
								case TValueType.DeleteRange:
									int deleteXf = -1;
									TRichString[] deleteArgs = new TRichString[2];
									GetFrom(tag, tagParams, deleteArgs);
									result.RegisterAction(new GroupMatcher(tag.ToString(),
										result, new FlexCel.Core.CollectionInfo(SafelyDispose(deleteArgs[0].ToString(), workbook, data, deleteXf, band, report),
											SetRefValue(deleteArgs[1].ToString(), tag.ToString()),
											offset1, offset2)));
									break;
								case TValueType.DeleteRow:
									if (ReadAppendLock(tag, tagParams))
									{
										result.RegisterAction(new LRUItem(tag.ToString(), result, new WhileStatement(0, 1, FlxConsts.Max_Columns + 1, 0)));
									}
									else
									{
										result.RegisterAction(new LRUItem(tag.ToString(), result, new WhileStatement(0, band.Devices.Left, band.Devices.Right, 0)));
									}
									break;
								case TValueType.DeleteCol:
									if (ReadAppendLock(tag, tagParams))
									{
										result.RegisterAction(new FromDouble(tag.ToString(), result, new BlendConstant(0, 1, FlxConsts.Max_Rows + 1, 0)));
									}
									else
									{
										result.RegisterAction(new FromDouble(tag.ToString(), result, new BlendConstant(0, band.Devices.Top, band.Devices.Bottom, 0)));
									}
									break;
								case TValueType.MergeRange:
									TRichString[] mergeArgs = new TRichString[1];
									GetFrom(tag, tagParams, mergeArgs);
									result.RegisterAction(new Runner(workbook, data, band, report, tag.ToString(), result, mergeArgs[0].ToString()));
									break;
								case TValueType.Formula:
									result.RegisterAction(new FlushFn(tag.ToString(), result));
									break;
								case TValueType.Ref:
									List<TRichString> refArgs = new List<TRichString>();
									OnSwitchMode(tag, tagParams, refArgs);
									result.RegisterAction(new UnquoteReader(workbook, data, band, report, result, tag.ToString(), refArgs));
									break;
								case TValueType.ImgSize:
									result.RegisterAction(NullHttp.InvokeOnError(workbook, data, band, report, result, tag, tagParams));
									break;
								case TValueType.ImgPos:
									result.RegisterAction(Scanline.RelocateSymURL(workbook, data, band, report, result, tag, tagParams));
									break;
								case TValueType.ImgFit:
									result.RegisterAction(MD5Util.TestFrozenCopy(workbook, data, band, report, result, tag, tagParams));
									break;
								case TValueType.ImgDelete:
									result.RegisterAction(new TDeferredAction(CustomLanguage.GetSecondaries(tag), result));
									break;
								case TValueType.Lookup:
									result.RegisterAction(MetadataType.RaiseTick(workbook, data, band, report, result, tag, tagParams));
									break;
								case TValueType.Array:
									result.RegisterAction(HostBase.GetAddress(workbook, data, band, report, result, tag, tagParams));
									break;
								case TValueType.Include:
									if (report != null) result.RegisterAction(ModuleRefTable.GetCellBox(workbook, data, band, report, result, tag, tagParams));
									else result.RegisterAction(new SystemTime(tag.ToString(), tagType, -1));
									break;

								case TValueType.Regex:
									result.RegisterAction(AppBase.GetXmlRoot(workbook, data, xf, band, report, result, tag, tagParams));
									break;

								case TValueType.HPageBreak:
									result.RegisterAction(new FlexCel.Core.HueFunction(tag.ToString(), result));
									break;
								case TValueType.VPageBreak:
									result.RegisterAction(new QuartzServer(tag.ToString(), result));
									break;

								case TValueType.AutoPageBreaks:
									result.RegisterAction(RedFunction.HasLineInfo(tag, result, tagParams));
									break;
								case TValueType.Aggregate:
									result.RegisterAction(SimpleFunction.LoadPlugins(workbook, data, xf, result, tag, tagParams, band, report));
									break;
								case TValueType.List:
									result.RegisterAction(FileUtils.PositionMenu(workbook, data, xf, result, tag, tagParams, band, report));
									break;
                                case TValueType.DbValue:
                                    result.RegisterAction(ReplayProxy.AddToHashtable(workbook, data, xf, result, tag, tagParams, band, report));
                                    break;

                                case TValueType.SwapChartSeries:
                                    result.RegisterAction(ClassD.TryHandlePaste(workbook, data, xf, result, tag, tagParams, band, report));
                                    break;

								default:
									result.RegisterAction(new SystemTime(tag.ToString(), tagType, -1));
									break;
							}
						}
						else
						{
							int rtfRunIndex = -1;
							if (tag.RTFRunCount > 0 && tag.RTFRun(0).FirstChar == 0) rtfRunIndex = tag.RTFRun(0).FontIndex;

							string cmd = tagName;
                            int delimPos = cmd.IndexOf(ReportTag.ParamDelim);
							string db = delimPos < 0 ? cmd : cmd.Substring(0, delimPos);

							TOneCellValue cachedValue;
							int tableSeparatorPos = tag.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
							if ((tableSeparatorPos < 0) || tagParams.Length > 0)
							{
								if (data.DivInteger != null && data.DivInteger.TryGetValue(db, out cachedValue)) result.RegisterAction(new SybevoEncoder(tag.ToString(), result, cachedValue, rtfRunIndex));
								else if (expressions != null && expressions.ContainsKey(db))
								{
									data.RecoveryMode++;
									if (data.RecoveryMode > report.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, db);
									TypeIcon expression = expressions[db];
									EventProps expressionParams = LogException(expression, tag, tagParams, workbook, data, band, report);
									result.RegisterAction(new SybevoEncoder(tag.ToString(), result, SafelyDispose(expression.QuickEdit, workbook, new NonceDataTable(data.RecoveryMode, expressionParams), xf, band, report), rtfRunIndex));
									data.RecoveryMode--;
								}
								else if (values != null && values.ContainsKey(db)) result.RegisterAction(new TokenHelpers(tag.ToString(), result, values[db], rtfRunIndex));
                                else if (userFunctions != null && userFunctions.ContainsKey(db)) result.RegisterAction(RequestSpec.AddToBookmarks(workbook, data, band, report, userFunctions[db], result, tag, tagParams, rtfRunIndex));
                                else if (delimPos >= 0)
								{
									TRichString rtfDbDescriptor = tag.Substring(delimPos + 1);
									result.RegisterAction(new SybevoEncoder(tag.ToString(CultureInfo.InvariantCulture), result, SafelyDispose(CompileResults(workbook, rtfDbDescriptor, ref xf), workbook, data, xf, band, report), rtfRunIndex));
								}
                                else if (tableSeparatorPos > 0) result.RegisterAction(NetworkUser.OnNextFork(workbook, data, xf, result, tag, band, rtfRunIndex, report, flag));
								else
								{
									FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, db);
								}
							}
                            else
							{
								result.RegisterAction(NetworkUser.OnNextFork(workbook, data, xf, result, tag, band, rtfRunIndex, report, flag));
							}
						}
                        pos = tagEnd + 1;
                    }
                }
			}
            while (pos < text.Length);

			return result;
		}
#pragma warning restore CS8604

		private static TOneCellValue[] BindSetIndex(ExcelFile workbook, NonceDataTable data, BsonBinaryType band, FlexCelReport report, List<TRichString> args, int firstArg)
		{
			TOneCellValue[] values = new TOneCellValue[args.Count - firstArg];

			int xf = -1;
			for (int i = 0; i < values.Length; i++) values[i] = SafelyDispose(CompileResults(workbook, args[i + firstArg], ref xf), workbook, data, xf, band, report);

			return values;
		}
		private static bool ReadAppendLock(TRichString tag, TRichString tagParams)
		{
			List<TRichString> lstRowCol = new List<TRichString>();
			OnSwitchMode(tag, tagParams, lstRowCol);

			bool deleteRelative = true;
			if (lstRowCol.Count == 1)
			{
				string txtIsRow = CustomLanguage.GetSecondaries(lstRowCol[0]);
				if ((txtIsRow == null) || (txtIsRow.Trim().Length == 0) || string.Equals(txtIsRow, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
				{
					deleteRelative = true;
				}
				else if (string.Equals(txtIsRow, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
				{
					deleteRelative = false;
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, txtIsRow, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
				}
			}
			else
			{
				if (lstRowCol.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag.ToString());
				deleteRelative = true;
			}
			return deleteRelative;
		}
	}
}
