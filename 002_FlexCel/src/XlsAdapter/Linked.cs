#nullable disable
using System;
using FlexCel.Core;
using System.Runtime.CompilerServices;

namespace FlexCel.XlsAdapter
{
	internal partial class MethodPattern
	{

		internal int ImageSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Every read of ImageSize throws NotSupportedException, so callers cannot get a
				// size from this element and must not rely on this getter returning.
				throw new NotSupportedException("Linked away");
			}
		}
	}//class


	/// <summary>
	/// Raised when we receive an unexpected Token.
	/// </summary>
	public class ETokenException : FlexCelXlsAdapterException
	{
		/// <summary>
		/// The internal number that represents an unexpected token.
		/// </summary>
		public int Token
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Reading Token always throws NotSupportedException, so a handler that reads it
				// while catching this exception will raise a second exception instead.
				throw new NotSupportedException("Linked away");
			}
		}



	}//Class



}//Namespace
