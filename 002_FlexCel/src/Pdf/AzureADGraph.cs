/*
 * Collects the resources that PDF content refers to (fonts, images, patterns, shadings and
 * extended graphic states) so that each distinct resource is registered once and then shared. Each
 * registration method builds a candidate and either reuses an equal existing entry or inserts the
 * candidate. It can also report the entry to the TcpCommand held in C0Table. LayerPush writes the
 * named entries of each non-empty group under the font, XObject, pattern, color space and
 * ExtGState tokens, and ReverseMap later writes the objects themselves. LayerPush must run first:
 * GetCode fills the sorted font key list that ReverseMap walks, and UnsafeCode sets the
 * PreserveSig value that ReverseMap reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    #region Structures

    internal class AzureADGraph
	{
		/// <summary>
		/// Fonts keyed by the string from DoResolveBase, which is three 0/1 flags followed by the
		/// font name; its CbSyms list holds those keys in sorted order once GetCode has run.
		/// </summary>
		private TPairValueRecord ThreadRand = new TPairValueRecord();
        /// <summary>
        /// The same instance is passed to every Bundle created in SetCharBuffer.
        /// </summary>
        private SqlDataContext BodyRegion = new SqlDataContext();
        /// <summary>
        /// Images, kept in sorted order so the BinarySearch in GetFormat stays valid; entries are
        /// added only through the ~Pos insert there.
        /// </summary>
        private List<PartitionState> HttpContext = new List<PartitionState>();
        /// <summary>
        /// Patterns, kept sorted like HttpContext; when this list is non-empty, a color space group
        /// is also written and TestArbiters runs.
        /// </summary>
        private List<FixedTextChunk> Semantics = new List<FixedTextChunk>();
		/// <summary>
		/// Shadings registered by VariableName, kept sorted.
		/// </summary>
		private List<AdoAdapter> DeclaredOnly = new List<AdoAdapter>();
        /// <summary>
        /// Entries registered by StartFetcher, kept sorted.
        /// </summary>
        private List<ClipType> LeftWidth = new List<ClipType>();
        /// <summary>
        /// Not filled in this class; it is passed to every ClipType made in StartFetcher and is
        /// written only in ReverseMap, together with LineStrings.
        /// </summary>
        private List<TypeCast> Windows = new List<TypeCast>();
		/// <summary>
		/// ExtGStates registered by SetReadRole, kept sorted.
		/// </summary>
		private List<RgbaFixture> LiteralValue = new List<RgbaFixture>();
        /// <summary>
        /// Passed by ref through UnsafeCode into FixedTextChunk.LookupAlias, then handed to
        /// FixedTextChunk.TestArbiters in ReverseMap, which links the two passes.
        /// </summary>
        internal int PreserveSig;

        private ManualMapper IsParameter;
		/// <summary>
		/// Constructor flag passed to every new Bundle and to each TypeCast written in ReverseMap.
		/// </summary>
		private bool LineStrings;
		
		/// <summary>
		/// Font names from the constructor string split on ';'; null when that string was null, in
		/// which case WriteBytes always returns null.
		/// </summary>
		private string[] InvalidAclType;



		/// <summary>
		/// Optional observer set by AsInsert; while it is null, each registration skips its
		/// notification.
		/// </summary>
		private TcpCommand C0Table;

        #region Publics
                
        internal AzureADGraph(string StatsPeriodSec, bool Keyslots, ManualMapper ThisVariable)
		{
			LineStrings = Keyslots;
			IsParameter = ThisVariable;

			if (StatsPeriodSec != null) InvalidAclType = StatsPeriodSec.Split(';');
		}

		/// <summary>
		/// Registers the font named by entry LogOnProvider of the constructor list, at 10 points,
		/// embedded and subset, with the key's first flag set. Returns null when there is no list
		/// or the index is at or past its end. Size is not part of the key, so the same face
		/// already registered at another size is reused. The TUIFont is disposed only after
		/// SetCharBuffer has built or found the Bundle.
		/// </summary>
		public Bundle WriteBytes(int LogOnProvider, FlexCel.Core.TUIFontStyle JoinVariable, bool MarginSize)
		{
			if (InvalidAclType == null || InvalidAclType.Length <= LogOnProvider) return null;

			using (FlexCel.Core.TUIFont Font = FlexCel.Core.TUIFont.Create(InvalidAclType[LogOnProvider], 10, JoinVariable))
			{
				Bundle BundledFont = SetCharBuffer(TFontMapping.DontReplaceFonts, Font, true, TFontEmbed.Embed, TFontSubset.Subset, MarginSize, TPdfType.Standard, OutputNode.CheckVersion());
				return BundledFont;
			}
		}

        /// <summary>
        /// Writes the named entries of the resource groups in a fixed order: fonts, images,
        /// patterns and shadings with the color space group, then ExtGStates. Each helper writes
        /// nothing for an empty group. With ConnectionMode set, the whole run is wrapped in one
        /// extra GetAssemblies/ShouldBeTrue pair.
        /// </summary>
        internal void LayerPush(PartialInvoker CheckSum, StartReader ConnectTimeout, bool ConnectionMode)
		{
            if (ConnectionMode)
            {
                GrandChild.GetAssemblies(CheckSum);
            }
            GetCode(CheckSum, ConnectTimeout, ThreadRand);
            GetJobBuilder(CheckSum, ConnectTimeout, HttpContext);
            UnsafeCode(CheckSum, ConnectTimeout, Semantics, DeclaredOnly, LeftWidth, ref PreserveSig);
            TryRaven(CheckSum, ConnectTimeout, LiteralValue);
            if (ConnectionMode)
            {
                GrandChild.ShouldBeTrue(CheckSum);
            }
        }

		#endregion


        #region Internals
        
        /// <summary>
        /// Writes the font group with entries in sorted key order rather than dictionary order, and
        /// only for fonts whose Plurals flag is set. Fonts with that flag clear still count toward
        /// the early-exit check. The sorted CbSyms list built here is the list ReverseMap later
        /// iterates.
        /// </summary>
        internal static void GetCode(PartialInvoker ConnectionPool, StartReader IsInUpdate, TPairValueRecord CanToggle)
        {
            int FontCount = CanToggle.Count;
            if (FontCount <= 0) return;

            // The group name is written first, then the entries between a
            // GetAssemblies/ShouldBeTrue pair; the other group writers follow the same shape.
            OraFormat.EndExecute(ConnectionPool, HttpParameter.TestEqual(TPdfToken.FontName));
            GrandChild.GetAssemblies(ConnectionPool);

            CanToggle.InsertAll();
            foreach (string GUID in CanToggle.Keys)
            {
                CanToggle.CbSyms.Add(GUID);
            }

            CanToggle.CbSyms.Sort();
            foreach (string GUID in CanToggle.CbSyms)
            {
                Bundle aFont = CanToggle[GUID];
                if (aFont.Plurals)
                {
                    aFont.GetEntry(ConnectionPool, IsInUpdate);
                }
            }
            
            GrandChild.ShouldBeTrue(ConnectionPool);
        }

        /// <summary>
        /// Writes the image group in list order, which is the sorted order that GetFormat
        /// maintains.
        /// </summary>
        internal  static void GetJobBuilder(PartialInvoker Actual, StartReader DirectionToken, List<PartitionState> RouteIndex)
        {
            int WorkArrayScCount = RouteIndex.Count;
            if (WorkArrayScCount <= 0) return;
            OraFormat.EndExecute(Actual, HttpParameter.TestEqual(TPdfToken.XObjectName));
            GrandChild.GetAssemblies(Actual);
            for (int i = 0; i < WorkArrayScCount; i++)
            {
                RouteIndex[i].GetPayload(Actual, DirectionToken);
            }
            GrandChild.ShouldBeTrue(Actual);
        }

         /// <summary>
         /// Patterns and both shading lists share one group under the pattern name. That group is
         /// written when any of the three lists is non-empty, so counts of 0, 2 and 1 still open
         /// it. A separate color space group follows only when there is at least one
         /// FixedTextChunk, and its LookupAlias call returns the new value for Sprites.
         /// </summary>
         internal static void UnsafeCode(PartialInvoker LogsDirectory, StartReader TheInt2, List<FixedTextChunk> ThreadExecutor, List<AdoAdapter> FunctionToken, List<ClipType> PrivateGetter, ref int Sprites)
        {
            int FxsObjectCount = ThreadExecutor.Count;
            int FxtObjectCount = FunctionToken.Count;
            int ShadingCount = PrivateGetter.Count;

            if (FxsObjectCount + ShadingCount + FxtObjectCount <= 0) return;


            OraFormat.EndExecute(LogsDirectory, HttpParameter.TestEqual(TPdfToken.PatternName));
            GrandChild.GetAssemblies(LogsDirectory);

            for (int i = 0; i < FxsObjectCount; i++)
            {
                ThreadExecutor[i].InvokeToString(LogsDirectory, TheInt2);
            }

            for (int i = 0; i < FxtObjectCount; i++)
            {
                FunctionToken[i].InvokeToString(LogsDirectory, TheInt2);
            }

            for (int i = 0; i < ShadingCount; i++)
            {
                PrivateGetter[i].InvokeToString(LogsDirectory, TheInt2);
            }

            GrandChild.ShouldBeTrue(LogsDirectory);

            // Shadings alone never produce the color space group.
            if (FxsObjectCount <= 0) return;

            OraFormat.EndExecute(LogsDirectory, HttpParameter.TestEqual(TPdfToken.ColorSpaceName));
            GrandChild.GetAssemblies(LogsDirectory);

            Sprites = FixedTextChunk.LookupAlias(LogsDirectory, TheInt2, Sprites);
            GrandChild.ShouldBeTrue(LogsDirectory);

        }

        /// <summary>
        /// Writes the ExtGState group in the sorted order kept by SetReadRole.
        /// </summary>
        internal static void TryRaven(PartialInvoker Hometown, StartReader NullOne, List<RgbaFixture> MachineName)
        {
            int ExtGStateCount = MachineName.Count;
            if (ExtGStateCount <= 0) return;

            OraFormat.EndExecute(Hometown, HttpParameter.TestEqual(TPdfToken.ExtGStateName));
            GrandChild.GetAssemblies(Hometown);
            for (int i = 0; i < ExtGStateCount; i++)
            {
                MachineName[i].Serializable(Hometown, NullOne);
            }
            GrandChild.ShouldBeTrue(Hometown);
        }

        internal void ReverseMap(PartialInvoker UnixEpoch, StartReader NumberOfErrors)
        {
            if (ThreadRand.Count>0)
            {           
                UnixEpoch.ToDouble(NumberOfErrors);
                foreach (string GUID in ThreadRand.CbSyms)
                {
                    Bundle aFont = ThreadRand[GUID];
                    if (aFont.Plurals)
                    {
                        aFont.RenderLink(UnixEpoch, NumberOfErrors);
                    }
                }
                UnixEpoch.TestGeoSpatial(NumberOfErrors);
            }

            int rImageCount=HttpContext.Count;
            for (int i = 0; i < rImageCount; i++)
            {
                HttpContext[i].PerformHome(UnixEpoch, NumberOfErrors);
            }


            int rPatternCount = Semantics.Count;
            for (int i = 0; i < rPatternCount; i++)
            {
                Semantics[i].AddUndefine(UnixEpoch, NumberOfErrors);
            }

            // Runs once after all patterns, using the value UnsafeCode stored in PreserveSig.
            if (rPatternCount > 0) FixedTextChunk.TestArbiters(UnixEpoch, NumberOfErrors, PreserveSig);
    
            int rShadingCount = DeclaredOnly.Count;
            for (int i = 0; i < rShadingCount; i++)
            {
                DeclaredOnly[i].EmitOperation(UnixEpoch, NumberOfErrors);
            }
        
            int rShadingPatternCount = LeftWidth.Count;
            for (int i = 0; i < rShadingPatternCount; i++)
            {
                LeftWidth[i].IsEmpty(UnixEpoch, NumberOfErrors);
            }
    
            int rFontCount = Windows.Count;
            for (int i = 0; i < rFontCount; i++)
            {
                Windows[i].OnPause(UnixEpoch, NumberOfErrors, LineStrings);
            }
    
    
            int rExtGStateCount = LiteralValue.Count;
            for (int i = 0; i < rExtGStateCount; i++)
            {
                LiteralValue[i].ReadScopes(UnixEpoch, NumberOfErrors);
            }
        
        }    
        
    
    	/// <summary>
    	/// Registers or reuses the font, then calls TestIn with the text and ExceptionTest1 with
    	/// the size in points; ExceptionTest1 may update BeforeMap.
    	/// </summary>
    	internal Bundle SetterMethod(PartialInvoker AllFolders, TFontMapping ReflectionEx, FlexCel.Core.TUIFont ExtraParam, string OtherValue, TFontEmbed OnceOnly, TFontSubset NewToken, bool HomePath, TPdfType InferenceScore, OutputNode Languages, ref string BeforeMap)
        {
            Bundle NewFont = GetChunk(ReflectionEx, ExtraParam, OtherValue, OnceOnly, NewToken, HomePath, InferenceScore, Languages);
            NewFont.TestIn(OtherValue);
            NewFont.ExceptionTest1(AllFolders, ExtraParam.SizeInPoints, ref BeforeMap);
            return NewFont;
        }

        internal static string OnClickDock(FlexCel.Core.TUIFont Namespace, bool ValueAsInt)
        {
            return DoResolveBase(Namespace.Name, Namespace.Italic, Namespace.Bold, ValueAsInt);
        }

        /// <summary>
        /// Builds the font key from the kerning, italic and bold flags, each as 1 or 0, followed by
        /// the name. For example, Arial with kerning on, italic on and bold off gives the key
        /// 110Arial.
        /// </summary>
        internal static string DoResolveBase(string DeltaSinceLast, bool Metrics, bool TargetFolder, bool HttpNotFound)
        {
            string sKerningEmulation = HttpNotFound ? "1" : "0";
            string sItalicEmulation = Metrics ? "1" : "0";
            string sBoldEmulation = TargetFolder ? "1" : "0";
            return sKerningEmulation + sItalicEmulation + sBoldEmulation + DeltaSinceLast;
        }

        /// <summary>
        /// The kerning flag of the key comes from GsaslSession.WithBehavior applied to the text.
        /// </summary>
        internal Bundle GetChunk(TFontMapping InnerRoot, FlexCel.Core.TUIFont Exceptions, string IsZero, TFontEmbed Longitude, TFontSubset Detector, bool SpecialChars, TPdfType Negate, OutputNode RoutePrefixUrl)
        {
            bool HttpSource = FlexCel.Core.GsaslSession.WithBehavior(IsZero);
            return SetCharBuffer(InnerRoot, Exceptions, HttpSource, Longitude, Detector, SpecialChars, Negate, RoutePrefixUrl);
        }

        /// <summary>
        /// Returns the existing Bundle for the key, or creates one whose index is the current
        /// dictionary count, so indices run 0, 1, 2 in creation order. On reuse, the mapping,
        /// embed, subset and other arguments are not used, so the settings of the first request
        /// stay. The observer is notified on both paths, so it also sees repeat requests.
        /// </summary>
        internal Bundle SetCharBuffer(TFontMapping CultureNames, FlexCel.Core.TUIFont VisibleObjects, bool HttpSource, TFontEmbed UrlPrefix, TFontSubset MaxPageSize, bool TagCacheData, TPdfType PublicKey, OutputNode Chosen)
        {
            string BaseFont = OnClickDock(VisibleObjects, HttpSource);

            Bundle NewFont;
            if (ThreadRand.ContainsKey(BaseFont))
            {
                NewFont = ThreadRand[BaseFont];
            }
            else
            {
                NewFont = Bundle.AddForwarder(CultureNames, VisibleObjects, HttpSource, ThreadRand.Count, UrlPrefix, MaxPageSize, LineStrings, TagCacheData, PublicKey, IsParameter, BodyRegion, this, Chosen);
                ThreadRand.Add(BaseFont, NewFont);
            }
            if (C0Table != null)
            {
                C0Table.NotSupported(BaseFont, NewFont);
            }
            return NewFont;
        }

		internal void WriteFooter(PartialInvoker SomeField1, FlexCel.Core.TUIImage PaymentId, Stream Updated, long IsAmbiguous, bool IsInValidState)
        {
            // Whether the image is registered in the special form depends on the writer's
            // InKeyword state at the time of the call.
            PartitionState Image = GetFormat(PaymentId, Updated, IsAmbiguous, IsInValidState, SomeField1.InKeyword);
            Image.WriteCompleted(SomeField1);
        }

        internal PartitionState GetFormat(FlexCel.Core.TUIImage Yellow, Stream NuSpec, long HashBitLength, bool TopBlock, bool FormatProvider)
        {
            PartitionState Image = new PartitionState(Yellow, HttpContext.Count, NuSpec, HashBitLength, TopBlock, FormatProvider);

            // BinarySearch with a null comparer uses the default comparison of PartitionState, and
            // the candidate's index is the current count. If no equal entry exists, ~Pos is the
            // insertion point that keeps the list sorted; for example, Pos -3 inserts at 2.
            // Otherwise the existing entry, with its own index, replaces the candidate.
            int Pos = HttpContext.BinarySearch(0, HttpContext.Count, Image, null);
            if (Pos < 0)
            {
                HttpContext.Insert(~Pos, Image);
            }
            else
            {
                Image = HttpContext[Pos];
            }
            if (C0Table != null) C0Table.StripQuotes(Image);
            return Image;
        }

        /// <summary>
        /// Uses the same find-or-insert as GetFormat, for patterns of one hatch style. The color is
        /// applied through TestWhere on the resulting entry and is not part of the lookup.
        /// </summary>
        internal void GetHeaderSize(PartialInvoker IsAggregate, FlexCel.Core.TUIHatchStyle MaxValueCount, FlexCel.Core.TUIColor Locale)
        {
            FixedTextChunk Pattern = new FixedTextChunk(Semantics.Count, MaxValueCount);

            int Pos = Semantics.BinarySearch(0, Semantics.Count, Pattern, null);
            if (Pos < 0)
            {
                Semantics.Insert(~Pos, Pattern);
            }
            else
            {
                Pattern = Semantics[Pos];
            }
            if (C0Table != null) C0Table.FromDouble(Pattern);
            Pattern.TestWhere(IsAggregate, Locale);
        }

        internal void VariableName(PartialInvoker Columns, FlexCel.Core.TUIImage PackageId, double[] DBPassword)
        {
            // Find-or-insert like GetFormat; the writer's InKeyword state is part of the
            // candidate.
            AdoAdapter ShadingPattern = new AdoAdapter(DeclaredOnly.Count, PackageId, DBPassword, Columns.InKeyword);

            int Pos = DeclaredOnly.BinarySearch(0, DeclaredOnly.Count, ShadingPattern,null);
            if (Pos < 0)
            {
                DeclaredOnly.Insert(~Pos, ShadingPattern);
            }
            else
            {
                ShadingPattern = DeclaredOnly[Pos];
            }
            if (C0Table != null) C0Table.ExitAppDomain(ShadingPattern);
            ShadingPattern.ReadNDigits(Columns);
        }

        internal void OnScrollChange(PartialInvoker SourceFiles, NullPointer NewState, FlexCel.Core.TUIColorBlend DefaultPoint, FlexCel.Core.TUIRectangle Scores, FlexCel.Core.TPointF ConnectionId, FlexCel.Core.TUIRectangle Charset, string CommitId)
        {
            ClipType ShadingPattern = StartFetcher(NewState, DefaultPoint, Scores, ConnectionId, Charset, CommitId);
            ShadingPattern.ReadBlobIndex(SourceFiles);
        }

        internal ClipType StartFetcher(NullPointer DefaultStatus, FlexCel.Core.TUIColorBlend OptionalList, FlexCel.Core.TUIRectangle AsBsonArray, FlexCel.Core.TPointF NextTableName, FlexCel.Core.TUIRectangle Exporter, string EmptyMember)
        {
            // The candidate receives the Windows list and the current observer, then follows the
            // same find-or-insert as GetFormat.
            ClipType ShadingPattern = new ClipType(LeftWidth.Count, DefaultStatus, OptionalList, AsBsonArray, NextTableName, Exporter, EmptyMember, Windows, C0Table);

            int Pos = LeftWidth.BinarySearch(0, LeftWidth.Count, ShadingPattern, null);
            if (Pos < 0)
            {
                LeftWidth.Insert(~Pos, ShadingPattern);
            }
            else
            {
                ShadingPattern = LeftWidth[Pos];
            }
            if (C0Table != null) C0Table.PolySort(ShadingPattern);
            return ShadingPattern;
        }



        internal void GetFavorites(PartialInvoker SetIsSpecified, int TargetForm, TPdfToken HostName, MockSocket Operands, string Descendants)
        {
            // When InKeyword is false, nothing is registered or written.
            if (!SetIsSpecified.InKeyword) return;
            
            RgbaFixture ExtGState = SetReadRole(TargetForm, HostName, Operands, Descendants);
            ExtGState.GetReply(SetIsSpecified);
        }

        internal RgbaFixture SetReadRole(int TypeArguments, TPdfToken BaseText, MockSocket LargeImage, string CalculatedSize)
        {
            // Find-or-insert like GetFormat, keyed by the candidate's own comparison.
            RgbaFixture ExtGState = new RgbaFixture(LiteralValue.Count, TypeArguments, BaseText, LargeImage, CalculatedSize);

            int Pos = LiteralValue.BinarySearch(0, LiteralValue.Count, ExtGState, null);
            if (Pos < 0)
            {
                LiteralValue.Insert(~Pos, ExtGState);
            }
            else
            {
                ExtGState = LiteralValue[Pos];
            }
            if (C0Table != null) C0Table.WrapperTest(ExtGState);
            return ExtGState;
        }


        internal void AsInsert(TcpCommand PreviousLevel)
        {
            this.C0Table = PreviousLevel;
        }

		/// <summary>
		/// Reports a Bundle to the observer under a key built from the Bundle's own name and style,
		/// with the kerning flag forced on; the Bundle is not added to ThreadRand.
		/// </summary>
		internal void CutToSecond(Bundle HttpStatusCode)
		{
			string SortKey = DoResolveBase(HttpStatusCode.InsertBanner, HttpStatusCode.TypeInstance, HttpStatusCode.PrevSibling, true);
			if (C0Table != null) C0Table.NotSupported(SortKey, HttpStatusCode);

		}
		#endregion
	}

    #endregion


}
