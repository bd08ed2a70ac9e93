/*
 * Turns chart functions and images into numbered PDF objects, and lets equal ones be found by
 * comparison. XrdElement holds a function's type code plus optional Domain and Range arrays. Its
 * subclasses add sampled data, interpolation or stitching entries. RunCRAWorker emits the shared
 * entries and then asks each subclass for its own. ContinueType turns a PNG stream, a JPEG or any
 * other image into the bytes, colour space, filter and optional mask that an image XObject needs.
 * Object numbers come from a CV_Line_Flags source, are fetched lazily and are kept once fetched,
 * so a reference written early matches the object written later.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Diagnostics.CodeAnalysis;


namespace FlexCel.Pdf
{
	#region Xref Base classes
	/// <summary>
	/// Base for PDF function objects; ordering and equality use the type code and both arrays, so
	/// two functions built from the same data compare equal.
	/// </summary>
	internal abstract class XrdElement:IComparable
	{

		/// <summary>
		/// Function type code written as the FunctionType entry; each subclass passes a fixed value
		/// (0, 2 or 3) to the base constructor.
		/// </summary>
		protected readonly int EmSize;

		/// <summary>
		/// Object number, 0 until OddPow assigns one; a referrer may assign it before the object
		/// itself is written.
		/// </summary>
		public int DataSlot; //can change, so it can't be readonly

		/// <summary>
		/// Written as Domain when not null.
		/// </summary>
		protected  double[] UrlModifier;
		/// <summary>
		/// Written as Range when not null.
		/// </summary>
		protected double[] MappingStore;


		/// <summary>
		/// Subclass hook that writes its own dictionary entries between the shared entries and the
		/// end of the dictionary.
		/// </summary>
		protected abstract void LengthRange(OptionType Timestamp, CV_Line_Flags HasAutoIncPK, bool OnceProp);

		protected XrdElement(int InnerContent, double[] AnIEnumerable, double[] DBProvider)
		{
			EmSize = InnerContent;
			UrlModifier = AnIEnumerable;
			MappingStore = DBProvider;
		}

		#region IComparable Members

		/// <summary>
		/// Orders by type code first, then Domain, then Range; any non-XrdElement, null included,
		/// sorts before this one (returns 1).
		/// </summary>
		public virtual int CompareTo(object SomeProperty)
		{
			var a = SomeProperty as XrdElement;
			if (a == null) return 1;


			var EmitOnCompile = EmSize.CompareTo(a.EmSize);
			if (EmitOnCompile!= 0)
				return EmitOnCompile;

			EmitOnCompile = RestFnImpl.ExecuteScalar(UrlModifier, a.UrlModifier);
			if (EmitOnCompile!= 0)
				return EmitOnCompile;

			EmitOnCompile = RestFnImpl.ExecuteScalar(MappingStore, a.MappingStore);
			if (EmitOnCompile != 0)
				return EmitOnCompile;

			return 0;
		}

		/// <summary>
		/// Equality is defined by CompareTo, so it matches the ordering used when looking for
		/// duplicates.
		/// </summary>
		public override bool Equals(object EmittedEvents)
		{
			return CompareTo(EmittedEvents) == 0;
		}

		/// <summary>
		/// Null arrays hash as 0. A non-null array hashes by its contents, so two equal arrays
		/// give the same hash.
		/// </summary>
		protected static int RelocateSymURL(double[] QuotedName)
		{
			if (QuotedName == null) return 0;
			int Result = QuotedName.Length;
			// Mixes in each element in order; unchecked lets the product wrap instead of throwing
			// on overflow, e.g. [1.0] gives 1*31 + 1.0.GetHashCode().
			foreach (double d in QuotedName) Result = unchecked(Result * 31 + d.GetHashCode());
			return Result;
		}

		/// <summary>
		/// Hashes only fields that CompareTo also checks, so objects that compare equal always hash
		/// equal.
		/// </summary>
		public override int GetHashCode()
		{
			return AnalysisMode.GetHypothesis(EmSize.GetHashCode(),
				RelocateSymURL(UrlModifier),
				RelocateSymURL(MappingStore));
		}

		#endregion

		/// <summary>
		/// Writes the whole object: slot assignment, object header, FunctionType, Domain and Range
		/// when present, the subclass entries, then the optional stream body from FormatCommas and
		/// the object end. The same flag reaches LengthRange and FormatCommas, so the Length
		/// written always matches the bytes written.
		/// </summary>
		public void RunCRAWorker(OptionType DetailColumn, CV_Line_Flags SendFailureIn, bool UrlData)
		{
			// Must run before GetSizeInBytes, which records the object under DataSlot.
			OddPow(SendFailureIn);
			HeapBuffer.GetSizeInBytes(SendFailureIn, DetailColumn, DataSlot);
			HashedSet.ComposeEmail(DetailColumn);
			HashedSet.DoEdge2(DetailColumn, TPdfToken.FunctionTypeName, EmSize);
			if (UrlModifier != null)
				HashedSet.ScalePoint(DetailColumn, TPdfToken.DomainName, ServiceBuilder.GetWindowLong(UrlModifier, true));
			if (MappingStore != null)
				HashedSet.ScalePoint(DetailColumn, TPdfToken.RangeName, ServiceBuilder.GetWindowLong(MappingStore, true));
			LengthRange(DetailColumn, SendFailureIn, UrlData);

			HashedSet.SetFieldProps(DetailColumn);
			FormatCommas(DetailColumn, SendFailureIn, UrlData);
			HeapBuffer.ProcessChange(DetailColumn);
		}

		/// <summary>
		/// Default writes no stream, because only sampled functions carry data after their
		/// dictionary.
		/// </summary>
		protected virtual void FormatCommas(OptionType PixelGrid, CV_Line_Flags SpaSwedish, bool InheritsType)
		{//noop
		}

		/// <summary>
		/// Assigns only while the slot is 0, so repeated calls from referrers and from RunCRAWorker
		/// keep one number.
		/// </summary>
		internal void OddPow(CV_Line_Flags HttpCache)
		{
			if (DataSlot == 0)
				DataSlot = HttpCache.BrokenMethod();
		}


	}

	#endregion


	#region Specific Functions
	/// <summary>
	/// Function type 0 (sampled). It holds the raw samples, a compressed copy made at construction,
	/// the Size array and the bits per sample.
	/// </summary>
	internal class TableHeap:XrdElement
	{
		/// <summary>
		/// Raw sample bytes; these, not the compressed copy, take part in comparison.
		/// </summary>
		private readonly byte[] FnDo0;
		/// <summary>
		/// Compressed copy, built once in the constructor so that LengthRange and FormatCommas
		/// agree on its size.
		/// </summary>
		private readonly byte[] AliasFormat;
		/// <summary>
		/// Bits per sample.
		/// </summary>
		private readonly int RcWork;
		/// <summary>
		/// Written as the Size array.
		/// </summary>
		private readonly int[] Intersect;

		internal TableHeap(double[] SerializedType, double[] Counter2, byte[] BeginRegexType, int IsReadonly, int[] CorrelationId): base(0, SerializedType, Counter2)
		{
			FnDo0 = BeginRegexType;
			AliasFormat = OptionType.RemoveUser(BeginRegexType);
			RcWork = IsReadonly;
			Intersect = CorrelationId;
		}

		#region IComparable Members

		/// <summary>
		/// Runs after the base check, which has already matched the type code, so the cast gets a
		/// TableHeap whenever the base found the type codes equal.
		/// </summary>
		public override int CompareTo(object VisualLineMode)
		{
			var CB = base.CompareTo(VisualLineMode);
			if (CB != 0)
				return CB;
			var o = VisualLineMode as TableHeap;

			CB = RestFnImpl.RemoveDotSlash(FnDo0, o.FnDo0);
			if (CB != 0)
				return CB;

			CB = RestFnImpl.TogglePause(Intersect, o.Intersect);
			if (CB != 0)
				return CB;

			CB = RcWork.CompareTo(o.RcWork);
			return CB;
		}

		/// <summary>
		/// Uses the sample length rather than the sample contents; equal objects still hash equal.
		/// </summary>
		public override int GetHashCode()
		{
			return AnalysisMode.DelayBind(EmSize.GetHashCode(), XrdElement.RelocateSymURL(UrlModifier), XrdElement.RelocateSymURL(MappingStore),
				FnDo0.Length,RcWork.GetHashCode());
		}
		#endregion

		#region HashedSet
		/// <summary>
		/// Picks the bytes to emit; the decision comes from BuildDoc alone, so every caller sees
		/// the same choice.
		/// </summary>
		private byte[] IgnoreRequest(bool DoubleNull)
		{
			if (BuildDoc(DoubleNull)) return AliasFormat;
			return FnDo0;
		}

		private bool BuildDoc(bool CanDragDrop)
		{
			// Compresses only when allowed and when that saves more than 30 bytes, e.g. 100 raw
			// against 60 compressed gives 100 > 90, so the compressed copy is used; 100 against 80
			// keeps the raw bytes.
			return CanDragDrop && (FnDo0.Length > AliasFormat.Length + 30);
		}

		/// <summary>
		/// Length comes from the chosen byte array; a filter entry is added only when the
		/// compressed copy is chosen.
		/// </summary>
		protected override void LengthRange(OptionType CalendarBase, CV_Line_Flags ReplaceMode, bool NestingLevel)
		{
			HashedSet.ScalePoint(CalendarBase, TPdfToken.LengthName, IgnoreRequest(NestingLevel).Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
			if (BuildDoc(NestingLevel))
				ScriptResult.AddPolygon(CalendarBase);  

			HashedSet.ScalePoint(CalendarBase, TPdfToken.SizeName, ServiceBuilder.ResolveCurrent(Intersect, true));
			HashedSet.DoEdge2(CalendarBase, TPdfToken.BitsPerSampleName, RcWork);
		}

		/// <summary>
		/// Writes the stream body; it calls IgnoreRequest with the same flag LengthRange got, so
		/// the body length equals the Length entry.
		/// </summary>
		protected override void FormatCommas(OptionType ContextFactory, CV_Line_Flags IsAbstract, bool Disallow)
		{
			ScriptResult.ToFloat64(ContextFactory);
			var cmt = IgnoreRequest(Disallow);
			ContextFactory.InsertNull(cmt);
			ScriptResult.OnLogMessage(ContextFactory);
		}
		#endregion

	}

	/// <summary>
	/// Type 2 function: interpolates between two output arrays with an exponent.
	/// </summary>
	internal class LinearClamped:XrdElement
	{
		/// <summary>
		/// Written as C0.
		/// </summary>
		private readonly double[] ErrorOccurred;
		/// <summary>
		/// Written as C1.
		/// </summary>
		private readonly double[] NugetFile;
		/// <summary>
		/// Exponent, written as N.
		/// </summary>
		private readonly double Creators;

		internal LinearClamped(double[] MaxHistory, double[] Encodings, double[] OpenWindows, double[] ControlPoints, double RealmUrl) : base(2, MaxHistory, Encodings)
		{
			ErrorOccurred = OpenWindows;
			NugetFile = ControlPoints;
			Creators = RealmUrl;
		}

		#region IComparable Members
		/// <summary>
		/// After the base check, compares C0, C1 and then the exponent.
		/// </summary>
		public override int CompareTo(object FirstChild)
		{
			var CB = base.CompareTo(FirstChild);
			if (CB != 0) return CB;
			var o = FirstChild as LinearClamped;

			CB = RestFnImpl.ExecuteScalar(ErrorOccurred, o.ErrorOccurred);
			if (CB != 0)
				return CB;

			CB = RestFnImpl.ExecuteScalar(NugetFile, o.NugetFile);
			if (CB != 0)
				return CB;

			CB = Creators.CompareTo(o.Creators);
			return CB;
		}

		public override int GetHashCode()
		{
			return AnalysisMode.CreateJToken(EmSize, XrdElement.RelocateSymURL(UrlModifier), XrdElement.RelocateSymURL(MappingStore),
				XrdElement.RelocateSymURL(ErrorOccurred), XrdElement.RelocateSymURL(NugetFile), Creators.GetHashCode());
		}
		#endregion

		protected override void LengthRange(OptionType FieldOfView, CV_Line_Flags Culture, bool VirtualPaths)
		{
			HashedSet.ScalePoint(FieldOfView, TPdfToken.C0Name, ServiceBuilder.GetWindowLong(ErrorOccurred, true));
			HashedSet.ScalePoint(FieldOfView, TPdfToken.C1Name, ServiceBuilder.GetWindowLong(NugetFile, true));
			HashedSet.ScalePoint(FieldOfView, TPdfToken.NName, ServiceBuilder.AlsoListenTo(Creators));
		}

	}

	/// <summary>
	/// Type 3 function: stitches child functions over sub-ranges.
	/// </summary>
	internal class ItemsSample:XrdElement
	{
		/// <summary>
		/// Child functions, referenced by object number inside the Functions array.
		/// </summary>
		private readonly XrdElement[] TheEtagRequest;
		/// <summary>
		/// Written as Bounds.
		/// </summary>
		private readonly double[] DefaultLocale;
		/// <summary>
		/// Written as Encode.
		/// </summary>
		private readonly double[] MaxHistory;

		internal ItemsSample(double[] CuisinesIndian, double[] ConversationId, XrdElement[] MenuOrder, double[] NewEndDate, double[] ServiceBus) : base(3, CuisinesIndian, ConversationId)
		{
			TheEtagRequest = MenuOrder;
			DefaultLocale = NewEndDate;
			MaxHistory = ServiceBus;
		}

		#region IComparable Members
		/// <summary>
		/// Compares the child count first, then each child in order through its own CompareTo, then
		/// Bounds and Encode.
		/// </summary>
		public override int CompareTo(object IsPreserveSig)
		{
			var CB = base.CompareTo(IsPreserveSig);
			if (CB != 0) return CB;
			var o = IsPreserveSig as ItemsSample;

			CB = TheEtagRequest.Length.CompareTo(o.TheEtagRequest.Length);
			if (CB != 0)
				return CB;

			for (int i = 0; i < TheEtagRequest.Length; i++)
			{
				CB = TheEtagRequest[i].CompareTo(o.TheEtagRequest[i]);
				if (CB != 0)
					return CB;
			}
				 

			CB = RestFnImpl.ExecuteScalar(DefaultLocale, o.DefaultLocale);
			if (CB != 0)
				return CB;

			CB = RestFnImpl.ExecuteScalar(MaxHistory, o.MaxHistory);
			return CB;
		}

		/// <summary>
		/// Hashes only the child count, not the children, which stays consistent with CompareTo.
		/// </summary>
		public override int GetHashCode()
		{
			return AnalysisMode.CreateJToken(EmSize, XrdElement.RelocateSymURL(UrlModifier), XrdElement.RelocateSymURL(MappingStore),
				TheEtagRequest.Length, XrdElement.RelocateSymURL(DefaultLocale), XrdElement.RelocateSymURL(MaxHistory));
		}
		#endregion

		protected override void LengthRange(OptionType Expires, CV_Line_Flags WriteCount2, bool HasTypes)
		{
			// Functions holds references to the children, wrapped in array brackets.
			HashedSet.ScalePoint(Expires, TPdfToken.FunctionsName, TPdfTokens.GetString(TPdfToken.OpenArray) + DelayServiceReplacement(Expires, WriteCount2) + TPdfTokens.GetString(TPdfToken.CloseArray));
			HashedSet.ScalePoint(Expires, TPdfToken.BoundsName, ServiceBuilder.GetWindowLong(DefaultLocale, true));
			HashedSet.ScalePoint(Expires, TPdfToken.EncodeName, ServiceBuilder.GetWindowLong(MaxHistory, true));
		}

		/// <summary>
		/// Assigns each child its object number if it lacks one, then appends a reference to it
		/// followed by a space. A later write of that child keeps the number, because OddPow never
		/// reassigns.
		/// </summary>
		private string DelayServiceReplacement(OptionType Extent, CV_Line_Flags ReplicaSetName)
		{
			var result = new StringBuilder(TheEtagRequest.Length * 10);
			foreach (var f in TheEtagRequest)
			{
				f.OddPow(ReplicaSetName);
				result.Append(HeapBuffer.DataTypesTest(f.DataSlot));
				result.Append(" ");
			}

			return result.ToString();
		}
	}

    #endregion

    #region Images
    /// <summary>
    /// Image XObject built from a stream or a TUIImage, with an optional second object as its mask.
    /// Ordering compares image bytes, colour space, key colour and mask bytes.
    /// </summary>
    internal class ContinueType: IComparable
    {
        /// <summary>
        /// Encoded image data written as the main stream.
        /// </summary>
        private byte[] CodeView;
        /// <summary>
        /// Number used in the image resource name.
        /// </summary>
        private readonly int NewElements;
        /// <summary>
        /// Width in pixels.
        /// </summary>
        private int AskForTime;
        /// <summary>
        /// Height in pixels.
        /// </summary>
        private int VanityUriSsl;
        /// <summary>
        /// Bits per component.
        /// </summary>
        private int Inclock;
        /// <summary>
        /// ColorSpace value.
        /// </summary>
        private string ParseOnly;
        /// <summary>
        /// Filter name.
        /// </summary>
        private string NestingLevel;
        /// <summary>
        /// DecodeParms for the main image; null for JPEG.
        /// </summary>
        private string DoDeleteTask;
        /// <summary>
        /// DecodeParms for the soft mask; null for JPEG.
        /// </summary>
        private string AdtTokenHeader;
        /// <summary>
        /// Mask colour range, or null when no key colour applies.
        /// </summary>
        private string ShowTasks;
        /// <summary>
        /// Soft mask bytes; a mask object is written only when this is set.
        /// </summary>
        private byte[] KeyValueRegex;
        /// <summary>
        /// Bytes written as the mask stream when present.
        /// </summary>
        private byte[] LoopSym;
        /// <summary>
        /// Transparent colour packed with red in the low byte; -1 means none.
        /// </summary>
        private readonly long DeviceName;
        /// <summary>
        /// Object number of the image, 0 until ParseGitConfig assigns one.
        /// </summary>
        private int StandAloneSig;
        /// <summary>
        /// Object number of the mask object, assigned only when a soft mask exists.
        /// </summary>
        private int VALUETYPE;

        /// <summary>
        /// A stream that passes the PNG check is read directly. Otherwise the image comes from
        /// Global or is decoded from the stream; it is kept as JPEG when forced or when already
        /// JPEG, and any other image is re-encoded to PNG first.
        /// </summary>
        public ContinueType(TUIImage Global, int IsNested, Stream AllEvents, long IsInt32, bool CurrentHeader, bool EncodeMessage, TUIRectangle EmailLink)
        {
            NewElements = IsNested;
            ShowTasks = null;
            KeyValueRegex = null;
            DeviceName = IsInt32;

            if ((AllEvents != null) && TPdfPng.CheckIt(AllEvents))
            {
                // Rewinds, because the PNG check has already read from the stream.
                AllEvents.Position = 0;
                ToCSharp(AllEvents, EncodeMessage);
                return;
            }

            var img = Global;
            try
            {
                if ((Global == null) && (AllEvents != null))
                {
                    AllEvents.Position = 0;
                    img = TUIImage.FromStream(AllEvents);
                }

                if (CurrentHeader || img.RawFormat == TXlsImgType.Jpeg)
                {
                    HasValidRule(img, AllEvents, EmailLink);
                    return;
                }

                SetItem(img, EncodeMessage, EmailLink);
            }
            finally
            {
                // Disposes only an image decoded here; a caller's image is left to the caller.
                if (img != null && !ReferenceEquals(img, Global))
                {
                    img.Dispose();
                }
            }
        }

        /// <summary>
        /// Re-encodes to PNG in memory and then takes the PNG path, so every non-JPEG image goes
        /// through ToCSharp.
        /// </summary>
        private void SetItem(TUIImage BrushWidth, bool Value5, TUIRectangle BackContent)
        {
            using (var ms = new MemoryStream())
            {
                RaiseEventPair(BrushWidth, BackContent, ms, TXlsImgType.Png);
                ms.Position = 0;
                ToCSharp(ms, Value5);
            }
        }
        
        /// <summary>
        /// Metafiles are rasterised to the given rectangle before saving, since they have no pixel
        /// data of their own.
        /// </summary>
        private static void RaiseEventPair(TUIImage NeedDetail, TUIRectangle SizeOnDisk, MemoryStream IsDebugging, TXlsImgType Referer)
        {
            if (NeedDetail.IsMetafile)
            {
                using (TUIImage img = NeedDetail.RasterMetafile(SizeOnDisk))
                    img.Save(IsDebugging, Referer);
                return;
            }
            NeedDetail.Save(IsDebugging, Referer);
        }
        private void HasValidRule(TUIImage LastStatus, Stream IdentityInsert, TUIRectangle FontColor)
        {
            // A MemoryStream holding a JPEG gives the original bytes and is embedded as is. Other
            // sources are re-encoded below.
            if (IdentityInsert is MemoryStream ms && LastStatus.RawFormat == TXlsImgType.Jpeg)
            {
                CodeView = ms.ToArray();
            }
            else CodeView = null;

            // JPEG output always uses 8 bits and the DCT filter, and needs no predictor
            // parameters.
            Inclock = 8;
            DoDeleteTask = null;
            AdtTokenHeader = null;
            if (LastStatus.Is8bitGrayscale)
            {
                ParseOnly = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
            }
            else
            {
                ParseOnly = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
            }
            NestingLevel = TPdfTokens.GetString(TPdfToken.DCTDecodeName);
            AskForTime = (int)LastStatus.Width;
            VanityUriSsl = (int)LastStatus.Height;

            // Reached when the source was not JPEG bytes in memory; saves the image as JPEG.
            if (CodeView == null)
            {
                using (var XsiNs = new MemoryStream())
                {
                    RaiseEventPair(LastStatus, FontColor, XsiNs, TXlsImgType.Jpeg);
                    CodeView = XsiNs.ToArray();
                }
            }


            // Builds a Mask range of plus or minus 15 around the key colour, clamped to 0..255;
            // e.g. r=10 gives 0 25, and r=250 gives 235 255.
            if (DeviceName != -1)
            {
                int r = (int)((DeviceName) & 0xFF);
                int g = (int)((DeviceName >> 8) & 0xFF);
                int b = (int)((DeviceName >> 16) & 0xFF);
                ShowTasks = TPdfTokens.GetString(TPdfToken.OpenArray) + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", new object[] { Math.Max(r - 15, 0), Math.Min(r + 15, 255), Math.Max(g - 15, 0), Math.Min(g + 15, 255), Math.Max(b - 15, 0), Math.Min(b + 15, 255) })
                    + TPdfTokens.GetString(TPdfToken.CloseArray);
            }
        }

        /// <summary>
        /// Reads the PNG into a DomRegion whose data lands in ms, then fills size, bit depth,
        /// colour space, key colour, masks and predictor parameters from it.
        /// </summary>
        private void ToCSharp(Stream FakeEvents, bool IndentLengths)
        {

            using (var ms = new MemoryStream())
            {
                DomRegion pngImg = new DomRegion(ms);
                TPdfPng.NotFullLine(FakeEvents, pngImg);


                CodeView = ms.ToArray();
                AskForTime = (int)pngImg.HwndParent;
                VanityUriSsl = (int)pngImg.IndexHint;
                Inclock = pngImg.MockClient;

                // 16-bit samples are rejected.
                if (Inclock == 16)
                {
                    PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                }

                int numColors = 1;
                // Switches on the PNG colour type: 0 grey, 2 RGB, 3 palette, 4 grey with alpha, 6
                // RGB with alpha; any other value is rejected.
                switch (pngImg.RChevron)
                {
                    case 0:
                        ParseOnly = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
                        if ((pngImg.Senders != null) && (pngImg.Senders.Length >= 2))
                        {
                            // Combines two bytes big-endian into one grey level, used as both ends
                            // of the range, e.g. 0x01 0x02 gives [258 258].
                            ShowTasks = TPdfTokens.GetString(TPdfToken.OpenArray) + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {0}", (pngImg.Senders[0] << 8) + pngImg.Senders[1])
                                + TPdfTokens.GetString(TPdfToken.CloseArray);
                        }
                        break;

                    case 2:
                        ParseOnly = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
                        numColors = 3;
                        if ((pngImg.Senders != null) && (pngImg.Senders.Length >= 6))
                        {
                            // Same big-endian pairing for each of red, green and blue, with each
                            // value repeated as a min and max pair.
                            ShowTasks = TPdfTokens.GetString(TPdfToken.OpenArray) + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (pngImg.Senders[0] << 8) + pngImg.Senders[1], (pngImg.Senders[2] << 8) + pngImg.Senders[3],
                                (pngImg.Senders[4] << 8) + pngImg.Senders[5]) + TPdfTokens.GetString(TPdfToken.CloseArray);
                        }
                        break;
                    case 3:
                        ParseOnly = GetDouble(pngImg.Expires);
                        if ((pngImg.Senders != null) && (pngImg.Senders.Length > 0))
                        {
                            // For palette images with transparency data, the result replaces
                            // EntityType, which is what becomes the soft mask below.
                            pngImg.EntityType = TPdfPng.TestOneMinute(CodeView, AskForTime, VanityUriSsl, pngImg.Senders, Inclock);
                        }
                        break;

                    case 4:
                        ParseOnly = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
                        break;

                    case 6:
                        ParseOnly = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
                        numColors = 3;
                        break;

                    default:
                        PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                        break;
                }

                // The soft mask is kept only when the caller allows it.
                if (IndentLengths)
                {
                    KeyValueRegex = pngImg.EntityType;
                }

                LoopSym = pngImg.FauxPassword;

                // Any nonzero value rejects the image.
                if (pngImg.ExpectedJson != 0)
                {
                    PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                }

                NestingLevel = TPdfTokens.GetString(TPdfToken.FlateDecodeName);
                // The predictor parameters give the colour count (1 or 3), bit depth and width, so
                // a reader can undo the per-row filtering of the Flate data.
                DoDeleteTask = TPdfTokens.GetString(TPdfToken.StartDictionary) + string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) + string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", numColors) 
                    + string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", Inclock) + string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", AskForTime) + TPdfTokens.GetString(TPdfToken.EndDictionary);
                // The soft mask is always one 8-bit channel at the image width.
                AdtTokenHeader = TPdfTokens.GetString(TPdfToken.StartDictionary) + string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) + string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1) 
                    + string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) + string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", AskForTime) + TPdfTokens.GetString(TPdfToken.EndDictionary);
            }
        }

        /// <summary>
        /// Builds an Indexed colour space over DeviceRGB with the palette as a hex string; the high
        /// index is entries minus 1, e.g. a 6-byte palette gives 1.
        /// </summary>
        private static string GetDouble(byte[] SimpleValue)
        {
            string res = TPdfTokens.GetString(TPdfToken.OpenArray) + TPdfTokens.GetString(TPdfToken.IndexedName) + " " + TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " " + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", (int)((SimpleValue.Length / 3) - 1)) + " ";

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < SimpleValue.Length; i++)
            {
                sb.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:X2}", SimpleValue[i]));
            }

            return res + "<" + sb.ToString() + ">" + TPdfTokens.GetString(TPdfToken.CloseArray);
        }

        /// <summary>
        /// Compares by image bytes, colour space, key colour and mask bytes, so identical images can be written
        /// once.
        /// </summary>
        public int CompareTo(object NestedStruct)
        {
            ContinueType o = NestedStruct as ContinueType;
            if (o == null) return 1;

            // Shorter data sorts first; equal lengths are then compared byte by byte.
            var CB = CodeView.Length.CompareTo(o.CodeView.Length);
            if (CB != 0) return CB;

            for (int i = 0; i < CodeView.Length; i++)
            {
                var TB = CodeView[i].CompareTo(o.CodeView[i]);
                if (TB != 0) return TB;
            }

            CB = String.CompareOrdinal(ParseOnly, o.ParseOnly);
            if (CB != 0) return CB;

            var IW = DeviceName.CompareTo(o.DeviceName);
            if (IW != 0) return IW;

            // An image without a soft mask sorts before one with a mask.
            if (KeyValueRegex == null)
            {
                if (o.KeyValueRegex != null) return -1;
                return 0;
            }

            if (o.KeyValueRegex == null) return 1;

            CB = KeyValueRegex.Length.CompareTo(o.KeyValueRegex.Length);
            if (CB != 0) return CB;

            for (int i = 0; i < KeyValueRegex.Length; i++)
            {
                var TB = KeyValueRegex[i].CompareTo(o.KeyValueRegex[i]);
                if (TB != 0) return TB;
            }

            return 0;
        }

        /// <summary>
        /// Writes the resource name, assigns the image object number on first use and writes a
        /// reference to it. When a soft mask exists it also reserves the mask number, which
        /// XrdImageCalc needs before that mask is written.
        /// </summary>
        public void ParseGitConfig(OptionType UrlOverride, CV_Line_Flags NumberToReturn)
        {
            HostControl.EncodeTypeName(UrlOverride, TPdfTokens.GetString(TPdfToken.ImgPrefix) + NewElements.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");

            if (StandAloneSig <= 0) StandAloneSig = NumberToReturn.BrokenMethod();
            HeapBuffer.GetErrors(UrlOverride, StandAloneSig);

            if (KeyValueRegex != null && VALUETYPE <= 0) VALUETYPE = NumberToReturn.BrokenMethod();
        }

        /// <summary>
        /// Draws the image by its resource name.
        /// </summary>
        public void TestLength2(OptionType UncheckedToken)
        {
            HostControl.ReadToken(UncheckedToken, TPdfTokens.GetString(TPdfToken.ImgPrefix) + NewElements.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo));
        }


        /// <summary>
        /// Writes the image object, then the mask object only when a soft mask exists;
        /// ParseGitConfig must run first so both numbers are set.
        /// </summary>
        public void ShouldExist(OptionType CustomProperty, CV_Line_Flags IsOrganizer)
        {
            XrdImageCalc(CustomProperty, IsOrganizer, false, StandAloneSig);
            if (KeyValueRegex != null)
            {
                XrdImageCalc(CustomProperty, IsOrganizer, true, VALUETYPE);
            }
        }

        /// <summary>
        /// One writer serves both objects. NullTwo false gives the image dictionary and data;
        /// NullTwo true gives the mask, either a 1-bit image mask from LoopSym when no key colour
        /// is set, or an 8-bit grey soft mask.
        /// </summary>
        private void XrdImageCalc(OptionType AstNodes, CV_Line_Flags NtlmSupport, bool NullTwo, int ImageUrl)
        {
            HeapBuffer.GetSizeInBytes(NtlmSupport, AstNodes, ImageUrl);
            HashedSet.ComposeEmail(AstNodes);
            HashedSet.DownloadItem(AstNodes, TPdfToken.TypeName, TPdfToken.XObjectName);
            HashedSet.DownloadItem(AstNodes, TPdfToken.SubtypeName, TPdfToken.ImageName);
            HashedSet.DoEdge2(AstNodes, TPdfToken.WidthName, AskForTime);
            HashedSet.DoEdge2(AstNodes, TPdfToken.HeightName, VanityUriSsl);
            if (!NullTwo)
            {
                HashedSet.DoEdge2(AstNodes, TPdfToken.BitsPerComponentName, Inclock);
                if (KeyValueRegex != null)
                {
                    // The image points to its mask through the number reserved in ParseGitConfig.
                    HashedSet.ScalePoint(AstNodes, FirstExtent, HeapBuffer.DataTypesTest(VALUETYPE));
                }
                if (ShowTasks != null)
                {
                    HashedSet.ScalePoint(AstNodes, TPdfToken.MaskName, ShowTasks);
                }

                HashedSet.DoEdge2(AstNodes, TPdfToken.LengthName, CodeView.Length);
                HashedSet.ScalePoint(AstNodes, TPdfToken.ColorSpaceName, ParseOnly);
                if (DoDeleteTask != null)
                {
                    HashedSet.ScalePoint(AstNodes, TPdfToken.DecodeParmsName, DoDeleteTask);
                }
            }
            else if ((LoopSym != null) && (ShowTasks == null))
            {
                AssertEquality(AstNodes);
            }
            else
            {
                HashedSet.DoEdge2(AstNodes, TPdfToken.BitsPerComponentName, 8);
                HashedSet.DoEdge2(AstNodes, TPdfToken.LengthName, KeyValueRegex.Length);
                HashedSet.DownloadItem(AstNodes, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
                if (AdtTokenHeader != null)
                {
                    HashedSet.ScalePoint(AstNodes, TPdfToken.DecodeParmsName, AdtTokenHeader);
                }
            }

                    // Both image and mask use the same filter name.
                    HashedSet.ScalePoint(AstNodes, TPdfToken.FilterName, NestingLevel);
            HashedSet.SetFieldProps(AstNodes);

            ScriptResult.ToFloat64(AstNodes);

            if (!NullTwo)
            {
                AstNodes.InsertNull(CodeView);
            }
            else if (LoopSym != null)
            {
                AstNodes.InsertNull(LoopSym);
            }
            else
            {
                AstNodes.InsertNull(KeyValueRegex);
            }


            ScriptResult.OnLogMessage(AstNodes);

            HeapBuffer.ProcessChange(AstNodes);
        }

        /// <summary>
        /// Key used to link the mask: Mask when LoopSym is set, SMask otherwise.
        /// </summary>
        private TPdfToken FirstExtent
        {
            get
            {
                if (LoopSym != null)
                    return TPdfToken.MaskName;

                return TPdfToken.SMaskName;
            }
        }
        /// <summary>
        /// Stencil mask entries: 1 bit per component and ImageMask set to true.
        /// </summary>
        private void AssertEquality(OptionType IsSecondary)
        {
            HashedSet.DoEdge2(IsSecondary, TPdfToken.BitsPerComponentName, 1);
            HashedSet.DoEdge2(IsSecondary, TPdfToken.LengthName, LoopSym.Length);
            HashedSet.DownloadItem(IsSecondary, TPdfToken.ImageMaskName, TPdfToken.TrueText);
        }

    }
    #endregion

}
