using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Reported when a formula has tokens that can not be read and is recovered.
/// </summary>
public class TRecoveryInvalidFormulaTokens : TFlexCelErrorInfo
{
	private readonly string FFileName;

	/// <summary>
	/// Creates the error with its message and details.
	/// </summary>
	public TRecoveryInvalidFormulaTokens(string aMessage, string aFileName) : base(FlexCelError.RecoveryInvalidFormulaTokens, aMessage)
	{
		FFileName = aFileName;
	}

	/// <summary>
	/// Name of the file being read.
	/// </summary>
	public string FileName => FFileName;
}
