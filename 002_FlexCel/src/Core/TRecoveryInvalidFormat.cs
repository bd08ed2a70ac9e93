using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Reported when a number format can not be read and is recovered.
/// </summary>
public class TRecoveryInvalidFormat : TFlexCelErrorInfo
{
	private readonly string FLocation;
	private readonly string FFormat;

	/// <summary>
	/// Creates the error with its message and details.
	/// </summary>
	public TRecoveryInvalidFormat(string aMessage, string aLocation, string aFormat) : base(FlexCelError.RecoveryInvalidFormat, aMessage)
	{
		FLocation = aLocation;
		FFormat = aFormat;
	}

	/// <summary>
	/// Where the format was found.
	/// </summary>
	public string Location => FLocation;

	/// <summary>
	/// Text of the format.
	/// </summary>
	public string Format => FFormat;
}
