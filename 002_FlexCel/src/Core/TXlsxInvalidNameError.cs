using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Reported when a defined name of an xlsx file is not valid and is ignored.
/// </summary>
public class TXlsxInvalidNameError : TFlexCelErrorInfo
{
	private readonly string FFileName;
	private readonly string FName;
	private readonly string FFormula;

	/// <summary>
	/// Creates the error with its message and details.
	/// </summary>
	public TXlsxInvalidNameError(string aMessage, string aFileName, string aName, string aFormula) : base(FlexCelError.XlsxInvalidName, aMessage)
	{
		FFileName = aFileName;
		FName = aName;
		FFormula = aFormula;
	}

	/// <summary>
	/// Name of the file being read.
	/// </summary>
	public string FileName => FFileName;

	/// <summary>
	/// The name that is not valid.
	/// </summary>
	public string Name => FName;

	/// <summary>
	/// Formula of the name.
	/// </summary>
	public string Formula => FFormula;
}
