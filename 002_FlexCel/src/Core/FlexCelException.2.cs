using System;
using System.Runtime.Serialization;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Base of the exceptions that FlexCel throws for its own errors.
/// </summary>
[Serializable]
public class FlexCelException : Exception
{
	/// <summary>
	/// Creates an exception with no message.
	/// </summary>
	public FlexCelException()
	{
	}

	/// <summary>
	/// Creates an exception with a message.
	/// </summary>
	public FlexCelException(string message) : base(message)
	{
	}

	/// <summary>
	/// Creates an exception with a message and the exception that caused it.
	/// </summary>
	public FlexCelException(string message, Exception inner) : base(message, inner)
	{
	}

	/// <summary>
	/// Creates the exception from serialized data.
	/// </summary>
	protected FlexCelException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
