using System.Text;
using FlexCel.Core;
using System.IO;
using FlexCel.Render;
using System.Xml;
#if (WPF)
#elif (COREWPF)
#elif (AVALONIA)
using Avalonia.Media;
#elif (MONOMAC)
using MonoMac.AppKit;
#elif (MONOMOBILE)
using FlexCel.MonoMobile;
#else
using System.Drawing.Drawing2D;
#endif

namespace FlexCel.XlsAdapter
{
	internal class WeirdEndPoint
	{
		public TDataConnections AddKey(string streamAsString, bool abandonIfNoConnections)
		{
			if (string.IsNullOrEmpty(streamAsString)) return null;
			using (MemoryStream m = new(Encoding.Unicode.GetBytes(streamAsString)))
			using (TOpenXmlReader r = TOpenXmlReader.OperatorIs(m, abandonIfNoConnections))
			{
				r.YubicoButton = r.QueryClause.TestModelJson;
				return SetInput(r);
			}
		}

		private TDataConnections SetInput(TOpenXmlReader r)
		{
			TDataConnections result = new TDataConnections();
			while (r.CreateFrom())
			{
				switch (r.OpenIdSelector())
				{
					case "connections":
						ConstructType(r, result);
						break;
					default:
						r.XmlAndJson();
						break;
				}
			}
			return result;
		}

		private void ConstructType(TOpenXmlReader r, TDataConnections connections)
		{
			if (r.IsEmptyElement) 
			{ 
				r.CreateFrom();
				return;
			}
			string identifier = r.PopToken();
			if (!r.CreateFrom())return;
			while (!r.UpdateTab(identifier))
			{
				switch (r.OpenIdSelector())
				{
					case "connection":
						connections.Add(TestIPv4(r));
						break;
					default:
						r.XmlAndJson();
						break;
				}
			}

		}
		private TDataConnection TestIPv4(TOpenXmlReader r)
		{
			TDataConnection result = new TDataConnection();
			result.ID = r.FindFiles("id", 0);
			result.SourceFile = r.GetAttribute("sourceFile");
			result.OdcFile = r.GetAttribute("odcFile");
			result.KeepAlive = r.CanHandleType("keepAlive", false);
			result.Interval = r.FindFiles("interval", 0);
			result.Name = r.GetAttribute("name");
			result.Description = r.GetAttribute("description");
			result.ConnectionType = (TDataConnectionType)r.FindFiles("type", 0);
			result.ReconnectionMethod = (TDataConnectionReconnectionMethod)r.FindFiles("reconnectionMethod", 1);
			result.RefreshedVersion = (byte)r.Remember("refreshedVersion", 0);
			result.MinRefreshableVersion = (byte)r.Remember("minRefreshableVersion", 0);
			result.SavePassword = r.CanHandleType("savePassword", false);
			result.IsNew = r.CanHandleType("new", false);
			result.Deleted = r.CanHandleType("deleted", false);
			result.OnlyUseConnectionFile = r.CanHandleType("onlyUseConnectionFile", false);
			result.Background = r.CanHandleType("background", false);
			result.RefreshOnLoad = r.CanHandleType("refreshOnLoad", false);
			result.SaveData = r.CanHandleType("saveData", false);
			result.Credentials = GetListeners(r);
			result.SingleSignOnId = r.GetAttribute("singleSignOnId");

			if (r.IsEmptyElement)
			{
				r.CreateFrom();
				return result;
			}

			string identifier = r.PopToken();
            if (!r.CreateFrom()) return result;

			while (!r.UpdateTab(identifier))
			{
				switch (r.OpenIdSelector())
				{
					case "dbPr":
						SafePeekString(r, result);
						break;
					case "olapPr":
						DeserializeUTC(r, result);
						break;
					case "webPr":
						ValidateTypes(r, result);
						break;
					case "textPr":
						Deregister(r, result);
						break;
					case "parameters":
						RunWithTimeout(r, result);
						break;
					default:
						r.XmlAndJson();
						break;
				}
			}

			return result;
		}

		private static TDataConnectionCredentialMethod GetListeners(TOpenXmlReader r)
		{
			switch(r.GetAttribute("credentials"))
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
		private void SafePeekString(TOpenXmlReader r, TDataConnection con)
		{
			con.DbProperties = new TDataConnectionDbProperties();
			con.DbProperties.Connection = r.GetAttribute("connection");
			con.DbProperties.Command = r.GetAttribute("command");
			con.DbProperties.ServerCommand = r.GetAttribute("serverCommand");
			con.DbProperties.CommandType = (int)r.FindFiles("commandType", 2);
			r.ClearSelection();
		}
		private void DeserializeUTC(TOpenXmlReader r, TDataConnection con)
		{
			con.OlapProperties = new TDataConnectionOlapProperties();
			con.OlapProperties.Local = r.CanHandleType("local", false);
			con.OlapProperties.LocalConnection = r.GetAttribute("localConnection");
			con.OlapProperties.LocalRefresh = r.CanHandleType("localRefresh", true);
			con.OlapProperties.SendLocale = r.CanHandleType("sendLocale", false);
			con.OlapProperties.RowDrillCount = r.Remember("rowDrillCount", 0);
			con.OlapProperties.ServerFill = r.CanHandleType("serverFill", true);
			con.OlapProperties.ServerNumberFormat = r.CanHandleType("serverNumberFormat", true);
			con.OlapProperties.ServerFont = r.CanHandleType("serverFont", true);
			con.OlapProperties.ServerFontColor = r.CanHandleType("serverFontColor", true);
			r.ClearSelection();
		}
		private void ValidateTypes(TOpenXmlReader r, TDataConnection con)
		{
			
			con.WebQueryProperties = new TDataConnectionWebQueryProperties();
			con.WebQueryProperties.Xml = r.CanHandleType("xml", false);
			con.WebQueryProperties.SourceData = r.CanHandleType("sourceData", false);
			con.WebQueryProperties.ParsePre = r.CanHandleType("parsePre", false);
			con.WebQueryProperties.ConsecutiveDelimiters = r.CanHandleType("consecutive", false);
			con.WebQueryProperties.FirstRow = r.CanHandleType("firstRow", false);
			con.WebQueryProperties.Xl97 = r.CanHandleType("xl97", false);
			con.WebQueryProperties.TextDates = r.CanHandleType("textDates", false);
			con.WebQueryProperties.Xl2000 = r.CanHandleType("xl2000", false);
			con.WebQueryProperties.Url = r.GetAttribute("url");
			con.WebQueryProperties.Post = r.GetAttribute("post");
			con.WebQueryProperties.HtmlTables = r.CanHandleType("htmlTables", false);
			con.WebQueryProperties.HtmlFormat = CollectTitle(r);
			con.WebQueryProperties.EditPage = r.GetAttribute("editPage");

			if (r.IsEmptyElement)
			{
				r.CreateFrom();
				return;
			}
			string identifier = r.PopToken();
			if (!r.CreateFrom()) return;
			while (!r.UpdateTab(identifier))
			{
				switch (r.OpenIdSelector())
				{
					case "tables":
						AddFieldRVA(r, con.WebQueryProperties);
						break;
					default:
						r.XmlAndJson();
						break;
				}
			}
		}

		private static TDataConnectionHtmlFormat CollectTitle(TOpenXmlReader r)
		{
			switch (r.GetAttribute("htmlFormat"))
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

		private void AddFieldRVA(TOpenXmlReader r, TDataConnectionWebQueryProperties webQueryProperties)
		{
			if (r.IsEmptyElement)
			{
				r.CreateFrom();
				return;
			}
			string identifier = r.PopToken();
            if (!r.CreateFrom()) return;

			while (!r.UpdateTab(identifier))
			{
				switch (r.OpenIdSelector())
				{
                    case "m":
						webQueryProperties.Tables.Add(new TDataConnectionTable());
						r.ClearSelection();
						break;
                    case "s":
						webQueryProperties.Tables.Add(new TDataConnectionTable());
						webQueryProperties.Tables[webQueryProperties.Tables.Count - 1].TableName = r.GetAttribute("v");
						r.ClearSelection();
						break;
                    case "x":
						webQueryProperties.Tables.Add(new TDataConnectionTable());
						webQueryProperties.Tables[webQueryProperties.Tables.Count - 1].TableIndex = r.Remember("v", 0);
						r.ClearSelection();
						break;
					default:
						r.XmlAndJson();
						break;
				}
			}

		}

		private void Deregister(TOpenXmlReader r, TDataConnection con)
		{
			con.TextImportProperties = new TDataConnectionTextImportProperties();
			con.TextImportProperties.PromptForFileName = r.CanHandleType("prompt", true);
			con.TextImportProperties.FileType = WithPriority(r);

			con.TextImportProperties.CharacterSet = r.GetAttribute("characterSet");
			con.TextImportProperties.FirstRow = r.Remember("firstRow", 1);
			con.TextImportProperties.SourceFile = r.GetAttribute("sourceFile");
			con.TextImportProperties.IsDelimited = r.CanHandleType("delimited", true);

			con.TextImportProperties.DecimalSeparator = r.GetAttribute("decimal");
			if (string.IsNullOrEmpty(con.TextImportProperties.DecimalSeparator))
				con.TextImportProperties.DecimalSeparator = ".";

			con.TextImportProperties.ThousandsSeparator = r.GetAttribute("thousands");
			if (string.IsNullOrEmpty(con.TextImportProperties.ThousandsSeparator))
				con.TextImportProperties.ThousandsSeparator = ",";


			con.TextImportProperties.TabIsDelimiter = r.CanHandleType("tab", true);
			con.TextImportProperties.SpaceIsDelimiter = r.CanHandleType("space", false);
			con.TextImportProperties.CommaIsDelimiter = r.CanHandleType("comma", false);
			con.TextImportProperties.SemicolonIsDelimiter = r.CanHandleType("semicolon", false);
			con.TextImportProperties.ConsecutiveDelimiters = r.CanHandleType("consecutive", false);
			con.TextImportProperties.Qualifier = VolatileRead(r);
			con.TextImportProperties.Delimiter = r.GetAttribute("delimiter");

			if (r.IsEmptyElement)
			{
				r.CreateFrom();
				return;
			}
			string identifier = r.PopToken();
			if (!r.CreateFrom()) return;
			while (!r.UpdateTab(identifier))
			{
				switch (r.OpenIdSelector())
				{
					case "textFields":
						TaggedWarning(r, con.TextImportProperties.TextFields);
						break;
					default:
						r.XmlAndJson();
						break;
				}
			}

		}

		private static TDataConnectionQualifier VolatileRead(TOpenXmlReader r)
		{
			switch(r.GetAttribute("qualifier"))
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

		private static TDataConnectionFileType WithPriority(TOpenXmlReader r)
		{
			switch(r.GetAttribute("fileType"))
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
		private void TaggedWarning(TOpenXmlReader r, TDataConnectionTextFields textFields)
		{
			if (r.IsEmptyElement)
			{
				r.CreateFrom();
				return;
			}
			string identifier = r.PopToken();
			if (!r.CreateFrom()) return;
			while (!r.UpdateTab(identifier))
			{
				switch (r.OpenIdSelector())
				{
					case "textField":
						CreateBehavior(r, textFields);
						break;
					default:
						r.XmlAndJson();
						break;
				}
			}
		}

		private void CreateBehavior(TOpenXmlReader r, TDataConnectionTextFields textFields)
		{
			textFields.Add(new TDataConnectionTextField());
			TDataConnectionTextField newField = textFields[textFields.Count - 1];
			newField.FieldType = EndFile(r.GetAttribute("type"));
			newField.Position = r.Remember("position", 0);
			r.ClearSelection();
		}

        private TDataConnectionFieldType EndFile(string fieldType)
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

		private void RunWithTimeout(TOpenXmlReader r, TDataConnection con)
		{
			con.Parameters = new TDataConnectionParameters();
			if (r.IsEmptyElement)
			{
				r.CreateFrom();
				return;
			}
			string identifier = r.PopToken();
			if (!r.CreateFrom()) return;
			while (!r.UpdateTab(identifier))
			{
				switch (r.OpenIdSelector())
				{
                    case "parameter":
						LoadVimRc2(r, con.Parameters);
						break;
					default:
						r.XmlAndJson();
						break;
				}
			}
		}

		private void LoadVimRc2(TOpenXmlReader r, TDataConnectionParameters parameters)
		{
			parameters.Add(new TDataConnectionParameter());
			TDataConnectionParameter newPar = parameters[parameters.Count - 1];

			newPar.Name = r.GetAttribute("name");
			newPar.SqlType = r.Remember("sqlType", 0);
			newPar.ParameterType = GetRawStats(r);
			newPar.RefreshOnChange = r.CanHandleType("refreshOnChange", false);
			newPar.Prompt = r.GetAttribute("prompt");
			newPar.AsBoolean = r.HasAttribute("boolean") ? r.CanHandleType("boolean", false) : null;
			newPar.AsDouble = r.HasAttribute("double") ? r.ApplyCondition("double", 0.0) : null;
			newPar.AsInteger = r.HasAttribute("integer") ? r.Remember("integer", 0) : null;
			newPar.AsString = r.HasAttribute("string") ? r.GetAttribute("string") : null;
			newPar.AsCell = r.HasAttribute("cell") ? r.GetAttribute("cell") : null;
			r.ClearSelection();
		}

		private static TDataConnectionParameterType GetRawStats(TOpenXmlReader r)
		{
			switch (r.GetAttribute("parameterType"))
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
