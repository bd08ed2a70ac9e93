using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Reported when a sheet has more page breaks than the file format allows, so the extra ones are not saved.
/// </summary>
public class TXlsTooManyPageBreaksError : TFlexCelErrorInfo
{
	private readonly string FFileName;

	/// <summary>
	/// Creates the error with its message and details.
	/// </summary>
	public TXlsTooManyPageBreaksError(string aMessage, string aFileName) : base(FlexCelError.XlsTooManyPageBreaks, aMessage)
	{
		FFileName = aFileName;
	}

	/// <summary>
	/// Name of the file being saved.
	/// </summary>
	public string FileName => FFileName;
}
