/*
 * Holds one theme record as raw bytes, a 16-byte header followed by theme XML, together with the
 * parsed TTheme. Reading goes through ModifyStack: a version that matches a built-in theme yields
 * a copy from the static cache. Otherwise the constructor appends continue-record payloads with
 * Substitute1 and parses the XML after the header. The cache is filled once from the embedded
 * EmptyThemes.zip, with one entry per file format that has a theme file. For saving, GetJson2
 * rebuilds the bytes when none are held, and SaveToStream splits them into a first record plus
 * continue records.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;

namespace FlexCel.XlsAdapter
{
	#region TThemeRecord
	internal class TThemeRecord : TBaseRecord
	{
		/// <summary>
		/// Bytes ahead of the XML; the theme version sits inside this header at offset buffer_size.
		/// </summary>
		private const int FILE_HEADER_SIZE = 16;
        /// <summary>
        /// Serves both as the offset of the version field and as the number of prefix bytes at the
        /// start of each continue record.
        /// </summary>
        private const int buffer_size = 12;
        /// <summary>
        /// Largest payload written in the first record; each continue record carries at most this
        /// minus buffer_size bytes of data.
        /// </summary>
        private const int TLS_CHUNK_SIZE = 8223;
        /// <summary>
        /// Kept XML element lists, each filled by one of the adder methods below and handed to the
        /// copy constructor.
        /// </summary>
        internal TKeptXmlElementList fDontAllow;
        internal TKeptXmlElementList fDontAllowFront;
        internal TKeptXmlElementList fMapQuote;
        internal TKeptXmlElementList fMapQuoteFragmentCache;
        internal TKeptXmlElementList fLoose;
        internal TKeptXmlElementList fLooseBSerializer;
        /// <summary>
        /// Raw record bytes including the header; while this is null SaveToStream writes nothing.
        /// </summary>
        internal byte[] fListLog;
        internal TTheme ForwardReader;
		#region Constructors
		/// <summary>
		/// Used by SetupBase; fListLog stays null, so cached themes hold no bytes until GetJson2
		/// builds them.
		/// </summary>
		internal TThemeRecord()
        {
            ForwardReader = new TTheme();
        }

        public static TThemeRecord ModifyStack(byte[] data, TContinueRecord continueRecords, Router2 QueryBuilder) 
        { 
            // The version is read from the header of the first record; on a cache hit the data and
            // continue records are not parsed at all.
            if (ReadUnicode(PreserveTag(data), out var bItem)) return bItem;
            return new TThemeRecord(data, continueRecords, QueryBuilder);
        } 


        internal TThemeRecord(byte[] data, TContinueRecord continueRecords, Router2 VarEof)
        {
            ForwardReader = null;
            fListLog = data;
            ToPascalCase(continueRecords, VarEof);
        }

        /// <summary>
        /// The byte array is cloned so the copy never shares it with the source record.
        /// </summary>
        private TThemeRecord(TTheme theme, byte[] data, TKeptXmlElementList dontAllow, TKeptXmlElementList dontAllowFront, TKeptXmlElementList mapQuote, TKeptXmlElementList mapQuoteFragmentCache, TKeptXmlElementList loose, TKeptXmlElementList looseBSerializer)
        {
            if (theme == null) ForwardReader = null;
            else ForwardReader = theme.Clone();
            if (data == null) fListLog = null;
            else fListLog = (byte[])data.Clone();
            fDontAllow = TKeptXmlElementList.GetRootScope(dontAllow);
            fDontAllowFront = TKeptXmlElementList.GetRootScope(dontAllowFront);
            fMapQuote = TKeptXmlElementList.GetRootScope(mapQuote);
            fMapQuoteFragmentCache = TKeptXmlElementList.GetRootScope(mapQuoteFragmentCache);
            fLoose = TKeptXmlElementList.GetRootScope(loose);
            fLooseBSerializer = TKeptXmlElementList.GetRootScope(looseBSerializer);
        }
		#endregion

        private void ToPascalCase(TContinueRecord clsThemeElements, Router2 QueryBuilder)
        {
            ForwardReader = new TTheme();
            // The version comes from the first record's header, so it is read before the continue
            // payloads are appended.
            ForwardReader.ThemeVersion = PreserveTag(fListLog);

            Substitute1(clsThemeElements);

            // A buffer of 16 bytes or less holds no XML, so parsing is skipped and the theme stays
            // empty apart from its version.
            if (fListLog != null && fListLog.Length > FILE_HEADER_SIZE)
            {
                try
                {
                    using (var ms = new MemoryStream(fListLog, 16, fListLog.Length - FILE_HEADER_SIZE))
                    {
                        bool allowOldBIFF2 = false;
                        using (var lastChar = new TOpenXmlReader(ms, false, null, string.Empty, TExcelFileErrorActions.All, false, true, ref allowOldBIFF2))
                        {
                            QueryBuilder.Close3(lastChar, null).GetStoryboard(this, true);
                        }
                    }
                }
                catch (FlexCelException)
                {
                    // On a parse failure the theme goes back to an empty one that keeps the
                    // version, and the bytes are dropped, so nothing is saved unless GetJson2
                    // builds new bytes.
                    ForwardReader = new TTheme();
                    ForwardReader.ThemeVersion = PreserveTag(fListLog);
                    fListLog = null;
                }
            }
        }

        private static int PreserveTag(byte[] buffer)
        {
            // Returns 0 for null or for a buffer shorter than the header; otherwise returns the
            // unsigned value at offset 12, cast to int.
            if (buffer != null && buffer.Length >= FILE_HEADER_SIZE) return (int)FlexCel.Core.ByteArrayConverter.GetUInt32(buffer, buffer_size);
            return 0;
        }

		private static Dictionary<int, TThemeRecord> SetupBase()
		{
			Dictionary<int, TThemeRecord> res = new Dictionary<int, TThemeRecord>();

            using (TZippyReader r = new TZippyReader(true))
            {
                Stream s = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.EmptyThemes.zip");
                if (s == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
                r.Open(s, true);

                foreach (TExcelFileFormat ff in BaseType.EnumGetValues<TExcelFileFormat>())
                {
                    string fName = CanShow(ff);
                    if (fName != null)
                    {
                        using (Stream ts = r.GetFile(fName))
                        {
                            // These streams hold only the XML with no header, and the reader
                            // starts at position 0; the extra capacity is just spare room.
                            using (var mems = new MemoryStream(((int)ts.Length) + FILE_HEADER_SIZE))
                            {
                                Sh.CopyStream(ts, mems);
                                mems.Position = 0;
                                using (var fr = TOpenXmlReader.OperatorIs(mems, false))
                                {
                                    InstanceProxy s3 = StackFrameNode.SchemeField.Close3(fr, null);
                                    TThemeRecord tt = new TThemeRecord();
                                    s3.GetStoryboard(tt, false);
                                    // The version comes from the file format rather than the XML,
                                    // and it is the cache key.
                                    tt.ForwardReader.ThemeVersion = TTheme.GetThemeVersion(ff);
                                    res[tt.ForwardReader.ThemeVersion] = tt;
                                }
                            }
                        }
                    }
                }
            }

			return res;
		}

	    /// <summary>
	    /// Maps a file format to its theme file inside the zip; v2003 and v2007 have none, and
	    /// v2021 uses the 2019 file. Any other value throws, and because SetupBase runs from a
	    /// static initializer, a format left out here makes the whole type fail to initialize.
	    /// </summary>
	    private static string CanShow(TExcelFileFormat ff)
	    {
	        switch (ff)
	        {
	            case TExcelFileFormat.v2003:
	            case TExcelFileFormat.v2007:
	                return null;

	            case TExcelFileFormat.v2010:
	                return "theme2010.xml";

	            case TExcelFileFormat.v2013:
	                return "theme2013.xml";

	            case TExcelFileFormat.v2016:
	                return "theme2016.xml";

	            case TExcelFileFormat.v2019:
	                return "theme2019.xml";

	            case TExcelFileFormat.v2021:
	                return "theme2019.xml";

	            case TExcelFileFormat.v2023:
	                return "theme2023.xml";

	            default:
	                XlsMessages.ThrowException(XlsErr.ErrInternal);
	                return null;
	        }
	    }

        /// <summary>
        /// Built once when the type is first initialized; ReadUnicode reads it on every lookup.
        /// </summary>
        private static readonly Dictionary<int, TThemeRecord> fVersionTag = SetupBase();

        private void Substitute1(TContinueRecord clsThemeElements)
        {
            // The first pass rejects any continue record shorter than its 12-byte prefix and
            // totals the payloads; a zero total leaves the buffer untouched. Example: 8223 bytes
            // plus continue records of 8223 and 112 bytes gives 8223 + 8211 + 100 = 16534 bytes.
            // fListLog must be non-null once any payload exists.
            TContinueRecord schemeEnums = clsThemeElements;
            int schemeEnumCount = 0;
            while (schemeEnums != null)
            {
                if (schemeEnums.RecordData.Length < buffer_size) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                schemeEnumCount += schemeEnums.RecordData.Length - buffer_size;
                schemeEnums = schemeEnums.NextContinue;
            }
            if (schemeEnumCount == 0) return;

            byte[] NewBuf = new byte[fListLog.Length + schemeEnumCount];
            Array.Copy(fListLog, 0, NewBuf, 0, fListLog.Length);
            schemeEnums = clsThemeElements;
            int p = fListLog.Length;
            while (schemeEnums != null)
            {
                Array.Copy(schemeEnums.RecordData, buffer_size, NewBuf, p, schemeEnums.RecordData.Length - buffer_size);
                p += schemeEnums.RecordData.Length - buffer_size;
                schemeEnums = schemeEnums.NextContinue;
            }
            fListLog = NewBuf;
        }

        protected override TBaseRecord DoCopy(TCopyContext workflow)
        {
            return new TThemeRecord(ForwardReader, fListLog, fDontAllow, fDontAllowFront, fMapQuote, fMapQuoteFragmentCache, fLoose, fLooseBSerializer);
        }

        /// <summary>
        /// Counts the continue records SaveToStream will write. Example: 20000 bytes leaves 11777
        /// after the first record, and (11776 / 8211) + 1 = 2, giving chunks of 8211 and 3566. At
        /// 8223 bytes or fewer the result is 0.
        /// </summary>
        internal int GetAllValues()
        {
            int dataSize = fListLog.Length;
            if (dataSize <= TLS_CHUNK_SIZE) return 0;
            dataSize -= TLS_CHUNK_SIZE;
            return (dataSize - 1) / (TLS_CHUNK_SIZE - buffer_size) + 1;
        }

        internal override void SaveToStream(IXlsStreamWriter Engine, TSaveData Z1Page, int hash)
        {
            if (fListLog == null) return;

            // The first record, id 2198, carries up to 8223 bytes; this fits in a ushort.
            ushort dsiScript = (ushort)Math.Min(fListLog.Length, TLS_CHUNK_SIZE);
            Engine.MakeVariable(2198, dsiScript);
            Engine.CreatePush(fListLog, dsiScript);

            int dataSize = fListLog.Length - TLS_CHUNK_SIZE;
            int xDeref = dsiScript;
            while (dataSize > 0)
            {
                dsiScript = (ushort)Math.Min(dataSize, TLS_CHUNK_SIZE - buffer_size);
                // The declared length counts buffer_size bytes ahead of the chunk, the same prefix
                // Substitute1 strips when reading.
                Engine.MakeVariable(2175, (ushort)(dsiScript + buffer_size));
                Engine.ExpandNodes(2175);
                Engine.CreatePush(new byte[10], 10);
                Engine.ResetVisited(fListLog, xDeref, dsiScript);
                dataSize -= dsiScript;
                xDeref += dsiScript;
            }
        }

        internal override int TotalStreamSize()
        {
            // The 4 covers the first record's header, and each continue record adds 16: its header
            // plus the 12 prefix bytes. Example: 20000 bytes gives 20000 + 4 + 32 = 20036.
            if (fListLog != null) return TotalDataSize() + 4 + FILE_HEADER_SIZE*GetAllValues();
            return 0;
        }

        internal override int TotalDataSize()
        {
            return (fListLog != null) ? fListLog.Length : 0;
        }

        /// <summary>
        /// Does nothing while bytes are held; EmptyLineLoose or a failed parse clears them so this
        /// method rebuilds them. A standard 2007 theme gets a header only, with a fixed version
        /// value and no XML. Any other theme is written out as XML behind a header that sets only
        /// the record id, so bytes 12 to 15 stay zero and PreserveTag later reads version 0.
        /// </summary>
        internal void GetJson2(TWorkbook od)
        {
            if (fListLog != null) return;

            if (ForwardReader.IsStandard2007)
            {
                fListLog = new byte[FILE_HEADER_SIZE];
                FlexCel.Core.ByteArrayConverter.SetUInt16(fListLog, 0, 2198);
                FlexCel.Core.ByteArrayConverter.SetUInt32(fListLog, buffer_size, 124226L);
            }
            else
            {
                using (var ms = new MemoryStream())
                {
                    using (var lm = new TOpenXmlWriter(ms, true, od.Globals.Xls.XlsxExtraCompatibility, TXlsxNamespaces.ThenOutputIs(false)))
                    {
                        TDrawingMLWriter n = new TDrawingMLWriter(lm, null, od);
                        n.TestBsonNull();
                        n.EmbedResources();
                        n.UpdateContents(true);
                    }

                    fListLog = new byte[ms.Length + FILE_HEADER_SIZE];
                    FlexCel.Core.ByteArrayConverter.SetUInt16(fListLog, 0, 2198);
                    ms.Position = 0;
                    Sh.Read(ms, fListLog, FILE_HEADER_SIZE, (int)ms.Length);
                }
            }
        }

        internal override int RecordId
        {
            get { return 2198; }
        }

        /// <summary>
        /// Each adder passes its field by ref so ForProperty can replace the field itself.
        /// </summary>
        internal void InsertNull(TKeptXmlElement encoder)
        {
            TKeptXmlElementList.ForProperty(ref fDontAllow, encoder);
        }

        internal void CtorFull(TKeptXmlElement encoder)
        {
            TKeptXmlElementList.ForProperty(ref fDontAllowFront, encoder);
        }

        internal void IncludeTest(TKeptXmlElement encoder)
        {
            TKeptXmlElementList.ForProperty(ref fMapQuote, encoder);
        }

        internal void GetRoomType(TKeptXmlElement encoder)
        {
            TKeptXmlElementList.ForProperty(ref fMapQuoteFragmentCache, encoder);
        }

        /// <summary>
        /// Chooses the list by reference identity with the theme's major or minor font; an equal
        /// but distinct font object, or any other font, throws an internal error.
        /// </summary>
        internal void InsertAddEnd(TThemeFont themeFont, TKeptXmlElement encoder)
        {
            if (ReferenceEquals(themeFont, ForwardReader.Elements.FontScheme.MajorFont)) TKeptXmlElementList.ForProperty(ref fLoose, encoder);
            else if (ReferenceEquals(themeFont, ForwardReader.Elements.FontScheme.MinorFont)) TKeptXmlElementList.ForProperty(ref fLooseBSerializer, encoder);
            else XlsMessages.ThrowException(XlsErr.ErrInternal);

        }

        /// <summary>
        /// Clearing the bytes and the version makes the next GetJson2 regenerate the record from
        /// the theme.
        /// </summary>
        internal void EmptyLineLoose()
        {
            ForwardReader.ThemeVersion = 0;
            fListLog = null;
        }

        /// <summary>
        /// The cached record goes through CopyOrNull before it is handed out; the return value
        /// reports whether the version was cached.
        /// </summary>
        public static bool ReadUnicode(int themeVersion, out TThemeRecord asDecorator)
        {
            bool res = fVersionTag.TryGetValue(themeVersion, out asDecorator);
            asDecorator = (TThemeRecord)CopyOrNull(asDecorator, null);
            return res;
        } 
	}
	#endregion

}
