/*
 * Funnels PDF output bytes into one stream, optionally through a compressor, a signing wrapper and
 * a secondary collector. When a signature is given, the caller's stream is wrapped in
 * SafeModeResult so that written bytes also feed the signer. NegativeOne toggles compression
 * through Commit, and a pending end token flagged by hasEvent is written before the next bytes.
 * While a Win32Exception collector is active (WebsiteUrl), writes go to it instead, and
 * TestGeoSpatial flushes it back out through this object.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Text;
using System.Drawing.Drawing2D;


namespace FlexCel.Pdf
{
	internal class PartialInvoker: IDisposable
	{
		private Stream s;
		private SafeModeResult Sp;
		private bool useCompression = false;
		private Commit mdl;
		/// <summary>
		/// Callers set this to request the end token, and it is cleared once the token is written,
		/// so each request emits the token at most once.
		/// </summary>
		internal bool hasEvent = false;
		private byte[] equalsSign;
		private TPdfSignature Signature;
		private TPdfSigner Signer;
		private TPdfType pdfType;
		private Win32Exception DataExpr;
		/// <summary>
		/// True while the collector is being flushed, so its output goes to the stream instead of
		/// looping back into the collector.
		/// </summary>
		private bool inLimit;
		private bool nullable;
		private TPdfVersion pdfVersion;

		internal PartialInvoker(Stream s1, TPdfSignature signInfo, TPdfType pdfType, bool nullable, TPdfVersion pdfVersion)
		{
			this.pdfType = pdfType;
			this.pdfVersion = pdfVersion;

			equalsSign = OraFormat.Locals.GetBytes(HttpParameter.TestEqual(TPdfToken.CommandEndText) + HttpParameter.PostValue); 
			this.Signature = signInfo;
			if (Signature != null)
			{
				if (Signature.SignerFactory != null)
				{
					Signer = Signature.SignerFactory.CreateSigner();
				}
				else PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
			}

			if (Signer == null) s = s1;
			else s = new SafeModeResult(s1, Signer);
			Sp = s as SafeModeResult;
			this.nullable = nullable;

		}

		public bool CopiedFiles
		{
			get {return Signature != null;}
		}

		public bool NegativeOne
		{
			get {return  useCompression;}
			set
			{
				// Compression starts only on a change from false to true, and turning it off
				// finishes the compressed data into s.
				if (value && !useCompression)
				{
					if (mdl == null) mdl = new Commit();
					mdl.RoundtripAsync();
				}
				else if (!value && useCompression && mdl != null)
				{
					mdl.OnEndRequest(s);
				}

				useCompression = value;
			}
		}


		public static byte[] EmitPrologue(byte[] docComment)
		{
			using (Commit compressor = new Commit())
			{
				using (MemoryStream ms = new MemoryStream())
				{
					compressor.AddResult(docComment, 0, ms);
					return ms.ToArray();
				}
			}
		}

		public void SetPrimaryKeys()
		{
			if (useCompression)
			{
				if (hasEvent)
				{
					mdl.GetTaskAsync(equalsSign, 0, s);
					hasEvent = false;
				}
			}
			else
			{
				if (hasEvent) {s.Write(equalsSign, 0, equalsSign.Length); hasEvent = false;}
			}
		}

		public void EnsureDateTime(byte[] bytes)
		{
			IsDictionary(bytes, 0, bytes.Length);
		}

		public void IsDictionary(byte[] bytes, int index, int count)
		{
			// Collector writes take priority over compression, and any pending end token is left
			// for a later write.
			if (WebsiteUrl)
			{
				DataExpr.ForAll(bytes, index, count);
				return;
			}

			if (useCompression)
			{
				if (hasEvent)
				{
					mdl.GetTaskAsync(equalsSign, 0, s);
					hasEvent = false;
				}

				mdl.CouldBeJson(bytes, index, count, s);

			}
			else
			{
				if (hasEvent) {s.Write(equalsSign, 0, equalsSign.Length); hasEvent = false;}

				s.Write(bytes, index, count);
			}
		}
		
		/// <summary>
		/// Writes any pending end token first, so raw writes to the returned stream come after it.
		/// </summary>
		public Stream ReadOpCode()
		{
			SetPrimaryKeys();
			return s;
		}

		public long IsInterface
		{
			get{return s.Length;}
		}
		
		public long OrderDate
		{
			get{return s.Position;}
		}

		/// <summary>
		/// These signing members need a signer, because without a signature Sp is null and they
		/// throw NullReferenceException.
		/// </summary>
		public long EqualsSign
		{
			get {return Sp.SingleEntry;}
		}

		public void IsBaseType(int parameterCount)
		{
			Sp.GetLeaseStatus(parameterCount);
		}

		public void ReadCode(byte[] array, int index)
		{
			Sp.VariablesColor(array, index);
		}

		internal int NodeToEnd()
		{
			return Signer.EstimateLength();
		}

		internal bool WebsiteUrl
		{
			get { return DataExpr != null && !inLimit;}
		}

		internal void ToDouble(StartReader cp)
		{
			// Pdf14 output never starts a collector. For other versions, any active collector is
			// flushed before a fresh one replaces it.
			if (this.pdfVersion == TPdfVersion.Pdf14) return;
			TestGeoSpatial(cp);
			DataExpr = new Win32Exception(nullable);

		}

		internal void TestGeoSpatial(StartReader cp)
		{
			if (DataExpr != null)
			{
				inLimit = true;
				try
				{
					DataExpr.HandleSubCount(this, cp);
				}
				finally
				{
					inLimit = false;
				}
				DataExpr.Dispose();
				DataExpr = null;
			}
		}

		internal void ExactInference(StartReader cp, int objectNum)
		{
			if (!WebsiteUrl) return;
			// Once NetworkWrites exceeds 90, the current collector is flushed and restarted before
			// objectNum is recorded.
			if (DataExpr.NetworkWrites > 90)
			{
				TestGeoSpatial(cp);
				ToDouble(cp);
			}
			
			DataExpr.NewTestEvent(objectNum);
		}

		internal int Indexer(StartReader StartPSubPath)
		{
			if (!WebsiteUrl) return -1;
			// A negative DefaultVisible means no value has been fetched yet, so it is read from
			// StartPSubPath once and then reused.
			if (DataExpr.DefaultVisible < 0)
			{
				DataExpr.DefaultVisible = StartPSubPath.GetImports();
			}

			return DataExpr.DefaultVisible;
		}

		internal int Translate
		{
			get
			{
				if (!WebsiteUrl) return -1;
				return DataExpr.NetworkWrites - 1;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (Signer != null) Signer.Dispose();

			if (mdl != null)
			{
				mdl.Dispose();
			}

			if (Sp != null) Sp.Close();

			if (DataExpr != null) DataExpr.Dispose();

			GC.SuppressFinalize(this);
		}

		#endregion

		public bool InKeyword
		{
			get
			{
				return pdfType != TPdfType.PDFA1;
			}
		}
	}

}
