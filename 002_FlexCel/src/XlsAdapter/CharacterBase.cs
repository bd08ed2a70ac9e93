/*
 * Holds a workbook theme both as raw record bytes (a 16-byte header followed by the theme payload)
 * and as a parsed TTheme, and holds a list that keeps a value-to-index map for fast lookup. Themes
 * are built by parsing incoming bytes, or are copied from defaults loaded once per file format
 * from an embedded zip. When a theme is read, the payloads of its continuation records are
 * appended before parsing. When it is written, the bytes are split into a Theme record plus
 * ContinueFrt12 records, and the size methods use the same split. MenuButton shifts its map's
 * indices on every insert and delete so they stay in step with the list.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region ExcelThemes
	internal class EffectData : ItemsSample
	{
		#region Consts
		/// <summary>
		/// Length of the header in front of the theme payload; only bytes past it are parsed. It is
		/// also the per-continuation overhead used in InitToolbar.
		/// </summary>
		private const int MaxRadix = 16;
		/// <summary>
		/// Offset of the version UInt32 inside the header, and also the number of header bytes
		/// dropped from each continuation record's data.
		/// </summary>
		private const int SdkVersion = 12;
		/// <summary>
		/// Largest payload carried by the first Theme record; the rest goes into continuations.
		/// </summary>
		private const int NewSym = 8223;
		#endregion

		#region Static methods
		private static readonly Dictionary<int, EffectData> TextContent = Test2x3();
		/// <summary>
		/// When the version in the header matches a cached default, that default is returned and
		/// the bytes, continuation list and settings are not parsed.
		/// </summary>
		public static EffectData CreateEngine(byte[] ForeachToken, DebuggerObject EqualsSign, SomeSettings Fulltrack)
		{
			if (ToSnapshot(WriteStreamAcl(ForeachToken), out EffectData ret))
				return ret;

			return new EffectData(ForeachToken, EqualsSign, Fulltrack);
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Used for the cached defaults, which the reader fills afterwards.
		/// </summary>
		internal EffectData()
		{
			Parms = new FlexCel.Core.TTheme();
		}

		internal EffectData(byte[] SubNarf, DebuggerObject RunningSince, SomeSettings OtherSub)
		{
			Parms = null;
			this.AvgSentiment = SubNarf;
			AreNotSame(RunningSince, OtherSub);
		}

		/// <summary>
		/// Clones the theme and the byte array, so a copy and its source do not share them.
		/// </summary>
		private EffectData(FlexCel.Core.TTheme MessageId, byte[] VisibleObjects, LeafChar IsNative, LeafChar InstanceType, LeafChar NoSkipPrompt, LeafChar QBitCount, LeafChar LastWarning, LeafChar DefaultObject)
		{
			if (MessageId == null)
				Parms = null;
			else
				Parms = MessageId.Clone();

			if (VisibleObjects == null)
				this.AvgSentiment = null;
			else
				this.AvgSentiment = (byte[])VisibleObjects.Clone();
			InsertUtilRaw = LeafChar.BindSingle(IsNative);
			Working = LeafChar.BindSingle(InstanceType);
			CenterBefore = LeafChar.BindSingle(NoSkipPrompt);
			NoBody = LeafChar.BindSingle(QBitCount);
			ReturnUrlKey = LeafChar.BindSingle(LastWarning);
			MyOpenId = LeafChar.BindSingle(DefaultObject);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Reads each format's theme XML from the embedded zip into memory, parses it into a fresh
		/// EffectData and keys it by the ThemeVersion for that format. Formats sharing a version
		/// overwrite earlier entries.
		/// </summary>
		private static System.Collections.Generic.Dictionary<int, EffectData> Test2x3()
		{
			Dictionary<int, EffectData> ret = new Dictionary<int, EffectData>();
			using (TZippyReader zp = new TZippyReader(true))
			{
				System.IO.Stream resStream = FlexCel.Core.AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.EmptyThemes.zip");
				if (resStream == null)
					FlxMessages.ThrowException(FlxErr.ErrInternal);

				zp.Open(resStream, true);

				foreach (TExcelFileFormat fileFormat in FlexCel.Core.TypeIcon.EnumGetValues<TExcelFileFormat>())
				{
					string fileName = LiftExpression(fileFormat);
					if (fileName == null) continue;

					using (System.IO.Stream fs = zp.GetFile(fileName))
					{
						using (System.IO.MemoryStream ms = new System.IO.MemoryStream((int)fs.Length + 16))
						{
							Sh.CopyStream(fs, ms);
							// CopyStream leaves the position at the end, so it must be rewound
							// before parsing.
							ms.Position = 0;
      
							using (MemberCache memCache = MemberCache.GetAliases(ms, false))
							{
								Job1Listener thp = CV_ptrmode.CompileLock.AllocConsole(memCache, null);
								EffectData et = new EffectData();
								thp.FindWord1(et, false);
								et.Parms.ThemeVersion = FlexCel.Core.TTheme.GetThemeVersion(fileFormat);
								ret[et.Parms.ThemeVersion] = et;
							}
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Formats without office themes give null and are skipped by the caller. v2021 reuses the
		/// 2019 file, and an unlisted format throws.
		/// </summary>
		private static string LiftExpression(TExcelFileFormat BookMeeting)
		{
			switch (BookMeeting)
			{
				case TExcelFileFormat.v2003:
				case TExcelFileFormat.v2007:
					return null; //No office themes in these versions.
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
		/// Order matters: the version is read from the header first, continuation data is then
		/// appended, and only after that is the payload after the 16-byte header parsed.
		/// </summary>
		private void AreNotSame(DebuggerObject ControllerType, SomeSettings IsSane)
		{
			Parms = new FlexCel.Core.TTheme();
			Parms.ThemeVersion = WriteStreamAcl(AvgSentiment);

			EmptyIsNull(ControllerType);

			// An array of exactly 16 bytes has only a header, so there is nothing to parse.
			if (AvgSentiment != null && AvgSentiment.Length > MaxRadix)
			{
				try
				{
					using (System.IO.MemoryStream ms = new System.IO.MemoryStream(AvgSentiment, MaxRadix, AvgSentiment.Length - MaxRadix))
					{
						bool protection = false;
                        using (var memCache = new MemberCache(ms, false, (FakeLogger)null, String.Empty, TExcelFileErrorActions.All, false, true, ref protection))
						{
							IsSane.AllocConsole(memCache, null).FindWord1(this, true);
						}
					}
				}
				catch(FlexCelException)
				{
					//In some cases, excel gave corrupt theme files, but was still able to read them.
					//Ignore the file with unknown content.
					Parms = new FlexCel.Core.TTheme();
					Parms.ThemeVersion = WriteStreamAcl(AvgSentiment);
					AvgSentiment = null;
				}
			}
		}

		/// <summary>
		/// Returns 0 for null or for arrays shorter than the header, e.g. a 10-byte array gives 0.
		/// </summary>
		private static int WriteStreamAcl(byte[] InstructFile)
		{
			if (InstructFile != null && InstructFile.Length >= MaxRadix)
				return (int)FlexCel.Core.ByteArrayOps.GetUInt32(InstructFile, SdkVersion);

			return 0;
		}

		/// <summary>
		/// Makes two passes over the Loadsize chain. The first sums each record's data minus its
		/// 12-byte header and throws on shorter records; the second copies. Example: 8223 bytes
		/// plus continuations of 112 and 62 bytes gives 100 + 50 = 150 extra, so the new array is
		/// 8373 bytes.
		/// </summary>
		private void EmptyIsNull(DebuggerObject CryptoKey)
		{
			DebuggerObject hdr = CryptoKey;

			int len = 0;
			while (hdr != null)
			{
				if (hdr.DirtyBaseText.Length < SdkVersion)
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

				len += hdr.DirtyBaseText.Length - SdkVersion;
				hdr = hdr.Loadsize;
			}

			// With no continuation data the array stays as it is, even when null.
			if (len == 0) return;

			byte[] newData = new byte[AvgSentiment.Length + len];
			Array.Copy(AvgSentiment, 0, newData, 0, AvgSentiment.Length);

			hdr = CryptoKey;
			int pos = AvgSentiment.Length;
			while (hdr != null)
			{
				Array.Copy(hdr.DirtyBaseText, SdkVersion, newData, pos, hdr.DirtyBaseText.Length - SdkVersion);
				pos += hdr.DirtyBaseText.Length - SdkVersion;
				hdr = hdr.Loadsize;
			}
			AvgSentiment = newData;
		}
		#endregion

		#region ITRaceable Members

		protected override ItemsSample SetPluralizer(CreateBug RegexValidator)
		{
			return new EffectData(Parms, AvgSentiment, InsertUtilRaw, Working, CenterBefore, NoBody, ReturnUrlKey, MyOpenId);
		}

		#endregion

		#region Internal Properties
		internal byte[] AvgSentiment;
		internal LeafChar InsertUtilRaw, Working, CenterBefore, NoBody, ReturnUrlKey, MyOpenId;
		#endregion

		internal FlexCel.Core.TTheme Parms;

		/// <summary>
		/// Gives the number of ContinueFrt12 records GetProfile will emit, by ceiling division of
		/// the bytes beyond 8223 into chunks of 8211. Example: 20000 bytes leaves 11777, so (11776
		/// / 8211) + 1 = 2. A length of 8223 or less gives 0.
		/// </summary>
		internal int IsReady()
		{
			int nParams = AvgSentiment.Length;
			const int maxFirst = 8211;

			if (nParams <= NewSym)
				return 0;

			nParams -= NewSym;

			return (nParams - 1)/ maxFirst + 1;
		}

		/// <summary>
		/// Writes nothing when there are no raw bytes.
		/// </summary>
		internal override void GetProfile(MessageOpcode AnotherValue, AMapEntry RemoteTrim, int HeaderView)
		{
			if (AvgSentiment == null) return;

			ushort recSize = (ushort)Math.Min(AvgSentiment.Length, NewSym);
			AnotherValue.CharTest1((int)XlsRecords.Theme, recSize);
			AnotherValue.CleanUp(AvgSentiment, recSize);
			int remaining = AvgSentiment.Length - NewSym;
			int offset = recSize;

			while (remaining > 0)
			{
				const int maxRemaining = 8211;

				recSize = (ushort)Math.Min(remaining, maxRemaining);
				// The declared size is the chunk plus 12, matching the 12 header bytes EmptyIsNull
				// strips from each continuation on reading.
				AnotherValue.CharTest1((int)XlsRecords.ContinueFrt12, (ushort)(recSize + 12));
				AnotherValue.OnValueChanged((int)XlsRecords.ContinueFrt12);
				AnotherValue.CleanUp(new byte[4 + 6], 10);
				AnotherValue.SetExpandedSql(AvgSentiment, offset, recSize);

				remaining -= recSize;
				offset += recSize;
			}
		}

		/// <summary>
		/// Adds a 4-byte header for the first record and 16 bytes per continuation. Example: 20000
		/// bytes gives 20000 + 4 + 16 × 2 = 20036.
		/// </summary>
		internal override int InitToolbar()
		{
			if (AvgSentiment == null) return 0;
			return GetTsiToken() + 4 + MaxRadix * IsReady();
		}

		internal override int GetTsiToken()
		{
			if (AvgSentiment != null) return AvgSentiment.Length;
			return 0;
		}

		/// <summary>
		/// Does nothing if raw bytes already exist. A standard 2007 theme gets a header-only array
		/// holding the record id and a fixed version. Any other theme is serialized to XML behind a
		/// header whose version bytes stay zero.
		/// </summary>
		internal void TraceDataTests(NamingRule DnsSafeHost)
		{
			if (AvgSentiment != null) return;

			if (Parms.IsStandard2007)
			{
				AvgSentiment = new byte[MaxRadix];
				FlexCel.Core.ByteArrayOps.SetUInt16(AvgSentiment, 0, (ushort)XlsRecords.Theme);
				FlexCel.Core.ByteArrayOps.SetUInt32(AvgSentiment, SdkVersion, 124226);
			}
			else
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
				{
					using (var xw = new ViewRenderer(ms, true, DnsSafeHost.IsNullableType.CreatingStream.XlsxExtraCompatibility, CapturedKind.LookupMethod(false)))
					{
						TypeDefProps txw = new TypeDefProps(xw, null, DnsSafeHost);
						txw.RenewLease();
						txw.AddAssemblies();
						txw.GetMessage(true);
					}
					// The stream is read only after the writer's using block ends, so everything
					// the writer buffered has been flushed into it.
					AvgSentiment = new byte[ms.Length + MaxRadix];
					FlexCel.Core.ByteArrayOps.SetUInt16(AvgSentiment, 0, (ushort)XlsRecords.Theme);
					ms.Position = 0;
					Sh.Read(ms, AvgSentiment, MaxRadix, (int)ms.Length);
				}
			} 
		}

		internal override int InterfaceName
		{
			get {return (int)XlsRecords.Theme;}
		}

		/// <summary>
		/// Like the next three methods, this passes one of the stored LeafChar fields by reference
		/// to LeafChar.HandleInclude.
		/// </summary>
		internal void GetTfPos(CachedResource ErrorSubcode)
		{
			LeafChar.HandleInclude(ref InsertUtilRaw, ErrorSubcode);
		}

		internal void PathCulture(CachedResource StatusUrl)
		{
			LeafChar.HandleInclude(ref Working, StatusUrl);
		}

		internal void ParseSpecs(CachedResource ButtonToolTip)
		{
			LeafChar.HandleInclude(ref CenterBefore, ButtonToolTip);
		}

		internal void EmptyIndexer(CachedResource KeyVals)
		{
			LeafChar.HandleInclude(ref NoBody, KeyVals);
		}

		/// <summary>
		/// Compares by reference through object casts, so only the exact major or minor font
		/// instances of the current Parms are accepted. Any other instance throws, even one equal
		/// in value.
		/// </summary>
		internal void GetNextFolding(FlexCel.Core.TThemeFont IsDefaultPort, CachedResource RunTicks)
		{
			if ((object)IsDefaultPort == (object)Parms.Elements.FontScheme.MajorFont)
			{
				LeafChar.HandleInclude(ref ReturnUrlKey, RunTicks);
				return;
			}

			if ((object)IsDefaultPort == (object)Parms.Elements.FontScheme.MinorFont)
			{
				LeafChar.HandleInclude(ref MyOpenId, RunTicks);
				return;
			}
			XlsMessages.ThrowException(XlsErr.ErrInternal);
		}

		/// <summary>
		/// Clears the version and raw bytes, so GetProfile writes nothing and both size methods
		/// return 0.
		/// </summary>
		internal void EmitArrayStore()
		{
			Parms.ThemeVersion = 0;
			AvgSentiment = null;
		}

		#region ITRaceable Members

		/// <summary>
		/// The looked-up entry, or null on a miss, passes through ItemsSample.CreateMatch before it
		/// is returned. The result reports only whether the lookup succeeded.
		/// </summary>
		public static bool ToSnapshot(int ValueAsInt, out EffectData ConceptId)
		{
            bool ret = TextContent.TryGetValue(ValueAsInt, out ConceptId);
			ConceptId = (EffectData)(object)ItemsSample.CreateMatch(ConceptId, null);
			return ret;
		}
		#endregion
	}
	#endregion

	#region Excel 12 hlinks
	/// <summary>
	/// MenuButton is an implementation of ImageTag designed for very fast searching.
	/// </summary>
	internal class MenuButton : ImageTag<DirtyFlagMap>
	{
		/// <summary>
		/// Maps each value to its current index in the list, and must be updated on every insert
		/// and delete.
		/// </summary>
		private readonly ConnegEndpoint AnchorTree = new ConnegEndpoint();

        /// <summary>
        /// Finds the position of a value, adding it at the end if it is not there.
        /// </summary>
        /// <param name="BreakAfter">Value to search for.</param>
        /// <param name="IntoVariable">True if the value was found, false otherwise.</param>
        /// <returns>The position of the value.</returns>
		internal int PopScanbeam(DirtyFlagMap BreakAfter, out bool IntoVariable)
        {
			IntoVariable = true;
			int ret = -1;

			// On a miss the value is added through UpdateRules and reported at index RestCMD - 1.
			if (AnchorTree.TryGetValue(BreakAfter, out ret)) return ret;

			UpdateRules(BreakAfter);

			IntoVariable = false;
			return RestCMD - 1;
        }

        /// <summary>
        /// Adds a value at a position.
        /// </summary>
        /// <param name="ForToken">Value to add.</param>
        /// <param name="PointerRank">Position where the value goes.</param>
		internal override void AddTime(DirtyFlagMap ForToken, int PointerRank)
        {
			base.AddTime(ForToken, PointerRank);
			// Shifts the existing indices before recording the new one, so the new entry is not
			// shifted too. Example: inserting at 2 moves entries 2 and 3 to 3 and 4, then maps the
			// value to 2.
			if (PointerRank < RestCMD - 1)
				GetEngine(PointerRank, 1);

			AnchorTree[ForToken] = PointerRank;
        }
        
        /// <summary>
        /// Deletes a value.
        /// </summary>
        /// <param name="NumberOfErrors">Value to remove.</param>
        /// <param name="ZipFileName">Position where the value is.</param>
		internal override void StartReceiving(DirtyFlagMap NumberOfErrors, int ZipFileName)
        {
			base.StartReceiving(NumberOfErrors, ZipFileName);
			if (AnchorTree.Count == 0) return;

			DirtyFlagMap value = NumberOfErrors;
			// Only indices after the removed one move down, because the shift starts at
			// ZipFileName + 1. WriteIndent is then skipped unless the value is recorded at exactly
			// the removed index.
			if (ZipFileName <= RestCMD)
                GetEngine(ZipFileName + 1, -1);

			if (AnchorTree.TryGetValue(value, out int pos) && pos == ZipFileName)
				AnchorTree.WriteIndent(value, this, ZipFileName);
		}

        /// <summary>
        /// Adds AddressExample to every index at or above NumParams. It loops over a copy of the
        /// keys so that values can be changed during the loop.
        /// </summary>
        private void GetEngine(int NumParams, int AddressExample)
        {
			foreach (DirtyFlagMap s in new List<DirtyFlagMap>(AnchorTree.Keys))
			{
				if (AnchorTree[s] >= NumParams)
					AnchorTree[s] += AddressExample;
			}
		}
	}
	#endregion
}
