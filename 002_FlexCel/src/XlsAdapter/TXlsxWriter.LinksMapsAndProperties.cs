using System;
using System.Globalization;
using System.Text;

namespace FlexCel.XlsAdapter
{
	internal partial class TXlsxWriter
	{
		private void WriteExternalBook(TSupBookRecord info)
		{
			rd472c37ce7e74bc49727960fec02c9a3.Test1747("externalBook");
			string text = info.LoadClass();
			string valueSafe;
			// A reference that resolves to the #REF! error text has no usable path, so it is
			// stored unchanged under the "path missing" relationship type instead of being turned
			// into a URL.
			if (text == FlexCel.Core.TFormulaMessages.ErrString(FlexCel.Core.TFlxFormulaErrorValue.ErrRef))
			{
				valueSafe = text;
				rd472c37ce7e74bc49727960fec02c9a3.GetSpanSafe(valueSafe, FlexCel.Core.Person.BlockIdPrefix, "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing");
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
						// Relative paths use forward slashes, so "dir\book.xlsx" is written as
						// "dir/book.xlsx".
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
				rd472c37ce7e74bc49727960fec02c9a3.GetSpanSafe(valueSafe, FlexCel.Core.Person.BlockIdPrefix, this.m57ec1e49827345e68f6c26527b128a82.Spreadsheets);
			}
			// The relationship id refers to the target registered just above, so this must come
			// after either branch.
			rd472c37ce7e74bc49727960fec02c9a3.HasIdentifier("id", rd472c37ce7e74bc49727960fec02c9a3.q53a53fe1faab494c9548fd41dde614f5, valueSafe);
			// Sheet names are written before defined names, matching the element order of the
			// externalBook schema.
			WriteSheetNames(info);
			WriteDefinedNames(info);
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
		}

		private void WriteDefinedNames(TSupBookRecord info)
		{
			rd472c37ce7e74bc49727960fec02c9a3.Test1747("definedNames");
			for (int i = 0; i < info.l7cc54ab9124541faa068c871edf3e67d.h3afd4e0c73584368a0ef42f3ce351f21; i = checked(i + 1))
			{
				global::FlexCel.XlsAdapter.ObjectData objectData = info.l7cc54ab9124541faa068c871edf3e67d[i];
				rd472c37ce7e74bc49727960fec02c9a3.Test1747("definedName");
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("name", objectData.ub0405c08728c4e429888a9d7d784dc46);
				// A value of zero means the name belongs to the whole workbook and gets no
				// sheetId; otherwise the stored value is one-based, while sheetId is zero-based,
				// so 3 is written as 2.
				if (objectData.z8a63d151f3244319a74e4697c321eb6b > 0)
				{
					rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("sheetId", checked(objectData.z8a63d151f3244319a74e4697c321eb6b - 1));
				}
				rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			}
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
		}

		private void WriteSheetNames(TSupBookRecord info)
		{
			// When this flag is set, the whole sheetNames element is left out.
			if (info.c6105630c7c0149eea4fc78a164333b8b)
			{
				return;
			}
			rd472c37ce7e74bc49727960fec02c9a3.Test1747("sheetNames");
			int num = info.OnPostHalt();
			for (int i = 0; i < num; i = checked(i + 1))
			{
				rd472c37ce7e74bc49727960fec02c9a3.Test1747("sheetName");
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("val", info.BeginScope(i, f9c43c9ad5bff4e88bc6b33002fc7d0b3));
				rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			}
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
		}

		private void WriteLink(string linkText, TSupBookRecord info)
		{
			// With no items there is nothing to tell a DDE link from an OLE link, so nothing is
			// written.
			if (info.l7cc54ab9124541faa068c871edf3e67d.h3afd4e0c73584368a0ef42f3ce351f21 == 0)
			{
				return;
			}
			// Only the first item decides whether the whole link is written as DDE or OLE.
			if (info.l7cc54ab9124541faa068c871edf3e67d[0].g4b5d396f4c6849bbb43bb0daff5af097)
			{
				WriteDdeLink(linkText, info);
				return;
			}
			WriteOleLink(linkText, info);
		}

		private void WriteDdeLink(string linkText, TSupBookRecord info)
		{
			rd472c37ce7e74bc49727960fec02c9a3.Test1747("ddeLink");
			int num = linkText.IndexOf('\u0003');
			string text = string.Empty;
			// If the text ends with the separator, or has no separator at all, IndexOf returns the
			// last index or -1. The topic is then empty or the whole text.
			if ((num + 1) < linkText.Length)
			{
				text = linkText.Substring(checked(num + 1));
			}
			rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("ddeTopic", text);
			// Without a separator the service is empty, because Substring(0, 0) is used instead of
			// a negative length.
			if (num < 0)
			{
				num = 0;
			}
			string service = linkText.Substring(0, num);
			rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("ddeService", service);
			rd472c37ce7e74bc49727960fec02c9a3.Test1747("ddeItems");
			for (int i = 0; i < info.l7cc54ab9124541faa068c871edf3e67d.h3afd4e0c73584368a0ef42f3ce351f21; i = checked(i + 1))
			{
				global::FlexCel.XlsAdapter.ObjectData objectData = info.l7cc54ab9124541faa068c871edf3e67d[i];
				rd472c37ce7e74bc49727960fec02c9a3.Test1747("ddeItem");
				int flags = objectData.da24f94f57233450998374d042d04ea66;
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("name", objectData.ub0405c08728c4e429888a9d7d784dc46);
				// Flag bits 2 and 4 become advise and preferPic, and each attribute is written
				// only when its bit is set. DDE items also use bit 8 for ole, while OLE items use
				// bit 32768 for icon.
				rd472c37ce7e74bc49727960fec02c9a3.RemoveByName("advise", (flags & 2) != 0, false);
				rd472c37ce7e74bc49727960fec02c9a3.RemoveByName("preferPic", (flags & 4) != 0, false);
				rd472c37ce7e74bc49727960fec02c9a3.RemoveByName("ole", (flags & 8) != 0, false);
				rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			}
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			// The first call closes ddeItems and the second closes ddeLink, so both are needed.
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
		}

		private void WriteOleLink(string linkText, TSupBookRecord info)
		{
			rd472c37ce7e74bc49727960fec02c9a3.Test1747("oleLink");
			WriteLinkTarget(linkText, "progId");
			rd472c37ce7e74bc49727960fec02c9a3.Test1747("oleItems");
			for (int i = 0; i < info.l7cc54ab9124541faa068c871edf3e67d.h3afd4e0c73584368a0ef42f3ce351f21; i = checked(i + 1))
			{
				global::FlexCel.XlsAdapter.ObjectData objectData = info.l7cc54ab9124541faa068c871edf3e67d[i];
				rd472c37ce7e74bc49727960fec02c9a3.Test1747("oleItem");
				int flags = objectData.da24f94f57233450998374d042d04ea66;
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("name", objectData.ub0405c08728c4e429888a9d7d784dc46);
				rd472c37ce7e74bc49727960fec02c9a3.RemoveByName("advise", (flags & 2) != 0, false);
				rd472c37ce7e74bc49727960fec02c9a3.RemoveByName("preferPic", (flags & 4) != 0, false);
				rd472c37ce7e74bc49727960fec02c9a3.RemoveByName("icon", (flags & 32768) != 0, false);
				rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			}
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			// The first call closes oleItems and the second closes oleLink.
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
		}

		/// <summary>
		/// The text is split the same way as in WriteDdeLink. The part after U+0003 becomes the
		/// relationship target, and the part before it becomes the attribute named by
		/// attributeName.
		/// </summary>
		private void WriteLinkTarget(string linkText, string attributeName)
		{
			int num = linkText.IndexOf('\u0003');
			string text = string.Empty;
			if ((num + 1) < linkText.Length)
			{
				text = linkText.Substring(checked(num + 1));
			}
			rd472c37ce7e74bc49727960fec02c9a3.HasIdentifier("id", rd472c37ce7e74bc49727960fec02c9a3.q53a53fe1faab494c9548fd41dde614f5, text);
			rd472c37ce7e74bc49727960fec02c9a3.GetSpanSafe(text, FlexCel.Core.Person.BlockIdPrefix, m57ec1e49827345e68f6c26527b128a82.BytesToSkip);
			if (num < 0)
			{
				num = 0;
			}
			string progId = linkText.Substring(0, num);
			rd472c37ce7e74bc49727960fec02c9a3.LoadBindings(attributeName, progId);
		}

		/// <summary>
		/// Writes the connections part only when connection XML is present. That XML is copied into
		/// the part as it is.
		/// </summary>
		internal void ReadIntAsync()
		{
			if (string.IsNullOrEmpty(f9c43c9ad5bff4e88bc6b33002fc7d0b3.jb7c4564f45fc475997254e94589b8ea5))
			{
				return;
			}
			rd472c37ce7e74bc49727960fec02c9a3.ExistsAsync(TXlsxNamespaces.CsDemo1.ToString(), "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml");
			rd472c37ce7e74bc49727960fec02c9a3.Keypad2(TXlsxNamespaces.Group.ToString(), this.m57ec1e49827345e68f6c26527b128a82.Calendars);
			rd472c37ce7e74bc49727960fec02c9a3.ParseString(f9c43c9ad5bff4e88bc6b33002fc7d0b3.jb7c4564f45fc475997254e94589b8ea5);
		}

		/// <summary>
		/// Writes the XML maps part only when the workbook has a non-empty map.
		/// </summary>
		internal void TestUnsetTwice()
		{
			if (f9c43c9ad5bff4e88bc6b33002fc7d0b3.r09964663a4dd40bb86f1cbc845a24372.IsEmpty)
			{
				return;
			}
			rd472c37ce7e74bc49727960fec02c9a3.ExistsAsync(TXlsxNamespaces.KeywordsVar.ToString(), "application/xml");
			rd472c37ce7e74bc49727960fec02c9a3.Keypad2(TXlsxNamespaces.Group.ToString(), this.m57ec1e49827345e68f6c26527b128a82.Cres2);
			WriteXmlMap(f9c43c9ad5bff4e88bc6b33002fc7d0b3.r09964663a4dd40bb86f1cbc845a24372);
		}

		private void WriteXmlMap(FlexCel.Core.TXmlMap xmlMap)
		{
			rd472c37ce7e74bc49727960fec02c9a3.Bootstrap("MapInfo", string.Empty, false, TXlsxNamespaces.ThenOutputIs(false).TestModelJson);
			rd472c37ce7e74bc49727960fec02c9a3.XMLBody("SelectionNamespaces", xmlMap.SelectionNamespaces, false);
			for (int i = 0; i < xmlMap.SchemaCount; i = checked(i + 1))
			{
				FlexCel.Core.TXmlMapSchema schema = xmlMap.GetSchema(i);
				rd472c37ce7e74bc49727960fec02c9a3.FindNextTool("Schema", false);
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("ID", schema.Id);
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("SchemaRef", schema.SchemaRef);
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("Namespace", schema.Namespace);
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("SchemaLanguage", schema.Language);
				// Schema and binding bodies are optional; an empty string adds no content rather
				// than an empty node.
				if (!string.IsNullOrEmpty(schema.Xml))
				{
					rd472c37ce7e74bc49727960fec02c9a3.ParseString(schema.Xml);
				}
				rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			}
			for (int j = 0; j < xmlMap.MapCount; j = checked(j + 1))
			{
				FlexCel.Core.TXmlMapMap map = xmlMap.GetMap(j);
				rd472c37ce7e74bc49727960fec02c9a3.FindNextTool("Map", false);
				rd472c37ce7e74bc49727960fec02c9a3.CreateForm("ID", map.ID);
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("Name", map.Name);
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("RootElement", map.RootElement);
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("SchemaID", map.SchemaID);
				rd472c37ce7e74bc49727960fec02c9a3.GetLength("ShowImportExportValidationErrors", map.ShowImportExportValidationErrors);
				rd472c37ce7e74bc49727960fec02c9a3.GetLength("AutoFit", map.AutoFit);
				rd472c37ce7e74bc49727960fec02c9a3.GetLength("Append", map.Append);
				rd472c37ce7e74bc49727960fec02c9a3.GetLength("PreserveSortAFLayout", map.PreserveSortAFLayout);
				rd472c37ce7e74bc49727960fec02c9a3.GetLength("PreserveFormat", map.PreserveFormat);
				FlexCel.Core.TXmlMapDataBinding dataBinding = map.DataBinding;
				rd472c37ce7e74bc49727960fec02c9a3.FindNextTool("DataBinding", false);
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("DataBindingName", dataBinding.DataBindingName);
				rd472c37ce7e74bc49727960fec02c9a3.GetLength("FileBinding", dataBinding.FileBinding);
				rd472c37ce7e74bc49727960fec02c9a3.CreateForm("ConnectionID", dataBinding.ConnectionID);
				rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("FileBindingName", dataBinding.FileBindingName);
				rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("DataBindingLoadMode", (int)dataBinding.DataBindingLoadMode);
				if (!string.IsNullOrEmpty(dataBinding.Xml))
				{
					rd472c37ce7e74bc49727960fec02c9a3.ParseString(dataBinding.Xml);
				}
				rd472c37ce7e74bc49727960fec02c9a3.BothWays();
				// The first call closes DataBinding and the second closes Map.
				rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			}
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
		}

		/// <summary>
		/// queryTableCount is shared across sheets and raised before each part name is built. Part
		/// numbers therefore start at 1 and keep rising without repeating across sheets.
		/// </summary>
		private void WriteQueryTables(TSheet list, int sheetIndex, ComponentDTO component, ref int queryTableCount)
		{
			for (int i = 0; i < list.z0de07fca5b604059b8ce8d0f9a4a6722.r25381ebea0594fa3a4d004c0a372f6bf; i = checked(i + 1))
			{
				queryTableCount = checked(queryTableCount + 1);
				string partName = TXlsxNamespaces.EndNodeDict?.ToString() + queryTableCount.ToString(CultureInfo.InvariantCulture) + ".xml";
				rd472c37ce7e74bc49727960fec02c9a3.ExistsAsync(partName, "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml");
				rd472c37ce7e74bc49727960fec02c9a3.Keypad2(component.KnownTypeTable, this.m57ec1e49827345e68f6c26527b128a82.BlobsElement);
				WriteQueryTable(list.z0de07fca5b604059b8ce8d0f9a4a6722[i]);
			}
		}

		private void WriteQueryTable(EnumMapper queryTable)
		{
			rd472c37ce7e74bc49727960fec02c9a3.ParseString(queryTable.z31e899d8d5c04094a0e32a75cce7ed6d);
		}

		private void ParseWith(bool writeMacros)
		{
			// Macro parts are written only when the workbook has macros and the caller asks for
			// them; a null or empty list writes nothing.
			if (!this.zcb25a91a51b44541bfbc930ce76d8d73.HasMacros())
			{
				return;
			}
			if (!writeMacros)
			{
				return;
			}
			FlexCel.Core.HttpCompleted[] array = this.zcb25a91a51b44541bfbc930ce76d8d73.ReleaseLock();
			if (((array == null) || (array.Length == 0)))
			{
				return;
			}
			foreach (FlexCel.Core.HttpCompleted value in array)
			{
				rd472c37ce7e74bc49727960fec02c9a3.PushWrapped(TXlsxNamespaces.Group.ToString(), value, true);
			}
		}

		private void PostXml()
		{
			// The custom properties part is left out entirely when there are no custom properties
			// to write.
			if (this.f02f8128824b840bcbed54cffcd8a07cf.ColBegin == null || !this.f02f8128824b840bcbed54cffcd8a07cf.ColBegin.HeaderKeyPress())
			{
				return;
			}
			rd472c37ce7e74bc49727960fec02c9a3.ExistsAsync(TXlsxNamespaces.ParentModule.ToString(), "application/vnd.openxmlformats-officedocument.custom-properties+xml");
			rd472c37ce7e74bc49727960fec02c9a3.Keypad2(null, this.m57ec1e49827345e68f6c26527b128a82.SwitchProxy);
			rd472c37ce7e74bc49727960fec02c9a3.AsDirectInsert("Properties", null, this.m57ec1e49827345e68f6c26527b128a82.UsersColumns);
			rd472c37ce7e74bc49727960fec02c9a3.CreateProperty("xmlns", "vt", null, this.m57ec1e49827345e68f6c26527b128a82.VirtualSize);
			this.f02f8128824b840bcbed54cffcd8a07cf.ColBegin.ParseHexNumber(rd472c37ce7e74bc49727960fec02c9a3);
			rd472c37ce7e74bc49727960fec02c9a3.GetLocals();
		}

		private void CommitAll()
		{
			// When no core properties were set, defaults are built from the workbook so the part
			// is always written.
			if (this.f02f8128824b840bcbed54cffcd8a07cf.Floating == null)
			{
				this.f02f8128824b840bcbed54cffcd8a07cf.Floating = Indirection.ProcessDefault(this.zcb25a91a51b44541bfbc930ce76d8d73);
			}
			rd472c37ce7e74bc49727960fec02c9a3.ExistsAsync(TXlsxNamespaces.GoogleTab.ToString(), "application/vnd.openxmlformats-package.core-properties+xml");
			rd472c37ce7e74bc49727960fec02c9a3.Keypad2(null, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
			rd472c37ce7e74bc49727960fec02c9a3.AsDirectInsert("coreProperties", "cp", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
			rd472c37ce7e74bc49727960fec02c9a3.CreateProperty("xmlns", "dc", null, "http://purl.org/dc/elements/1.1/");
			rd472c37ce7e74bc49727960fec02c9a3.CreateProperty("xmlns", "dcmitype", null, "http://purl.org/dc/dcmitype/");
			rd472c37ce7e74bc49727960fec02c9a3.CreateProperty("xmlns", "dcterms", null, "http://purl.org/dc/terms/");
			rd472c37ce7e74bc49727960fec02c9a3.CreateProperty("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			WriteCoreProperties();
			rd472c37ce7e74bc49727960fec02c9a3.GetLocals();
		}

		private void WriteCoreProperties()
		{
			if (this.f02f8128824b840bcbed54cffcd8a07cf.Floating != null)
			{
				WriteCoreString("title", "dc", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.TcpEnvelope);
				WriteCoreString("subject", "dc", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.OffParent);
				WriteCoreString("creator", "dc", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.LeakDetector);
				WriteCoreString("keywords", "cp", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.Synchronous);
				WriteCoreString("description", "dc", this.f02f8128824b840bcbed54cffcd8a07cf.Floating.CallCache);
				// lastModifiedBy uses its own stored value only when that flag is set; otherwise
				// the creator is repeated.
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
				// The time is read once, so created and modified match exactly when both fall back
				// to it.
				DateTime utcNow = GetCurrentTime();
				// A stored creation date is kept only when its flag is set and it has a value;
				// otherwise the current UTC time is used. The modified date follows the same rule.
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
		/// This is kept as a separate method so there is a single place where the current time is
		/// taken.
		/// </summary>
		private DateTime GetCurrentTime()
		{
			return DateTime.UtcNow;
		}

		private void CaptureHeader()
		{
			if (this.f02f8128824b840bcbed54cffcd8a07cf.FdFamily == null)
			{
				this.f02f8128824b840bcbed54cffcd8a07cf.FdFamily = XmlDocRenderer.ToInts(this.zcb25a91a51b44541bfbc930ce76d8d73);
			}
			rd472c37ce7e74bc49727960fec02c9a3.ExistsAsync(TXlsxNamespaces.PrefixAlias.ToString(), "application/vnd.openxmlformats-officedocument.extended-properties+xml");
			rd472c37ce7e74bc49727960fec02c9a3.Keypad2(null, m57ec1e49827345e68f6c26527b128a82.StdErr);
			rd472c37ce7e74bc49727960fec02c9a3.AsDirectInsert("Properties", null, this.m57ec1e49827345e68f6c26527b128a82.Written2);
			rd472c37ce7e74bc49727960fec02c9a3.CreateProperty("xmlns", "vt", null, this.m57ec1e49827345e68f6c26527b128a82.VirtualSize);
			WriteExtendedProperties();
			rd472c37ce7e74bc49727960fec02c9a3.GetLocals();
		}

		private void WriteExtendedProperties()
		{
			// The stored application name is used only when its flag is set and the value is not
			// null; otherwise the fixed product name is written.
			string text = this.f02f8128824b840bcbed54cffcd8a07cf.Floating.MetricsName && this.f02f8128824b840bcbed54cffcd8a07cf.Floating.TokenList != null ? this.f02f8128824b840bcbed54cffcd8a07cf.Floating.TokenList : "FlexCel Studio for .NET";
			rd472c37ce7e74bc49727960fec02c9a3.RemoveFor("Application", text);
			rd472c37ce7e74bc49727960fec02c9a3.RemoveFor("DocSecurity", fb8d4e327e8f446518106c5b8669d4ef3());
			WriteHeadingPairs();
			p79ac3fc6d0344e4fb481e88cfb77aaaf();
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
			Version version = FlexCel.Core.AssemblyHelper.GetFlexCelAssembly().GetName().Version;
			// For example, version 7.3 is written as "07.0003": two digits for major and four for
			// minor.
			return version.Major.ToString("00") + "." + version.Minor.ToString("0000");
		}

		private void WriteOptionalElement(string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				rd472c37ce7e74bc49727960fec02c9a3.GenResult(name, value, false);
			}
		}

		private void WriteCoreString(string name, string prefix, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				rd472c37ce7e74bc49727960fec02c9a3.CachedValues(name, prefix, true);
				rd472c37ce7e74bc49727960fec02c9a3.MapIdMember(value, false);
				rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			}
		}

		/// <summary>
		/// Unlike core strings, dates are always written, typed as W3CDTF so readers parse them as
		/// dates.
		/// </summary>
		private void WriteCoreDate(string name, string prefix, DateTime value)
		{
			rd472c37ce7e74bc49727960fec02c9a3.CachedValues(name, prefix, true);
			rd472c37ce7e74bc49727960fec02c9a3.CreateProperty("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "dcterms:W3CDTF");
			rd472c37ce7e74bc49727960fec02c9a3.MapIdMember(FlexCel.Core.FlxDateTime.ToISO8601(value), false);
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
		}

		private void WriteHeadingPairs()
		{
			rd472c37ce7e74bc49727960fec02c9a3.Test1747("HeadingPairs");
			// The vector holds two variants: the heading "Worksheets" and its count, which is the
			// number of visible sheets.
			int headingCount = 2;
			rd472c37ce7e74bc49727960fec02c9a3.CachedValues("vector", "vt", false);
			rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("baseType", "variant");
			rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("size", headingCount);
			rd472c37ce7e74bc49727960fec02c9a3.CachedValues("variant", "vt", false);
			rd472c37ce7e74bc49727960fec02c9a3.CachedValues("lpstr", "vt", false);
			rd472c37ce7e74bc49727960fec02c9a3.MockIBots("Worksheets");
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			rd472c37ce7e74bc49727960fec02c9a3.CachedValues("variant", "vt", false);
			rd472c37ce7e74bc49727960fec02c9a3.CachedValues("i4", "vt", false);
			rd472c37ce7e74bc49727960fec02c9a3.MockIBots(this.zcb25a91a51b44541bfbc930ce76d8d73.SheetCountVisible.ToString());
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			// The four closing calls end i4, variant, vector and HeadingPairs, in that order.
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
			rd472c37ce7e74bc49727960fec02c9a3.BothWays();
		}
	}
}
