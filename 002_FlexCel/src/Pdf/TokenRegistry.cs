/*
 * Holds in a MemoryStream the bytes CallEmitter receives after the reserved signature block;
 * OptionKeyword is the count held so far, and Dispose closes the stream.
 */
#region Using directives

using System;
using System.IO;
using FlexCel.Core;

#endregion

namespace FlexCel.Pdf
{
	internal class TokenRegistry: IDisposable 
	{
		private readonly System.IO.MemoryStream Data;

		internal TokenRegistry()
		{
			Data = new System.IO.MemoryStream();
		}

		internal System.IO.MemoryStream FilterStart
		{
			get
			{
				return Data;
			}
		}

		internal long OptionKeyword
		{
			get
			{
				return Data.Length;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Data.Close();
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
