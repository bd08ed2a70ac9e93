using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Reported when a hyperlink has a URL that is not valid.
/// </summary>
public class TMalformedUrlError : TFlexCelErrorInfo
{
	private readonly string FUrl;

	/// <summary>
	/// Creates the error with its message and details.
	/// </summary>
	public TMalformedUrlError(string aMessage, string aUrl) : base(FlexCelError.MalformedUrl, aMessage)
	{
		FUrl = aUrl;
	}

	/// <summary>
	/// The URL that is not valid.
	/// </summary>
	public string Url => FUrl;
}
