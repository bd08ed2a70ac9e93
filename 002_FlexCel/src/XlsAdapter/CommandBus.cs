using System;
#if FRAMEWORK30
using System.Linq.Expressions;
#endif
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace FlexCel.XlsAdapter
{
	internal class CommandBus
	{
		/// <summary>
		/// Contains constants.
		/// </summary>
        #region  Constants

/////////////////////////////// ORDER OF THE RELATIONSHIP CONTENT //////////////////////
		      #region parts 

		internal static readonly Uri Workbook                      = new Uri("/xl/workbook.xml", UriKind.Relative);
		internal static readonly Uri SharedStrings                 = new Uri("/xl/sharedStrings.xml", UriKind.Relative);
		internal static readonly Uri Cpnnections                   = new Uri("/xl/connections.xml", UriKind.Relative);
		internal static readonly Uri QueryTables                   = new Uri("/xl/queryTables", UriKind.Relative);
		internal static readonly Uri Styles                        = new Uri("/xl/styles.xml", UriKind.Relative);
		internal static readonly Uri Theme                         = new Uri("/xl/theme/theme1.xml", UriKind.Relative);
		internal static readonly Uri VbaProject                     = new Uri("/xl/vbaProject.bin", UriKind.Relative);
		internal static readonly Uri Core                          = new Uri("/docProps/core.xml", UriKind.Relative);
		internal static readonly Uri ExtendedProperties            = new Uri("/docProps/app.xml", UriKind.Relative);
		internal static readonly Uri CustomProperties              = new Uri("/docProps/custom.xml", UriKind.Relative);
		internal static readonly Uri ThemeManager                  = new Uri("/xl/theme/theme/themeManager.xml", UriKind.Relative);

		public const string Workbookrelationship                   = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
		public const string SharedStringsrelationship              = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings";
		public const string Stylesrelationship                     = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles";
		public const string ExternalLinkPathRelationship           = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLinkPath";
		public const string ExternalLinkPathMissingRelationship    = "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing";
		public const string ImageRelationship                      = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
		public const string Themerelationship                      = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme";
		public const string WorkbookOpenXml                        = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
		public const string Attachedrelationship                   = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

		//Other parts
		public const string Drawings                               = "http://schemas.microsoft.com/office/excel/2006/main";
		public const string NsDrawing                              = "http://schemas.openxmlformats.org/drawingml/2006/main";
		public const string NsDrawingSpreadsheet                   = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";

		public const string MarkupCompatibilityrelationship            = "http://schemas.openxmlformats.org/markup-compatibility/2006";
		public const string Chart                                    = "http://schemas.openxmlformats.org/drawingml/2006/chart";
		public const string ChartDrawing                          = "http://schemas.openxmlformats.org/drawingml/2006/chartDrawing";
		public const string ChartUserShapes                      = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";
		internal const string ChartUserShapesRelationship                      = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chartUserShapes";

		internal const string WorkbookDocument                     = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
		internal const string WorkbookDocumentMacroEnabled         = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
		internal const string WorkbookTemplate                     = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";
		internal const string WorkbookTemplateMacroEnabled         = "application/vnd.ms-excel.template.macroEnabled.main+xml";

		internal const string SharedStringsDocument                = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";
		internal const string Connections                          = "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml";
		internal const string ConnectionsRelationship              = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/connections";
		internal const string QueryTable                           = "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml";
		internal const string QueryTableRelationship               = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/queryTable";
		internal const string StylesDocument                       = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";
		internal const string ThemeDocument                        = "application/vnd.openxmlformats-officedocument.theme+xml";

		internal const string VbaProjectRelationship               = "http://schemas.microsoft.com/office/2006/relationships/vbaProject";
		internal const string VbaProjectDocument                   = "application/vnd.ms-office.vbaProject";

		internal const string CorePropertiesrelationship           = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
		internal const string CorePropertiesDocument               = "application/vnd.openxmlformats-package.core-properties+xml";
		internal const string NsCoreProperties                     = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
		internal const string NsDcNamespace                        = "http://purl.org/dc/elements/1.1/";
		internal const string NsDcTermsNamespace                   = "http://purl.org/dc/terms/";
		internal const string NsXmlSchemaNamespace                 = "http://www.w3.org/2001/XMLSchema-instance";

		internal const string ExtendedPropertiesRelationship       = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties";
		internal const string ExtendedPropertiesDocument           = "application/vnd.openxmlformats-officedocument.extended-properties+xml";
		internal const string NsExtendedProperties                 = "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties";
		internal const string NsExtendedVTypes                     = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";

		internal const string CustomPropertiesRelationship         = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties";
		internal const string CustomPropertiesDocument             = "application/vnd.openxmlformats-officedocument.custom-properties+xml";
		internal const string NsCustomProperties                   = "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";

		internal const string CustomXmlRelationship                = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml";
		internal const string RootData                             = "application/xml";
		internal const string CustomXmlPropsRelationship           = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXmlProps";
		internal const string CustomXmlProperties                  = "application/vnd.openxmlformats-officedocument.customXmlProperties+xml";
		internal const string CustomXmlDataProps                   = "http://schemas.openxmlformats.org/officeDocument/2006/customXmlDataProps";
		internal const string RootDataName                         = "item";
		internal const string UserData                    	       = "itemProps";
		internal const string RootDataPath                         = "/customXml/item";
		internal const string UserDataPath                         = "/customXml/itemProps";
		internal const string NsCustomXmlDataProps                 = "http://schemas.openxmlformats.org/officeDocument/2006/customXml";
		internal const string NsCustomXmlDataProps2                = "http://purl.oclc.org/ooxml/officeDocument/customXml";
		internal const string ExcelCustomXmlRelationship           = "http://schemas.microsoft.com/office/2007/relationships/customData";
		internal const string ExcelCustomPropertyRelationship      = "http://schemas.microsoft.com/office/2007/relationships/customDataProps";
		internal const string ExcelCustomProperty                  = "application/vnd.ms-excel.customDataProperties+xml";

		internal const string PrinterSettings                      = "application/binary";
		internal const string PrinterSettingsBasePath              = "/xl/printerSettings/printerSettings";
		internal const string PrinterSettingsRelationship          = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings";
		internal const string PrinterSettingsDocument              = "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings";


		internal const string PivotCacheDefinition                  = "/xl/pivotCache/pivotCacheDefinition";
		internal const string PivotCacheDefinitionRelationship      = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/pivotCacheDefinition";
		internal const string PivotCacheDefinitionDocument          = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml";

		internal const string PivotTable                            = "/xl/pivotTables/pivotTable";
		internal const string PivotTableRelationship                = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/pivotTable";
		internal const string PivotTableDocument                    = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml";

		internal const string HyperlinkRelationship                 = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink";

		internal const string CommentsBasePath                      = "/xl/comments";
		internal const string CommentsRelationship                  = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments";
		internal const string CommentsDocument                      = "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml";

		internal const string DrawingsBasePath                      = "/xl/drawings/";
		internal const string DrawingRelationship                   = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing";
		internal const string DrawingDocument                       = "application/vnd.openxmlformats-officedocument.drawing+xml";

		internal const string ThemeManagerDocument                  = "application/vnd.openxmlformats-officedocument.themeManager+xml";

		internal const string WorksheetsBasePath                    = "/xl/worksheets/";
		internal const string WorksheetRelationship                 = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet";
		internal const string WorksheetDocument                     = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";

		internal const string MacrosheetsBasePath                   = "/xl/macrosheets/";
		internal const string MacroSheetRelationship                = "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet";
		internal const string MacroSheetDocument                    = "application/vnd.ms-excel.macrosheet+xml";

		internal const string IntlMacrosheetsBasePath               = "/xl/macrosheets/";
		internal const string IntlMacroSheetRelationship            = "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet";
		internal const string IntlMacroSheetDocument                = "application/vnd.ms-excel.intlmacrosheet+xml";

		internal const string DialogsheetsBasePath                  = "/xl/dialogsheets/";
		internal const string DialogSheetRelationship               = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/dialogsheet";
		internal const string DialogSheetDocument                   = "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml";

		internal const string ChartsheetBasePath                    = "/xl/chartsheets/";
		internal const string ChartsheetRelationship                = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chartsheet";
		internal const string ChartsheetDocument                    = "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml";

		internal const string ChartRelationship                    = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart";
		internal const string ChartDocument                        = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";


		internal const string ExternalLinkBasePath                  = "/xl/externalLinks/";
		internal const string ExternalLinkRelationship              = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLink";
		internal const string ExternalLinkDocument                  = "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml";

		internal const string OleObjectRelationship                 = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject";

		internal const string VmlBasePath                           = "/xl/drawings/vmlDrawing";
		internal const string VmlRelationship                       = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing";
		internal const string VmlDocument                           = "application/vnd.openxmlformats-officedocument.vmlDrawing";

		internal const string ShapeXml                              = "urn:schemas-microsoft-com:vml";
		internal const string ShapeXmlOffice                        = "urn:schemas-microsoft-com:office:office";
		internal const string ShapeXmlExcel                         = "urn:schemas-microsoft-com:office:excel";
		internal const string ShapeXmlRelationship                  = "http://schemas.microsoft.com/office/2006/relationships/shapeXml";

		#endregion

/////////////////////////////// END ORDER OF THE RELATIONSHIP CONTENT //////////////////////

		internal const int WorkbookPartIndex                  = 1;
		internal const int SharedStringsPartIndex             = 2;
		internal const int CorePropertiesPartIndex            = 3;
		internal const int ThemePartIndex                     = 4;
		internal const int ThemeManagerPartIndex              = 5;
		internal const int RootDataPartIndex                  = 6;
		internal const int UserDataPartIndex                  = 6;
		internal const int DrawingsPartIndex                  = 7;

		internal const int WorkbookOpenXmlPartIndex           = 1;
		internal const int ExtendedPropertiesPartIndex        = 1;
		internal const int ChartPartIndex                     = 1;
		internal const int CustomPropertiesPartIndex          = 2;
		internal const int MarkupCompatibilityPartIndex       = 3;
		internal const int CustomXmlPartIndex                 = 4;
        #endregion

        public CommandBus()
        {
        }

		internal static string ConvertEnum(string currentPath, string target)
		{
            if (target.StartsWith("/", StringComparison.Ordinal)) return target;

            int i = currentPath.LastIndexOf('/');
            string ret = currentPath.Substring(0, i);

            if (!target.StartsWith("/", StringComparison.Ordinal)) ret += "/";
            ret += target;
            while (true)
            {
                i = ret.IndexOf("/../", StringComparison.Ordinal);
                if (i < 0) break;

                int j = i - 1;
                for (; j >= 0 && ret[j] != '/'; j--) ;
                ret = ret.Substring(0, j + 1) + ret.Substring(i + 4);
            }
            return ret;
		}
}
}
