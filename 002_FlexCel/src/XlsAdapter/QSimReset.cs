/*
 * Parses data-connection XML held in a string into a TDataConnections list. NoGrouping turns the
 * text into a stream, opens a TXlsxValueAxis reader over it and hands it to SetStackTrace.
 * SetStackTrace finds the "connections" element, and Within builds one TDataConnection per
 * "connection" child through CreateBindData. CreateBindData reads the element's attributes, then
 * passes its children to helpers that fill the db, OLAP, web query, text import and parameter
 * sections. Every helper shares the one reader: it reads attributes first, then either steps past
 * an empty element or walks the children until IsNumber signals the end, skipping unknown children
 * with GetActionGroup.
 */
using System; using FlexCel.Core; using System.Collections; using System.Collections.Generic; using System.Drawing; using System.Runtime.InteropServices; using System.IO; using System.Reflection; using System.Text;
namespace FlexCel.XlsAdapter
{
	internal class QSimReset
	{
		/// <summary>
		/// Returns null for a null or empty string rather than an empty list, so callers must
		/// handle both. The text is encoded with Encoding.Unicode, so the reader gets UTF-16LE
		/// bytes, and InterestedIn is passed to TXlsxValueAxis.UnclosedTest as given.
		/// </summary>
		public TDataConnections NoGrouping(string SpaRoom4, bool InterestedIn)
		{
			if (string.IsNullOrEmpty(SpaRoom4)) return null;
			using (MemoryStream memoryStream = new MemoryStream(Encoding.Unicode.GetBytes(SpaRoom4)))
			{
				// Both using blocks dispose the reader and the stream after SetStackTrace returns,
				// and the whole list is built before that.
				using (TXlsxValueAxis BravoGroup51 = TXlsxValueAxis.UnclosedTest(memoryStream, InterestedIn))
				{
					// MaxCopyTime is set from Asset2.MasTable before any element is read.
					BravoGroup51.MaxCopyTime = BravoGroup51.Asset2.MasTable;
					return SetStackTrace(BravoGroup51);
				}
			}
		}
		/// <summary>
		/// Scans the top level for "connections" elements and skips any other element whole. If
		/// several appear, their connections all land in the same list, and an empty list, not
		/// null, comes back when none is found.
		/// </summary>
		private TDataConnections SetStackTrace(TXlsxValueAxis IsPublished)
		{
			TDataConnections Result = new TDataConnections();
			while (IsPublished.MakeUrl())
			{
				if (IsPublished.SetCapped() == "connections")
					Within(IsPublished, Result);
				else
					IsPublished.GetActionGroup();
			}
			return Result;
		}

		private void Within(TXlsxValueAxis MessageHandler, TDataConnections TimeType)
		{
			// An empty connections element has no children, so the reader is moved past it and the
			// list is left as it was.
			if (MessageHandler.AdjustDuration)
			{
                MessageHandler.MakeUrl();
				return;
			}
			// The value kept here is passed to IsNumber on each pass, and the loop stops once
			// IsNumber returns true for it, which ends the walk over this element's children.
			string j = MessageHandler.CreateLogEvent();
			// If the reader cannot move on, the method returns with whatever was already added.
			if (!MessageHandler.MakeUrl()) return;
			while (!MessageHandler.IsNumber(j))

			{
				// Each branch has to move the reader on, by parsing the child or skipping it, or
				// the same child would be seen again and the loop would not end.
				if (MessageHandler.SetCapped() == "connection")
					TimeType.Add(CreateBindData(MessageHandler));
				else
					MessageHandler.GetActionGroup();
			}
		}

		/// <summary>
		/// Builds one connection by reading all attributes first, while the reader is still on the
		/// connection element, and only then walking its children to fill the optional sections.
		/// </summary>
		private TDataConnection CreateBindData(TXlsxValueAxis MyLookup)
		{
			TDataConnection Result = new TDataConnection();

			// Missing numeric attributes fall back to the defaults given. For example, a missing
			// reconnectionMethod yields 1u, cast to the enum value 1, while a missing type yields
			// 0.
			Result.ID = (int)MyLookup.IsClosureType("id", 0u);
			Result.SourceFile = MyLookup.GetAttribute("sourceFile");
			Result.OdcFile = MyLookup.GetAttribute("odcFile");
			Result.KeepAlive = MyLookup.TestHelloWorld("keepAlive", false);
			Result.Interval = (int)MyLookup.IsClosureType("interval", 0u);
			Result.Name = MyLookup.GetAttribute("name");
			Result.Description = MyLookup.GetAttribute("description");
			Result.ConnectionType = (TDataConnectionType)(int)MyLookup.IsClosureType("type", 0u);
			Result.ReconnectionMethod = (TDataConnectionReconnectionMethod)(int)MyLookup.IsClosureType("reconnectionMethod", 1u);
			// Version attributes are read as long and narrowed to byte.
			Result.RefreshedVersion = (byte)MyLookup.OnStatusLong("refreshedVersion", 0L);
			Result.MinRefreshableVersion = (byte)MyLookup.OnStatusLong("minRefreshableVersion", 0L);
			Result.SavePassword = MyLookup.TestHelloWorld("savePassword", false);
			Result.IsNew = MyLookup.TestHelloWorld("new", false);
			Result.Deleted = MyLookup.TestHelloWorld("deleted", false);
			Result.OnlyUseConnectionFile = MyLookup.TestHelloWorld("onlyUseConnectionFile", false);
			Result.Background = MyLookup.TestHelloWorld("background", false);
			Result.RefreshOnLoad = MyLookup.TestHelloWorld("refreshOnLoad", false);
			Result.SaveData = MyLookup.TestHelloWorld("saveData", false);
			Result.Credentials = WriteBson(MyLookup);
			Result.SingleSignOnId = MyLookup.GetAttribute("singleSignOnId");
			// Empty elements and end of input are handled as in Within, and the connection is
			// still returned with its attributes filled.
			if (MyLookup.AdjustDuration)
			{
			    MyLookup.MakeUrl();
				return Result;
			}
			string k = MyLookup.CreateLogEvent();
			if (!MyLookup.MakeUrl()) return Result;
			while (!MyLookup.IsNumber(k))

			{
				// Each known child creates its section object anew, so a repeated dbPr, olapPr,
				// webPr, textPr or parameters child replaces the earlier one, and sections never
				// seen are not assigned here.
				switch (MyLookup.SetCapped())
				{
					case "dbPr":
						ConvertToSByte(MyLookup, Result);
						break;
					case "olapPr":
						BeginLoad(MyLookup, Result);
						break;
					case "webPr":
						GetCommandFor(MyLookup, Result);
						break;
					case "textPr":
						GetPushDelta(MyLookup, Result);
						break;
					case "parameters":
						ComputeOffsets(MyLookup, Result);
						break;
					default:
						MyLookup.GetActionGroup();
						break;
				}
			}
			return Result;
		}


		/// <summary>
		/// Maps the credentials attribute to its enum value, and a missing or unrecognised value
		/// gives Integrated, the same as "integrated".
		/// </summary>
		private static TDataConnectionCredentialMethod WriteBson(TXlsxValueAxis JobInstance)
		{
			switch (JobInstance.GetAttribute("credentials"))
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
		/// dbPr is read from attributes only, with commandType defaulting to 2 when absent. Its
		/// children are not walked, and the helper ends with BindParameter as the other
		/// leaf-element helpers do.
		/// </summary>
		private void ConvertToSByte(TXlsxValueAxis SmtpPort, TDataConnection UsageTypes)
		{
			UsageTypes.DbProperties = new TDataConnectionDbProperties();

			UsageTypes.DbProperties.Connection = SmtpPort.GetAttribute("connection");
			UsageTypes.DbProperties.Command = SmtpPort.GetAttribute("command");
			UsageTypes.DbProperties.ServerCommand = SmtpPort.GetAttribute("serverCommand");
			UsageTypes.DbProperties.CommandType = (int)SmtpPort.IsClosureType("commandType", 2u);
			SmtpPort.BindParameter();
		}

		/// <summary>
		/// Five OLAP flags default to true when their attribute is missing (localRefresh,
		/// serverFill, serverNumberFormat, serverFont, serverFontColor), while local and sendLocale
		/// default to false.
		/// </summary>
		private void BeginLoad(TXlsxValueAxis Deletejob, TDataConnection MagicDate)
		{
			MagicDate.OlapProperties = new TDataConnectionOlapProperties();

			MagicDate.OlapProperties.Local = Deletejob.TestHelloWorld("local", false);
			MagicDate.OlapProperties.LocalConnection = Deletejob.GetAttribute("localConnection");
			MagicDate.OlapProperties.LocalRefresh = Deletejob.TestHelloWorld("localRefresh", true);
			MagicDate.OlapProperties.SendLocale = Deletejob.TestHelloWorld("sendLocale", false);
			MagicDate.OlapProperties.RowDrillCount = (int)Deletejob.OnStatusLong("rowDrillCount", 0);
			MagicDate.OlapProperties.ServerFill = Deletejob.TestHelloWorld("serverFill", true);
			MagicDate.OlapProperties.ServerNumberFormat = Deletejob.TestHelloWorld("serverNumberFormat", true);
			MagicDate.OlapProperties.ServerFont = Deletejob.TestHelloWorld("serverFont", true);
			MagicDate.OlapProperties.ServerFontColor = Deletejob.TestHelloWorld("serverFontColor", true);
			Deletejob.BindParameter();
		}

		/// <summary>
		/// Fills the web query section from attributes, then walks its children, where only
		/// "tables" is read.
		/// </summary>
		private void GetCommandFor(TXlsxValueAxis QualifiedName, TDataConnection BaseIdentifier)
		{
			BaseIdentifier.WebQueryProperties = new TDataConnectionWebQueryProperties();

			BaseIdentifier.WebQueryProperties.Xml = QualifiedName.TestHelloWorld("xml", false);
			BaseIdentifier.WebQueryProperties.SourceData = QualifiedName.TestHelloWorld("sourceData", false);
			BaseIdentifier.WebQueryProperties.ParsePre = QualifiedName.TestHelloWorld("parsePre", false);
			// The attribute named "consecutive" is what sets ConsecutiveDelimiters.
			BaseIdentifier.WebQueryProperties.ConsecutiveDelimiters = QualifiedName.TestHelloWorld("consecutive", false);
			BaseIdentifier.WebQueryProperties.FirstRow = QualifiedName.TestHelloWorld("firstRow", false);
			BaseIdentifier.WebQueryProperties.Xl97 = QualifiedName.TestHelloWorld("xl97", false);
			BaseIdentifier.WebQueryProperties.TextDates = QualifiedName.TestHelloWorld("textDates", false);
			BaseIdentifier.WebQueryProperties.Xl2000 = QualifiedName.TestHelloWorld("xl2000", false);
			BaseIdentifier.WebQueryProperties.Url = QualifiedName.GetAttribute("url");
			BaseIdentifier.WebQueryProperties.Post = QualifiedName.GetAttribute("post");
			BaseIdentifier.WebQueryProperties.HtmlTables = QualifiedName.TestHelloWorld("htmlTables", false);
			BaseIdentifier.WebQueryProperties.HtmlFormat = GetStackDepth(QualifiedName);
			BaseIdentifier.WebQueryProperties.EditPage = QualifiedName.GetAttribute("editPage");
			if (QualifiedName.AdjustDuration)
				QualifiedName.MakeUrl(); //Empty tag.
			else
			{
				string k = QualifiedName.CreateLogEvent();
				if (!QualifiedName.MakeUrl()) return;
				while (!QualifiedName.IsNumber(k))
				{
					if (QualifiedName.SetCapped() == "tables")
						ValidateCookie(QualifiedName, BaseIdentifier.WebQueryProperties);
					else
						QualifiedName.GetActionGroup();
				}
			}
		}

		/// <summary>
		/// A missing or unknown htmlFormat maps to None.
		/// </summary>
		private static TDataConnectionHtmlFormat GetStackDepth(TXlsxValueAxis PrimaryKey)
		{
			switch (PrimaryKey.GetAttribute("htmlFormat"))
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
		/// Appends one table entry for each m, s or x child in document order, so positions in
		/// Tables follow the markup. For example, an s child with v="Sales" followed by an x child
		/// with v="2" gives two entries: the first has TableName "Sales" and the second has
		/// TableIndex 2. An m child adds an entry with neither field set.
		/// </summary>
		private void ValidateCookie(TXlsxValueAxis WarningAssert, TDataConnectionWebQueryProperties HasEndTag)
		{
			if (WarningAssert.AdjustDuration)
				WarningAssert.MakeUrl(); //Empty tag.
			else
			{
				string k = WarningAssert.CreateLogEvent();
				if (!WarningAssert.MakeUrl()) return;
				while (!WarningAssert.IsNumber(k))
				{
					switch (WarningAssert.SetCapped())
					{
						case "m":
							HasEndTag.Tables.Add(new TDataConnectionTable());
							WarningAssert.BindParameter();
							break;
						case "s":
							HasEndTag.Tables.Add(new TDataConnectionTable());
							HasEndTag.Tables[HasEndTag.Tables.Count - 1].TableName = WarningAssert.GetAttribute("v");
							WarningAssert.BindParameter();
							break;
						case "x":
							HasEndTag.Tables.Add(new TDataConnectionTable());
							HasEndTag.Tables[HasEndTag.Tables.Count - 1].TableIndex = (int)WarningAssert.OnStatusLong("v", 0);
							WarningAssert.BindParameter();
							break;
						default:
							WarningAssert.GetActionGroup();
							break;
					}
				}
			}
		}

		/// <summary>
		/// Unlike most flags here, prompt, delimited and tab default to true, and firstRow defaults
		/// to 1.
		/// </summary>
		private void GetPushDelta(TXlsxValueAxis Jobdatamap, TDataConnection SuggestedState)
		{
			SuggestedState.TextImportProperties = new TDataConnectionTextImportProperties();

			SuggestedState.TextImportProperties.PromptForFileName = Jobdatamap.TestHelloWorld("prompt", true);
			SuggestedState.TextImportProperties.FileType = GetByLocalName(Jobdatamap);
			SuggestedState.TextImportProperties.CharacterSet = Jobdatamap.GetAttribute("characterSet");
			SuggestedState.TextImportProperties.FirstRow = (int)Jobdatamap.OnStatusLong("firstRow", 1);
			SuggestedState.TextImportProperties.SourceFile = Jobdatamap.GetAttribute("sourceFile");
			SuggestedState.TextImportProperties.IsDelimited = Jobdatamap.TestHelloWorld("delimited", true);
			SuggestedState.TextImportProperties.DecimalSeparator = Jobdatamap.GetAttribute("decimal");
			// An empty or missing decimal attribute becomes "." and an empty or missing thousands
			// attribute becomes ",", so neither separator is null or empty after this method.
			if (string.IsNullOrEmpty(SuggestedState.TextImportProperties.DecimalSeparator))
				SuggestedState.TextImportProperties.DecimalSeparator = ".";
			SuggestedState.TextImportProperties.ThousandsSeparator = Jobdatamap.GetAttribute("thousands");
			if (string.IsNullOrEmpty(SuggestedState.TextImportProperties.ThousandsSeparator))
				SuggestedState.TextImportProperties.ThousandsSeparator = ",";
			SuggestedState.TextImportProperties.TabIsDelimiter = Jobdatamap.TestHelloWorld("tab", true);
			SuggestedState.TextImportProperties.SpaceIsDelimiter = Jobdatamap.TestHelloWorld("space", false);
			SuggestedState.TextImportProperties.CommaIsDelimiter = Jobdatamap.TestHelloWorld("comma", false);
			SuggestedState.TextImportProperties.SemicolonIsDelimiter = Jobdatamap.TestHelloWorld("semicolon", false);
			SuggestedState.TextImportProperties.ConsecutiveDelimiters = Jobdatamap.TestHelloWorld("consecutive", false);
			SuggestedState.TextImportProperties.Qualifier = ParseInternal(Jobdatamap);
			SuggestedState.TextImportProperties.Delimiter = Jobdatamap.GetAttribute("delimiter");
			if (Jobdatamap.AdjustDuration)
				Jobdatamap.MakeUrl(); //Empty tag.
			else
			{
				string k = Jobdatamap.CreateLogEvent();
				if (!Jobdatamap.MakeUrl()) return;
				while (!Jobdatamap.IsNumber(k))
				{
					// textFields entries are appended to the TextFields collection of the
					// TextImportProperties object created above.
					if (Jobdatamap.SetCapped() == "textFields")
						RemoveBehavior(Jobdatamap, SuggestedState.TextImportProperties.TextFields);
					else
						Jobdatamap.GetActionGroup();
				}
			}
		}

		/// <summary>
		/// A missing or unknown qualifier maps to DoubleQuote.
		/// </summary>
		private static TDataConnectionQualifier ParseInternal(TXlsxValueAxis DialogName)
		{
			switch (DialogName.GetAttribute("qualifier"))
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
		/// A missing or unknown fileType maps to Windows, the same as "win".
		/// </summary>
		private static TDataConnectionFileType GetByLocalName(TXlsxValueAxis HttpNotFound)
		{
			switch (HttpNotFound.GetAttribute("fileType"))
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
		/// Hands each textField child to ListFiles. The collection is not cleared first, so entries
		/// from repeated textFields elements add up.
		/// </summary>
		private void RemoveBehavior(TXlsxValueAxis ImagePathName, TDataConnectionTextFields PossiblyEmpty)
		{
			if (ImagePathName.AdjustDuration)
				ImagePathName.MakeUrl(); //Empty tag.
			else
			{
				string k = ImagePathName.CreateLogEvent();
				if (!ImagePathName.MakeUrl()) return;
				while (!ImagePathName.IsNumber(k))
				{
					if (ImagePathName.SetCapped() == "textField")
						ListFiles(ImagePathName, PossiblyEmpty);
					else
						ImagePathName.GetActionGroup();
				}
					
			}
		}

		private void ListFiles(TXlsxValueAxis ResourceFiles, TDataConnectionTextFields ToolbarIcon)
		{
			// The entry is added first and then fetched back as the last item before its fields
			// are set.
			ToolbarIcon.Add(new TDataConnectionTextField());
			TDataConnectionTextField Textfield = ToolbarIcon[ToolbarIcon.Count - 1];
			Textfield.FieldType = TestCopyTo(ResourceFiles.GetAttribute("type"));
			Textfield.Position = (int)ResourceFiles.OnStatusLong("position", 0);
			ResourceFiles.BindParameter();
		}

		/// <summary>
		/// Type codes are matched case-sensitively, so "mdy" is not "MDY" and falls to General, as
		/// does a missing type.
		/// </summary>
		private TDataConnectionFieldType TestCopyTo(string RelatedSymbols)
		{
			switch (RelatedSymbols)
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
		/// Parameters is replaced by a new, empty collection before any child is read, so even an
		/// empty parameters element leaves a collection present.
		/// </summary>
		private void ComputeOffsets(TXlsxValueAxis SpriteImage, TDataConnection KeyNonceStore)
		{
			KeyNonceStore.Parameters = new TDataConnectionParameters();

			if (SpriteImage.AdjustDuration)
				SpriteImage.MakeUrl(); //Empty tag.
			else
			{
				string j = SpriteImage.CreateLogEvent();
				if (!SpriteImage.MakeUrl()) return;
				while (!SpriteImage.IsNumber(j))
				{
					if (SpriteImage.SetCapped() == "parameter")
						GetFolderPath(SpriteImage, KeyNonceStore.Parameters);
					else
						SpriteImage.GetActionGroup();
				}
			}
		}

		/// <summary>
		/// Adds one parameter per parameter element, in document order.
		/// </summary>
		private void GetFolderPath(TXlsxValueAxis SourceVersion, TDataConnectionParameters TodayLower)
		{
			TodayLower.Add(new TDataConnectionParameter());
			TDataConnectionParameter Param = TodayLower[TodayLower.Count - 1];
			Param.Name = SourceVersion.GetAttribute("name");
			Param.SqlType = (int)SourceVersion.OnStatusLong("sqlType", 0);
			Param.ParameterType = ToDecimal(SourceVersion);
			Param.RefreshOnChange = SourceVersion.TestHelloWorld("refreshOnChange", false);
			Param.Prompt = SourceVersion.GetAttribute("prompt");
			// The typed values are nullable and set only when their attribute is present. A
			// parameter with integer="5" and no other value attribute ends with AsInteger 5, while
			// AsBoolean, AsDouble, AsString and AsCell stay null.
			Param.AsBoolean = SourceVersion.HasAttribute("boolean") ? SourceVersion.TestHelloWorld("boolean", false) : (bool?)null;
			Param.AsDouble = SourceVersion.HasAttribute("double") ? SourceVersion.TestExplain("double", 0) : (double?)null;
			Param.AsInteger = SourceVersion.HasAttribute("integer") ? (int?)SourceVersion.OnStatusLong("integer", 0) : (int?)null;
			Param.AsString = SourceVersion.HasAttribute("string") ? SourceVersion.GetAttribute("string") : null;
			Param.AsCell = SourceVersion.HasAttribute("cell") ? SourceVersion.GetAttribute("cell") : null;
			SourceVersion.BindParameter();
		}

		/// <summary>
		/// A missing or unknown parameterType maps to Prompt.
		/// </summary>
		private static TDataConnectionParameterType ToDecimal(TXlsxValueAxis MaxStackSize)
		{
			switch (MaxStackSize.GetAttribute("parameterType"))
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
