/*
 * Builds a TDataConnections collection from a string: its UTF-16 bytes are wrapped in a
 * MemoryStream, MemberCache.GetAliases turns that stream into a reader, and nested readers, one
 * per element id, walk it. Each reader with children has the same shape. If ClientSample is set,
 * it calls Dominates once and stops. Otherwise it saves InfoFormat() as ep and, when Dominates()
 * returns true, loops until KeyDown5(ep) is true, dispatching on ReadObjectId() and passing
 * unmatched ids to ByteAndUShort. Leaf readers take attributes and end with ComputeStats, and the
 * one MemberCache is shared state passed down every call.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ClusterExample
    {
		/// <summary>
		/// Null or empty input returns null, not an empty collection, so callers must handle both.
		/// Otherwise Encoding.Unicode turns each char into two bytes, so "ab" becomes a four-byte
		/// stream. The using declarations dispose the stream and the reader only when the method
		/// returns, after ReadConnectionsPart has finished with them.
		/// </summary>
		public TDataConnections Test3436(string Surname, bool RunningVersion)
		{
            if (string.IsNullOrEmpty(Surname)) return null;

            using MemoryStream _xls = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(Surname));
            using MemberCache biffRec = MemberCache.GetAliases(_xls, RunningVersion);
            // This assignment comes before any parsing, so every later call on the shared reader
            // sees it.
            biffRec.OverheadValid = biffRec.ElementStart.Locals;
            return ReadConnectionsPart(biffRec);
        }

        /// <summary>
        /// Loops until Dominates() returns false. Only the id "connections" is parsed, and every
        /// match feeds the same collection, so several such entries merge into one result. If
        /// nothing matches, the result is an empty collection, not null.
        /// </summary>
        private TDataConnections ReadConnectionsPart(MemberCache reader)
        {
            var connections = new TDataConnections();

            while (reader.Dominates())
            {
                switch (reader.ReadObjectId())
                {
                    case "connections":
                        ReadConnections(reader, connections);
                        break;

                    default:
                        reader.ByteAndUShort();
                        break;
                }
            }
            return connections;
        }

        private void ReadConnections(MemberCache reader, TDataConnections connections)
        {
            // When ClientSample is true, Dominates is called once and the caller's collection is
            // left unchanged.
            if (reader.ClientSample)
            {
                reader.Dominates();
                return;
            }

            // ep is captured before Dominates runs and is the only value KeyDown5 tests, so it
            // decides where this loop stops. The if has no braces and governs the whole while, so
            // a false from Dominates skips the loop entirely.
            string ep = reader.InfoFormat();
            if (reader.Dominates())
            while (!reader.KeyDown5(ep))
            {
                switch (reader.ReadObjectId())
                {
                    // Each "connection" id appends one new TDataConnection in the order met, with
                    // no check for repeated ids.
                    case "connection":
                        connections.Add(ReadConnection(reader));
                        break;

                    default:
                        reader.ByteAndUShort();
                        break;
                }
            }
        }

		/// <summary>
		/// Every attribute is read before the first Dominates call, and only then does the child
		/// loop run. Leaving this order intact keeps the attribute reads on the reader state this
		/// method received.
		/// </summary>
		private TDataConnection ReadConnection(MemberCache reader)
		{
			var conn = new TDataConnection();

			conn.ID = reader.EnumMembers("id", 0);
            conn.SourceFile = reader.GetAttribute("sourceFile");
            conn.OdcFile = reader.GetAttribute("odcFile");
			conn.KeepAlive = reader.Decode("keepAlive", false);
			conn.Interval = reader.EnumMembers("interval", 0);
			conn.Name = reader.GetAttribute("name");
            conn.Description = reader.GetAttribute("description");
			// Casting an int to an enum does no range check, so a number with no named member is
			// stored as it is.
			conn.ConnectionType = (TDataConnectionType)reader.EnumMembers("type", 0);
			conn.ReconnectionMethod = (TDataConnectionReconnectionMethod)reader.EnumMembers("reconnectionMethod", 1);
			// unchecked keeps only the low 8 bits, so 300 becomes 44 and -1 becomes 255 instead of
			// throwing, even in a checked build.
			conn.RefreshedVersion = unchecked((byte)reader.OnRowDeleted("refreshedVersion", 0));
			conn.MinRefreshableVersion = unchecked((byte)reader.OnRowDeleted("minRefreshableVersion", 0));
			conn.SavePassword = reader.Decode("savePassword", false);
			conn.IsNew = reader.Decode("new", false);
            conn.Deleted = reader.Decode("deleted", false);
            conn.OnlyUseConnectionFile = reader.Decode("onlyUseConnectionFile", false);
            conn.Background = reader.Decode("background", false);
            conn.RefreshOnLoad = reader.Decode("refreshOnLoad", false);
            conn.SaveData = reader.Decode("saveData", false);
            conn.Credentials = GetMethod(reader);
            conn.SingleSignOnId = reader.GetAttribute("singleSignOnId");


			// With ClientSample set, the connection is returned holding only its attribute values
			// and no sub-properties.
			if (reader.ClientSample)
			{
				reader.Dominates();
				return conn;
			}

			string ep = reader.InfoFormat();
			if (reader.Dominates())
			while (!reader.KeyDown5(ep))
			{
				switch (reader.ReadObjectId())
				{
					// Each property reader assigns a fresh object on conn, so if "dbPr" appears
					// twice, only the last one's values survive.
					case "dbPr":
						ReadDBPr(reader, conn);
						break;

					case "olapPr":
						ReadOlapPr(reader, conn);
						break;

					case "webPr":
						ReadWebPr(reader, conn);
						break;

					case "textPr":
						ReadTextPr(reader, conn);
						break;

					case "parameters":
						ReadParameters(reader, conn);
						break;

					default:
						reader.ByteAndUShort();
						break;
				}
			}

			return conn;
		}

        /// <summary>
        /// A missing or unrecognized value yields Integrated, the same as "integrated". String
        /// switches are case-sensitive, so "None" also gives Integrated.
        /// </summary>
        private static TDataConnectionCredentialMethod GetMethod(MemberCache reader)
        {

            switch (reader.GetAttribute("credentials"))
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

        /// <summary>
        /// Leaf reader: builds a fresh DbProperties, takes four attributes and finishes with
        /// ComputeStats without looking at children. commandType is passed 2 where most integer
        /// reads here pass 0.
        /// </summary>
        private void ReadDBPr(MemberCache reader, TDataConnection connection)
		{
            connection.DbProperties = new TDataConnectionDbProperties();
            connection.DbProperties.Connection = reader.GetAttribute("connection");
            connection.DbProperties.Command = reader.GetAttribute("command");
            connection.DbProperties.ServerCommand = reader.GetAttribute("serverCommand");
            connection.DbProperties.CommandType = reader.EnumMembers("commandType", 2);
            reader.ComputeStats();
        }

        /// <summary>
        /// localRefresh and the four server flags are passed true, while local and sendLocale are
        /// passed false. rowDrillCount is read as an int with 0.
        /// </summary>
        private void ReadOlapPr(MemberCache reader, TDataConnection connection)
        {
            connection.OlapProperties = new TDataConnectionOlapProperties();
			connection.OlapProperties.Local = reader.Decode("local", false);
			connection.OlapProperties.LocalConnection = reader.GetAttribute("localConnection");
			connection.OlapProperties.LocalRefresh = reader.Decode("localRefresh", true);
			connection.OlapProperties.SendLocale = reader.Decode("sendLocale", false);
			connection.OlapProperties.RowDrillCount = reader.OnRowDeleted("rowDrillCount", 0);
			connection.OlapProperties.ServerFill = reader.Decode("serverFill", true);
			connection.OlapProperties.ServerNumberFormat = reader.Decode("serverNumberFormat", true);
			connection.OlapProperties.ServerFont = reader.Decode("serverFont", true);
			connection.OlapProperties.ServerFontColor = reader.Decode("serverFontColor", true);

			reader.ComputeStats();
		}

		/// <summary>
		/// The "consecutive" attribute lands in ConsecutiveDelimiters here, and ReadTextPr reads
		/// the same attribute name into its own property. Tables are parsed only after all thirteen
		/// attributes are taken.
		/// </summary>
		private void ReadWebPr(MemberCache reader, TDataConnection connection)
		{
            connection.WebQueryProperties = new TDataConnectionWebQueryProperties();
			connection.WebQueryProperties.Xml = reader.Decode("xml", false);
			connection.WebQueryProperties.SourceData = reader.Decode("sourceData", false);
			connection.WebQueryProperties.ParsePre = reader.Decode("parsePre", false);
			connection.WebQueryProperties.ConsecutiveDelimiters = reader.Decode("consecutive", false);
			connection.WebQueryProperties.FirstRow = reader.Decode("firstRow", false);
			connection.WebQueryProperties.Xl97 = reader.Decode("xl97", false);
			connection.WebQueryProperties.TextDates = reader.Decode("textDates", false);
			connection.WebQueryProperties.Xl2000 = reader.Decode("xl2000", false);
			connection.WebQueryProperties.Url = reader.GetAttribute("url");
			connection.WebQueryProperties.Post = reader.GetAttribute("post");
			connection.WebQueryProperties.HtmlTables = reader.Decode("htmlTables", false);
			connection.WebQueryProperties.HtmlFormat = GetHtmlFormat(reader);
			connection.WebQueryProperties.EditPage = reader.GetAttribute("editPage");

			// With ClientSample set, no tables are read, and Tables keeps whatever entries it
			// already had.
			if (reader.ClientSample)
			{
				reader.Dominates();
				return;
			}

			string ep = reader.InfoFormat();
			if (reader.Dominates())
			while (!reader.KeyDown5(ep))
			{
				switch (reader.ReadObjectId())
				{
					case "tables":
						ReadTables(reader, connection.WebQueryProperties);
						break;

					default:
						reader.ByteAndUShort();
						break;
				}
			}
		}

		/// <summary>
		/// Unknown or missing values give None, exactly as "none" does.
		/// </summary>
		private static TDataConnectionHtmlFormat GetHtmlFormat(MemberCache reader)
        {
            switch (reader.GetAttribute("htmlFormat"))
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

        /// <summary>
        /// Each "m", "s" or "x" id appends one table, so Tables follows document order. "m" sets
        /// neither name nor index, "s" sets TableName from "v", and "x" sets TableIndex from "v".
        /// For example, ids s, x, m give three tables: a named one, an indexed one and a bare one.
        /// </summary>
        private void ReadTables(MemberCache reader, TDataConnectionWebQueryProperties webProperties)
		{
			if (reader.ClientSample)
			{
				reader.Dominates();
				return;
			}

			string ep = reader.InfoFormat();
			if (reader.Dominates())
			while (!reader.KeyDown5(ep))
			{
				switch (reader.ReadObjectId())
				{
					case "m":
						webProperties.Tables.Add(new TDataConnectionTable());
						reader.ComputeStats();
						break;

					case "s":
						webProperties.Tables.Add(new TDataConnectionTable());
						// Count - 1 is the table added on the line above, which always exists
						// because Add ran first.
						webProperties.Tables[webProperties.Tables.Count - 1].TableName = reader.GetAttribute("v");
						reader.ComputeStats();
						break;

					case "x":
						webProperties.Tables.Add(new TDataConnectionTable());
						webProperties.Tables[webProperties.Tables.Count - 1].TableIndex = reader.OnRowDeleted("v", 0);
						reader.ComputeStats();
						break;

					default:
						reader.ByteAndUShort();
						break;
				}
			}
		}

		/// <summary>
		/// Creates a fresh TextImportProperties, replacing any earlier one on the connection. It
		/// reads prompt, delimited and tab passing true, and firstRow passing 1, before the
		/// children.
		/// </summary>
		private void ReadTextPr(MemberCache reader, TDataConnection connection)
		{
            connection.TextImportProperties = new TDataConnectionTextImportProperties();
			connection.TextImportProperties.PromptForFileName = reader.Decode("prompt", true);
			connection.TextImportProperties.FileType = ReadFileType(reader);
			connection.TextImportProperties.CharacterSet = reader.GetAttribute("characterSet");
			connection.TextImportProperties.FirstRow = reader.OnRowDeleted("firstRow", 1);
			connection.TextImportProperties.SourceFile = reader.GetAttribute("sourceFile");
			connection.TextImportProperties.IsDelimited = reader.Decode("delimited", true);
			connection.TextImportProperties.DecimalSeparator = reader.GetAttribute("decimal");
            // A missing or empty "decimal" becomes ".", and on the next lines "thousands" likewise
            // becomes ",". So neither separator is null or empty when this method ends.
            if (string.IsNullOrEmpty(connection.TextImportProperties.DecimalSeparator)) connection.TextImportProperties.DecimalSeparator = ".";
            connection.TextImportProperties.ThousandsSeparator = reader.GetAttribute("thousands");
            if (string.IsNullOrEmpty(connection.TextImportProperties.ThousandsSeparator)) connection.TextImportProperties.ThousandsSeparator = ",";
            connection.TextImportProperties.TabIsDelimiter = reader.Decode("tab", true);
			connection.TextImportProperties.SpaceIsDelimiter = reader.Decode("space", false);
			connection.TextImportProperties.CommaIsDelimiter = reader.Decode("comma", false);
			connection.TextImportProperties.SemicolonIsDelimiter = reader.Decode("semicolon", false);
			connection.TextImportProperties.ConsecutiveDelimiters = reader.Decode("consecutive", false);
			// Qualifier and FileType come from string switches whose unknown values fall back to
			// DoubleQuote and Windows.
			connection.TextImportProperties.Qualifier = ReadQualifier(reader);
			connection.TextImportProperties.Delimiter = reader.GetAttribute("delimiter");

			if (reader.ClientSample)
			{
				reader.Dominates();
				return;
			}

			string ep = reader.InfoFormat();
			if (reader.Dominates())
			while (!reader.KeyDown5(ep))
			{
				switch (reader.ReadObjectId())
				{
					case "textFields":
						// TextFields is not created here, so fields are added to whatever
						// collection TextImportProperties already holds.
						ReadTextFields(reader, connection.TextImportProperties.TextFields);
						break;

					default:
						reader.ByteAndUShort();
						break;
				}
			}
		}

		/// <summary>
		/// Unknown or missing values give DoubleQuote, the same as "doubleQuote"; only exact
		/// lower-case matches reach SingleQuote or None.
		/// </summary>
		private static TDataConnectionQualifier ReadQualifier(MemberCache reader)
        {
            switch (reader.GetAttribute("qualifier"))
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

		/// <summary>
		/// Unknown or missing values give Windows, the same as "win".
		/// </summary>
		private static TDataConnectionFileType ReadFileType(MemberCache reader)
        {
            switch (reader.GetAttribute("fileType"))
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

        /// <summary>
        /// With ClientSample set, no fields are added. Otherwise each "textField" id becomes one
        /// entry through ReadTextField.
        /// </summary>
        private void ReadTextFields(MemberCache reader, TDataConnectionTextFields textFields)
		{
			if (reader.ClientSample)
			{
				reader.Dominates();
				return;
			}

			string ep = reader.InfoFormat();
			if (reader.Dominates())
			while (!reader.KeyDown5(ep))
			{
				switch (reader.ReadObjectId())
				{
					case "textField":
						ReadTextField(reader, textFields);
						break;

					default:
						reader.ByteAndUShort();
						break;
				}
			}
		}

		/// <summary>
		/// The field is added first and then filled through Count - 1, so each "textField" id
		/// yields exactly one entry, in document order.
		/// </summary>
		private void ReadTextField(MemberCache reader, TDataConnectionTextFields textFields)
		{
			textFields.Add(new TDataConnectionTextField());
			TDataConnectionTextField newColTextField = textFields[textFields.Count - 1];
			newColTextField.FieldType = FieldTypeFromString(reader.GetAttribute("type"));
			newColTextField.Position = reader.OnRowDeleted("position", 0);
			reader.ComputeStats();
		}
		/// <summary>
		/// Matching is case-sensitive: "MDY" maps to MonthDayYear, but "mdy" falls to General, just
		/// like a missing type.
		/// </summary>
		private TDataConnectionFieldType FieldTypeFromString(string fieldType)
		{
			switch (fieldType)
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

        /// <summary>
        /// Parameters is created before the ClientSample check, so conn.Parameters is a non-null,
        /// possibly empty collection even when no children are read. A second "parameters" entry
        /// discards the first one's list.
        /// </summary>
        private void ReadParameters(MemberCache reader, TDataConnection connection)
		{
            connection.Parameters = new TDataConnectionParameters();

			if (reader.ClientSample)
			{
				reader.Dominates();
				return;
			}

			string ep = reader.InfoFormat();
			if (reader.Dominates())
			while (!reader.KeyDown5(ep))
			{
				switch (reader.ReadObjectId())
				{
					case "parameter":
						ReadParameter(reader, connection.Parameters);
						break;

					default:
						reader.ByteAndUShort();
						break;
				}
			}
		}

		/// <summary>
		/// Each typed value is guarded by HasAttribute, so an absent "integer" leaves AsInteger
		/// null rather than 0, while integer="0" gives 0. This lets callers tell a missing value
		/// from a zero or false one. The same holds for boolean and double.
		/// </summary>
		private void ReadParameter(MemberCache reader, TDataConnectionParameters parameters)
		{
			parameters.Add(new TDataConnectionParameter());
			TDataConnectionParameter param = parameters[parameters.Count - 1];
			param.Name = reader.GetAttribute("name");
			param.SqlType = reader.OnRowDeleted("sqlType", 0);
			param.ParameterType = ConvertCellType(reader);
            param.RefreshOnChange = reader.Decode("refreshOnChange", false);
            param.Prompt = reader.GetAttribute("prompt");
			bool? asBoolean;
			if (!reader.HasAttribute("boolean"))
			{
				asBoolean = null;
			}
			else
			{
				asBoolean = new bool?(reader.Decode("boolean", false));
			}
			param.AsBoolean = asBoolean;
			double? asDouble;
			if (!reader.HasAttribute("double"))
			{
				asDouble = null;
			}
			else
			{
				asDouble = new double?(reader.ArrayUInt("double", 0.0));
			}
			param.AsDouble = asDouble;
			int? asInteger;
			if (!reader.HasAttribute("integer"))
			{
				asInteger = null;
			}
			else
			{
				asInteger = new int?(reader.OnRowDeleted("integer", 0));
			}
			param.AsInteger = asInteger;
			// AsString and AsCell stay null when their attribute is absent, so null marks a
			// missing value.
			param.AsString = (reader.HasAttribute("string") ? reader.GetAttribute("string") : null);
			param.AsCell = (reader.HasAttribute("cell") ? reader.GetAttribute("cell") : null);
			reader.ComputeStats();
		}

		/// <summary>
		/// Unknown or missing parameterType gives Prompt, the same as "prompt".
		/// </summary>
		private static TDataConnectionParameterType ConvertCellType(MemberCache reader)
        {
            switch (reader.GetAttribute("parameterType"))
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
