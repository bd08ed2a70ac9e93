/*
 * Two small holders used in rendering: FileParameter pairs a CircularBuffer with an image format,
 * and NotFound carries a TUIImage that it may dispose.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	sealed class FileParameter
	{
		[Borrower]
		internal CircularBuffer ErrorUri;
		internal THtmlImageFormat AfterTaskAdded;

		internal FileParameter(CircularBuffer optionIndex, THtmlImageFormat blockStack)
		{
			ErrorUri = optionIndex;
			AfterTaskAdded = blockStack;
		}
	}

	/// <summary>
	/// Holds a bitmap and disposes it appropiately.
	/// </summary>
	sealed class NotFound: IDisposable
	{
		readonly bool TcpEndPoint;

		internal TUIImage CorFunction;

		internal NotFound(TUIImage Polling, bool TcpTransport)
		{
			CorFunction = Polling;
			TcpEndPoint = TcpTransport;
		}

		public void Dispose()
		{
			// Disposes the image only when the constructor flag was true; the reference is cleared
			// in both cases.
			if (TcpEndPoint && CorFunction != null) CorFunction.Dispose();
			CorFunction = null;
			GC.SuppressFinalize(this);
		}
	}

}
