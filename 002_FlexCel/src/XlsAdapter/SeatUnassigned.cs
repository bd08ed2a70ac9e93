/*
 * Writes the worksheet-level parts of a SpreadsheetML package through the shared NewBsonString
 * writer. It covers form-control property attributes, table parts with their columns, formulas and
 * style info, query-table part registration, and the ordered sequence of worksheet child elements.
 * MakeWorksheet drives that sequence and skips cell-related groups for dialog and chart sheets.
 * Table and query ids are passed by ref, so numbering carries over between calls. The methods also
 * rely on shared members such as LeakDetector, FieldType and OAuthTokens.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class SeatUnassigned
	{
#region Controles

		/// <summary>
		/// Emits the attributes of a form control's properties element. It reads the object behind
		/// the shape, its spin properties (only when AnimateShow is true) and its list data, then
		/// writes each attribute only for the control kinds that accept it. The order of the calls
		/// fixes the order of the attributes in the output.
		/// </summary>
		private void WriteControlProperties(OutputCache sheet, MatchUtil shape)
		{
			BlockStatement obj = shape.EvalOrExpr();
			// cp stays null for objects without spin data, and every later use of cp is guarded,
			// so dx, inc, min, max, page and val are all skipped in that case.
			TSpinProperties cp = null;
			if (obj.AnimateShow())
				cp = obj.ToLanguage();

			FooResolver listData = obj.ToBigInt();
			// GetType raises an internal error for any kind outside the ten control types, so this
			// method may only be reached for form-control shapes.
			NewBsonString.RewindStream("objectType", GetType(obj.IsInMemberBody));

			if (IsControl(obj.IsInMemberBody, TObjectType.CheckBox, TObjectType.OptionButton))
			{
				NewBsonString.RewindStream("checked", GetCheckboxState(obj.FindActions()));
			}
			// dropLines needs list data with a positive MainToolBar count and a combo box; a list
			// box or a zero count writes nothing.
			if (listData != null && listData.MainToolBar > 0 &&  IsControl(obj.IsInMemberBody, TObjectType.ComboBox))
			{
				NewBsonString.TestTearDown("dropLines", listData.MainToolBar, 8);
			}
			if (IsControl(obj.IsInMemberBody, TObjectType.ComboBox))
			{
				NewBsonString.RewindStream("dropStyle", "combo");
			}
			if (cp != null)
			{
				NewBsonString.UpperBound("dx", cp.Dx);
			}

			if (IsControl(obj.IsInMemberBody, TObjectType.OptionButton))
				if (obj.ParseTwoGate())
                {
                    NewBsonString.CreateLines("firstButton", true);
                }

			// The linked-cell formula is rendered against the sheet's ClusterDnsEnv. A null result
			// means the control has no link, and no attribute is written.
			if (IsControl(obj.IsInMemberBody, TObjectType.CheckBox, TObjectType.OptionButton, TObjectType.ScrollBar,
					TObjectType.Spinner, TObjectType.ComboBox, TObjectType.ListBox))
			{
				string fmlaLink = obj.CloseLayout(sheet.ClusterDnsEnv);
				if (fmlaLink != null) NewBsonString.RewindStream("fmlaLink", fmlaLink);
			}

			if (IsControl(obj.IsInMemberBody, TObjectType.ComboBox, TObjectType.ListBox))
			{
				string fmlaRange = obj.CompileFormat(sheet.ClusterDnsEnv);
				if (fmlaRange != null) NewBsonString.RewindStream("fmlaRange", fmlaRange);
			}

			// Labels and edit boxes take their text link from the shape's text data rather than
			// from the object. An empty string is skipped just like null.
			if (IsControl(obj.IsInMemberBody, TObjectType.Label, TObjectType.EditBox))
			{
				CopyState tbd = shape.IsNotEmpty();
				if (tbd != null)
				{
					string fmlaTxbx = tbd.UnlockUser(sheet.ClusterDnsEnv, FieldType);
					if (!string.IsNullOrEmpty(fmlaTxbx))
						NewBsonString.RewindStream("fmlaTxbx", fmlaTxbx);
				}
			}

			if (IsControl(obj.IsInMemberBody, TObjectType.ScrollBar) && cp != null && cp.IsHorizontal)
			{
				NewBsonString.CreateLines("horiz", true);
			}

			if (IsControl(obj.IsInMemberBody, TObjectType.ScrollBar, TObjectType.Spinner) && cp != null)
				NewBsonString.TestTearDown("inc", cp.Incr, 1);

			// isLocked returns false when the shape has no text data, so lockText is written only
			// when text data exists and its JsonConvert flag is set.
			if (IsControl(obj.IsInMemberBody, TObjectType.Button, TObjectType.OptionButton, TObjectType.CheckBox, TObjectType.Label) &&
				isLocked(shape.IsNotEmpty()))
			{
				NewBsonString.CreateLines("lockText", true);
			}

			if (IsControl(obj.IsInMemberBody, TObjectType.ScrollBar, TObjectType.Spinner) && cp != null)
			{
				NewBsonString.TestTearDown("max", cp.Max, 0);
				NewBsonString.TestTearDown("min", cp.Min, 0);
			}

			// multiSel needs a list box in Multi selection mode with at least one selected item,
			// because an empty selection string is not written.
			if (IsControl(obj.IsInMemberBody, TObjectType.ListBox) && listData != null && listData.Statistics == TListBoxSelectionType.Multi)
			{
				string sel = GetMultiSelectionString(obj.InvokeCommand());
				if (!string.IsNullOrEmpty(sel))
                {
                    NewBsonString.RewindStream("multiSel", sel);
                }
			}
			// noThreeD is written when BitNotTest returns false, so the attribute carries the
			// negation of the object's flag.
			if (IsControl(obj.IsInMemberBody, TObjectType.CheckBox, TObjectType.OptionButton, TObjectType.GroupBox, TObjectType.ScrollBar, TObjectType.ComboBox, TObjectType.ListBox, TObjectType.Spinner) &&
				!obj.BitNotTest())
			{
				NewBsonString.CreateLines("noThreeD", true);
			}

			if (cp != null && IsControl(obj.IsInMemberBody, TObjectType.ScrollBar, TObjectType.Spinner))
				NewBsonString.UpperBound("page", cp.Page);

			if (listData != null && IsControl(obj.IsInMemberBody, TObjectType.ListBox, TObjectType.ComboBox))
			{
				NewBsonString.UpperBound("sel", obj.HttpUrl());
				// The Standard selection type is left out, and only other types are converted
				// through TransformToCss.
				if (IsControl(obj.IsInMemberBody, TObjectType.ListBox)  && listData.Statistics != TListBoxSelectionType.Standard)
					NewBsonString.RewindStream("seltype", TransformToCss(listData.Statistics));
			}

			if (cp != null)
			{
				// val is written for every control that has spin properties, whatever its kind.
				int val = obj.IsChangeIntent(false, -1d);
				NewBsonString.UpperBound("val", val);
			}
		}

		/// <summary>
		/// Builds a comma-separated list of the one-based indexes of selected items, walking from
		/// the last item to the first. For example, {true, false, true} gives "3, 1". A null array
		/// yields an empty string, which the caller treats as nothing to write.
		/// </summary>
		private string GetMultiSelectionString(bool[] sel)
		{
			if (sel == null) return "";
			StringBuilder sb = new StringBuilder();
			for (int i = sel.Length - 1; i >= 0; i--)
			{
				if (sel[i])
				{
					if (sb.Length > 0) sb.Append(", ");
					sb.Append((i + 1).ToString());
				}
			}
			return sb.ToString();
		}

		private bool isLocked(CopyState tbd)
		{
			if (tbd == null) return false;
			return tbd.JsonConvert;
		}

		/// <summary>
		/// Indeterminate maps to "Mixed". Unchecked and any other state give an empty string.
		/// </summary>
		private string GetCheckboxState(TCheckboxState value)
		{
			switch (value)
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
		/// Performs a linear search over the listed kinds; when no kinds are passed, the result is
		/// false.
		/// </summary>
		private bool IsControl(TObjectType objType, params TObjectType[] objTypes)
		{
			for (int i = 0; i < objTypes.Length; i++)
			{
				if (objType == objTypes[i])
					return true;
			}
			return false;
		}


		/// <summary>
		/// Maps the ten control kinds to their objectType names; any other kind raises
		/// FlxErr.ErrInternal.
		/// </summary>
		private string GetType(TObjectType objType)
		{
			switch(objType)
			{
				case TObjectType.CheckBox: return "CheckBox";
				case TObjectType.OptionButton: return "Radio";
				case TObjectType.GroupBox: return "GBox";
				case TObjectType.Button: return "Button";
				case TObjectType.ComboBox: return "Drop";
				case TObjectType.ListBox: return "List";
				case TObjectType.Label: return "Label";
				case TObjectType.Spinner: return "Spin";
				case TObjectType.ScrollBar: return "Scroll";
				case TObjectType.EditBox: return "Edit";

				default: FlxMessages.ThrowException(FlxErr.ErrInternal); return ""; //just to comply with compiler.
			}
		}
#endregion

		/// <summary>
		/// Decides whether the sheet has shapes worth writing. It returns true when IsPersistLogs
		/// is set and invisible objects are requested, and for every chart sheet. Otherwise it
		/// returns true only if at least one non-null shape in sd passes
		/// TypeDefProps.AppendToStream. A null sd gives false.
		/// </summary>
		private bool ShouldIncludeShape(TSheetType sheetType, StackFieldExpr sd, bool includeInvisibleObjects)
		{
			if (WrapIfTooLong.IsPersistLogs && includeInvisibleObjects) return true;
			if (sheetType == TSheetType.Chart) return true;

			if (sd == null) return false;
			for (int i = 0; i < sd.BaseAddTask; i++)
			{
				MatchUtil sp = sd.GetGrantUrl(i);

				if (sp != null && TypeDefProps.AppendToStream(sheetType, sp.EvalOrExpr(), sp, WrapIfTooLong.IsPersistLogs)) return true;
			}
			return false;
		}

		/// <summary>
		/// Joins a chain of text pieces: the head's DirtyBaseText, then each piece reached through
		/// Loadsize, in order. With no second piece, the head's own array is returned without
		/// copying.
		/// </summary>
		private byte[] GenerateTextBox(RgbaFixture t)
		{
			if (t.Loadsize == null) return t.DirtyBaseText;

			using (MemoryStream ms = new MemoryStream())
			{
				ms.Write(t.DirtyBaseText, 0, t.DirtyBaseText.Length);

				for (DebuggerObject ds = t.Loadsize; ds != null; ds = ds.Loadsize)
				{
					ms.Write(ds.DirtyBaseText, 0, ds.DirtyBaseText.Length);
				}

				return ms.ToArray();
			}
		}


		/// <summary>
		/// For each table, this registers the content type and relation before writing the table
		/// XML. It then writes a query-table part when the table's After is set. Because tableId
		/// and queryId are ref, later calls continue from the last id used.
		/// </summary>
		private void WriteTables(OutputCache sheet, BsonTypeMapper tables, TimeAuto tws, ref int tableId, ref int queryId)
		{
			for (int j = 0; j < tables.ReturnToUrl; j++)
			{
				tableId++; //numeration starts at 1;
				string tablePartName = GetTablePartName(tableId);

				NewBsonString.KillProcess(tablePartName, "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml");
				NewBsonString.GenProtoFull(tws.FMSILModule, WrapIfTooLong.Probing);

				WriteTable(sheet, tables[j]);

				if (tables[j].After != null)
				{
					WriteQueryTable(tables[j].After, ref queryId);
				}
			}
		}

		/// <summary>
		/// Invariant culture keeps the number's digits independent of the thread culture; for
		/// example, tableId 3 gives "/xl/tables/table3.xml".
		/// </summary>
		private static string GetTablePartName(int tableId)
        {
            return "/xl/tables/table" + tableId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".xml";
	    }

		/// <summary>
		/// queryId is incremented before the part name is built, so each query table takes the
		/// previous value plus one. The part is then registered by relation and by content type.
		/// </summary>
		private void WriteQueryTable(FooObject qt, ref int queryId)
		{
			queryId++; 
			string queryTablePartName = CapturedKind.CommandTexts + queryId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".xml";

			NewBsonString.MergeChild(queryTablePartName, WritePrepares.CommentsStack, WrapIfTooLong.SendingLock);

			NewBsonString.KillProcess(queryTablePartName, "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml");

			GetRealName(qt);
		}

		/// <summary>
		/// Writes one table element. The attributes come first, then the children in the order the
		/// table schema requires: autoFilter, sortState, tableColumns and tableStyleInfo, followed
		/// by the ConvertBlock output from Rejected before the element closes.
		/// </summary>
		private void WriteTable(OutputCache sheet, OrderStatus tbl)
		{
			tbl.RefFinder.GetOSThreadId(LeakDetector, tbl, null, sheet.ClusterDnsEnv, false);
			NewBsonString.OnMouseUp("table", false);
			NewBsonString.TestTearDown("id", tbl.DateOnlyString, -1);
			NewBsonString.RewindStream("name", tbl.TheCookies);
			NewBsonString.AppendTypeName("displayName", tbl.ExpandPos, false);
			NewBsonString.RewindStream("comment", tbl.CygwinPath);
			// Raises TablesMustHaveAtLeastOneRow, naming the table by TheCookies, when ObjectToID
			// + FixedInstances + the header row count exceed ContextKey. For example, 1 + 1 + 1
			// against 2 raises the error.
			if (tbl.ObjectToID + tbl.FixedInstances + tbl.ColumnDecProp1 > tbl.ContextKey)
                XlsMessages.ThrowException(XlsErr.TablesMustHaveAtLeastOneRow, tbl.TheCookies);

			NewBsonString.Test0x0x0("ref", tbl.CreateAsync(), false);
			NewBsonString.RewindStream("tableType", GetTableType(tbl.BlendColor));
			NewBsonString.TestTearDown("headerRowCount", tbl.ColumnDecProp1, 1);
			NewBsonString.AddRenderer("insertRow", tbl.GroupByMap, false);
			NewBsonString.AddRenderer("insertRowShift", tbl.Localloc, false);
			NewBsonString.TestTearDown("totalsRowCount", tbl.EndValue, 0);
			NewBsonString.AddRenderer("totalsRowShown", tbl.OriginalChain, true);
			NewBsonString.AddRenderer("published", tbl.ClassToken, false);
			NewBsonString.TestTearDown("headerRowDxfId", tbl.Survivors, -1);
			NewBsonString.TestTearDown("dataDxfId", tbl.MessageBus, -1);
			NewBsonString.TestTearDown("totalsRowDxfId", tbl.Shadows, -1);
			NewBsonString.TestTearDown("headerRowBorderDxfId", tbl.PluginType, -1);
			NewBsonString.TestTearDown("tableBorderDxfId", tbl.RequestTracing, -1);
			NewBsonString.TestTearDown("totalsRowBorderDxfId", tbl.CurrentForm, -1);
			NewBsonString.RewindStream("headerRowCellStyle", tbl.HttpPortDescr);
			NewBsonString.RewindStream("dataCellStyle", tbl.LogicalChild);
			NewBsonString.RewindStream("totalsRowCellStyle", tbl.TargetNames);
			NewBsonString.TestTearDown("connectionId", tbl.BtnDock, -1);

			if (tbl.BoolObjNull != null)
                WriteAutoFilter(tbl.BoolObjNull);

			if (tbl.RawContent != null)
                WriteSortState(tbl.RawContent);

			WriteTableColumns(tbl.RefFinder, sheet.ClusterDnsEnv);

			if (tbl.DarkGray != null)
                writeTableStyleInfo(tbl.DarkGray);

			NewBsonString.ConvertBlock(tbl.Rejected);
			NewBsonString.ToJsonString();
		}


		/// <summary>
		/// Writes ref, then one entry per filter column, then an optional sortState, and finally
		/// the ConvertBlock output from YOffset before closing the element.
		/// </summary>
		private void WriteAutoFilter(Event2 autoFilter) 
		{
			NewBsonString.GetLines1("autoFilter");

			NewBsonString.Test0x0x0("ref", autoFilter.CommentName, false);

			for (int i=0; i<autoFilter.EndColumn.Count; i++)
				WriteFilterColumn(autoFilter.EndColumn[i]);

			if (autoFilter.SegmentLength != null)
                WriteSortState(autoFilter.SegmentLength);
	
			NewBsonString.ConvertBlock(autoFilter.YOffset);
			NewBsonString.ElemMatch();
		}

		private void WriteFilterColumn(DropTarget filterColumn)
		{
		}


		private void WriteSortState(QuitValue sortState)
		{
			NewBsonString.GetLines1("sortState");

			NewBsonString.ElemMatch();
		}

		/// <summary>
		/// The count attribute and the loop bound both read AsBsonMinKey, so count always equals
		/// the number of tableColumn children written.
		/// </summary>
		private void WriteTableColumns(DebugType columns, ShellService context)
		{
			NewBsonString.IsStale("tableColumns", false);
			NewBsonString.UpperBound("count", columns.AsBsonMinKey);

			for (int i = 0; i < columns.AsBsonMinKey; i++)
				WriteTableColumn(columns[i], context);

			NewBsonString.ElemMatch();
		}

		/// <summary>
		/// Writes one tableColumn in a fixed order: attributes first, then the calculated and
		/// totals formulas, then an optional xmlColumnPr, then the ConvertBlock output from HTLEFT.
		/// </summary>
		private void WriteTableColumn(DateFormat tableColumn, ShellService context)
		{
			NewBsonString.IsStale("tableColumn", false);

			NewBsonString.TestTearDown("id", tableColumn.TeamWrite, 0);
			NewBsonString.RewindStream("uniqueName", tableColumn.Postion);
			NewBsonString.RewindStream("name", tableColumn.ResourceImage);
			NewBsonString.RewindStream("totalsRowFunction", GetFunction(tableColumn.StateVisible));
			NewBsonString.RewindStream("totalsRowLabel", tableColumn.OutIdx);
			NewBsonString.TestTearDown("queryTableFieldId", tableColumn.FileIsDirty, -1);
			NewBsonString.TestTearDown("headerRowDxfId", tableColumn.ExcludeDays, -1);
			NewBsonString.TestTearDown("dataDxfId", tableColumn.LocalCount, -1);
			NewBsonString.TestTearDown("totalsRowDxfId", tableColumn.TestLogger, -1);
			NewBsonString.RewindStream("headerRowCellStyle", tableColumn.ModifyRoutes);
			NewBsonString.RewindStream("dataCellStyle", tableColumn.Rotate180);
			NewBsonString.RewindStream("totalsRowCellStyle", tableColumn.ScrollStart);

			WriteFormula("calculatedColumnFormula", tableColumn.Windows, context);
			WriteFormula("totalsRowFormula", tableColumn.TagsReadOnly, context);

			if (tableColumn.Globals != null)
                writeXmlColumnPr(tableColumn.Globals);

			NewBsonString.ConvertBlock(tableColumn.HTLEFT);
			NewBsonString.ElemMatch();
		}


		/// <summary>
		/// Nothing is written for a null formula or one whose DepartureTime is true. Otherwise the
		/// array flag comes from SizeElement, and the text is rendered by
		/// ProactiveState.StaleQueries at row 0, column 0 in the given context, limited by
		/// FlxConsts.Max_FormulaStringConstant.
		/// </summary>
		private void WriteFormula(string elementName, BaseObject formula, ShellService context)
		{
			if (formula == null) return;
			if (formula.DepartureTime) return;

			NewBsonString.GetLines1(elementName);

			NewBsonString.AddRenderer("array", formula.SizeElement, false);

			string data = ProactiveState.StaleQueries(formula.CodeWScope, 0, 0, context, FieldType,
				FlxConsts.Max_FormulaStringConstant, true, false, false, true, FlexCel.Core.BotServices.OverlayStatic);

			NewBsonString.FindFieldProps(data);
			NewBsonString.ElemMatch();

		}

		/// <summary>
		/// Writes the XML mapping of a column: map id, xpath, the denormalized flag and the data
		/// type, then the ConvertBlock output from ReaderField.
		/// </summary>
		private void writeXmlColumnPr(NativeType xmlColumn)
		{
			NewBsonString.GetLines1("xmlColumnPr"); 


			NewBsonString.TestTearDown("mapId", xmlColumn.HistoryPointer, 0);
			NewBsonString.RewindStream("xpath", xmlColumn.RChevron);
			NewBsonString.AddRenderer("denormalized", xmlColumn.EscapePressed, false);
			NewBsonString.RewindStream("xmlDataType", xmlColumn.FdFamORAssem);

			NewBsonString.ConvertBlock(xmlColumn.ReaderField);
			NewBsonString.ElemMatch();
		}

		
		/// <summary>
		/// Maps the totals-row function to its name; JobgroupField and any unlisted value give an
		/// empty string.
		/// </summary>
		private string GetFunction(TYPE_ENUM f)
		{
			switch (f)
			{
				case TYPE_ENUM.JobgroupField: return String.Empty;
				case TYPE_ENUM.HscalespinRed: return "sum";
				case TYPE_ENUM.PQRSTermType: return "min";
				case TYPE_ENUM.CloudOwnerSync: return "max";
				case TYPE_ENUM.IsConstant: return "average";
				case TYPE_ENUM.AnalyzedMethod: return "count";
				case TYPE_ENUM.LogicalMask: return "countNums";
				case TYPE_ENUM.JScript: return "stdDev";
				case TYPE_ENUM.DefaultHorSize: return "var";
				case TYPE_ENUM.NoToken: return "custom";

				default: return String.Empty;
			}
		}

		/// <summary>
		/// The style name and the four show flags are written as attributes of a single
		/// tableStyleInfo element.
		/// </summary>
		private void writeTableStyleInfo(BytesFormatter s)
		{
			NewBsonString.GetLines1("tableStyleInfo");
			NewBsonString.RewindStream("name", s.Varpush);
			NewBsonString.CreateLines("showFirstColumn", s.UnitTests);
			NewBsonString.CreateLines("showLastColumn", s.ErrorMode);
			NewBsonString.CreateLines("showRowStripes", s.AsyncOneWay);
			NewBsonString.CreateLines("showColumnStripes", s.AllKeys);

			NewBsonString.ElemMatch();
		}

		/// <summary>
		/// Only two table kinds have a name; every other kind gives an empty string.
		/// </summary>
		private string GetTableType(EnumerableShim tableType)
		{
			switch (tableType)
			{
				case EnumerableShim.CmapLength: return "xml";
				case EnumerableShim.ToggleButton: return "queryTable";

				default: return String.Empty;
			}
		}


		/// <summary>
		/// Writes the worksheet's child elements in a fixed order. Dialog and chart sheets skip the
		/// cell-related groups, and chart sheets also skip the dimension element and
		/// InflateMembers. The margin and page-setup writers run for every sheet type.
		/// </summary>
		private void MakeWorksheet(OutputCache sheet, int sheetNo, Sprite tables, List<Backreference> links, bool[] blockMetadataError, ref int tableId, ref ProcessState tws)
		{
			TSheetType sheetType = sheet.CorAppDomain2;

			WriteSheetPr(sheet);
			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart) WriteDimension(sheet);
			WriteSheetViews(sheet);
			if (sheetType != TSheetType.Chart) InflateMembers(sheet);

			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart)
			{
				VariadicArgs3b(sheet);
				PushToken(sheet, blockMetadataError);
				FindUsername(sheet);
			}

			OnSizeMotion(sheet);

			if (sheetType != TSheetType.Dialog  && sheetType != TSheetType.Chart)
			{
				FindName(sheet);
				AsImage(sheet);
				ToUInt16(sheet, sheetNo);
				FindBigWord1(sheet);
				GetFunctions(sheet);
			}

			ExpectNode(sheet);

			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart)
			{
				AsPostAsync(sheet);
				GetShortName(sheet);
				TestBAsA(sheet, sheet.CastConverters, false);
				GetShortType(sheet, false);
				VisitDeepAlias(sheet);
			}

			OnNameChanging(sheet);
			Comeback(sheet.FnDo1, "left", "top", "right", "bottom");
			OpenFiles(sheetType == TSheetType.Chart, sheet.FnDo1, sheetNo);
			FormatCommas(sheet.FnDo1);

			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart)
			{
				AsInt64Test(sheet);
				VisitAccessor(sheet);
				IsToken(sheet);
				GetAssociation(sheet);
				TestHsl(sheet);
				GoPartial(sheet);
			}

			// ChangeTheme is told whether this sheet has any tables.
			ChangeTheme(sheet, tables.ExitKindToken > 0, sheetNo);
			OnEnter2(sheet);

			// Table parts and RunIteration are written only when StrictOpenXml is off. Both share
			// tableId, so ids keep rising across them.
			if (!LeakDetector.StrictOpenXml)
			{
				if (tables.ExitKindToken > 0 || sheet.SendSignal.IsAtSafePoint) FindEnumValue(ref tableId);
				if (sheet.Preferred != null && sheet.Preferred.IsCaptured > 0) RunIteration(ref tableId);
			}

			// WriteElements runs for any non-dialog sheet that has a ReferenceId, including chart
			// sheets.
			if (sheetType != TSheetType.Dialog && sheet.ReferenceId != null) WriteElements(sheet);

			// linkId is a local copy, so the advances made by AssertJson and TestCNoId are not
			// stored back into tws by this method.
			int linkId = tws.StoppingTime;
			AssertJson(sheet, links, ref linkId);

			if (sheetType != TSheetType.Dialog && sheetType != TSheetType.Chart)
			{
				TestCNoId(sheet, links, ref linkId);
				SeatRow(sheet);
				AbortCopy(sheet, tws.AwaitingEtx);
			}
			ReadByteArray(sheet, tws);
		}

		/// <summary>
		/// Uses the same three margin and page-setup writers as MakeWorksheet, but calls
		/// FormatCommas first and passes the short edge names "l", "t", "r" and "b".
		/// </summary>
		public void Stylize(bool isChart, LongParser margins, int sheetNo)
		{
			FormatCommas(margins);
			Comeback(margins, "l", "t", "r", "b");
			OpenFiles(isChart, margins, sheetNo);
		}

		private void WriteSheetPr(OutputCache sheet)
		{
			NewBsonString.GetLines1("sheetPr");
			WriteSheetPrContents(sheet);
			NewBsonString.ElemMatch();
		}

		/// <summary>
		/// Writes the sheetPr contents. The published attribute is the negation of PipelineCount.
		/// codeName is skipped for dialog sheets and for empty names, and tabColor is written only
		/// when the colour is not automatic. outlinePr and pageSetUpPr are always written.
		/// </summary>
		private void WriteSheetPrContents(OutputCache sheet)
		{
			if (sheet.AbStreams.StdErrWriter != null)
			{
				// The zero-based CheckedContext and VersionField are each shifted by one to the
				// one-based row and column that TCellAddress takes; for example, 0 and 0 become 1
				// and 1.
				NewBsonString.RewindStream("syncRef", new TCellAddress(sheet.AbStreams.StdErrWriter.CheckedContext + 1, sheet.AbStreams.StdErrWriter.VersionField + 1).CellRef);
			}
			NewBsonString.AddRenderer("syncHorizontal", sheet.AbStreams.TextName.VirtualMethod, false);
			NewBsonString.AddRenderer("syncVertical", sheet.AbStreams.TextName.TopicClient, false);
			NewBsonString.AddRenderer("transitionEntry", sheet.AbStreams.TextName.UserToken, false);
			NewBsonString.AddRenderer("transitionEvaluation", sheet.AbStreams.TextName.Softness, false);

			if (sheet.Associations != null)
			{
				NewBsonString.AddRenderer("published", !sheet.Associations.PipelineCount, true);
				NewBsonString.AddRenderer("enableFormatConditionsCalculation", sheet.Associations.MetricsName, true);
			}

			if (!string.IsNullOrEmpty(sheet.LabelIndent) && sheet.CorAppDomain2 != TSheetType.Dialog)
			{
				NewBsonString.RewindStream("codeName", sheet.LabelIndent);
			}

			NewBsonString.AddRenderer("filterMode", sheet.BaseDictionary.CloseSource, false);

			if (sheet.Associations != null && !sheet.Associations.Queues.IsAutomatic)
			{
				NewBsonString.GetLines1("tabColor");
				EmailCardData.RegexRange(LeakDetector, NewBsonString, sheet.Associations.Queues, OAuthTokens);
				NewBsonString.ElemMatch();
			}

			NewBsonString.GetLines1("outlinePr");
			NewBsonString.AddRenderer("applyStyles", sheet.AbStreams.TextName.Lengths, false);
			NewBsonString.AddRenderer("summaryBelow", sheet.AbStreams.TextName.ToolTip, true);
			NewBsonString.AddRenderer("summaryRight", sheet.AbStreams.TextName.StateSelected, true);
			NewBsonString.AddRenderer("showOutlineSymbols", sheet.AbStreams.TextName.Threshold, true);
			NewBsonString.ElemMatch();

			NewBsonString.GetLines1("pageSetUpPr");
			NewBsonString.AddRenderer("autoPageBreaks", sheet.AbStreams.TextName.PageToken, true);
			NewBsonString.AddRenderer("fitToPage", sheet.AbStreams.TextName.YubicoButton, false);
			NewBsonString.ElemMatch();
		}

		/// <summary>
		/// Writes the used range of the sheet. A negative Bottom is clamped to 0 before the
		/// zero-based edges are converted to one-based addresses.
		/// </summary>
		private void WriteDimension(OutputCache sheet)
		{
			NewBsonString.GetLines1("dimension");
			TXlsCellRange range = sheet.ClusterDnsEnv.ParseJsonDate(sheet);
			if (range.Bottom < 0) range.Bottom = 0;

			TCellAddress first = new TCellAddress(range.Top + 1, range.Left + 1);
			TCellAddress last = new TCellAddress(range.Bottom + 1, range.Right + 1);

			// An inverted range, or one whose first and last cells are the same, is written as a
			// single reference. For example, Top 0, Left 0, Bottom 4, Right 2 gives first (1,1)
			// and last (5,3), joined by the range separator.
			if (last.Row < first.Row || last.Col < first.Col || first.CellRef == last.CellRef)
			{
				NewBsonString.RewindStream("ref", first.CellRef);
			}
			else
			{
				NewBsonString.RewindStream("ref", first.CellRef + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + last.CellRef);
			}
			NewBsonString.ElemMatch();
		}

		/// <summary>
		/// Writes one view per GenderRow entry, passing its index and whether the sheet is a chart.
		/// </summary>
		private void WriteSheetViews(OutputCache sheet)
		{
			NewBsonString.GetLines1("sheetViews");
			for (int i = 0; i < sheet.GenderRow.Length; i++)
			{
				Inclusive(sheet.CorAppDomain2 == TSheetType.Chart, sheet.GenderRow[i], i);
			}
			NewBsonString.ElemMatch();
		}
	}
}
