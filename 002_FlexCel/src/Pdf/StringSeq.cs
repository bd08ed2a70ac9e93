/*
 * Owns a MemoryStream that ResultHelper buffers writes into. IsStruct reports its length, and
 * Dispose closes it, so ShowLogo must not be used after disposal.
 */
using System;
using System.IO;

namespace FlexCel.Pdf
	{
	internal class StringSeq: IDisposable
		{
		private readonly MemoryStream MaxBufferPages;

		internal StringSeq()
		{
			MaxBufferPages = new MemoryStream();
		}

		internal MemoryStream ShowLogo
		{
			get
			{
				return MaxBufferPages;
			}
		}

		internal long IsStruct
		{
			get
			{
				return MaxBufferPages.Length;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			MaxBufferPages.Close();
			GC.SuppressFinalize(this);
		}

		#endregion
		}
	}
