/*
 * Writes the structural parts of a PDF file through ServiceHandle, which wraps the output with
 * optional signing, compression through UrlContext, and an optional object stream that collects
 * objects instead of writing them directly. Object numbers are reserved in CodeValueDto with a -1
 * placeholder; SumOfQueries replaces it with either the object's byte offset or its object stream
 * and index, and TestReplace closes the object. At the end either TestOneAddress with PerformClone
 * writes a classic cross-reference table and trailer, or TestReplaceAll writes a cross-reference
 * stream, and both finish with FindMethod. Any entry still at -1 then raises an internal error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    internal static class StreamResponse
    {   
        public static void ReferenceLocal(ServiceHandle stream, int lengthObj, bool compress)
        {
            GetCode(stream, lengthObj, compress, null, null);
        }
        public static void GetCode(ServiceHandle stream, int lengthObj, bool compress, TPdfToken[] keys, string[] values)
        {
            GetPosts(stream, lengthObj, compress, keys, values, null);
        }

        /// <summary>
        /// Writes the stream dictionary: the Length key followed by the formatted object number
        /// lengthObj, then any extra pairs, the filter pair when compress is set, and the stream
        /// keyword. keys and values are parallel arrays; specialValues, when given, picks per pair
        /// between IsValidLambda for false and ReadText for true.
        /// </summary>
        public static void GetPosts(ServiceHandle stream, int lengthObj, bool compress, TPdfToken[] keys, string[] values, bool[] specialValues)
        {
            stream.TryGetMember();
            stream.ReplaceWith(TPdfTokens.GetString(TPdfToken.LengthName) + " ");
            stream.CastFromString(lengthObj);

            if (keys != null)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    if (specialValues == null || !specialValues[i])
                        stream.IsValidLambda(keys[i], values[i]);
                    else
                        stream.ReadText(keys[i], values[i]);
                }
            }

            if (compress)
            {
                stream.EnterStopping();
            }

            stream.HasRules();
            stream.CreateOneTime();
        }

        public static void EnterStopping(this ServiceHandle stream)
        {
            stream.InsertBefore(TPdfToken.FilterName, TPdfToken.FlateDecodeName);
        }

        public static void CreateOneTime(this ServiceHandle stream)
        {
            stream.GetFolderValue(TPdfTokens.GetString(TPdfToken.Stream));
        }

        public static void LoadVimRc1(this ServiceHandle stream)
        {
            // The newline separates the stream data from the EndStream keyword.
            stream.ReplaceWith(ColorFunction.PtMaxSize);
            stream.GetFolderValue(TPdfTokens.GetString(TPdfToken.EndStream));
        }

    }

    internal static class SubSource
    {
        /// <summary>
        /// Records where object objectId lives: with an open object stream it registers the object
        /// there and stores the stream's object number and the object's index; otherwise it stores
        /// the current byte offset and writes the object header. The offset is read from the stream
        /// position at this moment, so the call must come right before the object's content.
        /// </summary>
        public static void SumOfQueries(this CodeValueDto xref, ServiceHandle stream, int objectId)
        {
            if (stream.ParameterCount)
            {
                stream.OnPostScavenge(xref, objectId);
                xref.FindUnique(objectId, stream.GetTitle(xref), stream.LogWriter);
            }
            else
            {
                xref.RouteUrl(objectId, stream);
                stream.GetFolderValue( string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.Obj), objectId));
            }

        }

        public static void TestReplace(this ServiceHandle stream)
        {
            // Objects inside an object stream get no closing token, matching SumOfQueries, which
            // writes no header for them.
            if (!stream.ParameterCount)
                stream.GetFolderValue( TPdfTokens.GetString(TPdfToken.EndObj));
        }

        public static void CastFromString(this ServiceHandle stream, int objectId)
        {
            stream.GetFolderValue( string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), objectId));
        }

        /// <summary>
        /// Same formatting as CastFromString, returned instead of written so it can serve as a
        /// dictionary value.
        /// </summary>
        public static string LogsForBottle(int objectId)
        {
            return string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), objectId);
        }
    }

    /// <summary>
    /// Cross reference table.
    /// </summary>
    internal class CodeValueDto: EnumMember
    {
        /// <summary>
        /// Entry i describes object i + 1; object 0 is never stored and is written separately as
        /// the free entry. A TypeLevel of -1 marks a number reserved but not yet placed.
        /// </summary>
        private List<ThrowStatement> Entries;
        /// <summary>
        /// Position of the cross-reference section, set by TestOneAddress or TestReplaceAll and
        /// written by FindMethod after the StartXRef token.
        /// </summary>
        private long XRefOffset;

        internal CodeValueDto():base()
        {
            Entries = new List<ThrowStatement>();
        }

        /// <summary>
        /// Reserves one object number: with three entries already present, the new entry is the
        /// fourth and the call returns 4.
        /// </summary>
        internal int DefineConstant()
        {
            Entries.Add(new ThrowStatement(-1L));
            return Entries.Count; //it already added one item. This new object number is for that item.
        }

        /// <summary>
        /// Reserves count consecutive numbers and returns the first; with four entries, count 3
        /// returns 5 and reserves 5, 6 and 7. A count of zero or less reserves nothing and returns
        /// -1.
        /// </summary>
        internal int CaptureCookies(int count)
        {
            if (count <= 0) return -1;
            int ret = Entries.Count; //This new object number is for first item.
            for (int i = 0; i < count; i++)
            {
                Entries.Add(new ThrowStatement(-1L));
            }
            return ret + 1;
        }

        internal void RouteUrl(int objectId, ServiceHandle stream)
        {
            // objectId is one-based, hence the -1; an id of 0 or above the reserved count throws.
            Entries[objectId - 1] = new ThrowStatement(stream.VisualLength);
        }

        internal void FindUnique(int objectId, int streamObjectId, int indexInStream)
        {
            // unchecked keeps only the low eight bits of the index.
            Entries[objectId - 1] = new ThrowStatement(streamObjectId, unchecked((byte)indexInStream));
        }

        public long ScrolledWindow
        {
            get {  return XRefOffset; }
        }

        public int AccelGroup
        {
            get { return Entries.Count; }
        }

        /// <summary>
        /// Writes a classic cross-reference table: a subsection starting at object 0 with Count + 1
        /// entries, the fixed free entry for object 0, then one line per object; an offset of 1234
        /// becomes "0000001234 00000 n ". Every entry must be placed by then, or an internal error
        /// is thrown.
        /// </summary>
        internal void TestOneAddress(ServiceHandle stream)
        {
            // Taken before writing, since it is the position of the table itself.
            XRefOffset = stream.VisualLength;
            const string live_obj = " 00000 n ";								
			stream.GetFolderValue(TPdfTokens.GetString(TPdfToken.XRef)); //begin_XRef

            //Subsection
            stream.GetFolderValue( "0 " + (Entries.Count + 1).ToString(CultureInfo.InvariantCulture));

            //Table
            int SectionSize = Entries.Count;
            stream.GetFolderValue( "0000000000 65535 f "); //Must be exactly 10 digits, ending with a space.


            for (int i = 0; i < SectionSize; i++)
            {				
				if (Entries[i].TypeLevel < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
                stream.GetFolderValue( Entries[i].TypeLevel.ToString("0000000000", CultureInfo.InvariantCulture) + live_obj); //Must be exactly 10 digits, ending with a space.
			}
        }

        /// <summary>
        /// Writes a cross-reference stream. The stream gets its own object number, and SumOfQueries
        /// records its offset before GetXRefStreamData runs, so its own row is already filled and
        /// passes the -1 check. Size, Root, Info and ID go into the stream dictionary, with Size
        /// counting object 0 as the extra object. Length is written as a plain number because the
        /// whole content is built in memory first.
        /// </summary>
        internal void TestReplaceAll(ServiceHandle stream, bool compress, int rootId, int infoId, string fileId)
        {

			XRefOffset = stream.VisualLength;	//must be set before the object is begun.
			int lenObj = DefineConstant();
			this.SumOfQueries(stream, lenObj);
            stream.TryGetMember();

            stream.InsertBefore(TPdfToken.TypeName, TPdfToken.XRefName);
			stream.RemoveItem(this, 1, rootId, infoId, fileId);

		    int sizeOfW = GetOffsetSize();
            // W gives the byte widths of each row's three fields: one for the type, sizeOfW for
            // the offset or object stream number, one for the last field.
            stream.IsValidLambda(TPdfToken.WName, TPdfTokens.GetString(TPdfToken.OpenArray) + 
				"1 " + sizeOfW.ToString(CultureInfo.InvariantCulture) + " 1" + TPdfTokens.GetString(TPdfToken.CloseArray)); //W [1, sizeOfW, 1]
			byte[] streamContents = GetXRefStreamData(compress, sizeOfW);
			stream.FromDocument(TPdfToken.LengthName, streamContents.Length);

            if (compress)
                StreamResponse.EnterStopping(stream); //Filter /FlateDecode

		    stream.HasRules(); 
            StreamResponse.CreateOneTime(stream); //stream
			// When compress is set the content was already compressed by GetXRefStreamData, so the
			// handle's own compression is off while it is written and restored afterwards, even if
			// writing throws.
			bool oldDisableCompress = stream.MarkerColor;
			try
			{
				stream.MarkerColor = false;				
				stream.DoubleValue(streamContents); //Xref
			}
			finally
			{
				stream.MarkerColor = oldDisableCompress;
			}

			StreamResponse.LoadVimRc1(stream);// end_stream newline
			stream.TestReplace();//end_obj
			
			stream.FindMethod(this);
		}


        /// <summary>
        /// Sizes the offset field from the last entry not flagged IsoDateFormat, scanning
        /// backwards; with no such entry it falls back to 2 bytes.
        /// </summary>
        private int GetOffsetSize()
        {
            for (int i = Entries.Count - 1; i >= 0; i--)
                if (!Entries[i].IsoDateFormat)
                    return GetBytesForOffset(Entries[i].TypeLevel);
            return 2;
        }

        /// <summary>
        /// Offsets below 65535 take 2 bytes, below 4294967295 take 4, larger ones 8; e.g. 70000
        /// gives 4.
        /// </summary>
        private int GetBytesForOffset(long offset)
        {
            if (offset < 65535) return 2;
            if (offset < 4294967295) return 4;
            return 8;
        }

        private byte[] GetXRefStreamData(bool compress, int offsetSize)
        {
            if (compress) return GetCompressedData(offsetSize);
            return GetUncompressedData(offsetSize);
        }

        /// <summary>
        /// Each row is a type byte (2 for entries flagged IsoDateFormat, 1 otherwise), TypeLevel
        /// big-endian in offsetSize bytes, and Labelloc as one byte; object 0 is offsetSize + 2
        /// zero bytes. With offsetSize 2 every row is 4 bytes.
        /// </summary>
        private byte[] GetUncompressedData(int offsetSize)
        {

            using (MemoryStream tempStream = new MemoryStream())
            {
                //Entry for object 0.
				for (int i = 0; i < offsetSize + 2; i++) tempStream.WriteByte(0);

                int len = Entries.Count;

                for (int i = 0; i < len; i++)
                {
					if (Entries[i].TypeLevel < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
                    if (Entries[i].IsoDateFormat)
                    {
                        tempStream.WriteByte(2); //t = 2
                    }
                    else
                    {
                        tempStream.WriteByte(1); //t = 1
                    }

                    //Second field
                    tempStream.Write(ToBigEndian(Entries[i].TypeLevel, offsetSize), 0, offsetSize);

                    //third field
                    tempStream.WriteByte(Entries[i].Labelloc);
                }
                return tempStream.ToArray();
            }
        }

        /// <summary>
        /// Builds the same row layout as GetUncompressedData, but every piece is passed through fe
        /// into tempStream, with BindProperty before the first row and HandleKey after the last,
        /// before the bytes are taken.
        /// </summary>
        private byte[] GetCompressedData(int offsetSize)
        {
			byte[] field3 = new byte[1];
			byte[] type1 = new byte[1]; type1[0] = 1;
            byte[] type2 = new byte[1]; type2[0] = 2;

			using (UrlContext fe = new UrlContext())
			{
				using (MemoryStream tempStream = new MemoryStream())
				{
					fe.BindProperty();

					int len = Entries.Count;

                    //Entry for object 0.
					fe.HandleAsync(new byte[offsetSize + 2], 0, tempStream);

					for (int i = 0; i < len; i++)
					{
						if (Entries[i].TypeLevel < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);

						if (Entries[i].IsoDateFormat)
						{
							fe.GetFooterBytes(type2, 0, 1, tempStream); 
						}
                        else
                        {
                            fe.GetFooterBytes(type1, 0, 1, tempStream); //t = 1                            
                        }

                        //Second field						
                        fe.GetFooterBytes(ToBigEndian(Entries[i].TypeLevel, offsetSize), 0, offsetSize, tempStream);

						//third field						
						field3[0] = Entries[i].Labelloc;
						fe.GetFooterBytes(field3, 0, 1, tempStream);                        
					}                    
					
					fe.HandleKey(tempStream);
					return tempStream.ToArray();
				}
			}
		}   

        /// <summary>
        /// Writes the low size bytes of value, most significant first; 0x1234 with size 4 gives 00
        /// 00 12 34, and higher bytes that do not fit are dropped.
        /// </summary>
        private byte[] ToBigEndian(long value, int size)
        {
            byte[] ret = new byte[size];
            for (int i = 0; i < size; i++)
            {
                ret[size - i - 1] = unchecked((byte)(value >> (i * 8))); 
            }
            return ret;
        }

    }
	
    internal static class ObjectName
    {
		/// <summary>
		/// Writes the trailer of a classic cross-reference table; it must follow TestOneAddress so
		/// FindMethod reports that table's position.
		/// </summary>
		internal static void PerformClone(ServiceHandle stream, CodeValueDto xref, int rootId, int infoId, string fileId)
        {
			stream.GetFolderValue(TPdfTokens.GetString(TPdfToken.Trailer)); //trailer
            stream.TryGetMember();
			stream.RemoveItem(xref, 1, rootId, infoId, fileId);
            stream.HasRules();
			stream.FindMethod(xref);
		}

        public static void RemoveItem(this ServiceHandle stream, CodeValueDto xref, int extraObjects, int rootId, int infoId, string fileId)
        {
            // Size is the entry count plus extraObjects, which both callers pass as 1 to count
            // object 0; ID repeats fileId twice inside one array.
            stream.FromDocument(TPdfToken.SizeName, xref.AccelGroup + extraObjects);
			stream.IsValidLambda(TPdfToken.RootName, SubSource.LogsForBottle(rootId));            
			stream.IsValidLambda(TPdfToken.InfoName, SubSource.LogsForBottle(infoId));            
			stream.IsValidLambda(TPdfToken.IDName, TPdfTokens.GetString(TPdfToken.OpenArray) + fileId + " " + fileId + TPdfTokens.GetString(TPdfToken.CloseArray));
		}

        /// <summary>
        /// Ends the file with the StartXRef token, the recorded cross-reference position and the
        /// Eof token; before TestOneAddress or TestReplaceAll the position is 0.
        /// </summary>
        public static void FindMethod(this ServiceHandle stream, CodeValueDto xref)
        {
            stream.GetFolderValue( TPdfTokens.GetString(TPdfToken.StartXRef));
			stream.GetFolderValue( xref.ScrolledWindow.ToString(CultureInfo.InvariantCulture)); //xref pos
			stream.GetFolderValue( TPdfTokens.GetString(TPdfToken.Eof));
        }

		/// <summary>
		/// Returns a new random Guid on each call.
		/// </summary>
		public static Guid TagMatcher()
		{            
			Guid ret = Guid.NewGuid();
			return ret;
		}

		public static string ForModel(Guid id)
		{
			byte[] changeIdFirstPart = id.ToByteArray();
			return Migrator.AcceptHostKey(changeIdFirstPart, true);
		}



	}


    /// <summary>
    /// A stream decorator that adds compression and signing, and writes the stream with PDF syntax (/Length, stream, ...). 
    /// </summary>
    internal class ServiceHandle: IDisposable
    {
        private Stream OutStream;
        /// <summary>
        /// Set only when OutStream is a ConsumerInfo, which it is whenever a signer exists.
        /// </summary>
        private ConsumerInfo SignedStream;
        private bool Compress;
        private UrlContext Compressor;

        /// <summary>
        /// Set while a text block is open; the next write emits EndTextBytes first and clears it.
        /// </summary>
        internal bool Drawing;
        private byte[] EndTextBytes;

        private TPdfSignature Signature;
        private TPdfSigner Signer;

        private TPdfType PdfType; //keeping a copy here until disposed, so we always know it.

        private TailWriter ObjectStream;
        /// <summary>
        /// True while the pending object stream is written, so its own object goes straight to the
        /// output.
        /// </summary>
        private bool FlushingObjectStream;
        private bool CompressObjectStreams;

        private TPdfVersion Version;


        /// <summary>
        /// A signature without a SignerFactory throws. With a signer all output goes through a
        /// ConsumerInfo wrapping aStream; otherwise aStream is written directly.
        /// </summary>
        internal ServiceHandle(Stream aStream, TPdfSignature aSignature, TPdfType aPdfType, bool aCompressObjectStreams, TPdfVersion aVersion)
        {
            

            PdfType = aPdfType;
            Version = aVersion;

            // Encoded once here, so each close of a text block only writes ready bytes.
            EndTextBytes = BrowserContext.Aspect43.GetBytes(TPdfTokens.GetString(TPdfToken.CommandEndText) + ColorFunction.PtMaxSize);

            Signature = aSignature;
            if (Signature != null)
            {
                if (Signature.SignerFactory != null)
                    Signer = Signature.SignerFactory.CreateSigner();
                else
                    PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
            }

            if (Signer == null)
            {
                OutStream = aStream;
            }
            else
            {
                OutStream = new ConsumerInfo(aStream, Signer);
            }

            SignedStream = OutStream as ConsumerInfo;


            CompressObjectStreams = aCompressObjectStreams;

        }

        public bool TabCount
        {
            get { return Signature != null;}
        }

        /// <summary>
        /// Turning compression on creates the compressor lazily and calls BindProperty to start a
        /// run; turning it off calls HandleKey with OutStream to end the run. Setting the current
        /// value again changes nothing.
        /// </summary>
        public bool MarkerColor
        {
            get { return Compress; }
            set
            {
                if (value && !Compress)
                {
                    if (Compressor == null)
                        Compressor = new UrlContext();

                    Compressor.BindProperty();                      //Here we start compressing
                }
                else if (!value && Compress)
                {
                    if (Compressor != null)
                    {
                        Compressor.HandleKey(OutStream);
                    }
                }

                Compress = value;
            }
        }

        #region Static Methods
        /// <summary>
        /// Passes data through a fresh UrlContext into memory and returns the bytes, without
        /// touching any handle state.
        /// </summary>
        public static byte[] TryReadAnyOf(byte[] data)
        {
            using (UrlContext fe = new UrlContext())
            {
                using (MemoryStream tempStream = new MemoryStream())
                {
                    fe.SetScopeRange(data, 0, tempStream);
                    return tempStream.ToArray();
                }
            }
        }
        #endregion

        /// <summary>
        /// Writes a pending text-block end once, through the compressor when compressing.
        /// </summary>
        public void CallNextHookEx()
        {
            if (Compress)
            {
                if (Drawing)
                {
					Compressor.HandleAsync(EndTextBytes, 0, OutStream);
					Drawing = false;
                }
            }
            else
            {
                if (Drawing)
                {
                    OutStream.Write(EndTextBytes, 0, EndTextBytes.Length);
                    Drawing = false;
                }
            }
        }

        public void DoubleValue(byte[] buffer)
        {
			ExistsById(buffer, 0, buffer.Length);
        }

		/// <summary>
		/// With an open object stream the bytes go there and a pending text-block end stays
		/// pending. Otherwise the pending end is written first so it precedes the new bytes, then
		/// the data goes out compressed or plain.
		/// </summary>
		public void ExistsById(byte[] buffer, int offset, int count)
        {
            if (ParameterCount)
            {
				ObjectStream.AsAttachment(buffer, offset, count);
                return;
            }


            if (Compress)
            {
                if (Drawing)
                {
					Compressor.HandleAsync(EndTextBytes, 0, OutStream);
					Drawing = false;
                }
				Compressor.GetFooterBytes(buffer, offset, count, OutStream);
            }
            else
            {
                if (Drawing)
                {
                    OutStream.Write(EndTextBytes, 0, EndTextBytes.Length);
                    Drawing = false;
                }
                OutStream.Write(buffer, offset, count);
            }
        }

        /// <summary>
        /// Emits the pending text-block end before handing out the raw stream; writes made on it
        /// bypass the compressor and the object stream.
        /// </summary>
        public Stream AddTest()
        {
            CallNextHookEx();
            return OutStream;
        }

        public long Packages
        {
            get { return OutStream.Length; }
        }

        /// <summary>
        /// SumOfQueries and the cross-reference code record this position as object offsets.
        /// </summary>
        public long VisualLength
        {
            get { return OutStream.Position; }
        }

        /// <summary>
        /// Signer is null without a signature, and SignedStream is null unless OutStream is a
        /// ConsumerInfo, so these members need a signed handle.
        /// </summary>
        public long IsSslRequired
        {
            get { return SignedStream.OrderDetails; }
        }

        public void InstallPackage(int value)
        {
            SignedStream.RawChildValues(value);
        }

        public void ResolveView(byte[] data, int value)
        {
            SignedStream.TestWhereBNot(data, value);
        }

        internal int ReadUntil()
        {
            return Signer.EstimateLength();
        }

        /// <summary>
        /// True only between GetFileInfo and the start of a flush in ConvertToList, so the object
        /// stream's own object is written directly.
        /// </summary>
        internal bool ParameterCount
        {
            get
            {
                return ObjectStream != null && !FlushingObjectStream;
            }
        }

        /// <summary>
        /// With TPdfVersion.None no object stream is ever opened; otherwise any open one is flushed
        /// and a new one started.
        /// </summary>
        internal void GetFileInfo(CodeValueDto xref)
        {
            if (Version == TPdfVersion.None) 
                return; 

            ConvertToList(xref);
            ObjectStream = new TailWriter(CompressObjectStreams);
        }

        /// <summary>
        /// Writes the pending object stream and closes it.
        /// </summary>
        internal void ConvertToList(CodeValueDto xref)
        {
            if (ObjectStream != null)
            {
                // The flag is cleared in finally even if Route5 throws; afterwards ObjectStream is
                // null and writes go straight to the output.
                FlushingObjectStream = true;
                try
                {
                    ObjectStream.Route5(this, xref);
                }
                finally
                {
                    FlushingObjectStream = false;
                }
                ObjectStream.Dispose();
                ObjectStream = null;
            }
        }

        internal void OnPostScavenge(CodeValueDto xref, int objectId)
        {
            if (!ParameterCount) return;
            // Once IsArray passes 90 the current object stream is written out and a new one
            // started before the object is added.
            if (ObjectStream.IsArray > 90)
            {
                ConvertToList(xref);
                GetFileInfo(xref);
            }

            ObjectStream.HasOwner(objectId);
        }

        /// <summary>
        /// Gives the current object stream an object number the first time it is needed, taking a
        /// negative IntProperty2 as unassigned; returns -1 when no object stream is open.
        /// </summary>
        internal int GetTitle(CodeValueDto xref)
        {
            if (!ParameterCount) return -1;
            if (ObjectStream.IntProperty2 < 0)
                ObjectStream.IntProperty2 = xref.DefineConstant();
            return ObjectStream.IntProperty2;
        }

        /// <summary>
        /// One less than IsArray, read by SumOfQueries right after OnPostScavenge added the object;
        /// -1 when no object stream is open.
        /// </summary>
        internal int LogWriter
        {
            get
            {
                if (!ParameterCount) return -1;
                return ObjectStream.IsArray - 1;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Does not flush an open object stream; ConvertToList must run first for its objects to
        /// reach the output.
        /// </summary>
        public void Dispose()
        {
            if (Signer != null) Signer.Dispose();

            if (Compressor != null) Compressor.Dispose();

            if (SignedStream != null) SignedStream.Close();

            if (ObjectStream != null) ObjectStream.Dispose();

            GC.SuppressFinalize(this);
        }
	
        #endregion

        /// <summary>
        /// False only for PDF/A-1 output.
        /// </summary>
        public bool OldPlan
        {
            get 
            { 
                return PdfType != TPdfType.PDFA1;
             }
          
        }
    }
}
