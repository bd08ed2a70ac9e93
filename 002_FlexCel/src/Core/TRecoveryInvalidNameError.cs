using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Reported when a defined name can not be read and is recovered.
/// </summary>
public class TRecoveryInvalidNameError : TFlexCelErrorInfo
{
	private readonly string FFileName;
	private readonly int FNameIndex;
	private readonly string FErrorMessage;

	/// <summary>
	/// Creates the error with its message and details.
	/// </summary>
	public TRecoveryInvalidNameError(string aMessage, string aFileName, int aNameIndex, string aErrorMessage) : base(FlexCelError.RecoveryInvalidName, aMessage)
	{
		FFileName = aFileName;
		FNameIndex = aNameIndex;
		FErrorMessage = aErrorMessage;
	}

	/// <summary>
	/// Name of the file being read.
	/// </summary>
	public string FileName => FFileName;

	/// <summary>
	/// Position of the name, 1-based.
	/// </summary>
	public int NameIndex => FNameIndex;

	/// <summary>
	/// Message of the error that reading the name gave.
	/// </summary>
	public string ErrorMessage => FErrorMessage;
}
