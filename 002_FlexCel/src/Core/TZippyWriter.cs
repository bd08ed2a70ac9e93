using System;
using System.IO;
using System.IO.Compression;

namespace FlexCel.Core
{
	/// <summary>
	/// Writes a zip package one file after the other: each file is written through the stream that
	/// <see cref="Add"/> returns, until the next file is added or the writer is disposed.
	/// </summary>
	internal class TZippyWriter : IDisposable
	{
		#region Variables
		private ZipArchive FArchive;
		private Stream FCurrentEntry;
		#endregion

		#region Write
		/// <summary>
		/// Starts a zip package on a stream.
		/// </summary>
		/// <param name="dest">Stream where the zip file is written.</param>
		/// <param name="shouldCloseDest">If true, the stream is closed when this writer is disposed.</param>
		public void CreateZip(Stream dest, bool shouldCloseDest)
		{
			Close();
			FArchive = new ZipArchive(dest, ZipArchiveMode.Create, !shouldCloseDest);
		}

		/// <summary>
		/// Adds a file to the package and returns the stream where its content is written. The file before
		/// it is closed.
		/// </summary>
		public Stream Add(string fileName)
		{
			if (FArchive == null) throw new InvalidOperationException("CreateZip must be called before adding files.");
			CloseCurrentEntry();
			string Name = fileName.StartsWith("/", StringComparison.Ordinal) ? fileName.Substring(1) : fileName;
			ZipArchiveEntry entry = FArchive.CreateEntry(Name, System.IO.Compression.CompressionLevel.Optimal);
			// A fixed date (the zip format's first, as spreadsheet programs write it), not the time of writing: the same
			// content gives the same bytes, as SaveForHashing needs of the theme package an xls file embeds.
			entry.LastWriteTime = new DateTime(1980, 1, 1);
			FCurrentEntry = entry.Open();
			return FCurrentEntry;
		}

		private void CloseCurrentEntry()
		{
			if (FCurrentEntry != null) FCurrentEntry.Dispose();
			FCurrentEntry = null;
		}

		private void Close()
		{
			CloseCurrentEntry();
			if (FArchive != null) FArchive.Dispose();
			FArchive = null;
		}
		#endregion

		#region IDisposable
		/// <summary>
		/// Closes the last file and writes the directory of the package.
		/// </summary>
		public void Dispose()
		{
			Close();
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
