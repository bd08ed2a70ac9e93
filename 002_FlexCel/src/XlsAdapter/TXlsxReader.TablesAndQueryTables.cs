/*
 * Reads a table part into a TTable: attributes first, then the autoFilter, column definitions with
 * their formulas, and style options, keeping unrecognised children as TKeptXmlElement entries in
 * an ExtensionList. Every element reader uses one pattern: an empty element is passed over with
 * CreateFrom; otherwise the token from PopToken is kept and children are read until UpdateTab
 * reports true for it. ForEach and UpgradeModes open each listed part by path and pass its "xml"
 * root to RemoveNodes or FindVariable. Those two collect VML shapetypes into a dictionary that
 * later shapes in the same part are read against.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Collections.Generic;
using System.Security;

namespace FlexCel.XlsAdapter;

internal partial class TXlsxReader : InstanceProxy
{
	/// <summary>
	/// Fills table from the current element. All attributes are read before any child, because the
	/// loop below moves the reader off this element. Defaults differ by field: header rows default
	/// to 1, totals rows to 0, totalsRowShown to true, and the dxf and connection ids to -1.
	/// </summary>
	private void GetEndPoint(TTable table, int sheet, Guid tableGuid)
	{
		table.InlineMethod = tableGuid;
		table.Id = reader.Remember("id", -1);
		table.Name = reader.GetAttribute("name");
		table.DisplayName = reader.GetAttribute("displayName");
		table.Comment = reader.GetAttribute("comment");
		// The ref range goes to OnFirstStart here, before tableColumns is reached, where
		// table.FirstRow and table.FirstCol become the base cell for column formulas.
		table.OnFirstStart(reader.VerifyErrorUri("ref", false));
		table.TableType = TraceData(reader.GetAttribute("tableType"));
		table.HeaderRowCount = reader.Remember("headerRowCount", 1);
		table.InsertRow = reader.CanHandleType("insertRow", false);
		table.InsertRowShift = reader.CanHandleType("insertRowShift", false);
		table.TotalsRowCount = reader.Remember("totalsRowCount", 0);
		table.TotalsRowShown = reader.CanHandleType("totalsRowShown", true);
		table.Published = reader.CanHandleType("published", false);
		table.HeaderRowDxfId = reader.Remember("headerRowDxfId", -1);
		table.DataDxfId = reader.Remember("dataDxfId", -1);
		table.TotalsRowDxfId = reader.Remember("totalsRowDxfId", -1);
		table.HeaderRowBorderDxfId = reader.Remember("headerRowBorderDxfId", -1);
		table.TableBorderDxfId = reader.Remember("tableBorderDxfId", -1);
		table.TotalsRowBorderDxfId = reader.Remember("totalsRowBorderDxfId", -1);
		table.HeaderRowCellStyle = reader.GetAttribute("headerRowCellStyle");
		table.DataCellStyle = reader.GetAttribute("dataCellStyle");
		table.TotalsRowCellStyle = reader.GetAttribute("totalsRowCellStyle");
		table.ConnectionId = reader.Remember("connectionId", -1);
		// A self-closing table element has no children, so the Guid and attributes above are all
		// it gets.
		if (reader.IsEmptyElement)
		{
			reader.CreateFrom();
			return;
		}
		string empty = reader.PopToken();
		if (!reader.CreateFrom())
		{
			return;
		}
		while (!reader.UpdateTab(empty))
		{
			switch (reader.OpenIdSelector())
			{
			case "autoFilter":
				CreateBindings(ref table.AutoFilter);
				break;
			case "sortState":
				DecrementTest(ref table.SortState);
				break;
			case "tableColumns":
				// Columns get the sheet and the table's first row and column so their formulas can
				// be parsed relative to that cell.
				SetLogFactory(table, sheet, table.FirstRow, table.FirstCol);
				break;
			case "tableStyleInfo":
				PutBlobRequest(table);
				break;
			// extLst has no handler of its own; like any unknown child it is kept whole in
			// table.ExtensionList.
			case "extLst":
			default:
			{
				TKeptXmlElement element = new TKeptXmlElement(reader);
				TKeptXmlElementList.ForProperty(ref table.ExtensionList, element);
				break;
			}
			}
		}
	}

	/// <summary>
	/// Builds a MessageOpcode only when a "ref" range is present; otherwise the element is passed
	/// over and autoFilter keeps whatever it held.
	/// </summary>
	private void CreateBindings(ref MessageOpcode autoFilter)
	{
		TXlsCellRange txlsCellRange = reader.VerifyErrorUri("ref", false);
		if (txlsCellRange == null)
		{
			reader.CreateFrom();
			return;
		}
		autoFilter = new MessageOpcode();
		autoFilter.Range = txlsCellRange;
		if (reader.IsEmptyElement)
		{
			reader.CreateFrom();
			return;
		}
		string empty = reader.PopToken();
		if (!reader.CreateFrom())
		{
			return;
		}
		while (!reader.UpdateTab(empty))
		{
			string text = reader.OpenIdSelector();
			// Children are dispatched by name: filterColumn to GivenCommands, sortState to
			// DecrementTest, anything else into the filter's ExtensionList.
			if (!(text == "filterColumn"))
			{
				if (!(text == "sortState"))
				{
					TKeptXmlElement sybevoEncoder = new TKeptXmlElement(reader);
					TKeptXmlElementList.ForProperty(ref autoFilter.ExtensionList, sybevoEncoder);
				}
				else
				{
					DecrementTest(ref autoFilter.SortState);
				}
			}
			else
			{
				GivenCommands(autoFilter.FilterColumns);
			}
		}
	}

	private void GivenCommands(List<CSharpUtil> filterColumns)
	{
		reader.XmlAndJson();
	}

	private void DecrementTest(ref Action3 sortState)
	{
		reader.XmlAndJson();
	}

	/// <summary>
	/// Reads the tableColumns children in order, appending one TTableColumn per tableColumn element
	/// through UploadStreams; other children are consumed with XmlAndJson and not kept.
	/// </summary>
	private void SetLogFactory(TTable table, int sheet, int row, int col)
	{
		if (reader.IsEmptyElement)
		{
			reader.CreateFrom();
			return;
		}
		string empty = reader.PopToken();
		if (!reader.CreateFrom())
		{
			return;
		}
		while (!reader.UpdateTab(empty))
		{
			if (reader.OpenIdSelector() == "tableColumn")
			{
				table.UploadStreams(WriteRawValue(sheet, row, col));
			}
			else
			{
				reader.XmlAndJson();
			}
		}
	}

	private TTableColumn WriteRawValue(int sheet, int row, int col)
	{
		TTableColumn column = new TTableColumn();
		MapCreator(column, sheet, row, col);
		return column;
	}

	/// <summary>
	/// Reads one column's attributes, then its formula and XML mapping children. The -1 default on
	/// the dxf ids and queryTableFieldId is used when those attributes are absent, and id falls
	/// back to 0.
	/// </summary>
	private void MapCreator(TTableColumn column, int sheet, int row, int col)
	{
		column.Id = reader.Remember("id", 0);
		column.UniqueName = reader.GetAttribute("uniqueName");
		column.Name = reader.GetAttribute("name");
		column.TotalsRowFunction = IsPredicate(reader.GetAttribute("totalsRowFunction"));
		column.TotalsRowLabel = reader.GetAttribute("totalsRowLabel");
		column.QueryTableFieldId = reader.Remember("queryTableFieldId", -1);
		column.HeaderRowDxfId = reader.Remember("headerRowDxfId", -1);
		column.DataDxfId = reader.Remember("dataDxfId", -1);
		column.TotalsRowDxfId = reader.Remember("totalsRowDxfId", -1);
		column.HeaderRowCellStyle = reader.GetAttribute("headerRowCellStyle");
		column.DataCellStyle = reader.GetAttribute("dataCellStyle");
		column.TotalsRowCellStyle = reader.GetAttribute("totalsRowCellStyle");
		if (reader.IsEmptyElement)
		{
			reader.CreateFrom();
			return;
		}
		string empty = reader.PopToken();
		if (!reader.CreateFrom())
		{
			return;
		}
		while (!reader.UpdateTab(empty))
		{
			switch (reader.OpenIdSelector())
			{
			case "calculatedColumnFormula":
				column.CalculatedColumnFormula = MoveViewRight(sheet, row, col);
				break;
			case "totalsRowFormula":
				column.TotalsRowFormula = MoveViewRight(sheet, row, col);
				break;
			case "xmlColumnPr":
				column.XmlColumnPr = GetTest();
				break;
			default:
			{
				TKeptXmlElement sybevoEncoder = new TKeptXmlElement(reader);
				TKeptXmlElementList.ForProperty(ref column.ExtensionList, sybevoEncoder);
				break;
			}
			}
		}
	}

	/// <summary>
	/// Parses a column formula against the table's sheet with the given row and column as base
	/// cell. The "array" flag is read before the element text is taken. Empty or missing text gives
	/// null, so the column keeps no formula. For a table whose first cell is row 5, column 2, the
	/// call is SetBaseCell(5, 2).
	/// </summary>
	private NanoContainer MoveViewRight(int sheet, int row, int col)
	{
		bool flag = reader.CanHandleType("array", false);
		string text = reader.ListFiles();
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		FlexCel.Core.TFormulaParser triggerWrapper = new FlexCel.Core.TFormulaParser(xls, true, sheet, true, text, TParseErrorMode.RaiseUnlessRecovering);
		triggerWrapper.CastValid(context);
		triggerWrapper.SetBaseCell(row, col);
		triggerWrapper.Parse();
		// The parsed tokens and the array flag travel together in a NanoContainer.
		return new NanoContainer(triggerWrapper.GetParsedTokens(), flag);
	}

	private ArraySeq GetTest()
	{
		ArraySeq arraySeq = new ArraySeq();
		RandomShuffle(arraySeq);
		return arraySeq;
	}

	/// <summary>
	/// Copies the mapping attributes; every child element goes into ExtensionList unchanged, since
	/// none is interpreted here.
	/// </summary>
	private void RandomShuffle(ArraySeq xmlColumn)
	{
		xmlColumn.MapId = reader.Remember("mapId", 0);
		xmlColumn.XPath = reader.GetAttribute("xpath");
		xmlColumn.Denormalized = reader.CanHandleType("denormalized", false);
		xmlColumn.XmlDataType = reader.GetAttribute("xmlDataType");
		if (reader.IsEmptyElement)
		{
			reader.CreateFrom();
			return;
		}
		string empty = reader.PopToken();
		if (!reader.CreateFrom())
		{
			return;
		}
		while (!reader.UpdateTab(empty))
		{
			TKeptXmlElement sybevoEncoder = new TKeptXmlElement(reader);
			TKeptXmlElementList.ForProperty(ref xmlColumn.ExtensionList, sybevoEncoder);
		}
	}

	/// <summary>
	/// Maps the totalsRowFunction text to the enum. Any value not listed, including null when the
	/// attribute is missing, gives None, the same as "none".
	/// </summary>
	private TTableTotalsFunction IsPredicate(string value)
	{
		switch (value)
		{
		case "none":
			return TTableTotalsFunction.None;
		case "sum":
			return TTableTotalsFunction.Sum;
		case "min":
			return TTableTotalsFunction.Min;
		case "max":
			return TTableTotalsFunction.Max;
		case "average":
			return TTableTotalsFunction.Average;
		case "count":
			return TTableTotalsFunction.Count;
		case "countNums":
			return TTableTotalsFunction.CountNums;
		case "stdDev":
			return TTableTotalsFunction.StdDev;
		case "var":
			return TTableTotalsFunction.Var;
		case "custom":
			return TTableTotalsFunction.Custom;
		}
		return TTableTotalsFunction.None;
	}

	/// <summary>
	/// Only attributes are read; ClearSelection is called afterwards, so no child of tableStyleInfo
	/// is read here.
	/// </summary>
	private void PutBlobRequest(TTable table)
	{
		table.StyleInfo = new TTableStyleOptions();
		table.StyleInfo.Name = reader.GetAttribute("name");
		table.StyleInfo.ShowFirstColumn = reader.CanHandleType("showFirstColumn", false);
		table.StyleInfo.ShowLastColumn = reader.CanHandleType("showLastColumn", false);
		table.StyleInfo.ShowRowStripes = reader.CanHandleType("showRowStripes", false);
		table.StyleInfo.ShowColumnStripes = reader.CanHandleType("showColumnStripes", false);
		reader.ClearSelection();
	}

	/// <summary>
	/// "xml" and "queryTable" map to their own kinds; any other value, including null, gives
	/// Worksheet.
	/// </summary>
	private ToDoUtterances TraceData(string value)
	{
		switch (value)
		{
		case "xml":
			return ToDoUtterances.Xml;
		case "queryTable":
			return ToDoUtterances.QueryTable;
		}
		return ToDoUtterances.Worksheet;
	}

	private void AtomHat5(TSheet list)
	{
		reader.XmlAndJson();
	}

	/// <summary>
	/// For each part path, OneWayBind positions the reader at it, each "xml" root is handed to
	/// RemoveNodes, other top-level nodes are consumed, and DoAsPostAsync is called before the next
	/// path.
	/// </summary>
	private void ForEach(List<string> parts, int sheet, TSheet list, IndexInfo info, ChainsawTarget target)
	{
		if (parts.Count == 0)
		{
			return;
		}
		foreach (string text in parts)
		{
			reader.OneWayBind(text, "", true);
			while (reader.CreateFrom())
			{
				if (reader.OpenIdSelector() == "xml")
				{
					RemoveNodes(target, sheet, list, info);
				}
				else
				{
					reader.XmlAndJson();
				}
			}
			reader.DoAsPostAsync();
		}
	}

	/// <summary>
	/// Same loop as ForEach, but each "xml" root goes to FindVariable for a TDrawing.
	/// </summary>
	private void UpgradeModes(TDrawing target, List<string> parts)
	{
		if (parts.Count == 0)
		{
			return;
		}
		foreach (string text in parts)
		{
			reader.OneWayBind(text, "", true);
			while (reader.CreateFrom())
			{
				if (reader.OpenIdSelector() == "xml")
				{
					FindVariable(target);
				}
				else
				{
					reader.XmlAndJson();
				}
			}
			reader.DoAsPostAsync();
		}
	}

	/// <summary>
	/// The shapetype dictionary is local to one "xml" element and filled in document order, so a
	/// shape is read against only the shapetypes that appear before it.
	/// </summary>
	private void RemoveNodes(ChainsawTarget target, int sheet, TSheet list, IndexInfo info)
	{
		if (reader.IsEmptyElement)
		{
			reader.CreateFrom();
			return;
		}
		string empty = reader.PopToken();
		if (!reader.CreateFrom())
		{
			return;
		}
		Dictionary<int, FixedField> dictionary = new Dictionary<int, FixedField>();
		while (!reader.UpdateTab(empty))
		{
			string text = reader.OpenIdSelector();
			if (!(text == "urn:schemas-microsoft-com:vml:shapetype"))
			{
				if (!(text == "urn:schemas-microsoft-com:vml:shape"))
				{
					reader.XmlAndJson();
				}
				else
				{
					ReadTokenFrom(target, sheet, list, info, dictionary);
				}
			}
			else
			{
				TestMin(dictionary);
			}
		}
	}

	/// <summary>
	/// Records one VML shapetype keyed by its office "spt" number. A missing or non-integer spt
	/// makes the element be skipped without an entry. Both "stroked" and "filled" are passed to
	/// InitAsync with true as second argument, and are converted only when present.
	/// </summary>
	private void TestMin(Dictionary<int, FixedField> shapeTypes)
	{
		string text = reader.GetAttribute("spt", "urn:schemas-microsoft-com:office:office");
		if (string.IsNullOrEmpty(text))
		{
			reader.ClearSelection();
			return;
		}
		int num;
		if (!int.TryParse(text, out num))
		{
			reader.ClearSelection();
			return;
		}
		FixedField fixedField = FixedField.ConcatLines();
		string attribute = reader.GetAttribute("stroked");
		if (!string.IsNullOrEmpty(attribute))
		{
			fixedField.GridFile = InitAsync(attribute, true);
		}
		string attribute2 = reader.GetAttribute("filled");
		if (!string.IsNullOrEmpty(attribute2))
		{
			fixedField.UserTimeZone = InitAsync(attribute2, true);
		}
		if (reader.IsEmptyElement)
		{
			reader.CreateFrom();
			return;
		}
		string empty = reader.PopToken();
		if (!reader.CreateFrom())
		{
			return;
		}
		while (!reader.UpdateTab(empty))
		{
			// Only the office lock child is read; its value lands in fixedField.ThreadKey.
			if (reader.OpenIdSelector() == "urn:schemas-microsoft-com:office:office:lock")
			{
				GetReply(out fixedField.ThreadKey, false);
			}
			else
			{
				reader.XmlAndJson();
			}
		}
		// Indexer assignment, so a second shapetype with the same spt number replaces the first
		// one.
		shapeTypes[num] = fixedField;
	}

	/// <summary>
	/// Reads a VML "xml" root into the drawing, building its own shapetype dictionary that later
	/// shapes are read against through ToSnapshot.
	/// </summary>
	private void FindVariable(TDrawing target)
	{
		if (reader.IsEmptyElement)
		{
			reader.CreateFrom();
			return;
		}
		string empty = reader.PopToken();
		if (!reader.CreateFrom())
		{
			return;
		}
		Dictionary<int, FixedField> dictionary = new Dictionary<int, FixedField>();
		while (!reader.UpdateTab(empty))
		{
			string text = reader.OpenIdSelector();
			if (!(text == "urn:schemas-microsoft-com:vml:shapetype"))
			{
				if (!(text == "urn:schemas-microsoft-com:vml:shape"))
				{
					reader.XmlAndJson();
				}
				else
				{
					ToSnapshot(target, dictionary);
				}
			}
			else
			{
				TestMin(dictionary);
			}
		}
	}
}
