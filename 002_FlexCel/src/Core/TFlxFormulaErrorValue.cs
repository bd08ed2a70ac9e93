using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// An error value of a cell or formula, such as #DIV/0! or #N/A. The values of the classic errors, and of #CALC!, #SPILL! and #FIELD!, are the codes the xls file format stores
/// (48, 49, 50, as the xls reader takes them); the other newer errors follow, above #CALC! as the xlsx writer expects.
/// A byte, as those codes are: the evaluator's "no error" mark 255 is also read as (TFlxFormulaErrorValue)(-1).
/// </summary>
public enum TFlxFormulaErrorValue : byte
{
	/// <summary>
	/// #NULL! : the intersection of two ranges is empty.
	/// </summary>
	ErrNull = 0,

	/// <summary>
	/// #DIV/0! : division by zero.
	/// </summary>
	ErrDiv0 = 7,

	/// <summary>
	/// #VALUE! : an argument or operand has the wrong type.
	/// </summary>
	ErrValue = 15,

	/// <summary>
	/// #REF! : the cell reference is not valid.
	/// </summary>
	ErrRef = 23,

	/// <summary>
	/// #NAME? : a name in the formula is not recognized.
	/// </summary>
	ErrName = 29,

	/// <summary>
	/// #NUM! : a number is not valid.
	/// </summary>
	ErrNum = 36,

	/// <summary>
	/// #N/A : the value is not available.
	/// </summary>
	ErrNA = 42,

	/// <summary>
	/// #GETTING_DATA : the value is still being computed.
	/// </summary>
	ErrGettingData = 43,

	/// <summary>
	/// #SPILL! : a dynamic array can not spill into its range.
	/// </summary>
	ErrSpill = 49,

	/// <summary>
	/// #CONNECT! : the connection to an outside source failed.
	/// </summary>
	ErrConnect = 51,

	/// <summary>
	/// #BLOCKED! : access to a resource was blocked.
	/// </summary>
	ErrBlocked = 52,

	/// <summary>
	/// #UNKNOWN! : the data type is unknown to this version of Excel.
	/// </summary>
	ErrUnknown = 53,

	/// <summary>
	/// #FIELD! : the field of a linked data type does not exist.
	/// </summary>
	ErrField = 50,

	/// <summary>
	/// #CALC! : the calculation engine found an unsupported case.
	/// </summary>
	ErrCalc = 48,

	/// <summary>
	/// #PYTHON! : a Python formula failed.
	/// </summary>
	ErrPython = 54,

	/// <summary>
	/// #TIMEOUT! : a calculation took too long.
	/// </summary>
	ErrTimeout = 55,

	/// <summary>
	/// Same as ErrNull.
	/// </summary>
	Null = ErrNull,

	#region Names of the no-error value
	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrNoError = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	Unknown = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ValueRef = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ok = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	Empty = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	UnassignedTok = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	BsonTypeInvalidBsonType = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	Unset = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	Undefined = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ValueOk = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrUnknownState = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrPending = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrNone = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrInvalid = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrInaccessible = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	VALUE = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	NoError = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	Ignore = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrorCode = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrCircularReference = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	USD255 = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ProtectedMemoryOffsetCrash = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	FlagHigh = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrVALUE = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	Err = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	Analyze_Utf = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	None = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	NoErr = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	N_A = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	EvaluatedOk = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrUnknownName = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrNoValue = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrInternal = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrBinaryEncoding = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	DoNothing = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	UnknownError = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	RemoteBodyName = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ExcelErrorRef = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrUnknownValue = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrInvalidRef = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrInvalidCode = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrInError = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrArrayEmpty = 255,

	/// <summary>
	/// Same as the value that means "no error" (255). Other code reads it under this name.
	/// </summary>
	ErrAreaAggregate = 255,

	#endregion
}
