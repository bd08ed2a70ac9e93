/*
 * Maps a fixed message key to an English text template, and throws for any key it does not know.
 * Most templates carry numbered placeholders such as {0} and {1} for a caller to fill in, in the
 * style of string.Format. A few keys return plain labels instead of messages, such as the base
 * sheet name, "Custom", "Series", "AM" and "PM". The class holds no state, so calls need no order
 * and give the same text every time.
 */
namespace FlexCel.Resources
{
	/// <summary>
	/// Stateless lookup table for message texts. Because it has no fields, one instance can serve
	/// any number of callers, and no call can change the result of another.
	/// </summary>
	internal class MessageTexts
	{
		/// <summary>
		/// Returns the template whose case label equals key exactly, or throws. Every text is a
		/// verbatim string, so each doubled quote "" in the source becomes a single " in the
		/// result, and backslashes stay literal. The placeholders are not filled here; the text
		/// comes back exactly as written, braces included.
		/// </summary>
		internal string GetText(string key)
		{
			// A null key skips the switch and reaches the throw below. Concatenating null adds
			// nothing, so the message for null ends right after "Resource not found: ".
			if (key != null) 
			{
				// C# string switch compares keys by exact, case-sensitive equality.
				// "errinvalidrow", "ErrInvalidRow " with a trailing space, and the empty string
				// all match nothing and fall through to the throw.
				switch (key)
				{
					// The caller's value sits inside literal quotes. Formatting with "abc" gives:
					// Invalid cell value: "abc".
					case (@"ErrInvalidCellValue"): return @"Invalid cell value: ""{0}""";
					// Has no placeholder, so the text can be shown without any formatting step.
					case (@"ErrNotConnected"): return @"There is no open file.";
					// The start of the name of a sheet that the workbook names itself (a new or copied sheet): "Sheet" gives "Sheet2".
					case (@"BaseSheetName"): return @"Sheet";
					// Like the row message below, this wraps the rejected index in quotes, so an
					// empty or blank value still shows as "".
					case (@"ErrInvalidColumn"): return @"Invalid column index: ""{0}""";
					case (@"ErrInvalidRow"): return @"Invalid row index: ""{0}""";
					// Takes four arguments in order: parameter name, rejected value, lower bound
					// and upper bound. For example, ("Count", 7, 1, 5) gives: Invalid value for
					// parameter "Count": 7 is not on the range 1 - 5.
					case (@"ErrInvalidValue"): return @"Invalid value for parameter ""{0}"": {1} is not on the range {2} - {3}";
					// Same opening as the range message, but only {0} and {1} are used, for a
					// value that must come from a list that is empty.
					case (@"ErrInvalidValue2"): return @"Invalid value for parameter ""{0}"": {1} There are no elements in the list.";
					case (@"ErrInvalidValue3"): return @"Invalid value for parameter ""{0}"": {1} is not a valid value.";
					// The text uses {1} before {0}. The caller passes the table name first and the
					// named range second, even though the range is named first in the message.
					case (@"ErrDataSetNotFound"): return @"The named range ""{1}"" on the Excel template refers to DataTable ""{0}"" which is not defined. Verify that you added the dataset with FlexCelReport.AddTable method.";
					case (@"ErrDataSetNotFoundInConfig"): return @"The config sheet, cell ""{1}"", on the Excel template refers to DataTable ""{0}"" which is not defined. Verify that you added the dataset with FlexCelReport.AddTable method.";
					// {0} appears twice. With table "Orders", the hint reads: inside a
					// "__Orders__" or similar named range.
					case (@"ErrDataSetNotFoundInExpression"): return @"The expression ""{1}"" on the Excel template refers to DataTable ""{0}"" which is not defined. Verify that the cell with the expression is inside a ""__{0}__"" or similar named range.";
					case (@"ErrInvalidSheet"): return @"Sheet does not exist: ""{0}""";
					case (@"ErrFormulaTooLong"): return @"Formula too long: ""{0}""'";
					case (@"ErrNotAString"): return @"String expected on formula: ""{0}""";
					case (@"ErrUnterminatedString"): return @"Unterminated string on formula: ""{0}""";
					case (@"ErrUnexpectedId"): return @"Unexpected Identifier: ""{0}"" on formula ""{1}""";
					// Takes three arguments: the character, its position, and the whole formula
					// text.
					case (@"ErrUnexpectedChar"): return @"Unexpected character ""{0}"" at pos {1} on formula: ""{2}""";
					// Takes the same three argument positions as the unexpected-character message,
					// with a table name in place of the character.
					case (@"ErrInvalidTable"): return @"Table ""{0}"" doesn't exist at pos {1} on formula: ""{2}""";
					case (@"ErrTableNotFound"): return @"Table ""{0}"" doesn't exist.";
					case (@"ErrMissingParen"): return @"Missing closing parentheses on formula: ""{0}""";
					case (@"ErrMissingSquareBracket"): return @"Missing closing square bracket on formula: ""{0}""";
					// Takes four arguments: function name, minimum count, maximum count, and the
					// count found. For example, ("SUM", 1, 2, 3) gives: Expected between 1 and 2
					// parameters and found 3.
					case (@"ErrInvalidNumberOfParams"): return @"Invalid number of parameters to function ""{0}"": Expected between {1} and {2} parameters and found {3}";
					case (@"ErrUnexpectedEof"): return @"Unexpected end of formula: ""{0}""";
					// The doubled brace {{ is the string.Format escape for a literal brace. After
					// formatting with "x" the text reads: Formula must start with "=" or "{=":
					// "x". Shown without formatting, both braces would remain.
					case (@"ErrFormulaStart"): return @"Formula must start with ""="" or ""{{="": ""{0}""'";
					case (@"ErrFormulaInvalid"): return @"Formula can't be evaluated: ""{0}""";
					// {1} comes right after the closing quote with no space or separator, so the
					// caller's second argument is appended exactly as given, and it can be empty.
					case (@"ErrFilterInvalid"): return @"Filter can't be evaluated: ""{0}""{1}";
					case (@"ErrInternal"): return @"FlexCel: Internal Error.";
					case (@"ErrFunctionNotFound"): return @"Function not found: ""{0}"" on formula ""{1}""";
					case (@"ErrCircularReference"): return @"The formula in cell ""{0}"" has a circular reference to itself.";
					case (@"ErrInvalidRef"): return @"Invalid Cell: ""{0}""";
					// Takes the same single argument as the plain invalid-cell message, and adds a
					// hint about linked files.
					case (@"ErrInvalidRef2"): return @"Invalid Cell: ""{0}"". If you are trying to set a named range linked to other file, make sure to create a workspace including all the files first.";
					case (@"ErrMissingEOT"): return @"Missing Closing Tag on formula: ""{0}""";
					case (@"ErrMissingArgs"): return @"Missing Arguments on function ""{0}"" ";
					case (@"ErrTooMuchArgs"): return @"Too much arguments on function: ""{0}""";
					// Has only the function-name placeholder. The rule that the count must be even
					// is stated in the text; it is not checked here.
					case (@"ErrArgsMustBeEven"): return @"The number of arguments on function: ""{0}"" must be a multiple of 2.";
					case (@"ErrReadAfterEOF"): return @"Trying to read after the last record of the table.";
					case (@"ErrReadBeforeBOF"): return @"Trying to read before the first record of the table.";
					case (@"ErrIntersectingRanges"): return @"Ranges ""{0}"" and ""{1}"" intersect.";
					// Uses four placeholders, and {0} and {1} each appear twice. {2} and {3} are
					// the two names the user could define to make {0} or {1} the master.
					case (@"ErrEqualRanges"): return @"Ranges ""{0}"" and ""{1}"" are the same, and FlexCel can't determine which one is the master and which one the detail. If you want {0} to be the master, try to define ""{2}"". If you want {1} to be the master, try to define ""{3}"". ";
					// {0} is a numeric function index, not a name.
					case (@"ErrUndefinedFunction"): return @"Function with index {0} is not defined. Verify your localized copy of FunctionNames.resx";
					case (@"ErrInvalidFormat"): return @"Format ""{0}"" is not defined on the config sheet.";
					case (@"ErrFormatAlreadyExists"): return @"Format ""{0}"" was already defined the config sheet. You can't define a format twice in the same config sheet.";
					case (@"ErrExpressionAlreadyExists"): return @"Expression ""{0}"" was already defined the config sheet.";
					case (@"ErrColumNotFound"): return @"Column ""{0}"" does not exist on table ""{1}""";
					case (@"ErrPropertyNotFound"): return @"Report Variable ""{0}"" is not defined.";
					case (@"ErrMemberNotFound"): return @"Dataset ""{0}"" does not have a corresponding field.";
					case (@"ErrDataSetNotInRange"): return @"Dataset ""{0}"" is not inside any named range on the worksheet.";
					case (@"ErrInvalidImage"): return @"Image is invalid.";
					// {1} names the resource the identifier was looked up in.
					case (@"ErrUndefinedId"): return @"Identifier ""{0}"" is not defined. Verify your localized copy of {1}";
					// {1} receives the text of the inner error, so a message from this same table
					// can be nested inside this one.
					case (@"ErrOnIncludeReport"): return @"Error while processing <#include> report ""{0}"": {1}";
					case (@"ErrCantFindNamedRange"): return @"Can't find named range ""{0}""";
					// Takes only the file name; the nesting depth that triggers this message is
					// not kept here.
					case (@"ErrTooManyNestedIncludes"): return @"Too many nested <#includes>. Probably a file is including itself: ""{0}""";
					case (@"ErrTooManyNestedObjects"): return @"Too many nested objects. Probably there is an error in the file and an object is including itself.";
					// Only {1} appears in the text. Under string.Format the caller must still pass
					// at least two arguments, because a {1} with a single argument throws a
					// FormatException, and the value in {0} is ignored.
					case (@"ErrUnknownRangeType"): return @"Invalid range type on include: ""{1}"". It must be ""__"", ""_"", ""II_"" or ""I_"".";
					case (@"ErrInvalidRange"): return @"Invalid range: ""{0}"". A valid range is for example A1:A2";
					// The text explains that the band's row or column count came out negative, and
					// suggests absolute references.
					case (@"ErrInvalidRangeRef"): return @"The name defining band ""{0}"" has a negative number of rows or columns. Verify it has absolute references ($A$1:$B$2) instead of relative ($A$1:B2).";
					case (@"ErrNotSupportedOnTrial"): return @"Opening a file without properties is not supported on the non commercial version of FlexCel.";
					case (@"ErrUndefinedUserFunction"): return @"User defined function ""{0}"" is null. Verify that on the code ""SetUserFunction({0}, functionImp)"", functionImp is not null.";
					case (@"ErrUndefinedUserFormat"): return @"User defined format ""{0}"" is null. Verify that on the code ""SetUserFormat({0}, formatImp)"", formatImp is not null.";
					case (@"ErrCantChangeRecalcMode"): return @"Property ""RecalcMode"" can only be changed before opening any file.";
					case (@"ErrWorkbookNull"): return @"""Workbook"" parameter cannot be null for this method.";
					// A label, not an error. Callers must use the exact key, since no "Err" prefix
					// applies to it.
					case (@"CustomPageSize"): return @"Custom";
					// A label rather than an error. Format placeholders are absent.
					case (@"TxtSeries"): return @"Series";
					case (@"ErrCompression"): return @"Error with the compression engine";
					case (@"ErrInvalidRelationshipNullValues"): return @"Invalid relationship on cell ""{0}"" on the config sheet. You must specify both tables and fields related.";
					// {0} is the config-sheet cell and {1} the relationship text. The nearby
					// relationship messages use this same order.
					case (@"ErrInvalidRelationship2Tables"): return @"Invalid relationship on cell ""{0}"" on the config sheet. ""{1}"" needs to specify 2 and only 2 tables for the relationship.";
					case (@"ErrInvalidRelationshipFields"): return @"Invalid relationship on cell ""{0}"" on the config sheet. ""{1}"" is not a valid field relationship definition.";
					case (@"ErrInvalidRelationshipDatasetNull"): return @"Invalid relationship on cell ""{0}"" on the config sheet. Table ""{1}"" does not belong to a Dataset.";
					case (@"ErrInvalidManualRelationshipDatasetNull"): return @"Table ""{0}"" does not exist.";
					case (@"ErrInvalidManualRelationshipFieldCount"): return @"Field count of master and detail key field must be the same.";
					case (@"ErrInvalidRelationship2Fields"): return @"Invalid relationship on cell ""{0}"" on the config sheet. Field relation ""{1}"" must relate 2 and only 2 fields.";
					case (@"ErrInvalidSql2Params"): return @"Direct SQL calls on the config sheet should have 2 parameters (Connection and SQL string). ""{0}"" is not a valid parameter list.";
					case (@"ErrInvalidSplit2Params"): return @"SPLIT calls on the config sheet should have 2 parameters (Table and row count). ""{0}"" is not a valid parameter list.";
					// The text states the rule that the count must be greater than zero; the
					// number is checked elsewhere, not in this method.
					case (@"ErrInvalidSplitCount"): return @"Second Parameter on SPLIT calls must be a number bigger than 0 specifying the row count that you want to use to split the dataset. ""{0}"" is not a valid parameter.";
					case (@"ErrInvalidTop2Params"): return @"TOP calls on the config sheet should have 2 parameters (Table and row count). ""{0}"" is not a valid parameter list.";
					case (@"ErrInvalidTopCount"): return @"Second Parameter on TOP calls must be a number bigger than 0 specifying the maximum row count that you want in the dataset. ""{0}"" is not a valid parameter.";
					// Describes a call with two to four parameters. Only {0}, the raw parameter
					// list, is filled in.
					case (@"ErrInvalidMin23Params"): return @"ATLEAST calls on the config sheet should have 2, 3 or 4 parameters (Table, row count and optionally a default value, and a number of which the total of rows must be multiple of). ""{0}"" is not a valid parameter list.";
					case (@"ErrInvalidMinCount"): return @"Second Parameter on ATLEAST calls must be a number equal or bigger than 0 specifying the minimum row count that you want in the dataset. ""{0}"" is not a valid parameter.";
					// The text requires a fourth parameter greater than zero. It has one
					// placeholder, for the rejected value.
					case (@"ErrInvalidMultipleOf"): return @"Fourth Parameter on ATLEAST calls must be a number bigger than 0 specifying a number of which the total number of rows will be multiple of ""{0}"" is not a valid parameter.";
					case (@"ErrInvalidNRows1Param"): return @"ROW calls on the config sheet should have 1 parameter (Table name). ""{0}"" is not a valid parameter list.";
					case (@"ErrInvalidNRowsCount"): return @"Parameter on ROWS calls must be a number equal or bigger than 0 specifying the row count that you want in the dataset. ""{0}"" is not a valid parameter.";
					case (@"ErrInvalidColumns1Param"): return @"COLUMN calls on the config sheet should have 1 parameter (Table name). ""{0}"" is not a valid parameter list.";
					case (@"ErrInvalidJoinTableCount"): return @"JOIN calls on the config sheet should have at least 2 parameters (Tables to join). ""{0}"" is not a valid parameter list.";
					case (@"ErrInvalidUnionTableCount"): return @"UNION calls on the config sheet should have at least 2 parameters (Tables to join). ""{0}"" is not a valid parameter list.";
					case (@"ErrInvalidSqlAdapterNotFound"): return @"The adapter ""{0}"" mentioned on a DIRECT SQL call cannot be found. Verify that you called FlexCelReport.AddConnection();";
					case (@"ErrInvalidSqlAdapterNoSelect"): return @"The adapter ""{0}"" has not Insert Command defined. Edit the adapter and add any SQL command to it.;";
					case (@"ErrDataSetNull"): return @"DataSet should not be null.";
					case (@"ErrAdapterNull"): return @"Adapter should not be null.";
					// The missing-parenthesis messages that follow share this shape and differ
					// only in the command name. Each takes the offending text as {0}.
					case (@"ErrInvalidSqlParen"): return @"There is a missing closing parenthesis on DIRECT SQL: ""{0}"".";
					case (@"ErrInvalidSplitParen"): return @"There is a missing closing parenthesis on SPLIT command: ""{0}"".";
					case (@"ErrInvalidTopParen"): return @"There is a missing closing parenthesis on TOP command: ""{0}"".";
					case (@"ErrInvalidAtLeastParen"): return @"There is a missing closing parenthesis on ATLEAST command: ""{0}"".";
					case (@"ErrInvalidNRowsParen"): return @"There is a missing closing parenthesis on ROWS command: ""{0}"".";
					case (@"ErrInvalidColumnsParen"): return @"There is a missing closing parenthesis on COLUMNS command: ""{0}"".";
					case (@"ErrInvalidJoinParen"): return @"There is a missing closing parenthesis on JOIN command: ""{0}"".";
					case (@"ErrInvalidUnionParen"): return @"There is a missing closing parenthesis on UNION command: ""{0}"".";
					case (@"ErrInvalidUserTableParen"): return @"There is a missing closing parenthesis on USER TABLE command: ""{0}"".";
					case (@"ErrInvalidFilterParen"): return @"There is a missing closing parenthesis on Filter: ""{0}"".";
					// Takes the config-sheet row number as {0} and the error text as {1}.
					case (@"ErrOnConfigTables"): return @"Error reading configuration sheet on row {0}: ""{1}"".";
					case (@"ErrInvalidDistinctParams"): return @"DISTINCT filter needs a list of fields as parameters.";
					// Tells the user why the SQL was rejected, and names the setting that turns
					// the check off. The check itself is not done here.
					case (@"ErrInvalidSqlString"): return @"The SQL ""{0}"" is invalid. For security reasons, it cannot include special characters such as "";"" and it must start with ""SELECT"". If you need to use this command anyway, set FlexCelReport.DisableSQLValidation = true before running the report.";
					case (@"ErrInvalidSqlParams"): return @"SQL parameter cannot be NULL";
					case (@"ErrSqlParameterNotFound"): return @"Sql parameter ""{0}"" not found. To add an SQL parameter to a report, use FlexCelReport.AddSqlParameter().";
					// {0} is the count of bytes that were still expected when the stream ended.
					case (@"ErrEofReached"): return @"End of stream reached with {0} bytes left to read";
					case (@"ErrArrayNotSquared"): return @"Error on formula ""{0}"" Arrays must have the same number of columns on each row.";
					// {1} is the maximum column count, filled in by the caller. This method holds
					// no limit.
					case (@"ErrInvalidCols"): return @"Invalid array column length: ""{0}"" Columns on an array must be between 1 and {1}.";
					// Same shape as the column message, with {1} as the maximum row count.
					case (@"ErrInvalidRows"): return @"Invalid array row length: ""{0}"" Rows on an array must be between 1 and {1}.";
					case (@"ErrInvalidErrorCode"): return @"Invalid error code: ""{0}"".";
					case (@"ErrEmptyFolder"): return @"The folder ""{0}"" does not contain any file of type ""{1}"".";
					case (@"ErrPDFFontFolderDoesntExist"): return @"The folder with truetype fonts: ""{0}"" does not exist.";
					case (@"ErrNotASinglePDFFontFolderExists"): return @"None of the font folders in the list: ""{0}"" exists.";
					case (@"ErrTiffEncoderNotFound"): return @"Cannot find the Tiff encoder.";
					case (@"ErrInvalidImageFormat"): return @"Invalid image format.";
					case (@"ErrInvalidHtmlParam"): return @"The value ""{0}"" is not a valid parameter for the <#HTML> tag: The allowed values are: ""<#HTML({1})>"" y ""<#HTML({2})>""";
					// Takes four arguments: the rejected value and three allowed keywords, given
					// by the caller rather than fixed here.
					case (@"ErrInvalidRowColParameters"): return @"The value ""{0}"" is not a valid parameter for the <#ROW HEIGHT> or <#COLUMN WIDTH> tags: The allowed values are: ""{1}"", ""{2}"", ""{3}"" or a number indicating the row height or column width.";
					case (@"ErrInvalidRowColParameters2"): return @"The value ""{0}"" is not a valid second parameter for the <#ROW HEIGHT> or <#COLUMN WIDTH> tags: It must be a number indicating the adjustment percent.";
					case (@"ErrInvalidRowColParameters3"): return @"The value ""{0}"" is not a valid third parameter for the <#ROW HEIGHT> or <#COLUMN WIDTH> tags: It must be a number indicating the absolute adjustment.";
					// {1} and {2} are the two allowed keywords for the fourth or fifth parameter.
					case (@"ErrInvalidRowColParameters4"): return @"The value ""{0}"" is not a valid fourth or fifth parameter for the <#ROW HEIGHT> or <#COLUMN WIDTH> tags: It must be ""{1}"", ""{2}"" or a number indicating the maximum or minimum width or height of the column or row.";
					// The three REF-tag messages cover one, two or three parameters. Only this
					// first one fills in nothing but the rejected value.
					case (@"ErrInvalidRefTag"): return @"The value ""{0}"" is not a valid parameter for the <#REF> tag: When <#REF> is called with one or three parameters, the first parameter should be a valid named range or a report expression that contains a formula with a reference.";
					case (@"ErrInvalidRefTag2"): return @"The value ""{0}"" is not a valid parameter for the <#REF> tag: When <#REF> is called with two parameters, they should be numbers with the relative offsets from the current cell.";
					case (@"ErrInvalidRefTag3"): return @"The value ""{0}"" is not a valid parameter for the <#REF> tag: When <#REF> is called with three parameters, the second and third parameter should be ""{1}"" or ""{2}"".";
					case (@"ErrInvalidGlobalAutofit"): return @"The value ""{0}"" is not a valid parameter on <#AUTOFIT SETTINGS> tag: it must be ""{1}"" or ""{2}"".";
					case (@"ErrInvalidGlobalAdjustment"): return @"The value ""{0}"" is not a valid parameter on <#AUTOFIT SETTINGS> tag: it must be a number specifying the adjustment. (use 100 for default)"".";
					case (@"ErrInvalidGlobalAdjustmentFixed"): return @"The value ""{0}"" is not a valid parameter on <#AUTOFIT SETTINGS> tag: it must be a number specifying the adjustment. (use 0 for default)"".";
					// Takes five arguments: the rejected value and four allowed keywords.
					case (@"ErrInvalidAutoFitMerged"): return @"The value ""{0}"" is not a valid parameter on <#AUTOFIT SETTINGS> tag: it must be ""{1}"", ""{2}"", ""{3}"" or ""{4}"".";
					case (@"ErrSplitNeedsOneAndOnlyOneDetail"): return @"The table ""{0}"" was created with a SPLIT tag, and so it needs to have a direct detail named ""{1}"". Note that there can be only one detail, and it should be a direct child.";
					// {1} and {2} are the two SPLIT tags that were found on table {0}.
					case (@"ErrSplitNeedsOnlyOneMaster"): return @"The table ""{0}"" has more than one SPLIT assigned (""{1}"" and ""{2}""). There can only be one SPLIT tag per table.";
					case (@"ErrUserTableEventNotAssigned"): return @"The template has USER TABLE tags, but the report doesn't have an UserTable event assigned.";
					case (@"ErrTableDoesNotSupportFilter"): return @"The table ""{0}"" does not support filtering on the config sheet.";
					case (@"ErrTableDoesNotSupportTagConfig"): return @"The table ""{0}"" cannot be used with the tag ""{1}"" on the config sheet.";
					case (@"ErrTableDoesNotSupportTag"): return @"The table ""{0}"" cannot be used with the tag ""{1}"". Table might not support accessing its records in random order.";
					case (@"ErrTableDoesNotSupportMasterDetail"): return @"The table ""{0}"" cannot be used in a master-detail relationship.";
					case (@"ErrTableDoesNotSupportLookup"): return @"The table ""{0}"" cannot be used as source in a Lookup tag.";
					// A default label with no placeholder, returned as it is. It pairs with the PM
					// text below.
					case (@"TxtDefaultTimeAMString"): return @"AM";
					case (@"TxtDefaultTimePMString"): return @"PM";
					// {0} is the name of the encoding that was refused.
					case (@"ErrInvalidEncodingForMIME"): return @"Encoding ""{0}"" cannot be used to create a MIME file. Please use UTF-8, ASCII or any other compatible encoding.";
					case (@"ErrBeginExportNotCalled"): return @"Before exporting a sheet you need to call BeginExport.";
					case (@"ErrBeginPrintNotCalled"): return @"Before printing a sheet you need to call BeginPrint.";
					case (@"ErrNoDuplicatedPreprocess"): return @"A ""preprocess"" tag cannot be nested.";
					case (@"ErrInvalidDefinedGlobal"): return @"The value ""{0}"" is not a valid parameter on <#DEFINED> tag: it must be ""{1}"" or ""{2}"".";
					case (@"ErrInvalidRowColDelete"): return @"The value ""{0}"" is not a valid parameter on <#DELETE ROW/COL> tag: it must be ""{1}"" or ""{2}"".";
					case (@"ErrNeedsUnmanaged"): return @"This operation requires UNMANAGED permissions, but FlexCel has been compiled with the ""FULLYMANAGED"" variable enabled. In order to execute this command, recompile FlexCel without defining FULLYMANAGED.";
					case (@"ErrInvalidApplyTag"): return @"The name ""{0}"" in the format definition ""{1}"" (config sheet) is not valid. It should be a valid format identifier, like ""Border"" or ""Font"".";
					// {1} is an error text wrapped inside quotes, so another message from this
					// table can be nested in it. {0} is the cell.
					case (@"ErrAtCell"): return @"Error in cell {0}: ""{1}""";
					// Short prefix form. Formatting with "Div by zero" gives: ERROR: Div by zero.
					case (@"CellError"): return @"ERROR: {0}";
					case (@"ErrInvalidIncludeStatic"): return @"ERROR: Parameter ""{0}"" is invalid in an include. Must be ""{1}"" or ""{2}""";
					case (@"ErrInvalidIncludeRowCol"): return @"ERROR: Parameter ""{0}"" is invalid in an include. Must be ""{1}"", ""{2} or {3}""";
					// The range 0 to 100 appears only in the text; no bound is checked in this
					// method.
					case (@"ErrInvalidAutoPageBreaksPercent"): return @"The value ""{0}"" is not a valid parameter for tag <#AUTO PAGE BREAKS>: It must be a number between 0 and 100 indicating the minimum percent of the page that must be used in order to add an automatic page break.";
					// Like the percent message above, but the text gives 50 to 100 as the allowed
					// range.
					case (@"ErrInvalidAutoPageBreaksPageScale"): return @"The value ""{0}"" is not a valid parameter for tag <#AUTO PAGE BREAKS>: It must be a number between 50 and 100 indicating the percent of the page that will be used as real size when calculating the page breaks.";
					case (@"ErrInvalidImgPosParameter"): return @"Parameter ""{0}"" es invalid for tag <#IMGPOS>: Must be empty, ""{1}"", ""{2}"" or ""{3}"".";
					case (@"ErrInvalidImgFitParameter"): return @"Parameter ""{0}"" es invalid for tag <#IMGFIT>: Must be empty or ""{1}"".";
					case (@"ErrDuplicatedLinkedFile"): return @"Cannot add ExcelFile ""{0}"" to the Workspace, because the workspace already contains a reference to it. ExcelFile references in a workspace must be unique.";
					case (@"ErrInvalidAggParameter"): return @"First parameter for tag <#Aggregate> is invalid. It is ""{0}"" and should be ""Max"", ""Min"", ""Sum"", ""Count"" or ""Avg"".";
					case (@"ErrAggFilterMustReturnABooleanValue"): return @"Filter ""{0}"" in tag <#Aggregate> is invalid. It must return a boolean value.";
					case (@"ErrFilterMustReturnABooleanValue"): return @"Filter ""{0}"" is invalid. It must return a boolean value.";
					// {0} is the font asked for and {1} the substitute font.
					case (@"ErrFontNotFound"): return @"Can't find font ""{0}"". We will use font ""{1}"" as a substitute font.";
					// Takes three arguments: font name, character, and a second form of that
					// character.
					case (@"ErrGlyphNotFound"): return @"Font ""{0}"" doesn't contain character ""{1}"" (""{2}"") so it will display as an empty square. Try to use other font to get the real character, or set a suitable ""FallbackFont"".";
					case (@"ErrUsedFallbackFont"): return @"Font ""{0}"" has been replaced by ""{1}"" in the characters it doesn't contain.";
					case (@"ErrFauxBoldOrItalic"): return @"Font ""{0}"" doesn't contain an specific font definition for {1}. FlexCel will try to fake {1}, but it will not look as good as a dedicated font, and it will not work with fonts embedded.";
					case (@"ErrInvalidEmptyName"): return @"The name cannot be empty.";
					// {0} is the maximum length, filled in by the caller.
					case (@"ErrNameTooLong"): return @"The name cannot have more than {0} characters.";
					case (@"ErrStyleDoesntExists"): return @"Style ""{0}"" doesn't exist.";
					case (@"ErrStyleAlreadyExists"): return @"Named style ""{0}"" already exists.";
					case (@"ErrCantRenameBuiltInStyle"): return @"Style ""{0}"" is a built-in style and can't be renamed.";
					case (@"ErrCantDeleteBuiltInStyle"): return @"Style ""{0}"" is a built-in style and can't be deleted.";
					// No placeholders. The doubled quotes around This Style come out as single
					// quotes.
					case (@"ErrCantAddStyleFormats"): return @"Style formats cannot be added with AddFormat. If you want to create a style, use SetStyle instead. If you want to format a cell, set TFlxFormat.IsStyle = false  and TFlxFormat.Parent = ""This Style"" before calling AddFormat.";
					case (@"ErrCantMixCellAndStyleFormats"): return @"You can't replace a style format by a cell format or viceversa. When changing XF formats, you need to replace them with formats of the same type.";
					case (@"ErrInvalidColorType"): return @"Cannot read property ""{0}"". The class contains a color of type ""{1}"" and the property ""{0}"" is only valid when ColorType is of kind ""{2}"".";
					// {1}, the value, appears before {0}, the property name. {2} and {3} are the
					// allowed bounds.
					case (@"ErrInvalidColorValue"): return @"The value ""{1}"" is invalid for TExcelColor.{0}. It must be between ""{2}"" and ""{3}"".";
					case (@"ErrInvalidColorEnum"): return @"The value is invalid for TExcelColor.{0}. It must be a member of the enumeration, and not be ""None"".";
					// {0} is the string constant and {1} the whole formula. The 255 limit is
					// stated only in the text.
					case (@"ErrStringConstantInFormulaTooLong"): return @"String constant ""{0} in formula ""{1}"" is too long. (max 255 chars)";
					case (@"ErrNoBorderColorSet"): return @"A cell in this file has a border style defined, but not a border color. This would make Excel crash when loading this file. If you are setting a border style with TFlxBorders.Style, make sure you set a border color too with TFlxBorders.Color.";
					// Takes width, height and pixel format as {0}, {1} and {2}.
					case (@"ErrCreatingImage"): return @"Error trying to create an empty image of dimensions {0} x {1} and PixelFormat ""{2}"". Probably out of memory.";
					case (@"ErrCantUseThemeColorsInsideATheme"): return @"You can't use a themed color to define a theme color.";
					// Takes four arguments: font name, size, style, and the error text.
					case (@"ErrFontNotSupported"): return @"The requested font (""{0}"" size=""{1}"" style=""{2}"") cannot be created. Error is: ""{3}""";
					case (@"ErrNullParameter"): return @"The parameter ""{0}"" cannot be null.";
					case (@"ErrNullOrEmptyParameter"): return @"The parameter ""{0}"" cannot be null or empty.";
					case (@"ErrRangeNameAlreadyExists"): return @"The range name ""{0}"" already exists.";
					case (@"ErrInvalidName"): return @"The range name ""{0}"" contains invalid characters. It must contain only letters, numbers and spaces and must begin with a letter. It can't be a valid cell reference either.";
					case (@"ErrInvalidEnum"): return @"Enum is not defined.";
					case (@"ErrInvalidLinQDetail"): return @"Error in detail table ""{0}"" Can't find the master.";
					case (@"ErrInvalidSortString"): return @"Error in table ""{0}"". Expression ""{1}"" is not a valid sort string.";
					case (@"ErrEmptyKeyNames"): return @"""Lookup"" tag key names can't be empty.";
					case (@"ErrValuesAndKeysMismatch"): return @"Error in Lookup tag. Key values and key names must have the same number of elements.";
					case (@"ErrDatasetDoesntSupportWhere"): return @"Table ""{0}"" doesn't support filters. To support them it must implement a ""Where(string)"" method.";
					case (@"ErrInvalidReportRowCount"): return @"The count of records in a table is different from the actual number of records on it. This means that someone else has inserted or deleted records while this report was running. To avoid this issue, make sure you run the report with isolation level = SNAPSHOT.";
					case (@"ErrInvalidFilterDateTime"): return @"Format on date ""{0}"" in filter ""{1}"" is invalid. Format must be ""{2}"".";
					case (@"ErrInvalidXlsxFile"): return @"Invalid xlsx file.";
					case (@"ErrInvalidContentType"): return @"File doesn't have a valid content-type";
					case (@"ErrInvalidZip"): return @"Invalid zip file.";
					case (@"ErrCompressionNotSupported"): return @"Compression mode not supported.";
					case (@"ErrReadingOutOfBounds"): return @"Trying to read after the end of the stream.";
					case (@"ErrInvalidLocalHeader"): return @"Invalid local header in the zip file.";
					case (@"ErrZipNameTooLong"): return @"File name for the file inside zip is too long.";
					case (@"ErrInvalidIndex"): return @"Invalid Index.";
					case (@"ErrCantRead"): return @"Can't read from a compression stream.";
					case (@"ErrCantSeek"): return @"Can't seek in a compression stream.";
					case (@"ErrMustSpecifyFolder"): return @"You must specify a folder to compress.";
					case (@"ErrValueIsNotOfType"): return @"Incompatible Types: Value is of type {0} and should be of type {1}.";
					case (@"ErrNoPagesToPrint"): return @"There are no pages to print. Verify that the print range is valid.";
					case (@"ErrFontNotLicensed"): return @"Error trying to embed font ""{0}"" in the document. Font licensing doesn't allow embedding.";
					case (@"ErrFormatConditionCantBeNull"): return @"Conditional format can't be null.";
					case (@"ErrInvalidTypeForShapeOption"): return @"Value type is invalid for ShapeOption ""{0}"".";
					// The keys in this block have no "Err" prefix, and several have no
					// placeholders, so a caller must pass them spelled exactly as written.
					case (@"InvalidShapeGeomXML"): return @"The XML that defines a ShapeGeom must begin with ""shapeGeom"" and it starts with ""{0}"".";
					case (@"InvalidShapeGeomXML2"): return @"The first element in a ShapeGeom must be ""prstGeom"" or ""custGeom"" and it is ""{0}"".";
					// A status text that a caller can return when a check finds nothing wrong.
					case (@"NoError"): return @"No error was found.";
					case (@"NullRange"): return @"There are no ranges.";
					case (@"NullRules"): return @"There are no rules.";
					case (@"TopLessThan0"): return @"One range has a Top less than 0;";
					// The maximum is not part of the text, so no value needs to be supplied.
					case (@"BottomMoreThanMax"): return @"One range has bottom bigger than the maximum rows allowed in a sheet.";
					case (@"BottomLessThanTop"): return @"One range has the top bigger than the bottom.";
					case (@"LeftLessThan0"): return @"One range has a Left less than 0;";
					case (@"RightMoreThanMax"): return @"One range has right bigger than the maximum columns allowed in a sheet.";
					case (@"RightLessThanLeft"): return @"One range has the left bigger than the right.";
					case (@"PriorityMustBeBiggerThanZero"): return @"Priority must be bigger than 0.";
					// Has no placeholder. The example of three icons needing two values is part of
					// the text itself.
					case (@"IconSetMustHaveIconCountLess1Values"): return @"An iconset must have a list of values with a count of the number of icons -1. So if the iconset has 3 icons, the values must be 2.";
					case (@"IconSetCantBeNone"): return @"You can't specify an iconset of none. An iconset of none can only be used in custom icons.";
					case (@"ColorScalesMustHaveAtLeast2Values"): return @"A color scale must have at least 2 values.";
					// A plain sentence with no arguments, for color scales whose color count and
					// value count differ.
					case (@"ColorScalesMustHaveTheSameNumberOfValuesAndColors"): return @"The number of colors in the color scale must be the same as the number of values.";
					// {0} is the column and {1} the formula.
					case (@"ErrStructRefNoColumn"): return @"The column ""{0}"" in formula ""{1}"" doesn't exist.";
					case (@"ErrEmptyTableStyleName"): return @"A table style name cannot be empty.";
					case (@"ErrTableStyleDoesntExist"): return @"The table style name ""{0}"" does not exist in the workbook.";
					case (@"ErrTableStyleAlreadyExists"): return @"The table style name ""{0}"" already not exist in the workbook.";
					case (@"ErrCantSaveStrictXlsm"): return @"Strict xlsx files don't support macros. You must save the file as xlsx (not xlsm), or set ExcelFile.StrictXml = false.";
					// {0} is the table name. The text explains that the template needs at least
					// two rows: one for the data and one empty row.
					case (@"ErrReportTableNeedsTwoRows"): return @"Can't use table ""{0}"" as datasource for the report because it has a single row. In order to expand, the table in the template must have at least 2 rows: One row for the data and one empty row after that. The empty row will be removed automatically from the result.";
					case (@"ErrEmptyStack"): return @"The stack is empty.";
					case (@"ErrEmptyArrayMember"): return @"Empty array member in the formula ""{0}"". Arrays in Excel formulas can't have empty elements.";
					// No placeholder for the member itself; only {0}, the formula, is filled in.
					case (@"ErrInvalidArrayMember"): return @"Invalid array member in the formula ""{0}"". Arrays in Excel formulas can only have elements of type number, string, boolean or error. Strings start with "", booleans are ""true"" or ""false"", and errors start with #. If not any of those, it should be a valid number.";
					// The last entry. Any key not listed above reaches the throw below.
					case (@"ErrCantInsertAChartInANotWorksheet"): return @"Charts can only be inserted in normal sheets. It is not possible to insert a chart inside a chart sheet, dialog sheet or others.";
				}
			}
			// Reached for null, empty or unknown keys. It throws a plain System.Exception rather
			// than a more specific type, so a caller that only catches specific exception types
			// will not catch it. For example, key "ErrMissing" gives the message "Resource not
			// found: ErrMissing".
			throw new System.Exception("Resource not found: " + key);
		}
	}
}
