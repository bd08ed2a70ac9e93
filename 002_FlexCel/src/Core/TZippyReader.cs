using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace FlexCel.Core
{
	/// <summary>
	/// Reads the files inside a zip package (xlsx, xlsm, themes, embedded packages).
	/// Names are compared ignoring case, as package part names are.
	/// </summary>
	internal class TZippyReader : IDisposable
	{
		#region Variables
		private readonly bool FUseMultiThread;
		private readonly object FLock = new object();
		private ZipArchive FArchive;
		private Dictionary<string, ZipArchiveEntry> FEntries;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a reader. Call <see cref="Open"/> before reading files.
		/// </summary>
		/// <param name="useMultiThread">If true, files can be read from several threads at once.</param>
		public TZippyReader(bool useMultiThread)
		{
			FUseMultiThread = useMultiThread;
		}
		#endregion

		#region Open
		/// <summary>
		/// Opens a zip package from a stream.
		/// </summary>
		/// <param name="source">Stream with the zip file.</param>
		/// <param name="shouldCloseSource">If true, the stream is closed when this reader is disposed.</param>
		public void Open(Stream source, bool shouldCloseSource)
		{
			CloseArchive();
			FArchive = new ZipArchive(source, ZipArchiveMode.Read, !shouldCloseSource);
			FEntries = new Dictionary<string, ZipArchiveEntry>(StringComparer.OrdinalIgnoreCase);
			foreach (ZipArchiveEntry Entry in FArchive.Entries)
			{
				FEntries[Entry.FullName] = Entry;
			}
		}

		private static string EntryName(string fileName)
		{
			return fileName.StartsWith("/", StringComparison.Ordinal) ? fileName.Substring(1) : fileName;
		}
		#endregion

		#region Read
		/// <summary>
		/// True if the package has a file of that name.
		/// </summary>
		public bool FileExists(string fileName)
		{
			return FEntries != null && FEntries.ContainsKey(EntryName(fileName));
		}

		/// <summary>
		/// The uncompressed content of a file of the package, in a stream of its own that can seek and that
		/// the caller disposes.
		/// </summary>
		public Stream GetFile(string fileName)
		{
			ZipArchiveEntry Entry;
			if (FEntries == null || !FEntries.TryGetValue(EntryName(fileName), out Entry)) throw new FileNotFoundException("The package has no file \"" + fileName + "\".", fileName);

			if (FUseMultiThread)
			{
				lock (FLock) return ReadEntry(Entry);
			}
			return ReadEntry(Entry);
		}

		private static Stream ReadEntry(ZipArchiveEntry entry)
		{
			MemoryStream Result = new MemoryStream(entry.Length > 0 && entry.Length < int.MaxValue ? (int)entry.Length : 0);
			using (Stream Data = entry.Open())
			{
				Data.CopyTo(Result);
			}
			Result.Position = 0;
			return Result;
		}
		#endregion

		#region IDisposable
		private void CloseArchive()
		{
			if (FArchive != null) FArchive.Dispose();
			FArchive = null;
			FEntries = null;
		}

		/// <summary>
		/// Closes the package, and its stream when it was opened with shouldCloseSource.
		/// </summary>
		public void Dispose()
		{
			CloseArchive();
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
