/*
 * Serializes a TDataConnections collection into connections markup text, using a TOpenXmlWriter
 * over an in-memory UTF-8 stream. HashSettings is the entry point. It builds the writer and passes
 * it to WriteConnectionsRoot, which sends every connection through WriteConnection. That method in
 * turn calls one helper per optional child section: database, OLAP, web query, text import and
 * parameters. Every helper writes through the one shared writer, so output order follows call
 * order, and each Test1747 call is matched by a BothWays call before its parent's. Small switch
 * helpers turn enum values into attribute strings and return null for values they don't map.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.IO;
using System.Xml;



namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds no fields; all state lives in the writer and stream created inside each HashSettings
	/// call.
	/// </summary>
	internal class PosDouble
	{

    #region Public Methods

    /// <summary>
    /// Returns the markup as a string, with WriterFlag only choosing the namespace set through
    /// TXlsxNamespaces.ThenOutputIs. A null collection returns an empty string without creating a
    /// writer, while an empty collection still yields the root with no connection children.
    /// </summary>
    public string HashSettings(TDataConnections Connections, bool WriterFlag)
    {
      if (Connections == null) return "";

      using (MemoryStream OutStream = new MemoryStream())
      {
        TOpenXmlWriter Writer = new TOpenXmlWriter(null, true, false, TXlsxNamespaces.ThenOutputIs(WriterFlag));
        // The stream is attached before anything is written, and UTF8Encoding(false) means no byte
        // order mark is emitted at the start of the output.
        Writer.CompileModule(OutStream, new UTF8Encoding(false));
        WriteConnectionsRoot(Writer, Connections);
        // Called only after the root is complete and before OutStream is read back, so it comes
        // between writing and decoding.
        Writer.CheckModifiers();
        // The whole buffer is decoded from offset 0. The checked cast throws OverflowException
        // rather than wrapping if the stream length ever exceeded int.MaxValue.
        return Writer.a61dc9b3fd8284a6388045e758c819638.GetString(OutStream.ToArray(), 0, checked((int)OutStream.Length));
      }
    }
    #endregion

    #region Private Methods

    private void WriteConnectionsRoot(TOpenXmlWriter Writer, TDataConnections Connections)
    {
      // The UnboundType and GetLocals calls bracket the list, so every connection element lands
      // between them.
      Writer.UnboundType("connections", false);

      WriteConnectionList(Writer, Connections);

      Writer.GetLocals();
    }


    private void WriteConnectionList(TOpenXmlWriter Writer, TDataConnections Connections)
    {
      // Connections are written in index order, each between its own Test1747/BothWays pair.
      for (int i = 0; i < Connections.Count; i++)
      {
        Writer.Test1747("connection");
        WriteConnection(Writer, Connections[i]);
        Writer.BothWays();
      }
    }

    private void WriteConnection(TOpenXmlWriter Writer, TDataConnection Connection)
    {
      // Attributes are written first, in this fixed order, before any child section. The numeric
      // calls carry a trailing value: 0 for id, interval, type and minRefreshableVersion, and 1
      // for reconnectionMethod.
      Writer.PeekTriggers("id", Connection.ID, 0L);
      Writer.LoadBindings("sourceFile", Connection.SourceFile);
      Writer.LoadBindings("odcFile", Connection.OdcFile);
      Writer.RemoveByName("keepAlive", Connection.KeepAlive, false);
      Writer.PeekTriggers("interval", Connection.Interval, 0L);
      Writer.LoadBindings("name", Connection.Name);
      Writer.LoadBindings("description", Connection.Description);
      Writer.FormatList("type", (int)Connection.ConnectionType, 0);
      Writer.FormatList("reconnectionMethod", (int)Connection.ReconnectionMethod, 1);
      Writer.WhatIWantToDo("refreshedVersion", Connection.RefreshedVersion);
      Writer.FormatList("minRefreshableVersion", Connection.MinRefreshableVersion, 0);
      Writer.RemoveByName("savePassword", Connection.SavePassword, false);
      Writer.RemoveByName("new", Connection.IsNew, false);
      Writer.RemoveByName("deleted", Connection.Deleted, false);
      Writer.RemoveByName("onlyUseConnectionFile", Connection.OnlyUseConnectionFile, false);
      Writer.RemoveByName("background", Connection.Background, false);
      Writer.RemoveByName("refreshOnLoad", Connection.RefreshOnLoad, false);
      Writer.RemoveByName("saveData", Connection.SaveData, false);
      // An unmapped credential method yields null from GetCredentialsString.
      Writer.LoadBindings("credentials", GetCredentialsString(Connection.Credentials));
      Writer.LoadBindings("singleSignOnId", Connection.SingleSignOnId);
      // Because && binds tighter than ||, SkipIfEmpty is false only when the type is CustomOLEDB
      // or Text and both WebQueryProperties and TextImportProperties are null. For example, a Text
      // connection with no web, text or db properties still gets a dbPr with empty connection and
      // command values. The same null db properties on an ODBC-type connection write nothing.
      WriteDbProperties(Writer, Connection.DbProperties,
        Connection.ConnectionType != TDataConnectionType.CustomOLEDB && Connection.ConnectionType != TDataConnectionType.Text ||
        Connection.WebQueryProperties != null || Connection.TextImportProperties != null);

      WriteOlapProperties(Writer, Connection.OlapProperties);
      WriteWebQueryProperties(Writer, Connection.WebQueryProperties);
      WriteTextImportProperties(Writer, Connection.TextImportProperties);
      WriteParameters(Writer, Connection.Parameters);
    }

    /// <summary>
    /// With non-null DbProperties the section is always written, whatever SkipIfEmpty says. The
    /// empty-values branch runs only when SkipIfEmpty is false.
    /// </summary>
    private void WriteDbProperties(TOpenXmlWriter Writer, TDataConnectionDbProperties DbProperties, bool SkipIfEmpty)
    {
      if (DbProperties == null && SkipIfEmpty) return;
      Writer.Test1747("dbPr");
      if (DbProperties == null)
      {
        Writer.XMLBody("connection", "", false);
        Writer.XMLBody("command", "", false);
      }
      else
      {
        Writer.XMLBody("connection", DbProperties.Connection, false);
        Writer.XMLBody("command", DbProperties.Command, false);
        Writer.LoadBindings("serverCommand", DbProperties.ServerCommand);
        // commandType carries 2 as its trailing value, unlike the 0 used for most numeric
        // attributes.
        Writer.FormatList("commandType", DbProperties.CommandType, 2);
      }
      Writer.BothWays();
    }

    private void WriteOlapProperties(TOpenXmlWriter Writer, TDataConnectionOlapProperties OlapProperties)
    {
      // A null OLAP section writes nothing.
      if (OlapProperties == null) return;
      Writer.Test1747("olapPr");
      Writer.RemoveByName("local", OlapProperties.Local, false);
      Writer.LoadBindings("localConnection", OlapProperties.LocalConnection);
      // localRefresh, serverFill, serverNumberFormat, serverFont and serverFontColor are passed
      // true as their trailing value. The other flags in this element pass false.
      Writer.RemoveByName("localRefresh", OlapProperties.LocalRefresh, true);
      Writer.RemoveByName("sendLocale", OlapProperties.SendLocale, false);
      Writer.FormatList("rowDrillCount", OlapProperties.RowDrillCount, 0);
      Writer.RemoveByName("serverFill", OlapProperties.ServerFill, true);
      Writer.RemoveByName("serverNumberFormat", OlapProperties.ServerNumberFormat, true);
      Writer.RemoveByName("serverFont", OlapProperties.ServerFont, true);
      Writer.RemoveByName("serverFontColor", OlapProperties.ServerFontColor, true);
      Writer.BothWays();
    }

    private void WriteWebQueryProperties(TOpenXmlWriter Writer, TDataConnectionWebQueryProperties WebProperties)
    {
      if (WebProperties == null) return;
      Writer.Test1747("webPr");
      Writer.RemoveByName("xml", WebProperties.Xml, false);
      Writer.RemoveByName("sourceData", WebProperties.SourceData, false);
      Writer.RemoveByName("parsePre", WebProperties.ParsePre, false);
      Writer.RemoveByName("consecutive", WebProperties.ConsecutiveDelimiters, false);
      Writer.RemoveByName("firstRow", WebProperties.FirstRow, false);
      Writer.RemoveByName("xl97", WebProperties.Xl97, false);
      Writer.RemoveByName("textDates", WebProperties.TextDates, false);
      Writer.RemoveByName("xl2000", WebProperties.Xl2000, false);
      Writer.LoadBindings("url", WebProperties.Url);
      Writer.LoadBindings("post", WebProperties.Post);
      Writer.RemoveByName("htmlTables", WebProperties.HtmlTables, false);
      // Only RTF and All map to strings; any other format passes null.
      Writer.LoadBindings("htmlFormat", GetHtmlFormatString(WebProperties.HtmlFormat));
      Writer.LoadBindings("editPage", WebProperties.EditPage);

      // An empty table list writes no tables wrapper. When the wrapper is written, its BothWays
      // comes before the one for webPr.
      if (WebProperties.Tables.Count > 0)
      {
        Writer.Test1747("tables");
        WriteTables(Writer, WebProperties.Tables);
        Writer.BothWays();
      }
      Writer.BothWays();
    }

    private void WriteTables(TOpenXmlWriter Writer, TDataConnectionTables Tables)
    {
      // The count is written before the entries it describes.
      Writer.WhatIWantToDo("count", Tables.Count);
      for (int i = 0; i < Tables.Count; i++)
      {
        TDataConnectionTable Table = Tables[i];
        // Three cases are checked in order. With no index and no name, an empty "m" entry is
        // written. An index wins even when a name is also set, so index 3 with name "Sales" writes
        // an "x" entry with v = 3. Otherwise the name is written as an "s" entry.
        if (!Table.TableIndex.HasValue && string.IsNullOrEmpty(Table.TableName))
        { Writer.Test1747("m"); }
        else if (Table.TableIndex.HasValue)
        {
          Writer.Test1747("x");
          Writer.WhatIWantToDo("v", Table.TableIndex.Value);
        }
        else
        {
          Writer.Test1747("s");
          Writer.LoadBindings("v", Table.TableName);
        }
        Writer.BothWays();
      }
    }

    /// <summary>
    /// Returns null for every value other than RTF and All.
    /// </summary>
    private string GetHtmlFormatString(TDataConnectionHtmlFormat HtmlFormat)
    {
      switch (HtmlFormat)
      {
        case TDataConnectionHtmlFormat.RTF:
          return "rtf";
        case TDataConnectionHtmlFormat.All:
          return "all";
      }
      return null;
    }

    private void WriteTextImportProperties(TOpenXmlWriter Writer, TDataConnectionTextImportProperties TextProperties)
    {
      if (TextProperties == null) return;
      Writer.Test1747("textPr");
      // prompt, delimited and tab are passed true as their trailing value; the other delimiter
      // flags pass false.
      Writer.RemoveByName("prompt", TextProperties.PromptForFileName, true);
      Writer.LoadBindings("fileType", GetFileTypeString(TextProperties.FileType));
      Writer.LoadBindings("characterSet", TextProperties.CharacterSet);
      Writer.FormatList("firstRow", TextProperties.FirstRow, 1);
      Writer.LoadBindings("sourceFile", TextProperties.SourceFile);
      Writer.RemoveByName("delimited", TextProperties.IsDelimited, true);
      // A decimal separator equal to "." writes no attribute; any other value, including null, is
      // written.
      if (TextProperties.DecimalSeparator != ".")
      {
        Writer.LoadBindings("decimal", TextProperties.DecimalSeparator);
      }

      // Likewise, the thousands separator is written only when it differs from ",".
      if (TextProperties.ThousandsSeparator != ",")
      {
        Writer.LoadBindings("thousands", TextProperties.ThousandsSeparator);
      }

      Writer.RemoveByName("tab", TextProperties.TabIsDelimiter, true);
      Writer.RemoveByName("space", TextProperties.SpaceIsDelimiter, false);
      Writer.RemoveByName("comma", TextProperties.CommaIsDelimiter, false);
      Writer.RemoveByName("semicolon", TextProperties.SemicolonIsDelimiter, false);
      Writer.RemoveByName("consecutive", TextProperties.ConsecutiveDelimiters, false);
      // Only SingleQuote and None map to strings; other qualifiers pass null.
      Writer.LoadBindings("qualifier", GetQualifierString(TextProperties.Qualifier));
      Writer.LoadBindings("delimiter", TextProperties.Delimiter);
      // An empty field list writes no textFields wrapper. Otherwise the wrapper is closed before
      // the enclosing textPr.
      if (TextProperties.TextFields.Count > 0)
      {
        Writer.Test1747("textFields");
        WriteTextFields(Writer, TextProperties.TextFields);

        Writer.BothWays();
      }

      Writer.BothWays();

    }

    /// <summary>
    /// Any qualifier other than SingleQuote or None yields null.
    /// </summary>
    private string GetQualifierString(TDataConnectionQualifier Qualifier)
    {
      switch (Qualifier)
      {
        case TDataConnectionQualifier.SingleQuote:
          return "singleQuote";
        case TDataConnectionQualifier.None:
          return "none";
      }
      return null;
    }

    /// <summary>
    /// Linux maps to "lin"; values outside the four cases yield null.
    /// </summary>
    private string GetFileTypeString(TDataConnectionFileType FileType)
    {
      switch (FileType)
      {
        case TDataConnectionFileType.Mac:
          return "mac";
        case TDataConnectionFileType.Dos:
          return "dos";
        case TDataConnectionFileType.Linux:
          return "lin";
        case TDataConnectionFileType.Other:
          return "other";
      }
      return null;
    }

    private void WriteTextFields(TOpenXmlWriter Writer, TDataConnectionTextFields TextFields)
    {

      // The count precedes the textField entries, which keep list order.
      Writer.WhatIWantToDo("count", TextFields.Count);
      for (int i = 0; i < TextFields.Count; i++)
      {
        TDataConnectionTextField TextField = TextFields[i];
        Writer.Test1747("textField");
        WriteTextField(Writer, TextField);
        Writer.BothWays();
      }

    }

    /// <summary>
    /// The field type string may be null for unmapped values, and position carries 0 as its
    /// trailing value.
    /// </summary>
    private void WriteTextField(TOpenXmlWriter Writer, TDataConnectionTextField TextField)
    {
      Writer.LoadBindings("type", GetFieldTypeString(TextField.FieldType));
      Writer.FormatList("position", TextField.Position, 0);
    }

    /// <summary>
    /// Each listed field type maps to a fixed code; any other value returns null.
    /// </summary>
    private string GetFieldTypeString(TDataConnectionFieldType FieldType)
    {
      switch (FieldType)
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

      }
      return null;
    }

    private void WriteParameters(TOpenXmlWriter Writer, TDataConnectionParameters Parameters)
    {
      // A null or empty parameter list writes nothing, not even the parameters wrapper.
      if (Parameters == null || Parameters.Count == 0) return;
      Writer.Test1747("parameters");
      Writer.WhatIWantToDo("count", Parameters.Count);
      for (int i = 0; i < Parameters.Count; i++)
      {
        WriteParameter(Writer, Parameters[i]);
      }
      Writer.BothWays();
    }

    /// <summary>
    /// Each parameter is opened and closed here, so WriteParameters only supplies the wrapper and
    /// count.
    /// </summary>
    private void WriteParameter(TOpenXmlWriter Writer, TDataConnectionParameter Parameter)
    {
      Writer.Test1747("parameter");
      Writer.LoadBindings("name", Parameter.Name);
      Writer.FormatList("sqlType", Parameter.SqlType, 0);
      Writer.LoadBindings("parameterType", GetParameterTypeString(Parameter.ParameterType));
      Writer.RemoveByName("refreshOnChange", Parameter.RefreshOnChange, false);
      Writer.LoadBindings("prompt", Parameter.Prompt);
      // Each typed value is checked on its own, so a parameter with several values set writes all
      // of them. Empty strings for AsString or AsCell are skipped.
      if (Parameter.AsBoolean.HasValue) Writer.ClassStart("boolean", Parameter.AsBoolean.Value);
      if (Parameter.AsDouble.HasValue) Writer.FindKey("double", Parameter.AsDouble.Value);
      if (Parameter.AsInteger.HasValue) Writer.WhatIWantToDo("integer", Parameter.AsInteger.Value);
      if (!string.IsNullOrEmpty(Parameter.AsString)) Writer.LoadBindings("string", Parameter.AsString);
      if (!string.IsNullOrEmpty(Parameter.AsCell)) Writer.LoadBindings("cell", Parameter.AsCell);
      Writer.BothWays();
    }
    /// <summary>
    /// Only Value and Cell map to strings; other parameter types yield null.
    /// </summary>
    private string GetParameterTypeString(TDataConnectionParameterType ParameterType)
    {
      switch (ParameterType)
      {
        case TDataConnectionParameterType.Value:
          return "value";
        case TDataConnectionParameterType.Cell:
          return "cell";
      }
      return null;
    }

    /// <summary>
    /// None, Stored and Prompt are the only mapped methods; anything else returns null.
    /// </summary>
    private string GetCredentialsString(TDataConnectionCredentialMethod Credentials)
    {
      switch (Credentials)
      {
        case TDataConnectionCredentialMethod.None:
          return "none";
        case TDataConnectionCredentialMethod.Stored:
          return "stored";
        case TDataConnectionCredentialMethod.Prompt:
          return "prompt";
      }
      return null;
    }

    #endregion
  }
}
