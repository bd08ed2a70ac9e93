/*
 * Owns a growable in-memory byte buffer and exposes both the stream and its length in bytes.
 * Dispose closes the stream, so neither may be used afterwards.
 */
using System.IO;
using System;

namespace FlexCel.Pdf
{
	internal class MongoSymbol: IDisposable
	{
		private System.IO.MemoryStream ms;

		internal MongoSymbol()
		{
			ms = new MemoryStream();
		}

		internal MemoryStream Nonces { get { return ms;} }

		#region IDisposable Members

		public void Dispose()
		{
			ms.Close();
			GC.SuppressFinalize(this);
		}

		#endregion

		internal long ArgumentCount
		{
			get
			{
				return ms.Length;
			}
		}
	}
}
