using System;
using System.Collections.Generic;
#if(WPF)
using FONTTYPE=System.Windows.FontFamily;
using PEN=System.Windows.Media.Pen;
using THATCOLOR=System.Windows.Media.Color;
using FlexCel.Render;
using System.Windows.Media;
using COLORREF = System.Windows.Media.Color;
using BACKGROUND_INFO=System.Windows.Media.Brush;
#else
using THATCOLOR=System.Drawing.Color;
using PEN=System.Drawing.Pen;
#endif
using System.Drawing;
using System.Drawing.Imaging;
using FlexCel.XlsAdapter;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal static class ActionManager
	{
		#region Public Methods
		static internal int VerifyToken(int First, int Second)
		{
			if (First < 0)
			{
				if (Second < 0) return -1;
				return Second;
			}
			else
			{
				if (Second < 0) return First;
			}
			return Math.Min(First, Second);
		}

		static private void SetBufferBlock(object Value, string s, int EndPos, ref int StartPos, TOneCellValue Result)
		{
			object Text = s.Substring(StartPos, EndPos - StartPos);
			TRichString RichText = Value as TRichString;
			if (RichText != null) Text = new TRichString((string)Text, RichText, StartPos);
			Result.SetRawValue(new MultiIndexBase(Result, Text));
			StartPos = EndPos;
		}

		static internal void SetAttributes(string s, ref int Pos, bool StopAtTagEnd)
		{
			int TagLevel = 0; 
			int ParenLevel = 0;
			bool InQuote = false;
	
			while (Pos < s.Length)
			{
				if (s[Pos] == ReportTag.StrQuote)
				{
					if (!InQuote) InQuote = true;
					else if (Pos + 1 < s.Length && s[Pos + 1] == ReportTag.StrQuote) Pos ++;
					else InQuote = false;
				}
				else if (!InQuote)
				{
					if (s[Pos] == ReportTag.StrOpenParen) ParenLevel ++;
					else if (s[Pos] == ReportTag.StrCloseParen) 
					{
						ParenLevel --;
						if (ParenLevel <0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, s[Pos], Pos, s);
					}
						
					else if (ParenLevel == 0)
					{
						if (s.IndexOf(ReportTag.StrOpen, Pos, StringComparison.Ordinal) == Pos) 
							TagLevel ++;
						else if (s.IndexOf(ReportTag.StrClose, Pos, StringComparison.Ordinal) == Pos && TagLevel > 0) 
						{
							TagLevel --;
							if (TagLevel == 0 && StopAtTagEnd) break;
							if (TagLevel < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, Pos, s);
						}

						else if (TagLevel == 0 && s[Pos] == ReportTag.ParamDelim) break;
					}
				}

				Pos ++;
			}

			if (InQuote) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, s);
			if (ParenLevel > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, s);
			if (TagLevel > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, s);
			
		}

		internal static TRichString LookupFile(TRichString s)
		{
			if (s == null) return s;
			if (s.Length <= 2) return s;
			if (s[0] != ReportTag.StrQuote || s[s.Length - 1] != ReportTag.StrQuote) return s;
			return s.Substring(1, s.Length - 2);
		}

		internal static object WriteFlyweight(ExcelFile Xls, TRichString s, ref int XF)
		{
			if (s == null) return null;
			if (s.Length <= 2) return Xls.ConvertString(s, ref XF);
			if (s[0] != ReportTag.StrQuote || s[s.Length - 1] != ReportTag.StrQuote) return Xls.ConvertString(s, ref XF);
			return s.Substring(1, s.Length - 2);
		}

		internal static void DoEdge1(TRichString Tag, out string TagName, out TRichString TagParams)
		{
			string s = Tag.ToString();

			int ParenPos= s.IndexOf(ReportTag.StrOpenParen);
			if (ParenPos <0) ParenPos = s.Length;
			TagName = s.Substring(0,ParenPos).Trim().ToUpperInvariant();
TagParams = new TRichString();

			if (ParenPos + 1 < s.Length) 
			{
				TagParams = Tag.Substring(ParenPos).Trim(); //Formula[0] could be a quoted string, do not get rid of case.
				if (TagParams[0] != ReportTag.StrOpenParen || TagParams[TagParams.Length - 1] != ReportTag.StrCloseParen)
				{
					TagName = s;
					TagParams = new TRichString();
					return;
				}

				TagParams = TagParams.Substring(1, TagParams.Length - 2);
			}
		}

		static private bool ReplaceWhere(TRichString Tag, out string TagName, out TRichString TagParams, ref TValueType TagType)
		{
			DoEdge1(Tag, out TagName, out TagParams);
			return ReportTag.TryGetTag(TagName, out TagType);
		}

		internal static void AsInterfaces(TRichString Tag, TRichString TagParams, TRichString[] Params)
		{
			ExecuteAction(Tag, TagParams, Params, false);
		}

		internal static void ExecuteAction(TRichString Tag, TRichString TagParams, TRichString[] Params, bool AllowMissing)
		{
			int i = 0;
			int StartPos = 0;
			for(int k = 0; k < Params.Length; k ++)
			{
				StartPos = i;
				ActionManager.SetAttributes(TagParams.ToString(), ref i, false);
				if (i > TagParams.Length) 
				{
					if (AllowMissing) return;
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Tag.ToString());
				}
				Params[k] = TagParams.Substring(StartPos, i - StartPos);
				i++;
			}
			if (i < TagParams.Length) 
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag.ToString());
		}

		internal static void IsAltGr(TRichString Tag, TRichString TagParams, List<TRichString> Params)
		{
			int y = 0;
			do
			{
				int x = y;
				ActionManager.SetAttributes(TagParams.ToString(), ref y, false);
				if (y <= TagParams.Length) 
				{
					Params.Add(TagParams.Substring(x, y - x));
				}
				y++;
			}
			while (y <= TagParams.Length);
			
		}

		internal static MvxFullBinding WriteDateTimes(string RangeType, string Tag)
		{
			if (string.Equals(RangeType, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return MvxFullBinding.MyAmbrosia;
			if (string.Equals(RangeType, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return MvxFullBinding.IsAvailable;
			if (string.Equals(RangeType, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return MvxFullBinding.ReadRoles;
			if (string.Equals(RangeType, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return MvxFullBinding.StagedEvents;
			if (string.Equals(RangeType, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase)) return MvxFullBinding.Hashing;

			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, RangeType, Tag);
			return MvxFullBinding.ShowAllMembers;
		}

		static private TemplateFile GetLines(Declarator Expression, TRichString Tag, TRichString TagParams, ExcelFile Xls, UIRequestTools Context, UpdateResult Band, FlexCelReport TheReport)
		{
			List<TRichString> Args = new List<TRichString>();
			int XF = -1;

			IsAltGr(Tag,TagParams, Args);

			TemplateFile Result = null;
			if (Expression.NonVariant != null && Expression.NonVariant.Length > 0)
			{
				Result = new TemplateFile();
	#region Check formula args.
				if (Args.Count < Expression.NonVariant.Length) 
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Tag.ToString());

				if (Args.Count > Expression.NonVariant.Length) 
					FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag.ToString());
	#endregion

	#region Create Formula
				for (int i = 0; i < Expression.NonVariant.Length; i++)
				{
					Result.Add(
						Expression.NonVariant[i].Trim(), 
						ActionManager.ReadFieldType(ActionManager.WriteFlyweight(Xls, Args[i], ref XF), Xls, Context, XF, Band, TheReport));
				}
	#endregion
			}
			else 
			{
				if (TagParams.Trim().Length > 0)
					FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag);
			}
			return Result;
		}

		static internal TOneCellValue ReadFieldType(object Value, ExcelFile Xls, 
			UIRequestTools Context, int XF, UpdateResult Band, FlexCelReport TheReport)
		{
			return ActionManager.CreateAnswer(
				Value, 
				Xls, 
				Context, 
				XF, 
				Band, 
				TheReport, false,0,0);
		}

		internal static TOneCellValue CreateAnswer(object Value, 
			ExcelFile Xls, UIRequestTools Context,
			int XF, UpdateResult Band, FlexCelReport TheReport, bool Option, int ExtraParam1, int ExtraParam2)
		{
			QueryOrdering Variables = null;
			if (TheReport != null) Variables = TheReport.ResultsBox;
			ImportFixture Expressions = null;
			if (TheReport != null) Expressions = TheReport.REGION;
			AboutEndpoint Functions = null;
			if (TheReport != null) Functions = TheReport.UpgradedProxy;

			TOneCellValue Result = new TOneCellValue(Xls);
			Result.RefOutMask = XF;
			Result.Counts = new Source1(null, null);
			Result.Separator =  new Source1(null, null);
			Result.MiniToolStrip = null;
			Result.ExistingUrls = null;
			Result.ClauseHandlers = null;
			Result.ExpiresToken = null;

			if (!(Value is string ||  Value is TRichString))
			{
				Result.SetRawValue(new MultiIndexBase(Result, Value));
				return Result;
			}

			string s = Value.ToString();
			TRichString RichValue = Value as TRichString;
			if (RichValue == null) RichValue = new TRichString(s);

			int Pos = 0;
			do
			{
				int OpenPos = s.IndexOf(ReportTag.StrOpen, Pos, StringComparison.Ordinal);
				int ClosePos = -1;
				int TagStart = ActionManager.VerifyToken(OpenPos, ClosePos);

				if (TagStart != Pos)
				{
					if (TagStart < 0) TagStart = s.Length;
					ActionManager.SetBufferBlock(Value, s, TagStart, ref Pos, Result);
					continue;
				}

				int TagEnd = TagStart;
				int PrefixLen = 0;
				int SuffixLen = 0;
				if (TagStart == OpenPos) 
				{
					ActionManager.SetAttributes(s, ref TagEnd, true);
					SuffixLen = 1;
					PrefixLen = ReportTag.StrOpen.Length;
					if (TagStart + ReportTag.StrOpen.Length < s.Length && s[TagStart + ReportTag.StrOpen.Length] == '#')
						PrefixLen ++;
				}
				else
				{
					TagEnd = s.Length - 1;
					PrefixLen = 2;
				}
				if (TagEnd < 0) 
				{
					ActionManager.SetBufferBlock(Value, s, s.Length, ref Pos, Result);
					continue;
				}

				TRichString Tag = RichValue.Substring(Pos + PrefixLen, TagEnd - (Pos + PrefixLen) - SuffixLen + 1);
				TRichString TagParams = null;
				string TagName = String.Empty;
				TValueType TagType = TValueType.Comment;
				if (ActionManager.ReplaceWhere(Tag, out TagName, out TagParams, ref TagType))
				{
					switch(TagType)
					{
						#region Comment
						case TValueType.Comment:
							break;
						#endregion

						#region Hyperlink
						case TValueType.Hyperlink:
							break;
						#endregion

						#region IF
						case TValueType.IF:
							Result.SetRawValue(AllowRole.DelayNRequests(Xls, Context,XF, Band, TheReport, Result, Tag, TagParams));
							break;
						#endregion

						#region IFS
						case TValueType.IFS:
							Result.SetRawValue(AttributedNode.ReallyFindType(Xls, Context, XF, Band, TheReport, Result, Tag, TagParams));
							break;
						#endregion

						#region SWITCH
						case TValueType.SWITCH:
							Result.SetRawValue(SepCodSym.ZeroInZeroOut(Xls, Context,XF, Band, TheReport, Result, Tag, TagParams));
							break;
						#endregion

						#region Evaluate
						case TValueType.Evaluate:
							Result.SetRawValue(ProgressRing.CallNextHookEx(Tag.ToString(), TagParams, Result, Xls, Band,TheReport, Context));
							break;
						#endregion

						#region Assign
						case TValueType.Equal:
							Result.SetRawValue(OneNoteService.OnEndRequest(Xls, Context, XF, Band, TheReport, Tag.ToString(), Result, TagParams, -1));
							break;
						#endregion

						#region Preprocess
						case TValueType.Preprocess:
							Result.ConstantsID = true;
							break;
						#endregion

						#region Defined Proc
						case TValueType.Defined:
							Result.SetRawValue(new UpdateFlags(Result, Tag, TagParams, Context, TheReport, Band));
							break;
						#endregion

						#region FormatDefined Proc
						case TValueType.DefinedFormat:
							if (TheReport != null)
							{
								#region Check formula args.
								int ArgXF = -1;
								TOneCellValue NameValue = ActionManager.ReadFieldType(TagParams.ToString(), Xls, Context, ArgXF, Band, TheReport);
								Source1 Names = new Source1(TheReport.MetadataName, TheReport.MockTypeUri);
								Result.SetRawValue(ParameterData.FindChain(Tag.ToString(), Result, NameValue, Names));
								#endregion
							}

							break;
						#endregion

						#region FormatCell Proc
						case TValueType.FormatCell:
							if (TheReport != null)
							{
								#region Read Args
								List<TRichString> Attributes = new List<TRichString>();
								ActionManager.IsAltGr(Tag, TagParams, Attributes);

								if (Attributes.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Tag.ToString());

								#region Check formula args.
								int ArgXF = -1;
								TOneCellValue NameValue = ActionManager.ReadFieldType(Attributes[0].ToString(), Xls, Context, ArgXF, Band, TheReport);

								TOneCellValue[] ExtraArgs = ActionManager.RShiftByte(Xls, Context, Band, TheReport, Attributes, 1);
								Source1 Names = new Source1(TheReport.MetadataName, TheReport.MockTypeUri);

								Result.SetRawValue(SpinLock2.BindThenBy(Tag.ToString(), Result,
									new FlexCel.Core.HttpFile(Names, null, NameValue, ExtraArgs, ExtraParam1, ExtraParam2)));

								#endregion
								#endregion
							}
							break;
						#endregion

						#region Html
						case TValueType.Html:

							TRichString[] Parameters = new TRichString[1];
							ActionManager.AsInterfaces(Tag, TagParams, Parameters);
							bool emitInHtml = false;

							if (string.Equals(Parameters[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) emitInHtml = true;
							else if (string.Equals(Parameters[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) emitInHtml = false;
							else
								FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, Parameters[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
				
							Result.SetRawValue(new Installer(Tag.ToString(), Result, emitInHtml));

							break;
						#endregion
						#region FormatRange Proc
						case TValueType.FormatRange:
							if (TheReport != null)
							{
								#region Read Args
								List<TRichString> Attributes = new List<TRichString>();
								ActionManager.IsAltGr(Tag, TagParams, Attributes);

								if (Attributes.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Tag.ToString());

								#region Check formula args.
								int ArgXF = -1;
								TOneCellValue NameValue = ActionManager.ReadFieldType(Attributes[0].ToString(), Xls, Context, ArgXF, Band, TheReport);
								TOneCellValue RowValue = ActionManager.ReadFieldType(Attributes[1].ToString(), Xls, Context, ArgXF, Band, TheReport);

								TOneCellValue[] ExtraArgs = ActionManager.RShiftByte(Xls, Context, Band, TheReport, Attributes, 2);
								Source1 Names = new Source1(TheReport.MetadataName, TheReport.MockTypeUri);

								Result.SetRawValue(new DateTimeParser(Tag.ToString(), Result,
									new FlexCel.Core.HttpFile(Names, NameValue, RowValue, ExtraArgs, ExtraParam1, ExtraParam2)));

								#endregion
								#endregion
							}
							break;
						#endregion

						#region FormatRow Proc
						case TValueType.FormatRow:
							if (TheReport != null)
							{
								#region Read Args
								List<TRichString> Attributes = new List<TRichString>();
								ActionManager.IsAltGr(Tag, TagParams, Attributes);

								if (Attributes.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Tag.ToString());

								#region Check formula args.
								int ArgXF = -1;
								TOneCellValue NameValue = ActionManager.ReadFieldType(Attributes[0].ToString(), Xls, Context, ArgXF, Band, TheReport);

								Result.MiniToolStrip = NameValue; 
								Result.ClauseHandlers = ActionManager.RShiftByte(Xls, Context, Band, TheReport, Attributes, 1);
								Source1 Names = new Source1(TheReport.MetadataName, TheReport.MockTypeUri);
								Result.Counts = Names;
	
								Result.SetRawValue(new ProcSym32(Tag.ToString(), TagType, -1));
								#endregion
								#endregion
							}
							break;
						#endregion

						#region FormatCol Proc
						case TValueType.FormatCol:
							if (TheReport != null)
							{
								#region Read Args
								List<TRichString> Attributes = new List<TRichString>();
								ActionManager.IsAltGr(Tag, TagParams, Attributes);

								if (Attributes.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Tag.ToString());

								#region Check formula args.
								int ArgXF = -1;
								TOneCellValue NameValue = ActionManager.ReadFieldType(Attributes[0].ToString(), Xls, Context, ArgXF, Band, TheReport);
									
								Result.ExistingUrls = NameValue;
								Result.ExpiresToken = ActionManager.RShiftByte(Xls, Context, Band, TheReport, Attributes, 1);
								Source1 Names = new Source1(TheReport.MetadataName, TheReport.MockTypeUri);
								Result.Separator =  Names;
								Result.SetRawValue(new ProcSym32(Tag.ToString(), TagType, -1));
								#endregion
								#endregion
							}

							break;
						#endregion

						#region Row Height
						case TValueType.RowHeight:
						{
							#region Read Args
							Parameters = new TRichString[5];
							ActionManager.ExecuteAction(Tag, TagParams, Parameters, true);

							Result.SetRawValue(new FlexCel.Core.NumberState(Tag.ToString(), Result,
								Parameters, Xls, Context, Band, TheReport));
				

							#endregion

							break;
						}
						#endregion

						#region Col Width
						case TValueType.ColumnWidth:
						{
							#region Read Args
							Parameters = new TRichString[5];
							ActionManager.ExecuteAction(Tag, TagParams, Parameters, true);

							Result.SetRawValue(new InsertedBlock(Tag.ToString(), Result,
								Parameters, Xls, Context, Band, TheReport));
				

							#endregion

							break;
						}
						#endregion

						#region Auto fit settings
						case TValueType.AutofitSettings:
						#region Read Args
							Parameters = new TRichString[5];
							ActionManager.ExecuteAction(Tag, TagParams, Parameters, true);
							Result.SetRawValue(new SspiPackage(Tag.ToString(), Result, 
								Parameters[0].ToString().Trim(), 
								FlexCel.Core.ExplainPlan.ResolveForIL(Parameters[1]).Trim(),
								FlexCel.Core.ExplainPlan.ResolveForIL(Parameters[2]).Trim(),
								FlexCel.Core.ExplainPlan.ResolveForIL(Parameters[3]).Trim(),
								FlexCel.Core.ExplainPlan.ResolveForIL(Parameters[4]).Trim()));
							#endregion
							break;
						#endregion
						#region Delete Range
						case TValueType.DeleteRange:
						{
							#region Check formula args.
							int ArgXF = -1;
							Parameters = new TRichString[2];
							ActionManager.AsInterfaces(Tag, TagParams, Parameters);
							TOneCellValue Range = ActionManager.ReadFieldType(Parameters[0].ToString(), Xls, Context, ArgXF, Band, TheReport);

							Result.SetRawValue(new ArraySpecifier(Tag.ToString(), Result,
								new DataBuilder(Range, WriteDateTimes(Parameters[1].ToString(), Tag.ToString()), ExtraParam1, ExtraParam2)));

							#endregion
						}
							break;
						#endregion

						#region Delete Row
						case TValueType.DeleteRow:
						{
							if (AddAssignment(Tag, TagParams))
								Result.SetRawValue(new LookupMode(Tag.ToString(), Result, new TBandType(0, 1, FlxConsts.Max_Columns + 1, 0)));
							else
								Result.SetRawValue(new LookupMode(Tag.ToString(), Result, new TBandType(0, Band.TheImage.Left, Band.TheImage.Right, 0)));
			
							break;
						}
						#endregion

						#region Delete Col
						case TValueType.DeleteCol:
						{
							if (AddAssignment(Tag, TagParams))
								Result.SetRawValue(new BsonToken(Tag.ToString(), Result, new XmlBamlElement(0, 1, FlxConsts.Max_Rows + 1, 0)));
							else
								Result.SetRawValue(new BsonToken(Tag.ToString(), Result, new XmlBamlElement(0, Band.TheImage.Top, Band.TheImage.Bottom, 0)));
			
							break;
						}
						#endregion

						#region MergeRange
						case TValueType.MergeRange:
						{
							#region Read Args
							Parameters = new TRichString[1];
							ActionManager.AsInterfaces(Tag, TagParams, Parameters);
							Result.SetRawValue(new PartialFilter(Xls, Context, Band, TheReport,
								Tag.ToString(), Result, Parameters[0].ToString()));

							#endregion
							break;
						}
						#endregion

						

						#region Formula
						case TValueType.Formula:
							Result.SetRawValue(new FileFormat(Tag.ToString(), Result));
							break;
						#endregion

						#region Ref
						case TValueType.Ref:
							List<TRichString> Args = new List<TRichString>();
							ActionManager.IsAltGr(Tag, TagParams, Args);
							Result.SetRawValue(new MySmtpClient(Xls, Context, Band, TheReport, Result,
								Tag.ToString(), Args));
							break;
						#endregion

						#region ImgSize
						case TValueType.ImgSize:
							Result.SetRawValue(TBandSet.CreateRoom(Xls, Context, Band, TheReport, Result, Tag, TagParams));
							break;
						#endregion

						#region ImgPos
						case TValueType.ImgPos:
							Result.SetRawValue(LinearRetry.GetAppDomain(Xls, Context, Band, TheReport, Result, Tag, TagParams));
							break;
						#endregion

						#region ImgFit
						case TValueType.ImgFit:
							Result.SetRawValue(WithStatement.FormatTimeSpan(Xls, Context, Band, TheReport, Result, Tag, TagParams));
							break;
						#endregion

						#region ImgDelete
						case TValueType.ImgDelete:
							Result.SetRawValue(new OpenQasmDriver(FlexCel.Core.ExplainPlan.ResolveForIL(Tag), Result));
							break;
						#endregion

						#region Lookup
						case TValueType.Lookup:
							Result.SetRawValue(ConstantFold.StreamCopyTo(Xls, Context, Band, TheReport, Result,Tag, TagParams));
							break;
						#endregion

						#region Array
						case TValueType.Array:
							Result.SetRawValue(BraceForcement.GetMeanColor(Xls, Context, Band, TheReport, Result, Tag, TagParams));
							break;
						#endregion

						#region Include
						case TValueType.Include:
							if (TheReport != null)
								Result.SetRawValue(KeywordEntry.RemoveFragment(Xls, Context, Band, TheReport, Result, Tag, TagParams));
							else
								Result.SetRawValue(new ProcSym32(Tag.ToString(), TagType, -1));
							break;
						#endregion

						#region Regex

						case TValueType.Regex:
							Result.SetRawValue(AssemblyTable.SwitchMode5(Xls, Context, XF, Band, TheReport, Result, Tag, TagParams));
							break;
						#endregion

						#region HPageBreak
						case TValueType.HPageBreak:
							Result.SetRawValue(new PostalCode(Tag.ToString(), Result));
							break;
						#endregion

						#region VPageBreak
						case TValueType.VPageBreak:
							Result.SetRawValue(new Subscriber(Tag.ToString(), Result));
							break;
						#endregion

						#region AutoPageBreaks
						case TValueType.AutoPageBreaks:
							Result.SetRawValue(InsertCommand.Upload(Tag, Result, TagParams));
							break;
						#endregion

						#region Aggregate
						case TValueType.Aggregate:
							Result.SetRawValue(MvxColor.GetConvention(Xls, Context, XF, Result, Tag, TagParams, Band, TheReport));
							break;
						#endregion

						#region List
						case TValueType.List:
							Result.SetRawValue(QiskitExecutor.BuildClaims(Xls, Context, XF, Result, Tag, TagParams, Band, TheReport));
							break;
						#endregion

						#region DbValue
						case TValueType.DbValue:
							Result.SetRawValue(Logger.GetVersions(Xls, Context, XF, Result, Tag, TagParams, Band, TheReport));
							break;
						#endregion

						#region SwapChartSeries
						case TValueType.SwapChartSeries:
							Result.SetRawValue(NullableEnums.DrawImageTop(Xls, Context, XF, Result, Tag, TagParams, Band, TheReport));
							break;
						#endregion

						default:
							Result.SetRawValue(new ProcSym32(Tag.ToString(), TagType, -1));
							break;

					}
					Pos = TagEnd + 1;
					continue;
				}

				int FontIndex = -1;
				if (Tag.RTFRunCount > 0) 
				{
					if (Tag.RTFRun(0).FirstChar == 0)
						FontIndex = Tag.RTFRun(0).FontIndex;
				}
				int DbSepPos = Tag.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
				if (DbSepPos < 0 || TagParams.Length > 0)
				{
					string key = TagName;
					int colonIndex = key.IndexOf(ReportTag.ParamDelim);
					string key2 = colonIndex < 0? key: key.Substring(0, colonIndex);
      
					if (Context.Layout != null && Context.Layout.ContainsKey(key2))
					{
						Result.SetRawValue(new OneNoteService(Tag.ToString(), Result, Context.Layout[key2], FontIndex)); 
					}
					else if (Expressions != null && Expressions.ContainsKey(key2))
					{
						Context.BlockMD5 ++;
							
						if (Context.BlockMD5 > TheReport.ExpressionRecursionLimit) 
							FlxMessages.ThrowException(FlxErr.ErrCircularReference, key2);

						Declarator Expression = Expressions[key2];
						
						TemplateFile ExprParams = ActionManager.GetLines(Expression, Tag, TagParams, Xls, Context,Band, TheReport); 
						Result.SetRawValue(new OneNoteService(Tag.ToString(), Result, 
							ActionManager.ReadFieldType(Expression.Original, Xls, new UIRequestTools(Context.BlockMD5, ExprParams), XF, Band, TheReport), FontIndex)); 
						Context.BlockMD5 --;
					}
					else if (Variables != null && Variables.ContainsKey(key2))
					{
						Result.SetRawValue(new ParseContext(Tag.ToString(), Result, Variables[key2], FontIndex)); 
					}
					else if (Functions != null && Functions.ContainsKey(key2))
					{
						Result.SetRawValue(OAuthChannel.PrintMethods(Xls, Context, Band, TheReport, Functions[key2], Result, Tag, TagParams, FontIndex)); 
					}
					else if (colonIndex >= 0)
					{
						TRichString DefaultText = Tag.Substring(colonIndex + 1); 
						Result.SetRawValue(new OneNoteService(Tag.ToString(CultureInfo.InvariantCulture), Result, ActionManager.ReadFieldType(ActionManager.WriteFlyweight(Xls, DefaultText, ref XF), Xls, Context, XF, Band, TheReport), FontIndex));
					}
					else if (DbSepPos > 0)
					{
						Result.SetRawValue(RouteConfig.PointIsVertex(Xls, Context, XF, Result, Tag, Band, FontIndex, TheReport, Option));
					}
					else
					{
						FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, key2);
					}
				}
				else
				{
					Result.SetRawValue(RouteConfig.PointIsVertex(Xls, Context,XF, Result, Tag, Band, FontIndex, TheReport, Option));
				}			
				
				Pos = TagEnd + 1;
			}
			while (Pos < s.Length);
			return Result;
		}
		#endregion

		static private TOneCellValue[] RShiftByte(ExcelFile Xls, UIRequestTools Context,
			UpdateResult Band, FlexCelReport TheReport, List<TRichString> Args, int FirstArg)
		{
			TOneCellValue[] Result = new TOneCellValue[Args.Count - FirstArg];

			int XF = -1;

			for (int i = 0; i < Result.Length; i++)
			{
				Result[i] = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(Xls, Args[i + FirstArg], ref XF), Xls, Context, XF, Band, TheReport);
			}
			return Result;
		}

		static private bool AddAssignment(TRichString Tag, TRichString TagParams)
		{
			List<TRichString> Attributes = new List<TRichString>();
			ActionManager.IsAltGr(Tag, TagParams, Attributes);

			bool returnValue = true;
			if (Attributes.Count == 1)
			{
				string s = FlexCel.Core.ExplainPlan.ResolveForIL(Attributes[0]);
				if (s == null || s.Trim().Length == 0 || string.Equals(s, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
					returnValue = true;
				else if (string.Equals(s, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
					returnValue = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, s, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
			}	
			else if (Attributes.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag.ToString());
			return returnValue;
		}
	}
} //namespace
