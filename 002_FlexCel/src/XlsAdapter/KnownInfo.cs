/*
 * Turns an XML string into a TDataConnections collection. GetServices encodes the text as UTF-16
 * into a memory stream, opens a DotClass reader over it and passes it to ExecuteHandler, which
 * looks for "connections" elements. Below that, each nested element level has its own method. Each
 * one reads its attributes first, then walks its children, adding connection, web-table,
 * text-field and parameter entries to the object being built. All methods share one reader, and
 * each caller's loop tests that reader's state after every call, so the order in which methods
 * move the reader matters.
 */
namespace FlexCel.XlsAdapter
{
	internal class KnownInfo
	{
		/// <summary>
		/// Returns null for a null or empty string. Otherwise it returns a collection, which is
		/// empty when no "connections" element is found. Shared2 is passed straight to
		/// DotClass.ColumnInt64.
		/// </summary>
		public FlexCel.Core.TDataConnections GetServices(string RESULTInputSubst, bool Shared2)
		{
			if (string.IsNullOrEmpty(RESULTInputSubst))
			{
				return null;
			}

			// Encoding.Unicode gives UTF-16 little-endian bytes. Both the stream and the reader
			// are disposed when the using blocks end, including when reading throws.
			using (System.IO.MemoryStream Stream = new System.IO.MemoryStream(System.Text.Encoding.Unicode.GetBytes(RESULTInputSubst)))
			{
				using (DotClass Xml = DotClass.ColumnInt64(Stream, Shared2))
				{
					// DoNotWrap is set from the reader's own MetaRead before any element is read,
					// so it holds for the whole walk.
					Xml.DoNotWrap = Xml.MetaRead.SignInButton;
					return ExecuteHandler(Xml);
				}
			}
		}

		/// <summary>
		/// Calls BindSingle until it returns false; any name other than "connections" goes to
		/// KeyToKeyInput. If several "connections" elements appear, they all add to the same
		/// collection.
		/// </summary>
		private FlexCel.Core.TDataConnections ExecuteHandler(DotClass XmlReader)
		{
			FlexCel.Core.TDataConnections Connections = new FlexCel.Core.TDataConnections();

			while (XmlReader.BindSingle())
			{
				switch (XmlReader.WriteObjectId())
				{
					case "connections":
					OpenAsync(XmlReader, Connections);
					break;

					default:
					XmlReader.KeyToKeyInput();
					break;
				}
			}
			return Connections;
		}

		/// <summary>
		/// Adds one entry to Connections0 for each "connection" child, in document order.
		/// </summary>
		private void OpenAsync(DotClass Reader, FlexCel.Core.TDataConnections Connections0)
		{
			// When Values3 is true, a single BindSingle call is made and no children are read, so
			// nothing is added.
			if (Reader.Values3)
			{
				Reader.BindSingle();
				return;
			}

			// The loop below ends only when TestTwoClauses reports true for this saved value, so
			// it must be taken before BindSingle moves the reader. The same save, advance and loop
			// pattern repeats in CompileStub, BuildAnyQuery, FillEllipse, WithinPolygon,
			// MarshalAsI4 and TestPlugins.
			string SavedDepth = Reader.JoinKeywordFor();

			// If BindSingle reports no more input, the method returns and nothing is added.
			if (!Reader.BindSingle())
			{
				return;
			}

			// Each branch calls a reader method before the next test. A new case must do the same,
			// or the loop never reaches its end condition.
			while (!Reader.TestTwoClauses(SavedDepth))
			{
				switch (Reader.WriteObjectId())
				{
					case "connection":
					Connections0.Add(CompileStub(Reader));
					break;

					default:
					Reader.KeyToKeyInput();
					break;
				}
			}
		}

		/// <summary>
		/// Attributes are read while the reader is still where the caller left it, before this
		/// method makes any BindSingle call.
		/// </summary>
		private FlexCel.Core.TDataConnection CompileStub(DotClass Reader0)
		{
			FlexCel.Core.TDataConnection Result = new FlexCel.Core.TDataConnection();
			// Missing numeric attributes take the default passed as the second argument.
			// reconnectionMethod defaults to 1, while type and interval default to 0.
			Result.ID = Reader0.ComputeIndex("id", 0);
			Result.SourceFile = Reader0.GetAttribute("sourceFile");
			Result.OdcFile = Reader0.GetAttribute("odcFile");
			Result.KeepAlive = Reader0.ToHashSet("keepAlive", false);
			Result.Interval = Reader0.ComputeIndex("interval", 0);
			Result.Name = Reader0.GetAttribute("name");
			Result.Description = Reader0.GetAttribute("description");
			// Casting an int to an enum does no range check, so a number with no matching member
			// is stored unchanged as an enum value.
			Result.ConnectionType = (FlexCel.Core.TDataConnectionType)(int)Reader0.ComputeIndex("type", 0);
			Result.ReconnectionMethod = (FlexCel.Core.TDataConnectionReconnectionMethod)(int)Reader0.ComputeIndex("reconnectionMethod", 1);
			// In an unchecked context the byte cast keeps only the low 8 bits, so
			// refreshedVersion="300" would give 44.
			Result.RefreshedVersion = (byte)Reader0.AllSettings1("refreshedVersion", 0);
			Result.MinRefreshableVersion = (byte)Reader0.AllSettings1("minRefreshableVersion", 0);
			Result.SavePassword = Reader0.ToHashSet("savePassword", false);
			Result.IsNew = Reader0.ToHashSet("new", false);
			Result.Deleted = Reader0.ToHashSet("deleted", false);
			Result.OnlyUseConnectionFile = Reader0.ToHashSet("onlyUseConnectionFile", false);
			Result.Background = Reader0.ToHashSet("background", false);
			Result.RefreshOnLoad = Reader0.ToHashSet("refreshOnLoad", false);
			Result.SaveData = Reader0.ToHashSet("saveData", false);
			Result.Credentials = GetKeys(Reader0);
			Result.SingleSignOnId = Reader0.GetAttribute("singleSignOnId");

			// If Values3 is true or the reader has no more input, Result is returned with only its
			// attributes set.
			if (Reader0.Values3)
			{
				Reader0.BindSingle();
				return Result;
			}

			string Head = Reader0.JoinKeywordFor();

			if (!Reader0.BindSingle())
			{
				return Result;
			}

			while (!Reader0.TestTwoClauses(Head))
			{
				// Each property element replaces the matching property object with a new one. If
				// dbPr or parameters appears twice, only the later one is kept.
				switch (Reader0.WriteObjectId())
				{
					case "dbPr":
					LoadScript(Reader0, Result);
					break;

					case "olapPr":
					Compensate(Reader0, Result);
					break;

					case "webPr":
					BuildAnyQuery(Reader0, Result);
					break;

					case "textPr":
					WithinPolygon(Reader0, Result);
					break;

					case "parameters":
					TestPlugins(Reader0, Result);
					break;

					default:
					Reader0.KeyToKeyInput();
					break;
				}
			}

			return Result;
		}

		/// <summary>
		/// Matches the credentials attribute exactly and case-sensitively. A missing attribute
		/// (null) or any other text falls to the default, Integrated, the same result as
		/// "integrated".
		/// </summary>
		private static FlexCel.Core.TDataConnectionCredentialMethod GetKeys(DotClass Reader8)
		{
			switch (Reader8.GetAttribute("credentials"))
			{
				case "integrated":
				return FlexCel.Core.TDataConnectionCredentialMethod.Integrated;

				case "none":
				return FlexCel.Core.TDataConnectionCredentialMethod.None;

				case "stored":
				return FlexCel.Core.TDataConnectionCredentialMethod.Stored;

				case "prompt":
				return FlexCel.Core.TDataConnectionCredentialMethod.Prompt;

				default:
				return FlexCel.Core.TDataConnectionCredentialMethod.Integrated;

			}
		}

		/// <summary>
		/// Reads dbPr attributes only, and commandType defaults to 2 when absent. NDCTest2 is then
		/// called without a child loop, so any children are not parsed here.
		/// </summary>
		private void LoadScript(DotClass Reader1, FlexCel.Core.TDataConnection Result)
		{
			Result.DbProperties = new FlexCel.Core.TDataConnectionDbProperties();
			Result.DbProperties.Connection = Reader1.GetAttribute("connection");
			Result.DbProperties.Command = Reader1.GetAttribute("command");
			Result.DbProperties.ServerCommand = Reader1.GetAttribute("serverCommand");
			Result.DbProperties.CommandType = (int)Reader1.ComputeIndex("commandType", 2);
			Reader1.NDCTest2();
		}

		/// <summary>
		/// localRefresh and the four server formatting flags default to true when absent, unlike
		/// most flags in this file. rowDrillCount defaults to 0.
		/// </summary>
		private void Compensate(DotClass Reader5, FlexCel.Core.TDataConnection Result)
		{
			Result.OlapProperties = new FlexCel.Core.TDataConnectionOlapProperties();
			Result.OlapProperties.Local = Reader5.ToHashSet("local", false);
			Result.OlapProperties.LocalConnection = Reader5.GetAttribute("localConnection");
			Result.OlapProperties.LocalRefresh = Reader5.ToHashSet("localRefresh", true);
			Result.OlapProperties.SendLocale = Reader5.ToHashSet("sendLocale", false);
			Result.OlapProperties.RowDrillCount = Reader5.AllSettings1("rowDrillCount", 0);
			Result.OlapProperties.ServerFill = Reader5.ToHashSet("serverFill", true);
			Result.OlapProperties.ServerNumberFormat = Reader5.ToHashSet("serverNumberFormat", true);
			Result.OlapProperties.ServerFont = Reader5.ToHashSet("serverFont", true);
			Result.OlapProperties.ServerFontColor = Reader5.ToHashSet("serverFontColor", true);
			Reader5.NDCTest2();
		}

		/// <summary>
		/// Reads the web query attributes first. Then a "tables" child, if present, fills
		/// WebQueryProperties.Tables through FillEllipse.
		/// </summary>
		private void BuildAnyQuery(DotClass Reader4, FlexCel.Core.TDataConnection Result)
		{
			Result.WebQueryProperties = new FlexCel.Core.TDataConnectionWebQueryProperties();
			Result.WebQueryProperties.Xml = Reader4.ToHashSet("xml", false);
			Result.WebQueryProperties.SourceData = Reader4.ToHashSet("sourceData", false);
			Result.WebQueryProperties.ParsePre = Reader4.ToHashSet("parsePre", false);
			// The attribute read here is named "consecutive"; it is stored as
			// ConsecutiveDelimiters.
			Result.WebQueryProperties.ConsecutiveDelimiters = Reader4.ToHashSet("consecutive", false);
			Result.WebQueryProperties.FirstRow = Reader4.ToHashSet("firstRow", false);
			Result.WebQueryProperties.Xl97 = Reader4.ToHashSet("xl97", false);
			Result.WebQueryProperties.TextDates = Reader4.ToHashSet("textDates", false);
			Result.WebQueryProperties.Xl2000 = Reader4.ToHashSet("xl2000", false);
			Result.WebQueryProperties.Url = Reader4.GetAttribute("url");
			Result.WebQueryProperties.Post = Reader4.GetAttribute("post");
			Result.WebQueryProperties.HtmlTables = Reader4.ToHashSet("htmlTables", false);
			Result.WebQueryProperties.HtmlFormat = GetCref(Reader4);
			Result.WebQueryProperties.EditPage = Reader4.GetAttribute("editPage");

			if (Reader4.Values3)
			{
				Reader4.BindSingle();
				return;
			}

			string StmtPos = Reader4.JoinKeywordFor();

			if (!Reader4.BindSingle())
			{
				return;
			}

			while (!Reader4.TestTwoClauses(StmtPos))
			{
				switch (Reader4.WriteObjectId())
				{
					case "tables":
					FillEllipse(Reader4, Result.WebQueryProperties);
					break;

					default:
					Reader4.KeyToKeyInput();
					break;
				}
			}
		}

		/// <summary>
		/// A missing or unknown htmlFormat maps to None, the same result as "none".
		/// </summary>
		private static FlexCel.Core.TDataConnectionHtmlFormat GetCref(DotClass Reader15)
		{
			switch (Reader15.GetAttribute("htmlFormat"))
			{
				case "none":
				return FlexCel.Core.TDataConnectionHtmlFormat.None;

				case "rtf":
				return FlexCel.Core.TDataConnectionHtmlFormat.RTF;

				case "all":
				return FlexCel.Core.TDataConnectionHtmlFormat.All;

				default:
				return FlexCel.Core.TDataConnectionHtmlFormat.None;
			}
		}

		/// <summary>
		/// Each "m", "s" or "x" child adds exactly one table, in document order. For example, m,
		/// then s with v="A", then x with v="2" yields three tables: one with neither field set,
		/// one named "A", and one with TableIndex 2.
		/// </summary>
		private void FillEllipse(DotClass Reader9, FlexCel.Core.TDataConnectionWebQueryProperties Result)
		{
			if (Reader9.Values3)
			{
				Reader9.BindSingle();
				return;
			}

			string Info11 = Reader9.JoinKeywordFor();

			if (!Reader9.BindSingle())
			{
				return;
			}

			while (!Reader9.TestTwoClauses(Info11))
			{
				switch (Reader9.WriteObjectId())
				{
					case "m":
					Result.Tables.Add(new FlexCel.Core.TDataConnectionTable());
					Reader9.NDCTest2(); //Swallow value.
					break;

					case "s":
					Result.Tables.Add(new FlexCel.Core.TDataConnectionTable());
					// The table just added is the last one, so Count - 1 addresses it.
					Result.Tables[Result.Tables.Count - 1].TableName = Reader9.GetAttribute("v");
					Reader9.NDCTest2(); //Swallow value.
					break;

					case "x":
					Result.Tables.Add(new FlexCel.Core.TDataConnectionTable());
					// A missing v attribute gives TableIndex 0.
					Result.Tables[Result.Tables.Count - 1].TableIndex = Reader9.AllSettings1("v", 0);
					Reader9.NDCTest2(); //Swallow value.
					break;

					default:
					Reader9.KeyToKeyInput();
					break;
				}
			}
		}

		/// <summary>
		/// prompt, delimited and tab default to true rather than false, and firstRow defaults to 1.
		/// </summary>
		private void WithinPolygon(DotClass Reader10, FlexCel.Core.TDataConnection Result)
		{
			Result.TextImportProperties = new FlexCel.Core.TDataConnectionTextImportProperties();
			Result.TextImportProperties.PromptForFileName = Reader10.ToHashSet("prompt", true);
			Result.TextImportProperties.FileType = PutValue(Reader10);
			Result.TextImportProperties.CharacterSet = Reader10.GetAttribute("characterSet");
			Result.TextImportProperties.FirstRow = Reader10.AllSettings1("firstRow", 1);
			Result.TextImportProperties.SourceFile = Reader10.GetAttribute("sourceFile");
			Result.TextImportProperties.IsDelimited = Reader10.ToHashSet("delimited", true);
			Result.TextImportProperties.DecimalSeparator = Reader10.GetAttribute("decimal");
			// A missing or empty decimal attribute becomes "." here. Likewise, a missing or empty
			// thousands attribute becomes ",".
			if (string.IsNullOrEmpty(Result.TextImportProperties.DecimalSeparator))
			{
				Result.TextImportProperties.DecimalSeparator = ".";
			}
			Result.TextImportProperties.ThousandsSeparator = Reader10.GetAttribute("thousands");
			if (string.IsNullOrEmpty(Result.TextImportProperties.ThousandsSeparator))
			{
				Result.TextImportProperties.ThousandsSeparator = ",";
			}
			Result.TextImportProperties.TabIsDelimiter = Reader10.ToHashSet("tab", true);
			Result.TextImportProperties.SpaceIsDelimiter = Reader10.ToHashSet("space", false);
			Result.TextImportProperties.CommaIsDelimiter = Reader10.ToHashSet("comma", false);
			Result.TextImportProperties.SemicolonIsDelimiter = Reader10.ToHashSet("semicolon", false);
			Result.TextImportProperties.ConsecutiveDelimiters = Reader10.ToHashSet("consecutive", false);
			// qualifier falls back to DoubleQuote, and fileType (through PutValue) falls back to
			// Windows.
			Result.TextImportProperties.Qualifier = CastToString(Reader10);
			Result.TextImportProperties.Delimiter = Reader10.GetAttribute("delimiter");

			if (Reader10.Values3)
			{
				Reader10.BindSingle();
				return;
			}

			string Primary = Reader10.JoinKeywordFor();

			if (!Reader10.BindSingle())
			{
				return;
			}

			while (!Reader10.TestTwoClauses(Primary))
			{
				switch (Reader10.WriteObjectId())
				{
					case "textFields":
					// This method adds fields to the TextFields collection already held by
					// TextImportProperties; it does not create that collection.
					MarshalAsI4(Reader10, Result.TextImportProperties.TextFields);
					break;

					default:
					Reader10.KeyToKeyInput();
					break;
				}
			}
		}

		private static FlexCel.Core.TDataConnectionQualifier CastToString(DotClass Reader14)
		{
			switch (Reader14.GetAttribute("qualifier"))
			{
				case "doubleQuote":
				return FlexCel.Core.TDataConnectionQualifier.DoubleQuote;

				case "singleQuote":
				return FlexCel.Core.TDataConnectionQualifier.SingleQuote;

				case "none":
				return FlexCel.Core.TDataConnectionQualifier.None;

				default:
				return FlexCel.Core.TDataConnectionQualifier.DoubleQuote;

			}
		}

		/// <summary>
		/// Only the five exact codes are recognized. Any other value, including a missing one,
		/// gives Windows, the same result as "win".
		/// </summary>
		private static FlexCel.Core.TDataConnectionFileType PutValue(DotClass Reader12)
		{
			switch (Reader12.GetAttribute("fileType"))
			{
				case "mac":
				return FlexCel.Core.TDataConnectionFileType.Mac;

				case "win":
				return FlexCel.Core.TDataConnectionFileType.Windows;

				case "dos":
				return FlexCel.Core.TDataConnectionFileType.Dos;

				case "lin":
				return FlexCel.Core.TDataConnectionFileType.Linux;

				case "other":
				return FlexCel.Core.TDataConnectionFileType.Other;

				default:
				return FlexCel.Core.TDataConnectionFileType.Windows;
			}
		}

		/// <summary>
		/// Adds one field per "textField" child through VkKeyScan, in document order, so a field's
		/// list index follows its place in the XML.
		/// </summary>
		private void MarshalAsI4(DotClass Reader11, FlexCel.Core.TDataConnectionTextFields Result)
		{
			if (Reader11.Values3)
			{
				Reader11.BindSingle();
				return;
			}

			string Header12 = Reader11.JoinKeywordFor();

			if (!Reader11.BindSingle())
			{
				return;
			}

			while (!Reader11.TestTwoClauses(Header12))
			{
				switch (Reader11.WriteObjectId())
				{
					case "textField":
					VkKeyScan(Reader11, Result);
					break;

					default:
					Reader11.KeyToKeyInput();
					break;
				}
			}
		}

		/// <summary>
		/// Appends a new field first, then fetches it as the last item and fills it from the
		/// attributes.
		/// </summary>
		private void VkKeyScan(DotClass Reader13, FlexCel.Core.TDataConnectionTextFields Result)
		{
			Result.Add(new FlexCel.Core.TDataConnectionTextField());
			FlexCel.Core.TDataConnectionTextField Header0 = Result[Result.Count - 1];
			Header0.FieldType = InsertMany(Reader13.GetAttribute("type"));
			Header0.Position = Reader13.AllSettings1("position", 0);
			Reader13.NDCTest2();
		}

		/// <summary>
		/// Matching is case-sensitive: "mdy" would not match "MDY" and would give General, the
		/// default for unknown or missing types.
		/// </summary>
		private FlexCel.Core.TDataConnectionFieldType InsertMany(string Attribute26)
		{
			switch (Attribute26)
			{
				case "general":
				return FlexCel.Core.TDataConnectionFieldType.General;

				case "text":
				return FlexCel.Core.TDataConnectionFieldType.Text;

				case "MDY":
				return FlexCel.Core.TDataConnectionFieldType.MonthDayYear;

				case "DMY":
				return FlexCel.Core.TDataConnectionFieldType.DayMonthYear;

				case "YMD":
				return FlexCel.Core.TDataConnectionFieldType.YearMonthDay;

				case "MYD":
				return FlexCel.Core.TDataConnectionFieldType.MonthYearDay;

				case "DYM":
				return FlexCel.Core.TDataConnectionFieldType.DayYearMonth;

				case "YDM":
				return FlexCel.Core.TDataConnectionFieldType.YearDayMonth;

				case "skip":
				return FlexCel.Core.TDataConnectionFieldType.Skip;

				case "EMD":
				return FlexCel.Core.TDataConnectionFieldType.EastAsianYearMonthDay;

				default:
				return FlexCel.Core.TDataConnectionFieldType.General;
			}
		}

		/// <summary>
		/// Parameters is created before the Values3 check. A connection with a parameters element
		/// therefore always gets a non-null collection, even if no parameter is read.
		/// </summary>
		private void TestPlugins(DotClass Reader2, FlexCel.Core.TDataConnection Result)
		{
			Result.Parameters = new FlexCel.Core.TDataConnectionParameters();

			if (Reader2.Values3)
			{
				Reader2.BindSingle();
				return;
			}

			string Distance2 = Reader2.JoinKeywordFor();

			if (!Reader2.BindSingle())
			{
				return;
			}

			while (!Reader2.TestTwoClauses(Distance2))
			{
				switch (Reader2.WriteObjectId())
				{
					case "parameter":
					FindTypeRef(Reader2, Result.Parameters);
					break;

					default:
					Reader2.KeyToKeyInput();
					break;
				}
			}
		}

		private void FindTypeRef(DotClass Reader3, FlexCel.Core.TDataConnectionParameters Result)
		{
			Result.Add(new FlexCel.Core.TDataConnectionParameter());
			FlexCel.Core.TDataConnectionParameter Value = Result[Result.Count - 1];
			Value.Name = Reader3.GetAttribute("name");
			Value.SqlType = Reader3.AllSettings1("sqlType", 0);
			Value.ParameterType = SplitAndTrim(Reader3);
			Value.RefreshOnChange = Reader3.ToHashSet("refreshOnChange", false);
			Value.Prompt = Reader3.GetAttribute("prompt");
			// Each As* value is nullable and stays null when its attribute is absent. This lets
			// integer="0" (AsInteger 0) be told apart from no integer attribute (null). Several
			// can be set at once if several attributes are present.
			Value.AsBoolean = Reader3.HasAttribute("boolean") ? Reader3.ToHashSet("boolean", false) : (bool?)null;
			Value.AsDouble = Reader3.HasAttribute("double") ? Reader3.GetLoggerTest("double", 0.0) : (double?)null;
			Value.AsInteger = Reader3.HasAttribute("integer") ? Reader3.AllSettings1("integer", 0) : (int?)null;
			Value.AsString = Reader3.HasAttribute("string") ? Reader3.GetAttribute("string") : null;
			Value.AsCell = Reader3.HasAttribute("cell") ? Reader3.GetAttribute("cell") : null;
			Reader3.NDCTest2(); //Swallows the closing parameter.
		}

		/// <summary>
		/// A missing or unknown parameterType maps to Prompt.
		/// </summary>
		private static FlexCel.Core.TDataConnectionParameterType SplitAndTrim(DotClass Reader1)
		{
			switch (Reader1.GetAttribute("parameterType"))
			{
				case "prompt":
				return FlexCel.Core.TDataConnectionParameterType.Prompt;

				case "value":
				return FlexCel.Core.TDataConnectionParameterType.Value;

				case "cell":
				return FlexCel.Core.TDataConnectionParameterType.Cell;

				default:
				return FlexCel.Core.TDataConnectionParameterType.Prompt;
			}
		}
	}
}
