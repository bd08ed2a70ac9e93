using System;
using System.Collections.Generic;


using FlexCel.Core;
using System.Globalization;
using System.Security.Cryptography;


namespace FlexCel.XlsAdapter
{
	internal partial class TXlsxReader : InstanceProxy
	{
		/// <summary>
		/// Collects the relationship ids of external references in document order; the caller
		/// resolves them, so order and duplicates are kept as read.
		/// </summary>
		private void SameValue(TWorkbookGlobals workbook, List<string> externalReferences)
		{
			// An empty element has no children and no end tag, so it is consumed and the loop
			// below is never entered.
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			// The end tag must be captured before advancing, since the loop stops when the reader
			// reaches this same tag.
			string endTag = n65c08eeb356d4631af4f0639549f6a59.PopToken();

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;

			while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(endTag))
			{
				if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "externalReference")
				{
                    externalReferences.Add(n65c08eeb356d4631af4f0639549f6a59.GetNextElement("id"));
                    n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
				}
				else
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}

		private void GetTsiToken(TWorkbookGlobals workbook)
		{
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
		}

		private void NotACmd(TWorkbookGlobals workbook)
		{
			string reservationPassword = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("reservationPassword");
			workbook.ubf92da9c2a064f46a7c7ab52a460352f.Impulse = new Interface(n65c08eeb356d4631af4f0639549f6a59.CanHandleType("readOnlyRecommended", false), reservationPassword, n65c08eeb356d4631af4f0639549f6a59.GetAttribute("userName"), true);
			// Only a present reservationPassword creates the extra write-reservation object; a
			// workbook with just readOnlyRecommended or userName gets the sharing settings alone.
			if (reservationPassword != null)
				workbook.ubf92da9c2a064f46a7c7ab52a460352f.CommandStore = new NonRequest();
			n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
		}

		private void ServerStatus(TWorkbookGlobals workbook)
		{
			workbook.r90f73f6f61d5486291e13a00e9d0912b = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("codeName");
			// Missing lastEdited defaults to 4 and missing rupBuild to -1 before being combined.
			workbook.k23234df6a00049d59619bdab6c99a5ba = TBofRecord.GetConverter(n65c08eeb356d4631af4f0639549f6a59.IsCopyComplete("lastEdited", 4), n65c08eeb356d4631af4f0639549f6a59.IsCopyComplete("rupBuild", -1));
			n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
		}

		private void GetFilesIn(TWorkbookGlobals workbook)
		{
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
		}

		private void Dirname(TWorkbookGlobals workbook)
		{
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
		}

		/// <summary>
		/// The pool is created on demand so callers can pass null and still receive a usable pool
		/// through the ref parameter, even when the element is empty.
		/// </summary>
		private void AddSnapshot(ref ObjectPool pivotCaches, bool flag)
		{
			if (pivotCaches == null)
				pivotCaches = new ObjectPool();
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			string endTag = n65c08eeb356d4631af4f0639549f6a59.PopToken();

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;

			while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(endTag))
			{
				if (n65c08eeb356d4631af4f0639549f6a59.DeleteMin() == "pivotCaches")
				{
					OnStatusLong(pivotCaches, flag);
				}
				else
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}

		private void OnStatusLong(ObjectPool pivotCaches, bool flag)
		{
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			string endTag = n65c08eeb356d4631af4f0639549f6a59.PopToken();

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;

			while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(endTag))
			{
				if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "pivotCache")
				{
					pivotCaches.TestObjectId(n65c08eeb356d4631af4f0639549f6a59, flag);
				}
				else
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}

		private void GetLastLine1(TWorkbookGlobals workbook)
		{
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			string endTag = n65c08eeb356d4631af4f0639549f6a59.PopToken();

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;

			while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(endTag))
			{
				if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "sheet")
				{
					SerializeCore(workbook);
				}
				else
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}

		private void SerializeCore(TWorkbookGlobals workbook)
		{
			// Bit 1 marks a hidden sheet and bit 2 a very hidden one; any other state, or none,
			// leaves the sheet visible with options 0.
			int sheetOptions = 0;
			switch (n65c08eeb356d4631af4f0639549f6a59.GetAttribute("state"))
			{
				case "hidden":
					sheetOptions |= 1;
					break;
				case "veryHidden":
					sheetOptions |= 2;
					break;
			}
			// sheetId is parsed with the invariant culture so the number does not depend on the
			// machine locale; a missing or non-numeric value throws here.
			workbook.CompileExpr(Convert.ToInt32(n65c08eeb356d4631af4f0639549f6a59.GetAttribute("sheetId"), CultureInfo.InvariantCulture), new TBoundSheetRecord(sheetOptions, n65c08eeb356d4631af4f0639549f6a59.GetAttribute("name"), n65c08eeb356d4631af4f0639549f6a59.GetNextElement("id")));
            n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
		}

		private void EnsureDateTime(TWorkbookGlobals workbook)
		{
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
		}

		private void BatchAsync(TWorkbookGlobals workbook)
		{
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
		}

		private void Detect(TWorkbookGlobals workbook)
		{
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
		}

		private void ParseExternal(TWorkbookGlobals workbook)
		{
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
		}

		private void CountDocs(TWorkbookGlobals workbook)
		{
			int themeVersion = n65c08eeb356d4631af4f0639549f6a59.Remember("defaultThemeVersion", 0);
			// When the defaultThemeVersion maps to a known theme that theme replaces the workbook
			// theme; then the theme part of the package, if any, is read over it through GetStoryboard
			// (a workbook may change the stock theme). The raw version number is kept below in either
			// case so it can be written back unchanged.
			if (TThemeRecord.ReadUnicode(themeVersion, out TThemeRecord theme))
			{
				workbook.ElementTypes = theme;
			}
			GetStoryboard(workbook.ElementTypes, true);

			// Stored after the theme choice so the original version survives even when no matching
			// theme was found.
			workbook.q7d2381fbd90146a6add6a330e2233c0e.ThemeVersion = themeVersion;

			workbook.n0ac5a39eacb84219b34fc07e99ee8837 = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("autoCompressPictures", true);
			workbook.AnyOperand = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("backupFile", false);
			workbook.nb127e41aef514eaa9f9322836328cf76 = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("checkCompatibility", false);
			workbook.OpenBrace(n65c08eeb356d4631af4f0639549f6a59.GetAttribute("codeName"), false);
			workbook.MarshalAs = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("date1904", false);
			if (workbook.Hierarchy == null) workbook.Hierarchy = new TBookExtRecord();
			workbook.Hierarchy.j4c2472a6f5f8439a8bf1c29ab7ff91bd = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("filterPrivacy", false);
			workbook.Hierarchy.m2e74992dd6174f31b4aa6c29bd4a8b0d = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("hidePivotFieldList", false);
			workbook.Hierarchy.e8eab9e79f6a843968b66f4d43ecb61de = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("promptedSolutions", false);
			workbook.Hierarchy.tac5943203c1644afb37988d666b50183 = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("publishItems", false);
			workbook.Isinst = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("refreshAllConnections", false);
			workbook.g0fa4e68e39244de1a2c015ca98e2f11d = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("saveExternalLinkValues", true);
			// The stored flag is the inverse of the attribute: showBorderUnselectedTables defaults
			// to true, so an absent attribute stores false here.
			workbook.n9d9209f003bd43c993f7a52a194e7c76 = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("showBorderUnselectedTables", true) == false;
			workbook.Hierarchy.acd683ffd0d4d442f87080be45d9fa89f = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("showInkAnnotation", true);

			// Any value other than "none" or "placeholders", including a missing attribute, falls
			// through to showing all objects.
			switch (n65c08eeb356d4631af4f0639549f6a59.GetAttribute("showObjects"))
			{
				case "none":
					workbook.TableNameRegex = THideObjects.HideAll;
					break;
				case "placeholders":
					workbook.TableNameRegex = THideObjects.ShowPlaceholder;
					break;
				case "all":
				default:
					workbook.TableNameRegex = THideObjects.ShowAll;
					break;
			}
			workbook.Hierarchy.s9550552220864db09eaeaa14c16db0df = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("showPivotChartFilter", false);
			// Unknown or missing updateLinks values are treated as "userSet".
			switch (n65c08eeb356d4631af4f0639549f6a59.GetAttribute("updateLinks"))
			{
				case "always":
                    workbook.k0428979319794b1985715176bbd6dc3a = TUpdateLinks.SimpleOperand;
                    break;
				case "never":
					workbook.k0428979319794b1985715176bbd6dc3a = TUpdateLinks.GotIndexes;
					break;
				case "userSet":
				default:
					workbook.k0428979319794b1985715176bbd6dc3a = TUpdateLinks.NotModified;
					break;
			}

			n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
		}

		private void CloneIfShared(TWorkbookGlobals workbook)
		{
            workbook.d9f112f7b3848487fb23839572bb42e72.TileSize = new EmbossEffect(n65c08eeb356d4631af4f0639549f6a59.CanHandleType("lockStructure", false));
            if (n65c08eeb356d4631af4f0639549f6a59.CanHandleType("lockWindows", false)) workbook.d9f112f7b3848487fb23839572bb42e72.Atypes = new PropertySig(true);
            if (n65c08eeb356d4631af4f0639549f6a59.CanHandleType("lockRevision", false)) workbook.d9f112f7b3848487fb23839572bb42e72.YuiLoaderHttp = new MethodAction(true);

            // The workbookPassword attribute is read as a long and narrowed with checked, so a
            // value outside the int range throws OverflowException rather than wrapping. A nonzero
            // value is taken as the legacy short password form and the hashed attributes are then
            // ignored entirely.
            int password = checked((int)n65c08eeb356d4631af4f0639549f6a59.AddVariable("workbookPassword", 0L));
            if (password != 0)
            {
                workbook.d9f112f7b3848487fb23839572bb42e72.WaitTimeout = new LookupTable(password);
            }
            else
            {
                // The hashed form is only considered when no legacy password was present; an empty
                // or missing workbookHashValue leaves the protection password unset.
                string hashValue = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("workbookHashValue");
                if (!string.IsNullOrEmpty(hashValue))
                {
                    string algorithmName = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("workbookAlgorithmName");
                    string saltValue = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("workbookSaltValue");
                    // A missing workbookSpinCount reads as 0, so the hash settings are still built
                    // with zero iterations rather than rejected.
                    int spinCount = n65c08eeb356d4631af4f0639549f6a59.Remember("workbookSpinCount", 0);
                    workbook.d9f112f7b3848487fb23839572bb42e72.WaitTimeout = new LookupTable(algorithmName, hashValue, saltValue, spinCount);
                }
            }

            n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
		}

		internal void MissingColon()
		{
			n65c08eeb356d4631af4f0639549f6a59.CreateArea();
			while (n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
			{
				if (n65c08eeb356d4631af4f0639549f6a59.ReadEntryPoint() == "sst")
				{
                    GetSetting3();
                }
                else
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}

		private void GetSetting3()
		{
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			string endTag = n65c08eeb356d4631af4f0639549f6a59.PopToken();

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;

			while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(endTag))
			{
				switch (n65c08eeb356d4631af4f0639549f6a59.ReadEntryPoint())
				{
					case "si":
                        // Each si element becomes one shared string, appended in document order;
                        // cell values index into this list by position, so entries must never be
                        // skipped or reordered.
                        VerBuild.TestBsonSymbol(ProcessorMatch.IsRegistered(n65c08eeb356d4631af4f0639549f6a59, d192360fc20d2475180c7653269a50d43));
						break;
					case "extLst":
					default:
                        // Unknown children, including extLst, are kept as raw data rather than
                        // dropped so they can be preserved.
                        VerBuild.GetHandleType(new TKeptXmlElement(n65c08eeb356d4631af4f0639549f6a59));
						break;
				}
			}
		}

		internal void SkipIf(TWorkbookGlobals workbook)
		{
            // When the part is absent the reader flags it and nothing is assigned.
            n65c08eeb356d4631af4f0639549f6a59.ErrorMessage3();
			if (n65c08eeb356d4631af4f0639549f6a59.j4694346c3809485abdcc90a755891d84)
				return;
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
			// The whole element is stored as raw XML, not parsed.
			workbook.jb7c4564f45fc475997254e94589b8ea5 = n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
		}

		internal void TestLogicalNot(TWorkbookGlobals workbook)
		{
            n65c08eeb356d4631af4f0639549f6a59.GetSafeModel();
			if (n65c08eeb356d4631af4f0639549f6a59.j4694346c3809485abdcc90a755891d84)
				return;

			while (n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
			{
				if (n65c08eeb356d4631af4f0639549f6a59.DeleteMin() == "MapInfo")
					HasDefinedType(workbook.r09964663a4dd40bb86f1cbc845a24372);
				else
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}

		private void HasDefinedType(TXmlMap xmlMap)
		{
			xmlMap.SelectionNamespaces = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("SelectionNamespaces");
			
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			string endTag = n65c08eeb356d4631af4f0639549f6a59.PopToken();

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;

			while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(endTag))
			{
				switch (n65c08eeb356d4631af4f0639549f6a59.DeleteMin())
				{
					case "Schema":
						InsertRow(xmlMap.AddSchema());
						break;
					case "Map":
						EmitArrayLoad(xmlMap.AddMap());
						break;
					default:
						n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
						break;
				}
			}
		}

		/// <summary>
		/// Attributes are read before advancing, since they belong to the current element and are
		/// no longer available once the reader moves on.
		/// </summary>
		private void InsertRow(TXmlMapSchema schema)
		{
			schema.Id = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("ID");
			schema.SchemaRef = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("SchemaRef");
			schema.Namespace = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("Namespace");
			schema.Language = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("SchemaLanguage");
			
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;
			
			// A schema body is kept as its raw XML text; the final advance steps past the closing
			// tag.
			schema.Xml = n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
		}

		private void EmitArrayLoad(TXmlMapMap map)
		{
			// ID and ConnectionID default to 0 when missing.
			map.ID = n65c08eeb356d4631af4f0639549f6a59.FindFiles("ID", 0);
			map.Name = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("Name");
			map.RootElement = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("RootElement");
			map.SchemaID = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("SchemaID");
			map.ShowImportExportValidationErrors = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("ShowImportExportValidationErrors", false);
			map.AutoFit = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("AutoFit", false);
			map.Append = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("Append", false);
			map.PreserveSortAFLayout = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("PreserveSortAFLayout", false);
			map.PreserveFormat = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("PreserveFormat", false);
			
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			string endTag = n65c08eeb356d4631af4f0639549f6a59.PopToken();

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;

			while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(endTag))
			{
				if (n65c08eeb356d4631af4f0639549f6a59.DeleteMin() == "DataBinding")
				{
                    RangesChanged(map.DataBinding);
                } 
                else
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}

		private void RangesChanged(TXmlMapDataBinding dataBinding)
		{
			dataBinding.DataBindingName = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("DataBindingName");
			dataBinding.FileBinding = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("FileBinding", false);
			dataBinding.ConnectionID = n65c08eeb356d4631af4f0639549f6a59.FindFiles("ConnectionID", 0);
			dataBinding.FileBindingName = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("FileBindingName");
			// The load mode is narrowed with checked, so an out-of-range number throws instead of
			// wrapping; an in-range number with no matching enum member is still stored.
			dataBinding.DataBindingLoadMode = (TDataBindingLoadMode)checked((int)n65c08eeb356d4631af4f0639549f6a59.FindFiles("DataBindingLoadMode", 0));
			
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;
			
			dataBinding.Xml = n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			
			n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
		}

		internal void LoadLayout(TWorkbookGlobals workbook, TSheet target)
		{
			foreach (string partName in n65c08eeb356d4631af4f0639549f6a59.TestAddressOf(o40aaaec544214c338c7c1fe572f506dc.UriTemplate))
			{
                ShowStores(workbook, target, partName);
			}
		}

		private void ShowStores(TWorkbookGlobals workbook, TSheet target, string partName)
		{
			// Each pivot table part is opened separately and closed afterwards so the reader
			// returns to its previous part for the next iteration.
			n65c08eeb356d4631af4f0639549f6a59.CountIs2();
            n65c08eeb356d4631af4f0639549f6a59.ReadInto(partName, o40aaaec544214c338c7c1fe572f506dc.TestModelJson);
			while (n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
			{
				if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "pivotTableDefinition")
				{
					// A new pivot table entry is added to the target before it is filled, so a
					// failure while reading leaves a partly filled entry in the list.
					MasterDto pivotTable = target.IgnoreFinal.TestMerge();
					TestAsDouble(workbook, pivotTable);
				}
				else
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
            n65c08eeb356d4631af4f0639549f6a59.DoAsPostAsync();
		}

		private void TestAsDouble(TWorkbookGlobals workbook, MasterDto pivotTable)
		{
			pivotTable.ThreadCulture(n65c08eeb356d4631af4f0639549f6a59, workbook.t3e1d0843a56e484faed8273c45e68680);

		}

		internal void EndInvoke(TSheet target)
		{
			foreach (string partName in n65c08eeb356d4631af4f0639549f6a59.TestAddressOf(o40aaaec544214c338c7c1fe572f506dc.BlobsElement))
			{
				target.z0de07fca5b604059b8ce8d0f9a4a6722.IsDeleteRight(ProcessWrites(partName));
			}
		}

        private EnumMapper ProcessWrites(string partName)
        {
            // Each blob part is read whole as raw XML into one entry; the part is closed again
            // before the result is returned.
            n65c08eeb356d4631af4f0639549f6a59.CountIs2();
            n65c08eeb356d4631af4f0639549f6a59.ReadInto(partName, o40aaaec544214c338c7c1fe572f506dc.TestModelJson);
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            var result = new EnumMapper(n65c08eeb356d4631af4f0639549f6a59.XmlAndJson());
            n65c08eeb356d4631af4f0639549f6a59.DoAsPostAsync();
            return result;
        }

        internal void TestException()
		{
			// Nothing to do when no entries were collected.
			if (oaa290e8b4a7d427da9604f867e09bfff == null)
				return;
			for (int i = 0; i < oaa290e8b4a7d427da9604f867e09bfff.Count; i = checked(i + 1))
			{
                oaa290e8b4a7d427da9604f867e09bfff[i].ProviderPrompt.GetFormatters(d192360fc20d2475180c7653269a50d43, oaa290e8b4a7d427da9604f867e09bfff[i]);
			}
		}

		internal void IsTestMethod(TWorkbookGlobals workbook)
		{
            n65c08eeb356d4631af4f0639549f6a59.CreateServer();
			while (n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
			{
				if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "styleSheet")
				{
                    SetWindowPos(workbook);
                }
                else
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}

		private void SetWindowPos(TWorkbookGlobals workbook)
		{
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			string endTag = n65c08eeb356d4631af4f0639549f6a59.PopToken();

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;

			while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(endTag))
			{
				switch (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector())
				{
					case "borders":
						ValuesEquals(workbook);
						break;
					case "cellStyles":
						TranslateTake(workbook);
						break;
					case "cellStyleXfs":
						ZeroInOneOut(workbook);
						break;
					case "cellXfs":
						MessageTest(workbook);
						break;
					case "colors":
						IsLower(workbook);
						break;
					case "dxfs":
						CopyToEvents(workbook.bbd9ee7515c1646ecb777d518a9f9a49a);
						break;
					case "fills":
						Substitute10(workbook);
						break;
					case "fonts":
						CreateForSpan(workbook);
						break;
					case "numFmts":
						ParseUri(workbook);
						break;
					case "tableStyles":
						// Table styles are read starting from index 0.
						AddPolicies(workbook.fb71d9b9e41a44b248d510b1c378954b2, 0);
						break;
					default:
						// Unrecognised style sections are kept as raw data on the workbook so they
						// can be written back.
						workbook.TestMatches(new TKeptXmlElement(n65c08eeb356d4631af4f0639549f6a59));
						break;
				}
			}
		}

		private void TranslateTake(TWorkbookGlobals workbook)
		{
			if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
			{
				n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
				return;
			}

			string endTag = n65c08eeb356d4631af4f0639549f6a59.PopToken();

			if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
				return;

			while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(endTag))
			{
				if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "cellStyle")
				{
					// Each cellStyle entry is read and added in document order.
					workbook.m120d6e2bb2c249b8899a1f9957758b9c.Teardown(this.TheActionName());

				}
				else
					n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
			}
		}
	}
}
