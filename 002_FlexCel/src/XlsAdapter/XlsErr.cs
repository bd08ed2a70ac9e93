using System;


#nullable disable
namespace FlexCel.XlsAdapter;

/// <summary>
/// Errors of the file adapter. Each name is the key of its message, looked up by XlsMessages.
/// </summary>
public enum XlsErr
{
	/// <summary>
	/// Error "BaseSheetName" (the message table holds no text for it).
	/// </summary>
	BaseSheetName,

	/// <summary>
	/// Error "DeletingTooManySheets" (the message table holds no text for it).
	/// </summary>
	DeletingTooManySheets,

	/// <summary>
	/// Error "ErrBStoreDuplicated" (the message table holds no text for it).
	/// </summary>
	ErrBStoreDuplicated,

	/// <summary>
	/// Error "ErrBadCF" (the message table holds no text for it).
	/// </summary>
	ErrBadCF,

	/// <summary>
	/// Error "ErrBadChartFormula" (the message table holds no text for it).
	/// </summary>
	ErrBadChartFormula,

	/// <summary>
	/// Error "ErrBadCopyCols" (the message table holds no text for it).
	/// </summary>
	ErrBadCopyCols,

	/// <summary>
	/// Error "ErrBadCopyRows" (the message table holds no text for it).
	/// </summary>
	ErrBadCopyRows,

	/// <summary>
	/// Error "ErrBadFormula" (the message table holds no text for it).
	/// </summary>
	ErrBadFormula,

	/// <summary>
	/// Error "ErrBadMoveCall" (the message table holds no text for it).
	/// </summary>
	ErrBadMoveCall,

	/// <summary>
	/// Error "ErrBadName" (the message table holds no text for it).
	/// </summary>
	ErrBadName,

	/// <summary>
	/// Error "ErrBadToken" (the message table holds no text for it).
	/// </summary>
	ErrBadToken,

	/// <summary>
	/// Error "ErrCantAddTrendLineToChart" (the message table holds no text for it).
	/// </summary>
	ErrCantAddTrendLineToChart,

	/// <summary>
	/// Error "ErrCantChangeADoughnutToPie" (the message table holds no text for it).
	/// </summary>
	ErrCantChangeADoughnutToPie,

	/// <summary>
	/// Error "ErrCantChangeAPieToDoughnut" (the message table holds no text for it).
	/// </summary>
	ErrCantChangeAPieToDoughnut,

	/// <summary>
	/// Error "ErrCantDeleteSheetWithMacros" (the message table holds no text for it).
	/// </summary>
	ErrCantDeleteSheetWithMacros,

	/// <summary>
	/// Error "ErrCantMovePartOfArrayFormula" (the message table holds no text for it).
	/// </summary>
	ErrCantMovePartOfArrayFormula,

	/// <summary>
	/// Error "ErrCantMovePartOfTable" (the message table holds no text for it).
	/// </summary>
	ErrCantMovePartOfTable,

	/// <summary>
	/// Error "ErrCantRenameSheetCodenameWithMacros" (the message table holds no text for it).
	/// </summary>
	ErrCantRenameSheetCodenameWithMacros,

	/// <summary>
	/// Error "ErrChangingEscher" (the message table holds no text for it).
	/// </summary>
	ErrChangingEscher,

	/// <summary>
	/// Error "ErrCustomPropIdInvalid" (the message table holds no text for it).
	/// </summary>
	ErrCustomPropIdInvalid,

	/// <summary>
	/// Error "ErrCustomPropIdRepeated" (the message table holds no text for it).
	/// </summary>
	ErrCustomPropIdRepeated,

	/// <summary>
	/// Error "ErrDataValidationFmla1Null" (the message table holds no text for it).
	/// </summary>
	ErrDataValidationFmla1Null,

	/// <summary>
	/// Error "ErrDataValidationFmla1TooLong" (the message table holds no text for it).
	/// </summary>
	ErrDataValidationFmla1TooLong,

	/// <summary>
	/// Error "ErrDataValidationFmla2Null" (the message table holds no text for it).
	/// </summary>
	ErrDataValidationFmla2Null,

	/// <summary>
	/// Error "ErrDataValidationFmla2TooLong" (the message table holds no text for it).
	/// </summary>
	ErrDataValidationFmla2TooLong,

	/// <summary>
	/// Error "ErrDgDuplicated" (the message table holds no text for it).
	/// </summary>
	ErrDgDuplicated,

	/// <summary>
	/// Error "ErrDggDuplicated" (the message table holds no text for it).
	/// </summary>
	ErrDggDuplicated,

	/// <summary>
	/// Error "ErrDuplicatedSheetName" (the message table holds no text for it).
	/// </summary>
	ErrDuplicatedSheetName,

	/// <summary>
	/// Message key "ErrEofReached".
	/// </summary>
	ErrEofReached,

	/// <summary>
	/// Error "ErrEscherNotLoaded" (the message table holds no text for it).
	/// </summary>
	ErrEscherNotLoaded,

	/// <summary>
	/// Error "ErrExcelInvalid" (the message table holds no text for it).
	/// </summary>
	ErrExcelInvalid,

	/// <summary>
	/// Error "ErrFileIsNotSupported" (the message table holds no text for it).
	/// </summary>
	ErrFileIsNotSupported,

	/// <summary>
	/// Error "ErrFileIsNotXLS" (the message table holds no text for it).
	/// </summary>
	ErrFileIsNotXLS,

	/// <summary>
	/// Error "ErrFileIsPasswordProtected" (the message table holds no text for it).
	/// </summary>
	ErrFileIsPasswordProtected,

	/// <summary>
	/// Error "ErrFileSize0" (the message table holds no text for it).
	/// </summary>
	ErrFileSize0,

	/// <summary>
	/// Error "ErrHeaderFooterStringTooLong" (the message table holds no text for it).
	/// </summary>
	ErrHeaderFooterStringTooLong,

	/// <summary>
	/// Error "ErrHiddenSheetSelected" (the message table holds no text for it).
	/// </summary>
	ErrHiddenSheetSelected,

	/// <summary>
	/// Message key "ErrInternal".
	/// </summary>
	ErrInternal,

	/// <summary>
	/// Error "ErrInvalidAxisId" (the message table holds no text for it).
	/// </summary>
	ErrInvalidAxisId,

	/// <summary>
	/// Error "ErrInvalidCF" (the message table holds no text for it).
	/// </summary>
	ErrInvalidCF,

	/// <summary>
	/// Error "ErrInvalidChart" (the message table holds no text for it).
	/// </summary>
	ErrInvalidChart,

	/// <summary>
	/// Error "ErrInvalidChartOptions" (the message table holds no text for it).
	/// </summary>
	ErrInvalidChartOptions,

	/// <summary>
	/// Error "ErrInvalidCodeNameChar" (the message table holds no text for it).
	/// </summary>
	ErrInvalidCodeNameChar,

	/// <summary>
	/// Error "ErrInvalidCodeNameLen" (the message table holds no text for it).
	/// </summary>
	ErrInvalidCodeNameLen,

	/// <summary>
	/// Error "ErrInvalidCodeNameStart" (the message table holds no text for it).
	/// </summary>
	ErrInvalidCodeNameStart,

	/// <summary>
	/// Error "ErrInvalidCol" (the message table holds no text for it).
	/// </summary>
	ErrInvalidCol,

	/// <summary>
	/// Error "ErrInvalidFormatId" (the message table holds no text for it).
	/// </summary>
	ErrInvalidFormatId,

	/// <summary>
	/// Error "ErrInvalidFormatStringLength" (the message table holds no text for it).
	/// </summary>
	ErrInvalidFormatStringLength,

	/// <summary>
	/// Error "ErrInvalidHyperLink" (the message table holds no text for it).
	/// </summary>
	ErrInvalidHyperLink,

	/// <summary>
	/// Error "ErrInvalidHyperLinkType" (the message table holds no text for it).
	/// </summary>
	ErrInvalidHyperLinkType,

	/// <summary>
	/// Error "ErrInvalidNameForARange" (the message table holds no text for it).
	/// </summary>
	ErrInvalidNameForARange,

	/// <summary>
	/// Error "ErrInvalidNegativeAxisId" (the message table holds no text for it).
	/// </summary>
	ErrInvalidNegativeAxisId,

	/// <summary>
	/// Error "ErrInvalidPassword" (the message table holds no text for it).
	/// </summary>
	ErrInvalidPassword,

	/// <summary>
	/// Error "ErrInvalidPropertySector" (the message table holds no text for it).
	/// </summary>
	ErrInvalidPropertySector,

	/// <summary>
	/// Message key "ErrInvalidRow".
	/// </summary>
	ErrInvalidRow,

	/// <summary>
	/// Error "ErrInvalidSheetNo" (the message table holds no text for it).
	/// </summary>
	ErrInvalidSheetNo,

	/// <summary>
	/// Error "ErrInvalidStream" (the message table holds no text for it).
	/// </summary>
	ErrInvalidStream,

	/// <summary>
	/// Error "ErrInvalidStringRecord" (the message table holds no text for it).
	/// </summary>
	ErrInvalidStringRecord,

	/// <summary>
	/// Error "ErrInvalidVersion" (the message table holds no text for it).
	/// </summary>
	ErrInvalidVersion,

	/// <summary>
	/// Error "ErrLoadingEscher" (the message table holds no text for it).
	/// </summary>
	ErrLoadingEscher,

	/// <summary>
	/// Error "ErrMissingPart" (the message table holds no text for it).
	/// </summary>
	ErrMissingPart,

	/// <summary>
	/// Error "ErrNameAlreadyExistsAtDifferentIndex" (the message table holds no text for it).
	/// </summary>
	ErrNameAlreadyExistsAtDifferentIndex,

	/// <summary>
	/// Error "ErrNameCantBeNamedSameAsATable" (the message table holds no text for it).
	/// </summary>
	ErrNameCantBeNamedSameAsATable,

	/// <summary>
	/// Error "ErrNoSheetVisible" (the message table holds no text for it).
	/// </summary>
	ErrNoSheetVisible,

	/// <summary>
	/// Error "ErrNotImplemented" (the message table holds no text for it).
	/// </summary>
	ErrNotImplemented,

	/// <summary>
	/// Error "ErrNotSupportedEncryption" (the message table holds no text for it).
	/// </summary>
	ErrNotSupportedEncryption,

	/// <summary>
	/// Error "ErrNullGradient" (the message table holds no text for it).
	/// </summary>
	ErrNullGradient,

	/// <summary>
	/// Error "ErrObjectNotFound" (the message table holds no text for it).
	/// </summary>
	ErrObjectNotFound,

	/// <summary>
	/// Error "ErrPasswordTooLong" (the message table holds no text for it).
	/// </summary>
	ErrPasswordTooLong,

	/// <summary>
	/// Error "ErrPxlIsInvalid" (the message table holds no text for it).
	/// </summary>
	ErrPxlIsInvalid,

	/// <summary>
	/// Error "ErrPxlIsInvalidToken" (the message table holds no text for it).
	/// </summary>
	ErrPxlIsInvalidToken,

	/// <summary>
	/// Error "ErrReadingRecord" (the message table holds no text for it).
	/// </summary>
	ErrReadingRecord,

	/// <summary>
	/// Error "ErrSectionNotLoaded" (the message table holds no text for it).
	/// </summary>
	ErrSectionNotLoaded,

	/// <summary>
	/// Error "ErrShrFmlaNotFound" (the message table holds no text for it).
	/// </summary>
	ErrShrFmlaNotFound,

	/// <summary>
	/// Error "ErrSolverDuplicated" (the message table holds no text for it).
	/// </summary>
	ErrSolverDuplicated,

	/// <summary>
	/// Error "ErrStreamAtEnd" (the message table holds no text for it).
	/// </summary>
	ErrStreamAtEnd,

	/// <summary>
	/// Error "ErrStreamNeedsReadAccess" (the message table holds no text for it).
	/// </summary>
	ErrStreamNeedsReadAccess,

	/// <summary>
	/// Error "ErrStringEmpty" (the message table holds no text for it).
	/// </summary>
	ErrStringEmpty,

	/// <summary>
	/// Error "ErrStringTooLong" (the message table holds no text for it).
	/// </summary>
	ErrStringTooLong,

	/// <summary>
	/// Error "ErrTooManyColumns" (the message table holds no text for it).
	/// </summary>
	ErrTooManyColumns,

	/// <summary>
	/// Error "ErrTooManyEntries" (the message table holds no text for it).
	/// </summary>
	ErrTooManyEntries,

	/// <summary>
	/// Error "ErrTooManyPageBreaks" (the message table holds no text for it).
	/// </summary>
	ErrTooManyPageBreaks,

	/// <summary>
	/// Error "ErrTooManyRows" (the message table holds no text for it).
	/// </summary>
	ErrTooManyRows,

	/// <summary>
	/// Error "ErrTooManySeries" (the message table holds no text for it).
	/// </summary>
	ErrTooManySeries,

	/// <summary>
	/// Error "ErrTooManySheets" (the message table holds no text for it).
	/// </summary>
	ErrTooManySheets,

	/// <summary>
	/// Error "ErrTooManyXFDefs" (the message table holds no text for it).
	/// </summary>
	ErrTooManyXFDefs,

	/// <summary>
	/// Error "ErrXlsIndexOutBounds" (the message table holds no text for it).
	/// </summary>
	ErrXlsIndexOutBounds,

	/// <summary>
	/// Error "RecoveryInvalidFmla" (the message table holds no text for it).
	/// </summary>
	RecoveryInvalidFmla,

	/// <summary>
	/// Error "RecoveryInvalidFormat" (the message table holds no text for it).
	/// </summary>
	RecoveryInvalidFormat,

	/// <summary>
	/// Error "RecoveryInvalidName" (the message table holds no text for it).
	/// </summary>
	RecoveryInvalidName,

	/// <summary>
	/// Error "SeriesIsntBubble" (the message table holds no text for it).
	/// </summary>
	SeriesIsntBubble,

	/// <summary>
	/// Error "SheetAlreadyProcessed" (the message table holds no text for it).
	/// </summary>
	SheetAlreadyProcessed,

	/// <summary>
	/// Error "TableColumnsDontMatchRange" (the message table holds no text for it).
	/// </summary>
	TableColumnsDontMatchRange,

	/// <summary>
	/// Error "TableHeadersMustBeStrings" (the message table holds no text for it).
	/// </summary>
	TableHeadersMustBeStrings,

	/// <summary>
	/// Error "TableHeadersMustBeUnique" (the message table holds no text for it).
	/// </summary>
	TableHeadersMustBeUnique,

	/// <summary>
	/// Error "TableNameInvalid" (the message table holds no text for it).
	/// </summary>
	TableNameInvalid,

	/// <summary>
	/// Error "TablesMustHaveAtLeastOneRow" (the message table holds no text for it).
	/// </summary>
	TablesMustHaveAtLeastOneRow,
}
