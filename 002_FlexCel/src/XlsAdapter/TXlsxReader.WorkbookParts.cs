/*
 * Reads the workbook-level parts of an xlsx package into a TWorkbookGlobals, a TSheet or the
 * reader's own collections. The parts covered are the workbook element's children (external
 * references, file sharing, properties, protection, sheets, pivot caches), the shared string
 * table, custom XML maps, per-sheet pivot table and extra parts, and the styles sheet. Every
 * method works on the shared reader field. Element-level methods expect the reader to be
 * positioned on their element and leave it past that element's end. Entry methods first prepare
 * the reader (CreateArea, GetSafeModel, CreateServer, ErrorMessage3, or CountIs2 plus ReadInto)
 * and then loop over top-level elements with CreateFrom.
 */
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
		/// Each externalReference child adds its "id" value to externalReferences in document
		/// order, and duplicates are kept. Any other child is passed to XmlAndJson.
		/// </summary>
		private void SameValue(TWorkbookGlobals workbook, List<string> externalReferences)
		{
			// An empty element has no children, so one CreateFrom call moves past it and nothing
			// is added. The methods below that share this loop shape handle empty elements the
			// same way.
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			// The end tag taken here is what UpdateTab compares against to stop the loop at this
			// element's close. Inner elements are not confused with it because every child is
			// fully consumed inside the loop.
			string endTag = reader.PopToken();

			// If CreateFrom returns false the input has ended, so the loop is never entered.
			if (!reader.CreateFrom())
				return;

			while (!reader.UpdateTab(endTag))
			{
				if (reader.OpenIdSelector() == "externalReference")
				{
                    externalReferences.Add(reader.GetNextElement("id"));
                    reader.AsJEnumerable();
				}
				else
					reader.XmlAndJson();
			}
		}

		private void GetTsiToken(TWorkbookGlobals workbook)
		{
            reader.XmlAndJson();
		}

		private void NotACmd(TWorkbookGlobals workbook)
		{
			// A reservationPassword attribute also creates an empty TWriteProtRecord, so the
			// write-protect record exists only when a password is present. readOnlyRecommended
			// defaults to false when absent.
			string reservationPassword = reader.GetAttribute("reservationPassword");
			workbook.ubf92da9c2a064f46a7c7ab52a460352f.Impulse = new Interface(reader.CanHandleType("readOnlyRecommended", false), reservationPassword, reader.GetAttribute("userName"), true);
			if (reservationPassword != null)
				workbook.ubf92da9c2a064f46a7c7ab52a460352f.CommandStore = new TWriteProtRecord();
			reader.AsJEnumerable();
		}

		private void ServerStatus(TWorkbookGlobals workbook)
		{
			workbook.r90f73f6f61d5486291e13a00e9d0912b = reader.GetAttribute("codeName");
			// lastEdited defaults to 4 and rupBuild to -1 when the attributes are missing.
			workbook.k23234df6a00049d59619bdab6c99a5ba = TBofRecord.GetConverter(reader.IsCopyComplete("lastEdited", 4), reader.IsCopyComplete("rupBuild", -1));
			reader.AsJEnumerable();
		}

		private void GetFilesIn(TWorkbookGlobals workbook)
		{
            reader.XmlAndJson();
		}

		private void Dirname(TWorkbookGlobals workbook)
		{
            reader.XmlAndJson();
		}

		private void AddSnapshot(ref ObjectPool pivotCaches, bool flag)
		{
			// The pool is created through the ref parameter before the empty-element check. The
			// caller therefore always gets a non-null pool, even when there are no pivot caches.
			if (pivotCaches == null)
				pivotCaches = new ObjectPool();
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();

			if (!reader.CreateFrom())
				return;

			while (!reader.UpdateTab(endTag))
			{
				if (reader.DeleteMin() == "pivotCaches")
				{
					OnStatusLong(pivotCaches, flag);
				}
				else
					reader.XmlAndJson();
			}
		}

		private void OnStatusLong(ObjectPool pivotCaches, bool flag)
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();

			if (!reader.CreateFrom())
				return;

			while (!reader.UpdateTab(endTag))
			{
				if (reader.OpenIdSelector() == "pivotCache")
				{
					// The pool reads each pivotCache element itself from the reader. The flag is
					// passed through unchanged from AddSnapshot.
					pivotCaches.TestObjectId(reader, flag);
				}
				else
					reader.XmlAndJson();
			}
		}

		private void GetLastLine1(TWorkbookGlobals workbook)
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();

			if (!reader.CreateFrom())
				return;

			while (!reader.UpdateTab(endTag))
			{
				if (reader.OpenIdSelector() == "sheet")
				{
					SerializeCore(workbook);
				}
				else
					reader.XmlAndJson();
			}
		}

		private void SerializeCore(TWorkbookGlobals workbook)
		{
			// The state attribute is turned into option bits. For example, "hidden" gives 1 and
			// "veryHidden" gives 2, while "visible", a missing attribute or any other value gives
			// 0.
			int sheetOptions = 0;
			switch (reader.GetAttribute("state"))
			{
				case "hidden":
					sheetOptions |= 1;
					break;
				case "veryHidden":
					sheetOptions |= 2;
					break;
			}
			// The sheet is registered under its sheetId with its options, name and the "id" value.
			// Convert.ToInt32 turns a missing sheetId into 0 and throws FormatException on
			// non-numeric text.
			workbook.CompileExpr(Convert.ToInt32(reader.GetAttribute("sheetId"), CultureInfo.InvariantCulture), new TBoundSheetRecord(sheetOptions, reader.GetAttribute("name"), reader.GetNextElement("id")));
            reader.AsJEnumerable();
		}

		private void EnsureDateTime(TWorkbookGlobals workbook)
		{
            reader.XmlAndJson();
		}

		private void BatchAsync(TWorkbookGlobals workbook)
		{
            reader.XmlAndJson();
		}

		private void Detect(TWorkbookGlobals workbook)
		{
            reader.XmlAndJson();
		}

		private void ParseExternal(TWorkbookGlobals workbook)
		{
            reader.XmlAndJson();
		}

		private void CountDocs(TWorkbookGlobals workbook)
		{
			// A missing defaultThemeVersion reads as 0.
			int themeVersion = reader.Remember("defaultThemeVersion", 0);
			// When the defaultThemeVersion maps to a known theme that theme replaces the workbook
			// theme; then the theme part of the package, if any, is read over it through GetStoryboard
			// (a workbook may change the stock theme). The raw version number is kept below in either
			// case so it can be written back unchanged.
			if (TThemeRecord.ReadUnicode(themeVersion, out TThemeRecord theme))
			{
				workbook.ElementTypes = theme;
			}
			GetStoryboard(workbook.ElementTypes, true);

			workbook.q7d2381fbd90146a6add6a330e2233c0e.ThemeVersion = themeVersion;

			// The second argument of each CanHandleType call is the value used when the attribute
			// is absent. For example, autoCompressPictures, saveExternalLinkValues and
			// showInkAnnotation default to true.
			workbook.n0ac5a39eacb84219b34fc07e99ee8837 = reader.CanHandleType("autoCompressPictures", true);
			workbook.AnyOperand = reader.CanHandleType("backupFile", false);
			workbook.nb127e41aef514eaa9f9322836328cf76 = reader.CanHandleType("checkCompatibility", false);
			workbook.OpenBrace(reader.GetAttribute("codeName"), false);
			workbook.MarshalAs = reader.CanHandleType("date1904", false);
			// The book-extension record is created only if none exists, so values already stored
			// in it are kept while the fields below are overwritten.
			if (workbook.Hierarchy == null) workbook.Hierarchy = new TBookExtRecord();
			workbook.Hierarchy.j4c2472a6f5f8439a8bf1c29ab7ff91bd = reader.CanHandleType("filterPrivacy", false);
			workbook.Hierarchy.m2e74992dd6174f31b4aa6c29bd4a8b0d = reader.CanHandleType("hidePivotFieldList", false);
			workbook.Hierarchy.e8eab9e79f6a843968b66f4d43ecb61de = reader.CanHandleType("promptedSolutions", false);
			workbook.Hierarchy.tac5943203c1644afb37988d666b50183 = reader.CanHandleType("publishItems", false);
			workbook.Isinst = reader.CanHandleType("refreshAllConnections", false);
			workbook.g0fa4e68e39244de1a2c015ca98e2f11d = reader.CanHandleType("saveExternalLinkValues", true);
			// This value is stored inverted: it is true only when showBorderUnselectedTables is
			// explicitly "false".
			workbook.n9d9209f003bd43c993f7a52a194e7c76 = reader.CanHandleType("showBorderUnselectedTables", true) == false;
			workbook.Hierarchy.acd683ffd0d4d442f87080be45d9fa89f = reader.CanHandleType("showInkAnnotation", true);

			// Only "none" and "placeholders" change visibility. Any other or missing value shows
			// all objects.
			switch (reader.GetAttribute("showObjects"))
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
			workbook.Hierarchy.s9550552220864db09eaeaa14c16db0df = reader.CanHandleType("showPivotChartFilter", false);
			// "always" and "never" map to their own values. "userSet", a missing attribute or
			// anything else maps to NotModified.
			switch (reader.GetAttribute("updateLinks"))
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

			reader.AsJEnumerable();
		}

		private void CloneIfShared(TWorkbookGlobals workbook)
		{
            // lockStructure always produces a TileSize record, holding true or false. lockWindows
            // and lockRevision create their records only when true, so a false value leaves any
            // existing record in place.
            workbook.d9f112f7b3848487fb23839572bb42e72.TileSize = new EmbossEffect(reader.CanHandleType("lockStructure", false));
            if (reader.CanHandleType("lockWindows", false)) workbook.d9f112f7b3848487fb23839572bb42e72.Atypes = new PropertySig(true);
            if (reader.CanHandleType("lockRevision", false)) workbook.d9f112f7b3848487fb23839572bb42e72.YuiLoaderHttp = new MethodAction(true);

            // The checked cast throws OverflowException for values above int.MaxValue. A non-zero
            // legacy password takes precedence, and the hash attributes are then not read at all.
            int password = checked((int)reader.AddVariable("workbookPassword", 0L));
            if (password != 0)
            {
                workbook.d9f112f7b3848487fb23839572bb42e72.WaitTimeout = new LookupTable(password);
            }
            else
            {
                string hashValue = reader.GetAttribute("workbookHashValue");
                // Hash-based protection is stored only when workbookHashValue is non-empty. A
                // missing workbookSpinCount reads as 0.
                if (!string.IsNullOrEmpty(hashValue))
                {
                    string algorithmName = reader.GetAttribute("workbookAlgorithmName");
                    string saltValue = reader.GetAttribute("workbookSaltValue");
                    int spinCount = reader.Remember("workbookSpinCount", 0);
                    workbook.d9f112f7b3848487fb23839572bb42e72.WaitTimeout = new LookupTable(algorithmName, hashValue, saltValue, spinCount);
                }
            }

            reader.AsJEnumerable();
		}

		/// <summary>
		/// Scans the shared string part's top-level elements and hands the sst element to
		/// GetSetting3. Everything else goes to XmlAndJson.
		/// </summary>
		internal void MissingColon()
		{
			reader.CreateArea();
			while (reader.CreateFrom())
			{
				if (reader.ReadEntryPoint() == "sst")
				{
                    GetSetting3();
                }
                else
					reader.XmlAndJson();
			}
		}

		private void GetSetting3()
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();

			if (!reader.CreateFrom())
				return;

			while (!reader.UpdateTab(endTag))
			{
				// Each si element becomes one rich string appended to VerBuild, so a string's
				// index is its position among the si elements. Other children, extLst included,
				// are kept as TKeptXmlElement.
				switch (reader.ReadEntryPoint())
				{
					case "si":
                        VerBuild.TestBsonSymbol(TXlsxRichStringReader.IsRegistered(reader, xls));
						break;
					case "extLst":
					default:
                        VerBuild.GetHandleType(new TKeptXmlElement(reader));
						break;
				}
			}
		}

		/// <summary>
		/// After ErrorMessage3, a set j4694346c3809485abdcc90a755891d84 flag ends the method with
		/// the workbook untouched. Otherwise the XmlAndJson result of the first element is stored
		/// on the workbook.
		/// </summary>
		internal void SkipIf(TWorkbookGlobals workbook)
		{
            reader.ErrorMessage3();
			if (reader.j4694346c3809485abdcc90a755891d84)
				return;
			reader.CreateFrom();
			workbook.jb7c4564f45fc475997254e94589b8ea5 = reader.XmlAndJson();
		}

		/// <summary>
		/// Reads the custom XML mapping part the same way. Every MapInfo element is read into the
		/// workbook's single TXmlMap, so a second MapInfo adds to it.
		/// </summary>
		internal void TestLogicalNot(TWorkbookGlobals workbook)
		{
            reader.GetSafeModel();
			if (reader.j4694346c3809485abdcc90a755891d84)
				return;

			while (reader.CreateFrom())
			{
				if (reader.DeleteMin() == "MapInfo")
					HasDefinedType(workbook.r09964663a4dd40bb86f1cbc845a24372);
				else
					reader.XmlAndJson();
			}
		}

		private void HasDefinedType(TXmlMap xmlMap)
		{
			// SelectionNamespaces is read before the empty check, so it is set even when MapInfo
			// has no children.
			xmlMap.SelectionNamespaces = reader.GetAttribute("SelectionNamespaces");
			
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();

			if (!reader.CreateFrom())
				return;

			while (!reader.UpdateTab(endTag))
			{
				switch (reader.DeleteMin())
				{
					case "Schema":
						// AddSchema and AddMap create a new entry for each child element, in
						// document order.
						InsertRow(xmlMap.AddSchema());
						break;
					case "Map":
						EmitArrayLoad(xmlMap.AddMap());
						break;
					default:
						reader.XmlAndJson();
						break;
				}
			}
		}

		private void InsertRow(TXmlMapSchema schema)
		{
			schema.Id = reader.GetAttribute("ID");
			schema.SchemaRef = reader.GetAttribute("SchemaRef");
			schema.Namespace = reader.GetAttribute("Namespace");
			schema.Language = reader.GetAttribute("SchemaLanguage");
			
			// Unlike the looping readers, this body is taken whole. One CreateFrom enters it, one
			// XmlAndJson result becomes schema.Xml, and a final CreateFrom moves on. No end-tag
			// loop is used.
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			if (!reader.CreateFrom())
				return;
			
			schema.Xml = reader.XmlAndJson();
			
			reader.CreateFrom();
		}

		private void EmitArrayLoad(TXmlMapMap map)
		{
			// ID defaults to 0 when the attribute is missing.
			map.ID = reader.FindFiles("ID", 0);
			map.Name = reader.GetAttribute("Name");
			map.RootElement = reader.GetAttribute("RootElement");
			map.SchemaID = reader.GetAttribute("SchemaID");
			map.ShowImportExportValidationErrors = reader.CanHandleType("ShowImportExportValidationErrors", false);
			map.AutoFit = reader.CanHandleType("AutoFit", false);
			map.Append = reader.CanHandleType("Append", false);
			map.PreserveSortAFLayout = reader.CanHandleType("PreserveSortAFLayout", false);
			map.PreserveFormat = reader.CanHandleType("PreserveFormat", false);
			
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();

			if (!reader.CreateFrom())
				return;

			while (!reader.UpdateTab(endTag))
			{
				if (reader.DeleteMin() == "DataBinding")
				{
                    // Every DataBinding child is read into the same map.DataBinding object, so a
                    // later one overwrites the earlier values.
                    RangesChanged(map.DataBinding);
                } 
                else
					reader.XmlAndJson();
			}
		}

		private void RangesChanged(TXmlMapDataBinding dataBinding)
		{
			dataBinding.DataBindingName = reader.GetAttribute("DataBindingName");
			dataBinding.FileBinding = reader.CanHandleType("FileBinding", false);
			dataBinding.ConnectionID = reader.FindFiles("ConnectionID", 0);
			dataBinding.FileBindingName = reader.GetAttribute("FileBindingName");
			// A missing load mode reads as 0. The checked cast throws on values outside int range.
			dataBinding.DataBindingLoadMode = (TDataBindingLoadMode)checked((int)reader.FindFiles("DataBindingLoadMode", 0));
			
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			if (!reader.CreateFrom())
				return;
			
			// As in InsertRow, the inner content is kept as a single XmlAndJson result.
			dataBinding.Xml = reader.XmlAndJson();
			
			reader.CreateFrom();
		}

		internal void LoadLayout(TWorkbookGlobals workbook, TSheet target)
		{
			// Reads every part that TestAddressOf lists for queryClause.UriTemplate, one at a
			// time, into the target sheet.
			foreach (string partName in reader.TestAddressOf(queryClause.UriTemplate))
			{
                ShowStores(workbook, target, partName);
			}
		}

		private void ShowStores(TWorkbookGlobals workbook, TSheet target, string partName)
		{
			// The part is opened with CountIs2 and ReadInto and is closed with DoAsPostAsync only
			// after its elements are exhausted. This keeps each part's reading bracketed by the
			// same pair of calls.
			reader.CountIs2();
            reader.ReadInto(partName, queryClause.TestModelJson);
			while (reader.CreateFrom())
			{
				if (reader.OpenIdSelector() == "pivotTableDefinition")
				{
					// Each pivotTableDefinition creates a new pivot table on the target sheet
					// before its contents are read.
					TXlsxPivotTable pivotTable = target.IgnoreFinal.TestMerge();
					TestAsDouble(workbook, pivotTable);
				}
				else
					reader.XmlAndJson();
			}
            reader.DoAsPostAsync();
		}

		private void TestAsDouble(TWorkbookGlobals workbook, TXlsxPivotTable pivotTable)
		{
			pivotTable.ThreadCulture(reader, workbook.t3e1d0843a56e484faed8273c45e68680);

		}

		internal void EndInvoke(TSheet target)
		{
			foreach (string partName in reader.TestAddressOf(queryClause.BlobsElement))
			{
				// Each listed part is read whole into an EnumMapper and added to the target
				// sheet's collection, in the order TestAddressOf returns them.
				target.z0de07fca5b604059b8ce8d0f9a4a6722.IsDeleteRight(ProcessWrites(partName));
			}
		}

        private EnumMapper ProcessWrites(string partName)
        {
            reader.CountIs2();
            reader.ReadInto(partName, queryClause.TestModelJson);
            // Only the first element after positioning is captured. DoAsPostAsync then closes the
            // part as in ShowStores.
            reader.CreateFrom();
            var result = new EnumMapper(reader.XmlAndJson());
            reader.DoAsPostAsync();
            return result;
        }

        internal void TestException()
		{
			// With no entries collected, nothing runs. Otherwise each entry's ProviderPrompt
			// receives xls and that entry itself, in list order.
			if (context == null)
				return;
			for (int i = 0; i < context.Count; i = checked(i + 1))
			{
                context[i].ProviderPrompt.GetFormatters(xls, context[i]);
			}
		}

		internal void IsTestMethod(TWorkbookGlobals workbook)
		{
            // Scans the styles part and hands the styleSheet element to SetWindowPos.
            reader.CreateServer();
			while (reader.CreateFrom())
			{
				if (reader.OpenIdSelector() == "styleSheet")
				{
                    SetWindowPos(workbook);
                }
                else
					reader.XmlAndJson();
			}
		}

		private void SetWindowPos(TWorkbookGlobals workbook)
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();

			if (!reader.CreateFrom())
				return;

			while (!reader.UpdateTab(endTag))
			{
				// Each known child goes to its own reader. dxfs and tableStyles fill sub-objects
				// of the workbook, and the table styles reader is given 0. Unknown children are
				// kept on the workbook as TKeptXmlElement rather than dropped.
				switch (reader.OpenIdSelector())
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
						AddPolicies(workbook.fb71d9b9e41a44b248d510b1c378954b2, 0);
						break;
					default:
						workbook.TestMatches(new TKeptXmlElement(reader));
						break;
				}
			}
		}

		private void TranslateTake(TWorkbookGlobals workbook)
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();

			if (!reader.CreateFrom())
				return;

			while (!reader.UpdateTab(endTag))
			{
				if (reader.OpenIdSelector() == "cellStyle")
				{
					// TheActionName reads one cellStyle element, and its result is added to
					// StyleNames in document order.
					workbook.StyleNames.Teardown(this.TheActionName());

				}
				else
					reader.XmlAndJson();
			}
		}
	}
}
