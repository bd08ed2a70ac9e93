/*
 * Serializes a TDataConnections collection into an in-memory text document. PromoteTypes sets up a
 * StatController over a MemoryStream, and PopulateStore brackets the output with
 * ReadAndResolve("connections") and SetChildByRole. TryReadNull writes one "connection" block per
 * item through Method2. Method2 writes the connection's scalar values by name, then hands each
 * optional sub-block (dbPr, olapPr, webPr, textPr, parameters) to a helper that returns early when
 * its source is absent. Every GetModuleName call is balanced by a CreateJson call on the same
 * controller, so each helper must leave the nesting as it found it, and the small switch helpers
 * turn enums into written tokens, or null for unlisted values.
 */
using System;
using System.Text;
using System.Xml;
using FlexCel.Core;
using System.IO;
using System.Xml.XPath;

namespace FlexCel.XlsAdapter
{
	internal class InQualifier
	{
		/// <summary>
		/// Returns an empty string for a null collection; otherwise it builds the whole output in a
		/// MemoryStream and decodes the bytes. The encoding handed to DwordDivMod is UTF-8 without
		/// a byte order mark. The buffer is read only after ResolveMember has run, and the checked
		/// cast throws OverflowException instead of truncating if the stream grows past
		/// int.MaxValue bytes.
		/// </summary>
		public string PromoteTypes(TDataConnections TokenPosition, bool HasSymbols)
		{
			if (TokenPosition == null) 
				return "";
			
			using (MemoryStream ms = new MemoryStream())
			{
                // HasSymbols reaches the controller only through DMDSLBase.SetCredentials; the
                // other constructor arguments are fixed.
                StatController w = new StatController(null, true, false, DMDSLBase.SetCredentials(HasSymbols));
				w.DwordDivMod(ms, new UTF8Encoding(false));
				PopulateStore(w, TokenPosition);
				w.ResolveMember();
				return w.LastEvent.GetString(ms.ToArray(), 0, checked((int) ms.Length));
			} 
		}


        /// <summary>
        /// An empty collection still produces the ReadAndResolve/SetChildByRole pair, with nothing
        /// between them.
        /// </summary>
        void PopulateStore(StatController CurrentChar, TDataConnections CloseAll)
		{
			CurrentChar.ReadAndResolve("connections", false);
            TryReadNull(CurrentChar, CloseAll);
			CurrentChar.SetChildByRole();
		}

        /// <summary>
        /// Items are written in collection index order, each between a "connection" GetModuleName
        /// and its CreateJson.
        /// </summary>
        void TryReadNull(StatController SingleEntry, TDataConnections TokensList)
        {
            for (int i = 0; i < TokensList.Count; i++)
            {
				SingleEntry.GetModuleName("connection");
				Method2(SingleEntry, TokensList[i]);
				SingleEntry.CreateJson();
            }
        }

        /// <summary>
        /// The call order sets the output order: scalar values come first, then the nested blocks
        /// in the fixed order dbPr, olapPr, webPr, textPr, parameters. Credentials goes through
        /// GetMagnitude, so an unlisted credential method is passed on as null.
        /// </summary>
        private void Method2(StatController IsThreadSafe, TDataConnection OrderDetails)
		{
			IsThreadSafe.EndOfWord2 ("id", OrderDetails.ID);
			IsThreadSafe.AsyncGet("sourceFile", OrderDetails.SourceFile);
			IsThreadSafe.AsyncGet("odcFile", OrderDetails.OdcFile);
			IsThreadSafe.RemoveNodes("keepAlive", OrderDetails.KeepAlive, false);
			IsThreadSafe.EndOfWord2 ("interval", OrderDetails.Interval);
			IsThreadSafe.AsyncGet("name", OrderDetails.Name);
			IsThreadSafe.AsyncGet("description", OrderDetails.Description);
			IsThreadSafe.Repeat2 ("type", (int)OrderDetails.ConnectionType);
            IsThreadSafe.Repeat2("reconnectionMethod", (int)OrderDetails.ReconnectionMethod, 1);
			IsThreadSafe.GetCref ("refreshedVersion", OrderDetails.RefreshedVersion);
			IsThreadSafe.Repeat2 ("minRefreshableVersion", OrderDetails.MinRefreshableVersion);
			IsThreadSafe.RemoveNodes("savePassword", OrderDetails.SavePassword, false);
			IsThreadSafe.RemoveNodes("new", OrderDetails.IsNew, false);
			IsThreadSafe.RemoveNodes("deleted", OrderDetails.Deleted, false);
			IsThreadSafe.RemoveNodes("onlyUseConnectionFile", OrderDetails.OnlyUseConnectionFile, false);
			IsThreadSafe.RemoveNodes("background", OrderDetails.Background, false);
			IsThreadSafe.RemoveNodes("refreshOnLoad", OrderDetails.RefreshOnLoad, false);
			IsThreadSafe.RemoveNodes("saveData", OrderDetails.SaveData, false);
			IsThreadSafe.AsyncGet("credentials", GetMagnitude(OrderDetails.Credentials));
			IsThreadSafe.AsyncGet("singleSignOnId", OrderDetails.SingleSignOnId);

			// Because && binds tighter than ||, the flag reads as (type is neither CustomOLEDB nor
			// Text) || web properties present || text-import properties present. Example: a
			// CustomOLEDB connection with no DbProperties, WebQueryProperties or
			// TextImportProperties gives false, so ByteArrays still writes a dbPr block with an
			// empty connection and command. A connection of any other type with null DbProperties
			// gives true and writes nothing.
			ByteArrays(IsThreadSafe, OrderDetails.DbProperties, OrderDetails.ConnectionType != TDataConnectionType.CustomOLEDB 
				&& OrderDetails.ConnectionType != TDataConnectionType.Text || OrderDetails.WebQueryProperties != null || OrderDetails.TextImportProperties != null);

			TestSelectMany(IsThreadSafe, OrderDetails.OlapProperties);

			ApplyRectangle(IsThreadSafe, OrderDetails.WebQueryProperties);
			TryGetOneValue(IsThreadSafe, OrderDetails.TextImportProperties);
			Rebase(IsThreadSafe, OrderDetails.Parameters);
		}

		/// <summary>
		/// Output is skipped only when there are no DB properties and the caller's flag is true.
		/// When properties are missing but the flag is false, a placeholder dbPr with an empty
		/// connection and command is written, and serverCommand and commandType are left out.
		/// </summary>
		private void ByteArrays(StatController ServiceBus, TDataConnectionDbProperties DumbName, bool ExprClassName)
		{
			if (DumbName == null && (ExprClassName)) return;
			
			ServiceBus.GetModuleName("dbPr");
			if (DumbName == null)
			{
                ServiceBus.OnSizeChanged("connection", "", false);
				ServiceBus.OnSizeChanged("command", "", false);
			}
			else
			{
                ServiceBus.OnSizeChanged("connection", DumbName.Connection, false);
				ServiceBus.OnSizeChanged("command", DumbName.Command, false);
	            ServiceBus.AsyncGet("serverCommand",DumbName.ServerCommand);
				ServiceBus.Repeat2 ("commandType", DumbName.CommandType, 2);
			}
			
			ServiceBus.CreateJson();
		}

		/// <summary>
		/// Writes nothing when there are no OLAP properties; otherwise it emits one olapPr block
		/// and closes it.
		/// </summary>
		private void TestSelectMany(StatController NamespaceURI, TDataConnectionOlapProperties RootUrl)
		{
			if (RootUrl == null) return;

			NamespaceURI.GetModuleName("olapPr");
            NamespaceURI.RemoveNodes("local", RootUrl.Local, false);
			NamespaceURI.AsyncGet ("localConnection", RootUrl.LocalConnection);
			NamespaceURI.RemoveNodes ("localRefresh", RootUrl.LocalRefresh, true);
			NamespaceURI.RemoveNodes ("sendLocale", RootUrl.SendLocale, false);
			NamespaceURI.Repeat2("rowDrillCount", RootUrl.RowDrillCount);
            NamespaceURI.RemoveNodes("serverFill", RootUrl.ServerFill, true);
            NamespaceURI.RemoveNodes("serverNumberFormat", RootUrl.ServerNumberFormat, true);
            NamespaceURI.RemoveNodes("serverFont", RootUrl.ServerFont, true);
            NamespaceURI.RemoveNodes("serverFontColor", RootUrl.ServerFontColor, true);
			NamespaceURI.CreateJson();

		}
		

		/// <summary>
		/// Writes a webPr block only when web-query properties exist. htmlFormat goes through
		/// EnsureDateTime, so formats other than RTF and All are written as null.
		/// </summary>
		private void ApplyRectangle(StatController TileWidth, TDataConnectionWebQueryProperties IsCompound)
		{
			if (IsCompound == null) return;

			TileWidth.GetModuleName("webPr");
            TileWidth.RemoveNodes("xml", IsCompound.Xml, false);
            TileWidth.RemoveNodes("sourceData", IsCompound.SourceData, false);
            TileWidth.RemoveNodes("parsePre", IsCompound.ParsePre, false);
            TileWidth.RemoveNodes("consecutive", IsCompound.ConsecutiveDelimiters, false);
            TileWidth.RemoveNodes("firstRow", IsCompound.FirstRow, false);
            TileWidth.RemoveNodes("xl97", IsCompound.Xl97, false);
            TileWidth.RemoveNodes("textDates", IsCompound.TextDates, false);
            TileWidth.RemoveNodes("xl2000", IsCompound.Xl2000, false);
			TileWidth.AsyncGet ("url", IsCompound.Url);
			TileWidth.AsyncGet("post", IsCompound.Post);
            TileWidth.RemoveNodes("htmlTables", IsCompound.HtmlTables, false);
			TileWidth.AsyncGet("htmlFormat",  EnsureDateTime(IsCompound.HtmlFormat));
			TileWidth.AsyncGet ("editPage", IsCompound.EditPage);
			// The tables block is emitted only for a non-empty list. Its CreateJson closes
			// "tables", and the one after the if closes webPr, so both calls are needed.
			if (IsCompound.Tables.Count > 0)
			{
				TileWidth.GetModuleName("tables");
				CreateEntry(TileWidth, IsCompound.Tables);
				TileWidth.CreateJson();
			}
			TileWidth.CreateJson();
		}

		/// <summary>
		/// Writes the count first, then one entry per table, chosen by precedence. A TableIndex
		/// wins even when a name is also set and gives "x" with the index as v; otherwise a
		/// non-empty TableName gives "s" with the name; with neither, an empty "m" entry is
		/// written. Example: index 3 with name "Sales" produces "x" with v=3.
		/// </summary>
		private void CreateEntry(StatController PrimaryColor, TDataConnectionTables Filepath)
		{
			PrimaryColor.GetCref("count", Filepath.Count);
			for (int i = 0; i < Filepath.Count; i++)
			{
				TDataConnectionTable t = Filepath[i];
				if (t.TableIndex == null && string.IsNullOrEmpty(t.TableName))	PrimaryColor.GetModuleName("m");
				else if (t.TableIndex != null) 
				{
					PrimaryColor.GetModuleName("x");
					PrimaryColor.GetCref("v", t.TableIndex.Value);
				}
				else
				{
					PrimaryColor.GetModuleName("s");
					PrimaryColor.AsyncGet("v", t.TableName);
				} 
				PrimaryColor.CreateJson();
			}
		}

		/// <summary>
		/// Only RTF and All map to tokens; every other value returns null, which is handed to
		/// AsyncGet unchanged.
		/// </summary>
		private string EnsureDateTime(TDataConnectionHtmlFormat RotationX)
		{
			switch (RotationX)
			{
				case TDataConnectionHtmlFormat.RTF: 
					return "rtf";
				case TDataConnectionHtmlFormat.All: 
					return "all";
				default: 
					return null;
			}
		}

        /// <summary>
        /// Writes a textPr block only when text-import properties exist.
        /// </summary>
        private void TryGetOneValue(StatController Backend, TDataConnectionTextImportProperties ForeignKeysSql)
		{
			if (ForeignKeysSql == null) return;

			Backend.GetModuleName("textPr");
            Backend.RemoveNodes("prompt", ForeignKeysSql.PromptForFileName, true);
			Backend.AsyncGet("fileType", TestMethodName(ForeignKeysSql.FileType));
			Backend.AsyncGet("characterSet", ForeignKeysSql.CharacterSet);
			Backend.Repeat2("firstRow", ForeignKeysSql.FirstRow, 1);
			Backend.AsyncGet("sourceFile", ForeignKeysSql.SourceFile);
            Backend.RemoveNodes("delimited", ForeignKeysSql.IsDelimited, true);
			// The decimal and thousands separators are written only when they differ from "." and
			// "," respectively. String != compares by value, so an equal string built separately
			// is still skipped.
			if(ForeignKeysSql.DecimalSeparator != ".") Backend.AsyncGet("decimal", ForeignKeysSql.DecimalSeparator);
			if(ForeignKeysSql.ThousandsSeparator != ",") Backend.AsyncGet("thousands", ForeignKeysSql.ThousandsSeparator);
            Backend.RemoveNodes("tab", ForeignKeysSql.TabIsDelimiter, true);
            Backend.RemoveNodes("space", ForeignKeysSql.SpaceIsDelimiter, false);
            Backend.RemoveNodes("comma", ForeignKeysSql.CommaIsDelimiter, false);
            Backend.RemoveNodes("semicolon", ForeignKeysSql.SemicolonIsDelimiter, false);
            Backend.RemoveNodes("consecutive", ForeignKeysSql.ConsecutiveDelimiters, false);
			Backend.AsyncGet("qualifier", GetCursorPos(ForeignKeysSql.Qualifier));
			Backend.AsyncGet("delimiter", ForeignKeysSql.Delimiter);
			
			// textFields appears only for a non-empty list; the CreateJson after the if closes
			// textPr itself.
			if (ForeignKeysSql.TextFields.Count > 0)
			{
				Backend.GetModuleName("textFields");
				CountedWrap(Backend, ForeignKeysSql.TextFields);
				Backend.CreateJson();
			}
			Backend.CreateJson();
		}

		/// <summary>
		/// Maps SingleQuote and None; any other qualifier returns null.
		/// </summary>
		private string GetCursorPos(TDataConnectionQualifier SeatName)
		{
			switch (SeatName)
			{
				case TDataConnectionQualifier.SingleQuote: 
					return "singleQuote";
				case TDataConnectionQualifier.None: 
					return "none";
				default: 
					return null;
			}
		}

		/// <summary>
		/// Linux maps to the three-letter token "lin"; unlisted file types return null.
		/// </summary>
		private string TestMethodName(TDataConnectionFileType Abbreviated)
		{
			switch (Abbreviated)
			{
				case TDataConnectionFileType.Mac: 
					return "mac";
				case TDataConnectionFileType.Dos: 
					return "dos";
				case TDataConnectionFileType.Linux: 
					return "lin";
				case TDataConnectionFileType.Other: 
					return "other";
				default: 
					return null;
			}
		}

		/// <summary>
		/// The count is written before the items, then each field gets its own textField block,
		/// filled by TestAsBsonNull.
		/// </summary>
		private void CountedWrap(StatController ServerVersion, TDataConnectionTextFields ClientState)
		{
			ServerVersion.GetCref("count", ClientState.Count);
			for (int i = 0; i < ClientState.Count; i++)
			{
				TDataConnectionTextField ls = ClientState[i];
				ServerVersion.GetModuleName("textField");
				TestAsBsonNull(ServerVersion, ls);
				ServerVersion.CreateJson();
			}
		}

		/// <summary>
		/// Writes the field's type token from Route3 and its position, leaving the opening and
		/// closing of the block to CountedWrap.
		/// </summary>
		private void TestAsBsonNull(StatController PendingRequest, TDataConnectionTextField Employer)
		{
			PendingRequest.AsyncGet("type", Route3(Employer.FieldType));
			PendingRequest.Repeat2("position", Employer.Position);
		}

		/// <summary>
		/// Maps field types to short tokens, for example DayMonthYear to "DMY" and
		/// EastAsianYearMonthDay to "EMD"; unlisted values return null.
		/// </summary>
		private string Route3(TDataConnectionFieldType RelevantFormat)
		{
			switch (RelevantFormat)
			{
				case TDataConnectionFieldType.Text: 
					return "text";
				case TDataConnectionFieldType.MonthDayYear: 
					return "MDY";
				case TDataConnectionFieldType.DayMonthYear: 
					return "DMY";
				case TDataConnectionFieldType.YearMonthDay: 
					return "YMD";
				case TDataConnectionFieldType.MonthYearDay: 
					return "MYD";
				case TDataConnectionFieldType.DayYearMonth: 
					return "DYM";
				case TDataConnectionFieldType.YearDayMonth: 
					return "YDM";
				case TDataConnectionFieldType.Skip: 
					return "skip";
				case TDataConnectionFieldType.EastAsianYearMonthDay: 
					return "EMD";
				default: 
					return null;
			}
		}


		/// <summary>
		/// A null or empty parameter list writes nothing, not even an empty parameters block. The
		/// count comes before the items, and each item opens and closes its own block in
		/// LogsForBottle.
		/// </summary>
		private void Rebase(StatController SourceFiles, TDataConnectionParameters AnimalProperty)
		{
			if  (AnimalProperty == null || AnimalProperty.Count == 0) return;

			SourceFiles.GetModuleName("parameters");
			SourceFiles.GetCref("count", AnimalProperty.Count);
			for (int i = 0; i < AnimalProperty.Count; i++)
			{
				LogsForBottle(SourceFiles, AnimalProperty[i]);
			}

			SourceFiles.CreateJson();
		}


		/// <summary>
		/// Each typed value is written only when present: the nullable boolean, double and integer
		/// when they hold a value, and the string and cell when non-empty. The checks are
		/// independent, so a parameter with several values set writes all of them, in the order
		/// boolean, double, integer, string, cell.
		/// </summary>
		private void LogsForBottle(StatController Counter8, TDataConnectionParameter ReturnToken)
		{
			Counter8.GetModuleName("parameter");
			Counter8.AsyncGet ("name", ReturnToken.Name);
			Counter8.Repeat2("sqlType", ReturnToken.SqlType);
            Counter8.AsyncGet("parameterType", GetCookieName(ReturnToken.ParameterType));
			Counter8.RemoveNodes("refreshOnChange", ReturnToken.RefreshOnChange, false);
            Counter8.AsyncGet("prompt", ReturnToken.Prompt);

            if (ReturnToken.AsBoolean != null) Counter8.GetSection("boolean", ReturnToken.AsBoolean.Value);
            if (ReturnToken.AsDouble != null) Counter8.Compress("double", ReturnToken.AsDouble.Value);
            if (ReturnToken.AsInteger != null) Counter8.Repeat2("integer", ReturnToken.AsInteger.Value);
            if (!string.IsNullOrEmpty(ReturnToken.AsString)) Counter8.AsyncGet("string", ReturnToken.AsString);
            if (!string.IsNullOrEmpty(ReturnToken.AsCell)) Counter8.AsyncGet("cell", ReturnToken.AsCell);

            Counter8.CreateJson();
		}

        /// <summary>
        /// Value and Cell map to tokens; any other type returns null.
        /// </summary>
        private string GetCookieName(TDataConnectionParameterType SomeDate)
        {
            switch (SomeDate)
            {
                case TDataConnectionParameterType.Value:
                    return "value";
                case TDataConnectionParameterType.Cell:
                    return "cell";
                default: return null;
            }
        }

        /// <summary>
        /// None, Stored and Prompt map to tokens; any other method returns null.
        /// </summary>
        private string GetMagnitude(TDataConnectionCredentialMethod AsBsonSymbol)
		{
            switch (AsBsonSymbol)
            {
                case TDataConnectionCredentialMethod.None:
					return "none";
                case TDataConnectionCredentialMethod.Stored:
					return "stored";
                case TDataConnectionCredentialMethod.Prompt:
					return "prompt";
				default: return null; 
			}
		}


	}
}
