/*
 * Serializes a TDataConnections collection to text. GetMessages sets up a ViewRenderer over an
 * in-memory stream, and a chain of private Write methods walks each connection and then its db,
 * OLAP, web-query, text-import and parameter sub-objects, writing each as a named element with
 * named values. Nested elements are opened with GetLines1 and closed with ElemMatch, so the two
 * calls must stay paired; the root is opened by OnMouseUp and closed by ToJsonString. The
 * Get...Name helpers turn enum values into short names and return null for any value they don't
 * list. The writer passed down every call is the only shared state.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter; 

/// <summary>
/// Holds no fields: every method works only on its arguments, so one instance can serve any number
/// of calls.
/// </summary>
internal class StartReader
{
	/// <summary>
	/// Returns an empty string for a null collection. An empty but non-null collection still
	/// produces the root element, with no children.
	/// </summary>
	public string GetMessages(TDataConnections TypeOfParsing, bool VisualTop)
	{
		if (TypeOfParsing == null) return "";
     
        using MemoryStream ms = new MemoryStream();
        // VisualTop is used only here, mapped through CapturedKind.LookupMethod into the writer's
        // constructor.
        ViewRenderer obj = new ViewRenderer(null, true, false, CapturedKind.LookupMethod(VisualTop));
        // The output goes to ms as UTF-8 with no byte order mark, so the bytes read back below
        // carry no preamble.
        obj.OpenRead(ms, new UTF8Encoding(false));
        WriteConnections(obj, TypeOfParsing);
        // Runs after the whole tree is written and before ms is read, so anything it emits is part
        // of the returned text.
        obj.AssetPaths();
        // Decodes the buffered bytes with the writer's AvatarUrl encoding. The checked cast throws
        // OverflowException rather than wrapping if the stream grows past int.MaxValue bytes.
        return obj.AvatarUrl.GetString(ms.ToArray(), 0, checked((int)ms.Length));
	}

    private void WriteConnections(ViewRenderer writer, TDataConnections connections)
    {
        writer.OnMouseUp("connections", false);
        WriteConnectionList(writer, connections);
        // Closes the root opened by OnMouseUp; WriteConnectionList must run between these two
        // calls.
        writer.ToJsonString();
    }

    private void WriteConnectionList(ViewRenderer writer, TDataConnections connections)
    {
        for (int i = 0; i < connections.Count; i = checked(i + 1))
        {
            // Each connection gets its own element; WriteConnection only adds values and children
            // inside it.
            writer.GetLines1("connection");
            WriteConnection(writer, connections[i]);
            writer.ElemMatch();
        }
    }

    private void WriteConnection(ViewRenderer writer, TDataConnection connection)
    {
        // Every named value of the connection is written before any child element from the
        // Write...Properties calls further down. The trailing argument on most calls varies by
        // value, for example 0 here and 1 for reconnectionMethod.
        writer.FromRgba("id", connection.ID, 0L);
        writer.RewindStream("sourceFile", connection.SourceFile);
        writer.RewindStream("odcFile", connection.OdcFile);
        writer.AddRenderer("keepAlive", connection.KeepAlive, false);
        writer.FromRgba("interval", connection.Interval, 0L);
        writer.RewindStream("name", connection.Name);
        writer.RewindStream("description", connection.Description);
        // Enums are written as their underlying integer, not as a name.
        writer.TestTearDown("type", (int)connection.ConnectionType, 0);
        writer.TestTearDown("reconnectionMethod", (int)connection.ReconnectionMethod, 1);
        // refreshedVersion is the only connection value written without a trailing argument.
        writer.UpperBound("refreshedVersion", connection.RefreshedVersion);
        writer.TestTearDown("minRefreshableVersion", connection.MinRefreshableVersion, 0);
        writer.AddRenderer("savePassword", connection.SavePassword, false);
        writer.AddRenderer("new", connection.IsNew, false);
        writer.AddRenderer("deleted", connection.Deleted, false);
        writer.AddRenderer("onlyUseConnectionFile", connection.OnlyUseConnectionFile, false);
        writer.AddRenderer("background", connection.Background, false);
        writer.AddRenderer("refreshOnLoad", connection.RefreshOnLoad, false);
        writer.AddRenderer("saveData", connection.SaveData, false);
        // GetCredentialsName maps only None, Stored and Prompt; any other value passes null.
        writer.RewindStream("credentials", GetCredentialsName(connection.Credentials));
        writer.RewindStream("singleSignOnId", connection.SingleSignOnId);
        // skipIfMissing is false only when the type is CustomOLEDB or Text and there are neither
        // web-query nor text-import properties. For a CustomOLEDB connection with no DbProperties
        // and no other sub-objects, this yields false, so an empty dbPr is still written.
        WriteDbProperties(writer, connection.DbProperties, connection.ConnectionType is not (TDataConnectionType.CustomOLEDB or TDataConnectionType.Text) || (connection.WebQueryProperties != null || connection.TextImportProperties != null));
        WriteOlapProperties(writer, connection.OlapProperties);
        WriteWebQueryProperties(writer, connection.WebQueryProperties);
        WriteTextImportProperties(writer, connection.TextImportProperties);
        WriteParameters(writer, connection.Parameters);
    }

    private void WriteDbProperties(ViewRenderer writer, TDataConnectionDbProperties dbProperties, bool skipIfMissing)
    {
        // A null dbProperties returns early only when skipping is allowed. Otherwise a dbPr
        // element is written with empty connection and command strings.
        if (dbProperties == null && skipIfMissing) return;
        writer.GetLines1("dbPr");
        if (dbProperties == null)
        {
            writer.AppendTypeName("connection", "", false);
            writer.AppendTypeName("command", "", false);
        }
        else
        {
            writer.AppendTypeName("connection", dbProperties.Connection, false);
            writer.AppendTypeName("command", dbProperties.Command, false);
            writer.RewindStream("serverCommand", dbProperties.ServerCommand);
            // commandType is written with 2 as its trailing argument, unlike the other numeric
            // values here.
            writer.TestTearDown("commandType", dbProperties.CommandType, 2);
        }

        writer.ElemMatch();
    }

    private void WriteOlapProperties(ViewRenderer writer, TDataConnectionOlapProperties olapProperties)
    {
        // OLAP, web-query and text-import elements are all left out completely when their object
        // is null.
        if (olapProperties == null) return;
        writer.GetLines1("olapPr");
        writer.AddRenderer("local", olapProperties.Local, false);
        writer.RewindStream("localConnection", olapProperties.LocalConnection);
        // From here most OLAP flags pass true as the trailing argument, where the connection's
        // flags pass false.
        writer.AddRenderer("localRefresh", olapProperties.LocalRefresh, true);
        writer.AddRenderer("sendLocale", olapProperties.SendLocale, false);
        writer.TestTearDown("rowDrillCount", olapProperties.RowDrillCount, 0);
        writer.AddRenderer("serverFill", olapProperties.ServerFill, true);
        writer.AddRenderer("serverNumberFormat", olapProperties.ServerNumberFormat, true);
        writer.AddRenderer("serverFont", olapProperties.ServerFont, true);
        writer.AddRenderer("serverFontColor", olapProperties.ServerFontColor, true);
        writer.ElemMatch();
    }

    private void WriteWebQueryProperties(ViewRenderer writer, TDataConnectionWebQueryProperties webProperties)
    {
        if (webProperties == null) return;
        writer.GetLines1("webPr");
        writer.AddRenderer("xml", webProperties.Xml, false);
        writer.AddRenderer("sourceData", webProperties.SourceData, false);
        writer.AddRenderer("parsePre", webProperties.ParsePre, false);
        writer.AddRenderer("consecutive", webProperties.ConsecutiveDelimiters, false);
        writer.AddRenderer("firstRow", webProperties.FirstRow, false);
        writer.AddRenderer("xl97", webProperties.Xl97, false);
        writer.AddRenderer("textDates", webProperties.TextDates, false);
        writer.AddRenderer("xl2000", webProperties.Xl2000, false);
        writer.RewindStream("url", webProperties.Url);
        writer.RewindStream("post", webProperties.Post);
        writer.AddRenderer("htmlTables", webProperties.HtmlTables, false);
        writer.RewindStream("htmlFormat", GetHtmlFormatName(webProperties.HtmlFormat));
        writer.RewindStream("editPage", webProperties.EditPage);
        // Tables must be non-null because Count is read directly. The tables element appears only
        // when there is at least one entry.
        if (webProperties.Tables.Count > 0)
        {
            writer.GetLines1("tables");
            WriteTables(writer, webProperties.Tables);
            writer.ElemMatch();
        }

        writer.ElemMatch();
    }

    private void WriteTables(ViewRenderer writer, TDataConnectionTables tables)
    {
        // The count value comes first and equals the number of child entries written by the loop.
        writer.UpperBound("count", tables.Count);
        for (int i = 0; i < tables.Count; i = checked(i + 1))
        {
            TDataConnectionTable tDataConnectionTable = tables[i];
            // If TableIndex is set, an x entry is written even when a name is also present. Only a
            // null index with a non-empty name gives an s entry. If neither is set, an empty m
            // entry is written.
            if (!tDataConnectionTable.TableIndex.HasValue && string.IsNullOrEmpty(tDataConnectionTable.TableName))
            {
                writer.GetLines1("m");
            }
            else if (tDataConnectionTable.TableIndex.HasValue)
            {
                writer.GetLines1("x");
                writer.UpperBound("v", tDataConnectionTable.TableIndex.Value);
            }
            else
            {
                writer.GetLines1("s");
                writer.RewindStream("v", tDataConnectionTable.TableName);
            }

            writer.ElemMatch();
        }
    }

    private string GetHtmlFormatName(TDataConnectionHtmlFormat htmlFormat)
    {
        // Only RTF and All have names; every other value yields null.
        return htmlFormat switch
        {
            TDataConnectionHtmlFormat.RTF => "rtf",
            TDataConnectionHtmlFormat.All => "all",
            _ => null,
        };
    }

    private void WriteTextImportProperties(ViewRenderer writer, TDataConnectionTextImportProperties textProperties)
    {
        if (textProperties == null) return;
        writer.GetLines1("textPr");
        writer.AddRenderer("prompt", textProperties.PromptForFileName, true);
        writer.RewindStream("fileType", GetFileTypeName(textProperties.FileType));
        writer.RewindStream("characterSet", textProperties.CharacterSet);
        writer.TestTearDown("firstRow", textProperties.FirstRow, 1);
        writer.RewindStream("sourceFile", textProperties.SourceFile);
        writer.AddRenderer("delimited", textProperties.IsDelimited, true);
        // The decimal separator is written only when it differs from "."; a null separator also
        // differs, so null is passed on.
        if (textProperties.DecimalSeparator != ".")
        {
            writer.RewindStream("decimal", textProperties.DecimalSeparator);
        }

        // The same rule applies here against ",": "," is skipped, and anything else is written.
        if (textProperties.ThousandsSeparator != ",")
        {
            writer.RewindStream("thousands", textProperties.ThousandsSeparator);
        }

        writer.AddRenderer("tab", textProperties.TabIsDelimiter, true);
        writer.AddRenderer("space", textProperties.SpaceIsDelimiter, false);
        writer.AddRenderer("comma", textProperties.CommaIsDelimiter, false);
        writer.AddRenderer("semicolon", textProperties.SemicolonIsDelimiter, false);
        writer.AddRenderer("consecutive", textProperties.ConsecutiveDelimiters, false);
        writer.RewindStream("qualifier", GetQualifierName(textProperties.Qualifier));
        writer.RewindStream("delimiter", textProperties.Delimiter);
        // The textFields wrapper is written only when there is at least one field, and TextFields
        // must be non-null.
        if (textProperties.TextFields.Count > 0)
        {
            writer.GetLines1("textFields");
            WriteTextFields(writer, textProperties.TextFields);
            writer.ElemMatch();
        }

        writer.ElemMatch();
    }

    private string GetQualifierName(TDataConnectionQualifier qualifier)
    {
        // Only SingleQuote and None are named; any other qualifier passes null to the writer.
        return qualifier switch
        {
            TDataConnectionQualifier.SingleQuote => "singleQuote",
            TDataConnectionQualifier.None => "none",
            _ => null,
        };
    }

    private string GetFileTypeName(TDataConnectionFileType fileType)
    {
        // Linux maps to "lin"; values that aren't listed map to null.
        return fileType switch
        {
            TDataConnectionFileType.Mac => "mac",
            TDataConnectionFileType.Dos => "dos",
            TDataConnectionFileType.Linux => "lin",
            TDataConnectionFileType.Other => "other",
            _ => null,
        };
    }

    private void WriteTextFields(ViewRenderer writer, TDataConnectionTextFields textFields)
    {
        // count precedes the textField children, one per entry.
        writer.UpperBound("count", textFields.Count);
        for (int i = 0; i < textFields.Count; i = checked(i + 1))
        {
            TDataConnectionTextField tDataConnectionTextField = textFields[i];
            writer.GetLines1("textField");
            WriteTextField(writer, tDataConnectionTextField);
            writer.ElemMatch();
        }
    }

    private void WriteTextField(ViewRenderer writer, TDataConnectionTextField textField)
    {
        // GetFieldTypeName returns null for any field type outside its nine cases.
        writer.RewindStream("type", GetFieldTypeName(textField.FieldType));
        writer.TestTearDown("position", textField.Position, 0);
    }

    private string GetFieldTypeName(TDataConnectionFieldType fieldType)
    {
        // The date orders map to three-letter codes; EastAsianYearMonthDay maps to "EMD".
        return fieldType switch
        {
            TDataConnectionFieldType.Text => "text",
            TDataConnectionFieldType.MonthDayYear => "MDY",
            TDataConnectionFieldType.DayMonthYear => "DMY",
            TDataConnectionFieldType.YearMonthDay => "YMD",
            TDataConnectionFieldType.MonthYearDay => "MYD",
            TDataConnectionFieldType.DayYearMonth => "DYM",
            TDataConnectionFieldType.YearDayMonth => "YDM",
            TDataConnectionFieldType.Skip => "skip",
            TDataConnectionFieldType.EastAsianYearMonthDay => "EMD",
            _ => null,
        };
    }

    private void WriteParameters(ViewRenderer writer, TDataConnectionParameters parameters)
    {
        // A null or empty parameter list writes no parameters element at all.
        if (parameters == null || parameters.Count == 0) return;
        writer.GetLines1("parameters");
        // Unlike tables and text fields, each parameter opens its own element inside
        // WriteParameter rather than in this loop.
        writer.UpperBound("count", parameters.Count);
        for (int i = 0; i < parameters.Count; i = checked(i + 1))
        {
            WriteParameter(writer, parameters[i]);
        }

        writer.ElemMatch();
    }

    private void WriteParameter(ViewRenderer writer, TDataConnectionParameter parameter)
    {
        writer.GetLines1("parameter");
        writer.RewindStream("name", parameter.Name);
        writer.TestTearDown("sqlType", parameter.SqlType, 0);
        writer.RewindStream("parameterType", GetParameterTypeName(parameter.ParameterType));
        writer.AddRenderer("refreshOnChange", parameter.RefreshOnChange, false);
        writer.RewindStream("prompt", parameter.Prompt);
        // Each typed value is written only when it is set, so one parameter can end up with
        // several of them or none.
        if (parameter.AsBoolean.HasValue)
        {
            // The trailing argument is always the negation of the value, so it never equals the
            // value written.
            writer.AddRenderer("boolean", parameter.AsBoolean.Value, !parameter.AsBoolean.Value);
        }

        if (parameter.AsDouble.HasValue)
        {
            // double is the only value written through TestBool, and it takes no trailing
            // argument.
            writer.TestBool("double", parameter.AsDouble.Value);
        }

        if (parameter.AsInteger.HasValue)
        {
            writer.UpperBound("integer", parameter.AsInteger.Value);
        }

        // Null and empty strings are both skipped for string and cell.
        if (!string.IsNullOrEmpty(parameter.AsString))
        {
            writer.RewindStream("string", parameter.AsString);
        }

        if (!string.IsNullOrEmpty(parameter.AsCell))
        {
            writer.RewindStream("cell", parameter.AsCell);
        }

        writer.ElemMatch();
    }

    private string GetParameterTypeName(TDataConnectionParameterType parameterType)
    {
        // Only Value and Cell are named; other parameter types pass null.
        return parameterType switch
        {
            TDataConnectionParameterType.Value => "value",
            TDataConnectionParameterType.Cell => "cell",
            _ => null,
        };
    }

    private string GetCredentialsName(TDataConnectionCredentialMethod credentials)
    {
        // Unlisted credential methods return null, which WriteConnection passes straight to the
        // writer.
        return credentials switch
        {
            TDataConnectionCredentialMethod.None => "none",
            TDataConnectionCredentialMethod.Stored => "stored",
            TDataConnectionCredentialMethod.Prompt => "prompt",
            _ => null,
        };
    }
}
