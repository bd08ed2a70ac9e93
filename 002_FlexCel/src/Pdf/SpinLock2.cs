/*
 * Writes PDF bytes to the output, optionally through a compressor, a page buffer and a signing
 * stream. When a signature is given, the stream is wrapped in a CopyState with a signer from the
 * factory, and the signing members work through that wrapper. Pending bytes flagged by ColorInHigh
 * are written just before the next data. While a page buffer is active, writes go into it, and
 * SelectTrigger later hands the buffer with this writer to its GetConverter.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region SpinLock2
	internal class SpinLock2: IDisposable
	{
		private Stream w;

		/// <summary>
		/// Set only when signing; the signing members need it.
		/// </summary>
		private CopyState ws;
		
		private bool compress;
		private Plugin compressor;

		internal bool ColorInHigh;
		/// <summary>
		/// Bytes built from the end-text token, written once before the next data while ColorInHigh
		/// is set.
		/// </summary>
		private byte[] firstShow;

		private TPdfSignature sig;
		private TPdfSigner signer;
		private TPdfType pdfType;

		private NodeList pages;
		private bool flushingPages;
		private bool Compiled;
		private TPdfVersion pdfVersion;

		#region Constructors
		internal SpinLock2(Stream stream, TPdfSignature signature, TPdfType type, bool compiled, TPdfVersion version)
		{
			pdfType = type;
			pdfVersion = version;
            firstShow = SimpleProperty.Dispatcher.GetBytes(IsExpression.EmitArrayNew(TPdfToken.CommandEndText) + IsExpression.Reserved);
			
			sig = signature;
			if (sig != null)
			{
				if (sig.SignerFactory!= null) signer = sig.SignerFactory.CreateSigner();
				else PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
			}

			// With a signer, all output passes through CopyState so that it is hashed.
			if (signer ==  null) w = stream;
			else w = new CopyState(stream, signer);

			ws = w as CopyState;
			Compiled = compiled;
		}
		#endregion

        #region Properties
        public bool EmitEnabled
        {
            get { return sig != null; }
        }

		public bool InpcProperty
		{
            get { return compress; }
			set
			{
                // Only a change of state acts: turning compression on restarts the reused
                // compressor, and turning it off finishes the compressor's output into the stream.
                if (value && !compress)
				{
					if (compressor == null) compressor = new Plugin();
					compressor.FromHex();
				}
                else if (!value && compress)
				{
					if (compressor != null)
					{
						compressor.HeaderMotion(w);
					}
				}

                compress = value;
			}
		}
		#endregion

		#region Utils
		public static byte[] GetIndexerTest(byte[] data)
		{
			using (Plugin objs = new Plugin())
			{
				using (MemoryStream ms = new MemoryStream())
				{
					objs.TestBitwiseNot(data, 0, ms);
					return ms.ToArray();
				}
			}
		}
        #endregion

        #region Write

        public void TestRelative()
		{
			if (compress)
			{
				if (ColorInHigh)
				{
                    compressor.AddToLog(firstShow, 0, w);
					ColorInHigh = false;
				}		
			}
			else 
			{
                if (ColorInHigh){w.Write(firstShow, 0, firstShow.Length); ColorInHigh = false;}
			}
		}

		public void GetRecipient(byte[] data)
		{
			EvaluateRules(data, 0, data.Length);
		}

		public void EvaluateRules(byte[] buffer, int offset, int count)
		{
			// Buffered page data bypasses the pending bytes and the compression at this point.
			if (InputLength)
			{
				pages.ConnectAsync(buffer, offset, count);
				return;
			}

			if (compress)
			{
				if (ColorInHigh)
				{
					compressor.AddToLog(firstShow, 0, w);
					ColorInHigh = false;
				}
				compressor.HandleLineEnd(buffer, offset, count, w);
			}
			else 
			{
				if (ColorInHigh){w.Write(firstShow, 0, firstShow.Length); ColorInHigh = false;}
				w.Write(buffer, offset, count);
			}        
		}

		public Stream SetIsRequired()
		{
			TestRelative();
			return w;
		}

		public long Notnull
		{
			get {return w.Length;}
		}

        /// <summary>
        /// When signing after InitHash, this includes the reserved signature area, so the offsets
        /// recorded from it are final.
        /// </summary>
        public long RegistrantName
		{
			get {return w.Position;}
		}
			
		#endregion

		#region Signing
		public long PrefixString
		{
			get{return ws.SampleSize;}
		}
		
		public void InitHash(int SigLength)
		{
			ws.DwordDiv(SigLength);
		}

		public void DependsOnMsSql(byte[] Contents, int PositionInFileBytes)
		{
			ws.MakeSnippet(Contents, PositionInFileBytes);
		}
		#endregion

		#region FlexCel Extensions
        internal int AddWidgetItem()
        {
            return signer.EstimateLength();
        }

        internal bool InputLength
        {
            get { return pages != null && !flushingPages; }
        }

        internal void GetValueAsLong(BlackBranchVal Xref)
        {
            // A default version disables page buffering.
            if (pdfVersion == default(TPdfVersion)) return;
            SelectTrigger(Xref);
            pages = new NodeList(Compiled);
        }

        internal void SelectTrigger(BlackBranchVal Xref)
        {
            if (pages != null)
            {
                // Makes InputLength false, so writes made while flushing reach the output instead
                // of going back into the buffer being flushed.
                flushingPages = true;
                try
                {
                    pages.GetConverter(this, Xref);
                }
                finally
                {
                    flushingPages = false;
                }

                pages.Dispose();
                pages = null;
            }
        }

        internal void HandleKey(BlackBranchVal Xref, int part)
        {
            if (!InputLength) return;
            // Once the count passes 90, the buffer is flushed and a new one is started before part
            // is added.
            if (pages.RequestedUrl > 90)
            {
                SelectTrigger(Xref);
                GetValueAsLong(Xref);
            }

            pages.SetEndLocation(part);
        }

        internal int GetMetaData(BlackBranchVal Xref)
        {
            if (!InputLength) return -1;
            // Reserves the buffer's cross-reference id on first request and caches it for later
            // calls.
            if (pages.SubMissing < 0) pages.SubMissing = Xref.KeyDown6();
            return pages.SubMissing;
        }

        internal int AsNullableGuid
        {
            get
            {
                if (!InputLength) return -1;
                return pages.RequestedUrl - 1;
            }
        }

		#endregion FlexCel Extensions

		#region IDisposable Members

		public void Dispose()
		{
			if (signer != null) signer.Dispose();
            if (compressor != null) compressor.Dispose();
            if (ws != null) ws.Close();
			if (pages != null) pages.Dispose();
            GC.SuppressFinalize(this);
		}

		#endregion
        #region Help Functions

        public bool WriterType
        {
            get
            {
                return pdfType != TPdfType.PDFA1;
            }
        }

        #endregion
    }
	#endregion
}
