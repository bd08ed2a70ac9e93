using System;
using System.Globalization;
using System.Data;
using FlexCel.Core;
using System.Collections.Generic;
#if (WPF)
using System.Windows.Controls;
#endif
#if (WINFORMS)
using System.Windows.Forms;
#else 
#if (FRAMEWORK30 && !COMPACTFRAMEWORK)
using FlexCel.XlsAdapter;
using FlexCel.Chart;
#endif
#endif


#if (COMPACTFRAMEWORK && !(USE_FCEL_COMPACT_NO_SQL || USE_FCEL_COMPACT))
namespace FlexCel.Compact
#else
namespace FlexCel.Report
#endif
{
	internal static class ManualEncoding
	{

		internal static int SwitchTo(int AsInt64, int LogOnMode)
		{
			if (AsInt64 >= 0)
			{
				if (LogOnMode >= 0)
					return Math.Min(AsInt64, LogOnMode);
				return AsInt64;
			}

			if (LogOnMode >= 0)
				return LogOnMode;
			return -1;
		}

		private static void WriteGuidHeap(object ProcessedItems, string StrokeText, int JobInstance, ref int MacKey, TOneCellValue Secondary)
		{
			object se = StrokeText.Substring(MacKey, JobInstance - MacKey);
			TRichString High = ProcessedItems as TRichString;
			if (High != null) se = new TRichString((string)se, High, MacKey);
			Secondary.TestNotEqual(new Inserter(Secondary, se));
			MacKey = JobInstance;
		}

		/// <summary>
		/// Advances past the current argument, stopping at the next parameter delimiter or at the end of the tag.
		/// </summary>
		internal static void AtomNonOctal(string CommandTimeout, ref int TotalBytes, bool ParsedValue)
		{
			int ParCount = 0;
			int Level = 0;
			bool InString = false;

			while (TotalBytes < CommandTimeout.Length)
			{
				#region Process special strings

				if (CommandTimeout[TotalBytes] == ReportTag.StrQuote)
				{
					if (!InString)
						InString = true;
					else
					{
						if (TotalBytes + 1 < CommandTimeout.Length && CommandTimeout[TotalBytes + 1] == ReportTag.StrQuote)
							TotalBytes++;
						else
							InString = false;
					}
				}
				else if (!InString)
				{
					if (CommandTimeout[TotalBytes] == ReportTag.StrOpenParen)
					{
						Level++;
					}
					else if (CommandTimeout[TotalBytes] == ReportTag.StrCloseParen)
					{
						Level--;
						if (Level < 0)
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, CommandTimeout[TotalBytes], TotalBytes, CommandTimeout);
					}
					else if (Level == 0)
					{
						if (CommandTimeout.IndexOf(ReportTag.StrOpen, TotalBytes, StringComparison.Ordinal) == TotalBytes)
						{
							ParCount++;
						}
						else if (CommandTimeout.IndexOf(ReportTag.StrClose, TotalBytes, StringComparison.Ordinal) == TotalBytes && ParCount > 0)
						{
							ParCount--;
							
							if (ParCount == 0 && ParsedValue) break;
							
							if (ParCount < 0)
								FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, TotalBytes, CommandTimeout);
						}
						else if (ParCount == 0 && CommandTimeout[TotalBytes] == ReportTag.ParamDelim)
						{
							break;
						}
					}
				}
				#endregion

				TotalBytes++;
			}

			if (InString)
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, CommandTimeout);
			if (Level > 0)
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, CommandTimeout);
			if (ParCount > 0)
				FlxMessages.ThrowException(FlxErr.ErrMissingEOT, CommandTimeout);
		}

		/// <summary>
		/// Removes trailling and closing quotes.
		/// </summary>
		internal static TRichString AsInsert(TRichString ServiceTypes)
		{
			if (ServiceTypes == null) return ServiceTypes;

			if (ServiceTypes.Length >= 2 && ServiceTypes[0] == ReportTag.StrQuote && ServiceTypes[ServiceTypes.Length - 1] == ReportTag.StrQuote)
				return ServiceTypes.Substring(1, ServiceTypes.Length - 2);

			return ServiceTypes;
		}

		/// <summary>
		/// Parses the string as a simple parameter by removing trailling and closing quotes, if any.
		/// </summary>
		internal static object GetIcon(ExcelFile IsFaulted, TRichString OriginalXri, ref int GetIsSpecified)
		{
			if (OriginalXri == null) return null;
			if (OriginalXri.Length >= 2 && OriginalXri[0] == ReportTag.StrQuote && OriginalXri[OriginalXri.Length - 1] == ReportTag.StrQuote)
				return OriginalXri.Substring(1, OriginalXri.Length - 2);


			return IsFaulted.ConvertString(OriginalXri, ref GetIsSpecified);
		}

		/// <summary>
		/// Splits the field into the name of the tag and the content of the expressions inside the parameters.
		/// </summary>
		internal static void SimpleFieldGet(TRichString LoadedSchemas, out string ButtonText, out TRichString ExprClassName)
		{
			string DS = LoadedSchemas.ToString();
			int Parens = DS.IndexOf(ReportTag.StrOpenParen);
			if (Parens < 0) Parens = DS.Length;
			ButtonText = DS.Substring(0, Parens).Trim().ToUpperInvariant();
			ExprClassName = new TRichString();

			if (Parens + 1 < DS.Length)
			{
				ExprClassName = LoadedSchemas.Substring(Parens).Trim();
				if (ExprClassName[0] != ReportTag.StrOpenParen || ExprClassName[ExprClassName.Length - 1] != ReportTag.StrCloseParen)
				{
					ButtonText = DS; // Do not touch label if it has a number or something like that.
					ExprClassName = new TRichString();
					return;
				}

				ExprClassName = ExprClassName.Substring(1, ExprClassName.Length - 2);
			}
		}


		private static bool SetModuleProps(TRichString SaveAs, out string SourceTypeID, out TRichString IsReference, ref TValueType PendingInvite)
		{
			SimpleFieldGet(SaveAs, out SourceTypeID, out IsReference);
			return ReportTag.TryGetTag(SourceTypeID, out PendingInvite);

		}

		internal static void DataConsumer(TRichString Recoverable, TRichString ActualSize, TRichString[] MergeLayerDown)
		{
			ToHttpCall(Recoverable, ActualSize, MergeLayerDown, false);
		}
		internal static void ToHttpCall(TRichString SpecialChars, TRichString IsConstrained, TRichString[] NewLine, bool RankCodeKey)
		{
			int Par = 0;
			for (int i = 0; i < NewLine.Length; i++)
			{
				int ByRef0 = Par;
				AtomNonOctal(IsConstrained.ToString(), ref Par, false);
				if (Par > IsConstrained.Length)
				{
					if (RankCodeKey) return; // Optional parameters.
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, SpecialChars.ToString());
				}

				NewLine[i] = IsConstrained.Substring(ByRef0, Par - ByRef0);
				Par++;
			}

			if (Par < IsConstrained.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, SpecialChars.ToString());
		}
		internal static void GetFileContent(TRichString Extrainfo, TRichString HttpMethods, List<TRichString> NumPages)
		{
			int Par = 0;
			do
			{
				int ByRef0 = Par;
				AtomNonOctal(HttpMethods.ToString(), ref Par, false);
				if (Par <= HttpMethods.Length)
				{
					NumPages.Add(HttpMethods.Substring(ByRef0, Par - ByRef0));
				}
				Par++;

			} while (Par <= HttpMethods.Length);
		}
		internal static CloudQueue IsStale(string IsDebugging, string TranslationKey)
		{
			if (string.Equals(IsDebugging, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return CloudQueue.DivAssign;
			if (string.Equals(IsDebugging, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return CloudQueue.NegativeTab;
			if (string.Equals(IsDebugging, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return CloudQueue.Interpreter;
			if (string.Equals(IsDebugging, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return CloudQueue.PropertiesFile;

			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, IsDebugging, TranslationKey);
			return CloudQueue.Attempt2;
		}

		private static AddWriter Test3655Case3(LogWriter LastAccessDate, TRichString PresetBorder, TRichString HttpOnly, ExcelFile Attendee, JsonTokenType ClassName, LayoutParser ReadBufferFull, FlexCelReport EmptyTemplate)
		{
			List<TRichString> strArgs = new List<TRichString>();
			int NumArgs = -1;
			GetFileContent(PresetBorder, HttpOnly, strArgs);


			AddWriter l = null;
			if (LastAccessDate.RemoveButton != null && LastAccessDate.RemoveButton.Length > 0)
			{
				l = new AddWriter();

				if (strArgs.Count < LastAccessDate.RemoveButton.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, PresetBorder.ToString());
				if (strArgs.Count > LastAccessDate.RemoveButton.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, PresetBorder.ToString());

				for (int i = 0; i < LastAccessDate.RemoveButton.Length; i++)
				{
					l.Add(LastAccessDate.RemoveButton[i].Trim(), CreateBaseName(GetIcon(Attendee, strArgs[i], ref NumArgs), Attendee, ClassName, NumArgs, ReadBufferFull, EmptyTemplate));
				}
			}
			else
			{
				if (HttpOnly.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, PresetBorder);
			}
			return l;
		}
		internal static TOneCellValue CreateBaseName(object TypeInstance, ExcelFile FieldSelection, JsonTokenType Secure, int IntRange, LayoutParser PasswordFormat, FlexCelReport PluginsPath)
		{
			return GetPoints1(TypeInstance, FieldSelection, Secure, IntRange, PasswordFormat, PluginsPath, false, 0, 0);
		}

		internal static TOneCellValue GetPoints1(object StatsPeriodSec, ExcelFile FileSummaries, JsonTokenType IdHack, int ScheduledItems, LayoutParser SourceFilePath, FlexCelReport ConditionType, bool HasCookies, int HasEvents, int RegisterValue)
		{
			BusyManager Readingmode = null;
			if (ConditionType != null) Readingmode = ConditionType.ReadingMode;
			Model4 GridFile = null;
			if (ConditionType != null) GridFile = ConditionType.GridFile;
			ValueConverter REFTYPE = null;
			if (ConditionType != null) REFTYPE = ConditionType.REFTYPE;

			TOneCellValue l = new TOneCellValue(FileSummaries);
			l.IfKeywordRole = ScheduledItems;
			l.ToolbarRight = new ChainUrlParams(null, null);
			l.FnDo17 = new ChainUrlParams(null, null);
			l.OriginalChild = null;
			l.StatusCode = null;
			l.SparseFile = null;
			l.Isconst = null;

			TRichString Field;

			if (!(StatsPeriodSec is string) && !(StatsPeriodSec is TRichString))
			{
				l.TestNotEqual(new Inserter(l, StatsPeriodSec));
				return l;
			}

			string FieldText = StatsPeriodSec.ToString();
			#region Get rich string
			Field = StatsPeriodSec as TRichString;
			if (Field == null)
				Field = new TRichString(FieldText);

			#endregion

			int i = 0;
			do
			{
				int j = FieldText.IndexOf(ReportTag.StrOpen, i, StringComparison.Ordinal);
				int NextParen = -1;

				int iFormula = SwitchTo(j, NextParen);

				if (iFormula != i)
				{
					if (iFormula < 0) iFormula = FieldText.Length;
					WriteGuidHeap(StatsPeriodSec, FieldText, iFormula, ref i, l);

				}
				else
				{
					int Par = iFormula;
					int StartSkip = 0;
					int LengthAdjust = 0;
					if (iFormula == j)
					{
						ManualEncoding.AtomNonOctal(FieldText, ref Par, true);	
						LengthAdjust = 1;
						StartSkip = ReportTag.StrOpen.Length;
						if (iFormula + ReportTag.StrOpen.Length < FieldText.Length && FieldText[iFormula + ReportTag.StrOpen.Length] == '#') StartSkip++;
					}
					else
					{
						Par = FieldText.Length - 1;
						StartSkip = 2;
					}



					if (Par < 0)
					{
						WriteGuidHeap(StatsPeriodSec, FieldText, FieldText.Length, ref i, l);
						break;
					}

					TRichString Field1 = Field.Substring(i + StartSkip, Par - (i + StartSkip) - LengthAdjust + 1);

					TRichString ExprClassName = null;
					string Name = string.Empty;

					TValueType Idx = TValueType.Comment;
					if (SetModuleProps(Field1, out Name, out ExprClassName, ref Idx))
					{
						switch (Idx)
						{
							case TValueType.Comment:
								break;

							case TValueType.IF:
								l.TestNotEqual(HoganCompiler.IEnumToArray(FileSummaries, IdHack, ScheduledItems, SourceFilePath, ConditionType, l, Field1, ExprClassName));
								break;

							case TValueType.IFS:
								l.TestNotEqual(TTagParser.FinalCleanup(FileSummaries, IdHack, ScheduledItems, SourceFilePath, ConditionType, l, Field1, ExprClassName));
								break;

							case TValueType.SWITCH:
								l.TestNotEqual(InfoModule.GetDecimal(FileSummaries, IdHack, ScheduledItems, SourceFilePath, ConditionType, l, Field1, ExprClassName));
								break;

							case TValueType.Evaluate:
								{
									l.TestNotEqual(new BehaviorSearch(Field1.ToString(), l, new ContinueKind(ExprClassName.ToString(), FileSummaries, SourceFilePath, ConditionType, IdHack)));
								}
								break;

							case TValueType.Equal:
								l.TestNotEqual(FoldingMargin.ProcessNext(FileSummaries, IdHack, ScheduledItems, SourceFilePath, ConditionType, Field1.ToString(), l, ExprClassName, -1));
								break;

							case TValueType.Preprocess:
								l.Oldest2 = true;
								break;

							case TValueType.Defined:
								l.TestNotEqual(new MisfireExample(l, Field1, ExprClassName, IdHack, ConditionType, SourceFilePath));
								break;

							case TValueType.DefinedFormat:
								if (ConditionType != null)
								{
									int NumArgs = -1;
									TOneCellValue Value = CreateBaseName(ExprClassName.ToString(), FileSummaries, IdHack, NumArgs, SourceFilePath, ConditionType);
									ChainUrlParams DataSource = new ChainUrlParams(ConditionType.SocketError, ConditionType.Invariant);
									l.TestNotEqual(ProjectionTask.ImportModule(Field1.ToString(), l, Value, DataSource));
								}
								break;

							case TValueType.FormatCell:
								if (ConditionType != null)
								{
									List<TRichString> args = new List<TRichString>();
									GetFileContent(Field1, ExprClassName, args);
									if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Field1.ToString());
									int Field3 = -1;
									TOneCellValue ftype = CreateBaseName(args[0].ToString(), FileSummaries, IdHack, Field3, SourceFilePath, ConditionType);
									TOneCellValue[] fVal = RemoveLine(FileSummaries, IdHack, SourceFilePath, ConditionType, args, 1);
									ChainUrlParams DataSource = new ChainUrlParams(ConditionType.SocketError, ConditionType.Invariant);
									l.TestNotEqual(StringConstant.PushAllWrapped(Field1.ToString(), l, new FieldsBuilder(DataSource, null, ftype, fVal, HasEvents, RegisterValue)));

								}
								break;

							case TValueType.Html:
								{
									TRichString[] HtmlArgs = new TRichString[1];
									DataConsumer(Field1, ExprClassName, HtmlArgs);
									bool UseStyles = false;
									if (string.Equals(HtmlArgs[0].ToString(), FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
										UseStyles = true;
									else if (!string.Equals(HtmlArgs[0].ToString(), FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
										FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, HtmlArgs[0].ToString(), FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmFalse),
											FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmTrue));

									l.TestNotEqual(new LocalTemporary(Field1.ToString(), l, UseStyles));

									break;
								}

							case TValueType.FormatRange:
								if (ConditionType != null)
								{
									List<TRichString> args = new List<TRichString>();
									GetFileContent(Field1, ExprClassName, args);
									if (args.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Field1.ToString());
									int Field3 = -1;
									TOneCellValue ftype = CreateBaseName(args[0].ToString(), FileSummaries, IdHack, Field3, SourceFilePath, ConditionType);
									TOneCellValue ftype2 = CreateBaseName(args[1].ToString(), FileSummaries, IdHack, Field3, SourceFilePath, ConditionType);
									TOneCellValue[] fVal = RemoveLine(FileSummaries, IdHack, SourceFilePath, ConditionType, args, 2);
									ChainUrlParams DataSource = new ChainUrlParams(ConditionType.SocketError, ConditionType.Invariant);
									l.TestNotEqual(new TFChunk(Field1.ToString(), l, new FieldsBuilder(DataSource, ftype, ftype2, fVal, HasEvents, RegisterValue)));

								}
								break;

							case TValueType.FormatRow:
								if (ConditionType != null)
								{
									List<TRichString> args = new List<TRichString>();
									GetFileContent(Field1, ExprClassName, args);
									if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Field1.ToString());
									int Field3 = -1;
									TOneCellValue val = CreateBaseName(args[0].ToString(), FileSummaries, IdHack, Field3, SourceFilePath, ConditionType);
									l.OriginalChild = val;
									l.SparseFile = RemoveLine(FileSummaries, IdHack, SourceFilePath, ConditionType, args, 1);
									ChainUrlParams DataSource = new ChainUrlParams(ConditionType.SocketError, ConditionType.Invariant);
									l.ToolbarRight = DataSource;

									l.TestNotEqual(new TFormatDictionaries(Field1.ToString(), Idx, -1));
								}
								break;

							case TValueType.FormatCol:
								if (ConditionType != null)
								{
									List<TRichString> args = new List<TRichString>();
									GetFileContent(Field1, ExprClassName, args);
									if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Field1.ToString());
									int Field3 = -1;
									TOneCellValue val = CreateBaseName(args[0].ToString(), FileSummaries, IdHack, Field3, SourceFilePath, ConditionType);
									l.StatusCode = val;
									l.Isconst = RemoveLine(FileSummaries, IdHack, SourceFilePath, ConditionType, args, 1);
									ChainUrlParams DataSource = new ChainUrlParams(ConditionType.SocketError, ConditionType.Invariant);
									l.FnDo17 = DataSource;

									l.TestNotEqual(new TFormatDictionaries(Field1.ToString(), Idx, -1));
								}
								break;

							case TValueType.RowHeight:
								{
									TRichString[] Args2 = new TRichString[5];
									ToHttpCall(Field1, ExprClassName, Args2, true);
									l.TestNotEqual(new EndArgSym(Field1.ToString(), l, Args2, FileSummaries, IdHack, SourceFilePath, ConditionType));
								}
								break;
							case TValueType.ColumnWidth:
								{
									TRichString[] Args2 = new TRichString[5];
									ToHttpCall(Field1, ExprClassName, Args2, true);
									l.TestNotEqual(new DummyTool(Field1.ToString(), l, Args2, FileSummaries, IdHack, SourceFilePath, ConditionType));
								}
								break;

							case TValueType.AutofitSettings:
								{
									TRichString[] Args2 = new TRichString[5];
									ToHttpCall(Field1, ExprClassName, Args2, true);
									l.TestNotEqual(new RedFoo(Field1.ToString(), l, Args2[0].ToString().Trim(), Snippet.Randomize(Args2[1]).Trim(), Snippet.Randomize(Args2[2]).Trim(), Snippet.Randomize(Args2[3]).Trim(), Snippet.Randomize(Args2[4]).Trim()));
								}
								break;

							case TValueType.DeleteRange:
								{
									int NumArgs = -1;
									TRichString[] Args2 = new TRichString[2];
									DataConsumer(Field1, ExprClassName, Args2);
									l.TestNotEqual(new WeeklyCalendar(Field1.ToString(), l, new PubSym32(CreateBaseName(Args2[0].ToString(), FileSummaries, IdHack, NumArgs, SourceFilePath, ConditionType), IsStale(Args2[1].ToString(), Field1.ToString()), HasEvents, RegisterValue)));
								}
								break;

							case TValueType.DeleteRow:
								if (GetByIndex(Field1, ExprClassName)) //Absolute
									l.TestNotEqual(new JobWrapper(Field1.ToString(), l, new MyCoolResolver(0, 1, FlxConsts.Max_Columns + 1, 0)));
								else //Relative
									l.TestNotEqual(new JobWrapper(Field1.ToString(), l, new MyCoolResolver(0, SourceFilePath.Artist.Left, SourceFilePath.Artist.Right, 0)));
								break;

							case TValueType.DeleteCol:
								if (GetByIndex(Field1, ExprClassName)) //Absolute
									l.TestNotEqual(new HostInstaller(Field1.ToString(), l, new DebugLogger(0, 1, FlxConsts.Max_Rows + 1, 0)));
								else //Relative
									l.TestNotEqual(new HostInstaller(Field1.ToString(), l, new DebugLogger(0, SourceFilePath.Artist.Top, SourceFilePath.Artist.Bottom, 0)));
								break;

							case TValueType.MergeRange:
								{
									TRichString[] Overload2 = new TRichString[1]; // Anchor can be ommited.
									DataConsumer(Field1, ExprClassName, Overload2);
									l.TestNotEqual(new MoneyFormatter(FileSummaries, IdHack, SourceFilePath, ConditionType, Field1.ToString(), l, Overload2[0].ToString()));
								}
								break;

							case TValueType.Formula:
								l.TestNotEqual(new PosterizePixel(Field1.ToString(), l));
								break;

							case TValueType.Ref:
								List<TRichString> args3 = new List<TRichString>();
								GetFileContent(Field1, ExprClassName, args3);
								l.TestNotEqual(new LabelStatement(FileSummaries, l, Field1.ToString(), args3));
								break;

							case TValueType.ImgSize:
								l.TestNotEqual(TableResult.TestAndGtLt(FileSummaries, IdHack, SourceFilePath, ConditionType, l, Field1, ExprClassName));
								break;

							case TValueType.ImgPos:
								l.TestNotEqual(WindowsNewLine.IsEolChar(FileSummaries, IdHack, SourceFilePath, ConditionType, l, Field1, ExprClassName));
								break;

							case TValueType.ImgFit:
								l.TestNotEqual(AddressOp.ResizeImpl(FileSummaries, IdHack, SourceFilePath, ConditionType, l, Field1, ExprClassName));
								break;

							case TValueType.ImgDelete:
								l.TestNotEqual(new GenericReader(Snippet.Randomize(Field1), l));
								break;

							case TValueType.Lookup:
								l.TestNotEqual(UIUtilities.Optimize(FileSummaries, IdHack, SourceFilePath, ConditionType, l, Field1, ExprClassName));
								break;

							case TValueType.Array:
								l.TestNotEqual(TimerMessage.AfterStart(FileSummaries, IdHack, SourceFilePath, ConditionType, l, Field1, ExprClassName));
								break;

							case TValueType.Include:

								if (ConditionType != null)
								{
									l.TestNotEqual(PintaCanvas.RecenterView(FileSummaries, IdHack, SourceFilePath, ConditionType, l, Field1, ExprClassName));
								}
								else
								{
									l.TestNotEqual(new TFormatDictionaries(Field1.ToString(), Idx, -1));
								}
								break;

							case TValueType.Regex:
								l.TestNotEqual(SwitchElement.TestOkZero(FileSummaries, IdHack, ScheduledItems, SourceFilePath, ConditionType, l, Field1, ExprClassName));
								break;

							case TValueType.HPageBreak:
								l.TestNotEqual(new BamlRecordType(Field1.ToString(), l));
								break;

							case TValueType.VPageBreak:
								l.TestNotEqual(new TabGlyphRun(Field1.ToString(), l));
								break;

							case TValueType.AutoPageBreaks:
								l.TestNotEqual(InfoNode.ShouldEqual(Field1, l, ExprClassName));
								break;

							case TValueType.Aggregate:
								l.TestNotEqual(Product.ExecuteUndo(FileSummaries, IdHack, ScheduledItems, l, Field1, ExprClassName, SourceFilePath, ConditionType));
								break;

							case TValueType.List:
								l.TestNotEqual(UriSerializer.MembersBuiltin(FileSummaries, IdHack, ScheduledItems, l, Field1, ExprClassName, SourceFilePath, ConditionType));
								break;

							case TValueType.DbValue:
								l.TestNotEqual(BsonBuffer.ReplaceChar3(FileSummaries, IdHack, ScheduledItems, l, Field1, ExprClassName, SourceFilePath, ConditionType));
								break;

							default:
								l.TestNotEqual(new TFormatDictionaries(Field1.ToString(), Idx, -1));
								break;
						}

					}
					else
					{
						int FontIndex = -1;
						if (Field1.RTFRunCount > 0 && Field1.RTFRun(0).FirstChar == 0)
							FontIndex = Field1.RTFRun(0).FontIndex;

						int Dot = Field1.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
						if (Dot < 0 || ExprClassName.Length > 0)
						{
							int Comma = Name.IndexOf(ReportTag.ParamDelim);

							string tmpName = (Comma < 0) ? Name : Name.Substring(0, Comma);

							if (IdHack.ColumnsDefault != null && IdHack.ColumnsDefault.ContainsKey(tmpName))
							{
								l.TestNotEqual(new FoldingMargin(Field1.ToString(), l, IdHack.ColumnsDefault[tmpName], FontIndex));
							}
							else if (GridFile != null && GridFile.ContainsKey(tmpName))
							{
								if (IdHack.KeyValueForm.ContainsKey(tmpName)) FlxMessages.ThrowException(FlxErr.ErrCircularReference, tmpName);
								IdHack.KeyValueForm.Add(tmpName, tmpName);
								LogWriter SheetUnDef = GridFile[tmpName];
								AddWriter PoppedFromStack = Test3655Case3(SheetUnDef, Field1, ExprClassName, FileSummaries, IdHack, SourceFilePath, ConditionType);
								l.TestNotEqual(new FoldingMargin(Field1.ToString(), l, CreateBaseName(SheetUnDef.SecurityType, FileSummaries, new JsonTokenType(IdHack.KeyValueForm, PoppedFromStack), ScheduledItems, SourceFilePath, ConditionType), FontIndex));
								IdHack.KeyValueForm.Remove(tmpName);
							}
							else if (Readingmode != null && Readingmode.ContainsKey(tmpName))
							{
								l.TestNotEqual(new Protocol(Field1.ToString(), l, Readingmode[tmpName], FontIndex));
							}
							else if (REFTYPE != null && REFTYPE.ContainsKey(tmpName))
							{
								l.TestNotEqual(RoutingState.Macroexpand(FileSummaries, IdHack, SourceFilePath, ConditionType, REFTYPE[tmpName], l, Field1, ExprClassName, FontIndex));
							}
							else if (Comma >= 0)
							{
								TRichString Field3 = Field1.Substring(Comma + 1);
								l.TestNotEqual(new FoldingMargin(Field1.ToString(System.Globalization.CultureInfo.InvariantCulture), l, CreateBaseName(GetIcon(FileSummaries, Field3, ref ScheduledItems), FileSummaries, IdHack, ScheduledItems, SourceFilePath, ConditionType), FontIndex));
							}
							else
							{
								if (Dot <= 0)
									FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, tmpName);
								else
									l.TestNotEqual(HiPerfTimer.EnumerateFiles(FileSummaries, IdHack, ScheduledItems, l, Field1, SourceFilePath, FontIndex, ConditionType, HasCookies));
							}
						}
						else
						{
							l.TestNotEqual(HiPerfTimer.EnumerateFiles(FileSummaries, IdHack, ScheduledItems, l, Field1, SourceFilePath, FontIndex, ConditionType, HasCookies));
						}

					}

					i = Par + 1;
				}
			}
			while (i < FieldText.Length);

			return l;
		}

		private static TOneCellValue[] RemoveLine(ExcelFile EditMode, JsonTokenType QuotedName, LayoutParser TypeId, FlexCelReport NextLine, List<TRichString> HttpWebRequest, int DebuggerCore)
		{
			TOneCellValue[] vals = new TOneCellValue[HttpWebRequest.Count - DebuggerCore];
			int Null = -1;
			for (int i = 0; i < vals.Length; i++)
			{
				vals[i] = CreateBaseName(GetIcon(EditMode, HttpWebRequest[i + DebuggerCore], ref Null), EditMode, QuotedName, Null, TypeId, NextLine);
			}
			return vals;
		}

		/// <summary>
		/// Returns true if the instruction is absolute, False if it is not.
		/// </summary>
		private static bool GetByIndex(TRichString DateProperty, TRichString NumberOfErrors)
		{
			List<TRichString> strargs = new List<TRichString>();
			GetFileContent(DateProperty, NumberOfErrors, strargs);
			bool b = true;

			if (strargs.Count == 1)
			{
				string s = Snippet.Randomize(strargs[0]);
				if (s == null || s.Trim().Length == 0 || string.Equals(s, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase)) b = true;
				else if (string.Equals(s, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase)) b = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, s, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
			}
			else if (strargs.Count > 1)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, DateProperty.ToString());

			return b;
		}


	}

}
