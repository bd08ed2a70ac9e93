/*
 * Writes fonts into PDF output and measures text in them. ScriptFixture handles an embedded font
 * as a composite font with two-byte glyph codes. It turns strings into glyph codes, splits shaped
 * text into runs with their own offsets, and logs each used glyph's Unicode mapping and width as
 * it goes. After MakeArrayType reserves object numbers, FetchChildren writes the font, descendant
 * font, ToUnicode stream and length objects, using the data gathered during encoding. LambdaMethod
 * handles a non-embedded standard font with one-byte codes, a width table and optional kerning
 * pairs. NotReallyAView pairs an int with a ushort.
 */
using FlexCel.Core;
using System;
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Glyph codes are written big-endian, two bytes each. OffParent and Arguments fill up while
	/// text is encoded, so they must be complete before FetchChildren runs.
	/// </summary>
	internal class ScriptFixture : JSONHelper
	{
		/// <summary>
		/// Collects glyph-code-to-Unicode entries from TestGeoNear; Given1 writes them as the CMap
		/// ranges when DispatchFn.MetaReadRoles is null.
		/// </summary>
		private readonly TToUnicodeMap OffParent;
		/// <summary>
		/// Collects each written glyph code with its width; Deregister writes them as the DW and W
		/// entries.
		/// </summary>
		private readonly DateBuilder Arguments;
    

		/// <summary>
		/// Value1 is set only when NextActionTime is TFontSubset.Subset. It decides whether
		/// MakeArrayType reserves two extra object numbers and is passed on to FindAll and
		/// CanDelete.
		/// </summary>
		public ScriptFixture(TUIFont ReadWriteProp, int MinifyOutput, TFontSubset NextActionTime, bool IsChecked, bool LockToken, ParentSource SeatType, TUIFontStyle Delimiter, MemberAccess RecurMismatch)
			: base(ReadWriteProp, MinifyOutput, IsChecked, LockToken, SeatType, Delimiter, RecurMismatch)
		{
			Arguments = new DateBuilder();
			OffParent = new TToUnicodeMap();

			Value1 = NextActionTime == TFontSubset.Subset;
		}

		/// <summary>
		/// Name written as the Encoding entry of the top-level font dictionary.
		/// </summary>
		private static string PushTail()
        {
            return TPdfTokens.GetString(TPdfToken.IdentityHName);		
        }
        private readonly bool Value1;
		/// <summary>
		/// The next six fields are PDF object numbers reserved in MakeArrayType. NodeFactory is
		/// used for the font descriptor, TheObject for the descendant font, Canvas for the
		/// ToUnicode stream and SchedSignaler for that stream's length. Dict1 and ActionIds are
		/// only passed on to CanDelete.
		/// </summary>
		private int NodeFactory;
		private int TheObject;
		private int Canvas;
		private int SchedSignaler;
		private int Dict1;
		private int ActionIds;
		
		/// <summary>
		/// Stores the low 16 bits of WasSuccessful high byte first at ExecuteId; 0x1234 becomes
		/// 0x12, 0x34. Higher bits are dropped, and the buffer needs two free bytes from ExecuteId.
		/// </summary>
		internal static void Protect(byte[] Version2, int ExecuteId, int WasSuccessful)
		{
			Version2[ExecuteId + 1] = (byte)WasSuccessful;
			Version2[ExecuteId] = (byte)(WasSuccessful >> 8); 
		}

		internal override LeafReal32 GetIsEnabled(SkipClause UrlPathSegment, int TrackingLink, int ServiceTypes, bool GlobalId)
		{
			// Without shaping data in NextSibling, or when NumExecutions.ScenarioSetup() is false,
			// the base class's NoEvents3 handles the text.
			if (UrlPathSegment.NextSibling == null || UrlPathSegment.NextSibling.Length == 0 || !NumExecutions.ScenarioSetup())  return NoEvents3(UrlPathSegment, TrackingLink, ServiceTypes, GlobalId);

			// Code points are mapped to font glyphs first, then handed with the shaping arrays to
			// ToServiceXml.
			MemberCore[] a = LookupToken(UrlPathSegment.IsOriginalFile, TrackingLink, ServiceTypes);

			return ToServiceXml(a, UrlPathSegment.NextSibling, UrlPathSegment.ConditionalAnd);
		}

		/// <summary>
		/// Splits shaped glyphs into runs. A new run starts wherever TrimStart reports an offset
		/// change, or right after a glyph whose LBracketToken is set. Each run holds its two-byte
		/// codes, the x/y offset of its first glyph and three summed advances. All values are
		/// scaled by 1000 / NumExecutions.SendCalls.
		/// </summary>
		private LeafReal32 ToServiceXml(MemberCore[] MinusOne, LeafVBClass[] IsInNativeCode, LeafVBClass[] AutoFlush)
		{
			MailService glyphs = ArrayInsert(MinusOne, IsInNativeCode, AutoFlush);
			glyphs.IsFound();

			IsMatch(glyphs);
			glyphs.WriteConsole();

			// Two bytes per glyph. CacheTypeAndChecksum marks the first glyph of the run that is
			// still open.
			byte[] ActionParams = new byte[glyphs.AcceptChanges * 2];
			int CacheTypeAndChecksum = 0;

			double x = 0;
			double y = 0;
			double Width = 0;
			double Up = 0;
			double UlPosition = 0;

			LeafReal32 l = new LeafReal32();
			ushort g;
			// The iterator clause adds glyph i's widths to the sums. A continue still runs it, so
			// every glyph is counted, and the glyph that opens a run counts toward the new run
			// because the sums are reset in the body first.
			for (int i = 0; i < glyphs.AcceptChanges;
				Width += NumExecutions.TestTwoStrings(g),
				Up += glyphs.WithView(i).AccessResult * 1000.0 / NumExecutions.SendCalls,
				UlPosition += glyphs.WithView(i).VaryBys * 1000.0 / NumExecutions.SendCalls,
				i++)
			{
				g = glyphs.GetIndexer(i);
				TestGeoNear(ActionParams, i * 2, glyphs.ReadRoles(i), g);

				// Glyphs whose offset equals the previous one stay in the open run, unless the
				// previous glyph has LBracketToken set.
				if (!TrimStart(glyphs, i))
				{
					if (i <= 0 || !glyphs.WithView(i - 1).LBracketToken) continue;
				}

				// Emits the run that ends before glyph i. With CacheTypeAndChecksum at 0 and i 0
				// this is skipped, so no empty run is added.
				if (CacheTypeAndChecksum < i)
				{
					l.SomeValue.Add(new UserService(RemoveAssembly.WriteFile(ActionParams, false, CacheTypeAndChecksum * 2, (i - CacheTypeAndChecksum) * 2), x, y, Width, Up, 0, UlPosition));
				}

				// The new run's offset comes from its first glyph, in the same scaled units as the
				// advances.
				x = glyphs.WithView(i).TheResource * 1000.0 / NumExecutions.SendCalls;
				y = glyphs.WithView(i).OutputModel * 1000.0 / NumExecutions.SendCalls;

				Width = 0;
				Up = 0;
				UlPosition = 0;
				
				CacheTypeAndChecksum = i;
			}

			// Flushes the last open run. With zero glyphs this is skipped and the result has no
			// runs.
			if (CacheTypeAndChecksum < glyphs.AcceptChanges)
			{
				int ABeyond = glyphs.AcceptChanges;
				l.SomeValue.Add(new UserService(RemoveAssembly.WriteFile(ActionParams, false, CacheTypeAndChecksum * 2, (ABeyond - CacheTypeAndChecksum) * 2), x, y, Width, Up, 0, UlPosition));
			}

			return l;
		}

		/// <summary>
		/// True when glyph Privacy's x or y offset differs from the previous glyph's. For glyph 0,
		/// its TextWrapping flag decides instead.
		/// </summary>
		public static bool TrimStart(MailService HttpNotFound, int Privacy)
		{
			DatabaseHelper dbr1 = HttpNotFound.WithView(Privacy);
			if (Privacy == 0) return dbr1.TextWrapping;
			DatabaseHelper dbr0 = HttpNotFound.WithView(Privacy-1);
			return !(dbr1.TheResource == dbr0.TheResource && dbr1.OutputModel == dbr0.OutputModel);
		}

		private MailService ArrayInsert(MemberCore[] MovedItems, LeafVBClass[] ResizePalette, LeafVBClass[] FileChunks)
		{
			// NumExecutions.FindAncestor runs before the MailService is built, and the new object
			// is then registered with SetCallCache.
			NumExecutions.FindAncestor();
			MailService StandardFontMetrics = new MailService(MovedItems, ResizePalette, FileChunks);
			NumExecutions.SetCallCache(StandardFontMetrics);
			return StandardFontMetrics;
		}

		/// <summary>
		/// Code points that ODataStyleUrl flags take two chars and yield one glyph. The buffer
		/// holds two bytes per char and is trimmed afterwards: 3 chars with one such pair give 2
		/// glyphs, using 4 of 6 bytes.
		/// </summary>
		protected override byte[] CreateField(string BuiltinTypes, int SendCallbacks, int ResetPalette)
		{
			byte[] ActionParams = new byte[ResetPalette * 2];
			int i = SendCallbacks;
            int cur = 0;

			while (i < SendCallbacks + ResetPalette)
			{
				if (PosConverter.ODataStyleUrl(BuiltinTypes, i))
				{
					int LastNext = PosConverter.SwitchMode2(BuiltinTypes, i);
					int CanVoteFor = NumExecutions.CheckIsFrozen(LastNext, true, Intent, BaseMethod);

					TestGeoNear(ActionParams, cur, new TToUnicodeEntry(LastNext), CanVoteFor);
					cur += 2;
					i += 2;
				}
				else
				{
					int CanVoteFor =NumExecutions.CheckIsFrozen(BuiltinTypes[i], true, Intent, BaseMethod);

					TestGeoNear(ActionParams, cur, new TToUnicodeEntry(BuiltinTypes[i]), CanVoteFor); 
					cur += 2;
					i++;
				}
			}

			if (cur < ActionParams.Length) Array.Resize(ref ActionParams, cur); //remove not used bytes.
			return ActionParams;
		}
		
		/// <summary>
		/// DispatchFn.InputLoop gives the code actually written, which may differ from the glyph
		/// index. The same code is stored in the byte buffer, the ToUnicode map and the width list,
		/// keeping all three in step.
		/// </summary>
		private void TestGeoNear(byte[] Passwd, int NotEqual, TToUnicodeEntry SpaRoom7, int RouteLength)
		{
			int BatchDepth = DispatchFn.InputLoop(RouteLength, SpaRoom7);

			Protect(Passwd, NotEqual, BatchDepth);
			OffParent.Add(BatchDepth, SpaRoom7);
			Arguments.TestAmbiguous((ushort)BatchDepth, NumExecutions.TestTwoStrings(RouteLength));
			
		}

		/// <summary>
		/// Works like CreateField but returns glyph/code-point pairs for shaping. The array holds
		/// InReceive*2 slots and is trimmed to the glyphs produced.
		/// </summary>
		private MemberCore[] LookupToken(string DataForSpan, int SymbolWriter, int InputBindings)
		{
			MemberCore[] glyphs = new MemberCore[InputBindings * 2];
			int i = SymbolWriter;
            int cur = 0;
			while (i < SymbolWriter + InputBindings)
			{
				if (PosConverter.ODataStyleUrl(DataForSpan, i))
				{
					int LastNext = PosConverter.SwitchMode2(DataForSpan, i);
					int CanVoteFor = NumExecutions.CheckIsFrozen(LastNext, true, Intent, BaseMethod);

					glyphs[cur] = new MemberCore((ushort)CanVoteFor, LastNext);
					cur++;
					i += 2;
				}
				else
				{
					int CanVoteFor = NumExecutions.CheckIsFrozen(DataForSpan[i], true, Intent, BaseMethod);

					glyphs[cur] = new MemberCore((ushort)CanVoteFor, DataForSpan[i]);
					cur++;
					i++;
				}
			}

			if (cur < glyphs.Length) Array.Resize(ref glyphs, cur); //remove not used glyphs.
			return glyphs;
		}
		/// <summary>
		/// Passes the glyph buffer to NumExecutions.ArrayMarshaler. ToServiceXml and TestDBRef call
		/// it between IsFound and WriteConsole.
		/// </summary>
		private void IsMatch(MailService MapFunction)
		{
			NumExecutions.ArrayMarshaler(MapFunction);
		}

		/// <summary>
		/// Returns the text width in the same scaled units. With shaping data, the shaped advances
		/// are summed and NumExecutions.OnSave adds its part for the shaped glyph list. Without it,
		/// OnSave measures the mapped glyphs alone.
		/// </summary>
		public override double TestDBRef(SkipClause OverflowAction, bool JumpOrigins, int HandlerType, int InReceive)
		{
			

            bool[] IsBold = new bool[InReceive];
            int[] Glyphs;

            double ReadOnASingle = 0;

			if (OverflowAction.NextSibling != null && OverflowAction.NextSibling.Length != 0)
			{
				int d = 0;
				MemberCore[] TimeString = new MemberCore[InReceive];
				for (int X = 0; X < InReceive; X++)
				{
					// Chars for which GetFileSet is true get no glyph, and d counts the ones kept.
					if (!PosConverter.GetFileSet(OverflowAction.IsOriginalFile, X, HandlerType))
					{
						int LastNext = PosConverter.SwitchMode2(OverflowAction.IsOriginalFile, HandlerType + X);
						TimeString[d] = new MemberCore((ushort)NumExecutions.CheckIsFrozen(LastNext, true, Intent, BaseMethod), LastNext);
						d++;
					}
				}
				if (d < TimeString.Length) Array.Resize(ref TimeString, d); //remove not used glyphs.
				MailService glyphs = ArrayInsert(TimeString, OverflowAction.NextSibling, OverflowAction.ConditionalAnd);

				glyphs.IsFound();
				IsMatch(glyphs);
				glyphs.WriteConsole();

				// Adds the advance of every glyph.
				for (int j = 0; j < glyphs.AcceptChanges; j++)
				{
					ReadOnASingle += glyphs.WithView(j).AccessResult * 1000.0 / NumExecutions.SendCalls;
				}

				Glyphs = new int[glyphs.AcceptChanges];
				IsBold = new bool[glyphs.AcceptChanges];

				for (int i = 0; i < Glyphs.Length; i++)
				{
					Glyphs[i] = glyphs.GetIndexer(i);
				}
			}
			else
			{
				Glyphs = new int[InReceive];
				IsBold = new bool[InReceive];
				for (int i = 0; i < InReceive; i++)
				{
					// Chars for which GetFileSet is true are passed to OnSave as glyph 0 with
					// their IsBold flag set.
					if (PosConverter.GetFileSet(OverflowAction.IsOriginalFile, HandlerType + i, 0))
					{
						IsBold[i] = true;
						Glyphs[i] = 0;
					}
					else
					{
						int LastNext = PosConverter.SwitchMode2(OverflowAction.IsOriginalFile, HandlerType + i);
						Glyphs[i] = NumExecutions.CheckIsFrozen(LastNext, true, Intent, BaseMethod);	
					}
				}
			}

			return ReadOnASingle + NumExecutions.OnSave(Glyphs, JumpOrigins, IsBold);
		}

		/// <summary>
		/// The NodeFactory &lt;= 0 guard makes later calls keep the numbers reserved first. The
		/// order of RemapMany calls decides which object gets which number.
		/// </summary>
		public override void MakeArrayType(Widget1 UserBinPath, DifferentItem2 RetrieveRowKey)
		{
			base.MakeArrayType(UserBinPath, RetrieveRowKey);
			if (NodeFactory <= 0)
			{
				NodeFactory = RetrieveRowKey.RemapMany();
				TheObject = RetrieveRowKey.RemapMany();
				Canvas = RetrieveRowKey.RemapMany();
				SchedSignaler = RetrieveRowKey.RemapMany();

				if (Value1)
				{
					Dict1 = RetrieveRowKey.RemapMany();
					ActionIds = RetrieveRowKey.RemapMany();
				}
			}
		}

		/// <summary>
		/// Writes DW and W from the widths gathered in Arguments, so it must follow all text
		/// encoding.
		/// </summary>
		private void Deregister(Widget1 IsStruct)
		{
			OAuthChannel.ExistingEvent(IsStruct, TPdfToken.DWName, Arguments.SimpleUri());
			OAuthChannel.EditSeat(IsStruct, TPdfToken.WName, Arguments.CloseDocument());
		}

		/// <summary>
		/// Writes four objects in order: the Type0 font, the descendant font it references, the
		/// ToUnicode stream with its length object, and then whatever CanDelete writes for the
		/// descriptor.
		/// </summary>
		public override void FetchChildren(Widget1 ShowAsPopup, DifferentItem2 PreviousChar)
		{
			IconCache.GoNext(PreviousChar, ShowAsPopup, RootLocations);

			OAuthChannel.UpdatePosition(ShowAsPopup);

			OAuthChannel.LoadSettings(ShowAsPopup, TPdfToken.TypeName, TPdfToken.FontName);
			OAuthChannel.LoadSettings(ShowAsPopup, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			OAuthChannel.EditSeat(ShowAsPopup, TPdfToken.BaseFontName, FindAll(true, Value1));
			OAuthChannel.EditSeat(ShowAsPopup, TPdfToken.EncodingName, PushTail());
			// DescendantFonts is written as a one-element array referencing TheObject.
			OAuthChannel.EditSeat(ShowAsPopup, TPdfToken.DescendantFontsName, TPdfTokens.GetString(TPdfToken.OpenArray) + IconCache.MapWithRemap2(TheObject) + TPdfTokens.GetString(TPdfToken.CloseArray));
			OAuthChannel.EditSeat(ShowAsPopup, TPdfToken.ToUnicodeName, IconCache.MapWithRemap2(Canvas));

			OAuthChannel.ShiftByte(ShowAsPopup);
			IconCache.TestFalse(ShowAsPopup);

			#region Descendant Fonts


			IconCache.GoNext(PreviousChar, ShowAsPopup, TheObject);

			OAuthChannel.UpdatePosition(ShowAsPopup);

			OAuthChannel.LoadSettings(ShowAsPopup, TPdfToken.TypeName, TPdfToken.FontName);
			// Stylesheet picks the descendant subtype: TrueType when true, otherwise OpenTypen.
			TPdfToken b = Stylesheet ? TPdfToken.TrueType : TPdfToken.OpenTypen;
			OAuthChannel.LoadSettings(ShowAsPopup, TPdfToken.SubtypeName, b);
			OAuthChannel.EditSeat(ShowAsPopup, TPdfToken.BaseFontName, FindAll(true, Value1));
			
			LeafEnumerate.VisitChoice(ShowAsPopup, TPdfTokens.GetString(TPdfToken.CIDSystemInfo));

			LeafEnumerate.VisitChoice(ShowAsPopup, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));

			Deregister(ShowAsPopup);
			 
			OAuthChannel.EditSeat(ShowAsPopup, TPdfToken.FontDescriptorName, IconCache.MapWithRemap2(NodeFactory));

			OAuthChannel.ShiftByte(ShowAsPopup);
			IconCache.TestFalse(ShowAsPopup);

			#endregion


			#region ToUnicode

			// UnDeleteFolder runs on the writer before the ToUnicode stream is written.
			ShowAsPopup.UnDeleteFolder(PreviousChar);

			GetFolder(ShowAsPopup, PreviousChar);

			CanDelete(ShowAsPopup, NodeFactory, Dict1, ActionIds, PreviousChar, true, Value1);
			
			#endregion
		}

		/// <summary>
		/// The stream length is unknown until the data is written. So the stream's Length points to
		/// object SchedSignaler, and that object is written after the stream with the byte count
		/// taken from BooleanValue before and after.
		/// </summary>
		private void GetFolder(Widget1 MacKey, DifferentItem2 Wanted)
		{
			IconCache.GoNext(Wanted, MacKey, Canvas);

			XmlMockAdapter.EvaluateAsInt(MacKey, SchedSignaler, DateTimeNull);
			long Position1 = MacKey.BooleanValue;

			// PortType is set to DateTimeNull only while the CMap body is written, and the finally
			// block restores the caller's value even if writing throws.
			bool oldpt = MacKey.PortType;
			try
			{
				MacKey.PortType = DateTimeNull;
				Given1(MacKey);
			}
			finally
			{
				MacKey.PortType = oldpt;
			}
			long posTemp = MacKey.BooleanValue;
			XmlMockAdapter.RowSeparator(MacKey);
			IconCache.TestFalse(MacKey);

			IconCache.GoNext(Wanted, MacKey, SchedSignaler);
			LeafEnumerate.VisitChoice(MacKey, (posTemp - Position1).ToString(CultureInfo.InvariantCulture));
			
			IconCache.TestFalse(MacKey);
		}
		/// <summary>
		/// CMap text: fixed header, ranges, fixed trailer. Carriage returns are removed from the
		/// fixed parts so only line feeds reach the output.
		/// </summary>
		private void Given1(Widget1 SysInfo)
		{
			string c = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", "");
			LeafEnumerate.VisitChoice(SysInfo, c);

            // Ranges from DispatchFn.MetaReadRoles.OpenId11 replace the ones gathered in OffParent
            // when MetaReadRoles is set.
            if (DispatchFn.MetaReadRoles == null)
            {
                LeafEnumerate.VisitChoice(SysInfo, OffParent.GetRangesText());
            }
            else
            {
                LeafEnumerate.VisitChoice(SysInfo, DispatchFn.MetaReadRoles.OpenId11.GetRangesText());
            }

            c = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", "");
            LeafEnumerate.VisitChoice(SysInfo, c); ;
        }
		/// <summary>
		/// Returns a byte array representing all the chars that are defined on this font.
		/// </summary>
		public override byte[] TestRound()
		{
			// One bit per glyph, most significant bit first, rounded up to whole bytes; every byte
			// but the last is 0xFF.
			byte[] ActionParams = new byte[(DispatchFn.MetaReadRoles.AddressType - 1)/8 + 1];

			for (int i = 0; i < ActionParams.Length - 1; i++)
			{
				ActionParams[i] = 0xFF;
			}

			// Example with AddressType 10: two bytes, BitsLeft = 9 % 8 + 1 = 2, last byte (0xFF <<
			// 6) cut to a byte = 0xC0. With AddressType 8, BitsLeft is 8 and the single byte is
			// 0xFF.
			int BitsLeft = (DispatchFn.MetaReadRoles.AddressType - 1) % 8 + 1;
			ActionParams[ActionParams.Length - 1] = (byte)(0xFF << (8 - BitsLeft));

			return ActionParams;
		}
	}

	/// <summary>
	/// Holds an int and a ushort.
	/// </summary>
	internal struct NotReallyAView
	{
		private readonly int FallbackValue;

		public NotReallyAView(int StartCalled, ushort Expanded)
		{
			// Stored plus one, so a default-initialised value with zeroed fields reads back -1
			// from PropertyList.
			FallbackValue = StartCalled + 1;
			FPrivate = Expanded;
		}

		public int PropertyList
		{
			get {return FallbackValue - 1;}
		}

		public readonly ushort FPrivate;
	}

	/// <summary>
	/// Non-embedded standard fonts. They always use WinAnsiEncoding.
	/// </summary>
	internal class LambdaMethod : IdMap4
	{
		/// <summary>
		/// Family picked in the constructor. Its int value indexes the four-entry metric arrays
		/// below, so it must be 0 to 3.
		/// </summary>
		private readonly GridFile Surface;
		/// <summary>
		/// Width table for the family and style, used in every width calculation.
		/// </summary>
		private readonly int[] Traits;
		/// <summary>
		/// Kerning pairs, loaded only when NElectrons is true; otherwise null and no kerning is
		/// applied.
		/// </summary>
		[Borrower]
		private readonly NullLog Sender;

		/// <summary>
		/// The font name is stripped of spaces, upper-cased and wrapped in semicolons, so that a
		/// lookup in a semicolon-separated list matches whole names only. A name in no list falls
		/// back to Helvetica.
		/// </summary>
		public LambdaMethod(TUIFont IndentLengths, int FontWeight, bool IsNull, MemberAccess InnerSteps)
			: base(IndentLengths, FontWeight, IsNull, InnerSteps)
		{
			string FontNameU = ";" + IndentLengths.Name.Replace(" ", String.Empty).ToUpperInvariant() + ";";

			if (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(FontNameU, StringComparison.Ordinal) >= 0)
			{
				UseProperties = TPdfTokens.GetString(TPdfToken.PsSymbol);
				Surface = GridFile.MockLogger;
			}
			else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(FontNameU, StringComparison.Ordinal) >= 0)
			{
				UseProperties = TPdfTokens.GetString(TPdfToken.PsTimes);
				Surface = GridFile.CHECKED;
			}
			else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(FontNameU, StringComparison.Ordinal) >= 0)
			{
				UseProperties = TPdfTokens.GetString(TPdfToken.PsCourier);
				Surface = GridFile.NumLineNumbers;
			}
			else //fall back to sans-serif fonts;
			{
				UseProperties = TPdfTokens.GetString(TPdfToken.PsHelvetica);
				Surface = GridFile.StatusIcon;
			}

            Traits = TraceLog.FindAs(Surface, InRemoval);
            if (NElectrons) Sender = TraceLog.StartAccepting(Surface, InRemoval);
            
		}

        /// <summary>
        /// Always reports Regular.
        /// </summary>
        protected override TUIFontStyle BindingMode
        {
            get
            {
                return TUIFontStyle.Regular;
            }
        }

        /// <summary>
        /// With Frames set, text is cut wherever a kerning pair is found. Each piece carries the
        /// summed widths of its chars and the pair's adjustment. Otherwise one piece is returned
        /// with its width from TestDBRef.
        /// </summary>
        internal override LeafReal32 GetIsEnabled(SkipClause BaseReader, int SelectLambda, int Param1, bool Frames)
        {
            if (Frames)
            {
                LeafReal32 l = new LeafReal32();
                int cur = 0;
                double d = 0;
                // Pair (i-1, i) is checked after char i-1's width is added, so a piece ends at i-1
                // and the adjustment sits between the two chars.
                for (int i = 1; i < Param1; i++)
                {
                    d += CryptoKeyRow.CanBeCloned(BaseReader.IsOriginalFile[SelectLambda + i - 1], Traits);
                    uint w = CryptoKeyRow.LogicalOrTest(BaseReader.IsOriginalFile[SelectLambda + i - 1], BaseReader.IsOriginalFile[SelectLambda + i]);
                    int x;
                    // When no kerning table is loaded, no pairs are found and the whole text falls
                    // through to the final piece.
                    if (Sender != null && Sender.TryGetValue(w, out x))
                    {
                        l.SomeValue.Add(new UserService(RemoveAssembly.IsWindow(PosConverter.FindFunction(BaseReader.IsOriginalFile, SelectLambda + cur, i - cur)), 0, 0, d, x, 0, 0));
                        cur = i;
                        d = 0;
                    }
                }

                // The last char's width is added and the rest of the text, from cur to the end,
                // becomes the final piece with no adjustment.
                d += CryptoKeyRow.CanBeCloned(BaseReader.IsOriginalFile[SelectLambda + Param1 - 1], Traits);
                l.SomeValue.Add(new UserService(RemoveAssembly.IsWindow(PosConverter.FindFunction(BaseReader.IsOriginalFile, SelectLambda + cur, Param1 - cur)), 0, 0, d, 0, 0, 0));

                return l;
            }

            return new LeafReal32(RemoveAssembly.IsWindow(PosConverter.FindFunction(BaseReader.IsOriginalFile, SelectLambda, Param1)), TestDBRef(BaseReader, Frames, SelectLambda, Param1));
        }

        /// <summary>
        /// Builds the PostScript name with a leading slash. The comparison from index 1 skips that
        /// slash to test for the Times family.
        /// </summary>
        private string FindOrderSeats()
        {
            string fontName = "/" + UseProperties;

            //Adds the Bold * Italic attributes.
            if (String.Compare(fontName, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, fontName.Length, StringComparison.Ordinal) == 0)
            {
                // Times uses Italic and Roman suffixes. The other branch uses Oblique and adds
                // nothing for the regular style.
                if ((InRemoval & TUIFontStyle.Italic) != 0)
                {
                    if ((InRemoval & TUIFontStyle.Bold) != 0)
                    {
                        fontName += TPdfTokens.GetString(TPdfToken.PsBoldItalic);
                    }
                    else
                    {
                        fontName += TPdfTokens.GetString(TPdfToken.PsItalic);
                    }
                }
                else if ((InRemoval & TUIFontStyle.Bold) != 0)
                {
                    fontName += TPdfTokens.GetString(TPdfToken.PsBold);
                }
                else
                {
                    fontName += TPdfTokens.GetString(TPdfToken.PsRoman);
                }
            }
            else
            {
                if ((InRemoval & TUIFontStyle.Italic) != 0)
                {
                    if ((InRemoval & TUIFontStyle.Bold) != 0)
                    {
                        fontName += TPdfTokens.GetString(TPdfToken.PsBoldOblique);
                    }
                    else
                    {
                        fontName += TPdfTokens.GetString(TPdfToken.PsOblique);
                    }
                }
                else if ((InRemoval & TUIFontStyle.Bold) != 0)
                {
                    fontName += TPdfTokens.GetString(TPdfToken.PsBold);
                }
            }

            return fontName;
        }

        private static string ConstructUsing()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		/// <summary>
		/// Returns this font when CheckContext accepts the code. Otherwise it asks the next
		/// fallback from GetOverlap, increasing the index; null when none is left.
		/// </summary>
		public override IdMap4 TypeForward3(int AccessCode, int IsObsolete)
		{
			if (PosConverter.CheckContext(AccessCode)) 
				return this;

			// Each recursive call passes IsObsolete + 1, so the chain ends when GetOverlap returns
			// null.
			IdMap4 next = GetOverlap(IsObsolete);
			if (next != null) return next.TypeForward3(AccessCode, IsObsolete + 1);
			return null;
		}

		/// <summary>
		/// Bytes from FindFunction become int codes for CryptoKeyRow.Triggered with scale 1000. The
		/// notCached array stays all false.
		/// </summary>
		public override double TestDBRef(SkipClause SelectedText, bool ShowLines, int IsDead, int BoolValue)
		{
            byte[] glyphs = PosConverter.FindFunction(SelectedText.IsOriginalFile, IsDead, BoolValue);
			int[] cached = new int[glyphs.Length];
			bool[] notCached = new bool[glyphs.Length];
			for (int i = 0; i < glyphs.Length; i++)
			{
				cached[i] = glyphs[i];
			}

            return CryptoKeyRow.Triggered(cached, ShowLines, Traits, Sender, 1000.0, notCached);
		}

		/// <summary>
		/// Each metric getter reads the array declared just above the previous getter. For example,
		/// SendAsync reads NamespaceName, while ToInts reads MoveAllBack.
		/// </summary>
		private static readonly int[] NamespaceName = new int[] {683, 718, 693, 629};
		public override double ToInts()
		{
			return MoveAllBack[(int)Surface];
		}

		private static readonly int[] ProbingOnly = new int[] {217, 207, 216, 157};
		public override double SendAsync() 
		{
			return NamespaceName[(int)Surface];
		}

		private static readonly int[] SyncingUp = new int[] {-100, -100, -100, -100};
		public override double DefineProperty() 
		{
			return ProbingOnly[(int)Surface];
		}

		private static readonly int[] HeadersCache = new int[] {50, 50, 50, 50};
		public override double ResetCache() 
		{
			return SyncingUp[(int)Surface];
		}

		private static readonly int[] MoveAllBack = new int[] {150, 150, 150, 150};
		public override double MoveCaretDown1() 
		{
			return HeadersCache[(int)Surface];
		}

		/// <summary>
		/// VisualMode3 and FixUpOldFormat return 0 for every family.
		/// </summary>
		public override double VisualMode3()
		{
			return 0;
		}

		public override double FixUpOldFormat()
		{
			return 0;
		}
        
		/// <summary>
		/// Only a simple font dictionary is written, with no descriptor, widths or embedded data;
		/// the encoding is always WinAnsiEncoding.
		/// </summary>
		public override void FetchChildren(Widget1 AgeSpecified, DifferentItem2 MaxServerCount)
		{
			IconCache.GoNext(MaxServerCount, AgeSpecified, RootLocations);

			OAuthChannel.UpdatePosition(AgeSpecified);

			OAuthChannel.LoadSettings(AgeSpecified, TPdfToken.TypeName, TPdfToken.FontName);
			OAuthChannel.LoadSettings(AgeSpecified, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			OAuthChannel.EditSeat(AgeSpecified, TPdfToken.BaseFontName, FindOrderSeats());
			OAuthChannel.EditSeat(AgeSpecified, TPdfToken.EncodingName, ConstructUsing());

			OAuthChannel.ShiftByte(AgeSpecified);
			IconCache.TestFalse(AgeSpecified);

		}


	}


}
