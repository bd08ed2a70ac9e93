using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Errors of the core engine. Each name is the key of its message in the message table that FlxMessages reads.
/// </summary>
public enum FlxErr
{
	/// <summary>
	/// Message key "ErrInvalidCellValue".
	/// </summary>
	ErrInvalidCellValue,

	/// <summary>
	/// Message key "ErrNotConnected".
	/// </summary>
	ErrNotConnected,

	/// <summary>
	/// Message key "ErrInvalidColumn".
	/// </summary>
	ErrInvalidColumn,

	/// <summary>
	/// Message key "ErrInvalidRow".
	/// </summary>
	ErrInvalidRow,

	/// <summary>
	/// Message key "ErrInvalidValue".
	/// </summary>
	ErrInvalidValue,

	/// <summary>
	/// Message key "ErrInvalidValue3".
	/// </summary>
	ErrInvalidValue3,

	/// <summary>
	/// Message key "ErrDataSetNotFoundInExpression".
	/// </summary>
	ErrDataSetNotFoundInExpression,

	/// <summary>
	/// Message key "ErrInvalidSheet".
	/// </summary>
	ErrInvalidSheet,

	/// <summary>
	/// Message key "ErrFormulaTooLong".
	/// </summary>
	ErrFormulaTooLong,

	/// <summary>
	/// Message key "ErrNotAString".
	/// </summary>
	ErrNotAString,

	/// <summary>
	/// Message key "ErrUnterminatedString".
	/// </summary>
	ErrUnterminatedString,

	/// <summary>
	/// Message key "ErrUnexpectedId".
	/// </summary>
	ErrUnexpectedId,

	/// <summary>
	/// Message key "ErrUnexpectedChar".
	/// </summary>
	ErrUnexpectedChar,

	/// <summary>
	/// Message key "ErrInvalidTable".
	/// </summary>
	ErrInvalidTable,

	/// <summary>
	/// Message key "ErrTableNotFound".
	/// </summary>
	ErrTableNotFound,

	/// <summary>
	/// Message key "ErrMissingParen".
	/// </summary>
	ErrMissingParen,

	/// <summary>
	/// Message key "ErrMissingSquareBracket".
	/// </summary>
	ErrMissingSquareBracket,

	/// <summary>
	/// Message key "ErrInvalidNumberOfParams".
	/// </summary>
	ErrInvalidNumberOfParams,

	/// <summary>
	/// Message key "ErrUnexpectedEof".
	/// </summary>
	ErrUnexpectedEof,

	/// <summary>
	/// Message key "ErrFormulaStart".
	/// </summary>
	ErrFormulaStart,

	/// <summary>
	/// Message key "ErrFormulaInvalid".
	/// </summary>
	ErrFormulaInvalid,

	/// <summary>
	/// Message key "ErrFilterInvalid".
	/// </summary>
	ErrFilterInvalid,

	/// <summary>
	/// Message key "ErrInternal".
	/// </summary>
	ErrInternal,

	/// <summary>
	/// Message key "ErrBeginExportNotCalled".
	/// </summary>
	ErrBeginExportNotCalled,

	/// <summary>
	/// Message key "ErrFunctionNotFound".
	/// </summary>
	ErrFunctionNotFound,

	/// <summary>
	/// Message key "ErrCircularReference".
	/// </summary>
	ErrCircularReference,

	/// <summary>
	/// Message key "ErrInvalidRef".
	/// </summary>
	ErrInvalidRef,

	/// <summary>
	/// Message key "ErrInvalidRef2".
	/// </summary>
	ErrInvalidRef2,

	/// <summary>
	/// Message key "ErrMissingEOT".
	/// </summary>
	ErrMissingEOT,

	/// <summary>
	/// Message key "ErrMissingArgs".
	/// </summary>
	ErrMissingArgs,

	/// <summary>
	/// Message key "ErrTooMuchArgs".
	/// </summary>
	ErrTooMuchArgs,

	/// <summary>
	/// Message key "ErrArgsMustBeEven".
	/// </summary>
	ErrArgsMustBeEven,

	/// <summary>
	/// Message key "ErrReadAfterEOF".
	/// </summary>
	ErrReadAfterEOF,

	/// <summary>
	/// Message key "ErrReadBeforeBOF".
	/// </summary>
	ErrReadBeforeBOF,

	/// <summary>
	/// Message key "ErrIntersectingRanges".
	/// </summary>
	ErrIntersectingRanges,

	/// <summary>
	/// Message key "ErrEqualRanges".
	/// </summary>
	ErrEqualRanges,

	/// <summary>
	/// Message key "ErrInvalidFormat".
	/// </summary>
	ErrInvalidFormat,

	/// <summary>
	/// Message key "ErrFormatAlreadyExists".
	/// </summary>
	ErrFormatAlreadyExists,

	/// <summary>
	/// Message key "ErrExpressionAlreadyExists".
	/// </summary>
	ErrExpressionAlreadyExists,

	/// <summary>
	/// Message key "ErrColumNotFound".
	/// </summary>
	ErrColumNotFound,

	/// <summary>
	/// Message key "ErrTableDoesNotSupportFilter".
	/// </summary>
	ErrTableDoesNotSupportFilter,

	/// <summary>
	/// Message key "ErrTableDoesNotSupportTagConfig".
	/// </summary>
	ErrTableDoesNotSupportTagConfig,

	/// <summary>
	/// Message key "ErrValuesAndKeysMismatch".
	/// </summary>
	ErrValuesAndKeysMismatch,

	/// <summary>
	/// Message key "ErrInvalidApplyTag".
	/// </summary>
	ErrInvalidApplyTag,

	/// <summary>
	/// Message key "ErrPropertyNotFound".
	/// </summary>
	ErrPropertyNotFound,

	/// <summary>
	/// Message key "ErrMemberNotFound".
	/// </summary>
	ErrMemberNotFound,

	/// <summary>
	/// Message key "ErrDataSetNotInRange".
	/// </summary>
	ErrDataSetNotInRange,

	/// <summary>
	/// Message key "ErrOnIncludeReport".
	/// </summary>
	ErrOnIncludeReport,

	/// <summary>
	/// Message key "ErrCantFindNamedRange".
	/// </summary>
	ErrCantFindNamedRange,

	/// <summary>
	/// Message key "ErrTooManyNestedObjects".
	/// </summary>
	ErrTooManyNestedObjects,

	/// <summary>
	/// Message key "ErrUnknownRangeType".
	/// </summary>
	ErrUnknownRangeType,

	/// <summary>
	/// Message key "ErrInvalidRange".
	/// </summary>
	ErrInvalidRange,

	/// <summary>
	/// Message key "ErrInvalidRangeRef".
	/// </summary>
	ErrInvalidRangeRef,

	/// <summary>
	/// Message key "ErrUndefinedUserFunction".
	/// </summary>
	ErrUndefinedUserFunction,

	/// <summary>
	/// Message key "ErrUndefinedUserFormat".
	/// </summary>
	ErrUndefinedUserFormat,

	/// <summary>
	/// Message key "ErrWorkbookNull".
	/// </summary>
	ErrWorkbookNull,

	/// <summary>
	/// Message key "ErrInvalidRelationshipNullValues".
	/// </summary>
	ErrInvalidRelationshipNullValues,

	/// <summary>
	/// Message key "ErrInvalidRelationship2Tables".
	/// </summary>
	ErrInvalidRelationship2Tables,

	/// <summary>
	/// Message key "ErrInvalidRelationshipFields".
	/// </summary>
	ErrInvalidRelationshipFields,

	/// <summary>
	/// Message key "ErrInvalidRelationshipDatasetNull".
	/// </summary>
	ErrInvalidRelationshipDatasetNull,

	/// <summary>
	/// Message key "ErrInvalidManualRelationshipDatasetNull".
	/// </summary>
	ErrInvalidManualRelationshipDatasetNull,

	/// <summary>
	/// Message key "ErrInvalidRelationship2Fields".
	/// </summary>
	ErrInvalidRelationship2Fields,

	/// <summary>
	/// Message key "ErrInvalidSql2Params".
	/// </summary>
	ErrInvalidSql2Params,

	/// <summary>
	/// Message key "ErrInvalidSplit2Params".
	/// </summary>
	ErrInvalidSplit2Params,

	/// <summary>
	/// Message key "ErrInvalidSplitCount".
	/// </summary>
	ErrInvalidSplitCount,

	/// <summary>
	/// Message key "ErrInvalidTop2Params".
	/// </summary>
	ErrInvalidTop2Params,

	/// <summary>
	/// Message key "ErrInvalidTopCount".
	/// </summary>
	ErrInvalidTopCount,

	/// <summary>
	/// Message key "ErrInvalidMin23Params".
	/// </summary>
	ErrInvalidMin23Params,

	/// <summary>
	/// Message key "ErrInvalidMinCount".
	/// </summary>
	ErrInvalidMinCount,

	/// <summary>
	/// Message key "ErrInvalidMultipleOf".
	/// </summary>
	ErrInvalidMultipleOf,

	/// <summary>
	/// Message key "ErrInvalidNRows1Param".
	/// </summary>
	ErrInvalidNRows1Param,

	/// <summary>
	/// Message key "ErrInvalidNRowsCount".
	/// </summary>
	ErrInvalidNRowsCount,

	/// <summary>
	/// Message key "ErrInvalidColumns1Param".
	/// </summary>
	ErrInvalidColumns1Param,

	/// <summary>
	/// Message key "ErrInvalidJoinTableCount".
	/// </summary>
	ErrInvalidJoinTableCount,

	/// <summary>
	/// Message key "ErrInvalidUnionTableCount".
	/// </summary>
	ErrInvalidUnionTableCount,

	/// <summary>
	/// Message key "ErrInvalidSqlAdapterNotFound".
	/// </summary>
	ErrInvalidSqlAdapterNotFound,

	/// <summary>
	/// Message key "ErrInvalidSqlAdapterNoSelect".
	/// </summary>
	ErrInvalidSqlAdapterNoSelect,

	/// <summary>
	/// Message key "ErrInvalidSqlParen".
	/// </summary>
	ErrInvalidSqlParen,

	/// <summary>
	/// Message key "ErrInvalidSplitParen".
	/// </summary>
	ErrInvalidSplitParen,

	/// <summary>
	/// Message key "ErrInvalidTopParen".
	/// </summary>
	ErrInvalidTopParen,

	/// <summary>
	/// Message key "ErrInvalidAtLeastParen".
	/// </summary>
	ErrInvalidAtLeastParen,

	/// <summary>
	/// Message key "ErrInvalidNRowsParen".
	/// </summary>
	ErrInvalidNRowsParen,

	/// <summary>
	/// Message key "ErrInvalidColumnsParen".
	/// </summary>
	ErrInvalidColumnsParen,

	/// <summary>
	/// Message key "ErrInvalidJoinParen".
	/// </summary>
	ErrInvalidJoinParen,

	/// <summary>
	/// Message key "ErrInvalidUnionParen".
	/// </summary>
	ErrInvalidUnionParen,

	/// <summary>
	/// Message key "ErrInvalidUserTableParen".
	/// </summary>
	ErrInvalidUserTableParen,

	/// <summary>
	/// Message key "ErrInvalidFilterParen".
	/// </summary>
	ErrInvalidFilterParen,

	/// <summary>
	/// Message key "ErrOnConfigTables".
	/// </summary>
	ErrOnConfigTables,

	/// <summary>
	/// Message key "ErrInvalidDistinctParams".
	/// </summary>
	ErrInvalidDistinctParams,

	/// <summary>
	/// Message key "ErrInvalidSqlString".
	/// </summary>
	ErrInvalidSqlString,

	/// <summary>
	/// Message key "ErrSqlParameterNotFound".
	/// </summary>
	ErrSqlParameterNotFound,

	/// <summary>
	/// Message key "ErrEofReached".
	/// </summary>
	ErrEofReached,

	/// <summary>
	/// Message key "ErrArrayNotSquared".
	/// </summary>
	ErrArrayNotSquared,

	/// <summary>
	/// Message key "ErrInvalidCols".
	/// </summary>
	ErrInvalidCols,

	/// <summary>
	/// Message key "ErrInvalidRows".
	/// </summary>
	ErrInvalidRows,

	/// <summary>
	/// Message key "ErrEmptyFolder".
	/// </summary>
	ErrEmptyFolder,

	/// <summary>
	/// Message key "ErrPDFFontFolderDoesntExist".
	/// </summary>
	ErrPDFFontFolderDoesntExist,

	/// <summary>
	/// Message key "ErrNotASinglePDFFontFolderExists".
	/// </summary>
	ErrNotASinglePDFFontFolderExists,

	/// <summary>
	/// Message key "ErrTiffEncoderNotFound".
	/// </summary>
	ErrTiffEncoderNotFound,

	/// <summary>
	/// Message key "ErrInvalidHtmlParam".
	/// </summary>
	ErrInvalidHtmlParam,

	/// <summary>
	/// Message key "ErrInvalidRowColParameters".
	/// </summary>
	ErrInvalidRowColParameters,

	/// <summary>
	/// Message key "ErrInvalidRowColParameters2".
	/// </summary>
	ErrInvalidRowColParameters2,

	/// <summary>
	/// Message key "ErrInvalidRowColParameters3".
	/// </summary>
	ErrInvalidRowColParameters3,

	/// <summary>
	/// Message key "ErrInvalidRowColParameters4".
	/// </summary>
	ErrInvalidRowColParameters4,

	/// <summary>
	/// Message key "ErrInvalidRefTag".
	/// </summary>
	ErrInvalidRefTag,

	/// <summary>
	/// Message key "ErrInvalidRefTag2".
	/// </summary>
	ErrInvalidRefTag2,

	/// <summary>
	/// Message key "ErrInvalidRefTag3".
	/// </summary>
	ErrInvalidRefTag3,

	/// <summary>
	/// Message key "ErrInvalidGlobalAutofit".
	/// </summary>
	ErrInvalidGlobalAutofit,

	/// <summary>
	/// Message key "ErrInvalidGlobalAdjustment".
	/// </summary>
	ErrInvalidGlobalAdjustment,

	/// <summary>
	/// Message key "ErrInvalidGlobalAdjustmentFixed".
	/// </summary>
	ErrInvalidGlobalAdjustmentFixed,

	/// <summary>
	/// Message key "ErrInvalidAutoFitMerged".
	/// </summary>
	ErrInvalidAutoFitMerged,

	/// <summary>
	/// Message key "ErrSplitNeedsOneAndOnlyOneDetail".
	/// </summary>
	ErrSplitNeedsOneAndOnlyOneDetail,

	/// <summary>
	/// Message key "ErrSplitNeedsOnlyOneMaster".
	/// </summary>
	ErrSplitNeedsOnlyOneMaster,

	/// <summary>
	/// Message key "ErrNoDuplicatedPreprocess".
	/// </summary>
	ErrNoDuplicatedPreprocess,

	/// <summary>
	/// Message key "ErrInvalidDefinedGlobal".
	/// </summary>
	ErrInvalidDefinedGlobal,

	/// <summary>
	/// Message key "ErrInvalidRowColDelete".
	/// </summary>
	ErrInvalidRowColDelete,

	/// <summary>
	/// Message key "ErrAtCell".
	/// </summary>
	ErrAtCell,

	/// <summary>
	/// Message key "CellError".
	/// </summary>
	CellError,

	/// <summary>
	/// Message key "ErrInvalidIncludeStatic".
	/// </summary>
	ErrInvalidIncludeStatic,

	/// <summary>
	/// Message key "ErrInvalidIncludeRowCol".
	/// </summary>
	ErrInvalidIncludeRowCol,

	/// <summary>
	/// Message key "ErrInvalidAutoPageBreaksPercent".
	/// </summary>
	ErrInvalidAutoPageBreaksPercent,

	/// <summary>
	/// Message key "ErrInvalidAutoPageBreaksPageScale".
	/// </summary>
	ErrInvalidAutoPageBreaksPageScale,

	/// <summary>
	/// Message key "ErrInvalidImgPosParameter".
	/// </summary>
	ErrInvalidImgPosParameter,

	/// <summary>
	/// Message key "ErrInvalidImgFitParameter".
	/// </summary>
	ErrInvalidImgFitParameter,

	/// <summary>
	/// Message key "ErrInvalidAggParameter".
	/// </summary>
	ErrInvalidAggParameter,

	/// <summary>
	/// Message key "ErrAggFilterMustReturnABooleanValue".
	/// </summary>
	ErrAggFilterMustReturnABooleanValue,

	/// <summary>
	/// Message key "ErrGlyphNotFound".
	/// </summary>
	ErrGlyphNotFound,

	/// <summary>
	/// Message key "ErrUsedFallbackFont".
	/// </summary>
	ErrUsedFallbackFont,

	/// <summary>
	/// Message key "ErrFauxBoldOrItalic".
	/// </summary>
	ErrFauxBoldOrItalic,

	/// <summary>
	/// Message key "ErrInvalidEmptyName".
	/// </summary>
	ErrInvalidEmptyName,

	/// <summary>
	/// Message key "ErrNameTooLong".
	/// </summary>
	ErrNameTooLong,

	/// <summary>
	/// Message key "ErrStyleDoesntExists".
	/// </summary>
	ErrStyleDoesntExists,

	/// <summary>
	/// Message key "ErrStyleAlreadyExists".
	/// </summary>
	ErrStyleAlreadyExists,

	/// <summary>
	/// Message key "ErrCantRenameBuiltInStyle".
	/// </summary>
	ErrCantRenameBuiltInStyle,

	/// <summary>
	/// Message key "ErrCantDeleteBuiltInStyle".
	/// </summary>
	ErrCantDeleteBuiltInStyle,

	/// <summary>
	/// Message key "ErrInvalidColorEnum".
	/// </summary>
	ErrInvalidColorEnum,

	/// <summary>
	/// Message key "ErrStringConstantInFormulaTooLong".
	/// </summary>
	ErrStringConstantInFormulaTooLong,

	/// <summary>
	/// Message key "ErrCreatingImage".
	/// </summary>
	ErrCreatingImage,

	/// <summary>
	/// Message key "ErrNullParameter".
	/// </summary>
	ErrNullParameter,

	/// <summary>
	/// Message key "ErrRangeNameAlreadyExists".
	/// </summary>
	ErrRangeNameAlreadyExists,

	/// <summary>
	/// Message key "ErrInvalidName".
	/// </summary>
	ErrInvalidName,

	/// <summary>
	/// Message key "ErrEmptyKeyNames".
	/// </summary>
	ErrEmptyKeyNames,

	/// <summary>
	/// Message key "ErrInvalidFilterDateTime".
	/// </summary>
	ErrInvalidFilterDateTime,

	/// <summary>
	/// Message key "ErrInvalidXlsxFile".
	/// </summary>
	ErrInvalidXlsxFile,

	/// <summary>
	/// Message key "ErrInvalidContentType".
	/// </summary>
	ErrInvalidContentType,

	/// <summary>
	/// Message key "ErrReadingOutOfBounds".
	/// </summary>
	ErrReadingOutOfBounds,

	/// <summary>
	/// Message key "ErrInvalidIndex".
	/// </summary>
	ErrInvalidIndex,

	/// <summary>
	/// Message key "ErrCantRead".
	/// </summary>
	ErrCantRead,

	/// <summary>
	/// Message key "ErrCantSeek".
	/// </summary>
	ErrCantSeek,

	/// <summary>
	/// Message key "ErrValueIsNotOfType".
	/// </summary>
	ErrValueIsNotOfType,

	/// <summary>
	/// Message key "ErrNoPagesToPrint".
	/// </summary>
	ErrNoPagesToPrint,

	/// <summary>
	/// Message key "ErrFontNotLicensed".
	/// </summary>
	ErrFontNotLicensed,

	/// <summary>
	/// Message key "ErrFormatConditionCantBeNull".
	/// </summary>
	ErrFormatConditionCantBeNull,

	/// <summary>
	/// Message key "InvalidShapeGeomXML".
	/// </summary>
	InvalidShapeGeomXML,

	/// <summary>
	/// Message key "InvalidShapeGeomXML2".
	/// </summary>
	InvalidShapeGeomXML2,

	/// <summary>
	/// Message key "ErrStructRefNoColumn".
	/// </summary>
	ErrStructRefNoColumn,

	/// <summary>
	/// Message key "ErrEmptyTableStyleName".
	/// </summary>
	ErrEmptyTableStyleName,

	/// <summary>
	/// Message key "ErrTableStyleDoesntExist".
	/// </summary>
	ErrTableStyleDoesntExist,

	/// <summary>
	/// Message key "ErrTableStyleAlreadyExists".
	/// </summary>
	ErrTableStyleAlreadyExists,

	/// <summary>
	/// Message key "ErrCantSaveStrictXlsm".
	/// </summary>
	ErrCantSaveStrictXlsm,

	/// <summary>
	/// Message key "ErrReportTableNeedsTwoRows".
	/// </summary>
	ErrReportTableNeedsTwoRows,

	/// <summary>
	/// Message key "ErrEmptyStack".
	/// </summary>
	ErrEmptyStack,

	/// <summary>
	/// Message key "ErrEmptyArrayMember".
	/// </summary>
	ErrEmptyArrayMember,

	/// <summary>
	/// Message key "ErrInvalidArrayMember".
	/// </summary>
	ErrInvalidArrayMember,

	/// <summary>
	/// Message key "ErrCantInsertAChartInANotWorksheet".
	/// </summary>
	ErrCantInsertAChartInANotWorksheet,

	/// <summary>
	/// Error "ErrFontInvalid" (the message table holds no text for it).
	/// </summary>
	ErrFontInvalid,

	/// <summary>
	/// Error "ErrInvalid3DRef" (the message table holds no text for it).
	/// </summary>
	ErrInvalid3DRef,

	/// <summary>
	/// Error "ErrInvalidGroupParamCount" (the message table holds no text for it).
	/// </summary>
	ErrInvalidGroupParamCount,

	/// <summary>
	/// Error "ErrInvalidLambdaParameterName" (the message table holds no text for it).
	/// </summary>
	ErrInvalidLambdaParameterName,

	/// <summary>
	/// Error "ErrInvalidSheetVisibleParameters" (the message table holds no text for it).
	/// </summary>
	ErrInvalidSheetVisibleParameters,

	/// <summary>
	/// Error "ErrRepeatedLambdaParameter" (the message table holds no text for it).
	/// </summary>
	ErrRepeatedLambdaParameter,

	/// <summary>
	/// Error "ErrRequiredLambdaParameterAfterOptional" (the message table holds no text for it).
	/// </summary>
	ErrRequiredLambdaParameterAfterOptional,

	/// <summary>
	/// Error "ErrSQLCommandNull" (the message table holds no text for it).
	/// </summary>
	ErrSQLCommandNull,

	/// <summary>
	/// Error "MustHaveAtLeastOneWindow" (the message table holds no text for it).
	/// </summary>
	MustHaveAtLeastOneWindow,

	/// <summary>
	/// Message key "ErrDataSetNotFoundInConfig".
	/// </summary>
	ErrDataSetNotFoundInConfig,

	/// <summary>
	/// Message key "ErrDataSetNull".
	/// </summary>
	ErrDataSetNull,

	/// <summary>
	/// Message key "ErrUserTableEventNotAssigned".
	/// </summary>
	ErrUserTableEventNotAssigned,

	/// <summary>
	/// Message key "ErrTooManyNestedIncludes".
	/// </summary>
	ErrTooManyNestedIncludes,
}
