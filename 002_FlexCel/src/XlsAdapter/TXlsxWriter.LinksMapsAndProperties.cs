/*
 * Writes several parts of an xlsx package: external workbook references with their sheet and
 * defined names, DDE and OLE links, connections, XML maps, query tables, macro data, and the
 * custom, core and extended document properties. Each part-level method first calls ExistsAsync
 * with a part name and content type, then Keypad2 with a relationship type, and only after that
 * writes the part's body. Element writing follows one pattern throughout: every Test1747,
 * CachedValues, FindNextTool or Bootstrap call is closed by a matching BothWays, so adding or
 * removing an element means keeping those pairs balanced.
 */
using System;
using System.Globalization;
using System.Text;

namespace FlexCel.XlsAdapter
{
	internal partial class TXlsxWriter
	{
		private void WriteExternalBook(TSupBookRecord info)
		{
			fWriter.Test1747("externalBook");
			string text = info.LoadClass();
			string valueSafe;
			// A source equal to the #REF! error text is written unchanged and tied to the
			// xlPathMissing relationship type. Any other source is turned into a link target.
			if (text == FlexCel.Core.TFormulaMessages.ErrString(FlexCel.Core.TFlxFormulaErrorValue.ErrRef))
			{
				valueSafe = text;
				fWriter.GetSpanSafe(valueSafe, FlexCel.Core.Person.BlockIdPrefix, "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing");
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder();
				bool flag = text.StartsWith("\\\\", StringComparison.Ordinal) || (text.Length >= 2 && (text[1] == ':'));
				if (flag)
				{
					stringBuilder.Append("file:///");
				}
				foreach (char c in text)
				{
					switch (c)
					{
					case ' ':
					case '%':
					case '#':
					case '{':
					case '}':
					case '^':
					case '`':
						stringBuilder.Append('%');
						stringBuilder.Append(((int)c).ToString("x2", CultureInfo.InvariantCulture));
						break;
					default:
						if (!flag && (c == '\\'))
						{
							stringBuilder.Append('/');
						}
						else
						{
							stringBuilder.Append(c);
						}
						break;
					}
				}
				valueSafe = stringBuilder.ToString();
				fWriter.GetSpanSafe(valueSafe, FlexCel.Core.Person.BlockIdPrefix, this.fNamespaces.Spreadsheets);
			}
			// The escaped path, or the error text, is also passed to HasIdentifier as the id
			// value, so the relationship and the id use the same string.
			fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, valueSafe);
			WriteSheetNames(info);
			WriteDefinedNames(info);
			fWriter.BothWays();
		}

		private void WriteDefinedNames(TSupBookRecord info)
		{
			fWriter.Test1747("definedNames");
			for (int i = 0; i < info.ExternNames.h3afd4e0c73584368a0ef42f3ce351f21; i = checked(i + 1))
			{
				global::FlexCel.XlsAdapter.ObjectData objectData = info.ExternNames[i];
				fWriter.Test1747("definedName");
				fWriter.LoadBindings("name", objectData.ub0405c08728c4e429888a9d7d784dc46);
				// The stored value is written minus one, and only when it is positive. A stored 3
				// gives sheetId 2, while 0 leaves the sheetId attribute out.
				if (objectData.z8a63d151f3244319a74e4697c321eb6b > 0)
				{
					fWriter.WhatIWantToDo("sheetId", checked(objectData.z8a63d151f3244319a74e4697c321eb6b - 1));
				}
				fWriter.BothWays();
			}
			fWriter.BothWays();
		}

		private void WriteSheetNames(TSupBookRecord info)
		{
			// When this flag is set, no sheetNames element is written at all, not even an empty
			// one.
			if (info.c6105630c7c0149eea4fc78a164333b8b)
			{
				return;
			}
			fWriter.Test1747("sheetNames");
			// The count comes from OnPostHalt(), and each name is fetched by index through
			// BeginScope together with Globals.
			int num = info.OnPostHalt();
			for (int i = 0; i < num; i = checked(i + 1))
			{
				fWriter.Test1747("sheetName");
				fWriter.LoadBindings("val", info.BeginScope(i, Globals));
				fWriter.BothWays();
			}
			fWriter.BothWays();
		}

		private void WriteLink(string linkText, TSupBookRecord info)
		{
			// A link with no extern names produces no output. Otherwise the flag on the first
			// extern name alone decides whether the whole link is written as DDE or as OLE.
			if (info.ExternNames.h3afd4e0c73584368a0ef42f3ce351f21 == 0)
			{
				return;
			}
			if (info.ExternNames[0].g4b5d396f4c6849bbb43bb0daff5af097)
			{
				WriteDdeLink(linkText, info);
				return;
			}
			WriteOleLink(linkText, info);
		}

		private void WriteDdeLink(string linkText, TSupBookRecord info)
		{
			fWriter.Test1747("ddeLink");
			int num = linkText.IndexOf('\u0003');
			string text = string.Empty;
			if ((num + 1) < linkText.Length)
			{
				text = linkText.Substring(checked(num + 1));
			}
			fWriter.LoadBindings("ddeTopic", text);
			// The clamp has to come after the topic is taken. Clamping first would make the topic
			// start at index 1 when there is no separator, which would drop the first character.
			if (num < 0)
			{
				num = 0;
			}
			string service = linkText.Substring(0, num);
			fWriter.LoadBindings("ddeService", service);
			fWriter.Test1747("ddeItems");
			for (int i = 0; i < info.ExternNames.h3afd4e0c73584368a0ef42f3ce351f21; i = checked(i + 1))
			{
				global::FlexCel.XlsAdapter.ObjectData objectData = info.ExternNames[i];
				fWriter.Test1747("ddeItem");
				int flags = objectData.da24f94f57233450998374d042d04ea66;
				fWriter.LoadBindings("name", objectData.ub0405c08728c4e429888a9d7d784dc46);
				// Bits 2, 4 and 8 of the item flags drive the advise, preferPic and ole values.
				fWriter.RemoveByName("advise", (flags & 2) != 0, false);
				fWriter.RemoveByName("preferPic", (flags & 4) != 0, false);
				fWriter.RemoveByName("ole", (flags & 8) != 0, false);
				fWriter.BothWays();
			}
			// These two calls close ddeItems and then ddeLink.
			fWriter.BothWays();
			fWriter.BothWays();
		}

		private void WriteOleLink(string linkText, TSupBookRecord info)
		{
			fWriter.Test1747("oleLink");
			WriteLinkTarget(linkText, "progId");
			fWriter.Test1747("oleItems");
			for (int i = 0; i < info.ExternNames.h3afd4e0c73584368a0ef42f3ce351f21; i = checked(i + 1))
			{
				global::FlexCel.XlsAdapter.ObjectData objectData = info.ExternNames[i];
				fWriter.Test1747("oleItem");
				int flags = objectData.da24f94f57233450998374d042d04ea66;
				fWriter.LoadBindings("name", objectData.ub0405c08728c4e429888a9d7d784dc46);
				fWriter.RemoveByName("advise", (flags & 2) != 0, false);
				fWriter.RemoveByName("preferPic", (flags & 4) != 0, false);
				// OLE items read bit 0x8000 for icon in place of the DDE ole bit.
				fWriter.RemoveByName("icon", (flags & 32768) != 0, false);
				fWriter.BothWays();
			}
			// These two calls close oleItems and then oleLink.
			fWriter.BothWays();
			fWriter.BothWays();
		}

		private void WriteLinkTarget(string linkText, string attributeName)
		{
			int num = linkText.IndexOf('\u0003');
			string text = string.Empty;
			if ((num + 1) < linkText.Length)
			{
				text = linkText.Substring(checked(num + 1));
			}
			fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, text);
			fWriter.GetSpanSafe(text, FlexCel.Core.Person.BlockIdPrefix, fNamespaces.BytesToSkip);
			if (num < 0)
			{
				num = 0;
			}
			string progId = linkText.Substring(0, num);
			fWriter.LoadBindings(attributeName, progId);
		}

		internal void ReadIntAsync()
		{
			// With no stored text, no connections part is written. Otherwise the text is passed to
			// ParseString unchanged.
			if (string.IsNullOrEmpty(Globals.jb7c4564f45fc475997254e94589b8ea5))
			{
				return;
			}
			fWriter.ExistsAsync(TXlsxNamespaces.CsDemo1.ToString(), "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml");
			fWriter.Keypad2(TXlsxNamespaces.Group.ToString(), this.fNamespaces.Calendars);
			fWriter.ParseString(Globals.jb7c4564f45fc475997254e94589b8ea5);
		}

		internal void TestUnsetTwice()
		{
			// An empty XML map produces no part and no relationship.
			if (Globals.r09964663a4dd40bb86f1cbc845a24372.IsEmpty)
			{
				return;
			}
			fWriter.ExistsAsync(TXlsxNamespaces.KeywordsVar.ToString(), "application/xml");
			fWriter.Keypad2(TXlsxNamespaces.Group.ToString(), this.fNamespaces.Cres2);
			WriteXmlMap(Globals.r09964663a4dd40bb86f1cbc845a24372);
		}

		private void WriteXmlMap(FlexCel.Core.TXmlMap xmlMap)
		{
			fWriter.Bootstrap("MapInfo", string.Empty, false, TXlsxNamespaces.ThenOutputIs(false).TestModelJson);
			fWriter.XMLBody("SelectionNamespaces", xmlMap.SelectionNamespaces, false);
			// All Schema elements are written before any Map element. A schema's own text is
			// passed through only when it is non-empty.
			for (int i = 0; i < xmlMap.SchemaCount; i = checked(i + 1))
			{
				FlexCel.Core.TXmlMapSchema schema = xmlMap.GetSchema(i);
				fWriter.FindNextTool("Schema", false);
				fWriter.LoadBindings("ID", schema.Id);
				fWriter.LoadBindings("SchemaRef", schema.SchemaRef);
				fWriter.LoadBindings("Namespace", schema.Namespace);
				fWriter.LoadBindings("SchemaLanguage", schema.Language);
				if (!string.IsNullOrEmpty(schema.Xml))
				{
					fWriter.ParseString(schema.Xml);
				}
				fWriter.BothWays();
			}
			for (int j = 0; j < xmlMap.MapCount; j = checked(j + 1))
			{
				FlexCel.Core.TXmlMapMap map = xmlMap.GetMap(j);
				// Each Map holds one DataBinding element, so two closes follow every map: the
				// first closes DataBinding and the second closes Map. The closing call after the
				// loop ends MapInfo.
				fWriter.FindNextTool("Map", false);
				fWriter.CreateForm("ID", map.ID);
				fWriter.LoadBindings("Name", map.Name);
				fWriter.LoadBindings("RootElement", map.RootElement);
				fWriter.LoadBindings("SchemaID", map.SchemaID);
				fWriter.GetLength("ShowImportExportValidationErrors", map.ShowImportExportValidationErrors);
				fWriter.GetLength("AutoFit", map.AutoFit);
				fWriter.GetLength("Append", map.Append);
				fWriter.GetLength("PreserveSortAFLayout", map.PreserveSortAFLayout);
				fWriter.GetLength("PreserveFormat", map.PreserveFormat);
				FlexCel.Core.TXmlMapDataBinding dataBinding = map.DataBinding;
				fWriter.FindNextTool("DataBinding", false);
				fWriter.LoadBindings("DataBindingName", dataBinding.DataBindingName);
				fWriter.GetLength("FileBinding", dataBinding.FileBinding);
				fWriter.CreateForm("ConnectionID", dataBinding.ConnectionID);
				fWriter.LoadBindings("FileBindingName", dataBinding.FileBindingName);
				// The load mode is written as its underlying integer value.
				fWriter.WhatIWantToDo("DataBindingLoadMode", (int)dataBinding.DataBindingLoadMode);
				if (!string.IsNullOrEmpty(dataBinding.Xml))
				{
					fWriter.ParseString(dataBinding.Xml);
				}
				fWriter.BothWays();
				fWriter.BothWays();
			}
			fWriter.BothWays();
		}

		private void WriteQueryTables(TSheet list, int sheetIndex, ComponentDTO component, ref int queryTableCount)
		{
			for (int i = 0; i < list.z0de07fca5b604059b8ce8d0f9a4a6722.r25381ebea0594fa3a4d004c0a372f6bf; i = checked(i + 1))
			{
				// The counter is passed by ref and incremented before use, so part names are
				// numbered from 1 and keep rising across all sheets. For example, the third query
				// table in the workbook gets the prefix followed by "3.xml". If the prefix is
				// null, the ?. operator and string concatenation give an empty prefix.
				queryTableCount = checked(queryTableCount + 1);
				string partName = TXlsxNamespaces.EndNodeDict?.ToString() + queryTableCount.ToString(CultureInfo.InvariantCulture) + ".xml";
				fWriter.ExistsAsync(partName, "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml");
				fWriter.Keypad2(component.KnownTypeTable, this.fNamespaces.BlobsElement);
				WriteQueryTable(list.z0de07fca5b604059b8ce8d0f9a4a6722[i]);
			}
		}

		private void WriteQueryTable(EnumMapper queryTable)
		{
			fWriter.ParseString(queryTable.z31e899d8d5c04094a0e32a75cce7ed6d);
		}

		private void ParseWith(bool writeMacros)
		{
			// Macro data is written only when the workbook has macros, the caller asks for them,
			// and ReleaseLock returns at least one entry.
			if (!this.fXls.HasMacros())
			{
				return;
			}
			if (!writeMacros)
			{
				return;
			}
			FlexCel.Core.HttpCompleted[] array = this.fXls.ReleaseLock();
			if (((array == null) || (array.Length == 0)))
			{
				return;
			}
			foreach (FlexCel.Core.HttpCompleted value in array)
			{
				fWriter.PushWrapped(TXlsxNamespaces.Group.ToString(), value, true);
			}
		}

		private void PostXml()
		{
			// The custom properties part is skipped when there is no ColBegin object or when its
			// HeaderKeyPress() returns false.
			if (this.f02f8128824b840bcbed54cffcd8a07cf.ColBegin == null || !this.f02f8128824b840bcbed54cffcd8a07cf.ColBegin.HeaderKeyPress())
			{
				return;
			}
			fWriter.ExistsAsync(TXlsxNamespaces.ParentModule.ToString(), "application/vnd.openxmlformats-officedocument.custom-properties+xml");
			fWriter.Keypad2(null, this.fNamespaces.SwitchProxy);
			fWriter.AsDirectInsert("Properties", null, this.fNamespaces.UsersColumns);
			fWriter.CreateProperty("xmlns", "vt", null, this.fNamespaces.VirtualSize);
			// The properties object writes its own content through the writer, after the root
			// element and the vt namespace declaration are in place.
			this.f02f8128824b840bcbed54cffcd8a07cf.ColBegin.ParseHexNumber(fWriter);
			fWriter.GetLocals();
		}

		private void CommitAll()
		{
			// Core properties are created from the workbook on first use and stored, so later
			// calls reuse the same object.
			if (this.f02f8128824b840bcbed54cffcd8a07cf.Floating == null)
			{
				this.f02f8128824b840bcbed54cffcd8a07cf.Floating = Indirection.ProcessDefault(this.fXls);
			}
			fWriter.ExistsAsync(TXlsxNamespaces.GoogleTab.ToString(), "application/vnd.openxmlformats-package.core-properties+xml");
			fWriter.Keypad2(null, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
			fWriter.AsDirectInsert("coreProperties", "cp", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
			fWriter.CreateProperty("xmlns", "dc", null, "http://purl.org/dc/elements/1.1/");
			fWriter.CreateProperty("xmlns", "dcmitype", null, "http://purl.org/dc/dcmitype/");
			fWriter.CreateProperty("xmlns", "dcterms", null, "http://purl.org/dc/terms/");
			fWriter.CreateProperty("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			WriteCoreProperties();
			fWriter.GetLocals();
		}

		private void WriteCoreProperties()
		{
			// WriteCoreString skips null or empty values, so each of these elements appears only
			// when it has text.
			if (this.f02f8128824b840bcbed54cffcd8a07cf.Floating != null)
			{
				WriteCoreString("title", "dc", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.TcpEnvelope);
				WriteCoreString("subject", "dc", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.OffParent);
				WriteCoreString("creator", "dc", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.LeakDetector);
				WriteCoreString("keywords", "cp", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.Synchronous);
				WriteCoreString("description", "dc", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.CallCache);
				// When FNaked is false, lastModifiedBy repeats the creator value.
				if (this.f02f8128824b840bcbed54cffcd8a07cf.Floating.FNaked)
				{
					WriteCoreString("lastModifiedBy", "cp", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.LastValueSent);
				}
				else
				{
					WriteCoreString("lastModifiedBy", "cp", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.LeakDetector);
				}
				if (this.f02f8128824b840bcbed54cffcd8a07cf.Floating.TheModel.HasValue)
				{
					WriteCoreString("lastPrinted", "cp", FlexCel.Core.FlxDateTime.ToISO8601(this.f02f8128824b840bcbed54cffcd8a07cf.Floating.TheModel.Value));
				}
				// The current time is read once, so created and modified get the same timestamp
				// when both fall back to it.
				DateTime utcNow = GetCurrentTime();
				// The stored creation date is used only when Method1 is true and a value exists.
				// In every other case the current UTC time is written. The modified date below
				// follows the same rule with Alteration and FnDo18.
				DateTime datetime = this.f02f8128824b840bcbed54cffcd8a07cf.Floating.Method1 && this.f02f8128824b840bcbed54cffcd8a07cf.Floating.MarkLocalA.HasValue ? this.f02f8128824b840bcbed54cffcd8a07cf.Floating.MarkLocalA.Value : utcNow;
				WriteCoreDate("created", "dcterms", datetime);
				DateTime datetime2 = this.f02f8128824b840bcbed54cffcd8a07cf.Floating.Alteration && this.f02f8128824b840bcbed54cffcd8a07cf.Floating.FnDo18.HasValue ? this.f02f8128824b840bcbed54cffcd8a07cf.Floating.FnDo18.Value : utcNow;
				WriteCoreDate("modified", "dcterms", datetime2);
				WriteCoreString("version", "cp", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.LightResource);
				WriteCoreString("category", "cp", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.UnlockedValue);
				WriteCoreString("contentStatus", "cp", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.ResolveResults);
			}
		}

		/// <summary>
		/// Every core-property timestamp that falls back to the clock gets its time from this one
		/// method.
		/// </summary>
		private DateTime GetCurrentTime()
		{
			return DateTime.UtcNow;
		}

		private void CaptureHeader()
		{
			// Extended properties are filled from the workbook on first use, the same way
			// CommitAll fills the core properties.
			if (this.f02f8128824b840bcbed54cffcd8a07cf.FdFamily == null)
			{
				this.f02f8128824b840bcbed54cffcd8a07cf.FdFamily = XmlDocRenderer.ToInts(this.fXls);
			}
			fWriter.ExistsAsync(TXlsxNamespaces.PrefixAlias.ToString(), "application/vnd.openxmlformats-officedocument.extended-properties+xml");
			fWriter.Keypad2(null, fNamespaces.StdErr);
			fWriter.AsDirectInsert("Properties", null, this.fNamespaces.Written2);
			fWriter.CreateProperty("xmlns", "vt", null, this.fNamespaces.VirtualSize);
			WriteExtendedProperties();
			fWriter.GetLocals();
		}

		private void WriteExtendedProperties()
		{
			// The stored application name is used only when MetricsName is true and the name is
			// not null. Otherwise the fixed name is written.
			string text = this.f02f8128824b840bcbed54cffcd8a07cf.Floating.MetricsName && this.f02f8128824b840bcbed54cffcd8a07cf.Floating.TokenList != null ? this.f02f8128824b840bcbed54cffcd8a07cf.Floating.TokenList : "FlexCel Studio for .NET";
			fWriter.RemoveFor("Application", text);
			fWriter.RemoveFor("DocSecurity", fb8d4e327e8f446518106c5b8669d4ef3());
			WriteHeadingPairs();
			p79ac3fc6d0344e4fb481e88cfb77aaaf();
			// These four elements are written only when the extended property object exists and
			// the value is non-empty. AppVersion is always attempted, and it comes last.
			if (this.f02f8128824b840bcbed54cffcd8a07cf.FdFamily != null)
			{
				WriteOptionalElement("Template", this.f02f8128824b840bcbed54cffcd8a07cf.FdFamily.EventMessage);
				WriteOptionalElement("Manager", this.f02f8128824b840bcbed54cffcd8a07cf.FdFamily.NiSource);
				WriteOptionalElement("Company", this.f02f8128824b840bcbed54cffcd8a07cf.FdFamily.Queue);
				WriteOptionalElement("HyperlinkBase", this.f02f8128824b840bcbed54cffcd8a07cf.FdFamily.CapturedName);
			}
			WriteOptionalElement("AppVersion", GetAppVersion());
		}

		private string GetAppVersion()
		{
			// The major version is padded to two digits and the minor to four, so version 7.3
			// gives "07.0003".
			Version version = FlexCel.Core.AssemblyHelper.GetFlexCelAssembly().GetName().Version;
			return version.Major.ToString("00") + "." + version.Minor.ToString("0000");
		}

		private void WriteOptionalElement(string name, string value)
		{
			// Null or empty values leave the element out entirely.
			if (!string.IsNullOrEmpty(value))
			{
				fWriter.GenResult(name, value, false);
			}
		}

		private void WriteCoreString(string name, string prefix, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				fWriter.CachedValues(name, prefix, true);
				fWriter.MapIdMember(value, false);
				fWriter.BothWays();
			}
		}

		private void WriteCoreDate(string name, string prefix, DateTime value)
		{
			// Dates are always written, whatever their value. Each carries
			// xsi:type="dcterms:W3CDTF" and an ISO 8601 string.
			fWriter.CachedValues(name, prefix, true);
			fWriter.CreateProperty("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "dcterms:W3CDTF");
			fWriter.MapIdMember(FlexCel.Core.FlxDateTime.ToISO8601(value), false);
			fWriter.BothWays();
		}

		private void WriteHeadingPairs()
		{
			fWriter.Test1747("HeadingPairs");
			// The size must match the two variant entries written below: a string "Worksheets" and
			// an i4 holding the visible sheet count.
			int headingCount = 2;
			fWriter.CachedValues("vector", "vt", false);
			fWriter.LoadBindings("baseType", "variant");
			fWriter.WhatIWantToDo("size", headingCount);
			fWriter.CachedValues("variant", "vt", false);
			fWriter.CachedValues("lpstr", "vt", false);
			fWriter.MockIBots("Worksheets");
			fWriter.BothWays();
			fWriter.BothWays();
			fWriter.CachedValues("variant", "vt", false);
			fWriter.CachedValues("i4", "vt", false);
			fWriter.MockIBots(this.fXls.SheetCountVisible.ToString());
			fWriter.BothWays();
			fWriter.BothWays();
			// The last four closes end i4, its variant, the vector and HeadingPairs, in that
			// order.
			fWriter.BothWays();
			fWriter.BothWays();
		}
	}
}
