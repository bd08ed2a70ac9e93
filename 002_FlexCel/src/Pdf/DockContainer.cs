/*
 * Every PDF byte goes through this wrapper around the output stream. When signing data is given,
 * the stream is replaced by a GuidController, so written bytes also feed the signer. A pending
 * newline flag (DarkYellow) defers the line end until the next write. SendCalls switches writes
 * into a Candidate builder that flushes to the stream when the mode ends. After ToString2, writes
 * are diverted into a TClassDefFormat1 segment until GetCaller replays it into this container and
 * disposes it.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{

	#region DockContainer
	/// <summary>
	/// All output operations are done through <see cref="DockContainer"/>.
	/// In addition to its primary use as pdf stream, <see cref="DockContainer"/> provides other useful
	/// information like current bytes written to stream, if a filter is used, etc...
	/// </summary>
	internal class DockContainer: IDisposable
	{
		private Stream OutStream;
        private GuidController WrappedOut;
		private bool Service;
		private Candidate TestBuilder;
		internal bool DarkYellow;
		private byte[] NewLineInBytes;
		private TPdfSignature SigningData;
		private TPdfSigner WrappedSigner;
		private TPdfType DocumentType;
        private TClassDefFormat1 SegmentManager;
		private bool AddingSegment;
		private bool MaximizeSegment;
		private TPdfVersion Version;

		internal DockContainer(Stream OutStream, TPdfSignature SigningData, TPdfType DocumentType, bool Compression, TPdfVersion Version)
		{
			this.DocumentType = DocumentType;
			this.Version = Version;

			// The line end is the CommandEndText token followed by a single line feed.
			this.NewLineInBytes = Choice.UITypeUri.GetBytes(TPdfTokens.GetString(TPdfToken.CommandEndText) + HttpService.Reason);
			this.SigningData = SigningData;
	
			if (SigningData != null)
			{
				// Signing data without a signer factory raises an error instead of writing
				// unsigned output.
				if (SigningData.SignerFactory != null)
					this.WrappedSigner = SigningData.SignerFactory.CreateSigner();
				else
					PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
			}

			if (WrappedSigner != null)
                this.OutStream = new GuidController(OutStream, WrappedSigner);
			else
				this.OutStream = OutStream;
			
            // WrappedOut stays null when not signing. ShowLines, Minimum and LookupField
            // dereference it, so they are meant only for signed output.
            WrappedOut = this.OutStream as GuidController;
			this.AddingSegment = Compression;
		}

		public bool LockStatement
		{
			get {return SigningData != null;}
		}

		public static byte[] AddService(byte[] data)
		{
			using (Candidate BA = new Candidate())
			{
				using(MemoryStream ms = new MemoryStream())
				{
					BA.PerformCall(data, 0, ms);
					return ms.ToArray();
				}
			}
		}

		public bool SendCalls
		{
			get
			{
				return Service;
			}
			set
			{
				if (value && !Service) //start BinaryProc mode
				{
					// The builder is created once and reused across later starts of the mode.
					if (TestBuilder == null)
						TestBuilder = new Candidate();

					TestBuilder.GetSaveSize();

				}
				else if (!value && Service) //stop BinaryProc mode
				{
					if (TestBuilder != null)
					{
						// Ending the mode hands the builder's pending output to OutStream.
						TestBuilder.IsMappedByChar(OutStream);
					}
				}
				Service = value;
			}
		} 

		public void ReadNormal()
		{
			if (Service)
			{
				if (DarkYellow)
				{
					TestBuilder.TestOutInline(NewLineInBytes, 0, OutStream);
					DarkYellow = false;
				}
			}
			else
			{
				if (DarkYellow)
				{
					OutStream.Write(NewLineInBytes, 0, NewLineInBytes.Length);
					DarkYellow = false;
				}
			}
		}
		
		public void GetModeMessage(byte[] Buffer)
		{
			MakeCaption(Buffer, 0, Buffer.Length);
		}
	

		public void MakeCaption(byte[] Buffer, int Index, int Count)
		{

			// While a segment collects data, bytes go to SegmentManager and any pending newline is
			// left for later.
			if (ContainerName)
			{
				SegmentManager.MakeUrl(Buffer, Index, Count);
				return;
			}

			
			if (Service)
			{
				if (DarkYellow)
				{
					TestBuilder.TestOutInline(NewLineInBytes, 0, OutStream);
					DarkYellow = false;
				}

				TestBuilder.BuildNodeModel(Buffer, Index, Count, OutStream);
			}
			else
			{
				if (DarkYellow)
				{
					OutStream.Write(NewLineInBytes, 0, NewLineInBytes.Length);
					DarkYellow = false;
				}
				OutStream.Write(Buffer, Index, Count);
			}
		}

		internal int AssertAreEqual() { return WrappedSigner.EstimateLength(); }

		public Stream ShowLocalFile()
		{
			// Flushes any pending newline first, so callers writing straight to the raw stream
			// keep the correct byte order.
			ReadNormal();
			return OutStream;
		}


		public long CloseInput
		{
			get {return OutStream.Length;}
		}

		public long MarginSize
		{
			get {return OutStream.Position;}
		}

		public long ShowLines
		{
			get {return WrappedOut.NumberToTake;}
		}

		public void Minimum(int fixedLength)
		{
            WrappedOut.Shorthand(fixedLength);
		}

		public void LookupField(byte[] signature, int lengthOffset)
		{
            WrappedOut.AddBeforeStop(signature, lengthOffset);
		}

		internal bool ContainerName { get {return SegmentManager != null && !MaximizeSegment;} }

		internal void ToString2(DatabaseSchema DS)
		{
			// With TPdfVersion.None, no segment is started and writes keep going straight to the
			// stream.
			if (Version == TPdfVersion.None) return;

			// Any open segment is flushed before the new one replaces it.
			GetCaller(DS);
			SegmentManager = new TClassDefFormat1(AddingSegment);
		}

		internal void GetCaller(DatabaseSchema DS)
		{
			if (SegmentManager != null)
			{
				// Setting MaximizeSegment makes ContainerName false. The segment's own output
				// through this container then reaches the stream instead of looping back into the
				// segment. The finally block restores the flag even if writing fails.
				MaximizeSegment = true;
				try
				{
					SegmentManager.AddBeforeStart(this, DS);
				}
				finally
				{
					MaximizeSegment = false;
				}
				SegmentManager.Dispose();
				SegmentManager = null;
			}
		}

		internal void SetDisabled(DatabaseSchema DS, int recordNo)
		{
			if (!ContainerName) return;

			// Once Rulers exceeds 90, the current segment is written out and a fresh one started
			// before recording recordNo.
			if (SegmentManager.Rulers > 90)
			{
				GetCaller(DS);
				ToString2(DS);
			}
			
			SegmentManager.GetBaseMethod(recordNo);
		}
		

		internal int AppendDigit(DatabaseSchema DS)
		{
			if (!ContainerName) return -1;

			// The segment's object id is drawn from DS only while IdCounter is negative, so
			// repeated calls return the same id. Without an active segment, the result is -1.
			if (SegmentManager.IdCounter < 0)
			{
				SegmentManager.IdCounter = DS.ToRoute();
			}

			return SegmentManager.IdCounter;
		}

		
		/// <summary>
		/// Returns -1 without an active segment, otherwise one less than Rulers.
		/// </summary>
		internal int NumberScanned	{ get {return (!ContainerName) ? - 1 : SegmentManager.Rulers - 1;} }


		#region IDisposable Members

		public void Dispose()
		{
			// Disposes the signer, the builder, the signed stream and the segment in turn. An
			// unsigned OutStream is not closed here.
			if (WrappedSigner != null) WrappedSigner.Dispose();
			if (TestBuilder != null) TestBuilder.Dispose();
			if (WrappedOut != null) WrappedOut.Close();

			if (SegmentManager != null) SegmentManager.Dispose();
			GC.SuppressFinalize(this);
		}

		#endregion

		
		/// <summary>
		/// To improve pdf/a compatibility, we will avoid the use of FlateDecode, as required by pdf/a-1.
		/// </summary>
		public bool CompareTo { get { return DocumentType != TPdfType.PDFA1; } }
	}
	#endregion
}
