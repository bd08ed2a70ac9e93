using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.IO;
using System.Xml;



namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Turns a workbook's data connections into XML text. One root "connections" element holds one
	/// "connection" element per entry, with their child property blocks and parameters nested
	/// inside.
	/// </summary>
	internal class PosDouble
	{

    #region Public Methods

    public string HashSettings(TDataConnections Connections, bool WriterFlag)
    {
      // A null collection gives an empty string rather than an empty root element, so callers
      // cannot tell null apart from a missing root.
      if (Connections == null) return "";

      using (MemoryStream OutStream = new MemoryStream())
      {
        MethodInput Writer = new MethodInput(null, true, false, MockPipelines.AbstractMethod(WriterFlag));
        // UTF8Encoding(false) emits no byte order mark, so the decoded string does not start with
        // a BOM character.
        Writer.InitObj1(OutStream, new UTF8Encoding(false));
        WriteConnectionsRoot(Writer, Connections);
        Writer.ReadEmail();
        // checked throws OverflowException if the stream grows past int.MaxValue bytes, instead of
        // silently truncating the length.
        return Writer.Servers.GetString(OutStream.ToArray(), 0, checked((int)OutStream.Length));
      }
    }
    #endregion

    #region Private Methods

    private void WriteConnectionsRoot(MethodInput Writer, TDataConnections Connections)
    {
      Writer.CloseAsync("connections", false);

      WriteConnectionList(Writer, Connections);

      Writer.PrepareCommand();
    }


    private void WriteConnectionList(MethodInput Writer, TDataConnections Connections)
    {
      for (int i = 0; i < Connections.Count; i++)
      {
        Writer.OpenScope("connection");
        WriteConnection(Writer, Connections[i]);
        Writer.Diagnostics();
      }
    }

    private void WriteConnection(MethodInput Writer, TDataConnection Connection)
    {
      Writer.HasView("id", Connection.ID, 0L);
      Writer.CopyTo("sourceFile", Connection.SourceFile);
      Writer.CopyTo("odcFile", Connection.OdcFile);
      Writer.PeekReturnsVal("keepAlive", Connection.KeepAlive, false);
      Writer.HasView("interval", Connection.Interval, 0L);
      Writer.CopyTo("name", Connection.Name);
      Writer.CopyTo("description", Connection.Description);
      Writer.GetMembers("type", (int)Connection.ConnectionType, 0);
      Writer.GetMembers("reconnectionMethod", (int)Connection.ReconnectionMethod, 1);
      Writer.ClassStart("refreshedVersion", Connection.RefreshedVersion);
      Writer.GetMembers("minRefreshableVersion", Connection.MinRefreshableVersion, 0);
      Writer.PeekReturnsVal("savePassword", Connection.SavePassword, false);
      Writer.PeekReturnsVal("new", Connection.IsNew, false);
      Writer.PeekReturnsVal("deleted", Connection.Deleted, false);
      Writer.PeekReturnsVal("onlyUseConnectionFile", Connection.OnlyUseConnectionFile, false);
      Writer.PeekReturnsVal("background", Connection.Background, false);
      Writer.PeekReturnsVal("refreshOnLoad", Connection.RefreshOnLoad, false);
      Writer.PeekReturnsVal("saveData", Connection.SaveData, false);
      Writer.CopyTo("credentials", GetCredentialsString(Connection.Credentials));
      Writer.CopyTo("singleSignOnId", Connection.SingleSignOnId);
      // The dbPr block is skipped for a null DbProperties only when the skip flag is true. For a
      // CustomOLEDB or Text connection that has neither web nor text import properties, the flag
      // is false. In that case dbPr is still written, with empty connection and command values.
      WriteDbProperties(Writer, Connection.DbProperties,
        Connection.ConnectionType != TDataConnectionType.CustomOLEDB && Connection.ConnectionType != TDataConnectionType.Text ||
        Connection.WebQueryProperties != null || Connection.TextImportProperties != null);

      // The child blocks are written in this fixed order: dbPr, olapPr, webPr, textPr, then
      // parameters. Reordering these calls changes the element order in the output.
      WriteOlapProperties(Writer, Connection.OlapProperties);
      WriteWebQueryProperties(Writer, Connection.WebQueryProperties);
      WriteTextImportProperties(Writer, Connection.TextImportProperties);
      WriteParameters(Writer, Connection.Parameters);
    }

    private void WriteDbProperties(MethodInput Writer, TDataConnectionDbProperties DbProperties, bool SkipIfEmpty)
    {
      // Null properties are skipped only when the caller allows it. Otherwise an empty placeholder
      // block follows.
      if (DbProperties == null && SkipIfEmpty) return;
      Writer.OpenScope("dbPr");
      // The placeholder carries only empty connection and command values. serverCommand and
      // commandType are left out.
      if (DbProperties == null)
      {
        Writer.CreatePush("connection", "", false);
        Writer.CreatePush("command", "", false);
      }
      else
      {
        Writer.CreatePush("connection", DbProperties.Connection, false);
        Writer.CreatePush("command", DbProperties.Command, false);
        Writer.CopyTo("serverCommand", DbProperties.ServerCommand);
        Writer.GetMembers("commandType", DbProperties.CommandType, 2);
      }
      Writer.Diagnostics();
    }

    private void WriteOlapProperties(MethodInput Writer, TDataConnectionOlapProperties OlapProperties)
    {
      if (OlapProperties == null) return;
      Writer.OpenScope("olapPr");
      Writer.PeekReturnsVal("local", OlapProperties.Local, false);
      Writer.CopyTo("localConnection", OlapProperties.LocalConnection);
      Writer.PeekReturnsVal("localRefresh", OlapProperties.LocalRefresh, true);
      Writer.PeekReturnsVal("sendLocale", OlapProperties.SendLocale, false);
      Writer.GetMembers("rowDrillCount", OlapProperties.RowDrillCount, 0);
      Writer.PeekReturnsVal("serverFill", OlapProperties.ServerFill, true);
      Writer.PeekReturnsVal("serverNumberFormat", OlapProperties.ServerNumberFormat, true);
      Writer.PeekReturnsVal("serverFont", OlapProperties.ServerFont, true);
      Writer.PeekReturnsVal("serverFontColor", OlapProperties.ServerFontColor, true);
      Writer.Diagnostics();
    }

    private void WriteWebQueryProperties(MethodInput Writer, TDataConnectionWebQueryProperties WebProperties)
    {
      if (WebProperties == null) return;
      Writer.OpenScope("webPr");
      Writer.PeekReturnsVal("xml", WebProperties.Xml, false);
      Writer.PeekReturnsVal("sourceData", WebProperties.SourceData, false);
      Writer.PeekReturnsVal("parsePre", WebProperties.ParsePre, false);
      Writer.PeekReturnsVal("consecutive", WebProperties.ConsecutiveDelimiters, false);
      Writer.PeekReturnsVal("firstRow", WebProperties.FirstRow, false);
      Writer.PeekReturnsVal("xl97", WebProperties.Xl97, false);
      Writer.PeekReturnsVal("textDates", WebProperties.TextDates, false);
      Writer.PeekReturnsVal("xl2000", WebProperties.Xl2000, false);
      Writer.CopyTo("url", WebProperties.Url);
      Writer.CopyTo("post", WebProperties.Post);
      Writer.PeekReturnsVal("htmlTables", WebProperties.HtmlTables, false);
      Writer.CopyTo("htmlFormat", GetHtmlFormatString(WebProperties.HtmlFormat));
      Writer.CopyTo("editPage", WebProperties.EditPage);

      // An empty table list writes no "tables" element at all. Tables itself is dereferenced
      // without a null check, so it must not be null.
      if (WebProperties.Tables.Count > 0)
      {
        Writer.OpenScope("tables");
        WriteTables(Writer, WebProperties.Tables);
        Writer.Diagnostics();
      }
      Writer.Diagnostics();
    }

    private void WriteTables(MethodInput Writer, TDataConnectionTables Tables)
    {
      // The count is written before the entries and equals the number of child elements that
      // follow.
      Writer.ClassStart("count", Tables.Count);
      for (int i = 0; i < Tables.Count; i++)
      {
        TDataConnectionTable Table = Tables[i];
        // An entry with neither an index nor a non-empty name becomes an "m" element with no
        // value. When both are set, the index wins and the name is ignored.
        if (!Table.TableIndex.HasValue && string.IsNullOrEmpty(Table.TableName))
        { Writer.OpenScope("m"); }
        else if (Table.TableIndex.HasValue)
        {
          Writer.OpenScope("x");
          Writer.ClassStart("v", Table.TableIndex.Value);
        }
        else
        {
          Writer.OpenScope("s");
          Writer.CopyTo("v", Table.TableName);
        }
        Writer.Diagnostics();
      }
    }

    /// <summary>
    /// Any format not listed here maps to null.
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

    private void WriteTextImportProperties(MethodInput Writer, TDataConnectionTextImportProperties TextProperties)
    {
      if (TextProperties == null) return;
      Writer.OpenScope("textPr");
      Writer.PeekReturnsVal("prompt", TextProperties.PromptForFileName, true);
      Writer.CopyTo("fileType", GetFileTypeString(TextProperties.FileType));
      Writer.CopyTo("characterSet", TextProperties.CharacterSet);
      Writer.GetMembers("firstRow", TextProperties.FirstRow, 1);
      Writer.CopyTo("sourceFile", TextProperties.SourceFile);
      Writer.PeekReturnsVal("delimited", TextProperties.IsDelimited, true);
      // A separator equal to "." is omitted. Any other value is passed on, including null or an
      // empty string.
      if (TextProperties.DecimalSeparator != ".")
      {
        Writer.CopyTo("decimal", TextProperties.DecimalSeparator);
      }

      // Same rule as the decimal separator, with "," as the value that is omitted.
      if (TextProperties.ThousandsSeparator != ",")
      {
        Writer.CopyTo("thousands", TextProperties.ThousandsSeparator);
      }

      Writer.PeekReturnsVal("tab", TextProperties.TabIsDelimiter, true);
      Writer.PeekReturnsVal("space", TextProperties.SpaceIsDelimiter, false);
      Writer.PeekReturnsVal("comma", TextProperties.CommaIsDelimiter, false);
      Writer.PeekReturnsVal("semicolon", TextProperties.SemicolonIsDelimiter, false);
      Writer.PeekReturnsVal("consecutive", TextProperties.ConsecutiveDelimiters, false);
      Writer.CopyTo("qualifier", GetQualifierString(TextProperties.Qualifier));
      Writer.CopyTo("delimiter", TextProperties.Delimiter);
      // TextFields is dereferenced without a null check. An empty list writes no "textFields"
      // element.
      if (TextProperties.TextFields.Count > 0)
      {
        Writer.OpenScope("textFields");
        WriteTextFields(Writer, TextProperties.TextFields);

        Writer.Diagnostics();
      }

      Writer.Diagnostics();

    }

    /// <summary>
    /// Any qualifier other than SingleQuote and None maps to null.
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
    /// Linux maps to the short form "lin". Any unlisted value maps to null.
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

    private void WriteTextFields(MethodInput Writer, TDataConnectionTextFields TextFields)
    {

      Writer.ClassStart("count", TextFields.Count);
      for (int i = 0; i < TextFields.Count; i++)
      {
        TDataConnectionTextField TextField = TextFields[i];
        Writer.OpenScope("textField");
        WriteTextField(Writer, TextField);
        Writer.Diagnostics();
      }

    }

    private void WriteTextField(MethodInput Writer, TDataConnectionTextField TextField)
    {
      Writer.CopyTo("type", GetFieldTypeString(TextField.FieldType));
      Writer.GetMembers("position", TextField.Position, 0);
    }

    /// <summary>
    /// Any unlisted field type maps to null. EastAsianYearMonthDay maps to "EMD".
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

    private void WriteParameters(MethodInput Writer, TDataConnectionParameters Parameters)
    {
      // A null or empty parameter list writes no "parameters" element. This differs from tables
      // and text fields, where a null list is not checked.
      if (Parameters == null || Parameters.Count == 0) return;
      Writer.OpenScope("parameters");
      // The count is written before the parameter elements and must match how many follow.
      Writer.ClassStart("count", Parameters.Count);
      for (int i = 0; i < Parameters.Count; i++)
      {
        WriteParameter(Writer, Parameters[i]);
      }
      Writer.Diagnostics();
    }

    private void WriteParameter(MethodInput Writer, TDataConnectionParameter Parameter)
    {
      Writer.OpenScope("parameter");
      Writer.CopyTo("name", Parameter.Name);
      Writer.GetMembers("sqlType", Parameter.SqlType, 0);
      Writer.CopyTo("parameterType", GetParameterTypeString(Parameter.ParameterType));
      Writer.PeekReturnsVal("refreshOnChange", Parameter.RefreshOnChange, false);
      Writer.CopyTo("prompt", Parameter.Prompt);
      // Each typed value is written only when it is set. Nothing here enforces a single value, so
      // several can appear on one parameter.
      if (Parameter.AsBoolean.HasValue) Writer.PeekReturnsVal("boolean", Parameter.AsBoolean.Value, false);
      if (Parameter.AsDouble.HasValue) Writer.DoCommute("double", Parameter.AsDouble.Value);
      if (Parameter.AsInteger.HasValue) Writer.GetMembers("integer", Parameter.AsInteger.Value, 0);
      // An empty string is treated as unset, so an empty AsString or AsCell value is never
      // written.
      if (!string.IsNullOrEmpty(Parameter.AsString)) Writer.CopyTo("string", Parameter.AsString);
      if (!string.IsNullOrEmpty(Parameter.AsCell)) Writer.CopyTo("cell", Parameter.AsCell);
      Writer.Diagnostics();
    }
    /// <summary>
    /// Any parameter type other than Value and Cell maps to null.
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
    /// Any credential method other than None, Stored and Prompt maps to null.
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
