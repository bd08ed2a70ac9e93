/*
 * Turns a connections XML string into a TDataConnections collection. GetLookupName encodes the
 * text as UTF-16 into a memory stream, wraps it in an IntParser and passes it to ShowPolicy, which
 * looks for connections elements. Each connection element becomes a TDataConnection: its
 * attributes are read first, then its dbPr, olapPr, webPr, textPr and parameters children go to
 * their own readers. Readers that walk children share one shape: skip an empty element, remember
 * the token from GetToken, step in with VisitBinary, and loop until RepeatTest3 matches that
 * token, sending unknown children to InnerRun. The parser is the only shared state, so each
 * reader's final call decides where the next reader starts.
 */
using System.Text;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Xml;


namespace FlexCel.XlsAdapter
{
    internal class RestFnImpl
    {
		/// <summary>
		/// Entry point. Null or empty input returns null rather than an empty collection, while any
		/// non-empty input returns a collection, possibly with no items.
		/// </summary>
		public TDataConnections GetLookupName(string Collections, bool IntendedFiles)
		{
		    if (string.IsNullOrEmpty(Collections)) return null;

		    // Encoding.Unicode is UTF-16 little-endian, so the bytes handed to
		    // IntParser.GetCachePath are two per code unit. Both using blocks dispose the parser
		    // and the stream even if parsing throws.
		    using (MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(Collections)))
		    using (IntParser r = IntParser.GetCachePath(stream, IntendedFiles))
		    {
		        // Set on the parser before ShowPolicy makes its first VisitBinary call.
		        r.FnDo2 = r.FindId.MediaType;
		        return ShowPolicy(r);
		    }
		}

        #region Private Members

        /// <summary>
        /// Scans the whole stream with VisitBinary until it returns false. Every connections
        /// element found adds to the same collection, so two such elements give one merged list.
        /// </summary>
        private TDataConnections ShowPolicy(IntParser IncludeLength)
        {
            TDataConnections ele = new TDataConnections();

            while (IncludeLength.VisitBinary())
            {
                // Any other element is passed to InnerRun, and the outer loop then goes on to the
                // following node.
                if (IncludeLength.HomogenizeImpl() == "connections")
                {
                    FindAndModify(IncludeLength, ele);
                }
                else
                    IncludeLength.InnerRun();
            }
            return ele;
        }

        /// <summary>
        /// Reads the children of one connections element and adds a TDataConnection for each
        /// connection child, in document order.
        /// </summary>
        private void FindAndModify(IntParser SourceTypes, TDataConnections SpaRoom11)
        {
            // A self-closing connections element has no children, so the parser is only advanced
            // past it and nothing is added.
            if (SourceTypes.IsEmptyElement)
            {
                SourceTypes.VisitBinary();
                return;
            }
            // The token is taken before VisitBinary moves off the element, so RepeatTest3 can
            // later recognise the matching end of this element and stop the loop.
            string end = SourceTypes.GetToken();
            // If the stream runs out right after the start tag, the method returns with whatever
            // the collection already holds.
            if (!SourceTypes.VisitBinary()) return;

            while (!SourceTypes.RepeatTest3(end))
            {
                if (SourceTypes.HomogenizeImpl() == "connection")
                    SpaRoom11.Add(ToXmlString(SourceTypes));
                else
                    SourceTypes.InnerRun();
            }
        }

        /// <summary>
        /// Builds one connection. Every attribute is read before VisitBinary is called, so all
        /// values come from the connection element itself and not from a child.
        /// </summary>
        private TDataConnection ToXmlString(IntParser Verifier)
        {
            TDataConnection row = new TDataConnection();

            // An absent id gives 0, so several connections without ids all share ID 0.
            row.ID = Verifier.ParseThenBy("id", 0);
            row.SourceFile = Verifier.GetAttribute("sourceFile");
            row.OdcFile = Verifier.GetAttribute("odcFile");
            row.KeepAlive = Verifier.TryHandleRedo("keepAlive", false);
            row.Interval = Verifier.ParseThenBy("interval", 0);
            row.Name = Verifier.GetAttribute("name");
            row.Description = Verifier.GetAttribute("description");
            // The enum casts do not check the value. A type of 99 becomes an undefined
            // TDataConnectionType member instead of failing.
            row.ConnectionType = (TDataConnectionType)Verifier.ParseThenBy("type", 0);
            // reconnectionMethod defaults to 1, not 0, unlike the other numeric attributes here.
            row.ReconnectionMethod = (TDataConnectionReconnectionMethod)Verifier.ParseThenBy("reconnectionMethod", 1);
            // The explicit byte casts narrow whatever RespondNull returns to the byte-sized
            // version fields.
            row.RefreshedVersion = (byte)Verifier.RespondNull("refreshedVersion", 0);
            row.MinRefreshableVersion = (byte)Verifier.RespondNull("minRefreshableVersion", 0);
            row.SavePassword = Verifier.TryHandleRedo("savePassword", false);
            row.IsNew = Verifier.TryHandleRedo("new", false);
            row.Deleted = Verifier.TryHandleRedo("deleted", false);
            row.OnlyUseConnectionFile = Verifier.TryHandleRedo("onlyUseConnectionFile", false);
            row.Background = Verifier.TryHandleRedo("background", false);
            row.RefreshOnLoad = Verifier.TryHandleRedo("refreshOnLoad", false);
            row.SaveData = Verifier.TryHandleRedo("saveData", false);
            // Credentials is read through NotifyWatches so that a missing attribute maps to a
            // method rather than to null.
            row.Credentials = NotifyWatches(Verifier);
            row.SingleSignOnId = Verifier.GetAttribute("singleSignOnId");

            // A self-closing connection has no child sections, so only the attribute values are
            // kept.
            if (Verifier.IsEmptyElement)
            {
                Verifier.VisitBinary();
                return row;
            }

            string end = Verifier.GetToken();
            if (!Verifier.VisitBinary()) return row;

            while (!Verifier.RepeatTest3(end))
            {
                // Each known child creates its own properties object on the row. A repeated dbPr,
                // olapPr, webPr or textPr therefore replaces the earlier one rather than merging
                // with it.
                switch (Verifier.HomogenizeImpl())
                {
                    case "dbPr":
                        GoToNextNode(Verifier, row);
                        break;
                    case "olapPr":
                        RemoveNodes(Verifier, row);
                        break;
                    case "webPr":
                        SyncDownBase(Verifier, row);
                        break;
                    case "textPr":
                        TestDeepClone(Verifier, row);
                        break;
                    case "parameters":
                        TryGet(Verifier, row);
                        break;
                    default:
                        Verifier.InnerRun();
                        break;
                }
            }
            return row;
        }

        /// <summary>
        /// The string switch is ordinal and case-sensitive. A missing attribute (null) and any
        /// unlisted or differently cased value, such as "Stored", fall to Integrated, the same
        /// result as "integrated".
        /// </summary>
        private static TDataConnectionCredentialMethod NotifyWatches(IntParser HttpConflict)
        {
            switch (HttpConflict.GetAttribute("credentials"))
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
		/// Reads the database properties of a dbPr element from its attributes only. LinkedAccounts
		/// is then called without looking at any children.
		/// </summary>
		private void GoToNextNode(IntParser OldProxy, TDataConnection ZipFileName)
		{
			ZipFileName.DbProperties = new TDataConnectionDbProperties();

			ZipFileName.DbProperties.Connection = OldProxy.GetAttribute("connection");
			ZipFileName.DbProperties.Command = OldProxy.GetAttribute("command");
            ZipFileName.DbProperties.ServerCommand = OldProxy.GetAttribute("serverCommand");
			// commandType defaults to 2 when absent, and the result is cast to int before it is
			// stored.
			ZipFileName.DbProperties.CommandType = (int)OldProxy.ParseThenBy("commandType", 2);

            OldProxy.LinkedAccounts();
		}

        /// <summary>
        /// Fills the OLAP properties from olapPr attributes. Note the mixed defaults: localRefresh
        /// and the four server* flags default to true, while local and sendLocale default to false.
        /// </summary>
        private void RemoveNodes(IntParser DateTimeLocal, TDataConnection AllStreams)
        {
            AllStreams.OlapProperties = new TDataConnectionOlapProperties();

            AllStreams.OlapProperties.Local = DateTimeLocal.TryHandleRedo("local", false);
            AllStreams.OlapProperties.LocalConnection = DateTimeLocal.GetAttribute("localConnection");
            AllStreams.OlapProperties.LocalRefresh = DateTimeLocal.TryHandleRedo("localRefresh", true);
            AllStreams.OlapProperties.SendLocale = DateTimeLocal.TryHandleRedo("sendLocale", false);
            // An absent rowDrillCount gives 0.
            AllStreams.OlapProperties.RowDrillCount = DateTimeLocal.RespondNull("rowDrillCount", 0);
            AllStreams.OlapProperties.ServerFill = DateTimeLocal.TryHandleRedo("serverFill", true);
            AllStreams.OlapProperties.ServerNumberFormat = DateTimeLocal.TryHandleRedo("serverNumberFormat", true);
            AllStreams.OlapProperties.ServerFont = DateTimeLocal.TryHandleRedo("serverFont", true);
            AllStreams.OlapProperties.ServerFontColor = DateTimeLocal.TryHandleRedo("serverFontColor", true);

            DateTimeLocal.LinkedAccounts();
        }

        /// <summary>
        /// Fills the web query properties from webPr attributes, then reads an optional tables
        /// child. The attributes are read before any move, because the parser leaves this element
        /// once it steps into the children.
        /// </summary>
        private void SyncDownBase(IntParser IsPolymorphic, TDataConnection HasEquals)
        {
            HasEquals.WebQueryProperties = new TDataConnectionWebQueryProperties();

            HasEquals.WebQueryProperties.Xml = IsPolymorphic.TryHandleRedo("xml", false);
            HasEquals.WebQueryProperties.SourceData = IsPolymorphic.TryHandleRedo("sourceData", false);
            HasEquals.WebQueryProperties.ParsePre = IsPolymorphic.TryHandleRedo("parsePre", false);
            // The consecutive attribute is stored in ConsecutiveDelimiters. The text import reader
            // maps the same attribute name.
            HasEquals.WebQueryProperties.ConsecutiveDelimiters = IsPolymorphic.TryHandleRedo("consecutive", false);
            HasEquals.WebQueryProperties.FirstRow = IsPolymorphic.TryHandleRedo("firstRow", false);
            HasEquals.WebQueryProperties.Xl97 = IsPolymorphic.TryHandleRedo("xl97", false);
            HasEquals.WebQueryProperties.TextDates = IsPolymorphic.TryHandleRedo("textDates", false);
            HasEquals.WebQueryProperties.Xl2000 = IsPolymorphic.TryHandleRedo("xl2000", false);
            HasEquals.WebQueryProperties.Url = IsPolymorphic.GetAttribute("url");
            HasEquals.WebQueryProperties.Post = IsPolymorphic.GetAttribute("post");
            HasEquals.WebQueryProperties.HtmlTables = IsPolymorphic.TryHandleRedo("htmlTables", false);
            // htmlFormat goes through TimerTick so that missing or unknown values become None
            // instead of null.
            HasEquals.WebQueryProperties.HtmlFormat = TimerTick(IsPolymorphic);
            HasEquals.WebQueryProperties.EditPage = IsPolymorphic.GetAttribute("editPage");



            // Without children there is no tables list, and the Tables collection stays as the
            // properties object created it.
            if (IsPolymorphic.IsEmptyElement)
            {
                IsPolymorphic.VisitBinary();
                return;
            }

            string end = IsPolymorphic.GetToken();
            if (!IsPolymorphic.VisitBinary()) return;

            while (!IsPolymorphic.RepeatTest3(end))
            {
                if (IsPolymorphic.HomogenizeImpl() == "tables")
                    AddBindings(IsPolymorphic, HasEquals.WebQueryProperties);
                else
                    IsPolymorphic.InnerRun();
            }
        }

        /// <summary>
        /// Maps htmlFormat by exact, case-sensitive match. A missing attribute and any value other
        /// than "rtf" or "all" both give None.
        /// </summary>
        private static TDataConnectionHtmlFormat TimerTick(IntParser IsComImport)
        {
            switch (IsComImport.GetAttribute("htmlFormat"))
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
        /// Adds one table entry for each m, s or x child, in document order. For example, children
        /// m, s v="Sales" and x v="2" give three entries: the first with neither name nor index
        /// set, the second named Sales, and the third with index 2.
        /// </summary>
        private void AddBindings(IntParser AllowEmpty, TDataConnectionWebQueryProperties AsBsonMaxKey)
        {
            if (AllowEmpty.IsEmptyElement)
            {
                AllowEmpty.VisitBinary();
                return;
            }

            string end = AllowEmpty.GetToken();
            if (!AllowEmpty.VisitBinary()) return;

            while (!AllowEmpty.RepeatTest3(end))
            {
                switch (AllowEmpty.HomogenizeImpl())
                {
                    case "m":
                        // An m child adds an entry with no name or index assigned.
                        AsBsonMaxKey.Tables.Add(new TDataConnectionTable());
                        AllowEmpty.LinkedAccounts();
                        break;
                    case "s":
                        AsBsonMaxKey.Tables.Add(new TDataConnectionTable());
                        // Each s or x case first adds a table and then sets the value on the entry
                        // it just added, at Count - 1.
                        AsBsonMaxKey.Tables[AsBsonMaxKey.Tables.Count - 1].TableName = AllowEmpty.GetAttribute("v");
                        AllowEmpty.LinkedAccounts();
                        break;
                    case "x":
                        AsBsonMaxKey.Tables.Add(new TDataConnectionTable());
                        // An x child with no v attribute gives index 0.
                        AsBsonMaxKey.Tables[AsBsonMaxKey.Tables.Count - 1].TableIndex = AllowEmpty.RespondNull("v", 0);
                        AllowEmpty.LinkedAccounts();
                        break;
                    default:
                        AllowEmpty.InnerRun();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads textPr attributes into the text import properties, then an optional textFields
        /// child. prompt, delimited and tab default to true, while the other delimiter flags
        /// default to false.
        /// </summary>
        private void TestDeepClone(IntParser PrimalityTest, TDataConnection MyAddress)
        {
            MyAddress.TextImportProperties = new TDataConnectionTextImportProperties();

            MyAddress.TextImportProperties.PromptForFileName = PrimalityTest.TryHandleRedo("prompt", true);
            MyAddress.TextImportProperties.FileType = ScrollIntoView(PrimalityTest);
            MyAddress.TextImportProperties.CharacterSet = PrimalityTest.GetAttribute("characterSet");
            // firstRow defaults to 1 rather than 0.
            MyAddress.TextImportProperties.FirstRow = PrimalityTest.RespondNull("firstRow", 1);
            MyAddress.TextImportProperties.SourceFile = PrimalityTest.GetAttribute("sourceFile");
            MyAddress.TextImportProperties.IsDelimited = PrimalityTest.TryHandleRedo("delimited", true);
            MyAddress.TextImportProperties.DecimalSeparator = PrimalityTest.GetAttribute("decimal");

            // An absent or empty decimal attribute becomes ".". For example, decimal="" is stored
            // as "." and decimal="," is kept as ",".
            if (string.IsNullOrEmpty(MyAddress.TextImportProperties.DecimalSeparator)) MyAddress.TextImportProperties.DecimalSeparator = ".";

            MyAddress.TextImportProperties.ThousandsSeparator = PrimalityTest.GetAttribute("thousands");
            // The thousands separator gets the same treatment with "," as its fallback. Both
            // separators can end up as the same character if the source says so.
            if (string.IsNullOrEmpty(MyAddress.TextImportProperties.ThousandsSeparator)) MyAddress.TextImportProperties.ThousandsSeparator = ",";
            MyAddress.TextImportProperties.TabIsDelimiter = PrimalityTest.TryHandleRedo("tab", true);
            MyAddress.TextImportProperties.SpaceIsDelimiter = PrimalityTest.TryHandleRedo("space", false);
            MyAddress.TextImportProperties.CommaIsDelimiter = PrimalityTest.TryHandleRedo("comma", false);
            MyAddress.TextImportProperties.SemicolonIsDelimiter = PrimalityTest.TryHandleRedo("semicolon", false);
            MyAddress.TextImportProperties.ConsecutiveDelimiters = PrimalityTest.TryHandleRedo("consecutive", false);
            MyAddress.TextImportProperties.Qualifier = ToDecimal(PrimalityTest);
            // Delimiter is stored as given, including null when it is absent.
            MyAddress.TextImportProperties.Delimiter = PrimalityTest.GetAttribute("delimiter");


            if (PrimalityTest.IsEmptyElement)
            {
                PrimalityTest.VisitBinary();
                return;
            }

            string end = PrimalityTest.GetToken();
            if (!PrimalityTest.VisitBinary()) return;

            while (!PrimalityTest.RepeatTest3(end))
            {
                if (PrimalityTest.HomogenizeImpl() == "textFields")
                    RootAt(PrimalityTest, MyAddress.TextImportProperties.TextFields);
                else
                    PrimalityTest.InnerRun();
            }
        }

        /// <summary>
        /// Maps the qualifier attribute. A missing or unknown value gives DoubleQuote, the same
        /// result as "doubleQuote".
        /// </summary>
        private static TDataConnectionQualifier ToDecimal(IntParser TagCacheData)
        {
            switch (TagCacheData.GetAttribute("qualifier"))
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
        /// Maps the three-letter fileType codes. A missing or unknown code gives Windows, the same
        /// result as "win".
        /// </summary>
        private static TDataConnectionFileType ScrollIntoView(IntParser ApprovedScope)
        {
            switch (ApprovedScope.GetAttribute("fileType"))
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
        /// Reads the textField children of a textFields element and appends one entry per field,
        /// keeping their order.
        /// </summary>
        private void RootAt(IntParser PackageVersion, TDataConnectionTextFields TabIndex)
        {
            if (PackageVersion.IsEmptyElement)
            {
                PackageVersion.VisitBinary();
                return;
            }

            string end = PackageVersion.GetToken();
            if (!PackageVersion.VisitBinary()) return;

            while (!PackageVersion.RepeatTest3(end))
            {
                if (PackageVersion.HomogenizeImpl() == "textField")
                    AlterChain(PackageVersion, TabIndex);
                else
                    PackageVersion.InnerRun();
            }
        }

        /// <summary>
        /// Appends a field and then fills it through the last index. Position defaults to 0 when
        /// absent, so several fields without positions all report 0.
        /// </summary>
        private void AlterChain(IntParser Topics, TDataConnectionTextFields KbAnswer)
        {
            KbAnswer.Add(new TDataConnectionTextField());
            TDataConnectionTextField cur = KbAnswer[KbAnswer.Count - 1];
            cur.FieldType = GetExactType(Topics.GetAttribute("type"));
            cur.Position = Topics.RespondNull("position", 0);
            Topics.LinkedAccounts();
        }

        /// <summary>
        /// The date-order codes are matched in upper case, exactly. For example, "mdy" or a null
        /// type gives General, not MonthDayYear.
        /// </summary>
        private TDataConnectionFieldType GetExactType(string SelectedIndex)
        {
            switch (SelectedIndex)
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
        /// Parameters is created before the empty check, so a self-closing parameters element still
        /// gives an empty, non-null collection. A connection with no parameters element keeps
        /// whatever Parameters held before.
        /// </summary>
        private void TryGet(IntParser MappedType, TDataConnection ErrorSubcode)
        {
            ErrorSubcode.Parameters = new TDataConnectionParameters();
            if (MappedType.IsEmptyElement)
            {
                MappedType.VisitBinary();
                return;
            }

            string end = MappedType.GetToken();
            if (!MappedType.VisitBinary()) return;

            while (!MappedType.RepeatTest3(end))
            {
                if (MappedType.HomogenizeImpl() == "parameter")
                    FindLink(MappedType, ErrorSubcode.Parameters);
                else
                    MappedType.InnerRun();
            }
        }

        /// <summary>
        /// Builds one parameter from attributes only. The As* values stay null unless their
        /// attribute is present, so a reader can tell which value kind the source used.
        /// </summary>
        private void FindLink(IntParser DeviceId, TDataConnectionParameters NewScreenshot)
        {
            NewScreenshot.Add(new TDataConnectionParameter());
            TDataConnectionParameter cur = NewScreenshot[NewScreenshot.Count - 1];
            cur.Name = DeviceId.GetAttribute("name");
            cur.SqlType = DeviceId.RespondNull("sqlType", 0);
            cur.ParameterType = StartedOn(DeviceId);
            cur.RefreshOnChange = DeviceId.TryHandleRedo("refreshOnChange", false);
            cur.Prompt = DeviceId.GetAttribute("prompt");
            // When boolean is present, TryHandleRedo is still given false as its fallback. The
            // bool? cast makes both branches of the conditional share one nullable type.
            cur.AsBoolean = DeviceId.HasAttribute("boolean") ?  (bool?)DeviceId.TryHandleRedo("boolean", false) : null;
            // double is read through ForEach with 0d as its fallback and cast to double? for the
            // same reason.
            cur.AsDouble = DeviceId.HasAttribute("double") ? (double?)DeviceId.ForEach("double", 0d) : null;
            cur.AsInteger = DeviceId.HasAttribute("integer") ? (int?)DeviceId.RespondNull("integer", 0) : null;
            cur.AsString = DeviceId.HasAttribute("string") ? DeviceId.GetAttribute("string") : null;
            cur.AsCell = DeviceId.HasAttribute("cell") ? DeviceId.GetAttribute("cell") : null;
            DeviceId.LinkedAccounts();
        }

        /// <summary>
        /// Maps parameterType. A missing or unknown value gives Prompt, the same result as
        /// "prompt".
        /// </summary>
        private static TDataConnectionParameterType StartedOn(IntParser DotToken)
        {
            switch (DotToken.GetAttribute("parameterType"))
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


        #endregion


    }

}
