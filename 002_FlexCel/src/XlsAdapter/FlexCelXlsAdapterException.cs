using System;
using System.Runtime.Serialization;
using FlexCel.Core;


#nullable disable
namespace FlexCel.XlsAdapter;

/// <summary>
/// Exception thrown by the file adapter. <see cref="ErrorCode"/> tells which error it is.
/// </summary>
[Serializable]
public class FlexCelXlsAdapterException : FlexCelException
{
	private readonly XlsErr FErrorCode;

	/// <summary>
	/// Creates an exception with no message.
	/// </summary>
	public FlexCelXlsAdapterException()
	{
	}

	/// <summary>
	/// Creates an exception with a message and its error code.
	/// </summary>
	public FlexCelXlsAdapterException(string message, XlsErr aErrorCode) : base(message)
	{
		FErrorCode = aErrorCode;
	}

	/// <summary>
	/// Creates the exception from serialized data.
	/// </summary>
	protected FlexCelXlsAdapterException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		FErrorCode = (XlsErr)info.GetInt32("ErrorCode");
	}

	/// <summary>
	/// Stores the error code with the serialized data.
	/// </summary>
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue("ErrorCode", (int)FErrorCode);
	}

	/// <summary>
	/// The error that caused the exception.
	/// </summary>
	public XlsErr ErrorCode => FErrorCode;
}
