/*
 * Holds one entry's metadata. Name, 64-bit size, compression mode and timestamp are fixed at
 * construction, while the UInt32 crc, the compressed size and the offset stay writable through
 * setters.
 */
using System;

namespace FlexCel.Core
{
	internal class TextEditor
	{
		private readonly string name;
		private readonly TCompressionMode compressionMode;
		private readonly Int64 size;
		private readonly DateTime dateTime;
		private UInt32 crc;
		private long compressedSize;
		private long offset;

		public TextEditor(string aName, long aSize, TCompressionMode aCompressionMode, DateTime aDateTime, UInt32 aCrc, Int64 aCompressedSize, long aOffset)
		{
			name = aName;
			size = aSize;
			compressionMode = aCompressionMode;
			dateTime = aDateTime;
			crc = aCrc;
			compressedSize = aCompressedSize;
			offset = aOffset;
		}

		#region Properties
		/// <summary>
		/// Property names differ from their fields: InputCount returns name, ToolTip returns size,
		/// IsLastPage returns compressionMode and ImportsClauses returns dateTime.
		/// </summary>
		public string InputCount
		{
			get
			{
				return name;
			}
		}

		public Int64 ToolTip
		{
			get
			{
				return size;
			}
		}

		public TCompressionMode IsLastPage
		{
			get
			{
				return compressionMode;
			}
		}

		public DateTime ImportsClauses
		{
			get
			{
				return dateTime;
			}
		}

		/// <summary>
		/// Charset, ResizePalette and IntValues read and write crc, compressedSize and offset, in
		/// that order.
		/// </summary>
		public UInt32 Charset
		{
			get
			{
				return crc;
			}
			set
			{
				crc = value;
			}
		}

		public long ResizePalette
		{
			get
			{
				return compressedSize;
			}
			set
			{
				compressedSize = value;
			}
		}

		public long IntValues
		{
			get
			{
				return offset;
			}
			set
			{
				offset = value;
			}
		}
		#endregion
	}
}
