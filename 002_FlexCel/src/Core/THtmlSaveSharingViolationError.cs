using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Reported when a file of an HTML export is in use by another process and can not be written.
/// </summary>
public class THtmlSaveSharingViolationError : TFlexCelErrorInfo
{
	private readonly string FFileName;

	/// <summary>
	/// Creates the error with its message and details.
	/// </summary>
	public THtmlSaveSharingViolationError(string aMessage, string aFileName) : base(FlexCelError.HtmlSaveSharingViolation, aMessage)
	{
		FFileName = aFileName;
	}

	/// <summary>
	/// Name of the file that could not be written.
	/// </summary>
	public string FileName => FFileName;
}
