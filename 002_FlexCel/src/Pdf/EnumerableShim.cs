/*
 * Finds a font file and loads its bytes. The lookup is serialized by a lock, a missing font raises
 * ErrFontNotFound, and the file is read whole into chunks.
 */
using System.IO;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal static class EnumerableShim
	{
		static readonly GraphVizNode WasIdle = new GraphVizNode();
		/// <summary>
		/// Guards WasIdle, which all callers share, so only one lookup runs at a time.
		/// </summary>
		static readonly Lock DateFormats = new Lock();
		public static TChunkByteArray GetDouble(FlexCel.Core.TUIFont IsEmbeded, string ProcessId, TPdfFontFolderNotFoundAction OrderVersion)
		{
			string fontFile;
			lock (DateFormats)
			{
				fontFile = WasIdle.ExecuteReader(ProcessId, IsEmbeded.Name, IsEmbeded.Style, OrderVersion);
			}
			// A null result means no matching font was found, and the error names that font.
			if (fontFile == null) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, IsEmbeded.Name);
			return BadCodec(fontFile);
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public static TChunkByteArray BadCodec([Keep] string Path)
		{
			// FileShare.ReadWrite lets the file be read while other processes still hold it open
			// for writing.
			using (FileStream Local_fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				TChunkByteArray data = new TChunkByteArray((int)Local_fs.Length);

				// Walk passes each chunk in turn, and every chunk is filled to its full length
				// from the stream.
				data.Walk(delegate(byte[] MediaType)
				{
                    Sh.Read(Local_fs, MediaType, 0, MediaType.Length);
				});
				return data;
			}

		}
	}
}
