/*
 * Writes SpreadsheetML XML through the shared IsConverting writer. It covers form-control
 * properties, table parts with their columns, filters and style info, and the opening worksheet
 * elements (sheetPr, dimension, sheetViews). ValidateError runs the per-sheet sequence, and the
 * helpers it calls add nested elements. Each helper here that opens an element with OpenScope or
 * TestQueryNin closes it with Diagnostics before returning, so elements nest correctly. Part
 * numbers for tables and query tables come from counters passed by ref, so each call continues the
 * numbering left by the previous one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class ModelBind
	{
		/// <summary>
		/// Writes the attributes of one form control. Each attribute is gated on the control's
		/// object type through LoadViewModel, so one method serves every control kind. The
		/// spinner-style properties (b) are read only when GetMimeMapping reports them. The list
		/// properties (c) may be null, so every use of b or c first checks for null.
		/// </summary>
		private void RemoveConsole(NewImageDialog Passwd, TailWriter CounterType)
		{
			TwoController a = CounterType.PrintMagnitude();
			TSpinProperties b = null;
			if (a.GetMimeMapping())
			{
				b = a.CheckInteger();
			}
			HoganSettings c = a.NewTestEvent();

			// This is the first attribute written. EmailValidator throws an internal error for any
			// object type outside the ten it maps, so an unsupported control fails here before any
			// other attribute is emitted.
			IsConverting.CopyTo("objectType", EmailValidator(a.SingleEntry));

			if (LoadViewModel(a.SingleEntry, TObjectType.CheckBox, TObjectType.OptionButton))
			{
				IsConverting.CopyTo("checked", ReadCustomMod(a.AreCompatible()));
			}
			// dropLines is written only for combo boxes that have a positive line count; a count
			// of zero or less leaves the attribute out.
			if (c != null && c.IsOver9000 > 0 && LoadViewModel(a.SingleEntry, TObjectType.ComboBox))
				IsConverting.GetMembers("dropLines", c.IsOver9000, 8);

			if (LoadViewModel(a.SingleEntry, TObjectType.ComboBox))
				IsConverting.CopyTo("dropStyle", "combo");

			// dx is written for any control type whenever spinner properties exist; it is not
			// filtered by object type.
			if (b != null) IsConverting.ClassStart("dx", b.Dx);

			if (LoadViewModel(a.SingleEntry, TObjectType.OptionButton) && a.ReleaseLease())
				IsConverting.ScanAssemblyOf("firstButton", true);

			if (LoadViewModel(a.SingleEntry, TObjectType.CheckBox, TObjectType.OptionButton, TObjectType.ScrollBar, TObjectType.Spinner, TObjectType.ComboBox, TObjectType.ListBox))
			{
				string d = a.AddEvent(Passwd.AmbiguousMatch);
				if (d != null) IsConverting.CopyTo("fmlaLink", d);
			}
			if (LoadViewModel(a.SingleEntry, TObjectType.ComboBox, TObjectType.ListBox))
			{
				string e = a.AddBeforeStart(Passwd.AmbiguousMatch);
				if (e != null) IsConverting.CopyTo("fmlaRange", e);
			}
			if (LoadViewModel(a.SingleEntry, TObjectType.Label, TObjectType.EditBox))
			{
				SqlColumn f = CounterType.LaunchFlood();
				if (f != null)
				{
					string g = f.AddOptional(Passwd.AmbiguousMatch, ToolItem);
					if (!string.IsNullOrEmpty(g)) IsConverting.CopyTo("fmlaTxbx", g);
				}
			}

			if (LoadViewModel(a.SingleEntry, TObjectType.ScrollBar) && b != null && b.IsHorizontal)
				IsConverting.ScanAssemblyOf("horiz", true);

			if (LoadViewModel(a.SingleEntry, TObjectType.ScrollBar, TObjectType.Spinner) && b != null)
				IsConverting.GetMembers("inc", b.Incr, 1);

			if (LoadViewModel(a.SingleEntry, TObjectType.Button, TObjectType.OptionButton, TObjectType.CheckBox, TObjectType.Label) && OnPostShutdown(CounterType.LaunchFlood()))
				IsConverting.ScanAssemblyOf("lockText", true);

			if (LoadViewModel(a.SingleEntry, TObjectType.ScrollBar, TObjectType.Spinner) && b != null)
			{
				IsConverting.GetMembers("max", b.Max, 0);
				IsConverting.GetMembers("min", b.Min, 0);
			}

			// multiSel is written only for list boxes in Multi selection mode. It is built by
			// Setting from the selection flags and is skipped when no item is selected.
			if (LoadViewModel(a.SingleEntry, TObjectType.ListBox) && c != null && c.NewEventStatus == TListBoxSelectionType.Multi)
			{
				string g = Setting(a.CreateView());
				if (!string.IsNullOrEmpty(g)) IsConverting.CopyTo("multiSel", g);
			}

			// noThreeD is written as true only when RenameTeam() returns false, so the attribute
			// is the negation of that flag.
			if (LoadViewModel(a.SingleEntry, TObjectType.CheckBox, TObjectType.OptionButton, TObjectType.GroupBox, TObjectType.ScrollBar, TObjectType.ComboBox, TObjectType.ListBox, TObjectType.Spinner) && !a.RenameTeam())
				IsConverting.ScanAssemblyOf("noThreeD", true);

			if (b != null && LoadViewModel(a.SingleEntry, TObjectType.ScrollBar, TObjectType.Spinner))
				IsConverting.ClassStart("page", b.Page);

			// sel is written for list and combo boxes only when list properties exist. seltype is
			// added only for list boxes whose selection mode is not Single.
			if (c != null && LoadViewModel(a.SingleEntry, TObjectType.ListBox, TObjectType.ComboBox))
			{
				IsConverting.ClassStart("sel", a.TrickyCast1());
				if (LoadViewModel(a.SingleEntry, TObjectType.ListBox) && c.NewEventStatus != TListBoxSelectionType.Single)
					IsConverting.CopyTo("seltype", CookieCulture(c.NewEventStatus));
			}
			// val is written for every control type that has spinner properties, with no
			// object-type filter.
			if (b != null)
			{
				int h = a.NotEmptyGuid(false, -1d);
				IsConverting.ClassStart("val", h);
			}
		}

		/// <summary>
		/// Turns a selection-flag array into a comma-separated list of 1-based positions. The list
		/// runs from the highest index down. For example, {true, false, true} gives "3, 1". A null
		/// array, or one with no true entries, gives an empty string.
		/// </summary>
		private string Setting(bool[] SubNarf)
		{
			if (SubNarf == null) return "";
			System.Text.StringBuilder a = new System.Text.StringBuilder();
			// The loop runs backwards, so later items come first in the result.
			for (int i = SubNarf.Length - 1; i >= 0; i--)
			{
				if (SubNarf[i])
				{
					// A separator is added only once at least one number has been written, so
					// there is never a leading comma.
					if (a.Length > 0) a.Append(", ");
					a.Append(i + 1);
				}
			}
			return a.ToString();
		}

		/// <summary>
		/// Returns false for a null input; otherwise returns the AutoScroll flag. This lets the
		/// caller pass LaunchFlood() directly even when it returns nothing.
		/// </summary>
		private bool OnPostShutdown(SqlColumn ProviderHelper)
		{
			if (ProviderHelper == null) return false;
			return ProviderHelper.AutoScroll;
		}

		/// <summary>
		/// Maps a checkbox state to the text written for the checked attribute: Checked gives
		/// "Checked" and Indeterminate gives "Mixed". Any other state gives an empty string.
		/// </summary>
		private string ReadCustomMod(TCheckboxState ILOffset)
		{
			switch (ILOffset)
			{
				case TCheckboxState.Checked:
					return "Checked";
				case TCheckboxState.Indeterminate:
					return "Mixed";
				default:
					return "";
			}
		}

		/// <summary>
		/// Returns true when the first argument equals any of the listed types. With an empty list
		/// it returns false.
		/// </summary>
		private bool LoadViewModel(TObjectType AnotherId, params TObjectType[] ArrayLength)
		{
			for (int i = 0; i < ArrayLength.Length; i++)
			{
				if (AnotherId == ArrayLength[i]) return true;
			}
			return false;
		}

		/// <summary>
		/// Maps each supported control type to its objectType text. Any other type raises an
		/// internal error. The final return only satisfies the compiler, because ThrowException is
		/// expected to throw.
		/// </summary>
		private string EmailValidator(TObjectType InfoLink)
		{
			switch (InfoLink)
			{
				case TObjectType.CheckBox:
					return "CheckBox";
				case TObjectType.OptionButton:
					return "Radio";
				case TObjectType.GroupBox:
					return "GBox";
				case TObjectType.Button:
					return "Button";
				case TObjectType.ComboBox:
					return "Drop";
				case TObjectType.ListBox:
					return "List";
				case TObjectType.Label:
					return "Label";
				case TObjectType.EditBox:
					return "Edit";
				case TObjectType.Spinner:
					return "Spin";
				case TObjectType.ScrollBar:
					return "Scroll";
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return "";
			}
		}

		/// <summary>
		/// Decides a yes/no for a sheet. It returns true at once when both UserIdProperty.InlineI
		/// and TargetKeyword are set, or when the sheet is a chart. Otherwise it returns true on
		/// the first non-null item in SubProperty2 that ArrayChunk.ToQueryString accepts, and false
		/// if none does or if SubProperty2 is null.
		/// </summary>
		private bool GetDbPathHash(TSheetType EnumProperty, Assumes SubProperty2, bool TargetKeyword)
		{
			if (UserIdProperty.InlineI && TargetKeyword) return true;
			if (EnumProperty == TSheetType.Chart) return true;
			if (SubProperty2 == null) return false;
			for (int i = 0; i < SubProperty2.IsWriteable; i++)
			{
				TailWriter a = SubProperty2.FormatWith(i);
				if (a != null && ArrayChunk.ToQueryString(EnumProperty, a.PrintMagnitude(), a, UserIdProperty.InlineI)) return true;
			}
			return false;
		}

		/// <summary>
		/// Joins the ConsumerId byte arrays of a linked chain, starting at IsUserDefined and
		/// following each Delicious link until it is null. The result holds the arrays in chain
		/// order.
		/// </summary>
		private byte[] CreateSlider(Quoted IsUserDefined)
		{
			// With no successor, the first node's array is returned directly rather than copied
			// into a new buffer.
			if (IsUserDefined.Delicious == null)
			{
				return IsUserDefined.ConsumerId;
			}

			using (MemoryStream a = new MemoryStream())
			{
				a.Write(IsUserDefined.ConsumerId, 0, IsUserDefined.ConsumerId.Length);
				for (OptionValue i = IsUserDefined.Delicious; i != null; i = i.Delicious)
				{
					a.Write(i.ConsumerId, 0, i.ConsumerId.Length);
				}
				return a.ToArray();
			}
		}

		/// <summary>
		/// Writes one table part for each entry in CurrentPath. For each entry it registers the
		/// part's content type, writes the table XML, and writes a query-table part if the entry
		/// has one. Both counters are passed by ref, so numbering continues across calls that share
		/// them.
		/// </summary>
		private void IsObject(NewImageDialog TargetForm, DummyTypes CurrentPath, RevisionClass NaughtyStuff, ref int UriToNameData, ref int BusinessPhones)
		{
			for (int i = 0; i < CurrentPath.MsDateLocal; i++)
			{
				// The counter is incremented before use, so a counter holding 2 produces
				// table3.xml next.
				UriToNameData++;
				string a = ClusterCheckIn(UriToNameData);

				IsConverting.HasOverrides(a, "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml");

				IsConverting.ClearBundles(NaughtyStuff.Defaulto, UserIdProperty.TripleDot);

				EndOpenWrite(TargetForm, CurrentPath[i]);
				if (CurrentPath[i].MaxPoolSize != null)
				{
					Primitives2(CurrentPath[i].MaxPoolSize, ref BusinessPhones);
				}
			}
		}

		/// <summary>
		/// Builds the table part path from its number, using the invariant culture so the digits
		/// never depend on locale. For example, 3 gives "/xl/tables/table3.xml".
		/// </summary>
		private static string ClusterCheckIn(int NonceStrength)
		{
			return "/xl/tables/table" + NonceStrength.ToString(CultureInfo.InvariantCulture) + ".xml";
		}

		/// <summary>
		/// Increments the shared query-table counter, builds the part name from
		/// MockPipelines.SystemFilename plus the number and ".xml", registers the relationship and
		/// content type, then writes the part's contents.
		/// </summary>
		private void Primitives2(XrdsPublisher HeaderView, ref int IsEndTag)
		{
			IsEndTag++;
			string a = MockPipelines.SystemFilename + IsEndTag.ToString(CultureInfo.InvariantCulture) + ".xml";
			IsConverting.ProcessCore(a, MockLayout.AllCommands, UserIdProperty.Binary);
			IsConverting.HasOverrides(a, "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml");

			GetImageData(HeaderView);
		}

		/// <summary>
		/// Writes a complete table element. It first writes attributes, then the autoFilter,
		/// sortState, tableColumns and tableStyleInfo children, in the sequence the SpreadsheetML
		/// table schema requires.
		/// </summary>
		private void EndOpenWrite(NewImageDialog IsRunningDebug, CV_modifier MapFunction)
		{
			MapFunction.ConstantScope.WriteVersion(Structure, MapFunction, null, IsRunningDebug.AmbiguousMatch, false);

			IsConverting.CloseAsync("table", false);
			IsConverting.GetMembers("id", MapFunction.SingleNodeJs, -1);
			IsConverting.CopyTo("name", MapFunction.Packed);
			IsConverting.CreatePush("displayName", MapFunction.Int64N, false);
			IsConverting.CopyTo("comment", MapFunction.Value2);
			// Raises TablesMustHaveAtLeastOneRow, naming the table, when the sum of SegmentMatch,
			// MaximumLength and Terminating (the header row count) exceeds Track. This check runs
			// before the ref attribute is written.
			if (MapFunction.SegmentMatch + MapFunction.MaximumLength + MapFunction.Terminating > MapFunction.Track)
				XlsMessages.ThrowException(XlsErr.TablesMustHaveAtLeastOneRow, MapFunction.Packed);

			IsConverting.OnValueChanged("ref", MapFunction.ObjectParse(), false);
			IsConverting.CopyTo("tableType", ClassFinish(MapFunction.ILVariable));
			IsConverting.GetMembers("headerRowCount", MapFunction.Terminating, 1);
			IsConverting.PeekReturnsVal("insertRow", MapFunction.NumberToGet, false);
			IsConverting.PeekReturnsVal("insertRowShift", MapFunction.ItemsSource, false);
			IsConverting.GetMembers("totalsRowCount", MapFunction.Snapshots, 0);
			IsConverting.PeekReturnsVal("totalsRowShown", MapFunction.SchedThread, true);
			IsConverting.PeekReturnsVal("published", MapFunction.Snippet, false);
			IsConverting.GetMembers("headerRowDxfId", MapFunction.BeforeResponse, -1);
			IsConverting.GetMembers("dataDxfId", MapFunction.InternalIpEnv, -1);
			IsConverting.GetMembers("totalsRowDxfId", MapFunction.TypeNames, -1);
			IsConverting.GetMembers("headerRowBorderDxfId", MapFunction.ImageDesc, -1);
			IsConverting.GetMembers("tableBorderDxfId", MapFunction.IsConstant, -1);
			IsConverting.GetMembers("totalsRowBorderDxfId", MapFunction.UserToken, -1);
			IsConverting.CopyTo("headerRowCellStyle", MapFunction.ReferenceStart);
			IsConverting.CopyTo("dataCellStyle", MapFunction.Granted);
			IsConverting.CopyTo("totalsRowCellStyle", MapFunction.StreamRevision);
			IsConverting.GetMembers("connectionId", MapFunction.YyErrorCode, -1);

			// The optional children are written only when present. Their order here must not
			// change, because the schema fixes the child sequence.
			if (MapFunction.BlobData != null) EndRead(MapFunction.BlobData);
			if (MapFunction.BinaryData != null) DeleteDatabase(MapFunction.BinaryData);

			GetNextValue(MapFunction.ConstantScope, IsRunningDebug.AmbiguousMatch);
			if (MapFunction.RxPair != null) Deactivate(MapFunction.RxPair);
			IsConverting.ScrollIntoView(MapFunction.IssueDate);

			// Closes the table element opened by CloseAsync("table", ...) at the start of this
			// method.
			IsConverting.PrepareCommand();
		}

		/// <summary>
		/// Writes an autoFilter element with its ref, passes each filter-column entry to
		/// MaxAggregate, and writes a nested sortState when one exists.
		/// </summary>
		private void EndRead(IdMap3 TimeDelta)
		{
			IsConverting.OpenScope("autoFilter");
			IsConverting.OnValueChanged("ref", TimeDelta.NewBsonInt32, false);

			for (int i = 0; i < TimeDelta.NotAcceptable.Count; i++)
			{
				MaxAggregate(TimeDelta.NotAcceptable[i]);
			}

			if (TimeDelta.MainBox != null) DeleteDatabase(TimeDelta.MainBox);

			IsConverting.ScrollIntoView(TimeDelta.D2sLookupX);
			IsConverting.Diagnostics();
		}

		private void MaxAggregate(ArgumentSource DeviceInfo)
		{
		}

		private void DeleteDatabase(StatusList OpenDocuments)
		{
			IsConverting.OpenScope("sortState");
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes the tableColumns element. Its count attribute is ILRange, and the loop writes
		/// exactly that many tableColumn children, so the count always matches the children
		/// written.
		/// </summary>
		private void GetNextValue(AbstractMargin IsNestedFamily, TChartFontIndexRecord TravelTime)
		{
			IsConverting.TestQueryNin("tableColumns", false);
			IsConverting.ClassStart("count", IsNestedFamily.ILRange);

			for (int i = 0; i < IsNestedFamily.ILRange; i++)
				SubtractTest(IsNestedFamily[i], TravelTime);

			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes one tableColumn. Its attributes are followed by the optional
		/// calculatedColumnFormula, totalsRowFormula and xmlColumnPr children. Both formula
		/// children are converted with the same TypeFormat record.
		/// </summary>
		private void SubtractTest(SourceMethod Easting, TChartFontIndexRecord TypeFormat)
		{
			IsConverting.TestQueryNin("tableColumn", false);
			IsConverting.GetMembers("id", Easting.OffExHdlr, 0);
			IsConverting.CopyTo("uniqueName", Easting.Handler2Mock);
			IsConverting.CopyTo("name", Easting.AlphaChannel);
			IsConverting.CopyTo("totalsRowFunction", GetBytes(Easting.TheResult));
			IsConverting.CopyTo("totalsRowLabel", Easting.CurToken);

			IsConverting.GetMembers("queryTableFieldId", Easting.BufferQ, -1);
			IsConverting.GetMembers("headerRowDxfId", Easting.Inherit, -1);
			IsConverting.GetMembers("dataDxfId", Easting.COMMITTING, -1);
			IsConverting.GetMembers("totalsRowDxfId", Easting.Framesize, -1);
			IsConverting.CopyTo("headerRowCellStyle", Easting.TfPos1);
			IsConverting.CopyTo("dataCellStyle", Easting.TwitterReaders);
			IsConverting.CopyTo("totalsRowCellStyle", Easting.ServerBusy);
			TestIsPixel("calculatedColumnFormula", Easting.OrigPos, TypeFormat);
			TestIsPixel("totalsRowFormula", Easting.FakeDnsDefault, TypeFormat);

			if (Easting.Soap11 != null) CalculateSizes(Easting.Soap11);
			IsConverting.ScrollIntoView(Easting.BrushSize);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes a formula child element. Nothing is written when the formula object is null or
		/// its AllowedMethods flag is set.
		/// </summary>
		private void TestIsPixel(string TimeFormatDays, StringBuffer Mapped1, TChartFontIndexRecord Param1)
		{
			if (Mapped1 == null || Mapped1.AllowedMethods) return;
			IsConverting.OpenScope(TimeFormatDays);
			IsConverting.PeekReturnsVal("array", Mapped1.AuthorityType, false);
			// The stored formula is converted to text by ToolBoxWidget.ReadBlob, capped at
			// FlxConsts.Max_FormulaStringConstant, and the resulting string is written inside the
			// element.
			string a = ToolBoxWidget.ReadBlob(Mapped1.FnDo11, 0, 0, Param1, ToolItem, FlxConsts.Max_FormulaStringConstant, true, false, false, true, ProductsModule.DefaultCodecs);
			IsConverting.BinaryGcd(a);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes the xmlColumnPr element with its map id, xpath, denormalized flag and data type.
		/// </summary>
		private void CalculateSizes(OverrideIgnore WhileToken)
		{
			IsConverting.OpenScope("xmlColumnPr");
			IsConverting.GetMembers("mapId", WhileToken.SecondNameEnum, 0);
			IsConverting.CopyTo("xpath", WhileToken.XriScheme);
			IsConverting.PeekReturnsVal("denormalized", WhileToken.ItemIndex, false);
			IsConverting.CopyTo("xmlDataType", WhileToken.AllExpressions);
			IsConverting.ScrollIntoView(WhileToken.TableLocks);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Maps a totals-row function value to its totalsRowFunction text. Both Subsystems and any
		/// unlisted value map to an empty string.
		/// </summary>
		private string GetBytes(ActionHandlers TokenValue)
		{
			switch (TokenValue)
			{
				case ActionHandlers.Subsystems:
					return string.Empty;
				case ActionHandlers.YubicoPanel:
					return "sum";
				case ActionHandlers.DefaultWeight:
					return "min";
				case ActionHandlers.ProvRsaFull:
					return "max";
				case ActionHandlers.ConfigItems:
					return "average";
				case ActionHandlers.RegSave:
					return "count";
				case ActionHandlers.LastChange:
					return "countNums";
				case ActionHandlers.Covariant:
					return "stdDev";
				case ActionHandlers.Installer:
					return "var";
				case ActionHandlers.ReadName:
					return "custom";

				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Writes tableStyleInfo: the style name and four boolean display options.
		/// </summary>
		private void Deactivate(DestChild MockTaskItems)
		{
			IsConverting.OpenScope("tableStyleInfo");
			IsConverting.CopyTo("name", MockTaskItems.FIsAliased);
			IsConverting.ScanAssemblyOf("showFirstColumn", MockTaskItems.TypeArgsSym);
			IsConverting.ScanAssemblyOf("showLastColumn", MockTaskItems.AMOUNT);
			IsConverting.ScanAssemblyOf("showRowStripes", MockTaskItems.Ldexceptions);
			IsConverting.ScanAssemblyOf("showColumnStripes", MockTaskItems.PostcodeRow);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Maps the table source kind to the tableType text: ValueSize gives "xml" and
		/// CallvirtSetter gives "queryTable". OriginalColor and any other value give an empty
		/// string.
		/// </summary>
		private string ClassFinish(AARole ArchiveEvery)
		{
			switch (ArchiveEvery)
			{
				case AARole.ValueSize:
					return "xml";
				case AARole.CallvirtSetter:
					return "queryTable";
				case AARole.OriginalColor:
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Writes the contents of one sheet in a fixed order that follows the worksheet element
		/// sequence. Dialog and chart sheets skip the grid-related steps, and chart sheets also
		/// skip CreateHash. Outside strict Open XML mode, two extra steps may advance
		/// CurrentProcess.
		/// </summary>
		private void ValidateError(NewImageDialog MyCookie, int MinLevel, TXlsxBandFormat LastListType, List<InsertedBlock> AllowDropOrder, bool[] ListDatabases, ref int CurrentProcess, ref NilExpr Trigger)
		{
			TSheetType a = MyCookie.SpaRoom10;

			LoadCompleted(MyCookie);

			if (a != TSheetType.Dialog && a != TSheetType.Chart)
			{
				SetShouldRaise(MyCookie);
			}
			IdForType(MyCookie);
			// CreateHash runs for dialog sheets but not for chart sheets, unlike the neighbouring
			// blocks, which exclude both.
			if (a != TSheetType.Chart) CreateHash(MyCookie);

			if (a != TSheetType.Dialog && a != TSheetType.Chart)
			{
				SetSerializer(MyCookie);
				InsertFirst(MyCookie, ListDatabases);
				CanTemplate(MyCookie);
			}

			MakeVariable(MyCookie);

			if (a != TSheetType.Dialog && a != TSheetType.Chart)
			{
				SetOnlyIndexer(MyCookie);
				CalendarExists(MyCookie);
				UpdateFoldings(MyCookie, MinLevel);

				OnShutdown(MyCookie);
				Test1744(MyCookie);
			}
			ResetTitle(MyCookie);

			if (a != TSheetType.Dialog && a != TSheetType.Chart)
			{
				SendHelpCard(MyCookie);
				PushInstance(MyCookie);
				SomeMethod(MyCookie, MyCookie.TheRights, false);

				GetColumn(MyCookie, false);
				ParseMain(MyCookie);
			}

			StubPipeline(MyCookie);

			// The page-margin step uses the long edge names. IsSameType calls the same three
			// helpers with the short names and in a different order.
			GetStepper(MyCookie.Cnested, "left", "top", "right", "bottom");
			Register0(MyCookie.SpaRoom10 == TSheetType.Chart, MyCookie.Cnested, MinLevel);
			EditWikiPage(MyCookie.Cnested);

			if (a != TSheetType.Dialog && a != TSheetType.Chart)
			{
				CheckSwitch(MyCookie);
				GetEndOfRun(MyCookie);
				LogSwitch(MyCookie);
				FinishFetcher(MyCookie);

				ForUpdate(MyCookie);
				NestedGenerics(MyCookie);
			}

			ResizeAsync(MyCookie, LastListType.UserInfo > 0, MinLevel);
			GetFakePeoples(MyCookie);

			// These two steps run only when strict Open XML output is off. Each one advances
			// CurrentProcess when its condition holds.
			if (!Structure.StrictOpenXml)
			{
				if (LastListType.UserInfo > 0 || MyCookie.EmptyParams.ExplainEndKey)
				{
					InsertReadable(ref CurrentProcess);
				}
				if (MyCookie.Label4 != null && MyCookie.Label4.IsConstrained > 0)
				{
					GetFrom(ref CurrentProcess);
				}
			}

			// This step is skipped for dialog sheets but still runs for chart sheets when
			// MappingSource is set.
			if (a != TSheetType.Dialog && MyCookie.MappingSource != null)
			{
				VisitElement(MyCookie);
			}
			// The counter is copied into a local variable, so Randomize and BoolValueBasic advance
			// the local copy. Trigger.CacheMRUList itself is not reassigned here.
			int b = Trigger.CacheMRUList;
			Randomize(MyCookie, AllowDropOrder, ref b);

			if (a != TSheetType.Dialog && a != TSheetType.Chart)
			{
				BoolValueBasic(MyCookie, AllowDropOrder, ref b);
				TestAsBsonNull(MyCookie);
				TestOperator(MyCookie, Trigger.HostServer);
			}

			DeferPaging(MyCookie, Trigger);
		}

		/// <summary>
		/// Writes the same three elements that ValidateError writes near its end, but with edge
		/// names "l", "t", "r", "b". EditWikiPage runs first here, while ValidateError runs it
		/// last.
		/// </summary>
		public void IsSameType(bool InheritsType, BeforePipeline DefaultToken, int KeyNonceStore)
		{
			EditWikiPage(DefaultToken);
			GetStepper(DefaultToken, "l", "t", "r", "b");
			Register0(InheritsType, DefaultToken, KeyNonceStore);
		}

		/// <summary>
		/// Wraps the sheet properties written by PopulateObject in a sheetPr element.
		/// </summary>
		private void LoadCompleted(NewImageDialog IsVariadic)
		{
			IsConverting.OpenScope("sheetPr");

			PopulateObject(IsVariadic);

			IsConverting.Diagnostics();
		}

		private void PopulateObject(NewImageDialog HasGetHashCode)
		{
			// The stored position is zero-based. Adding 1 to each part produces the 1-based row
			// and column that TCellAddress uses.
			if (HasGetHashCode.Paths.BinDirectory != null)
			{
				IsConverting.CopyTo("syncRef", new TCellAddress(HasGetHashCode.Paths.BinDirectory.Reserved4 + 1, HasGetHashCode.Paths.BinDirectory.FatalCounter + 1).CellRef);
			}

			IsConverting.PeekReturnsVal("syncHorizontal", HasGetHashCode.Paths.Decision.NonceLock, false);
			IsConverting.PeekReturnsVal("syncVertical", HasGetHashCode.Paths.Decision.Checkpoints, false);
			IsConverting.PeekReturnsVal("transitionEntry", HasGetHashCode.Paths.Decision.IsRunning, false);
			IsConverting.PeekReturnsVal("transitionEvaluation", HasGetHashCode.Paths.Decision.CacheFilePath, false);

			if (HasGetHashCode.NameTerminator != null)
			{
				// published is written as the negation of Resolvers, with true as its default.
				IsConverting.PeekReturnsVal("published", !HasGetHashCode.NameTerminator.Resolvers, true);
				IsConverting.PeekReturnsVal("enableFormatConditionsCalculation", HasGetHashCode.NameTerminator.LeaveTry, true);
			}

			// codeName is written only when it is non-empty and the sheet is not a dialog sheet.
			if (!string.IsNullOrEmpty(HasGetHashCode.IntValue) && HasGetHashCode.SpaRoom10 != TSheetType.Dialog)
				IsConverting.CopyTo("codeName", HasGetHashCode.IntValue);

			IsConverting.PeekReturnsVal("filterMode", HasGetHashCode.Attendees.UNQUOTE, false);

			// tabColor is emitted only when the tab colour is not automatic, and
			// IsMasterResult.GetOffset writes its content.
			if (HasGetHashCode.NameTerminator != null && !HasGetHashCode.NameTerminator.OverrunData.IsAutomatic)
			{
				IsConverting.OpenScope("tabColor");
				IsMasterResult.GetOffset(Structure, IsConverting, HasGetHashCode.NameTerminator.OverrunData, SettingsStream);
				IsConverting.Diagnostics();
			}

			IsConverting.OpenScope("outlinePr");
			IsConverting.PeekReturnsVal("applyStyles", HasGetHashCode.Paths.Decision.TheResource, false);
			IsConverting.PeekReturnsVal("summaryBelow", HasGetHashCode.Paths.Decision.DefaultDebug, true);
			IsConverting.PeekReturnsVal("summaryRight", HasGetHashCode.Paths.Decision.EachCommitHas, true);
			IsConverting.PeekReturnsVal("showOutlineSymbols", HasGetHashCode.Paths.Decision.OpenFoldings, true);
			IsConverting.Diagnostics();

			IsConverting.OpenScope("pageSetUpPr");
			IsConverting.PeekReturnsVal("autoPageBreaks", HasGetHashCode.Paths.Decision.TypeConverters, true);
			IsConverting.PeekReturnsVal("fitToPage", HasGetHashCode.Paths.Decision.TestField1, false);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes the dimension element holding the sheet's used range as a cell reference.
		/// </summary>
		private void SetShouldRaise(NewImageDialog AllVariables)
		{
			IsConverting.OpenScope("dimension");

			TXlsCellRange a = AllVariables.AmbiguousMatch.ReadXml(AllVariables);
			// A negative bottom row is clamped to 0 so that the end address is never above row 1.
			if (a.Bottom < 0) a.Bottom = 0;
			TCellAddress b = new TCellAddress(a.Top + 1, a.Left + 1);
			TCellAddress c = new TCellAddress(a.Bottom + 1, a.Right + 1);
			// A single cell reference is written when the end cell is above or left of the start
			// cell, or when both resolve to the same cell. Otherwise the two references are joined
			// by the formula range separator. For example, top 0, left 0, bottom 4, right 2 gives
			// cells (1,1) and (5,3), which are joined.
			if (c.Row < b.Row || c.Col < b.Col || b.CellRef == c.CellRef)
				IsConverting.CopyTo("ref", b.CellRef);
			else
				IsConverting.CopyTo("ref", b.CellRef + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + c.CellRef);

			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes sheetViews with one sheetView per window. The loop index is used as the
		/// workbookViewId.
		/// </summary>
		private void IdForType(NewImageDialog EllipseOffset)
		{
			IsConverting.OpenScope("sheetViews");
			for (int i = 0; i < EllipseOffset.HttpClient.Length; i++)
			{
				BuildRegEx(EllipseOffset.SpaRoom10 == TSheetType.Chart, EllipseOffset.HttpClient[i], i);
			}
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes one sheetView. Its display flags come mostly from bits of the TSheetOptions value
		/// a. Ruler, white-space and page-layout settings are written only when InlineObjects
		/// exists. The pane children are written after the attributes.
		/// </summary>
		private void BuildRegEx(bool ConnectFailure, OperationItem Inches, int MD5Checksum)
		{
			IsConverting.OpenScope("sheetView");

			// windowProtection is true only when ToolItem.HardwareId.Trace exists and its
			// Following flag is set.
			IsConverting.PeekReturnsVal("windowProtection", ToolItem.HardwareId.Trace != null && ToolItem.HardwareId.Trace.Following, false);
			TSheetOptions a = Inches.PageSize.ServerTimeout;
			IsConverting.PeekReturnsVal("showFormulas", Inches.PageSize.BuiltinTypes, false);
			IsConverting.PeekReturnsVal("showGridLines", Inches.PageSize.ThrowToken, true);
			IsConverting.PeekReturnsVal("showRowColHeaders", (a & TSheetOptions.ShowRowAndColumnHeaders) != 0, true);
			IsConverting.PeekReturnsVal("showZeros", (a & TSheetOptions.ZeroValues) != 0, true);
			IsConverting.PeekReturnsVal("rightToLeft", (a & TSheetOptions.RightToLeft) != 0, false);
			IsConverting.PeekReturnsVal("tabSelected", Inches.PageSize.IsUnsafe, false);

			if (Inches.InlineObjects != null)
				IsConverting.PeekReturnsVal("showRuler", Inches.InlineObjects.ApprovedScope, true);
			IsConverting.PeekReturnsVal("showOutlineSymbols", (a & TSheetOptions.OutlineSymbols) != 0, true);
			IsConverting.PeekReturnsVal("defaultGridColor", (a & TSheetOptions.AutomaticGridLineColors) != 0, true);

			if (Inches.InlineObjects != null)
				IsConverting.PeekReturnsVal("showWhiteSpace", Inches.InlineObjects.KnownTypeCode, true);

			// Page-break preview takes precedence. pageLayout is written only when that bit is
			// clear and HttpBadGateway is set. When neither applies, no view attribute is written.
			if ((a & TSheetOptions.PageBreakView) != 0)
				IsConverting.CopyTo("view", "pageBreakPreview");
			else if (Inches.InlineObjects != null && Inches.InlineObjects.HttpBadGateway)
				IsConverting.CopyTo("view", "pageLayout");

			if (!ConnectFailure) //Top left cell is only valid on sheets, so if chart we need to omit this.
				IsConverting.GetArgs("topLeftCell", new TCellAddress(Inches.PageSize.Filter1 + 1, Inches.PageSize.TaskOfT + 1));

			// The grid colour is resolved through the workbook Structure, falling back to the
			// default foreground automatic colour.
			IsConverting.GetMembers("colorId", Inches.PageSize.SetCapped(Structure).ComputeCtor(Structure, TAutomaticColor.DefaultForeground), 64);

			if (Inches.HmacLength != null)
				IsConverting.GetMembers("zoomScale", Inches.HmacLength.IsGroupJoin, 100);
			IsConverting.GetMembers("zoomScaleNormal", Inches.PageSize.IsSubscribed, 0);
			if (Inches.InlineObjects != null)
				IsConverting.GetMembers("zoomScalePageLayoutView", Inches.InlineObjects.IsApproved, 0);
			IsConverting.GetMembers("zoomScaleSheetLayoutView", Inches.PageSize.TimerDisabled, 0);
			// zoomToFit is written only for chart sheets, which is the reverse of the topLeftCell
			// condition above.
			if (ConnectFailure)
				IsConverting.PeekReturnsVal("zoomToFit", Inches.MaxGeneration, false);

			IsConverting.ClassStart("workbookViewId", MD5Checksum);

			EnsureSize(Inches.PageSize, Inches.DefaultVersion);
			// The loop checks each of the four pane positions, 0 to 3 cast to TPanePosition, and
			// writes a child only for positions where UpdateTrigger reports one.
			for (int i = 0; i < 4; i++)
			{
				if (Inches.MsgAddEvent.UpdateTrigger((TPanePosition)i, Inches))
					IsDigit2(Inches.MsgAddEvent, (TPanePosition)i, Inches.DefaultVersion);
			}
			SimpleLinq(Inches);

			IsConverting.Diagnostics();
		}
	}
}
