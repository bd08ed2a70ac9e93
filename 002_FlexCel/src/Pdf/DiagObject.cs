/*
 * Writes a font as a Type0 composite font with Identity-H encoding and one CID descendant, so
 * every character is stored as a two-byte code. Text is encoded either directly by ClearPageImpl
 * or, when feature tags are present, through shaping in LoadWordList. Every code written passes
 * through IsSafeFilePath, which records its Unicode value in NewIdentity and its width in
 * Deserializers. Test1x1x1 reserves the object numbers once. SaveToDisk then writes the font
 * dictionaries, the W widths and the ToUnicode stream from what those collectors hold, so codes
 * encoded after it runs appear in neither.
 */
using System;
using System.Text;

namespace FlexCel.Pdf
{
	internal class DiagObject :LeafDerived
	{
		#region  Public Methods 
		/// <summary>
		/// Collects code-to-code-point pairs from IsSafeFilePath; DoMouseDown writes them as the
		/// ToUnicode mapping when TabPage1.BondLengths is null.
		/// </summary>
		private readonly StringUtils NewIdentity;
		/// <summary>
		/// Object numbers reserved by Test1x1x1: InCredOnly is referenced as the FontDescriptor,
		/// FJobStore holds the descendant CID font, TileSize the ToUnicode stream and Envelope that
		/// stream's length. InCredOnly &lt;= 0 means nothing has been reserved yet.
		/// </summary>
		private int InCredOnly;

		private int FJobStore;
		private int TileSize;
		private int Envelope;
		/// <summary>
		/// These two are reserved only when CreateOnly is true, and are passed on to Resize.
		/// </summary>
		private int UpperBound;
		private int VsixNamespace;
		/// <summary>
		/// Collects a width for each written code from IsSafeFilePath; RecenterView writes them as
		/// the DW and W entries.
		/// </summary>
		private readonly Twitter Deserializers;
		/// <summary>
		/// True when the font is written as a TFontSubset.Subset; it changes the BaseFont name and
		/// makes Test1x1x1 reserve two extra objects.
		/// </summary>
		private readonly bool CreateOnly;

		public DiagObject(FlexCel.Core.TUIFont font, int fontIndex, TFontSubset sbs, bool bold, bool italic, AjaxError aPDFVersion, 			FlexCel.Core.TUIFontStyle CurFontStyle, ContextStrings embedded)
			:base(font, fontIndex, bold, italic, aPDFVersion, CurFontStyle, embedded)
		{
			Deserializers = new Twitter();
			NewIdentity = new StringUtils();
			CreateOnly = sbs == TFontSubset.Subset;
		}

		private static string GetPrime()
		{
			return TPdfTokens.GetString(TPdfToken.IdentityHName);
		}
		
		/// <summary>
		/// Inserts a short integer in the buffer in network (big endian) order
		/// </summary>
		internal static void InsertNonce(byte[] Messaging, int IsVariadic, int IsZero)
		{
			// Example: IsZero 0x1234 at IsVariadic 4 stores 0x12 at index 4 and 0x34 at index 5;
			// bits above the low 16 are dropped by the unchecked casts.
			Messaging[IsVariadic + 1] = unchecked((byte) IsZero);
			Messaging[IsVariadic ] = unchecked ((byte)(IsZero >> 8));
		}

		#endregion

		#region  Protected Methods 

		/// <summary>
		/// Shaping is used only when the run has feature tags and Serializer.OnDeactivated()
		/// returns true; otherwise FindSeatType handles the range.
		/// </summary>
		internal override TPlacedGlyphsList LoadWordList(LaunchpadBase HasGetHashCode, int AllVariables, int EllipseOffset, bool ConnectFailure)
		{
			if (HasGetHashCode.HTTOPRIGHT == null || HasGetHashCode.HTTOPRIGHT.Length == 0 || !Serializer.OnDeactivated())
			{
				return FindSeatType(HasGetHashCode, AllVariables, EllipseOffset, ConnectFailure);
			}

			TRunGlyph[] a = AlsoListenTo(HasGetHashCode.Minimize, AllVariables, EllipseOffset);
			return GetIntOptional(a, HasGetHashCode.HTTOPRIGHT, HasGetHashCode.MarkLocalA);
		}

		/// <summary>
		/// Shapes the glyphs, writes each shaped glyph as a two-byte code, and groups consecutive
		/// glyphs that share one positioning offset into TPlacedGlyphs runs. Each run stores its
		/// first glyph's X and Y offset, the sum of nominal widths, and the summed X and Y
		/// advances. All of these are scaled to 1000 units per Serializer.IsBound.
		/// </summary>
		TPlacedGlyphsList GetIntOptional(TRunGlyph[] QBitCount, TFeatureTag[] Pathname, TFeatureTag[] UserMapper)
		{
			TGlyphRun shaper = HeaderKeyPress(QBitCount, Pathname, UserMapper);
			// Glyphs and positions are read only after OnStepComplete, ForWriter and MoveFirst
			// have run, in that order.
			shaper.OnStepComplete();

			ForWriter(shaper);
			
			shaper.MoveFirst();
			
			// Two bytes per shaped glyph; each run's text is later sliced out of this buffer by
			// byte offset.
			byte[] TextStr = new byte[shaper.Count * 2];
			int runStart = 0;

			double sum = 0;
			double xOffset = 0;
			double Glyphs_Length = 0;
			double referenceWidth = 0;
			double extraAdvance = 0;

            TPlacedGlyphsList Percentage = new TPlacedGlyphsList();
			for (int i = 0; i < shaper.Count; i++)
			{
				ushort gid = shaper.GetGlyph(i);

				IsSafeFilePath(TextStr, i * 2, shaper.AppendFormat(i), gid);

				// A run breaks where the offset differs from the previous glyph, or where the
				// previous glyph carried an advance adjustment, so every run can be placed with a
				// single offset.
				bool startsRun = TestDistinctB(shaper, i) || (i > 0 && shaper.GetPosition(i - 1).HasAdvance);
				if (startsRun)
				{
					if (runStart < i)
					{
						// Flushes the run that ends before glyph i; the check skips an empty run
						// when glyph 0 itself starts one.
						Percentage.Vertical.Add(new TPlacedGlyphs(HttpHelpers.ParseElements(TextStr, false, runStart * 2, (i - runStart) * 2), xOffset, Glyphs_Length, sum, referenceWidth, 0, extraAdvance)); 
					}

					// Example: with IsBound 2048, an XOffset of 100 becomes 100 * 1000 / 2048 ≈
					// 48.83 units.
					xOffset = shaper.GetPosition(i).XOffset *  1000.0 / Serializer.IsBound;
					Glyphs_Length = shaper.GetPosition(i).YOffset * 1000.0 /  Serializer.IsBound;
					sum = 0;
					referenceWidth = 0;
					extraAdvance = 0;
				
					runStart = i;
				}

				sum += Serializer.OutlineParams(gid);
				referenceWidth += shaper.GetPosition(i).XAdvance * 1000.0 / Serializer.IsBound;
				extraAdvance += shaper.GetPosition(i).YAdvance * 1000.0 / Serializer.IsBound;
			}
			
			// The last open run is flushed after the loop. With zero glyphs nothing is added and
			// the returned TPlacedGlyphsList is empty.
			if (runStart < shaper.Count)
			{
				Percentage.Vertical.Add(new TPlacedGlyphs(HttpHelpers.ParseElements(TextStr, false, runStart * 2, (shaper.Count - runStart) * 2), xOffset, Glyphs_Length, sum, referenceWidth, 0, extraAdvance)); 
			}

			return Percentage;
		}				

		/// <summary>
		/// Glyph 0 starts a run only if it has an offset; a later glyph does so when its X or Y
		/// offset differs from the previous glyph's.
		/// </summary>
		public static bool TestDistinctB(TGlyphRun ValuePlusOne, int Inches)
		{
			TGlyphPosition current = ValuePlusOne.GetPosition(Inches);
			if (Inches == 0) return current.HasOffset;
			TGlyphPosition previous = ValuePlusOne.GetPosition(Inches - 1);

			return (current.XOffset != previous.XOffset || !(current.YOffset == previous.YOffset));
		}

		/// <summary>
		/// Serializer.SetModuleProps is called before the run is built and Serializer.LookupField
		/// after, so both shaping callers go through the same setup.
		/// </summary>
		private TGlyphRun HeaderKeyPress(TRunGlyph[] CounterHelp, TFeatureTag[] FullUrl, TFeatureTag[] MD5Checksum)
		{
			Serializer.SetModuleProps();
			TGlyphRun W = new TGlyphRun(CounterHelp, FullUrl, MD5Checksum);
			Serializer.LookupField(W);
			return W;
		}

		/// <summary>
		/// Converts LineEnd chars starting at Extensions into two-byte codes, one per code point,
		/// with a surrogate pair consuming two chars but giving one code. Example: three chars
		/// containing one pair allocate 6 bytes, fill 4, and the array is cut to 4.
		/// </summary>
		protected override byte[] ClearPageImpl(string OutputFile, int Extensions, int LineEnd)
		{
			byte[] result = new byte[LineEnd * 2];
			int L = Extensions;
			int K = 0;
			while (L < Extensions + LineEnd)
			{
				if (FlexCel.Core.Installation.DoActivated(OutputFile, L))
				{
					//surrogate pair.
					int c = FlexCel.Core.Installation.ActiveBuffer1(OutputFile, L);
					int gid = Serializer.TestHelp(c, true, BorderColour, StreamMetadata);
					IsSafeFilePath(result, K, new TCodePoints(c), gid);

					K += 2;
					L += 2;
				}
				else
				{
					int gid = Serializer.TestHelp(OutputFile[L], true, BorderColour, StreamMetadata);
					IsSafeFilePath(result, K, new TCodePoints((int)OutputFile[L]), gid);
					K += 2;
					
					L++;
				}
			}

			if (K < result.Length) Array.Resize(ref result, K);
			return result;
		}

	    /// <summary>
	    /// Maps the glyph id to its final code through TabPage1.RotateImageCW and stores that code
	    /// big-endian. It then records the code with its code point for ToUnicode and with the
	    /// glyph's width for W. The checked cast throws OverflowException for a code above 65535.
	    /// </summary>
	    private void IsSafeFilePath(byte[] HasChanged, int Adress, TCodePoints Member2, int GridFSSettings)
	    {
			int l1 = TabPage1.RotateImageCW(GridFSSettings, Member2);
			InsertNonce(HasChanged, Adress, l1);
	        NewIdentity.NotifyResumed(l1, Member2);
	        Deserializers.PopulateStore(checked ((ushort) l1), Serializer.OutlineParams(GridFSSettings));
	    }

		/// <summary>
		/// Same walk as ClearPageImpl, but builds TRunGlyph items (glyph id plus code point) for
		/// shaping. The array is over-allocated at 2 * Mirror and trimmed to the number actually
		/// made.
		/// </summary>
		TRunGlyph[] AlsoListenTo(string MessageLog, int ArrayRank, int Mirror)
		{
			TRunGlyph[] result = new TRunGlyph[2 * Mirror];
			int C = ArrayRank;
			int B = 0;
			while (C < ArrayRank + Mirror)
			{
				if (FlexCel.Core.Installation.DoActivated(MessageLog, C))
				{
					int c = FlexCel.Core.Installation.ActiveBuffer1(MessageLog, C);
                    int gid = Serializer.TestHelp(c, true, BorderColour, StreamMetadata);
					result[B] = new TRunGlyph((ushort) gid, c);
					B++;
					C += 2;
				}
				else
				{
					int gid = Serializer.TestHelp(MessageLog[C], true, BorderColour, StreamMetadata);
					result[B] = new TRunGlyph((ushort)gid , (int)MessageLog[C]);
					B++;
					C += 1;
				}
			}
			if (B < result.Length) Array.Resize(ref result, B);
			return result;
		}

		private void ForWriter(TGlyphRun SecondaryColor)
		{
			Serializer.RequestErrored(SecondaryColor);
		}

		/// <summary>
		/// With feature tags, the text is shaped and the X advances of every glyph but the last are
		/// added to what Serializer.EventEntry returns for the shaped ids. Without them, each char
		/// is looked up directly, and positions flagged by UpperCaseTest get glyph 0 and a true
		/// entry in Mode.
		/// </summary>
		public override double TestDecimal(LaunchpadBase ByNameLookup, bool Sublocation, int Controls, int PassedModules)
		{
            bool[] Mode = new bool[PassedModules];
			int[] Colspan;
            double ImageView = 0;
            if (ByNameLookup.HTTOPRIGHT != null && ByNameLookup.HTTOPRIGHT.Length != 0)
			{
				//Only gpos data needed to get the exact size. gsub data could cause row splitting errors.
				int j = 0;

				TRunGlyph[] l = new TRunGlyph[PassedModules];
				for(int i = 0; i < PassedModules; i++)
				{
					if (!FlexCel.Core.Installation.UpperCaseTest(ByNameLookup.Minimize, i, Controls))
					{
						int b = FlexCel.Core.Installation.ActiveBuffer1(ByNameLookup.Minimize, Controls + i);
						l[j] = new TRunGlyph((ushort)Serializer.TestHelp(b, true, BorderColour, StreamMetadata), b);
						j++;
					}
				}
				if (j < l.Length) Array.Resize(ref l, j);

                TGlyphRun l1 = HeaderKeyPress(l, ByNameLookup.HTTOPRIGHT, ByNameLookup.MarkLocalA);
				l1.OnStepComplete();

				ForWriter(l1);

				l1.MoveFirst();

				// The loop stops one short, so the last glyph's advance is left out of the sum.
				for(int i = 0; i < l1.Count - 1; i++)
				{
					ImageView += l1.GetPosition(i).XAdvance * 1000.0 / Serializer.IsBound;
				}

				Colspan = new int[l1.Count];
				Mode = new bool[l1.Count];

				for(int i = 0; i < Colspan.Length; i++)
				{
					Colspan[i] = l1.GetGlyph(i);
				}
			}
			else
			{
				Colspan = new int[PassedModules];
				Mode = new bool[PassedModules];

				for(int i = 0; i < PassedModules; i++)
				{
					if (FlexCel.Core.Installation.UpperCaseTest(ByNameLookup.Minimize, Controls + i, 0))
					{
						Mode[i] = true;
						Colspan[i] = 0;
					}
					else
					{
						int c = FlexCel.Core.Installation.ActiveBuffer1(ByNameLookup.Minimize, Controls + i);
						Colspan[i] = Serializer.TestHelp(c, true, BorderColour, StreamMetadata);   
					}
				}
			}

			return ImageView + Serializer.EventEntry(Colspan, Sublocation, Mode);
		}

		public override void Test1x1x1(PortFinder HasNext, SimpleMessage DarkColor)
		{
			base.Test1x1x1(HasNext, DarkColor);
			// The guard keeps the reserved numbers fixed across repeated calls, as long as
			// GitLocalConfig returned a positive number for InCredOnly.
			if (InCredOnly <= 0)
			{
				InCredOnly = DarkColor.GitLocalConfig();
				FJobStore = DarkColor.GitLocalConfig();
				TileSize = DarkColor.GitLocalConfig();
				Envelope = DarkColor.GitLocalConfig();

				if (CreateOnly)
				{
					UpperBound = DarkColor.GitLocalConfig();
					VsixNamespace = DarkColor.GitLocalConfig();
				}
			}
		}
		#endregion

		#region  Private Methods 



		private void RecenterView(PortFinder Scopes)
		{
			// DW comes from ExecuteBatch and W from ReadXmlDoc of the collected widths.
			CaseStatement.EnterRunning(Scopes, TPdfToken.DWName, Deserializers.ExecuteBatch());
			CaseStatement.EnumTest(Scopes, TPdfToken.WName, Deserializers.ReadXmlDoc());
		}

		#endregion

		#region  Public Methods 



		/// <summary>
		/// Writes the Type0 dictionary as object LineItems, naming FJobStore as its only descendant
		/// and TileSize as ToUnicode. It then writes the descendant CID font as object FJobStore,
		/// with widths and a FontDescriptor reference to InCredOnly. Last comes the ToUnicode
		/// stream via StopFetcher, and then Resize is called with the reserved numbers.
		/// </summary>
		public override void SaveToDisk(PortFinder IsSslRequired, SimpleMessage IsInfoEnabled)
		{
			ZoomTool.CreateAsync(IsInfoEnabled, IsSslRequired, LineItems);

			CaseStatement.ResumeJob(IsSslRequired);
			CaseStatement.JsonInput3(IsSslRequired, TPdfToken.TypeName, TPdfToken.FontName);
			CaseStatement.JsonInput3(IsSslRequired, TPdfToken.SubtypeName, TPdfToken.Type0Name);

			CaseStatement.EnumTest(IsSslRequired, TPdfToken.BaseFontName, TokenizeNumber(true, CreateOnly));
			CaseStatement.EnumTest(IsSslRequired, TPdfToken.EncodingName, GetPrime());
			CaseStatement.EnumTest(IsSslRequired, TPdfToken.DescendantFontsName, TPdfTokens.GetString(TPdfToken.OpenArray) +
				ZoomTool.TriggerFired(FJobStore) + TPdfTokens.GetString(TPdfToken.CloseArray));

			
			CaseStatement.EnumTest(IsSslRequired, TPdfToken.ToUnicodeName, ZoomTool.TriggerFired(TileSize));
			
			CaseStatement.ChooseNextTest(IsSslRequired);
			ZoomTool.TestFindModulo(IsSslRequired);

			//---------------descendantfonts
			ZoomTool.CreateAsync(IsInfoEnabled, IsSslRequired, FJobStore);

			CaseStatement.ResumeJob(IsSslRequired);
			CaseStatement.JsonInput3(IsSslRequired, TPdfToken.TypeName, TPdfToken.FontName);

			// CIDFontType2 when StartLine is true, CIDFontType0 otherwise.
			TPdfToken denotesSubtype = !StartLine ? TPdfToken.CIDFontType0Name : TPdfToken.CIDFontType2Name;
			CaseStatement.JsonInput3(IsSslRequired, TPdfToken.SubtypeName, denotesSubtype);

			CaseStatement.EnumTest(IsSslRequired, TPdfToken.BaseFontName, TokenizeNumber(true, CreateOnly));
			// CIDSystemInfo and CIDToGIDMap are written as raw token strings, not as key/value
			// pairs through CaseStatement.
			_FILETIME.FromExpression(IsSslRequired, TPdfTokens.GetString(TPdfToken.CIDSystemInfo));

			_FILETIME.FromExpression(IsSslRequired, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));
			RecenterView(IsSslRequired);
			CaseStatement.EnumTest(IsSslRequired, TPdfToken.FontDescriptorName, ZoomTool.TriggerFired(InCredOnly));

			CaseStatement.ChooseNextTest(IsSslRequired);
			ZoomTool.TestFindModulo(IsSslRequired);
			//---------------end descendentfonts

            IsSslRequired.GoForward(IsInfoEnabled);

			StopFetcher(IsSslRequired, IsInfoEnabled);	

			Resize(IsSslRequired, InCredOnly, UpperBound, VsixNamespace, IsInfoEnabled, true, CreateOnly);
		}

		/// <summary>
		/// The stream length is only known once its content is written. So the positions before and
		/// after DoMouseDown are taken, and the difference is written afterwards as object
		/// Envelope; for example 1000 and 1350 give "350".
		/// </summary>
		private void StopFetcher(PortFinder ColorInLow, SimpleMessage RouteResolver)
		{
			ZoomTool.CreateAsync(RouteResolver, ColorInLow, TileSize);
			GoodDest.FromJsonBytes(ColorInLow, Envelope, TokenizeOnly);
			long startPos = ColorInLow.IsStarted;

			bool savedType = ColorInLow.CurrentType;

			// CurrentType is TokenizeOnly only while the content is written; the finally block
			// restores it even if writing throws.
			try
			{
				ColorInLow.CurrentType = TokenizeOnly;
				DoMouseDown(ColorInLow);
			}
			finally
			{
				ColorInLow.CurrentType = savedType;
			}
			long endPos = ColorInLow.IsStarted;
			
			GoodDest.GenerateClass(ColorInLow);
			ZoomTool.TestFindModulo(ColorInLow);
			
			ZoomTool.CreateAsync(RouteResolver, ColorInLow, Envelope);
			_FILETIME.FromExpression(ColorInLow, (endPos - startPos).ToString(System.Globalization.CultureInfo.InvariantCulture));
			ZoomTool.TestFindModulo(ColorInLow);
		}

		private void DoMouseDown(PortFinder AddingSnapshot)
		{
			// Carriage returns are stripped from both fixed parts of the map.
			string RadarH3 = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", "");
			_FILETIME.FromExpression(AddingSnapshot, RadarH3);

			// The mapping comes from TabPage1.BondLengths.ExitCode when BondLengths is set, and
			// from the codes collected by this font otherwise.
			if (TabPage1.BondLengths == null)
			{
				_FILETIME.FromExpression(AddingSnapshot, NewIdentity.AddAsDetail());
			}
			else
			{
				_FILETIME.FromExpression(AddingSnapshot, TabPage1.BondLengths.ExitCode.AddAsDetail());
			}
				
			RadarH3 = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", "");
			_FILETIME.FromExpression(AddingSnapshot, RadarH3);
		}


		/// <summary>
		/// Builds a mask with the first Bibliography bits set, most significant bit first. Example:
		/// 10 gives two bytes, 0xFF then 255 &lt;&lt; 6 truncated to 0xC0. A value of 8 gives a
		/// single 0xFF, and 0 gives a single 0x00 byte.
		/// </summary>
		public override byte[] ClickHandler()
		{
			byte[] result = new byte[(TabPage1.BondLengths.Bibliography - 1) / 8 + 1];
			for (int i = 0; i < result.Length - 1; i++) result[i] = 255;
			
			int bitsInLast = (TabPage1.BondLengths.Bibliography - 1) % 8 + 1;
			
			result[result.Length - 1] = unchecked((byte)(255 << (8 - bitsInLast)));
			return result;
		}

		#endregion
	}
}
