/*
 * Draws a chart's axis decorations: the plot-area frame, gridlines for a pair of axes, and each
 * axis line with its ticks and labels. ReadFieldRVA and GetProcess run the gridline passes, which
 * share a sorted list of keys so a minor line is not drawn where a major line sits. ResizeCanvas
 * turns an axis range into a start coordinate, a direction sign and a pixel step, and
 * VerifyAssigned advances that position for each index. ConvertCall and ParseJoin pair each axis
 * with its counterpart at the same array index; RequestDone places the axis and TestDateTime lays
 * out labels between GetCookieData and EndOfWord8.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class SnippetElement : CompilerAssign
	{

		#region Render
		/// <summary>
		/// Runs the gridline passes once for each axis that has Inputs set, passing the other axis
		/// as its counterpart. Each axis gets its own new key list, so keys recorded for one axis
		/// never suppress lines on the other.
		/// </summary>
		private void ReadFieldRVA(StateFlags BaseHandle, SettingsModel WorkingSet, SettingsModel RootInt)
		{
			if (RootInt.Inputs)
			{
				List<double> GlobalFileName = new List<double>();
				GetProcess(BaseHandle, RootInt, WorkingSet, RootInt.TypeParameter, GlobalFileName, RegisterMap.OptionsDates1904);
			}
			if (WorkingSet.Inputs)
			{
				List<double> CheckFiles = new List<double>();
				GetProcess(BaseHandle, WorkingSet, RootInt, WorkingSet.TypeParameter, CheckFiles, RegisterMap.OptionsDates1904);
			}
		}

		/// <summary>
		/// Outlines the whole Coordinates rectangle with a pen built from the plot area's frame
		/// options, falling back to black. A null plot area draws nothing.
		/// </summary>
		private void SwitchMode6(StateFlags TrueDesired3, FlexCel.Core.TChartPlotArea RootTerm)
		{
			if (RootTerm == null) return;
			using (TUIPen UserStyle2 = CompareFloat(RootTerm.ChartFrameOptions, Colors.Black, AzureADClaims.PageBlobSize))
			{
				TrueDesired3.LinkTo.DrawRectangle(UserStyle2, TrueDesired3.Coordinates.Left, TrueDesired3.Coordinates.Top, TrueDesired3.Coordinates.Width, TrueDesired3.Coordinates.Height);
			}
		}

		/// <summary>
		/// Makes three passes over the axis. The first walks the major steps with drawing off and
		/// only records their keys in Zone4. The second walks the minor steps and draws only where
		/// the key is not yet in the list, so minors that coincide with majors are skipped. The
		/// third clears the list and walks the major steps again, this time drawing every one.
		/// Nothing is drawn when Inputs is off or when RxBool and ColumnDecProp2 are both set.
		/// </summary>
		private void GetProcess(StateFlags AppendFile, SettingsModel PieApart, SettingsModel CheckString, double AddDisabled, List<double> Zone4, bool LocalJson)
		{
			if (!PieApart.Inputs)
				return;

			if (PieApart.RxBool && PieApart.ColumnDecProp2) return;

			if (PieApart.ShowModifiers != null && PieApart.ShowModifiers.MajorGridLines != null) //values
			{
				using (TUIPen ShortForm = CanSprite(PieApart.ShowModifiers))
				{
					if (ShortForm != null) GetMeanColor(AppendFile, ShortForm, AppendFile.Coordinates, AppendFile.Coordinates, PieApart, CheckString, PieApart.ParsedFiles, AddDisabled, Zone4, LocalJson, PieApart.IsectStart, false, false, ExecutionState.Unreachable);
				}
			}

			if (PieApart.ShowModifiers != null && PieApart.ShowModifiers.MinorGridLines != null) //keys
			{
				using (TUIPen ScanCount = WriteEndObject(PieApart.ShowModifiers))
				{
					if (ScanCount != null) GetMeanColor(AppendFile, ScanCount, AppendFile.Coordinates, AppendFile.Coordinates, PieApart, CheckString, PieApart.Minfos, AddDisabled, Zone4, LocalJson, PieApart.Batch, true, true, ExecutionState.Unreachable);
				}
			}

			if (PieApart.ShowModifiers != null && PieApart.ShowModifiers.MajorGridLines != null) //temp values
			{
				using (TUIPen ArrowHead = CanSprite(PieApart.ShowModifiers))
				{
					if (ArrowHead != null)
					{
						Zone4.Clear();
						GetMeanColor(AppendFile, ArrowHead, AppendFile.Coordinates, AppendFile.Coordinates, PieApart, CheckString, PieApart.ParsedFiles, AddDisabled, Zone4, LocalJson, PieApart.IsectStart, true, false, ExecutionState.Unreachable);
					}
				}
			}

		}

		/// <summary>
		/// Walks pixel positions from the start returned by ResizeCanvas until the position passes
		/// the end limit, with LBrace as a tolerance. Each step has a key, either index × step or a
		/// date value from DestValue.AddField. MyException must stay sorted, because BinarySearch
		/// is used to find the key. An absent key is inserted at the bitwise complement of the
		/// search result, which keeps the order. A line is drawn only when OverviewMode is set.
		/// </summary>
		private static void GetMeanColor(StateFlags ChannelKey, TUIPen SearchUser, TUIRectangle PropertyServices4, TUIRectangle ShiftBoolean, SettingsModel LastMonth, SettingsModel TheColumn, double BoundsMask, double Switchblock2, List<double> MyException, bool RemPath, TDateUnits Resident, bool OverviewMode, bool AutoValidators, ExecutionState NeedError)
		{
			if (BoundsMask <= 0) return;
			double Limits;
			int LengthItem;
			double Number, Direction, ImageContentToWrite;
			ResizeCanvas(ShiftBoolean, LastMonth, BoundsMask, AutoValidators, Switchblock2, out Limits, out LengthItem, out Number, out Direction);
			// A zero, NaN or infinite step, or one whose sign disagrees with the direction, would
			// loop forever or walk away from the end, so the pass is abandoned.
			if (Double.IsNaN(Number) || Double.IsInfinity(Number) || Number == 0 || Math.Sign(Number) != Math.Sign(LengthItem)) return;

			ImageContentToWrite = Direction;
			int ZoneDefaultLast = 0;
			while (ImageContentToWrite * LengthItem <= Limits + LBrace)
			{
				double ZoneCount = ZoneDefaultLast * BoundsMask;
				if (LastMonth.RootStatement) ZoneCount = DestValue.AddField(LastMonth.Textview, Resident, checked((int)BoundsMask * ZoneDefaultLast), RemPath);

				int ZoneCharPtr = MyException.BinarySearch(ZoneCount);

				// When AutoValidators and AllValidators are both set, the line is drawn without
				// consulting or updating the list.
				if (AutoValidators && LastMonth.AllValidators)
				{
					if (OverviewMode)
						NullableValue(ChannelKey, SearchUser, PropertyServices4, ShiftBoolean, ImageContentToWrite, LastMonth, TheColumn, NeedError);
				}
				else
					if (ZoneCharPtr < 0)
					{
						MyException.Insert(~ZoneCharPtr, ZoneCount);
						if (OverviewMode)
							NullableValue(ChannelKey, SearchUser, PropertyServices4, ShiftBoolean, ImageContentToWrite, LastMonth, TheColumn, NeedError);
					}

				ZoneDefaultLast = checked(ZoneDefaultLast + 1);
				// ClassSym caps the number of steps, so a tiny step cannot produce an unbounded
				// loop.
				if (ZoneDefaultLast > ClassSym) break; ImageContentToWrite = VerifyAssigned(ref ShiftBoolean, LastMonth, BoundsMask, Switchblock2, RemPath, LengthItem, Number, Direction, ZoneDefaultLast, Resident, AutoValidators);
			}
		}

		/// <summary>
		/// Returns the pixel position for step index DocumentReceipt. With a date scale it maps the
		/// key linearly between Textview and NameField across the padded length. For example,
		/// Textview 0, NameField 10, key 5, width 200 and padding 10 give 180 × 0.5, so the result
		/// is the start plus 90 times the direction sign. The second branch groups indices in runs
		/// of WcfName−1: with WcfName 4 and index 5, Relative is 2 and the whole-group count is 1.
		/// Otherwise the result is the start plus step × index.
		/// </summary>
		private static double VerifyAssigned(ref TUIRectangle IsEvent, SettingsModel FacebookMarketCount, double SetPair, double NowGetter, bool TransactionCount, int BackgroundFill, double CsvRow, double AttrTypeMax, int DocumentReceipt, TDateUnits MonthScrolLayMode, bool DraftMode)
		{
			if (FacebookMarketCount.RootStatement && FacebookMarketCount.NameField > FacebookMarketCount.Textview)
			{
				double Halls = DestValue.AddField(FacebookMarketCount.Textview, MonthScrolLayMode, checked((int)SetPair * DocumentReceipt), TransactionCount);
				double Testing = FacebookMarketCount.PipeBusy ? IsEvent.Width : IsEvent.Height;
				Testing -= 2 * NowGetter;

				return AttrTypeMax + BackgroundFill * (Testing * (Halls - FacebookMarketCount.Textview) / (FacebookMarketCount.NameField - FacebookMarketCount.Textview));
			}
			else if (FacebookMarketCount.AllValidators & DraftMode)
			{
				double SchedulePastDateTest = FacebookMarketCount.Subtype;
				double Pattern = FacebookMarketCount.GetElementType(Math.Truncate(FacebookMarketCount.TryMove(SchedulePastDateTest)));
				double Prefix = FacebookMarketCount.WcfName - 1;
				double Relative = 1 + checked(DocumentReceipt - 1) % Prefix;
				double AccessControlAllowMethods = Math.Truncate(checked(DocumentReceipt - 1) / Prefix);
				double Permission = FacebookMarketCount.TryMove((Prefix + 1) * FacebookMarketCount.Subtype / Pattern);
				return AttrTypeMax + CsvRow * (AccessControlAllowMethods * Permission + FacebookMarketCount.TryMove(Relative * FacebookMarketCount.Subtype / Pattern));
			}
			else
				return AttrTypeMax + CsvRow * DocumentReceipt;
		}

		/// <summary>
		/// Outputs the end limit, the direction sign, the step and the start for an axis. A
		/// PipeBusy axis runs left to right with sign +1. Any other axis runs from Bottom upwards
		/// with sign −1 and an end of −Top, so the callers' test "position × sign ≤ end" becomes
		/// "position ≥ Top".
		/// </summary>
		internal static void ResizeCanvas(TUIRectangle TenantHost, SettingsModel MyTable, double SplitterPos, bool ReadIntPtr4, double Count3, out double HistoryRun, out int TheName, out double Size5, out double CachedValue)
		{
			double Margins = MyTable.PipeBusy ? TenantHost.Width : TenantHost.Height;
			HistoryRun = MyTable.PipeBusy ? TenantHost.Right : -TenantHost.Top;
			TheName = MyTable.PipeBusy ? 1 : -1;
			CachedValue = MyTable.PipeBusy ? TenantHost.Left : TenantHost.Bottom;
			// When both bounds are equal, the start moves to the middle of the length. The step is
			// then four half-lengths, so the next position always lies past the end and only one
			// position is produced.
			if (MyTable.BlacklistHosts == MyTable.IdMemberMap)
			{
				Size5 = TheName * Margins / 2;
				CachedValue = CachedValue + Size5;
				Size5 = Size5 * 4;
				return;
			}
			else if (MyTable.BlacklistHosts < MyTable.IdMemberMap || SplitterPos == 0)
			{
				Size5 = 0;
				return;
			}

			double Offset = (MyTable.BlacklistHosts - MyTable.IdMemberMap);
			// In this mode one step covers one unit of the range, whatever SplitterPos is.
			if (ReadIntPtr4 && MyTable.AllValidators)
			{
				Size5 = TheName * (Margins - 2 * Count3) / Offset;
				return;
			}
			else Size5 = TheName * SplitterPos * (Margins - 2 * Count3) / Offset;

			double Domain = Margins * TheName;
			// Clamps the step's magnitude to at least a ten-thousandth of the length, keeping the
			// sign. For example, length 200, range 100 and SplitterPos 0.001 give 0.002, which is
			// raised to 0.02.
			if (Size5 * TheName < Domain / 10000 * TheName) Size5 = Domain / 10000;
		}

		/// <summary>
		/// Draws one gridline at position ServiceId. On a PipeBusy axis it is a vertical line from
		/// Top to Bottom, otherwise a horizontal line from Left to Right. For radial axes (RxBool)
		/// it draws spokes, a ring of segments or a polygon, chosen by LocalChars. The spoke or
		/// segment count is the counterpart's range size plus one.
		/// </summary>
		private static void NullableValue(StateFlags CsvValue, TUIPen BoundsMask, TUIRectangle HeadFields, TUIRectangle LastSection, double ServiceId, SettingsModel WholeMask, SettingsModel CommandEnd, ExecutionState LocalChars)
		{
			if (WholeMask.PipeBusy)
			{
				if (WholeMask.RxBool)
				{
					if (LocalChars == ExecutionState.UniqueChains) //star, half circles
					{
						int Candidates = checked((int)WholeMask.NameField - (int)WholeMask.Textview + 1);
						GenerateArgs(CsvValue, BoundsMask, LastSection, Candidates);
					}
				}
				else
					CsvValue.ChooseReader(WholeMask, CommandEnd, BoundsMask, ServiceId, LastSection.Top, ServiceId, LastSection.Bottom);
			}
			else
			{
				if (WholeMask.RxBool)
				{
					switch (LocalChars)
					{
						case ExecutionState.UniqueChains: //lines
							{
								int ReadInt16 = checked((int)CommandEnd.NameField - (int)CommandEnd.Textview + 1);
								PostEvents(CsvValue, ReadInt16, WholeMask.GlobalMarkC, BoundsMask, HeadFields, LastSection, ServiceId);
							}
							break;
						case ExecutionState.Unreachable: //radar
							{
								int ReadIntPtr2 = checked((int)CommandEnd.NameField - (int)CommandEnd.Textview + 1);
								BuildNew(CsvValue, ReadIntPtr2, WholeMask.GlobalMarkC, BoundsMask, LastSection, ServiceId); //radar uses a circle as an axis.
							}
							break;
					}
				}
				else
					CsvValue.ChooseReader(WholeMask, CommandEnd, BoundsMask, LastSection.Left, ServiceId, LastSection.Right, ServiceId);
			}
		}

		/// <summary>
		/// Draws HelpLink lines from the rectangle's centre. For spoke i, the sine and cosine of
		/// −i/HelpLink × 2π are passed with the top-centre point to CountEnum, giving the line's
		/// far end. For example, 4 spokes use the angles 0, −π/2, −π and −3π/2.
		/// </summary>
		private static void GenerateArgs(StateFlags ArchType, TUIPen AssetDescription, TUIRectangle ServiceWatcher, int HelpLink)
		{
			TPointF ServiceProxies = new TPointF((ServiceWatcher.Left + ServiceWatcher.Right) / 2, (ServiceWatcher.Top + ServiceWatcher.Bottom) / 2);

			for (int LEDictionary = 0; LEDictionary < HelpLink; LEDictionary = checked(LEDictionary + 1))
			{
				double Includes2 = -((double)LEDictionary / HelpLink) * 2 * Math.PI;
				double CertMasterSharedKey = Math.Cos(Includes2);
				double SharedKeyId = Math.Sin(Includes2);

				TPointF UpdateClick = new TPointF(ServiceProxies.X, ServiceWatcher.Top);
				TPointF EditClick = CountEnum(ServiceProxies, SharedKeyId, CertMasterSharedKey, UpdateClick);
				ArchType.ChooseReader(null, null, AssetDescription, ServiceProxies.X, ServiceProxies.Y, EditClick.X, EditClick.Y);
			}
		}

		/// <summary>
		/// Builds a closed polygon whose vertices come from one point above the centre, repeated at
		/// AddLogin equal angles. The point's distance depends on ReadUInt16. With Top 0, Bottom
		/// 200 and position 40, it is at y 80 when the flag is set and at y 20 otherwise. The array
		/// has one extra slot, which repeats the first vertex so DrawLines closes the shape.
		/// </summary>
		private static void BuildNew(StateFlags UpdateList, int AddLogin, bool ReadUInt16, TUIPen EditContext, TUIRectangle Recipient, double BlacklistHosts)
		{
			TPointF Paragraph = new TPointF((Recipient.Left + Recipient.Right) / 2, (Recipient.Top + Recipient.Bottom) / 2);
			double Over = ReadUInt16 ? Paragraph.Y + (Recipient.Top - BlacklistHosts) / 2 : Paragraph.Y + (BlacklistHosts - Recipient.Bottom) / 2;
			TPointF UpdatePath = new TPointF(Paragraph.X, Over);

			TPointF[] NameKey = new TPointF[checked(AddLogin + 1)];
			for (int ClampAmount = 0; ClampAmount < AddLogin; ClampAmount = checked(ClampAmount + 1))
			{
				double ChangeId = -((double)ClampAmount / AddLogin) * 2 * Math.PI;
				double AddExecution = Math.Cos(ChangeId);
				double UserNo = Math.Sin(ChangeId);

				NameKey[ClampAmount] = CountEnum(Paragraph, UserNo, AddExecution, UpdatePath);
			}
			NameKey[NameKey.Length - 1] = NameKey[0];

			UpdateList.LinkTo.DrawLines(EditContext, NameKey);
		}

		/// <summary>
		/// Takes a horizontal segment as wide as DOAttemptProject, placed at the same height
		/// BuildNew would use. Both of its ends are passed through CountEnum at each of the
		/// IModelObject angles, and one line is drawn per angle.
		/// </summary>
		private static void PostEvents(StateFlags FinalSign, int IModelObject, bool Handler, TUIPen VControlInfo, TUIRectangle ShowSuffix, TUIRectangle DOAttemptProject, double RouteShorthand)
		{
			TPointF Prefix = new TPointF((ShowSuffix.Left + ShowSuffix.Right) / 2, (ShowSuffix.Top + ShowSuffix.Bottom) / 2);
			double Ancestors = Handler ? Prefix.Y + (ShowSuffix.Top - RouteShorthand) / 2 : Prefix.Y + (RouteShorthand - ShowSuffix.Bottom) / 2;
			TPointF Keywords = new TPointF(DOAttemptProject.Left, Ancestors);
			TPointF IsField = new TPointF(Keywords.X + DOAttemptProject.Width, Keywords.Y);

			for (int GetHelpAttributeValues = 0; GetHelpAttributeValues < IModelObject; GetHelpAttributeValues = checked(GetHelpAttributeValues + 1))
			{
				double GoldenToken = -((double)GetHelpAttributeValues / IModelObject) * 2 * Math.PI;
				double Returns3 = Math.Cos(GoldenToken);
				double ExportList = Math.Sin(GoldenToken);

				TPointF EndId = CountEnum(Prefix, ExportList, Returns3, Keywords);
				TPointF SuperAdmins = CountEnum(Prefix, ExportList, Returns3, IsField);

				FinalSign.LinkTo.DrawLine(VControlInfo, EndId.X, EndId.Y, SuperAdmins.X, SuperAdmins.Y);
			}
		}

		/// <summary>
		/// Returns null unless the axis has label settings with an opaque background. The brush
		/// comes from the label fill when one exists, otherwise from the plot area's frame options.
		/// Callers wrap the result in using, which accepts null.
		/// </summary>
		private TUIBrush TestMapRegex(TUIRectangle MasterAdRef, TChartPlotArea HasProperty, SettingsModel SpaInitialized)
		{
			if (SpaInitialized.Verify == null || SpaInitialized.Verify.BackgroundMode != TBackgroundMode.Opaque) return null;

			if (SpaInitialized.Verify != null && SpaInitialized.Verify.LabelFill != null)
			{
				return CsvColumn.GetMatches(MasterAdRef, StateLocked, RegisterMap, SpaInitialized.Verify.LabelFill.GetFill(RegisterMap), UiDispatcher, null);
			}

			return Mapping(StateLocked, RegisterMap, MasterAdRef, HasProperty.ChartFrameOptions, TUIColor.Empty, AzureADClaims.ValueFactory);
		}

		/// <summary>
		/// Runs ParseJoin twice with the arrays swapped, so each axis in either array is processed
		/// with the axis at the same index in the other array. Both arrays need the same length.
		/// </summary>
		private void ConvertCall(StateFlags HistoryName, TUIRectangle ModifyBoolean, TUIRectangle RemoteMembers, OAuthReporting EscapeType, SettingsModel[] ServiceClient, SettingsModel[] SignServices4, FlexCel.Core.TChartPlotArea DateIteratedParsed, bool ClusterOptions, bool SearchName)
		{
			ParseJoin(HistoryName, ModifyBoolean, RemoteMembers, EscapeType, DateIteratedParsed, SignServices4, ServiceClient, ClusterOptions, SearchName);
			ParseJoin(HistoryName, ModifyBoolean, RemoteMembers, EscapeType, DateIteratedParsed, ServiceClient, SignServices4, ClusterOptions, SearchName);
		}

		/// <summary>
		/// Returns the coordinate where the axis line crosses its counterpart HelpDefault6. The out
		/// values report whether labels go on the low side, that flag's value before FindFieldNode
		/// can change it, and the label coordinate. In the first branch the line goes to Top or
		/// Right and the low-side flag is cleared.
		/// </summary>
		private static double GetURL(TUIRectangle MyDocument, SettingsModel FormContent, SettingsModel HelpDefault6, out bool TestUrl, out bool MainString, out double ScanHormones)
		{
			TestUrl = true;
			if (HelpDefault6.TypeToLog && !HelpDefault6.RxBool)
			{
				TestUrl = false;
				double GetLine = FormContent.PipeBusy ? MyDocument.Top : MyDocument.Right;
				MainString = TestUrl;
				ScanHormones = FindFieldNode(MyDocument, FormContent, GetLine, ref TestUrl);
				return GetLine;
			}

			double ConvertThumbnails = HelpDefault6.IdMemberMap;
			if (HelpDefault6.WholeWord != null && DefaultSort(HelpDefault6))
			{
				ConvertThumbnails -= 0.5f;
			}
			// A single-value range, equal scale bounds or a radial axis gives fraction 0, which
			// avoids dividing by zero.
			double Line = HelpDefault6.NameField == HelpDefault6.Textview || HelpDefault6.RxBool || HelpDefault6.BlacklistHosts == HelpDefault6.IdMemberMap ? 0 : ((HelpDefault6.UseRegexText - ConvertThumbnails) / (HelpDefault6.BlacklistHosts - HelpDefault6.IdMemberMap));

			double ANumber = FormContent.PipeBusy ? MyDocument.Top : MyDocument.Left;

			// Maps the counterpart's crossing fraction into the padded length. For example, Bottom
			// 300, Height 200, padding 10 and fraction 0.25 give 300 − 180 × 0.25 + 10 = 265.
			double AValue = FormContent.PipeBusy
							? MyDocument.Bottom - (MyDocument.Height - HelpDefault6.TypeParameter * 2) * Line + HelpDefault6.TypeParameter
							: MyDocument.Left + (MyDocument.Width - HelpDefault6.TypeParameter * 2) * Line - HelpDefault6.TypeParameter;

			if (FormContent.RxBool)
			{
				if (FormContent.PipeBusy)
					AValue = (MyDocument.Top + MyDocument.Bottom) / 2;
				else
					AValue = (MyDocument.Left + MyDocument.Right) / 2;
			}

			// Keeps the line from starting before Top or Left.
			if (AValue < ANumber) AValue = ANumber;

			MainString = TestUrl;
			ScanHormones = FindFieldNode(MyDocument, FormContent, AValue, ref TestUrl);
			return AValue;
		}

		/// <summary>
		/// Returns the label coordinate and sets the low-side flag. LowEnd pins labels to Left or
		/// Bottom and HighEnd to Right or Top. Any other position, or a radial axis, keeps the axis
		/// coordinate and leaves the flag unchanged.
		/// </summary>
		private static double FindFieldNode(FlexCel.Core.TUIRectangle Locations, SettingsModel CacheScripts, double PermSyncWrite, ref bool GetDefault)
		{
			if (CacheScripts.Verify != null && !CacheScripts.RxBool)
			{
				switch (CacheScripts.Verify.LabelPosition)
				{
					case TAxisLabelPosition.LowEnd:
						{
							GetDefault = true;
							if (!CacheScripts.PipeBusy)
								return Locations.Left;
							else
								return Locations.Bottom;
						}
					case TAxisLabelPosition.HighEnd:
						{
							GetDefault = false;
							if (!CacheScripts.PipeBusy)
								return Locations.Right;
							else
								return Locations.Top;
						}
				}
			}
			return PermSyncWrite;
		}

		/// <summary>
		/// For each index, builds the label background brush for that axis and disposes of it once
		/// RequestDone returns.
		/// </summary>
		private void ParseJoin(StateFlags MasterGroup, TUIRectangle LocalStorage, TUIRectangle AdName, OAuthReporting RecordCol, FlexCel.Core.TChartPlotArea ColumnTop, SettingsModel[] PortalEndpoint, SettingsModel[] MyFolder, bool NetworkError, bool EntityWith)
		{
			for (int Prefix = 0; Prefix < PortalEndpoint.Length; Prefix = checked(Prefix + 1))
			{
				using (TUIBrush DynamicObj = TestMapRegex(AdName, ColumnTop, PortalEndpoint[Prefix]))
					RequestDone(MasterGroup, LocalStorage, AdName, RecordCol, PortalEndpoint[Prefix], MyFolder[Prefix], DynamicObj, NetworkError, EntityWith, false);
			}
		}

		/// <summary>
		/// Skips axes without Inputs. It also skips axes whose crossing coordinate is NaN or
		/// infinite, since every later position is derived from it. The size of a measured
		/// reference text sets the height passed to the tick drawing.
		/// </summary>
		private void RequestDone(StateFlags DoLink, TUIRectangle RestUrl, TUIRectangle NewControl, OAuthReporting NextWindow, SettingsModel HasUserName, SettingsModel ClusterArg, TUIBrush DocsClient, bool CurNode, bool SqlColumn, bool LastRight)
		{
			if (!HasUserName.Inputs) return;

			bool CheckPHP, AccessToken;
			double RawInput;
			double EditFolder = GetURL(NewControl, HasUserName, ClusterArg, out CheckPHP, out AccessToken, out RawInput);

			if (Double.IsNaN(EditFolder) || Double.IsInfinity(EditFolder)) return;

			TUIFont ChangeToken4 = NextWindow.ImportLessFile(HasUserName.TheHttpMethod.Font, UiDispatcher);
			TUITextDecoration QueryIteration = ExcelFont.ConvertTextDecoration(HasUserName.TheHttpMethod.Font);
			TUISize Current = DoLink.IsElement(TTextAndUnicodeInfo.M, ChangeToken4, null);

			// The non-short-circuit & evaluates both operands; the axis line and ticks are drawn
			// only when Table1 is off and SqlColumn is set.
			if (!HasUserName.Table1 & SqlColumn) //anything but list
			{
				AddKnownType(DoLink, NewControl, HasUserName, ClusterArg, EditFolder);
				AddFault(DoLink, NewControl, HasUserName, ClusterArg, EditFolder, Current.Height, AccessToken, HasUserName.TypeParameter, RegisterMap.OptionsDates1904);
			}

			// A step of 0 means no labels. ColumnDecProp2 without a date scale forces a step of 1.
			double Remote = HasUserName.ParsedFiles;
			if (HasUserName.ColumnDecProp2 && !HasUserName.RootStatement) Remote = 1;
			if (Remote == 0) return;

			if (CurNode)
			{
				TestDateTime(DoLink, RestUrl, NewControl, NextWindow, HasUserName, ClusterArg, DocsClient, Remote, RawInput, RawInput, CheckPHP, ChangeToken4, QueryIteration, Current, LastRight);
			}
		}

		/// <summary>
		/// Lays out the labels along the axis. It is bracketed by GetCookieData and EndOfWord8, and
		/// the finally block runs EndOfWord8 even on the early return inside the loop.
		/// </summary>
		private void TestDateTime(StateFlags FormatDate, TUIRectangle SourcePath, TUIRectangle PathValue, OAuthReporting HttpURL, SettingsModel QueryKeywords, SettingsModel RequestMethod, TUIBrush VersionCount, double HasIsEnabled, double SameContent, double SpecialUsage, bool FavoritesName, TUIFont IntendedFor, TUITextDecoration GetTree, TUISize LastRef, bool BindUser)
		{
			string LocalDoc = "", FirstUser = "";
			double Movies;
			int FavoritesCount;
			double ImageContentToWrite, Direction;
			TUIColor SSLEncrypt = TUIColor.Empty;
			bool Autoroute = FavoritesName ^ RequestMethod.BaseDeleteTask;

			ResizeCanvas(PathValue, QueryKeywords, HasIsEnabled, false, QueryKeywords.TypeParameter, out Movies, out FavoritesCount, out ImageContentToWrite, out Direction);

			// A radial axis that is not PipeBusy starts its labels at the vertical centre and uses
			// half the step, so it covers only half the height.
			if (QueryKeywords.RxBool && !QueryKeywords.PipeBusy)
			{
				Direction = (PathValue.Top + PathValue.Bottom) / 2;
				ImageContentToWrite /= 2;
			}
			if (Double.IsNaN(ImageContentToWrite) || Double.IsInfinity(ImageContentToWrite) || ImageContentToWrite == 0 || Math.Sign(ImageContentToWrite) != Math.Sign(FavoritesCount)) return;

			double LabelWidth = 0;
			// On a non-empty range, either a date scale or DefaultSort shifts the first label by
			// one padding in the direction of travel.
			if (QueryKeywords.NameField > QueryKeywords.Textview)
			{
				if (QueryKeywords.RootStatement)
				{
					LabelWidth = QueryKeywords.TypeParameter * FavoritesCount;
				}
				else if (QueryKeywords.WholeWord != null && DefaultSort(QueryKeywords))
				{
					LabelWidth = QueryKeywords.TypeParameter * FavoritesCount;
				}
			}

			double SizeValues = TestAuthSource(QueryKeywords, HasIsEnabled, IntendedFor, ImageContentToWrite);

			double ImageContentToComplete = Direction + LabelWidth;
			NotAuthorized[,] PrevHwnd;
			bool HasEncoding = WriteIntPtr(QueryKeywords, HasIsEnabled, Direction, ImageContentToWrite, LastRef, SizeValues, out PrevHwnd);

			// Mirrors the first label position about the start: start 50 and offset 10 give a
			// first position of 60 and a previous position of 40.
			double PreviousLast = 2 * Direction - ImageContentToComplete;
			FormatDate.GetCookieData();
			try
			{
				int CountProgress = 0;

				while (ImageContentToComplete * FavoritesCount <= Movies + LBrace)
				{
					double Sharing = VerifyAssigned(ref PathValue, QueryKeywords, HasIsEnabled, QueryKeywords.TypeParameter, RegisterMap.OptionsDates1904, FavoritesCount, ImageContentToWrite, Direction + LabelWidth, CountProgress + 1, QueryKeywords.IsectStart, false);
					// QuickEdit is captured before BaseImplements. If that call changes it, the
					// loop stops and GetFormatters is skipped.
					double NextId = QueryKeywords.QuickEdit;
					// Overhang is the last column index of ForceEnv, or 0 without it. It becomes
					// −1 when WriteIntPtr returned false.
					int Overhang = QueryKeywords.ForceEnv == null ? 0 : QueryKeywords.ForceEnv.GetLength(1) - 1;
					if (!HasEncoding)
						Overhang = -1;

					// The space given to a label is the distance to the next position. A radial
					// PipeBusy axis uses a fixed share of the width instead.
					double ImageContentToGetHeight = QueryKeywords.RxBool && QueryKeywords.PipeBusy ? PathValue.Width / 2.5 : Sharing - ImageContentToComplete;

					BaseImplements(FormatDate, HttpURL, SourcePath, PathValue, QueryKeywords, RequestMethod, VersionCount, SameContent, FavoritesName, IntendedFor, GetTree, LastRef, ImageContentToComplete, CountProgress, Overhang, HasIsEnabled, ImageContentToWrite, ImageContentToGetHeight, ref LocalDoc, ref FirstUser, ref SSLEncrypt, BindUser, SizeValues);
					if (QueryKeywords.QuickEdit != NextId) return;

					if (HasEncoding)
					{
						FreeCachedData(QueryKeywords, Overhang, CountProgress, PrevHwnd, PreviousLast, ImageContentToComplete);
					}
					CountProgress = checked(CountProgress + 1);
					PreviousLast = ImageContentToComplete;
					ImageContentToComplete = Sharing;
					if (CountProgress > ClassSym) break;
				}

				GetFormatters(PathValue, SpecialUsage, FavoritesName, Autoroute, QueryKeywords, RequestMethod, FormatDate, PrevHwnd, HttpURL, SourcePath, LastRef, IntendedFor, VersionCount, GetTree);
			}
			finally
			{
				FormatDate.EndOfWord8();
			}
		}

		/// <summary>
		/// Counts consecutive rows, from RecordSheet up to AttrExists, in which every column's text
		/// is empty. It leaves RecordSheet on the first row with text. For example, starting at 2
		/// with rows 2 and 3 empty and row 4 filled, it returns 2 and RecordSheet becomes 4.
		/// </summary>
		private int VisitOtherType(SettingsModel DisplayClear, double PropertyParams, int DropTable, int AttrExists, ref int RecordSheet)
		{
			int XmlText = 0;
			while (RecordSheet < AttrExists)
			{
				for (int Column6 = 0; Column6 < DropTable; Column6 = checked(Column6 + 1))
				{
					if (!String.IsNullOrEmpty(GetRootScope(DisplayClear, PropertyParams, RecordSheet, Column6))) return XmlText;
				}
				RecordSheet = checked(RecordSheet + 1);
				XmlText = checked(XmlText + 1);
			}

			return XmlText;
		}

		/// <summary>
		/// Returns 0 unless WholeWord is set and LabelFrequency is at most 0. Rows run from
		/// Textview to NameField, or over the ForceEnv grid when it exists. For each filled row,
		/// its widest word minus the empty rows on both sides times Fraction is kept as a maximum.
		/// For example, width 30, one empty row on each side and Fraction 10 give 10. The tallest
		/// row height is kept as a second maximum.
		/// </summary>
		private double TestAuthSource(SettingsModel FieldMap, double TokenName, TUIFont OutValue, double Fraction)
		{
			double Method = 0, LocalAssemblies = 0;
			if (FieldMap.WholeWord == null || FieldMap.WholeWord.LabelFrequency > 0)
			{
				return 0;
			}

			int Narrow = 1;
			int Rows = checked((int)FieldMap.Textview);
			int ByAnchor = checked((int)FieldMap.NameField);
			if (FieldMap.ForceEnv != null)
			{
				Narrow = FieldMap.ForceEnv.GetLength(1);
				Rows = 0;
				ByAnchor = FieldMap.ForceEnv.GetLength(0);
			}

			int TabGo = Rows;
			int VDSegment = VisitOtherType(FieldMap, TokenName, Narrow, ByAnchor, ref TabGo);
			while (TabGo < ByAnchor)
			{
				int Text8 = VDSegment;
				double EmptyHwnd, SchemaForeign;
				BuildKey(FieldMap, TokenName, OutValue, Narrow, TabGo, out EmptyHwnd, out SchemaForeign);

				TabGo = checked(TabGo + 1);
				VDSegment = VisitOtherType(FieldMap, TokenName, Narrow, ByAnchor, ref TabGo);

				double UpperBounds = EmptyHwnd - checked(Text8 + VDSegment) * Fraction; //number of spaces between strings
				if (UpperBounds > Method) Method = UpperBounds;
				if (SchemaForeign > LocalAssemblies) LocalAssemblies = SchemaForeign;
			}

			// Depending on the flags and value from CreateConsumer, the result is either the
			// smaller of the two maxima or the width measure alone.
			double Reader = PluginFixture.CreateConsumer(PushOptional(FieldMap, out bool Lab12), out bool Not24, false);
			if ((!Lab12 || Reader != 0) | Not24)
				return Math.Min(LocalAssemblies, Method);
			else
				return Method;
		}

		/// <summary>
		/// Sets Handle to the widest measured text across the row's columns and Pattern2 to the
		/// tallest, both starting from 0.
		/// </summary>
		private void BuildKey(SettingsModel BlockNode, double Any7, TUIFont FileCode, int Columns3, int ScriptClock, out double Handle, out double Pattern2)
		{
			Handle = 0;
			Pattern2 = 0;
			for (int Column5 = 0; Column5 < Columns3; Column5 = checked(Column5 + 1))
			{
				string ChartRect1 = GetRootScope(BlockNode, Any7, ScriptClock, Column5);
				TUISize SubRowIndex = X86Module(FileCode, ChartRect1);
				if (SubRowIndex.Width > Handle) Handle = SubRowIndex.Width;
				if (SubRowIndex.Height > Pattern2) Pattern2 = SubRowIndex.Height;
			}
		}
		/// <summary>
		/// Fetches the display text for one row and column through BuildNodeModel and discards the
		/// colour it also produces.
		/// </summary>
		private string GetRootScope(SettingsModel CmsClock, double MyRowIndex2, int SsoName, int RecordIndex3)
		{
			TUIColor LostColor;
			string ConfigModified;
			BuildNodeModel(CmsClock, SsoName, RecordIndex3, " ", MyRowIndex2, out LostColor, out ConfigModified);
			return ConfigModified;
		}

		/// <summary>
		/// Splits the text on whitespace, which is what the null separator means for String.Split.
		/// It measures each trimmed word and returns the size of the widest one, so the height also
		/// comes from that word. Null or empty text gives an empty size.
		/// </summary>
		private TUISize X86Module(TUIFont MenuCookie, string LogAssert)
		{
			TUISize Errors;
			Errors = new TUISize();
			if (string.IsNullOrEmpty(LogAssert)) return Errors;
			foreach (string Object3 in LogAssert.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
			{
				TUISize ClassName2 = StateLocked.MeasureString(new FlexCel.Core.TTextAndUnicodeInfo(new FlexCel.Core.TRichString(Object3.Trim()), FlexCel.Core.TFlxReadingOrder.Context), MenuCookie, (TUIInfo)null);
				if (ClassName2.Width > Errors.Width) Errors = ClassName2;
			}

			return Errors;
		}

		/// <summary>
		/// Does nothing without a label grid. Otherwise it passes the grid through five steps in a
		/// fixed order: HasOwner, EndOpenWrite, SetupMessaging, ToEditSpan and UnionWith.
		/// </summary>
		private void GetFormatters(TUIRectangle MacontentId, double PreserveKey, bool TrackExist, bool XpostUri, SettingsModel RootCookie, SettingsModel SqlId, StateFlags Typeparams, NotAuthorized[,] ForeignEntry, OAuthReporting DataPage, TUIRectangle QueryEditArgs, TUISize UpperArgs, TUIFont LocalPath, TUIBrush ValueExpand, TUITextDecoration LegacySource)
		{
			if (ForeignEntry == null) return;
			HasOwner(MacontentId, TrackExist, XpostUri, RootCookie, SqlId, Typeparams, ForeignEntry, DataPage, QueryEditArgs, UpperArgs, LocalPath);

			EndOpenWrite(XpostUri, RootCookie.PipeBusy, ForeignEntry, LocalPath, UpperArgs);

			SetupMessaging(RootCookie, QueryEditArgs, Typeparams, ForeignEntry, ValueExpand);

			ToEditSpan(LocalPath, LegacySource, QueryEditArgs, DataPage, Typeparams, ForeignEntry, RootCookie.PipeBusy);

			UnionWith(MacontentId, XpostUri, RootCookie, SqlId, Typeparams, ForeignEntry, PreserveKey);
		}
		#endregion

	}
}
