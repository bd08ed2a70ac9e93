using System;
using System.Runtime.Serialization;
using FlexCel.Core;


#nullable disable
namespace FlexCel.Pdf;

/// <summary>
/// Exception thrown by the PDF engine. <see cref="ErrorCode"/> tells which error it is.
/// </summary>
[Serializable]
public class FlexCelPdfException : FlexCelException
{
	private readonly PdfErr FErrorCode;

	/// <summary>
	/// Creates an exception with a message and its error code.
	/// </summary>
	public FlexCelPdfException(string message, PdfErr aErrorCode) : base(message)
	{
		FErrorCode = aErrorCode;
	}

	/// <summary>
	/// Creates the exception from serialized data.
	/// </summary>
	protected FlexCelPdfException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		FErrorCode = (PdfErr)info.GetInt32("ErrorCode");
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
	public PdfErr ErrorCode => FErrorCode;
}
