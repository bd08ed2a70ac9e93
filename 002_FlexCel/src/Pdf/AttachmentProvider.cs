using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf;

	/// <summary> 
	/// Delegate for attachment data providers.
	/// </summary> 
	/// <remarks>Use this delegate to specify a method to call when FlexCel writes the embedded files for your document. 
	/// You have the option of writing the data directly to the provided <see cref="TPdfAttachmentWriter"/> object or returning a stream 
	/// (which may be more efficient depending on your application).</remarks>
	/// <param name="writer">Object that will write data to the file if you don't return any value from this event.</param>
	/// <returns>Return null if you writed data directly to <paramref name="writer"/>. 
	/// If you return a <see cref="System.IO.Stream"/> object, FlexCel will continue reading and writting bytes to the output <b>EXCEPT</b> when <paramref name="writer.BytesWritten"/> is greater than 0.
	/// In other words, if you write any bytes directly to <paramref name="writer"/>, then you won't be able to return a stream to that file.</returns>
	public delegate Stream TPdfAttachmentDataProviderDelegate(TPdfAttachmentWriter writer);

	/// <summary>
	/// Provides a value for data of a stream that will be written in the pdf file. 
	/// </summary>
	public class TPdfAttachmentWriter 
	{
        /// <summary>
        /// Creates an instance of a TPdfAttachmentWriter
        /// </summary>
        internal TPdfAttachmentWriter(string fileName, PdfStream pWriter)
        {
            this.MethodOpened = fileName;
            this.Chunk3 = pWriter;
        }

        /// <summary>
        /// Writes data to the PDF file.
        /// </summary>
        /// <param name="data">Data to be written to the output file.</param>
        /// <remarks>You may call this method as many times as you need to write all the data in the file.</remarks>
        public void Write(byte[] data)
        {
            this.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Writes data to the PDF file.
        /// </summary>
        /// <param name="data">Data to be written to the output file.</param>
        /// <param name="offset">Position in the input data where we will start copying.</param>
        /// <param name="count">Number of bytes to be written.</param>
        /// <remarks>You may call this method as many times as you need to write all the data in the file.</remarks>
        public void Write(byte[] data, int offset, int count)
        {
            Chunk3.Write(data, offset, count);
            // The count grows with every write; once it is above zero, a stream returned by the
            // provider is ignored.
            this.InComment += count;
        }

        /// <summary>
        /// Writes all data in a <see cref="Stream"/> to the PDF file.
        /// </summary>
        /// <param name="data">Data to be written to the output file.</param>
        /// <remarks>This method will copy all bytes from the input <see cref="Stream"/>
        /// to the output Pdf file.</remarks>
        public void Write(Stream data)
        {
            // The buffer is reused for every read; reading stops only when Read returns 0, so
            // short reads are handled.
            byte[] buff = new byte[4192];
            while (true)
            {
                int bytesRead = data.Read(buff, 0, buff.Length);
                if (bytesRead == 0)
                    break;
                Write(buff, 0, bytesRead);
            }
        }

        /// <summary>
        /// Gets the number of bytes written.
        /// </summary>
        /// <remarks>
        /// If this number is greater than 0, then the values returned in the for each document event will be ignored.
        /// </remarks>
        public long BytesWritten
        {
            get { return this.InComment; }
        }

        /// <summary>
        /// Gets the name of the file written.
        /// </summary>
        public string FileName { get { return this.MethodOpened; } }
        private readonly string MethodOpened;
        [Borrower]
        private readonly PdfStream Chunk3;
        private long InComment;
    }

	internal class TAttachments
	{
		internal TAttachmentName[] GetNames()
		{
			TAttachmentName[] EnvRow = new TAttachmentName[Count];
			int i = 0;
			foreach (string x in this.Entries.Keys)
			{
				// Names are stored as UTF-16 big-endian with a byte order mark, the form PDF needs
				// for text strings outside PDFDocEncoding.
				EnvRow[i++] = new TAttachmentName(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + x), x);
			}

			// Entries are sorted so the names come out in a fixed order, as a PDF name tree needs
			// its keys sorted.
			Array.Sort(EnvRow, (a, b) => string.CompareOrdinal(a.Name, b.Name));
			return EnvRow;
		}

		public int Count
		{
			get
			{
				return Entries.Count;
			}
		}

		public TAttachmentInfo this[string EndAdditionalProcess]
		{
			get
			{
				return this.Entries[EndAdditionalProcess];
			}
		}

		internal void Add(string ext, string toolTip, string mimeType, DateTime creationDate, TPdfAttachmentKind Kind, TPdfAttachmentDataProviderDelegate provider)
		{
			// Only the file name part is kept as the key, so two paths with the same file name
			// overwrite one another and the later call wins.
			Entries[Path.GetFileName(ext)] = new TAttachmentInfo(toolTip, mimeType, creationDate, Kind, provider);
		}

		internal void Clear()
		{
			this.Entries.Clear();
		}

		private readonly Dictionary<string, TAttachmentInfo> Entries = new Dictionary<string, TAttachmentInfo>();
	}

	/// <summary>
	/// Settings of one embedded file: tooltip, MIME type, creation date, kind and the provider that
	/// supplies its data.
	/// </summary>
	internal struct TAttachmentInfo
	{
        public readonly TPdfAttachmentDataProviderDelegate Provider;
		
		public readonly string Description;
		
		public readonly DateTime CreationDate;
		
		public readonly string MimeType;
		
		public readonly TPdfAttachmentKind Kind;

		public TAttachmentInfo(string ToolTip, string MimeType, DateTime CreationDate, TPdfAttachmentKind Kind, TPdfAttachmentDataProviderDelegate Provider)
		{
			this.Provider = Provider;
			this.Description = ToolTip;
			this.MimeType = MimeType;
			this.CreationDate = CreationDate;
			this.Kind = Kind;
		}
	}
