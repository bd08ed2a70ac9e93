/*
 * Writes several parts of a spreadsheet Open XML package through the shared IsConverting writer:
 * XML maps, query tables, macro parts, custom, core and extended (app) properties, sheet comments
 * and VML drawings. Most part writers register a part name and content type with HasOverrides and
 * a relationship with ClearBundles, then write the root element and its body, and finish with
 * PrepareCommand. Workbook data comes from Structure, and document properties come from EventMap,
 * which WriteCore and WriteApp fill lazily when empty. Counters passed by ref keep part numbering
 * running across calls, and a VML part's body comes either from header/footer images or from
 * comment and drawing shapes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Ooxml Files
	internal partial class ModelBind
	{
		/// <summary>
		/// Writes a MapInfo element holding one Schema element per schema and one Map element per
		/// map, each Map with a nested DataBinding. Each opened element is closed by a later
		/// Diagnostics call, as the vector and HeadingPairs markers below show, so the order of
		/// those calls decides the nesting.
		/// </summary>
		private void WriteXml(TXmlMap xmlMap)
		{
			IsConverting.ToEditSpan("MapInfo", "", false, MockPipelines.AbstractMethod(false).TypeMode);
			IsConverting.CreatePush("SelectionNamespaces", xmlMap.SelectionNamespaces, false);
			for (int i = 0; i < xmlMap.SchemaCount; i++)
			{
				var sch = xmlMap.GetSchema(i);
				IsConverting.TestQueryNin("Schema", false);
				IsConverting.CopyTo("ID", sch.Id);
				IsConverting.CopyTo("SchemaRef", sch.SchemaRef);
				IsConverting.CopyTo("Namespace", sch.Namespace);
				IsConverting.CopyTo("SchemaLanguage", sch.Language);

				// A schema's raw XML body is emitted only when it has text; null or empty leaves
				// the Schema element with attributes only.
				if (!String.IsNullOrEmpty(sch.Xml))
				{
					IsConverting.Receive(sch.Xml);
				}
				IsConverting.Diagnostics();
			}

			for (int i = 0; i < xmlMap.MapCount; i++)
			{
				var map = xmlMap.GetMap(i);
				IsConverting.TestQueryNin("Map", false);
				IsConverting.AddSourceFile("ID", map.ID);
				IsConverting.CopyTo("Name", map.Name);
				IsConverting.CopyTo("RootElement", map.RootElement);
				IsConverting.CopyTo("SchemaID", map.SchemaID);
				IsConverting.ToDictionary("ShowImportExportValidationErrors", map.ShowImportExportValidationErrors);
				IsConverting.ToDictionary("AutoFit", map.AutoFit);
				IsConverting.ToDictionary("Append", map.Append);
				IsConverting.ToDictionary("PreserveSortAFLayout", map.PreserveSortAFLayout);
				IsConverting.ToDictionary("PreserveFormat", map.PreserveFormat);


				TXmlMapDataBinding dataBinding = map.DataBinding;
				IsConverting.TestQueryNin("DataBinding", false);
				IsConverting.CopyTo("DataBindingName", dataBinding.DataBindingName);
				IsConverting.ToDictionary("FileBinding", dataBinding.FileBinding);
				IsConverting.AddSourceFile("ConnectionID", dataBinding.ConnectionID);
				IsConverting.CopyTo("FileBindingName", dataBinding.FileBindingName);
				// The load mode enum is written as its integer value.
				IsConverting.ClassStart("DataBindingLoadMode", (int)dataBinding.DataBindingLoadMode);

				if (!String.IsNullOrEmpty(dataBinding.Xml))
				{
					IsConverting.Receive(dataBinding.Xml);
				}

				// The first call closes DataBinding and the second closes Map, so both are needed
				// to keep each map's elements balanced.
				IsConverting.Diagnostics();

				IsConverting.Diagnostics();
			}
			// Closes MapInfo after all schemas and maps.
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes one query table part for each entry in the collection. queryTableCount is shared
		/// with the caller and is incremented before use, so numbering continues across sheets: if
		/// the counter enters at 2, the first name here ends in 3.xml. pageNumber is not read.
		/// </summary>
		private void WriteQueryTables(NewImageDialog files, int pageNumber, RevisionClass contentTypeCollection, ref int queryTableCount)
		{
			for (int i = 0; i < files.GitExeName.DoIndent; i++)
			{
				queryTableCount++;
				// A null SystemFilename adds nothing to the concatenation, so the name is then
				// just the number and ".xml".
				string name = MockPipelines.SystemFilename?.ToString() + queryTableCount.ToString(CultureInfo.InvariantCulture) + ".xml";
				IsConverting.HasOverrides(name, "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml");
				IsConverting.ClearBundles(contentTypeCollection.Defaulto, UserIdProperty.Binary);
				WriteQueryTable(files.GitExeName[i]);
			}
		}

		/// <summary>
		/// The stored XML of the query table is emitted as it stands.
		/// </summary>
		private void WriteQueryTable(XrdsPublisher queryTable)
		{
			IsConverting.Receive(queryTable.CloudAnonSync);
		}

		/// <summary>
		/// Does nothing when the workbook has no macros, when the caller passes include as false,
		/// or when the item list is null or empty. Otherwise every item goes through TestTake2
		/// under the same name.
		/// </summary>
		private void WriteMacroParts(bool include)
		{
			if (!Structure.HasMacros() || !include)
				return;

			EditingMode[] items = Structure.RunUpdate();
			if (items == null)
				return;
			if (items.Length == 0)
				return;

			foreach (EditingMode item in items)
			{
				IsConverting.TestTake2(MockPipelines.Param.ToString(), item, true);
			}
		}

		/// <summary>
		/// Writes the custom properties part only when TaskName exists and its IntersectEdges check
		/// is true. The root element and its vt namespace are written here, and the properties
		/// themselves are written by TaskName.DeleteStreams into the same writer.
		/// </summary>
		private void WriteCustomProperties()
		{
			if (EventMap.TaskName == null || !EventMap.TaskName.IntersectEdges())
				return;

			IsConverting.HasOverrides(MockPipelines.MongoOID.ToString(), "application/vnd.openxmlformats-officedocument.custom-properties+xml");
			IsConverting.ClearBundles(null, UserIdProperty.WitRefName);
			IsConverting.TestContains("Properties", null, UserIdProperty.TheCookies);
			IsConverting.WithParentKey("xmlns", "vt", null, UserIdProperty.SendingSpeed);

			EventMap.TaskName.DeleteStreams(IsConverting);
			IsConverting.PrepareCommand();
		}

		/// <summary>
		/// Writes the core properties part. A missing property object is created from the workbook
		/// first, so callers need not prepare it. The dc, dcmitype, dcterms and xsi prefixes are
		/// declared on the root so the child elements can use them.
		/// </summary>
		private void WriteCore()
		{
			if (EventMap.CurrentStepIn == null)
				EventMap.CurrentStepIn = FetchRequest.Commands1(Structure);
			IsConverting.HasOverrides(MockPipelines.SignedRequest.ToString(), "application/vnd.openxmlformats-package.core-properties+xml");
			IsConverting.ClearBundles(null, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");

			IsConverting.TestContains("coreProperties", "cp", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
			IsConverting.WithParentKey("xmlns", "dc", null, "http://purl.org/dc/elements/1.1/");
			IsConverting.WithParentKey("xmlns", "dcmitype", null, "http://purl.org/dc/dcmitype/");
			IsConverting.WithParentKey("xmlns", "dcterms", null, "http://purl.org/dc/terms/");
			IsConverting.WithParentKey("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");

			WriteCoreProperties();
			IsConverting.PrepareCommand();
		}

		/// <summary>
		/// Only non-empty text values produce elements. The created and modified dates are always
		/// written, and the current UTC time is used whenever the matching flag is off or no stored
		/// date exists.
		/// </summary>
		private void WriteCoreProperties()
		{
			if (EventMap.CurrentStepIn != null)
			{
				WriteElementIfNotEmpty("title", "dc", EventMap.CurrentStepIn.TestModelXml);
				WriteElementIfNotEmpty("subject", "dc", EventMap.CurrentStepIn.EmailPlatform);
				WriteElementIfNotEmpty("creator", "dc", EventMap.CurrentStepIn.StreamingData);
				WriteElementIfNotEmpty("keywords", "cp", EventMap.CurrentStepIn.PapePolicies);
				WriteElementIfNotEmpty("description", "dc", EventMap.CurrentStepIn.Oauth2Version);
				// When LocalEndPoint is false, lastModifiedBy repeats the creator value rather
				// than a separate field.
				if (EventMap.CurrentStepIn.LocalEndPoint) WriteElementIfNotEmpty("lastModifiedBy", "cp", EventMap.CurrentStepIn.HTBOTTOM);
				else WriteElementIfNotEmpty("lastModifiedBy", "cp", EventMap.CurrentStepIn.StreamingData);
				if (EventMap.CurrentStepIn.CursorZoomIn.HasValue) WriteElementIfNotEmpty("lastPrinted", "cp", FlxDateTime.ToISO8601(EventMap.CurrentStepIn.CursorZoomIn.Value));

				DateTime now = GetCurrentTime();
				// Both the flag and a stored value are needed. If SIZEOF is true but OPERATOR is
				// null, the current time is used.
				DateTime created = EventMap.CurrentStepIn.SIZEOF && EventMap.CurrentStepIn.OPERATOR.HasValue ? EventMap.CurrentStepIn.OPERATOR.Value : now;
				WriteDate("created", "dcterms", created);
				DateTime modified = EventMap.CurrentStepIn.RegisterMap && EventMap.CurrentStepIn.ThrowSym.HasValue ? EventMap.CurrentStepIn.ThrowSym.Value : now;
				WriteDate("modified", "dcterms", modified);

				WriteElementIfNotEmpty("version", "cp", EventMap.CurrentStepIn.Retryex);
				WriteElementIfNotEmpty("category", "cp", EventMap.CurrentStepIn.TheWriterDef);
				WriteElementIfNotEmpty("contentStatus", "cp", EventMap.CurrentStepIn.HttpListener);
			}
		}

		/// <summary>
		/// Kept as one method so both dates take their fallback from the same source, always UTC.
		/// </summary>
		private DateTime GetCurrentTime()
		{
			return DateTime.UtcNow;
		}

		/// <summary>
		/// Writes the extended (app) properties part, creating the property object from the
		/// workbook when it is still null, then declaring the vt prefix used by the vector elements
		/// in the body.
		/// </summary>
		private void WriteApp()
		{
			if (EventMap.FConstant == null)
				EventMap.FConstant = FooWriter.SetAcl(Structure);
			IsConverting.HasOverrides(MockPipelines.TypeRole.ToString(), "application/vnd.openxmlformats-officedocument.extended-properties+xml");
			IsConverting.ClearBundles(null, UserIdProperty.Upgrade);
			IsConverting.TestContains("Properties", null, UserIdProperty.IdDictionary);
			IsConverting.WithParentKey("xmlns", "vt", null, UserIdProperty.SendingSpeed);
			WriteAppProperties();
			IsConverting.PrepareCommand();
		}

		/// <summary>
		/// Element order is fixed: Application, DocSecurity, HeadingPairs, TitlesOfParts, the
		/// optional text fields, then AppVersion.
		/// </summary>
		private void WriteAppProperties()
		{
			// The stored application name replaces the default text only when ZeroEvent is set and
			// the name is not null.
			string app = EventMap.CurrentStepIn.ZeroEvent && EventMap.CurrentStepIn.AppDomains != null ? EventMap.CurrentStepIn.AppDomains : "FlexCel Studio for .NET";
			IsConverting.NaturalPaging("Application", app);
			IsConverting.NaturalPaging("DocSecurity", GetDocSecurity());

			WriteHeadingPairs();
			WriteTitlesOfParts();

			if (EventMap.FConstant != null)
			{
				WriteElementIfNotEmpty("Template", EventMap.FConstant.EmptyStream);
				WriteElementIfNotEmpty("Manager", EventMap.FConstant.RemainingSeats);
				WriteElementIfNotEmpty("Company", EventMap.FConstant.Associate);
				WriteElementIfNotEmpty("HyperlinkBase", EventMap.FConstant.MasterBus);
			}

			WriteElementIfNotEmpty("AppVersion", GetAppVersion());
		}

		/// <summary>
		/// Formats the library assembly's version as a two-digit major and a four-digit minor part.
		/// For example, version 6.2 gives "06.0002". The build and revision parts are dropped.
		/// </summary>
		private string GetAppVersion()
		{
			Version v = AssemblyHelper.GetFlexCelAssembly().GetName().Version;
			return v.Major.ToString("00") + "." + v.Minor.ToString("0000");
		}

		/// <summary>
		/// Overload without a namespace prefix, used for the app properties. Null and empty values
		/// are both skipped.
		/// </summary>
		private void WriteElementIfNotEmpty(string elementName, string elementValue)
		{
			if (!String.IsNullOrEmpty(elementValue))
				IsConverting.MinusKey1(elementName, elementValue, false);
		}

		/// <summary>
		/// Prefixed overload used for the core properties, such as dc:title. It writes the element
		/// with text content, or nothing at all for null or empty values.
		/// </summary>
		private void WriteElementIfNotEmpty(string elementName, string ns, string elementValue)
		{
			if (!String.IsNullOrEmpty(elementValue))
			{
				IsConverting.GetResults(elementName, ns, true);
				IsConverting.SetParameter(elementValue, false);
				IsConverting.Diagnostics();
			}
		}

		/// <summary>
		/// Writes a date element typed as dcterms:W3CDTF through an xsi:type attribute, with the
		/// date as ISO 8601 text.
		/// </summary>
		private void WriteDate(string elementName, string dateNs, DateTime date)
		{
			IsConverting.GetResults(elementName, dateNs, true);
			IsConverting.WithParentKey("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "dcterms:W3CDTF");
			IsConverting.SetParameter(FlxDateTime.ToISO8601(date), false);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes one heading pair made of the label "Worksheets" and the count of visible sheets,
		/// as an i4 value. The vector size is 2 because exactly those two variants follow.
		/// </summary>
		private void WriteHeadingPairs()
		{
			IsConverting.OpenScope("HeadingPairs");
			const int c = 2;

			IsConverting.GetResults("vector", "vt", false);
			IsConverting.CopyTo("baseType", "variant");
			IsConverting.ClassStart("size", c);

			IsConverting.GetResults("variant", "vt", false);
			IsConverting.GetResults("lpstr", "vt", false);
			IsConverting.BinaryGcd("Worksheets");
			IsConverting.Diagnostics();
			IsConverting.Diagnostics();

			IsConverting.GetResults("variant", "vt", false);
			IsConverting.GetResults("i4", "vt", false);
			IsConverting.BinaryGcd(Structure.SheetCountVisible.ToString());
			IsConverting.Diagnostics();
			IsConverting.Diagnostics();

			IsConverting.Diagnostics(); //vector

			// The count written here must agree with the number of titles written by
			// WriteTitlesOfParts.
			IsConverting.Diagnostics(); //HeadingPairs

		}

		/// <summary>
		/// Lists the names of visible sheets only. The declared size is SheetCountVisible, and the
		/// loop emits one lpstr for each sheet whose state is exactly Visible, so hidden and very
		/// hidden sheets are left out of both.
		/// </summary>
		private void WriteTitlesOfParts()
		{
			IsConverting.OpenScope("TitlesOfParts");

			IsConverting.GetResults("vector", "vt", false);
			IsConverting.CopyTo("baseType", "lpstr");
			IsConverting.ClassStart("size", Structure.SheetCountVisible);

			// Sheet indexes here are 1-based, running from 1 to SheetCount inclusive.
			for (int i = 1; i <= Structure.SheetCount; i++)
			{
				if (Structure.GetSheetVisible(i) != TXlsSheetVisible.Visible)
					continue;
				IsConverting.GetResults("lpstr", "vt", false);
				IsConverting.SetParameter(Structure.GetSheetName(i), false);
				IsConverting.Diagnostics();
			}
			IsConverting.Diagnostics();
			IsConverting.Diagnostics(); //TitlesOfParts
		}

		/// <summary>
		/// Builds a bit mask: workbook password gives 1, recommend read-only gives 2, shared
		/// workbook password gives 8. For example, a password plus read-only gives 3, and all three
		/// give 11. With none set it returns "0".
		/// </summary>
		private string GetDocSecurity()
		{
			int realSecurity = 0;
			if (Structure.Protection.HasWorkbookPassword) realSecurity |= 1;

			if (Structure.Protection.RecommendReadOnly) realSecurity |= 2;

			if (Structure.Protection.HasSharedWorkbookPassword) realSecurity |= 8;

			return realSecurity.ToString();
		}

		/// <summary>
		/// Writes the comments part for one sheet, named from the sheet id. For example, sheetId 4
		/// gives /xl/comments4.xml. The body follows the fixed order authors, comment list, then
		/// extra data.
		/// </summary>
		private void WriteComments(NewImageDialog files, int sheetId, RevisionClass ctresult, TXlsxBandFormat authors)
		{
			string commentName = "/xl/comments" + sheetId.ToString(CultureInfo.InvariantCulture) + ".xml";
			IsConverting.HasOverrides(commentName, "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml");
			IsConverting.ClearBundles(ctresult.Defaulto, UserIdProperty.MinValue);
			IsConverting.CloseAsync("comments", false);
			WriteComments(files, authors);
			IsConverting.PrepareCommand();
		}

		private void WriteComments(NewImageDialog files, TXlsxBandFormat authors)
		{
			WriteAuthors(authors);
			WriteCommentList(files, authors);
			WriteExtraCommentData(files.Journal);
		}

		private void WriteAuthors(TXlsxBandFormat authors)
		{
			IsConverting.TestQueryNin("authors", false);
			WriteAuthorList(authors);
			IsConverting.Diagnostics();
		}

		private void WriteAuthorList(TXlsxBandFormat authors)
		{
			foreach (string author in authors.MixinWithArgs())
			{
				IsConverting.NaturalPaging("author", author);
			}
		}

		/// <summary>
		/// Outer index j selects a row list in Journal and k walks the comments within that row, so
		/// comments come out grouped by row in list order.
		/// </summary>
		private void WriteCommentList(NewImageDialog files, TXlsxBandFormat authors)
		{
			IsConverting.TestQueryNin("commentList", false);

			for (int j = 0; j < files.Journal.BoundType; j++)
			{
				GridFileStream cl = files.Journal.EnumDiff(j);
				for (int k = 0; k < cl.Count; k++)
				{
					NancyContext comment = cl[k];

					WriteComment(authors, j, comment);
				}
			}

			IsConverting.Diagnostics();
		}

		private void WriteComment(TXlsxBandFormat authors, int j, NancyContext comment)
		{
			FilterInput txo = comment.ScrollViewer;

			IsConverting.OpenScope("comment");
			// Both the row index j and the stored column are 0-based, so 1 is added to each. Row
			// 0, column 2 becomes TCellAddress(1, 3).
			IsConverting.GetArgs("ref", new TCellAddress(j + 1, comment.SecondaryColor + 1));
			// authorId is the index that authors.MakeGeneric returns for this comment's author,
			// tied to the order in which WriteAuthorList wrote the names.
			IsConverting.ClassStart("authorId", authors.MakeGeneric(txo.BuildBehavior()));

			// The shapeId attribute is written only when InlineI is set, using the id of the shape
			// attached to the comment.
			if (UserIdProperty.InlineI)
				IsConverting.ClassStart("shapeId", (int)txo.TrimEnd().MyClassCleanup());

			WriteText(txo);
			WriteCommentProperties(txo);

			IsConverting.Diagnostics();
		}

		private void WriteText(FilterInput txo)
		{
			IsConverting.TestQueryNin("text", false);
			IsConverting.AddImage(txo.IsNestedType(), Structure, SettingsStream);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes an empty commentPr element. The txo argument is not read.
		/// </summary>
		private void WriteCommentProperties(FilterInput txo)
		{
			IsConverting.OpenScope("commentPr");
			IsConverting.Diagnostics();
		}

		private void WriteExtraCommentData(TryCatch comments)
		{
			IsConverting.ScrollIntoView(comments.BytesRead);
		}

		/// <summary>
		/// Writes one VML drawing part. drawingIndex is shared with the caller; its current value
		/// names this part and it is then advanced, so the next call gets the next number.
		/// </summary>
		private void WriteVml(bool headerFooterImages, NewImageDialog files, ref int drawingIndex, RevisionClass ctresult)
		{
			string vmlName = GetVmlDrawingPartName(drawingIndex);
			drawingIndex++;

			IsConverting.HasOverrides(vmlName, "application/vnd.openxmlformats-officedocument.vmlDrawing");
			IsConverting.ClearBundles(ctresult.Defaulto, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing");
			IsConverting.TestContains("xml", null, null);
			IsConverting.WithParentKey("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
			IsConverting.WithParentKey("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
			IsConverting.WithParentKey("xmlns", "x", null, "urn:schemas-microsoft-com:office:excel");
			IsConverting.GetResults("shapelayout", "o", false);
			IsConverting.WithParentKey("v", "ext", null, "edit");
			IsConverting.GetResults("idmap", "o", false);
			IsConverting.WithParentKey("v", "ext", "urn:schemas-microsoft-com:vml", "edit");
			// The id list comes from the image collection for header/footer images, or from the
			// drawing collection otherwise, and the same flag picks the body writer below.
			Assumes data = headerFooterImages ? files.Label4 : files.EmptyParams;
			IsConverting.CopyTo("data", GetIdList(data));
			IsConverting.Diagnostics();
			IsConverting.Diagnostics();

			if (headerFooterImages)
				WriteImagesVml(files);
			else
				WriteCommentsVml(files);
			IsConverting.PrepareCommand();
		}

		private static string GetVmlDrawingPartName(int i)
		{
			return "/xl/drawings/vmlDrawing" + i.ToString(CultureInfo.InvariantCulture) + ".vml";
		}

		/// <summary>
		/// Joins the ids with commas and no spaces. For example, [1, 2, 3] gives "1,2,3", [5] gives
		/// "5", and an empty array gives an empty string.
		/// </summary>
		private string GetIdList(Assumes idList)
		{
			int[] ids = idList.HasAlias();
			if (ids.Length == 1)
				return ids[0].ToString(CultureInfo.InvariantCulture);

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < ids.Length; i++)
			{
				if (i != 0)
					sb.Append(',');
				sb.Append(ids[i].ToString(CultureInfo.InvariantCulture));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Sets the writer's Example value to "v" for the shape output and always restores the
		/// previous value in finally, so an exception cannot leave the changed value behind for
		/// later parts.
		/// </summary>
		private void WriteCommentsVml(NewImageDialog files)
		{
			string rootName = IsConverting.Example;
			IsConverting.Example = "v";
			try
			{
				// Comment shapes are written before drawing shapes.
				WriteCommentsVmlShapes(files);
				WriteDrawingVmlShapes(files);
			}
			finally
			{
				IsConverting.Example = rootName;
			}
		}

		private void WriteImagesVml(NewImageDialog files)
		{
			string rootName = IsConverting.Example;
			IsConverting.Example = "v";
			try
			{
				WriteShapeType(files);
				WriteShapes(files);
			}
			finally
			{
				IsConverting.Example = rootName;
			}
		}

		private void WriteCommentsVmlShapes(NewImageDialog files)
		{
			for (int j = 0; j < files.Journal.BoundType; j++)
			{
				GridFileStream cl = files.Journal.EnumDiff(j);
				for (int k = 0; k < cl.Count; k++)
				{
					NancyContext comment = cl[k];
					WriteCommentVmlShape(j, comment, files);
				}
			}
		}

		/// <summary>
		/// Comments without an attached shape are skipped. The row and stored column identify the
		/// cell for the shared shape writer, and the final true is passed as given.
		/// </summary>
		private void WriteCommentVmlShape(int row, NancyContext comment, NewImageDialog files)
		{
			FilterInput txo = comment.ScrollViewer;
			TailWriter shape = txo.TrimEnd();
			if (shape == null)
				return;

			TShapeOptionList sol = shape.FindMembers();
			y1a09219579e548be8b62b14e1bcf8faa(row, comment.SecondaryColor, TObjectType.Comment, files, shape, txo.GetBottom(row, comment.SecondaryColor, files), txo.CreatePool(), txo.ToJsonBytes(), sol, true);
		}

		/// <summary>
		/// Null entries in the drawing collection are skipped.
		/// </summary>
		private void WriteDrawingVmlShapes(NewImageDialog files)
		{
			for (int i = 0; i < files.EmptyParams.IsWriteable; i++)
			{
				SchemaScope shapeObj = files.EmptyParams.DuplicateToken(i);
				if (shapeObj != null)
				{
					WriteDrawingVmlShape(files, shapeObj);
				}
			}
		}

		/// <summary>
		/// Writes one drawing object as a VML shape. For a group it first recurses into the
		/// children, then still checks the group itself.
		/// </summary>
		private void WriteDrawingVmlShape(NewImageDialog files, SchemaScope shapeObj)
		{
			TwoController obj = shapeObj.Editor as TwoController;
			if (obj == null)
				return;

			if (obj.SingleEntry == TObjectType.Group)
			{
				NewsSkillState group = shapeObj.ActualPolicies.ActualPolicies;
				// Children are read from index 1, so entry 0 is never visited. A CeilFunction
				// child is replaced by its first entry before its shape is looked up.
				for (int i = 1; i < group.PageLocation.ViewportHeight; i++)
				{
					NewsSkillState child = group.CurrentEntries[i] as NewsSkillState;
					if (child is CeilFunction)
						child = child.CurrentEntries[0] as NewsSkillState;
					SchemaScope childShape = child.LessThanTest<SchemaScope>();
					WriteDrawingVmlShape(files, childShape);
				}
			}

			// Only objects that TestTryCatch accepts are written; the others return after their
			// children are handled.
			if (!files.EmptyParams.TestTryCatch(obj))
				return;

			TailWriter shape = shapeObj.ActualPolicies.LessThanTest<TailWriter>();
			TClientAnchor anchor;
			// When no shape record exists, the anchor comes from the EdmType entry if one is
			// found, or else from a default TClientAnchor, and an empty option list is used.
			if (shape == null)
			{
				EdmType anchorSource = shapeObj.ActualPolicies.LessThanTest<EdmType>();
				if (anchorSource == null)
					anchor = new TClientAnchor();
				else
					anchor = anchorSource.CreateCommands();
			}
			else
			{
				anchor = Assumes.NumberConst(shape, Structure);
			}

			TShapeOptionList sol = shape == null ? new TShapeOptionList() : shape.FindMembers();
			// Row and column -1 mark a shape that is not tied to a comment cell.
			y1a09219579e548be8b62b14e1bcf8faa(-1, -1, obj.SingleEntry, files, shape, anchor, shapeObj, shapeObj.ActualPolicies.LessThanTest<MainPage>(), sol, true);
		}

		/// <summary>
		/// Writes a single shapetype that the image shapes refer to: WriteShape's type attribute is
		/// the same id text prefixed with '#'.
		/// </summary>
		private void WriteShapeType(NewImageDialog files)
		{
			IsConverting.TestQueryNin("shapetype", false);
			IsConverting.CopyTo("id", "\0t75");
			IsConverting.CopyTo("coordsize", "21600,21600");
			IsConverting.WithParentKey("o", "spt", null, "75");
			IsConverting.WithParentKey("o", "preferrelative", null, "t");
			IsConverting.CopyTo("path", "m@4@5l@4@11@9@11@9@5xe");
			IsConverting.CopyTo("filled", "f");
			IsConverting.CopyTo("stroked", "f");
			IsConverting.TestQueryNin("stroke", false);
			IsConverting.CopyTo("joinstyle", "miter");
			IsConverting.Diagnostics();
			IsConverting.TestQueryNin("formulas", false);
			// VML formulas refer to earlier ones by position (@0 is the first), so reordering or
			// removing any Eq call changes the meaning of the ones after it.
			Eq("if lineDrawn pixelLineWidth 0");
			Eq("sum @0 1 0");
			Eq("sum 0 0 @1");
			Eq("prod @2 1 2");
			Eq("prod @3 21600 pixelWidth");
			Eq("prod @3 21600 pixelHeight");
			Eq("sum @0 0 1");
			Eq("prod @6 1 2");
			Eq("prod @7 21600 pixelWidth");
			Eq("sum @8 21600 0");
			Eq("prod @7 21600 pixelHeight");
			Eq("sum @10 21600 0");
			IsConverting.Diagnostics();
			IsConverting.TestQueryNin("path", false);
			IsConverting.WithParentKey("o", "extrusionok", null, "f");
			IsConverting.CopyTo("gradientshapeok", "t");
			IsConverting.WithParentKey("o", "connecttype", null, "rect");
			IsConverting.Diagnostics();
			IsConverting.GetResults("lock", "o", false);
			IsConverting.WithParentKey("v", "ext", null, "edit");
			IsConverting.CopyTo("aspectratio", "t");
			IsConverting.Diagnostics();
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes one f element with the formula text in its eqn attribute.
		/// </summary>
		private void Eq(string content)
		{
			IsConverting.TestQueryNin("f", false);
			IsConverting.CopyTo("eqn", content);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes one image shape per non-null header/footer image. The image index comes from the
		/// shape's pib option and is shifted by CreditText when ControllerName exists.
		/// </summary>
		private void WriteShapes(NewImageDialog files)
		{
			for (int i = 0; i < files.Label4.IsConstrained; i++)
			{
				TailWriter shape = files.Label4.GetHotkey(i);
				if (shape == null) continue;
				TXlsImgType imgType = shape.MinusKey2(TShapeOption.pib);
				int imageIndex = shape.IgnoreOutput(TShapeOption.pib);

				if (RemoteProxy.ReferenceList.UserAgent.ControllerName != null)
					imageIndex += RemoteProxy.ReferenceList.UserAgent.ControllerName.CreditText;

				string fileName = ArrayChunk.ReadYaml(imgType);
				DateRange.TestWriteTo(IsConverting, fileName, imageIndex, null, false);
				WriteShape(shape, i, imageIndex, fileName);
			}
		}

		/// <summary>
		/// The size is converted from pixels to points at 72/96. For example, 96 by 48 gives 72pt
		/// by 36pt. z-index is the 0-based loop position plus 1.
		/// </summary>
		private void WriteShape(TailWriter shape, int j, int imageIndex, string fileName)
		{
			IsConverting.OpenScope("shape");
			IsConverting.CopyTo("id", shape.CurrentPC);
			IsConverting.WithParentKey("o", "spid", null, "\0s" + shape.MyClassCleanup().ToString(CultureInfo.InvariantCulture));
			IsConverting.CopyTo("type", "#\0t75");
			THeaderOrFooterAnchor r = shape.WriteAclRoles();

			IsConverting.CopyTo("style",
				"position:absolute;margin-left:0;margin-top:0;width:" + (r.Width * 72d / 96d).ToString(CultureInfo.InvariantCulture) + "pt;height:" + (r.Height * 72d / 96d).ToString(CultureInfo.InvariantCulture) + "pt;" +
				"z-index:" + Convert.ToString(j + 1, CultureInfo.InvariantCulture));
			// preferrelative="f" is written only when NumberToLimit is false; otherwise the
			// attribute is left out.
			if (!shape.NumberToLimit)
			{
				IsConverting.WithParentKey("o", "preferrelative", null, "f");
			}
			WriteShape(shape, imageIndex, fileName);
			IsConverting.GetResults("lock", "o", false);
			IsConverting.WithParentKey("v", "ext", null, "edit");
			IsConverting.CopyTo("rotation", "t");
			// aspectratio="f" is added only when SnapshotAge is false.
			if (!shape.SnapshotAge)
				IsConverting.CopyTo("aspectratio", "f");
			IsConverting.Diagnostics();

			IsConverting.Diagnostics();
		}

		private void WriteShape(TailWriter shape, int i, string fileName)
		{
			IsConverting.OpenScope("imagedata");
			WriteImageData(shape, i, fileName);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// The image index must be positive; 0 or below throws an internal error before anything is
		/// written. The relationship id from VisitChoice goes into o:relid, and the value
		/// adjustments are written only when they differ from their defaults.
		/// </summary>
		private void WriteImageData(TailWriter ident, int i, string fileName)
		{
			if (i <= 0) FlxMessages.ThrowException(FlxErr.ErrInternal);

			string picture = ArrayChunk.TestToBson(IsConverting, fileName, i);
			IsConverting.WithParentKey("o", "relid", null, IsConverting.VisitChoice(IsConverting.RotationY, picture, false));
			IsConverting.WithParentKey("o", "title", null, ident.ValuePlusOne);

			TCropArea c = ident.ImageAlign;
			WriteCrop("croptop", c.CropFromTop, 0);
			WriteCrop("cropbottom", c.CropFromBottom, 0);
			WriteCrop("cropleft", c.CropFromLeft, 0);
			WriteCrop("cropright", c.CropFromRight, 0);
			WriteCrop("blacklevel", ident.ExpiredMessage, 0);
			// Gain's default is 65536 rather than 0, so that value is omitted.
			WriteCrop("gain", ident.LuisResult, 65536);
			WriteCrop("gamma", ident.IsAbstract, 0);

			// -1 means no chroma key. Any other value is turned into an HTML color string.
			if (ident.CursorIds != -1)
			{
				string s = THtmlColors.GetColor(TUIColor.ShortName((int)ident.CursorIds));
				IsConverting.CopyTo("chromakey", s);
			}
			if (ident.IsWarning)
				IsConverting.CopyTo("grayscale", "t");

			if (ident.Heading)
				IsConverting.CopyTo("bilevel", "t");
		}

		/// <summary>
		/// Writes a value with an "f" suffix only when it differs from the default. For example,
		/// 1200 with default 0 gives "1200f", and 0 writes nothing.
		/// </summary>
		private void WriteCrop(string name, int value, int defaultValue)
		{
			if (value == defaultValue)
				return;

			IsConverting.CopyTo(name, value.ToString(CultureInfo.InvariantCulture) + "f");
		}

	}
	#endregion
}
