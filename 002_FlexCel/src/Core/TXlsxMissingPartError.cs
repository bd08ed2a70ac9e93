using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Reported when a part that an xlsx file names is missing from its package.
/// </summary>
public class TXlsxMissingPartError : TFlexCelErrorInfo
{
	private readonly string FPartType;
	private readonly string FPartName;

	/// <summary>
	/// Creates the error with its message and details.
	/// </summary>
	public TXlsxMissingPartError(string aMessage, string aPartType, string aPartName) : base(FlexCelError.XlsxMissingPart, aMessage)
	{
		FPartType = aPartType;
		FPartName = aPartName;
	}

	/// <summary>
	/// Kind of the missing part.
	/// </summary>
	public string PartType => FPartType;

	/// <summary>
	/// Path of the missing part.
	/// </summary>
	public string PartName => FPartName;
}
