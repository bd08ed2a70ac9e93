using System;
using System.Runtime.Serialization;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Exception thrown by the core engine. <see cref="ErrorCode"/> tells which error it is.
/// </summary>
[Serializable]
public class FlexCelCoreException : FlexCelException
{
	private readonly FlxErr FErrorCode;

	/// <summary>
	/// Creates an exception with a message and its error code.
	/// </summary>
	public FlexCelCoreException(string message, FlxErr aErrorCode) : base(message)
	{
		FErrorCode = aErrorCode;
	}

	/// <summary>
	/// Creates an exception with a message, its error code and the exception that caused it.
	/// </summary>
	public FlexCelCoreException(string message, FlxErr aErrorCode, Exception inner) : base(message, inner)
	{
		FErrorCode = aErrorCode;
	}

	/// <summary>
	/// Creates the exception from serialized data.
	/// </summary>
	protected FlexCelCoreException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		FErrorCode = (FlxErr)info.GetInt32("ErrorCode");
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
	public FlxErr ErrorCode => FErrorCode;
}
