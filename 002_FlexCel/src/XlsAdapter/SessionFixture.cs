/*
 * Turns a TDataConnections collection into a string by driving a Router3 writer over an in-memory
 * UTF-8 stream. TestOkOne is the only non-private entry point. It passes the writer to
 * WriteConnections, which works down through one method per nested block: each connection, then
 * its database, OLAP, web query, text import and parameter sections, with web tables and text
 * fields nested one level deeper. Each WndProc call shown is matched by a ForAll call in the same
 * method, so the nesting of the calls follows the nesting of the blocks. Small switch helpers turn
 * enum values into the short strings the writer receives, and return null for any value they do
 * not map.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class SessionFixture
    {
        /// <summary>
        /// A null collection gives an empty string rather than null. Footer reaches the writer only
        /// through FileParameter.SetElementName. The stream is disposed when the using block ends,
        /// after the text has been taken from it.
        /// </summary>
        public string TestOkOne(TDataConnections RatingsCount, bool Footer)
        {
            if (RatingsCount == null) return "";
            using (MemoryStream AStream = new MemoryStream())
            {
                Router3 AWriter = new Router3((string)null, true, false, FileParameter.SetElementName(Footer));
                // The writer is bound to the stream before anything is written to it.
                // UTF8Encoding(false) adds no byte order mark to the output.
                AWriter.AllowAccess(AStream, new UTF8Encoding(false));
                this.WriteConnections(AWriter, RatingsCount);

                // This call comes after all the connections are written and before the buffer is
                // read, so anything it emits is part of the returned text.
                AWriter.PutBlockImpl();

                // The bytes are decoded with the writer's SegmentsCount. The checked cast throws
                // OverflowException if the stream ever grows past int.MaxValue bytes.
                return AWriter.SegmentsCount.GetString(AStream.ToArray(), 0, checked((int)AStream.Length));
            }
        }

        #region Write helpers
        /// <summary>
        /// The outer block is opened by ValidateLogOn and closed by AsInt32, with every connection
        /// written between those two calls.
        /// </summary>
        private void WriteConnections(Router3 Writer, TDataConnections Connections)
        {
            Writer.ValidateLogOn("connections", false);
            this.WriteConnectionList(Writer, Connections);
            Writer.AsInt32();
        }
        private void WriteConnectionList(Router3 Writer, TDataConnections Connections)
        {
            // An empty collection still produces the outer block, with nothing inside it.
            for (int i = 0; i < Connections.Count; i++)
            {
                Writer.WndProc("connection");
                this.WriteConnection(Writer, Connections[i]);
                Writer.ForAll();
            }
        }

        private void WriteConnection(Router3 Writer, TDataConnection Connection)
        {
            Writer.FromHex("id", Connection.ID, 0);
            Writer.CompileModule("sourceFile", Connection.SourceFile);
            Writer.CompileModule("odcFile", Connection.OdcFile);
            Writer.GetMaxPosition("keepAlive", Connection.KeepAlive, false);
            Writer.FromHex("interval", Connection.Interval, 0);
            Writer.CompileModule("name", Connection.Name);
            Writer.CompileModule("description", Connection.Description);
            Writer.AppendArgument("type", (int)Connection.ConnectionType, 0);
            Writer.AppendArgument("reconnectionMethod", (int)Connection.ReconnectionMethod, 1);
            Writer.GetPrefix("refreshedVersion", Connection.RefreshedVersion);
            Writer.AppendArgument("minRefreshableVersion", Connection.MinRefreshableVersion, 0);
            Writer.GetMaxPosition("savePassword", Connection.SavePassword, false);
            Writer.GetMaxPosition("new", Connection.IsNew, false);
            Writer.GetMaxPosition("deleted", Connection.Deleted, false);
            Writer.GetMaxPosition("onlyUseConnectionFile", Connection.OnlyUseConnectionFile, false);
            Writer.GetMaxPosition("background", Connection.Background, false);
            Writer.GetMaxPosition("refreshOnLoad", Connection.RefreshOnLoad, false);
            Writer.GetMaxPosition("saveData", Connection.SaveData, false);
            // Credential methods that GetCredentialsString does not map reach the writer as null.
            Writer.CompileModule("credentials", this.GetCredentialsString(Connection.Credentials));
            Writer.CompileModule("singleSignOnId", Connection.SingleSignOnId);

            // Because && binds tighter than ||, the flag is (type is neither CustomOLEDB nor Text)
            // or web query properties exist or text import properties exist. For a Text connection
            // with no DbProperties, no web query and no text import, the flag is false, so an
            // empty dbPr block is still written.
            this.WriteDbProperties(Writer, Connection.DbProperties, Connection.ConnectionType != TDataConnectionType.CustomOLEDB && Connection.ConnectionType != TDataConnectionType.Text || Connection.WebQueryProperties != null || Connection.TextImportProperties != null);
            this.WriteOlapProperties(Writer, Connection.OlapProperties);
            this.WriteWebQueryProperties(Writer, Connection.WebQueryProperties);
            this.WriteTextImportProperties(Writer, Connection.TextImportProperties);
            this.WriteParameters(Writer, Connection.Parameters);
        }

        /// <summary>
        /// When DbProperties is null and SkipIfNull is true, nothing is written. Otherwise a dbPr
        /// block is always produced.
        /// </summary>
        private void WriteDbProperties(Router3 Writer, TDataConnectionDbProperties DbProperties, bool SkipIfNull)
        {
            if (DbProperties == null && SkipIfNull) return;
            Writer.WndProc("dbPr");
            if (DbProperties == null)
            {
                // The null case writes only empty connection and command values, and leaves out
                // serverCommand and commandType.
                Writer.SetupTextBox("connection", "", false);
                Writer.SetupTextBox("command", "", false);
            }
            else
            {
                Writer.SetupTextBox("connection", DbProperties.Connection, false);
                Writer.SetupTextBox("command", DbProperties.Command, false);
                Writer.CompileModule("serverCommand", DbProperties.ServerCommand);
                Writer.AppendArgument("commandType", DbProperties.CommandType, 2);
            }
            Writer.ForAll();
        }

        private void WriteOlapProperties(Router3 Writer, TDataConnectionOlapProperties OlapProperties)
        {
            // Without OLAP properties no olapPr block is written at all.
            if (OlapProperties == null) return;
            Writer.WndProc("olapPr");
            Writer.GetMaxPosition("local", OlapProperties.Local, false);
            Writer.CompileModule("localConnection", OlapProperties.LocalConnection);
            Writer.GetMaxPosition("localRefresh", OlapProperties.LocalRefresh, true);
            Writer.GetMaxPosition("sendLocale", OlapProperties.SendLocale, false);
            Writer.AppendArgument("rowDrillCount", OlapProperties.RowDrillCount, 0);
            Writer.GetMaxPosition("serverFill", OlapProperties.ServerFill, true);
            Writer.GetMaxPosition("serverNumberFormat", OlapProperties.ServerNumberFormat, true);
            Writer.GetMaxPosition("serverFont", OlapProperties.ServerFont, true);
            Writer.GetMaxPosition("serverFontColor", OlapProperties.ServerFontColor, true);
            Writer.ForAll();
        }

        private void WriteWebQueryProperties(Router3 Writer, TDataConnectionWebQueryProperties WebQuery)
        {
            if (WebQuery == null) return;
            Writer.WndProc("webPr");
            Writer.GetMaxPosition("xml", WebQuery.Xml, false);
            Writer.GetMaxPosition("sourceData", WebQuery.SourceData, false);
            Writer.GetMaxPosition("parsePre", WebQuery.ParsePre, false);
            Writer.GetMaxPosition("consecutive", WebQuery.ConsecutiveDelimiters, false);
            Writer.GetMaxPosition("firstRow", WebQuery.FirstRow, false);
            Writer.GetMaxPosition("xl97", WebQuery.Xl97, false);
            Writer.GetMaxPosition("textDates", WebQuery.TextDates, false);
            Writer.GetMaxPosition("xl2000", WebQuery.Xl2000, false);
            Writer.CompileModule("url", WebQuery.Url);
            Writer.CompileModule("post", WebQuery.Post);
            Writer.GetMaxPosition("htmlTables", WebQuery.HtmlTables, false);
            Writer.CompileModule("htmlFormat", this.GetHtmlFormatString(WebQuery.HtmlFormat));
            Writer.CompileModule("editPage", WebQuery.EditPage);

            // The tables block is written only when at least one table exists. The ForAll below
            // this if closes webPr itself.
            if (WebQuery.Tables.Count > 0)
            {
                Writer.WndProc("tables");
                this.WriteTables(Writer, WebQuery.Tables);
                Writer.ForAll();
            }
            Writer.ForAll();
        }

        private void WriteTables(Router3 Writer, TDataConnectionTables Tables)
        {
            // The item count is written before the items, inside the tables block.
            Writer.GetPrefix("count", Tables.Count);
            for (int i = 0; i < Tables.Count; i++)
            {
                TDataConnectionTable Item = Tables[i];
                // There are three cases. No index and no name gives an "m" entry. Any index gives
                // "x" with that index, even if a name is also set: TableIndex 3 with TableName
                // "Prices" gives x with v=3. Otherwise the entry is "s" with the name.
                if (!Item.TableIndex.HasValue && string.IsNullOrEmpty(Item.TableName))
                {
                    Writer.WndProc("m");
                }
                else if (Item.TableIndex.HasValue)
                {
                    Writer.WndProc("x");
                    Writer.GetPrefix("v", Item.TableIndex.Value);
                }
                else
                {
                    Writer.WndProc("s");
                    Writer.CompileModule("v", Item.TableName);
                }
                Writer.ForAll();
            }
        }

        /// <summary>
        /// Only RTF and All have strings here. Any other format returns null.
        /// </summary>
        private string GetHtmlFormatString(TDataConnectionHtmlFormat HtmlFormat)
        {
            switch (HtmlFormat)
            {
                case TDataConnectionHtmlFormat.RTF: return "rtf";
                case TDataConnectionHtmlFormat.All: return "all";
                default: return null;
            }
        }

        private void WriteTextImportProperties(Router3 Writer, TDataConnectionTextImportProperties TextImport)
        {
            if (TextImport == null) return;
            Writer.WndProc("textPr");
            Writer.GetMaxPosition("prompt", TextImport.PromptForFileName, true);
            Writer.CompileModule("fileType", this.GetFileTypeString(TextImport.FileType));
            Writer.CompileModule("characterSet", TextImport.CharacterSet);
            Writer.AppendArgument("firstRow", TextImport.FirstRow, 1);
            Writer.CompileModule("sourceFile", TextImport.SourceFile);
            Writer.GetMaxPosition("delimited", TextImport.IsDelimited, true);

            // A separator is written only when it differs from "." or ",". A null separator also
            // differs from these, so it is passed to the writer.
            if (TextImport.DecimalSeparator != ".")
                Writer.CompileModule("decimal", TextImport.DecimalSeparator);

            if (TextImport.ThousandsSeparator != ",")
                Writer.CompileModule("thousands", TextImport.ThousandsSeparator);

            Writer.GetMaxPosition("tab", TextImport.TabIsDelimiter, true);
            Writer.GetMaxPosition("space", TextImport.SpaceIsDelimiter, false);
            Writer.GetMaxPosition("comma", TextImport.CommaIsDelimiter, false);
            Writer.GetMaxPosition("semicolon", TextImport.SemicolonIsDelimiter, false);
            Writer.GetMaxPosition("consecutive", TextImport.ConsecutiveDelimiters, false);
            Writer.CompileModule("qualifier", this.GetQualifierString(TextImport.Qualifier));
            Writer.CompileModule("delimiter", TextImport.Delimiter);
            // The textFields block is written only when fields exist. Its count comes first, from
            // WriteTextFields.
            if (TextImport.TextFields.Count > 0)
            {
                Writer.WndProc("textFields");
                this.WriteTextFields(Writer, TextImport.TextFields);
                Writer.ForAll();
            }
            Writer.ForAll();
        }

        /// <summary>
        /// Only SingleQuote and None are mapped here. Every other qualifier gives null.
        /// </summary>
        private string GetQualifierString(TDataConnectionQualifier Qualifier)
        {
            switch (Qualifier)
            {
                case TDataConnectionQualifier.SingleQuote: return "singleQuote";
                case TDataConnectionQualifier.None: return "none";
                default: return null;
            }
        }
        /// <summary>
        /// Linux maps to the three-letter "lin". Any type not listed gives null.
        /// </summary>
        private string GetFileTypeString(TDataConnectionFileType FileType)
        {
            switch (FileType)
            {
                case TDataConnectionFileType.Mac: return "mac";
                case TDataConnectionFileType.Dos: return "dos";
                case TDataConnectionFileType.Linux: return "lin";
                case TDataConnectionFileType.Other: return "other";
                default: return null;
            }
        }

        /// <summary>
        /// The caller opens and closes the textFields block, and this method opens a textField
        /// block for each item.
        /// </summary>
        private void WriteTextFields(Router3 Writer, TDataConnectionTextFields TextFields)
        {
            Writer.GetPrefix("count", TextFields.Count);
            for (int i = 0; i < TextFields.Count; i++)
            {
                TDataConnectionTextField Item = TextFields[i];
                Writer.WndProc("textField");
                this.WriteTextField(Writer, Item);
                Writer.ForAll();
            }
        }
        private void WriteTextField(Router3 Writer, TDataConnectionTextField TextField)
        {
            // A field type that GetFieldTypeString does not map is passed as null.
            Writer.CompileModule("type", this.GetFieldTypeString(TextField.FieldType));
            Writer.AppendArgument("position", TextField.Position, 0);
        }

        /// <summary>
        /// The date orders map to three-letter codes, such as DayMonthYear to "DMY".
        /// EastAsianYearMonthDay maps to "EMD", and unlisted types give null.
        /// </summary>
        private string GetFieldTypeString(TDataConnectionFieldType FieldType)
        {
            switch (FieldType)
            {
                case TDataConnectionFieldType.Text: return "text";
                case TDataConnectionFieldType.MonthDayYear: return "MDY";
                case TDataConnectionFieldType.DayMonthYear: return "DMY";
                case TDataConnectionFieldType.YearMonthDay: return "YMD";
                case TDataConnectionFieldType.MonthYearDay: return "MYD";
                case TDataConnectionFieldType.DayYearMonth: return "DYM";
                case TDataConnectionFieldType.YearDayMonth: return "YDM";
                case TDataConnectionFieldType.Skip: return "skip";
                case TDataConnectionFieldType.EastAsianYearMonthDay: return "EMD";
                default: return null;
            }
        }

        private void WriteParameters(Router3 Writer, TDataConnectionParameters Parameters)
        {
            // A null or empty collection writes nothing, not even an empty parameters block.
            if (Parameters == null || Parameters.Count == 0) return;
            Writer.WndProc("parameters");

            // The count comes before the items. Each item opens its own block in WriteParameter,
            // unlike text fields, where the loop does that.
            Writer.GetPrefix("count", Parameters.Count);
            for (int i = 0; i < Parameters.Count; i++)
            {
                this.WriteParameter(Writer, Parameters[i]);
            }
            Writer.ForAll();
        }

        private void WriteParameter(Router3 Writer, TDataConnectionParameter Parameter)
        {
            Writer.WndProc("parameter");
            Writer.CompileModule("name", Parameter.Name);
            Writer.AppendArgument("sqlType", Parameter.SqlType, 0);
            Writer.CompileModule("parameterType", this.GetParameterTypeString(Parameter.ParameterType));
            Writer.GetMaxPosition("refreshOnChange", Parameter.RefreshOnChange, false);
            Writer.CompileModule("prompt", Parameter.Prompt);
            // The third argument is the negation of the value, so it never equals the value being
            // passed.
            if (Parameter.AsBoolean.HasValue) Writer.GetMaxPosition("boolean", Parameter.AsBoolean.Value, !Parameter.AsBoolean.Value);
            // Each typed value that is present is written in this fixed order: boolean, double,
            // integer, string, cell. A parameter with several of them set writes all of them.
            if (Parameter.AsDouble.HasValue) Writer.OnSetup("double", Parameter.AsDouble.Value);
            if (Parameter.AsInteger.HasValue) Writer.GetPrefix("integer", Parameter.AsInteger.Value);
            // Empty strings are skipped in the same way as null ones, for both the string and the
            // cell value.
            if (!string.IsNullOrEmpty(Parameter.AsString)) Writer.CompileModule("string", Parameter.AsString);
            if (!string.IsNullOrEmpty(Parameter.AsCell)) Writer.CompileModule("cell", Parameter.AsCell);
            Writer.ForAll();
        }

        /// <summary>
        /// Only Value and Cell are mapped here. Any other parameter type gives null.
        /// </summary>
        private string GetParameterTypeString(TDataConnectionParameterType ParameterType)
        {
            switch (ParameterType)
            {
                case TDataConnectionParameterType.Value: return "value";
                case TDataConnectionParameterType.Cell: return "cell";
                default: return null;
            }
        }

        /// <summary>
        /// None, Stored and Prompt each have a string. Any other credential method gives null.
        /// </summary>
        private string GetCredentialsString(TDataConnectionCredentialMethod Credentials)
        {
            switch (Credentials)
            {
                case TDataConnectionCredentialMethod.None: return "none";
                case TDataConnectionCredentialMethod.Stored: return "stored";
                case TDataConnectionCredentialMethod.Prompt: return "prompt";
                default: return null;
            }
        }

        #endregion
    }
}
