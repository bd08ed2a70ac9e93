/*
 * Writes conditional formatting rules as SpreadsheetML XML through fWriter, covering cell-value
 * comparisons, color scales, data bars and icon sets. Every rule writer takes an isExtension flag.
 * When it is false the base form is written, with formulas as plain formula text. When it is true
 * the x14 extension form is written, with formulas under xm:f and extra data bar and icon set
 * attributes. Formulas are rendered relative to the top cell of the rule's ranges. Each Test1747
 * call is closed by a later BothWays, so child writes must fall between the two in document order.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Xml.Schema;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal partial class TXlsxWriter
  {
		/// <summary>
		/// Writes the operator attribute, then up to two formulas. The second formula is gated
		/// separately by DoReplace, so a single-operand comparison such as LessThan can write one
		/// formula and Between can write two.
		/// </summary>
		private void WriteCellIsRule(TSheet sheet, TCondFmtRule format, TXlsCellRange[] ranges, bool isExtension)
		{
			fWriter.LoadBindings("operator", GetOperatorName(format.ConditionType));
			WriteFirstFormula(sheet, format, ranges, isExtension);
			WriteSecondFormula(sheet, format, ranges, isExtension);
		}
		/// <summary>
		/// Maps a comparison kind to its SpreadsheetML operator name; for example, GreaterOrEqual
		/// becomes "greaterThanOrEqual".
		/// </summary>
		private string GetOperatorName(TConditionType conditionType) => conditionType switch
      {
        TConditionType.LessThan => "lessThan",
        TConditionType.LessOrEqual => "lessThanOrEqual",
        TConditionType.Equal => "equal",
        TConditionType.NotEqual => "notEqual",
        TConditionType.GreaterOrEqual => "greaterThanOrEqual",
        TConditionType.GreaterThan => "greaterThan",
        TConditionType.Between => "between",
        TConditionType.NotBetween => "notBetween",
        _ => "",
      };
		private void WriteColorScale(TSheet sheet, TCondFmtRule format, TXlsCellRange[] ranges, bool isExtension)
		{
			// A rule with no color scale definition writes nothing at all, not even its formula.
			if (format.ColorScale == null)
			{
				return;
			}
			TColorScaleDef colorScale = format.ColorScale;
			WriteFirstFormula(sheet, format, ranges, isExtension);
			fWriter.Test1747("colorScale");
			// The threshold list is written before the colors, keeping cfvo elements ahead of
			// color elements inside colorScale.
			WriteCfvoList(colorScale.Hashcode.SelectForLock, isExtension, sheet.FindContact);
			WriteColorScaleColors(colorScale.Hashcode.FtrCtr);
			fWriter.BothWays();
		}
		/// <summary>
		/// Writes one color element per entry, in list order, so the Nth color pairs with the Nth
		/// cfvo written just before it.
		/// </summary>
		private void WriteColorScaleColors(TConditionalFormatColorList colors)
		{
			for (int i = 0; i < colors.Count; i = checked(i + 1))
			{
				fWriter.Test1747("color");
				TXlsxColorElement.PrependNode(fXls, fWriter, colors[i], fConvertIndexedColorsToRgb);
				fWriter.BothWays();
			}
		}
		/// <summary>
		/// Writes a data bar rule in either form. In the base form it also appends an extLst/ext
		/// block whose x14:id holds KeyFinder. The extension form writes that same KeyFinder as its
		/// id, which lets the two parts be matched.
		/// </summary>
		private void WriteDataBarRule(TSheet sheet, TCondFmtRule format, TXlsCellRange[] ranges, bool isExtension)
		{
			// The key is regenerated unless this is the extension pass and ReadNewLines(false) is
			// true. In that case the stored KeyFinder is reused, so the extension id can equal the
			// x14:id written by the base pass.
			if (!isExtension || !format.ReadNewLines(false))
			{
				format.KeyFinder = Guid.NewGuid().ToString("B", CultureInfo.InvariantCulture);
			}
			TDataBarDef dataBar = format.DataBar;
			if (isExtension)
			{
				fWriter.LoadBindings("id", format.KeyFinder);
				WriteActivePresent(format);
			}
			WriteFirstFormula(sheet, format, ranges, isExtension);
			WriteDataBar(!format.ReadNewLines(false), dataBar, isExtension, sheet.FindContact);
			// The two BothWays calls below close the ext and extLst elements opened here.
			if (!isExtension)
			{
				fWriter.Test1747("extLst");
				fWriter.FindNextTool("ext", false);
				fWriter.CreateProperty("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
				fWriter.LoadBindings("uri", "{B025F937-C7B1-47D3-B67F-A62EFF666E3E}");
				fWriter.SetSave("id", format.KeyFinder, writeAttribute: false, "x14", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
				fWriter.BothWays();
				fWriter.BothWays();
			}
		}
		/// <summary>
		/// Writes the dataBar element. writeFillColor only matters in the extension form, where it
		/// controls whether fillColor is written.
		/// </summary>
		private void WriteDataBar(bool writeFillColor, TDataBarDef dataBar, bool isExtension, ISharedFormulaSource formulaContext)
		{
			fWriter.Test1747("dataBar");
			// In the base form the length attributes are skipped when Undispatched is 0 and
			// DateFormats is 100. For example, values of 0 and 100 write neither attribute, while
			// 5 and 100 write both.
			if (isExtension || dataBar.Undispatched != 0 || dataBar.DateFormats != 100)
			{
				fWriter.FormatList("minLength", dataBar.Undispatched, 10);
				fWriter.FormatList("maxLength", dataBar.DateFormats, 90);
			}
			fWriter.RemoveByName("showValue", dataBar.ContactsCreate, removeIfFalse: true);
			// Border, gradient, direction, negative-color and axis attributes exist only in the
			// extension form. Direction is omitted for Context, and axisPosition is omitted for
			// Automatic.
			if (isExtension)
			{
				fWriter.RemoveByName("border", dataBar.StdCall, removeIfFalse: false);
				fWriter.RemoveByName("gradient", dataBar.TestContainer, removeIfFalse: true);
				if (dataBar.Character != TDataBarDirection.Context)
				{
					fWriter.LoadBindings("direction", GetDataBarDirectionName(dataBar.Character));
				}
				fWriter.RemoveByName("negativeBarColorSameAsPositive", dataBar.WriteDouble, removeIfFalse: false);
				fWriter.RemoveByName("negativeBarBorderColorSameAsPositive", dataBar.ToTest, removeIfFalse: true);
				if (dataBar.DraggingState != TDataBarAxisPosition.Automatic)
				{
					fWriter.LoadBindings("axisPosition", GetAxisPositionName(dataBar.DraggingState));
				}
			}
			// The cfvo thresholds go after the attributes and before the color children.
			WriteCfvoList(dataBar.IsReadMode, isExtension, formulaContext);
			if (isExtension)
			{
				WriteDataBarExtColors(writeFillColor, dataBar);
			}
			else
			{
				WriteDataBarColor(dataBar);
			}
			fWriter.BothWays();
		}
		/// <summary>
		/// Writes one cfvo element per threshold, up to the list's
		/// e85129d334d7644e19000569e5be219d5 count.
		/// </summary>
		private void WriteCfvoList(TCfvoList cfvos, bool isExtension, ISharedFormulaSource formulaContext)
		{
			for (int i = 0; i < cfvos.e85129d334d7644e19000569e5be219d5; i = checked(i + 1))
			{
				fWriter.Test1747("cfvo");
				TCfvo cfvo = cfvos[i];
				// The same threshold type can get a different name in each form; for example,
				// AutoMax becomes "max" in the base form and "autoMax" in the extension form.
				fWriter.LoadBindings("type", GetCfvoTypeName(cfvo.Isrestrict, isExtension));
				// In the base form the value goes out under "val". In the extension form it is
				// written after gte, under "f" in the xm namespace. Min, Max, AutoMin and AutoMax
				// carry no value in either form.
				if (!isExtension && CfvoHasValue(cfvo.Isrestrict))
				{
					fWriter.LoadBindings("val", cfvo.HasAssignment(formulaContext, s: true));
				}
				fWriter.RemoveByName("gte", cfvo.UriNoScheme, removeIfFalse: true);
				if (isExtension && CfvoHasValue(cfvo.Isrestrict))
				{
					fWriter.SetSave("f", cfvo.HasAssignment(formulaContext, s: true), writeAttribute: true, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
				}
				fWriter.BothWays();
			}
		}
		/// <summary>
		/// Returns false only for the four threshold types that the data range decides by itself.
		/// For example, Num and Percentile return true, while AutoMin returns false.
		/// </summary>
		private bool CfvoHasValue(TCfvoType cfvoType)
		{
			if (cfvoType == TCfvoType.Max || cfvoType == TCfvoType.Min || cfvoType == TCfvoType.AutoMin || cfvoType == TCfvoType.AutoMax)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Unknown threshold types fall through to InvalidName, which raises ErrExcelInvalid.
		/// </summary>
		private string GetCfvoTypeName(TCfvoType cfvoType, bool isExtension)
		{
			return cfvoType switch
			{
				TCfvoType.Num => "num", 
				TCfvoType.Percent => "percent", 
				TCfvoType.Max => "max", 
				TCfvoType.Min => "min", 
				TCfvoType.Formula => "formula", 
				TCfvoType.Percentile => "percentile", 
				TCfvoType.AutoMin => isExtension ? "autoMin" : "min", 
				TCfvoType.AutoMax => isExtension ? "autoMax" : "max",
				_ => InvalidName(),
			};
		}
		/// <summary>
		/// Calls XlsMessages.ThrowException with ErrExcelInvalid. The trailing return gives the
		/// method a string result on every path, so it can be used inside switch expressions.
		/// </summary>
		private static string InvalidName()
		{
			XlsMessages.ThrowException(XlsErr.ErrExcelInvalid, Array.Empty<object>());
			return "";
		}
		/// <summary>
		/// The base data bar form carries only the fill color.
		/// </summary>
		private void WriteDataBarColor(TDataBarDef dataBar)
		{
			fWriter.Test1747("color");
			TXlsxColorElement.PrependNode(fXls, fWriter, dataBar.MessageNumber.FillColor, fConvertIndexedColorsToRgb);
			fWriter.BothWays();
		}
		/// <summary>
		/// Each color child is written only when its matching flag needs it. fillColor depends on
		/// writeFillColor, borderColor on StdCall, and negativeFillColor on WriteDouble being
		/// false.
		/// </summary>
		private void WriteDataBarExtColors(bool writeFillColor, TDataBarDef dataBar)
		{
			if (writeFillColor)
			{
				fWriter.Test1747("fillColor");
				TXlsxColorElement.PrependNode(fXls, fWriter, dataBar.MessageNumber.FillColor, fConvertIndexedColorsToRgb);
				fWriter.BothWays();
			}
			if (dataBar.StdCall)
			{
				fWriter.Test1747("borderColor");
				TXlsxColorElement.PrependNode(fXls, fWriter, dataBar.MessageNumber.BorderColor, fConvertIndexedColorsToRgb);
				fWriter.BothWays();
			}
			if (!dataBar.WriteDouble)
			{
				fWriter.Test1747("negativeFillColor");
				TXlsxColorElement.PrependNode(fXls, fWriter, dataBar.MessageNumber.NegativeFillColor, fConvertIndexedColorsToRgb);
				fWriter.BothWays();
			}
			// A separate negative border color is written only when borders are on (StdCall) and
			// ToTest is false. With borders off, neither border color is written.
			if (!dataBar.ToTest && dataBar.StdCall)
			{
				fWriter.Test1747("negativeBorderColor");
				TXlsxColorElement.PrependNode(fXls, fWriter, dataBar.MessageNumber.NegativeBorderColor, fConvertIndexedColorsToRgb);
				fWriter.BothWays();
			}
			// An axis color is written for Automatic and Middle, but not for None.
			if (dataBar.DraggingState != TDataBarAxisPosition.None)
			{
				fWriter.Test1747("axisColor");
				TXlsxColorElement.PrependNode(fXls, fWriter, dataBar.MessageNumber.AxisColor, fConvertIndexedColorsToRgb);
				fWriter.BothWays();
			}
		}
		/// <summary>
		/// Unlisted values fall back to "context", matching the Context case.
		/// </summary>
		private string GetDataBarDirectionName(TDataBarDirection direction) => direction switch
      {
        TDataBarDirection.Context => "context",
        TDataBarDirection.LeftToRight => "leftToRight",
        TDataBarDirection.RightToLeft => "rightToLeft",
        _ => "context",
      };
		/// <summary>
		/// Unlisted values fall back to "automatic".
		/// </summary>
		private string GetAxisPositionName(TDataBarAxisPosition axisPosition)
		{
			return axisPosition switch
			{
				TDataBarAxisPosition.Automatic => "automatic", 
				TDataBarAxisPosition.Middle => "middle", 
				TDataBarAxisPosition.None => "none", 
				_ => "automatic",
			};
		}
		/// <summary>
		/// Maps a rule kind to its type name; for example, TopN becomes "top10". Unlisted kinds
		/// raise ErrExcelInvalid through InvalidName.
		/// </summary>
		private string GetConditionalFormatKindName(TConditionalFormatKind kind)
		{
			return kind switch
			{
				TConditionalFormatKind.Expression => "expression", 
				TConditionalFormatKind.CellIs => "cellIs", 
				TConditionalFormatKind.ColorScale => "colorScale", 
				TConditionalFormatKind.DataBar => "dataBar", 
				TConditionalFormatKind.IconSet => "iconSet", 
				TConditionalFormatKind.TopN => "top10", 
				TConditionalFormatKind.UniqueValues => "uniqueValues", 
				TConditionalFormatKind.DuplicateValues => "duplicateValues", 
				TConditionalFormatKind.ContainsText => "containsText", 
				TConditionalFormatKind.NotContainsText => "notContainsText", 
				TConditionalFormatKind.BeginsWith => "beginsWith", 
				TConditionalFormatKind.EndsWith => "endsWith", 
				TConditionalFormatKind.ContainsBlanks => "containsBlanks", 
				TConditionalFormatKind.NotContainsBlanks => "notContainsBlanks", 
				TConditionalFormatKind.ContainsErrors => "containsErrors", 
				TConditionalFormatKind.NotContainsErrors => "notContainsErrors", 
				TConditionalFormatKind.TimePeriod => "timePeriod", 
				TConditionalFormatKind.AboveAverage => "aboveAverage", 
				_ => InvalidName(),
			};
		}
		/// <summary>
		/// In the extension form, activePresent is written ahead of the formula. Both are gated by
		/// the same CompareAndSet check.
		/// </summary>
		private void WriteIconSetRule(TSheet sheet, TCondFmtRule format, TXlsCellRange[] ranges, bool isExtension)
		{
			TIconSetDef iconSet = format.IconSet;
			if (isExtension)
			{
				WriteActivePresent(format);
			}
			WriteFirstFormula(sheet, format, ranges, isExtension);
			WriteIconSet(format.Priority, iconSet, isExtension, sheet.FindContact);
		}
		private string NewGuidString()
		{
			return Guid.NewGuid().ToString("B", CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// The index argument is not read here.
		/// </summary>
		private void WriteIconSet(int index, TIconSetDef iconSet, bool isExtension, ISharedFormulaSource formulaContext)
		{
			fWriter.Test1747("iconSet");
			// The iconSet attribute is left out for Set3TrafficLights1, which is also what
			// GetIconSetName returns for unlisted values.
			if (iconSet.LocalMachine != TCondFmtIconSet.Set3TrafficLights1)
			{
				fWriter.LoadBindings("iconSet", GetIconSetName(iconSet.LocalMachine));
			}
			fWriter.RemoveByName("showValue", iconSet.TheCookieValue, removeIfFalse: true);
			fWriter.RemoveByName("reverse", iconSet.NotHandled, removeIfFalse: false);
			if (isExtension)
			{
				fWriter.RemoveByName("custom", iconSet.y3b9634ed2b334b5cac5efcc3fba456de, removeIfFalse: false);
			}
			WriteCfvoList(iconSet.CharSetMask, isExtension, formulaContext);
			// Custom icons are written only in the extension form and only when the custom flag
			// written just above is set. This keeps the attribute and its cfIcon children
			// consistent.
			if (isExtension && iconSet.y3b9634ed2b334b5cac5efcc3fba456de)
			{
				WriteCustomIcons(iconSet.Uninitialized);
			}
			fWriter.BothWays();
		}
		/// <summary>
		/// A null array writes nothing. Otherwise each entry becomes one cfIcon element carrying
		/// its icon set name and icon number, in array order.
		/// </summary>
		private void WriteCustomIcons(TConditionalFormatCustomIconDef[] customIcons)
		{
			if (customIcons == null)
			{
				return;
			}
			for (int i = 0; i < customIcons.Length; i = checked(i + 1))
			{
				fWriter.Test1747("cfIcon");
				fWriter.LoadBindings("iconSet", GetIconSetName(customIcons[i].IconSet));
				fWriter.WhatIWantToDo("iconId", customIcons[i].IconNumber);
				fWriter.BothWays();
			}
		}
		/// <summary>
		/// Maps an icon set to its SpreadsheetML name; for example, Set4Rating becomes "4Rating".
		/// Unlisted values map to "3TrafficLights1".
		/// </summary>
		private string GetIconSetName(TCondFmtIconSet iconSet) => iconSet switch
      {
        TCondFmtIconSet.None => "NoIcons",
        TCondFmtIconSet.Set3Arrows => "3Arrows",
        TCondFmtIconSet.Set3ArrowsGray => "3ArrowsGray",
        TCondFmtIconSet.Set3Flags => "3Flags",
        TCondFmtIconSet.Set3TrafficLights1 => "3TrafficLights1",
        TCondFmtIconSet.Set3TrafficLights2 => "3TrafficLights2",
        TCondFmtIconSet.Set3Signs => "3Signs",
        TCondFmtIconSet.Set3Symbols => "3Symbols",
        TCondFmtIconSet.Set3Symbols2 => "3Symbols2",
        TCondFmtIconSet.Set4Arrows => "4Arrows",
        TCondFmtIconSet.Set4ArrowsGray => "4ArrowsGray",
        TCondFmtIconSet.Set4RedToBlack => "4RedToBlack",
        TCondFmtIconSet.Set4Rating => "4Rating",
        TCondFmtIconSet.Set4TrafficLights => "4TrafficLights",
        TCondFmtIconSet.Set5Arrows => "5Arrows",
        TCondFmtIconSet.Set5ArrowsGray => "5ArrowsGray",
        TCondFmtIconSet.Set5Rating => "5Rating",
        TCondFmtIconSet.Set5Quarters => "5Quarters",
        TCondFmtIconSet.Set3Triangles => "3Triangles",
        TCondFmtIconSet.Set3Stars => "3Stars",
        TCondFmtIconSet.Set5Boxes => "5Boxes",
        _ => "3TrafficLights1",
      };
		/// <summary>
		/// Writes an empty activePresent element whenever CompareAndSet returns false, which is the
		/// same condition under which WriteFirstFormulaAt writes a formula.
		/// </summary>
		private void WriteActivePresent(TCondFmtRule format)
		{
			if (!format.CompareAndSet())
			{
				fWriter.ClassStart("activePresent", omitClose: true);
			}
		}
		/// <summary>
		/// Uses the address GetTopCell returns for the ranges as the base that relative references
		/// are rendered against.
		/// </summary>
		private void WriteFirstFormula(TSheet sheet, TCondFmtRule format, TXlsCellRange[] ranges, bool isExtension)
		{
			TCellAddress address = GetTopCell(ranges, false);
			WriteFirstFormulaAt(sheet, format, address.Row, address.Col, isExtension);
		}
		private void WriteFirstFormulaAt(TSheet sheet, TCondFmtRule format, int row, int col, bool isExtension)
		{
			// When CompareAndSet returns true, no formula is written in either form.
			if (!format.CompareAndSet())
			{
				if (isExtension)
				{
					// The extension form puts the formula under "f" in the xm namespace, while the
					// base form writes it under "formula".
					fWriter.SetSave("f", format.TestToBson(sheet.FindContact, row, col, relative: true), writeAttribute: true, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
				}
				else
				{
					fWriter.GenResult("formula", format.TestToBson(sheet.FindContact, row, col, relative: true), writeAttribute: true);
				}
			}
		}
		/// <summary>
		/// Uses the same top-cell base as the first formula, so both operands of a Between rule are
		/// rendered relative to the same cell.
		/// </summary>
		private void WriteSecondFormula(TSheet sheet, TCondFmtRule format, TXlsCellRange[] ranges, bool isExtension)
		{
			TCellAddress address = GetTopCell(ranges, false);
			WriteSecondFormulaAt(sheet, format, address.Row, address.Col, isExtension);
		}
		private void WriteSecondFormulaAt(TSheet sheet, TCondFmtRule format, int row, int col, bool isExtension)
		{
			// DoReplace gates the second formula independently of the first. A rule can therefore
			// write only its first operand.
			if (!format.DoReplace())
			{
				if (isExtension)
				{
					fWriter.SetSave("f", format.FromObjectRaw(sheet.FindContact, row, col, relative: true), writeAttribute: true, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
				}
				else
				{
					fWriter.GenResult("formula", format.FromObjectRaw(sheet.FindContact, row, col, relative: true), writeAttribute: true);
				}
			}
		}
	}
