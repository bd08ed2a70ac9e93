/*
 * Stores a byte buffer as 64 KB chunks and reads it either fully in memory or through a sliding 64
 * KB window over a seekable stream. BindingProxy holds the chunks and moves bytes between them and
 * streams, arrays or another proxy. It routes every multi-chunk operation through one walker that
 * splits a range at chunk borders. PropertyRule wraps a proxy. In streaming mode it reloads the
 * first chunk from SourceStream whenever a request falls outside the current window, so
 * UpdateSizes must set the stream before any read.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;

#pragma warning disable 1591 

namespace FlexCel.Pdf
{
	#region BindingProxy
	internal struct BindingProxy
	{
		public const int RequireMaster = 65536;

		readonly int TotalLength;
		readonly byte[][] Chunks;

		public BindingProxy(int length)
		{
			TotalLength = length;
			Chunks = new byte[ChunkCount(length)][];
			for (int a = 0; a < Chunks.Length - 1; a++)
			{
				Chunks[a] = new byte[RequireMaster];
			}
			// The last chunk takes the remainder. A length of 65537 gives two chunks, the second
			// of size 1. A length of 0 gives one empty chunk.
			Chunks[Chunks.Length - 1] = new byte[(length - 1) % RequireMaster + 1];
		}

		public BindingProxy(byte[] source): this(source.Length)
		{
			for (int a = 0; a < Chunks.Length - 1; a++)
			{
				Array.Copy(source, RequireMaster * a, Chunks[a], 0, RequireMaster);
			}
			Array.Copy(source, RequireMaster * (Chunks.Length - 1), Chunks[Chunks.Length - 1], 0, Chunks[Chunks.Length - 1].Length); 
		}

		static int ChunkCount(int length)
		{
			return (length - 1) / RequireMaster + 1;
		}

		public long TypeRequested
		{
			get {return TotalLength;}
		}

		/// <summary>
		/// Splits a flat index into chunk and offset. Index 65540 reads chunk 1, offset 4.
		/// </summary>
		public byte this[long index]
		{
			get {return Chunks[index / RequireMaster][index % RequireMaster]; }
		}

		/// <summary>
		/// Only the first chunk is filled, and only by a single Read call. PropertyRule uses this
		/// as its stream window.
		/// </summary>
		internal void WrapXml(Stream stream, int count)
		{
			stream.Read(Chunks[0], 0, count); 
		}

		internal bool CopyValues(byte[] pattern)
		{
			return EnumerableEx.Unnamed(pattern, Chunks[0], 0);
		}


		/// <summary>
		/// Decodes byteCount bytes as big-endian UTF-16. When the range fits inside one chunk it
		/// decodes in place. Otherwise it first gathers the bytes into a temporary array.
		/// </summary>
		public string OnRenamed(int position, int byteCount)
		{
			int chunkIndex = position / RequireMaster;
			int chunkOffset = position % RequireMaster;
			if (chunkOffset + byteCount <= Chunks[chunkIndex].Length) return Encoding.BigEndianUnicode.GetString(Chunks[chunkIndex], chunkOffset, byteCount);

			
			//slow path!!
			byte[] buffer = new byte[byteCount];
			CopyToArray(buffer, position, 0, byteCount);
			return Encoding.BigEndianUnicode.GetString(buffer, 0, buffer.Length);
		}

		private void CopyToArray(byte[] target, int sourcePosition, int targetPosition, int count)
		{
			ForEachChunk(sourcePosition, count, (chunk, offset, done, len) => Array.Copy(chunk, offset, target, targetPosition + done, len));
		}


		/// <summary>
		/// Copies from target into this proxy: count bytes of target starting at targetPosition
		/// fill this proxy from its start.
		/// </summary>
		internal void FakeUsers(BindingProxy target, int targetPosition, int count)
		{
			ForEachChunk(0, count, (chunk, offset, done, len) => target.CopyToArray(chunk, targetPosition + done, offset, len));
		}

		/// <summary>
		/// Loops on Read until each chunk slice is full. If the stream ends early, the rest of the
		/// range keeps its old bytes.
		/// </summary>
		internal void LogTest(Stream source, int position, int count)
		{
			ForEachChunk(position, count, (chunk, offset, done, len) =>
			{
				int read = 0;
				while (read < len)
				{
					int n = source.Read(chunk, offset + read, len - read);
					if (n <= 0) break;
					read += n;
				}
			});
		}


		internal void FindFile(Stream destination, int position, int count)
		{
			ForEachChunk(position, count, (chunk, offset, done, len) => destination.Write(chunk, offset, len));
		}

		/// <summary>
		/// Calls action once per chunk slice, passing the chunk, the offset inside it, the bytes
		/// already handled and the slice length. For position 65530 and count 10, the slices are
		/// (chunk 0, 65530, 0, 6) and (chunk 1, 0, 6, 4).
		/// </summary>
		private void ForEachChunk(int position, int count, Action<byte[], int, int, int> action)
		{
			int remaining = count;
			int chunkIndex = position / RequireMaster;
			int chunkOffset = position % RequireMaster;
			int done = 0;
			while (remaining > 0)
			{
				int len = Math.Min(remaining, Chunks[chunkIndex].Length - chunkOffset);
				action(Chunks[chunkIndex], chunkOffset, done, len);
				done += len;
				chunkOffset = 0;
				chunkIndex++;
				remaining -= len;
			}
		}

		internal void WindowClosing(Action<byte[]> action)
		{
			for (int a = 0; a < Chunks.Length; a++)
			{
				action(Chunks[a]);
			}
		}
	}
	#endregion

	#region PropertyRule
	/// <summary>
	/// In fully loaded mode, BufferStart stays 0, so positions index the proxy directly. In
	/// streaming mode, positions are absolute stream offsets, and BufferStart is subtracted before
	/// indexing the window.
	/// </summary>
	internal class PropertyRule
	{
		const int BufferSize = BindingProxy.RequireMaster;
		BindingProxy Data;
		readonly bool FullyLoaded;
		Int64 BufferStart;

		Int64 TotalLength;
		int BufferLength;
		Stream SourceStream;

		public PropertyRule(BindingProxy data)
		{
			Data = data;
			TotalLength = data.TypeRequested;
			FullyLoaded = true;
			BufferStart = 0;
		}

		public PropertyRule()
		{
			Data = new BindingProxy(BufferSize);
			FullyLoaded = false;
			// A start of 1 with length 0 marks the window as empty, so the first EnsureLoaded call
			// always reloads, including for position 0.
			BufferStart = 1;
			BufferLength = 0;
		}

		public void UpdateSizes(Stream stream)
		{
			SourceStream = stream;
			TotalLength = SourceStream.Length;
			BufferStart = 1;
			BufferLength = 0;
		}

		public int TypeSystem
		{
			get {return (int)TotalLength; }
		}

		public BindingProxy RewriteHtml
		{
			get
			{
				if (!FullyLoaded) FlxMessages.ThrowException(FlxErr.ErrInternal); 
				return Data;
			}
		}

		void EnsureLoaded(Int64 position, int count)
		{
			// The window is kept only when more than count bytes remain after position. A request
			// that ends exactly at the window end also reloads.
			if (BufferStart <= position && BufferLength-(position - BufferStart) > count) return;

			SourceStream.Seek(position, SeekOrigin.Begin);
			BufferLength = (int)Math.Min(BufferSize, TotalLength - position);
			Data.WrapXml(SourceStream, BufferLength);
			BufferStart = position;
			// This throws when the request is larger than 64 KB or runs past the end of the
			// stream.
			if (count > BufferLength) FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		public byte this[long position]
		{
			get 
			{
				if (!FullyLoaded) EnsureLoaded(position, 1);
				return Data[position - BufferStart]; 
			}
		}

		internal bool BuildSpec(byte[] pattern)
		{
			if (!FullyLoaded) EnsureLoaded(0, pattern.Length);
			// In streaming mode, TypeRequested is the chunk size rather than the stream length.
			return Data.TypeRequested > pattern.Length && Data.CopyValues(pattern);
		}
		
		internal string TypeForward2(long position, int byteCount)
		{
			if (!FullyLoaded) EnsureLoaded(position, byteCount);
			return Data.OnRenamed((int)(position - BufferStart), byteCount);
		}

		internal void LoadFromXml(Stream destination, int position, int count)
		{
			ForEachBlock(position, count, (blockPosition, blockLength) => Data.FindFile(destination, blockPosition, blockLength));
		}

		private void ForEachBlock(int position, int count, Action<int, int> action)
		{
			int remaining = count;
			int current = position;
			while (remaining > 0)
			{
				// A fully loaded proxy is handled as one block. A stream is handled in pieces of
				// at most 64 KB, each loaded before action receives its window-relative offset.
				int blockLength = FullyLoaded ? remaining : Math.Min(remaining, BufferSize);
				if (!FullyLoaded) EnsureLoaded(current, blockLength);
				action((int)(current - BufferStart), blockLength);
				remaining -= blockLength;
				current += blockLength;
			}
		}

		/// <summary>
		/// Fills all of target with bytes from this source starting at position. Each block goes
		/// through a temporary MemoryStream, and done tracks where it lands in target.
		/// </summary>
		internal void WriteNull(BindingProxy target, int position)
		{
			int done = 0;
			ForEachBlock(position, (int)target.TypeRequested, (blockPosition, blockLength) =>
			{
				MemoryStream blockStream = new MemoryStream(blockLength);
				Data.FindFile(blockStream, blockPosition, blockLength);
				blockStream.Position = 0;
				target.LogTest(blockStream, done, blockLength);
				done += blockLength;
			});
		}
	}
	#endregion
}
