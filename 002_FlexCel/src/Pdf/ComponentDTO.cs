using System;
using System.IO;
using FlexCel.Core;
using System.Text;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes objects to a PDF File.
	/// </summary>
	internal class ComponentDTO : IDisposable
	{
		#region Fields
		private readonly Stream IGNORE;
		private readonly TSigningStream CmapType;
		private bool MongoDBSetting;
		private SqlQuery Waiters;
		internal bool Average;
		/// <summary>
		/// The newline written before content when Average is set.
		/// </summary>
		private readonly byte[] TableTriggers; //\r\n
		private readonly bool AttemptResolve;
		private readonly TPdfSignature JsonEncoded;
		private readonly TPdfSigner SharedKey;
		private readonly TPdfType UserId;
		private readonly TPdfVersion IndexEntrySize;
		private TimeConverter WcfAge;
		/// <summary>
		/// Set while an object stream writes itself, so its own output goes to the file and not
		/// back into the stream.
		/// </summary>
		private bool EventMap; //Prevent recursion

		#endregion

		/// <summary>
		/// Creates a new instance of a PdfWriter class.
		/// </summary>
		/// <param name="EndCount">Stream where the file will be written to</param>
		/// <param name="StatusId">Digital signature (or null).</param>
		/// <param name="Integer">Format of the PDF file (PDF/A, PDF, etc).</param>
		/// <param name="DialogState">True if the objects are to be compressed.</param>
		/// <param name="IsWriteable">Version of the PDF file.</param>
		internal ComponentDTO(Stream EndCount, TPdfSignature StatusId, TPdfType Integer, bool DialogState, TPdfVersion IsWriteable)
		{
			UserId = Integer;
			IndexEntrySize = IsWriteable;
			// An extra line ending is kept so deferred newlines can be written with one write.
			TableTriggers = SeatsReserved.TestFileInput.GetBytes(TGsubTable.IsVisible(TPdfToken.CommandEndText) + TGsubTable.TypeLayout);

            JsonEncoded = StatusId;
			// A signature with no signer factory is an error, not a silent unsigned file.
			if (JsonEncoded != null)
			{
				if (JsonEncoded.SignerFactory != null) SharedKey = JsonEncoded.SignerFactory.CreateSigner();
				else PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
			}

			if (SharedKey == null) IGNORE = EndCount;
			else IGNORE = new TSigningStream(EndCount, SharedKey);

			CmapType = IGNORE as TSigningStream;
			
			AttemptResolve = DialogState;
		}

		public bool ProvenancePath
		{
			get
			{
				return JsonEncoded != null;
			}
		}

		public bool ResponseText
		{
			get
			{
				return MongoDBSetting;
			}
			set
			{
				// Each time compression is switched on, a fresh compressor is started. Switching
				// it off flushes the compressed data to the output.
				if (value && !MongoDBSetting)
				{ //turned on
					if (Waiters == null) Waiters = new SqlQuery();
					Waiters.Parenthesized(); 
				}
				else if (!value && MongoDBSetting)
				{
					if (Waiters != null)
					{
						Waiters.GetInterfaces(IGNORE);
					}
				}

				MongoDBSetting = value;
			}
		}

		/// <summary>
		/// Returns the bytes passed through the compressor.
		/// </summary>
		/// <param name="Property3">Bytes to write</param>
		public static byte[] GetTargetName(byte[] Property3)
		{
			using (SqlQuery OutputCache = new SqlQuery())
			using (MemoryStream Output = new MemoryStream())
			{
				OutputCache.AtomDigits(Property3, 0, Output);
				return Output.ToArray();
			}
		}

		/// <summary>
		/// Writes the pending newline, if there is one.
		/// </summary>
		public void ExecuteReader()
		{
			if (MongoDBSetting)
			{
				if (Average)
				{
					Waiters.CopyStream(TableTriggers, 0, IGNORE);
					Average = false;
				}
			}
			else
			{
				if (Average)
				{
					IGNORE.Write(TableTriggers, 0, TableTriggers.Length); //Stream always start in a newline.
					Average = false;
				}
			}
		}

		public void FindTreeNode(byte[] NameSpecified)
		{
			AggregatePaths(NameSpecified, 0, NameSpecified.Length);
		}

		public void AggregatePaths(byte[] HasElements, int IsBound, int MyList)
		{
			// In object-stream mode the bytes are buffered for the container. Any pending newline
			// is not written here.
			if (RootNamespaces)
			{
				WcfAge.TestInnerEnum(HasElements, IsBound, MyList);
				return;
			}

			if (MongoDBSetting)
			{
				if (Average)
				{
					Waiters.CopyStream(TableTriggers, 0, IGNORE);
					Average = false;
				}
				Waiters.WrapMessage(HasElements, IsBound, MyList, IGNORE);
			}
			else
			{
				if (Average)
				{
					IGNORE.Write(TableTriggers, 0, TableTriggers.Length); //Stream always start in a newline.
					Average = false;
				}
				IGNORE.Write(HasElements, IsBound, MyList);
			}
		}


		/// <summary>
		/// Returns the non compressed stream where the PDF is being written to.
		/// </summary>
		public Stream AskForDate()
		{
			ExecuteReader();
			return IGNORE;
		}
		
		/// <summary>
		/// Gets the file length.
		/// </summary>
		public long CurrentLayout
		{
			get
			{
				// The signing wrapper reports a virtual length that counts the bytes still held.
				return IGNORE.Length;
			}
		}

		/// <summary>
		/// Returns the position on the output file. NOT to be confused with the ObjectStream position.
		/// After we write an object stream, we dont return to the main file until we flush the object stream, so, don't call this method in the middle of objectStream writing.
		/// </summary>
		public long PagePos
		{
			get
			{
				return IGNORE.Position;
			}
		}

		/// <summary>
		/// The offset in the stream where the space for the signature begins.
		/// </summary>
		public long IsFromFile
		{
			get
			{
				// This throws if there is no signature wrapper, so it is only valid for signed
				// files.
				return CmapType.GapStart;
			}
		}

		public void GetProperty(int PathExample)
		{
			// From here on, bytes are held in memory, and PathExample bytes are reserved for the
			// signature.
			CmapType.ReserveSignature(PathExample);
		}

		public void TextSpecBasics(byte[] BusinessPhones, int FontHeight)
		{
			CmapType.WriteSignature(BusinessPhones, FontHeight);
		}


		#region Encryption

		/// <summary>
		/// Returns the length of the resulting signature.
		/// We need to to know the bytelength because the actual signature will come AFTER the document.
		/// </summary>
		internal int BodyDelegate()
		{
			return SharedKey.EstimateLength();
		}

		/// <summary>
		/// Returns true if we are in Object Stream procedure mode.
		/// </summary>
		internal bool RootNamespaces
		{
			get 
			{
				return WcfAge != null && !EventMap;
			}
		}

		/// <summary>
		/// Starts encoding objects into an object stream instead of writing them.
		/// Any object stream already started is written first.
		/// </summary>
		internal void TypesEqual(CatchClause RogueProperty)
		{
			// Version value 0 does not allow object streams, so objects are written directly.
			if ((int)IndexEntrySize == 0)
			{
				return;
			}

			// Any open object stream is written out before a new one is started.
			ItemEqual3(RogueProperty);
			WcfAge = new TimeConverter(AttemptResolve);
		}

		/// <summary>
		/// Writes the current object stream to the file, stops memorizing objects, and frees resources.
		/// </summary>
		internal void ItemEqual3(CatchClause HardwareId)
		{
			if (WcfAge != null)
			{
				// While the container writes itself, RootNamespaces is false, so its output goes
				// to the file.
				EventMap = true;
				try
				{
					WcfAge.CreateBindings(this, HardwareId);
				}
				finally
				{
					EventMap = false;
				}
				WcfAge.Dispose();
				WcfAge = null;
			}
		}

        /// <summary>
        /// Adds an object to the Object Stream.
        /// </summary>
        /// <param name="LogUsername">The cross reference table.</param>
        /// <param name="TheGuid2">The number of the object.</param>
        internal void GetPoints1(CatchClause LogUsername, int TheGuid2)
        {
            if (!RootNamespaces) return;

            // Object streams are limited to about 90 objects. Past that, the current one is
            // written out and a new one started.
            if (WcfAge.WatermarkColor > 90)
            {
                ItemEqual3(LogUsername);
                TypesEqual(LogUsername);
            }


            WcfAge.CombineRights(TheGuid2);
        }

        /// <summary>
        /// Returns the object number of the Object Stream, reserving it the first time.
        /// Returns -1 if not in Object Stream mode.
        /// </summary>
        internal int DoParse(CatchClause ConcreteType)
        {
            if (!RootNamespaces) return -1;
            // The container's number is reserved the first time it is needed, so an empty stream
            // never uses a number.
            if (WcfAge.LiteralDate < 0) WcfAge.LiteralDate = ConcreteType.TestMin();
            return WcfAge.LiteralDate;
        }


        /// <summary>
        /// Returns the number of the last object in the Object Stream, when in ObjectStream mode. Returns -1 if not.
        /// </summary>
        internal int ShowEmails
        {
            get
            {
                if (!RootNamespaces) return -1;
                return WcfAge.WatermarkColor - 1;
            }
        }

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			if (SharedKey != null) SharedKey.Dispose();
			if (Waiters != null) Waiters.Dispose();
			if (CmapType != null) CmapType.Close();
			if (WcfAge != null) WcfAge.Dispose();
			GC.SuppressFinalize(this);
		}

		#endregion

		public bool RemoteUrl
		{
			// PDF/A-1 forbids some features; this returns false only for that format.
			get { return UserId != TPdfType.PDFA1; }
		}
	}
}
