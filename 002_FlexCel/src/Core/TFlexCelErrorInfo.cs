using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// A non fatal error that FlexCel reports to the trace listeners instead of throwing.
/// </summary>
public class TFlexCelErrorInfo
{
	private readonly FlexCelError FError;
	private readonly string FMessage;

	/// <summary>
	/// Creates the information of an error.
	/// </summary>
	/// <param name="aError">Kind of the error.</param>
	/// <param name="aMessage">Text that explains it.</param>
	public TFlexCelErrorInfo(FlexCelError aError, string aMessage)
	{
		FError = aError;
		FMessage = aMessage;
	}

	/// <summary>
	/// Kind of the error.
	/// </summary>
	public FlexCelError Error => FError;

	/// <summary>
	/// Text that explains the error.
	/// </summary>
	public string Message => FMessage;

	/// <summary>
	/// Returns the kind of the error and its text.
	/// </summary>
	public override string ToString()
	{
		return FError.ToString() + ": " + FMessage;
	}
}
