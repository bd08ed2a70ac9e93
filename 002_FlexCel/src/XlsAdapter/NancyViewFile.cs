/*
 * Turns an XML string that describes data connections into a TDataConnections collection by
 * walking it with a NodeData stream. InitializeNew wraps the string in a memory stream and passes
 * it to ReadConnectionsFile, which looks for "connections" elements. ReadConnection turns each
 * "connection" child into a TDataConnection: it reads the attributes first, then sends child
 * elements to the db, OLAP, web query, text import and parameter readers. Each reader has the same
 * shape: attributes first, then a loop over child element names that ends when AddMembers matches
 * the name captured by CtorBadXri. Small switch helpers turn attribute strings into enum values
 * and fall back to a fixed default.
 */
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class NancyViewFile
	{
		/// <summary>
		/// Returns null rather than an empty collection when there is nothing to parse, so callers
		/// must handle both null and an empty result.
		/// </summary>
		public TDataConnections InitializeNew(string Opener, bool IsConnecting)
		{
			if (string.IsNullOrEmpty(Opener)) return null;

			// The string is encoded with Encoding.Unicode (UTF-16 little-endian) before NodeData
			// reads it. Both streams are disposed when the using blocks exit, including when
			// reading throws.
			using (MemoryStream XmlStream = new MemoryStream(Encoding.Unicode.GetBytes(Opener)))
			using (NodeData DataStream = NodeData.NewObjectId(XmlStream, IsConnecting))
			{
				DataStream.OldPosition = DataStream.PreActions.TypeMode;
				return ReadConnectionsFile(DataStream);
			}
		}

		private TDataConnections ReadConnectionsFile(NodeData DataStream)
		{
			TDataConnections cns = new TDataConnections();

			// Loops while AddKeyword returns true. If there is more than one "connections"
			// element, all of them add into the same cns.
			while (DataStream.AddKeyword())
			{
				switch (DataStream.CreateLookupY())
				{
						case "connections":
							ReadConnections(DataStream, cns);
							break;
						default:
							DataStream.AppendCSS();
							break;
				}
			}
			return cns;
		}

		private void ReadConnections(NodeData DataStream, TDataConnections Connections)
		{
			// Shared pattern: when ShowSpinner is true, the stream is advanced once and no
			// children are read. Otherwise the current element name is captured so the loop can
			// stop when AddMembers reports it, and a false AddKeyword ends the method before the
			// loop.
			if (DataStream.ShowSpinner) {DataStream.AddKeyword(); return;};
			string StartElement = DataStream.CtorBadXri();
			if (!DataStream.AddKeyword()) return;
			while (!DataStream.AddMembers(StartElement))
			{
				switch (DataStream.CreateLookupY())
				{
						case "connection":
							// Connections are appended in document order. IDs are not checked for
							// duplicates.
							Connections.Add(ReadConnection(DataStream));
							break;
						default:
							DataStream.AppendCSS();
							break;
				}
			}
		}


		TDataConnection ReadConnection(NodeData DataStream)
		{
			TDataConnection cn = new TDataConnection();
			// Every attribute is read here, before the child loop below moves the stream. Moving
			// the child loop above these lines would change which element they are read from.
			cn.ID = (int)DataStream.CanConvertFrom("id", 0);
			cn.SourceFile = DataStream.GetAttribute("sourceFile");
			cn.OdcFile = DataStream.GetAttribute("odcFile");
			cn.KeepAlive = DataStream.FromComponents("keepAlive", false);
			cn.Interval = (int)DataStream.CanConvertFrom("interval", 0);
			cn.Name = DataStream.GetAttribute("name");
			cn.Description = DataStream.GetAttribute("description");
			// The integer is cast straight to the enum without a range check, so a number with no
			// named member still becomes an enum value. reconnectionMethod defaults to 1, while
			// type defaults to 0.
			cn.ConnectionType = (TDataConnectionType)(int)DataStream.CanConvertFrom("type", 0);
			cn.ReconnectionMethod = (TDataConnectionReconnectionMethod)(int)DataStream.CanConvertFrom("reconnectionMethod", 1);
			cn.RefreshedVersion = (byte)DataStream.AddEvents("refreshedVersion", 0);
			cn.MinRefreshableVersion = (byte)DataStream.AddEvents("minRefreshableVersion", 0);
			cn.SavePassword = DataStream.FromComponents("savePassword", false);
			cn.IsNew = DataStream.FromComponents("new", false);
			cn.Deleted = DataStream.FromComponents("deleted", false);
			cn.OnlyUseConnectionFile = DataStream.FromComponents("onlyUseConnectionFile", false);
			cn.Background = DataStream.FromComponents("background", false);
			cn.RefreshOnLoad = DataStream.FromComponents("refreshOnLoad", false);
			cn.SaveData = DataStream.FromComponents("saveData", false);
			cn.Credentials = ReadCredentials(DataStream);
			cn.SingleSignOnId = DataStream.GetAttribute("singleSignOnId");

			// Same child-reading pattern as ReadConnections. Returning cn on every path keeps the
			// attributes already read even when there are no children.
			if (DataStream.ShowSpinner) {DataStream.AddKeyword(); return cn;};
			string StartElement = DataStream.CtorBadXri();
			if (!DataStream.AddKeyword()) return cn;
			while (!DataStream.AddMembers(StartElement))
			{
				switch (DataStream.CreateLookupY())
				{
						case "dbPr":
							ReadDbProperties(DataStream, cn);
							break;
						case "olapPr":
							ReadOlapProperties(DataStream, cn);
							break;
						case "webPr":
							ReadWebQueryProperties(DataStream, cn);
							break;
						case "textPr":
							ReadTextImportProperties(DataStream, cn);
							break;
						case "parameters":
							ReadParameters(DataStream, cn);
							break;
						default:
							DataStream.AppendCSS();
							break;
				}
			}
			return cn;
		}

		private static TDataConnectionCredentialMethod ReadCredentials(NodeData DataStream)
		{
			// A missing attribute makes the switch fall to default, so the result is Integrated,
			// the same as an explicit "integrated". Matching is case-sensitive, so "Stored" also
			// gives Integrated.
			switch (DataStream.GetAttribute("credentials"))
			{
				case "integrated":
					return TDataConnectionCredentialMethod.Integrated;
				case "none":
					return TDataConnectionCredentialMethod.None;
				case "stored":
					return TDataConnectionCredentialMethod.Stored;
				case "prompt":
					return TDataConnectionCredentialMethod.Prompt;
				default:
					return TDataConnectionCredentialMethod.Integrated;
			}
		}

		void ReadDbProperties(NodeData DataStream, TDataConnection cn)
		{
			// A new properties object is assigned each time, so a second dbPr element replaces the
			// first rather than merging with it.
			cn.DbProperties = new TDataConnectionDbProperties();
			cn.DbProperties.Connection = DataStream.GetAttribute("connection");
			cn.DbProperties.Command = DataStream.GetAttribute("command");
			cn.DbProperties.ServerCommand = DataStream.GetAttribute("serverCommand");
			// commandType defaults to 2 when absent, unlike most numeric attributes here, which
			// default to 0.
			cn.DbProperties.CommandType = (int)DataStream.CanConvertFrom("commandType", 2);
			// WriteLeb128 is called straight after the attributes, without the child loop the
			// other readers use.
			DataStream.WriteLeb128();
			//No recordsets supported.
		}

		void ReadOlapProperties(NodeData DataStream, TDataConnection cn)
		{
			cn.OlapProperties = new TDataConnectionOlapProperties();
			cn.OlapProperties.Local = DataStream.FromComponents("local", false);
			cn.OlapProperties.LocalConnection = DataStream.GetAttribute("localConnection");
			// localRefresh and the four server* flags default to true. The other flags default to
			// false.
			cn.OlapProperties.LocalRefresh = DataStream.FromComponents("localRefresh", true);
			cn.OlapProperties.SendLocale = DataStream.FromComponents("sendLocale", false);
			cn.OlapProperties.RowDrillCount = (int)DataStream.AddEvents("rowDrillCount", 0);
			cn.OlapProperties.ServerFill = DataStream.FromComponents("serverFill", true);
			cn.OlapProperties.ServerNumberFormat = DataStream.FromComponents("serverNumberFormat", true);
			cn.OlapProperties.ServerFont = DataStream.FromComponents("serverFont", true);
			cn.OlapProperties.ServerFontColor = DataStream.FromComponents("serverFontColor", true);
			DataStream.WriteLeb128();
		}

		void ReadWebQueryProperties(NodeData DataStream, TDataConnection cn)
		{
			cn.WebQueryProperties = new TDataConnectionWebQueryProperties();
			cn.WebQueryProperties.Xml = DataStream.FromComponents("xml", false);
			cn.WebQueryProperties.SourceData = DataStream.FromComponents("sourceData", false);
			cn.WebQueryProperties.ParsePre = DataStream.FromComponents("parsePre", false);
			// The attribute named "consecutive" is stored in ConsecutiveDelimiters. The text
			// import reader uses the same name.
			cn.WebQueryProperties.ConsecutiveDelimiters = DataStream.FromComponents("consecutive", false);
			cn.WebQueryProperties.FirstRow = DataStream.FromComponents("firstRow", false);
			cn.WebQueryProperties.Xl97 = DataStream.FromComponents("xl97", false);
			cn.WebQueryProperties.TextDates = DataStream.FromComponents("textDates", false);
			cn.WebQueryProperties.Xl2000 = DataStream.FromComponents("xl2000", false);
			cn.WebQueryProperties.Url = DataStream.GetAttribute("url");
			cn.WebQueryProperties.Post = DataStream.GetAttribute("post");
			cn.WebQueryProperties.HtmlTables = DataStream.FromComponents("htmlTables", false);
			cn.WebQueryProperties.HtmlFormat = ReadHtmlFormat(DataStream);
			cn.WebQueryProperties.EditPage = DataStream.GetAttribute("editPage");

			// Same child pattern: only "tables" children are handled, and each one goes to
			// ReadWebTables with the same WebQueryProperties object.
			if (DataStream.ShowSpinner) {DataStream.AddKeyword(); return;};
			string StartElement = DataStream.CtorBadXri();
			if (!DataStream.AddKeyword()) return;
			while (!DataStream.AddMembers(StartElement))
			{
				switch (DataStream.CreateLookupY())
				{
						case "tables":
							ReadWebTables(DataStream, cn.WebQueryProperties);
							break;
						default:
							DataStream.AppendCSS();
							break;
				}
			}
		}

		private static TDataConnectionHtmlFormat ReadHtmlFormat(NodeData DataStream)
		{
			// A missing or unrecognised htmlFormat gives None, the same as "none". For example,
			// "RTF" in capitals gives None, not RTF.
			switch (DataStream.GetAttribute("htmlFormat"))
			{
				case "none":
					return TDataConnectionHtmlFormat.None;
				case "rtf":
					return TDataConnectionHtmlFormat.RTF;
				case "all":
					return TDataConnectionHtmlFormat.All;
				default:
					return TDataConnectionHtmlFormat.None;
			}
		}

		private void ReadWebTables(NodeData DataStream, TDataConnectionWebQueryProperties WebProps)
		{
			if (DataStream.ShowSpinner) {DataStream.AddKeyword(); return;};
			string StartElement = DataStream.CtorBadXri();
			if (!DataStream.AddKeyword()) return;
			while (!DataStream.AddMembers(StartElement))
			{
				switch (DataStream.CreateLookupY())
				{
						// Every recognised child appends one table, so order and count follow the
						// document. For example, <m/><s v="T1"/><x v="3"/> gives three tables: the
						// first with nothing set, the second with TableName "T1", the third with
						// TableIndex 3.
						case "m":
							WebProps.Tables.Add(new TDataConnectionTable());
							DataStream.WriteLeb128();
							break;
						case "s":
							WebProps.Tables.Add(new TDataConnectionTable());
							WebProps.Tables[WebProps.Tables.Count - 1].TableName = DataStream.GetAttribute("v");
							DataStream.WriteLeb128();
							break;
						case "x":
							WebProps.Tables.Add(new TDataConnectionTable());
							// A missing v gives TableIndex 0.
							WebProps.Tables[WebProps.Tables.Count - 1].TableIndex = (int)DataStream.AddEvents("v", 0);
							DataStream.WriteLeb128();
							break;
						default:
							DataStream.AppendCSS();
							break;
				}
			}
		}

		private void ReadTextImportProperties(NodeData DataStream, TDataConnection cn)
		{
			// The defaults differ from the other readers: prompt, delimited and tab default to
			// true, and firstRow defaults to 1 instead of 0.
			cn.TextImportProperties = new TDataConnectionTextImportProperties();
			cn.TextImportProperties.PromptForFileName = DataStream.FromComponents("prompt", true);
			cn.TextImportProperties.FileType = ReadFileType(DataStream);
			cn.TextImportProperties.CharacterSet = DataStream.GetAttribute("characterSet");
			cn.TextImportProperties.FirstRow = (int)DataStream.AddEvents("firstRow", 1);
			cn.TextImportProperties.SourceFile = DataStream.GetAttribute("sourceFile");
			cn.TextImportProperties.IsDelimited = DataStream.FromComponents("delimited", true);
			cn.TextImportProperties.DecimalSeparator = DataStream.GetAttribute("decimal");
			// A missing or empty decimal attribute becomes "." and a missing or empty thousands
			// attribute becomes ",", so both separators are never empty. For example, decimal=""
			// gives ".".
			if (string.IsNullOrEmpty(cn.TextImportProperties.DecimalSeparator)) cn.TextImportProperties.DecimalSeparator = ".";
			cn.TextImportProperties.ThousandsSeparator = DataStream.GetAttribute("thousands");
			if (string.IsNullOrEmpty(cn.TextImportProperties.ThousandsSeparator)) cn.TextImportProperties.ThousandsSeparator = ",";
			cn.TextImportProperties.TabIsDelimiter = DataStream.FromComponents("tab", true);
			cn.TextImportProperties.SpaceIsDelimiter = DataStream.FromComponents("space", false);
			cn.TextImportProperties.CommaIsDelimiter = DataStream.FromComponents("comma", false);
			cn.TextImportProperties.SemicolonIsDelimiter = DataStream.FromComponents("semicolon", false);
			cn.TextImportProperties.ConsecutiveDelimiters = DataStream.FromComponents("consecutive", false);
			cn.TextImportProperties.Qualifier = ReadQualifier(DataStream);
			// The delimiter string is stored as read, alongside the four boolean delimiter flags.
			// Nothing here reconciles the two.
			cn.TextImportProperties.Delimiter = DataStream.GetAttribute("delimiter");

			if (DataStream.ShowSpinner) {DataStream.AddKeyword(); return;};
			string StartElement = DataStream.CtorBadXri();
			if (!DataStream.AddKeyword()) return;
			while (!DataStream.AddMembers(StartElement))
			{
				switch (DataStream.CreateLookupY())
				{
						case "textFields":
							// Fields are added to the TextFields collection that already sits on
							// this TextImportProperties object, which was created at the top of
							// this method.
							ReadTextFields(DataStream, cn.TextImportProperties.TextFields);
							break;
						default:
							DataStream.AppendCSS();
							break;
				}
			}
		}

		private static TDataConnectionQualifier ReadQualifier(NodeData DataStream)
		{
			// A missing or unknown qualifier gives DoubleQuote, the same as an explicit
			// "doubleQuote".
			switch (DataStream.GetAttribute("qualifier"))
			{
				case "doubleQuote":
					return TDataConnectionQualifier.DoubleQuote;
				case "singleQuote":
					return TDataConnectionQualifier.SingleQuote;
				case "none":
					return TDataConnectionQualifier.None;
				default:
					return TDataConnectionQualifier.DoubleQuote;
			}
		}

		private static TDataConnectionFileType ReadFileType(NodeData DataStream)
		{
			// A missing or unknown fileType gives Windows. For example, "unix" and "WIN" both give
			// Windows, because only the exact lowercase codes match.
			switch (DataStream.GetAttribute("fileType"))
			{
				case "mac":
					return TDataConnectionFileType.Mac;
				case "win":
					return TDataConnectionFileType.Windows;
				case "dos":
					return TDataConnectionFileType.Dos;
				case "lin":
					return TDataConnectionFileType.Linux;
				case "other":
					return TDataConnectionFileType.Other;
				default:
					return TDataConnectionFileType.Windows;
			}
		}

		private void ReadTextFields(NodeData DataStream, TDataConnectionTextFields TextFields)
		{
			if (DataStream.ShowSpinner) {DataStream.AddKeyword(); return;};
			string StartElement = DataStream.CtorBadXri();
			if (!DataStream.AddKeyword()) return;
			while (!DataStream.AddMembers(StartElement))
			{
				switch (DataStream.CreateLookupY())
				{
						case "textField":
							ReadTextField(DataStream, TextFields);
							break;
						default:
							DataStream.AppendCSS();
							break;
				}
			}
		}

		private void ReadTextField(NodeData DataStream, TDataConnectionTextFields TextFields)
		{
			// The new field is added to the collection first and then fetched back as the last
			// item to be filled in. It therefore stays in the list even if reading its attributes
			// throws.
			TextFields.Add(new TDataConnectionTextField());
			TDataConnectionTextField tf = TextFields[TextFields.Count - 1];
			tf.FieldType = GetFieldType(DataStream.GetAttribute("type"));
			tf.Position = (int)DataStream.AddEvents("position", 0);
			DataStream.WriteLeb128();
		}

		private TDataConnectionFieldType GetFieldType(string FieldType)
		{
			// Matching is case-sensitive, and anything unmatched gives General. For example, "DMY"
			// gives DayMonthYear but "dmy" gives General, as does a null type.
			switch (FieldType)
			{
				case "general":
					return TDataConnectionFieldType.General;
				case "text":
					return TDataConnectionFieldType.Text;
				case "MDY":
					return TDataConnectionFieldType.MonthDayYear;
				case "DMY":
					return TDataConnectionFieldType.DayMonthYear;
				case "YMD":
					return TDataConnectionFieldType.YearMonthDay;
				case "MYD":
					return TDataConnectionFieldType.MonthYearDay;
				case "DYM":
					return TDataConnectionFieldType.DayYearMonth;
				case "YDM":
					return TDataConnectionFieldType.YearDayMonth;
				case "skip":
					return TDataConnectionFieldType.Skip;
				case "EMD":
					return TDataConnectionFieldType.EastAsianYearMonthDay;
				default:
					return TDataConnectionFieldType.General;
			}
		}

		private void ReadParameters(NodeData DataStream, TDataConnection cn)
		{
			// A second "parameters" element replaces the collection, so only the parameters from
			// the last one are kept.
			cn.Parameters = new TDataConnectionParameters();

			if (DataStream.ShowSpinner) {DataStream.AddKeyword(); return;};
			string StartElement = DataStream.CtorBadXri();
			if (!DataStream.AddKeyword()) return;
			while (!DataStream.AddMembers(StartElement))
			{
				switch (DataStream.CreateLookupY())
				{
						case "parameter":
							ReadParameter(DataStream, cn.Parameters);
							break;
						default:
							DataStream.AppendCSS();
							break;
				}
			}
		}

		private void ReadParameter(NodeData DataStream, TDataConnectionParameters Parameters)
		{
			// Same add-then-fetch-last pattern as ReadTextField.
			Parameters.Add(new TDataConnectionParameter());
			TDataConnectionParameter p = Parameters[Parameters.Count - 1];
			p.Name = DataStream.GetAttribute("name");
			p.SqlType = DataStream.AddEvents("sqlType", 0);
			p.ParameterType = ReadParameterType(DataStream);
			p.RefreshOnChange = DataStream.FromComponents("refreshOnChange", false);
			p.Prompt = DataStream.GetAttribute("prompt");
			// Each value attribute is read only when present. An absent attribute stays null
			// instead of taking the reader default, so false or 0 can be told apart from missing.
			// For example, an element with only string="abc" gives AsString "abc" and leaves
			// AsBoolean, AsDouble, AsInteger and AsCell null. Several value attributes can be set
			// at once.
			p.AsBoolean = DataStream.HasAttribute("boolean") ? DataStream.FromComponents("boolean", false) : (bool?)null;
			p.AsDouble = DataStream.HasAttribute("double") ? DataStream.TestInit("double", 0.0) : (double?)null;
			p.AsInteger = DataStream.HasAttribute("integer") ? (int)DataStream.AddEvents("integer", 0) : (int?)null;
			p.AsString = DataStream.HasAttribute("string") ? DataStream.GetAttribute("string") : null;
			p.AsCell = DataStream.HasAttribute("cell") ? DataStream.GetAttribute("cell") : null;
			DataStream.WriteLeb128();
		}

		private static TDataConnectionParameterType ReadParameterType(NodeData DataStream)
		{
			// A missing or unknown parameterType gives Prompt, the same as an explicit "prompt".
			switch (DataStream.GetAttribute("parameterType"))
			{
				case "prompt":
					return TDataConnectionParameterType.Prompt;
				case "value":
					return TDataConnectionParameterType.Value;
				case "cell":
					return TDataConnectionParameterType.Cell;
				default:
					return TDataConnectionParameterType.Prompt;
			}
		}
	}
}
