/*
 * Owns an in-memory buffer for output held back during signing; Contrast is its current length,
 * and Dispose closes it.
 */
using System;
using System.IO;

namespace FlexCel.Pdf
{
	internal class EmbedLevel:IDisposable
	{
		private MemoryStream BaseCommit;
		internal EmbedLevel()
		{
			BaseCommit = new MemoryStream();
		}

		internal MemoryStream LocationImage
		{
			get {return BaseCommit;}
		}

		internal long Contrast
		{
			get {return BaseCommit.Length;}
		}

		public void Dispose()
		{
			BaseCommit.Close();
			GC.SuppressFinalize(this);
		}
	}
}
