using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Collections.Generic;
using System.Security;

namespace FlexCel.XlsAdapter;

internal partial class TXlsxReader : InstanceProxy
{
	private void GetEndPoint(TTable table, int sheet, Guid tableGuid)
	{
		// The GUID is set before any attribute is read, so even a table whose element ends early
		// carries it.
		table.InlineMethod = tableGuid;
		table.Id = n65c08eeb356d4631af4f0639549f6a59.Remember("id", -1);
		table.Name = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("name");
		table.DisplayName = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("displayName");
		table.Comment = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("comment");
		// The table range is read from "ref". The second argument is false, the same value
		// CreateBindings passes when it treats a null result as a missing range.
		table.OnFirstStart(n65c08eeb356d4631af4f0639549f6a59.VerifyErrorUri("ref", false));
		table.TableType = TraceData(n65c08eeb356d4631af4f0639549f6a59.GetAttribute("tableType"));
		table.HeaderRowCount = n65c08eeb356d4631af4f0639549f6a59.Remember("headerRowCount", 1);
		table.InsertRow = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("insertRow", false);
		table.InsertRowShift = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("insertRowShift", false);
		table.TotalsRowCount = n65c08eeb356d4631af4f0639549f6a59.Remember("totalsRowCount", 0);
		table.TotalsRowShown = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("totalsRowShown", true);
		table.Published = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("published", false);
		table.HeaderRowDxfId = n65c08eeb356d4631af4f0639549f6a59.Remember("headerRowDxfId", -1);
		table.DataDxfId = n65c08eeb356d4631af4f0639549f6a59.Remember("dataDxfId", -1);
		table.TotalsRowDxfId = n65c08eeb356d4631af4f0639549f6a59.Remember("totalsRowDxfId", -1);
		table.HeaderRowBorderDxfId = n65c08eeb356d4631af4f0639549f6a59.Remember("headerRowBorderDxfId", -1);
		table.TableBorderDxfId = n65c08eeb356d4631af4f0639549f6a59.Remember("tableBorderDxfId", -1);
		table.TotalsRowBorderDxfId = n65c08eeb356d4631af4f0639549f6a59.Remember("totalsRowBorderDxfId", -1);
		table.HeaderRowCellStyle = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("headerRowCellStyle");
		table.DataCellStyle = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("dataCellStyle");
		table.TotalsRowCellStyle = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("totalsRowCellStyle");
		table.ConnectionId = n65c08eeb356d4631af4f0639549f6a59.Remember("connectionId", -1);
		// An empty element has no children. CreateFrom moves past it, and the loop below must not
		// run, because no end tag will ever match.
		if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
		{
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
			return;
		}
		// The current element name is kept so that UpdateTab can stop at this element's own end
		// tag and not at the end tag of a nested child.
		string empty = n65c08eeb356d4631af4f0639549f6a59.PopToken();
		// If no further node can be read, the input ended inside the element. Returning keeps
		// whatever attributes were already set.
		if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
		{
			return;
		}
		while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(empty))
		{
			switch (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector())
			{
			case "autoFilter":
				CreateBindings(ref table.AutoFilter);
				break;
			case "sortState":
				DecrementTest(ref table.SortState);
				break;
			case "tableColumns":
				// Columns receive the table's XmlAttribute and MinValue as row and column.
				// Calculated and totals formulas in the columns are parsed relative to that cell.
				SetLogFactory(table, sheet, table.FirstRow, table.FirstCol);
				break;
			case "tableStyleInfo":
				PutBlobRequest(table);
				break;
			// extLst and every unknown child both go to the extension list, so content this reader
			// does not interpret is kept.
			case "extLst":
			default:
			{
				TKeptXmlElement element = new TKeptXmlElement(n65c08eeb356d4631af4f0639549f6a59);
				TKeptXmlElementList.ForProperty(ref table.ExtensionList, element);
				break;
			}
			}
		}
	}

	private void CreateBindings(ref MessageOpcode autoFilter)
	{
		TXlsCellRange txlsCellRange = n65c08eeb356d4631af4f0639549f6a59.VerifyErrorUri("ref", false);
		// An autoFilter without a usable "ref" is skipped as a whole. The caller's autoFilter
		// reference is then left as it was and no empty filter is created.
		if (txlsCellRange == null)
		{
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
			return;
		}
		autoFilter = new MessageOpcode();
		autoFilter.Range = txlsCellRange;
		if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
		{
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
			return;
		}
		string empty = n65c08eeb356d4631af4f0639549f6a59.PopToken();
		if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
		{
			return;
		}
		while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(empty))
		{
			string text = n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector();
			if (!(text == "filterColumn"))
			{
				if (!(text == "sortState"))
				{
					TKeptXmlElement sybevoEncoder = new TKeptXmlElement(n65c08eeb356d4631af4f0639549f6a59);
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
		n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
	}

	private void DecrementTest(ref Action3 sortState)
	{
		n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
	}

	private void SetLogFactory(TTable table, int sheet, int row, int col)
	{
		if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
		{
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
			return;
		}
		string empty = n65c08eeb356d4631af4f0639549f6a59.PopToken();
		if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
		{
			return;
		}
		while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(empty))
		{
			if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "tableColumn")
			{
				table.UploadStreams(WriteRawValue(sheet, row, col));
			}
			else
			{
				n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}
	}

	private TTableColumn WriteRawValue(int sheet, int row, int col)
	{
		TTableColumn column = new TTableColumn();
		MapCreator(column, sheet, row, col);
		return column;
	}

	private void MapCreator(TTableColumn column, int sheet, int row, int col)
	{
		column.Id = n65c08eeb356d4631af4f0639549f6a59.Remember("id", 0);
		column.UniqueName = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("uniqueName");
		column.Name = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("name");
		// A missing or unrecognised totalsRowFunction becomes None, just like an explicit "none".
		column.TotalsRowFunction = IsPredicate(n65c08eeb356d4631af4f0639549f6a59.GetAttribute("totalsRowFunction"));
		column.TotalsRowLabel = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("totalsRowLabel");
		column.QueryTableFieldId = n65c08eeb356d4631af4f0639549f6a59.Remember("queryTableFieldId", -1);
		column.HeaderRowDxfId = n65c08eeb356d4631af4f0639549f6a59.Remember("headerRowDxfId", -1);
		column.DataDxfId = n65c08eeb356d4631af4f0639549f6a59.Remember("dataDxfId", -1);
		column.TotalsRowDxfId = n65c08eeb356d4631af4f0639549f6a59.Remember("totalsRowDxfId", -1);
		column.HeaderRowCellStyle = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("headerRowCellStyle");
		column.DataCellStyle = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("dataCellStyle");
		column.TotalsRowCellStyle = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("totalsRowCellStyle");
		if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
		{
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
			return;
		}
		string empty = n65c08eeb356d4631af4f0639549f6a59.PopToken();
		if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
		{
			return;
		}
		while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(empty))
		{
			switch (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector())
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
				TKeptXmlElement sybevoEncoder = new TKeptXmlElement(n65c08eeb356d4631af4f0639549f6a59);
				TKeptXmlElementList.ForProperty(ref column.ExtensionList, sybevoEncoder);
				break;
			}
			}
		}
	}

	/// <summary>
	/// Builds a formula from the current element's text. The row and column anchor its relative
	/// references, and the "array" flag is kept with the result.
	/// </summary>
	private NanoContainer MoveViewRight(int sheet, int row, int col)
	{
		// The "array" attribute is read before ListFiles reads the element's text content.
		bool flag = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("array", false);
		string text = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
		// An empty or missing formula text yields null, so the column ends up with no formula
		// rather than an empty one.
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		FlexCel.Core.TFormulaParser triggerWrapper = new FlexCel.Core.TFormulaParser(d192360fc20d2475180c7653269a50d43, true, sheet, true, text, TParseErrorMode.RaiseUnlessRecovering);
		triggerWrapper.CastValid(oaa290e8b4a7d427da9604f867e09bfff);
		// The formula is positioned at the given row and column before it is processed, so
		// relative references are resolved from that cell.
		triggerWrapper.SetBaseCell(row, col);
		triggerWrapper.Parse();
		return new NanoContainer(triggerWrapper.GetParsedTokens(), flag);
	}

	private ArraySeq GetTest()
	{
		ArraySeq arraySeq = new ArraySeq();
		RandomShuffle(arraySeq);
		return arraySeq;
	}

	private void RandomShuffle(ArraySeq xmlColumn)
	{
		xmlColumn.MapId = n65c08eeb356d4631af4f0639549f6a59.Remember("mapId", 0);
		xmlColumn.XPath = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("xpath");
		xmlColumn.Denormalized = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("denormalized", false);
		xmlColumn.XmlDataType = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("xmlDataType");
		if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
		{
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
			return;
		}
		string empty = n65c08eeb356d4631af4f0639549f6a59.PopToken();
		if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
		{
			return;
		}
		while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(empty))
		{
			TKeptXmlElement sybevoEncoder = new TKeptXmlElement(n65c08eeb356d4631af4f0639549f6a59);
			TKeptXmlElementList.ForProperty(ref xmlColumn.ExtensionList, sybevoEncoder);
		}
	}

	/// <summary>
	/// Maps the totalsRowFunction text to its enum value. Anything outside the listed names, null
	/// included, falls back to None.
	/// </summary>
	private ShadeFunction IsPredicate(string value)
	{
		switch (value)
		{
		case "none":
			return ShadeFunction.None;
		case "sum":
			return ShadeFunction.Sum;
		case "min":
			return ShadeFunction.Min;
		case "max":
			return ShadeFunction.Max;
		case "average":
			return ShadeFunction.Average;
		case "count":
			return ShadeFunction.Count;
		case "countNums":
			return ShadeFunction.CountNums;
		case "stdDev":
			return ShadeFunction.StdDev;
		case "var":
			return ShadeFunction.Var;
		case "custom":
			return ShadeFunction.Custom;
		}
		return ShadeFunction.None;
	}

	private void PutBlobRequest(TTable table)
	{
		// A fresh style-info object replaces any earlier one, so a repeated tableStyleInfo keeps
		// only the last.
		table.StyleInfo = new TTableStyleOptions();
		table.StyleInfo.Name = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("name");
		table.StyleInfo.ShowFirstColumn = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("showFirstColumn", false);
		table.StyleInfo.ShowLastColumn = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("showLastColumn", false);
		table.StyleInfo.ShowRowStripes = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("showRowStripes", false);
		table.StyleInfo.ShowColumnStripes = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("showColumnStripes", false);
		// tableStyleInfo is fully described by its attributes. ClearSelection moves past the
		// element and any content it has.
		n65c08eeb356d4631af4f0639549f6a59.ClearSelection();
	}

	private ToDoUtterances TraceData(string value)
	{
		switch (value)
		{
		case "xml":
			return ToDoUtterances.Xml;
		case "queryTable":
			return ToDoUtterances.QueryTable;
		}
		// A missing or unknown tableType means an ordinary worksheet table.
		return ToDoUtterances.Worksheet;
	}

	private void AtomHat5(TSheet list)
	{
		n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
	}

	/// <summary>
	/// Each drawing part is opened in turn and only top-level "xml" elements are processed. The
	/// part is closed with DoAsPostAsync before the next one is opened.
	/// </summary>
	private void ForEach(List<string> parts, int sheet, TSheet list, IndexInfo info, ChainsawTarget target)
	{
		// With no parts there is nothing to open.
		if (parts.Count == 0)
		{
			return;
		}
		foreach (string text in parts)
		{
			n65c08eeb356d4631af4f0639549f6a59.OneWayBind(text, "", true);
			while (n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
			{
				if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "xml")
				{
					RemoveNodes(target, sheet, list, info);
				}
				else
				{
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
				}
			}
			n65c08eeb356d4631af4f0639549f6a59.DoAsPostAsync();
		}
	}

	private void UpgradeModes(TDrawing target, List<string> parts)
	{
		if (parts.Count == 0)
		{
			return;
		}
		foreach (string text in parts)
		{
			n65c08eeb356d4631af4f0639549f6a59.OneWayBind(text, "", true);
			while (n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
			{
				if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "xml")
				{
					FindVariable(target);
				}
				else
				{
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
				}
			}
			n65c08eeb356d4631af4f0639549f6a59.DoAsPostAsync();
		}
	}

	private void RemoveNodes(ChainsawTarget target, int sheet, TSheet list, IndexInfo info)
	{
		if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
		{
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
			return;
		}
		string empty = n65c08eeb356d4631af4f0639549f6a59.PopToken();
		if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
		{
			return;
		}
		// Shape types are collected per "xml" element while reading. A shape can therefore only
		// find a shapetype that appears earlier in the same element.
		Dictionary<int, FixedField> dictionary = new Dictionary<int, FixedField>();
		while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(empty))
		{
			string text = n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector();
			// Element names are compared with their namespace URI prepended, so a shapetype or
			// shape element from another namespace goes to XmlAndJson instead.
			if (!(text == "urn:schemas-microsoft-com:vml:shapetype"))
			{
				if (!(text == "urn:schemas-microsoft-com:vml:shape"))
				{
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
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

	private void TestMin(Dictionary<int, FixedField> shapeTypes)
	{
		// "spt" is read from the office namespace. A shapetype without it, or with a non-integer
		// value, is skipped entirely and never stored.
		string text = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("spt", "urn:schemas-microsoft-com:office:office");
		if (string.IsNullOrEmpty(text))
		{
			n65c08eeb356d4631af4f0639549f6a59.ClearSelection();
			return;
		}
		int num;
		if (!int.TryParse(text, out num))
		{
			n65c08eeb356d4631af4f0639549f6a59.ClearSelection();
			return;
		}
		// The entry starts from the defaults returned by ConcatLines. "stroked" and "filled"
		// override those defaults only when they are present and non-empty.
		FixedField fixedField = FixedField.ConcatLines();
		string attribute = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("stroked");
		if (!string.IsNullOrEmpty(attribute))
		{
			fixedField.GridFile = InitAsync(attribute, true);
		}
		string attribute2 = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("filled");
		if (!string.IsNullOrEmpty(attribute2))
		{
			fixedField.UserTimeZone = InitAsync(attribute2, true);
		}
		if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
		{
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
			return;
		}
		string empty = n65c08eeb356d4631af4f0639549f6a59.PopToken();
		if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
		{
			return;
		}
		while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(empty))
		{
			// Only the office "lock" child is interpreted. Other children are passed to
			// XmlAndJson.
			if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "urn:schemas-microsoft-com:office:office:lock")
			{
				GetReply(out fixedField.ThreadKey, false);
			}
			else
			{
				n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}
		// The dictionary is keyed by the spt number, so a later shapetype with the same number
		// replaces the earlier one.
		shapeTypes[num] = fixedField;
	}

	private void FindVariable(TDrawing target)
	{
		if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
		{
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
			return;
		}
		string empty = n65c08eeb356d4631af4f0639549f6a59.PopToken();
		if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
		{
			return;
		}
		// This dictionary is created once per "xml" element, the same way as in RemoveNodes.
		// Shapes read by ToSnapshot only see shapetypes that came before them.
		Dictionary<int, FixedField> dictionary = new Dictionary<int, FixedField>();
		while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(empty))
		{
			string text = n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector();
			if (!(text == "urn:schemas-microsoft-com:vml:shapetype"))
			{
				if (!(text == "urn:schemas-microsoft-com:vml:shape"))
				{
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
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
