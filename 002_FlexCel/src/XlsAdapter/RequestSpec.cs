/*
 * Holds a theme stored as record 2198. Mapped2 keeps the raw bytes: a 16-byte header whose int at
 * offset 12 is the theme version, then a payload read with TOpenXmlReader into the TTheme in
 * LeftNullLifted. MarshalAsI4 first looks the version up in a static table of default themes, read
 * once from an embedded zip, and parses the bytes only when no default matches. On write,
 * SimpleLinq splits Mapped2 into a first record and continuation records. CachedVarName rebuilds
 * Mapped2 from the theme when the bytes are null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class RequestSpec: OneRowTable
	{
		/// <summary>
		/// Leaves Mapped2 null; BuildKey uses this for the default themes, which keep no raw bytes.
		/// </summary>
		internal RequestSpec()
		{
			LeftNullLifted = new TTheme();
		}

		/// <summary>
		/// Example: if the header version is already in the default table, that table entry is
		/// returned and neither the payload nor the continuations are parsed.
		/// </summary>
		public static RequestSpec MarshalAsI4(byte[] UriFormatText, TSheetOptionsRecord IListProperty, ModuleSecurity IdHack)
		{
			if (EmitAttribute(AjaxRequest(UriFormatText), out var flag))
			{
				return flag;
			}
			return new RequestSpec(UriFormatText, IListProperty, IdHack);
		}

        internal RequestSpec(byte[] ConfigManager, TSheetOptionsRecord StartTag, ModuleSecurity TypeRequested)
        {
            // IsNextToMargin reads the version and payload from Mapped2, so Mapped2 must be
            // assigned before it is called.
            LeftNullLifted = null;
            Mapped2 = ConfigManager;
            IsNextToMargin(StartTag, TypeRequested);
        }

        /// <summary>
        /// Copy constructor used by SetExpandedSql: the theme goes through Clone, the byte array is
        /// cloned, and each Publicize value is passed through Alternating.
        /// </summary>
        private RequestSpec(TTheme CreationTime, byte[] SelectedThread, Publicize Recipients, Publicize AlsoInPath, Publicize RequiredArity, Publicize Subdomain, Publicize LeftExpression, Publicize NotNullTwo)
        {
            if (CreationTime == null)
            {
                LeftNullLifted = null;
            }
            else
            {
                LeftNullLifted = CreationTime.Clone();
            }
            if (SelectedThread == null)
            {
                Mapped2 = null;
            }
            else
            {
                Mapped2 = (byte[])SelectedThread.Clone();
            }
            NextId = Publicize.Alternating(Recipients);
            ExecutionDelay = Publicize.Alternating(AlsoInPath);
            Unreserved = Publicize.Alternating(RequiredArity);
            FauxUsername = Publicize.Alternating(Subdomain);
            ChunkPool = Publicize.Alternating(LeftExpression);
            SetOnly = Publicize.Alternating(NotNullTwo);
        }

        private void IsNextToMargin(TSheetOptionsRecord SensorDataType, ModuleSecurity InQueryString)
        {
            // The theme starts empty but tagged with the header version, so a skipped or failed
            // parse still leaves a theme in place.
            LeftNullLifted = new TTheme();
            LeftNullLifted.ThemeVersion = AjaxRequest(Mapped2);
            // Continuations are appended before parsing; otherwise the reader would see only the
            // first record's share of the payload.
            DestroyIcon(SensorDataType);
            // With 16 bytes or fewer there is only a header and nothing to parse.
            if (Mapped2 != null && Mapped2.Length > TokenScope)
            {
                try
                {
                    using MemoryStream input = new MemoryStream(Mapped2, TokenScope, Mapped2.Length - TokenScope);
                    bool fileWasClosed = false;
                    using TOpenXmlReader mgr = new TOpenXmlReader(input, false, null, string.Empty, TExcelFileErrorActions.All, false, true, ref fileWasClosed);
                    InQueryString.SetNextNode(mgr, null).IsLabel(this, usePlaceholderFont: true);
                }
                catch (FlexCelException)
                {
                    // On a parse error the partly filled theme is replaced, and the raw bytes are
                    // dropped so that CachedVarName rebuilds them from the theme.
                    LeftNullLifted = new TTheme();
                    LeftNullLifted.ThemeVersion = AjaxRequest(Mapped2);
                    Mapped2 = null;
                }
            }
		}

		private static int AjaxRequest(byte[] SomeOtherValue)
		{
			// Returns 0 when the array is null or shorter than the 16-byte header; otherwise it
			// returns the value StartAttaching reads at offset 12.
			if (SomeOtherValue != null && SomeOtherValue.Length >= 16)
			{
				return (int)FlexCel.Core.FakeRegistry.StartAttaching(SomeOtherValue, 12);
			}
			return 0;
		}

        /// <summary>
        /// Fills Mirror. Each format that has a bundled theme file is parsed into a RequestSpec
        /// with no raw bytes and stored under its theme version. A later format with the same
        /// version replaces the earlier entry.
        /// </summary>
        private static Dictionary<int, RequestSpec> BuildKey()
        {
            Dictionary<int, RequestSpec> dictionary = new Dictionary<int, RequestSpec>();
            using (TZippyReader tZippyReader = new TZippyReader(useMultiThread: true))
            {
                Stream Src = BindingProxy.HandleWhere().GetManifestResourceStream("FlexCel.XlsAdapter.EmptyThemes.zip");
                tZippyReader.Open(Src, shouldCloseSource: true);
                TExcelFileFormat[] array = (TExcelFileFormat[])MainForm.BlogCodeSample(typeof(TExcelFileFormat));
                foreach (TExcelFileFormat themeVersion in array)
                {
                    string file = ClassFinish(themeVersion);
                    if (file != null)
                    {
                        using (Stream ds = tZippyReader.GetFile(file))
                        {
                            using MemoryStream stream = new MemoryStream((int)ds.Length + 16);
                            TypeDefinition.SetColorBgra(ds, stream);
                            stream.Position = 0L;
                            using TOpenXmlReader mgr = TOpenXmlReader.OperatorIs(stream, onlyEncrypted: false);
                            StubHandler stubHandler = CastEnumerator.TheRegistry.SetNextNode(mgr, null);
                            RequestSpec requestSpec = new RequestSpec();
                            stubHandler.IsLabel(requestSpec, usePlaceholderFont: false);
                            // The version comes from the format rather than from a header, because
                            // these entries have no Mapped2.
                            requestSpec.LeftNullLifted.ThemeVersion = TTheme.GetThemeVersion(themeVersion);
                            dictionary[requestSpec.LeftNullLifted.ThemeVersion] = requestSpec;
                        }
                    }
                }
            }
            return dictionary;
        }

        private static string ClassFinish(TExcelFileFormat UseXmlEncoding)
        {
            // v2003 and v2007 have no bundled file and are skipped; any unlisted format is
            // reported as ErrInternal.
            switch (UseXmlEncoding)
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
                default:
                    InputArg.TransformUri(XlsErr.ErrInternal);
                    return null;
            }
        }

        /// <summary>
        /// Appends each continuation record in the FallbackValue chain to Mapped2, skipping its
        /// first 12 bytes. Example: an 8223-byte Mapped2 with continuations of 8223 and 100 bytes
        /// becomes 8223 + 8211 + 88 = 16522 bytes.
        /// </summary>
        private void DestroyIcon(TSheetOptionsRecord DateTime2)
        {
            TSheetOptionsRecord s = DateTime2;
            int num = 0;
            while (s != null)
            {
                // A continuation shorter than its 12-byte prefix is reported as ErrExcelInvalid.
                if (s.NextPos.Length < 12)
                {
                    InputArg.TransformUri(XlsErr.ErrExcelInvalid);
                }
                num += s.NextPos.Length - 12;
                s = s.FallbackValue;
            }
            // With no chain, or only 12-byte continuations, Mapped2 is left as it is.
            if (num != 0)
            {
                byte[] destinationArray = new byte[Mapped2.Length + num];
                Array.Copy(Mapped2, 0, destinationArray, 0, Mapped2.Length);
                s = DateTime2;
                int num2 = Mapped2.Length;
                while (s != null)
                {
                    Array.Copy(s.NextPos, 12, destinationArray, num2, s.NextPos.Length - 12);
                    num2 += s.NextPos.Length - 12;
                    s = s.FallbackValue;
                }
                Mapped2 = destinationArray;
            }
        }

		protected override OneRowTable SetExpandedSql(ServiceControl BaseAdress)
		{
			return new RequestSpec(LeftNullLifted, Mapped2, NextId, ExecutionDelay, Unreserved, FauxUsername, ChunkPool, SetOnly);
		}

        /// <summary>
        /// Counts the continuation records needed to write Mapped2. The first record carries 8223
        /// bytes and each continuation 8211. Example: 20000 bytes leaves 11777, and (11777 - 1) /
        /// 8211 + 1 = 2.
        /// </summary>
        internal int OpenUndoGroup()
        {
            int num = Mapped2.Length;
            if (num <= 8223)
            {
                return 0;
            }
            num -= 8223;
            return (num - 1) / 8211 + 1;
        }

        internal override void SimpleLinq(PutUserData OnSerializing, AfterMapAction UserID, int DataPath)
        {
            if (Mapped2 == null)
            {
                return;
            }
            // The first record, 2198, carries up to 8223 bytes. For 20000 bytes the loop then
            // writes 8211 bytes from offset 8223 and 3566 bytes from offset 16434.
            ushort num = (ushort)Math.Min(Mapped2.Length, 8223);
            OnSerializing.RaiseEvent(2198, num);
            OnSerializing.PopContext(Mapped2, num);
            int num2 = Mapped2.Length - 8223;
            int num3 = num;
            while (num2 > 0)
            {
                num = (ushort)Math.Min(num2, 8211);
                // The declared length counts 12 bytes ahead of the data: what AddNamespace writes,
                // plus 10 zero bytes.
                OnSerializing.RaiseEvent(2175, (ushort)(num + 12));
                OnSerializing.AddNamespace(2175);
                OnSerializing.PopContext(new byte[10], 10);
                OnSerializing.EnterBusy(Mapped2, num3, num);
                num2 -= num;
                num3 += num;
            }
        }

		internal override int TestWriteByte()
		{
            if (Mapped2 != null)
            {
                // Written size: the data, 4 bytes for the first record's header and 16 more per
                // continuation. Example: 20000 bytes with 2 continuations gives 20036.
                return MakeRequest() + 4 + 16 * OpenUndoGroup();
            }
            return 0;
		}

		internal override int MakeRequest()
		{
            if (Mapped2 != null)
            {
                return Mapped2.Length;
            }
            return 0;
		}

        internal void CachedVarName(ReaderBase CloseOutput)
        {
            // Existing raw bytes are kept; they are rebuilt only when null, as after AddPostRoute
            // or a failed parse.
            if (Mapped2 != null)
            {
                return;
            }
            // A standard 2007 theme is stored as a bare 16-byte header with no payload, which
            // IsNextToMargin does not try to parse.
            if (LeftNullLifted.IsStandard2007)
            {
                Mapped2 = new byte[16];
                FlexCel.Core.FakeRegistry.TestArgb(Mapped2, 0, 2198);
                FlexCel.Core.FakeRegistry.Test3655Case4(Mapped2, 12, 124226L);
                return;
            }
            using MemoryStream memoryStream = new MemoryStream();
            using (TConstantToken writer = new TConstantToken(memoryStream, true, CloseOutput.Outputs.CallbackUrl.XlsxExtraCompatibility, LastfmBase.GetScanner(false)))
            {
                WritePrepares writePrepares = new WritePrepares(writer, null, CloseOutput);
                writePrepares.AssertInstance();
                writePrepares.Clear2();
                writePrepares.LookupIndexers(true);
            }
            if (CloneStampTool.OnInlineSByte())
            {
                byte[] array = memoryStream.ToArray();
                Mapped2 = new byte[array.Length + 16];
                FlexCel.Core.FakeRegistry.TestArgb(Mapped2, 0, 2198);
                Array.Copy(array, 0, Mapped2, 16, array.Length);
                memoryStream.Read(Mapped2, 16, (int)memoryStream.Length);
            }
            else
            {
                Mapped2 = new byte[memoryStream.Length + 16];
                FlexCel.Core.FakeRegistry.TestArgb(Mapped2, 0, 2198);
                memoryStream.Position = 0L;
                memoryStream.Read(Mapped2, 16, (int)memoryStream.Length);
            }
        }

        internal override int Repeatinterval
        {
            get
            {
                // This is the same id written at the start of the header and used for the first
                // record in SimpleLinq.
                return 2198;
            }
        }

        internal void Test1Handler(LeafPointer SelectedIndex)
        {
            // Each of the four handlers below updates one Publicize field in place through
            // AsInt64.
            Publicize.AsInt64(ref NextId, SelectedIndex);
        }

        internal void AppendMethod(LeafPointer PaddingRight)
        {
            Publicize.AsInt64(ref ExecutionDelay, PaddingRight);
        }

        internal void GetFieldIndex(LeafPointer HttpBadGateway)
        {
            Publicize.AsInt64(ref Unreserved, HttpBadGateway);
        }

        internal void EncryptWith(LeafPointer SelectionPath)
        {
            Publicize.AsInt64(ref FauxUsername, SelectionPath);
        }

        internal void EqualKey(TThemeFont ExpandedIcon, LeafPointer BytesSent)
        {
            // The field is chosen by reference identity with the theme's major or minor font; any
            // other font object is reported as ErrInternal.
            if (ReferenceEquals(ExpandedIcon, LeftNullLifted.Elements.FontScheme.MajorFont))
            {
                Publicize.AsInt64(ref ChunkPool, BytesSent);
            }
            else if (ReferenceEquals(ExpandedIcon, LeftNullLifted.Elements.FontScheme.MinorFont))
            {
                Publicize.AsInt64(ref SetOnly, BytesSent);
            }
            else
            {
                InputArg.TransformUri(XlsErr.ErrInternal);
            }
        }

        internal void AddPostRoute()
        {
            // Clearing the version and raw bytes makes the next CachedVarName call rebuild them
            // from the current theme.
            LeftNullLifted.ThemeVersion = 0;
            Mapped2 = null;
        }

        public static bool EmitAttribute(int IsProbingOnly, out RequestSpec NumberMoved)
        {
            // The result tells whether Mirror holds the version; the value found, or null, goes
            // through AssignSetting before it is handed out.
            bool result = Mirror.TryGetValue(IsProbingOnly, out NumberMoved);
            NumberMoved = (RequestSpec)AssignSetting(NumberMoved, null);
            return result;
        }

		/// <summary>
		/// Size of the header in front of the theme payload in Mapped2.
		/// </summary>
		private const int TokenScope = 16;

		/// <summary>
		/// Size of the prefix before the data in each continuation record.
		/// </summary>
		private const int CallerMask = 12;

		/// <summary>
		/// Largest data block written in the first record.
		/// </summary>
		private const int FirstPrimitive = 8223;

		/// <summary>
		/// Default themes keyed by theme version, built by BuildKey when the type is initialized.
		/// </summary>
		private static readonly Dictionary<int, RequestSpec> Mirror = BuildKey();

		/// <summary>
		/// One of six values kept per theme; they are set by the handler methods and copied by the
		/// copy constructor.
		/// </summary>
		internal Publicize NextId;

		internal Publicize ExecutionDelay;

		internal Publicize Unreserved;

		internal Publicize FauxUsername;

		internal Publicize ChunkPool;

		internal Publicize SetOnly;

		/// <summary>
		/// Raw record bytes, including the 16-byte header, with continuation data appended; null
		/// for default themes and after AddPostRoute.
		/// </summary>
		internal byte[] Mapped2;

		/// <summary>
		/// Parsed theme; its ThemeVersion is taken from the header value, or from the format for
		/// defaults.
		/// </summary>
		internal TTheme LeftNullLifted;
    }
}
