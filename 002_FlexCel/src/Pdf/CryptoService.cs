/*
 * Owns a MemoryStream created in the constructor, exposes it and the number of bytes written to
 * it, and closes it on Dispose, so the stream is only usable until Dispose is called.
 */
using System;
using System.Security.Cryptography;
using FlexCel.Core;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Security.Cryptography.X509Certificates;

using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591 
namespace FlexCel.Pdf
{
	#region CryptoStreamStruct
	internal class CryptoService: IDisposable
	{
		private MemoryStream NicknameRow;

		internal CryptoService()
		{
			NicknameRow = new MemoryStream();
		}

		internal MemoryStream FilePattern { get { return NicknameRow; } }
		internal long IsSpecialName { get { return NicknameRow.Length; } }

		#region IDisposable Members

		public void Dispose()
		{
			NicknameRow.Close();
			GC.SuppressFinalize(this);
		}

		#endregion
	}
	#endregion
}
#pragma warning restore 1591 
