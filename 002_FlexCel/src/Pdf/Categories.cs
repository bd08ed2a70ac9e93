/*
 * Writes PDF objects for a TrueType font with single-byte codes, for lists of referenced objects,
 * for PDF functions, and for JPEG or PNG images. Categories records which byte codes the text uses
 * (the first and last code, plus a bitmap of codes when subsetting), measures text widths with
 * fallback fonts, and then writes the font dictionary with its Widths array. MyOwnUrlMaker keeps a
 * list of TimeAuto objects, passes each writing step to every item, and joins their object numbers
 * into an array. TimeAuto and Setting reserve their object number from the DatabaseSchema when it
 * is first needed, so numbers must be reserved before any reference to them is written.
 * OptionValue turns an input image into JPEG or deflated PNG data, with optional colour-key or
 * mask data, and writes it as an image XObject plus an optional mask object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Categories  
	/// <summary>
	/// Single-byte TrueType font that records the codes it uses and writes its own font dictionary
	/// from them.
	/// </summary>
	internal class Categories: PackerEncoding
	{
		/// <summary>
		/// Copied from the NormalMode argument. Together with GradientOutput, it decides whether
		/// used codes go into the SingleByte bitmap and whether two extra object numbers are
		/// reserved.
		/// </summary>
		private bool NodeStack;
		/// <summary>
		/// True only when the font is written as a subset (TFontSubset.Subset).
		/// </summary>
		private bool GradientOutput;
		
		/// <summary>
		/// -1 means no code has been recorded yet; Commands3 lowers it to the smallest byte code
		/// seen.
		/// </summary>
		protected int PointerHover;	//where to start indexing.
		protected int GitCommitHash;	//where to finish indexing

		/// <summary>
		/// Object number of the font descriptor, reserved once in TestRename and referenced by the
		/// FontDescriptor entry.
		/// </summary>
		private int CurveB;
		/// <summary>
		/// EnabledName and EnvPrefix are two further object numbers, reserved only for a subset
		/// font when NodeStack is set, and passed to OddModTwoPow.
		/// </summary>
		private int EnabledName;
		private int EnvPrefix;
	
		public Categories(TUIFont MaxStackSize, int ResetPeriod, bool NormalMode, TFontSubset DataUri, bool SomeMethod, bool RemovalLength, LeafReal32 ConfigPath, TUIFontStyle Passives, MetaExpr FileSummaries):
			base(MaxStackSize, ResetPeriod, SomeMethod, RemovalLength, ConfigPath, Passives, FileSummaries)
		{
			NodeStack = NormalMode;
			GradientOutput = DataUri == TFontSubset.Subset;
			PointerHover = -1;
			GitCommitHash = 0;

			// The bitmap starts with bit 7 of byte 0 set, which is the bit DoTest sets for code 0,
			// so code 0 always counts as used.
			SingleByte.Add(128);
		}

		/// <summary>
		/// Bitmap of used codes, most significant bit first: code n lives in byte n/8 at bit 7 -
		/// n%8.
		/// </summary>
		private List<byte> SingleByte = new List<byte>();

		#region Miscellaneous

		private static string ParseEmptyText()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		private static string AlertAll()
		{
			return TPdfTokens.GetString(TPdfToken.TrueTypeName);
		}

		
		/// <summary>
		/// Writes the Widths array for every code from the first used code to the last one. Each
		/// byte code is mapped back to a character, whose width is looked up and rounded before it
		/// is written. With no code recorded, the range clamps to 0..0, so the array holds a single
		/// width.
		/// </summary>
		private void GetOverlayIcon(DockContainer AuthorCountry)
        {

			Choice.BuildRoute(AuthorCountry, TPdfTokens.GetString(TPdfToken.WidthsName)+ " " + TPdfTokens.GetString(TPdfToken.OpenArray));

			int MinChar = PointerHover;
			if (MinChar < 0)
			{
				MinChar = 0;
			}
			for (int i = MinChar; i <= GitCommitHash; i++)
			{
				int c = MessagePart.ReadUInt16((byte)i);

				Choice.BuildRoute(AuthorCountry, StubBehavior.TestRegex(Math.Round(
					DetailColumn.SetTabLabel(DetailColumn.SaveNewValue(c, false)))));
			}
			Choice.BuildRoute(AuthorCountry, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		#endregion


		/// <summary>
		/// Converting the text to bytes is left entirely to MessagePart.
		/// </summary>
		internal override Byte[] BeginDelete(String ConferenceDao)
		{
			return MessagePart.ReaderRead(ConferenceDao);
		}

		/// <summary>
		/// Measures the width of Levels. For each character MultipleMixins may pick another font;
		/// when it does, that font measures the single character, the position is flagged in
		/// isNamed and its code stays 0. The flags and codes then go to CreateRouteUrl in one call,
		/// and the two parts are summed. Example: for "ab" where only "b" comes from another font,
		/// w holds the width of b and codes is [code of a, 0].
		/// </summary>
		public override double Relocate(String Levels)
		{
			double w = 0;

			int[] codes = new int[Levels.Length];
			Boolean[] isNamed = new Boolean[Levels.Length];
			for (int i = 0; i < Levels.Length; i++)
			{
				BazViewModel CurFnt = MultipleMixins(Levels[i], 0);
				if ((object)CurFnt != this && CurFnt != null)
				{
					w += CurFnt.Relocate(new string(Levels[i], 1));
					isNamed[i] = true;
				}
				else
				{
					codes[i] = DetailColumn.SaveNewValue(Levels[i], true);
				}
			}
			return w + DetailColumn.CreateRouteUrl(codes, isNamed);
		}


        /// <summary>
        /// Maps each character to a code with the flag set to false (Relocate passes true), then
        /// lets ReportErrors build the result from the string and those codes.
        /// </summary>
        public override PatternHelper[] MemberIsHidden(string NameChanged)
        {
            int[] codes = new int[NameChanged.Length];
            for (int i = 0; i < NameChanged.Length; i++)
            {
                codes[i] = DetailColumn.SaveNewValue(NameChanged[i], false);
            }
            return DetailColumn.ReportErrors(NameChanged, codes);
        }

		/// <summary>
		/// Reserves this font's extra object numbers after the base class has reserved its own. The
		/// CurveB &lt;= 0 test makes this happen once, so repeated calls keep the same numbers.
		/// </summary>
		public override void TestRename(DockContainer BlobEndpoint, DatabaseSchema IsInt64)
		{
			base.TestRename(BlobEndpoint, IsInt64);
			if (CurveB <= 0)
			{
				CurveB = IsInt64.ToRoute();
				if (GradientOutput && NodeStack)
				{
					EnabledName = IsInt64.ToRoute(); 
					EnvPrefix = IsInt64.ToRoute(); 
				}
			}
		}


		/// <summary>
		/// Writes the font dictionary object: Type, Subtype, BaseFont, an Encoding entry unless
		/// DetailColumn.NotExists() is true, FirstChar and LastChar, a reference to the descriptor,
		/// then Widths. It reads CurveB, so TestRename must run first. All text must be recorded
		/// before this call, because FirstChar, LastChar and Widths come from the range as it
		/// stands now.
		/// </summary>
		public override void OnBeginOpen(DockContainer MethodCount, DatabaseSchema Screen)
		{
			Notify.IsPathRooted(Screen, MethodCount, PopAll);
			Utilities.ArglistCall(MethodCount);
		
			Utilities.FromRgbColor(MethodCount, TPdfToken.TypeName, TPdfToken.FontName);
			Utilities.HasExtension(MethodCount, TPdfToken.SubtypeName, AlertAll());

			Utilities.HasExtension(MethodCount, TPdfToken.BaseFontName, SetClassLayout(NodeStack, GradientOutput));
			if (!DetailColumn.NotExists())
			{
				Utilities.HasExtension(MethodCount, TPdfToken.EncodingName, ParseEmptyText());
			}

			// Same clamp as in GetOverlayIcon, so FirstChar matches the first entry of the Widths
			// array.
			long MinChar = PointerHover;
			if (MinChar < 0)
			{
				MinChar = 0;
			}
			Utilities.HasExtension(MethodCount, TPdfToken.FirstCharName, StubBehavior.ReadAssembly(MinChar));
			Utilities.HasExtension(MethodCount, TPdfToken.LastCharName, StubBehavior.ReadAssembly(GitCommitHash));
			Utilities.HasExtension(MethodCount, TPdfToken.FontDescriptorName, Notify.TryMasterJoin(CurveB));

			GetOverlayIcon(MethodCount);
			
			Utilities.GetAssetUrls(MethodCount);
			Notify.PassThruArray(MethodCount);
			MethodCount.GetCaller(Screen);

			// The related objects are written with the three reserved numbers and both flags.
			OddModTwoPow(MethodCount, CurveB, EnabledName, EnvPrefix, Screen, NodeStack, GradientOutput);
		}

		/// <summary>
		/// Returns the used-code bitmap padded with zero bytes to DefineValue()/8 + 1 bytes.
		/// Example: a DefineValue() of 20 gives bytes = 2, so a one-byte list grows to three bytes.
		/// A longer list is returned as it is, and ToArray hands out a copy.
		/// </summary>
		public override Byte[] ToLongString()
		{   
			int bytes = CloudOwnerSync.DefineValue()/8;
			for (int i = SingleByte.Count; i <= bytes; i++)
			{
				SingleByte.Add(0);
			}
			return SingleByte.ToArray();
		}

		/// <summary>
		/// Records that code Extends is used and reports whether this font has it. If it does not,
		/// the fallback font at level TypeOfParsing is asked at the next level, and when that
		/// succeeds the call returns true without recording the code here. At level 0 the code is
		/// recorded even when no font has it, so the top font still covers it.
		/// </summary>
		public override bool Commands3(int Extends, int TypeOfParsing)
		{
			bool ret = DetailColumn.WrapPong(Extends);

			if (!ret)
			{
				BazViewModel curFnt = TryWithKey(TypeOfParsing);
				if (curFnt != null)
				{
					if (curFnt.Commands3(Extends, TypeOfParsing + 1))
					{
                        return true;
					}

				}
			}

			if (ret || TypeOfParsing == 0)
			{
				// Example: recording codes 65 and then 32 leaves PointerHover at 32 and
				// GitCommitHash at 65.
				byte chrW = MessagePart.RegisterType(Extends);
				if (PointerHover < 0 || chrW < PointerHover) PointerHover = chrW;
				if (chrW > GitCommitHash) GitCommitHash = chrW;

				if (NodeStack && GradientOutput)
				{
					// The bitmap is keyed by the code from StripNamespace, not by the byte chrW.
					int code = CloudOwnerSync.StripNamespace(Extends);
					DoTest(code);
				}
			}

			return ret;
		}

		/// <summary>
		/// Sets the bit for code ScrollViewer, growing the list with zero bytes first. Example:
		/// code 10 gives byte 1 and bit 2, so byte 1 is ORed with 1 &lt;&lt; 5 = 32.
		/// </summary>
		private void DoTest(int ScrollViewer)
		{
			int bytenum = ScrollViewer / 8;
		
			int i;
			for (i = SingleByte.Count; i <= bytenum; i++)
			{
				SingleByte.Add(0);
			}

			int bitnum = ScrollViewer % 8;
			SingleByte[bytenum] |= (byte)(1 << (7 - bitnum));
		}

		/// <summary>
		/// Records every character of the string at level 0.
		/// </summary>
		public override void EvaluateAsInt(String JustAInt32)
		{
			for (int i = 0; i < JustAInt32.Length; i++)
			{
				int chrW = JustAInt32[i];
				Commands3(chrW, 0);
			}
		}

	}

	#endregion

	#region TableOfContentsField
	/// <summary>
	/// Ordered list of TimeAuto objects that passes each writing step to every item in the order
	/// they were added.
	/// </summary>
	internal class MyOwnUrlMaker
	{
		#region Variables
		private List<TimeAuto> Inequality;
		#endregion

		#region Constructors
		internal MyOwnUrlMaker()
		{
			Inequality = new List<TimeAuto>();
		}
		#endregion

		#region Properties
		internal int NewItems
		{
			get { return Inequality.Count; }
		}
		#endregion
		
		#region Methods

		/// <summary>
		/// Returns the items' object numbers as references separated by spaces, bracketed as an
		/// array unless OutlineWidth is true. Items returning a negative number are left out, and
		/// with none left the result is empty. With the default SetMemberValue, passing true makes
		/// every item return -1. The count is read once, so items added during the loop are not
		/// visited.
		/// </summary>
		internal string GetLineNumber(DockContainer Counter6, DatabaseSchema SQLite, bool OutlineWidth)
		{
			StringBuilder sb = new StringBuilder();

			int count = NewItems;
			for(int i = 0; i < count; i ++)
			{
				
				int objRef = Inequality[i].SetMemberValue(Counter6, SQLite, OutlineWidth);
				if (objRef >= 0)
				{
					if (sb.Length > 0) sb.Append(" ");
					sb.Append(Notify.TryMasterJoin(objRef));
				}
			}
			if (sb.Length == 0) return string.Empty;
			if (OutlineWidth) return sb.ToString();
			return TPdfTokens.GetString(TPdfToken.OpenArray) + sb.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

		/// <summary>
		/// Lets each item write its own object, in the order they were added.
		/// </summary>
		internal void LiftExpression(DockContainer SomeInt, DatabaseSchema EventHour, JsonContract ValueIndexes)
		{
			int count = NewItems;
			for(int i = 0; i < count; i ++)
			{
				Inequality[i].TestCGuidEmpty(SomeInt, EventHour, ValueIndexes);    
			}
		}

		internal void TestVersion(DockContainer Diagnostics)
		{
			int count = NewItems;
			for(int i = 0; i < count; i ++)
			{
				Inequality[i].AllSentence(Diagnostics);    
			}
		}

		internal void RemoveHandlers(TimeAuto Int64Null)
		{
			Inequality.Add(Int64Null);
		}

		/// <summary>
		/// True when any item is an HttpCookie.
		/// </summary>
		internal bool NodesInserted()
		{
			foreach(TimeAuto Nx3 in Inequality)
			{
				if (Nx3 is HttpCookie)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Delegates to the first HttpCookie in the list, or returns -1 when there is none.
		/// </summary>
		internal int TurnOffLogging(DockContainer FooValue, DatabaseSchema HasParams)
		{
			foreach(TimeAuto Nx3 in Inequality)
			{
				HttpCookie sO = Nx3 as HttpCookie;
				if (sO != null) return sO.TestTimeToLive(FooValue, HasParams);
			}

			return -1;
		}
		#endregion

	}
	#endregion

	#region BaseObject
	
	/// <summary>
	/// Represents a PDFObject that has an object number.
	/// </summary>
	abstract internal class TimeAuto: Utilities
	{
		/// <summary>
		/// Each subclass writes its own object through this.
		/// </summary>
		internal abstract void TestCGuidEmpty(DockContainer PrivateBinPath, DatabaseSchema TheGuid2, JsonContract PauseRequested);

		/// <summary>
		/// The index of this object in the PDF xref table. It is assigned the first time it is requested.
		/// </summary>
		private Int32 BookSearch = -1;

		internal TimeAuto()
		{
		}

		/// <summary>
		/// Returns -1 when PasswordFormat is true, without reserving a number. Otherwise the number
		/// is reserved on the first call and returned unchanged afterwards, so every reference to
		/// this object agrees.
		/// </summary>
		internal virtual Int32 SetMemberValue(DockContainer OptionalList, DatabaseSchema Factory, bool PasswordFormat)
		{
			if (PasswordFormat) return -1;
			if (BookSearch < 0) BookSearch = Factory.ToRoute();
			return BookSearch;
		}

		/// <summary>
		/// Opens the object with BookSearch as it stands, so SetMemberValue must have reserved the
		/// number earlier; TestTicks closes what this opens.
		/// </summary>
		protected void AssertDynamic(DockContainer AllLanguages, DatabaseSchema FireTimestamp)
		{
			Notify.IsPathRooted(FireTimestamp, AllLanguages, BookSearch);
			Utilities.ArglistCall(AllLanguages);
		}

		/// <summary>
		/// Closes the dictionary and then the object, in that order.
		/// </summary>
		protected static void TestTicks(DockContainer HmacProvider, DatabaseSchema SubNarf)
		{
			Utilities.GetAssetUrls(HmacProvider);
			Notify.PassThruArray(HmacProvider);
		}

		/// <summary>
		/// Hook with no default action, called for every item by MyOwnUrlMaker.TestVersion.
		/// </summary>
		internal virtual void AllSentence(DockContainer VerticalOffset) {}
	}
	#endregion

	#region EventsHandler
	/// <summary>
	/// Holds three optional font event handlers, all null until set.
	/// </summary>
	internal class MenuButton
	{
		internal GetFontDataEventHandler ProxyDefault;
		internal GetFontFolderEventHandler Button1;
		internal FontEmbedEventHandler CommitSettings;

 
		internal MenuButton()
		{
			ProxyDefault = null;
			Button1 = null;
			CommitSettings = null;
		}
	}
	#endregion

	#region Setting
	/// <summary>
	/// Base for PDF function objects, compared and hashed by function type, Domain and Range, so
	/// that equal functions can be matched. The object number DefaultSource is not part of the
	/// comparison.
	/// </summary>
	internal abstract class Setting: System.IComparable
	{
		protected readonly Int32 BlendMode;
		/// <summary>
		/// Object number; 0 means not yet reserved (see Acquire).
		/// </summary>
		public Int32 DefaultSource;
		/// <summary>
		/// Domain and Range arrays; either may be null, and its entry is then left out.
		/// </summary>
		protected Double[] AwaitBlock;
		protected Double[] GenerationId;

		/// <summary>
		/// Subclasses write their own dictionary entries here, after Range and before the
		/// dictionary closes.
		/// </summary>
		protected abstract void GetChangesTo(DockContainer ModifierTokens, DatabaseSchema BooleanValue, Boolean PreviousNodes);

		protected Setting(Int32 Extent, Double[] HandlerStart, Double[] Valuefff)
		{
			BlendMode = Extent;
			AwaitBlock = HandlerStart;
			GenerationId = Valuefff;
		}

		/// <summary>
		/// Orders by function type, then Domain, then Range. Against anything that is not a Setting
		/// it returns 1.
		/// </summary>
		public virtual Int32 CompareTo(object Password)
		{
			Setting fnt = Password as Setting;
			if (fnt == null) return 1;

			int r;

			r = BlendMode.CompareTo(fnt.BlendMode);
			if (r != 0) return r;

			r = FlexCel.Core.CV_LVARFLAGS.CommitNext(AwaitBlock, fnt.AwaitBlock);
			if (r != 0) return r; 

			r = FlexCel.Core.CV_LVARFLAGS.CommitNext(GenerationId, fnt.GenerationId);
			if (r != 0) return r; 
			
			return 0;
		}

		/// <summary>
		/// Equality follows CompareTo and agrees with GetHashCode, because both use the same three
		/// values.
		/// </summary>
		public override Boolean Equals(Object BuilderStack)
		{
			return CompareTo(BuilderStack) == 0;
		}

		/// <summary>
		/// A null array hashes to 0. Example: for [1.0, 2.0] the result starts at 2, becomes 2 * 31
		/// + hash(1.0), then that value times 31 plus hash(2.0); unchecked lets it wrap instead of
		/// throwing.
		/// </summary>
		protected static int IsSimpleWord(double[] MsDateLocal)
		{
			if (MsDateLocal == null) return 0;
			// This hashes the array by content, so two equal arrays give the same hash code.
			int Result = MsDateLocal.Length;
			for (int i = 0; i < MsDateLocal.Length; i++)
			{
				Result = unchecked(Result * 31 + MsDateLocal[i].GetHashCode());
			}
			return Result;
		}

		public override int GetHashCode()
		{

			return FlexCel.Core.PropertyRule.GetFileSize(new int[]{
				BlendMode.GetHashCode(), 
				IsSimpleWord(AwaitBlock), 
				IsSimpleWord(GenerationId)});
		}

		/// <summary>
		/// Writes the function object: reserves the number if needed, writes FunctionType, Domain
		/// and Range when present, adds the subclass entries, then closes the dictionary.
		/// OpenFolder runs after the dictionary is closed and before the object ends, so a subclass
		/// can add a stream body there.
		/// </summary>
		public void GivenAssetPath(DockContainer TimeExecution, DatabaseSchema AutoGenerated, Boolean DumbName)
		{
			Acquire(AutoGenerated);

			Notify.IsPathRooted(AutoGenerated, TimeExecution, DefaultSource);
			Utilities.ArglistCall(TimeExecution);

			Utilities.ForwardChar2(TimeExecution, TPdfToken.FunctionTypeName, BlendMode);
			if (AwaitBlock != null)
			{
				Utilities.HasExtension(TimeExecution, TPdfToken.DomainName, StubBehavior.IsUriAllowable(AwaitBlock, true));
			}
			if (GenerationId != null)
			{
				Utilities.HasExtension(TimeExecution, TPdfToken.RangeName, StubBehavior.IsUriAllowable(GenerationId, true));
			}

			GetChangesTo(TimeExecution, AutoGenerated, DumbName);

			Utilities.GetAssetUrls(TimeExecution);
			OpenFolder(TimeExecution, AutoGenerated, DumbName);
			Notify.PassThruArray(TimeExecution);
		}
		

		/// <summary>
		/// By default nothing is written after the dictionary.
		/// </summary>
		protected virtual void OpenFolder(DockContainer RelatedSymbols, DatabaseSchema MidName, Boolean RoleName) { }

		/// <summary>
		/// Reserves a number only while DefaultSource is 0, so later calls keep the first number.
		/// </summary>
		internal void Acquire(DatabaseSchema MemberMaps)
		{
			if (DefaultSource == 0) DefaultSource = MemberMaps.ToRoute();
		}

	}

	#endregion

	#region Images
	/// <summary>
	/// Image converted to PDF-ready data when constructed and written as an image XObject with an
	/// optional mask object; CompareTo lets equal images be found.
	/// </summary>
	internal class OptionValue: IComparable
	{
		#region constants
		/// <summary>
		/// Encoded data written as the image stream: raw JPEG bytes or deflated PNG samples.
		/// </summary>
		private byte[] SYMBOLS;
		/// <summary>
		/// Index appended to ImgPrefix to name the image in resources and in page content.
		/// </summary>
		private int TrueStatement;
		/// <summary>
		/// Width and height in pixels, followed by bits per component.
		/// </summary>
		private int SchemeField;
		private int ListBox;
		private int AssetReference;
		/// <summary>
		/// Colour space and filter name written for the main image.
		/// </summary>
		private string KnownInfo;
		private string ProxyFactory;
		/// <summary>
		/// DecodeParms for the main image and for the soft mask; both stay null on the JPEG path.
		/// </summary>
		private string Sizeof;
		private string HistogramInput;
		/// <summary>
		/// Colour-key Mask array, or null when none applies.
		/// </summary>
		private string StartLineKey;
		/// <summary>
		/// Soft-mask bytes, kept only when the constructor asks for them; non-null means a second
		/// object is written.
		/// </summary>
		private byte[] Ensures;
		/// <summary>
		/// Mask data from the PNG decoder, written as a 1-bit mask when there is no colour key.
		/// </summary>
		private byte[] Inflight;
		private Int64 SeeOther; // If -1 = ignore

		/// <summary>
		/// Object numbers of the image and of its mask, reserved in TryParseEnum; 0 means not yet
		/// reserved.
		/// </summary>
		private int NotStarted;
		private int NoMatch;

		#endregion

		/// <summary>
		/// PNG input is decoded directly. Other input is loaded as an image when only a stream is
		/// given, then stored as JPEG if BarValue2 is set or it already is JPEG, and otherwise
		/// re-encoded as PNG. An image created here is disposed at the end, while the caller's
		/// KeepConnection is left open.
		/// </summary>
		public OptionValue(TUIImage KeepConnection, int HttpNotFound, System.IO.Stream Servers, long RealMethodName, 
			bool BarValue2, bool IsTraceEnabled, TUIRectangle DocumentHeight)
		{            
			TrueStatement = HttpNotFound;
			StartLineKey = null;
			Ensures = null;
			SeeOther = RealMethodName;
			if (Servers != null && TPdfPng.BuildResultEx(Servers))
			{
				// Decoding starts from the beginning of the stream, wherever the check left it.
				Servers.Position = 0;
				OnRemove(Servers, IsTraceEnabled);
				return;
			}
                
			TUIImage img = KeepConnection;
			try
			{
				if (KeepConnection == null && Servers != null)
				{
					Servers.Position = 0;
					img = TUIImage.FromStream(Servers);
				}

				if (BarValue2 || img.RawFormat == TXlsImgType.Jpeg)
				{
					BindParameter(img, Servers, DocumentHeight);
				}
				else
                {
					StringReverse(img, IsTraceEnabled, DocumentHeight);
				}

			}
			finally
			{
				if (img != null && (object)img != (object)KeepConnection)
				{
					img.Dispose();
				}
			}
		}

		/// <summary>
		/// Saves the image as PNG in memory and decodes that through the same PNG path.
		/// </summary>
		private void StringReverse(TUIImage IsAcquired, bool ErrorsCount, TUIRectangle OutputMode)
		{
			using(MemoryStream PngStream = new MemoryStream())
			{
				TestUseSsl(IsAcquired, OutputMode, PngStream, TXlsImgType.Png);
				PngStream.Position = 0;
				OnRemove(PngStream, ErrorsCount);
			}
		}

		/// <summary>
		/// Metafiles are rasterized within TokenEndpoint first; other images are saved directly in
		/// the requested format.
		/// </summary>
		private static void TestUseSsl(TUIImage PublicProperty, TUIRectangle TokenEndpoint, MemoryStream PixelGrid, TXlsImgType Discount)
		{
			if (PublicProperty.IsMetafile)
			{
				using (TUIImage img2 = PublicProperty.RasterMetafile(TokenEndpoint))
				{
					img2.Save(PixelGrid, Discount);
				}
			}
			else
			{
				PublicProperty.Save(PixelGrid, Discount);
			}
		}

		private void BindParameter(TUIImage String1, Stream RememberMe, TUIRectangle DefaultOffset)
		{
			// Only a MemoryStream holding a JPEG can be reused as raw JPEG bytes. Any other
			// stream, or none, makes the image be re-encoded to JPEG.
			if (RememberMe is MemoryStream && String1.RawFormat == TXlsImgType.Jpeg)
			{
				SYMBOLS = ((MemoryStream)RememberMe).ToArray();
			}
			else
			{
				SYMBOLS = null;
			}
			// JPEG data is written with 8 bits per component and no DecodeParms, and the colour
			// space follows the grayscale flag.
			AssetReference = 8;
			Sizeof = null;
			HistogramInput = null;
			if (String1.Is8bitGrayscale)
			{
				KnownInfo = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
			}
			else
			{
				KnownInfo = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
			}
			ProxyFactory = TPdfTokens.GetString(TPdfToken.DCTDecodeName);
			SchemeField = (int)String1.Width;
			ListBox = (int)String1.Height;

			if (SYMBOLS == null)
			{
				using(MemoryStream PdfStream = new MemoryStream())
				{
					TestUseSsl(String1, DefaultOffset, PdfStream, TXlsImgType.Jpeg);
					SYMBOLS = PdfStream.ToArray();
				}
			}

			// SeeOther packs red in the low byte, green in the next and blue in the third. Each
			// channel gets a tolerance of 15, clamped to 0..255. Example: 0x00FF8000 gives r 0, g
			// 128, b 255, so the array is 0 15 113 143 240 255.
			if (SeeOther != -1)
			{
				int r = (int)(SeeOther & 0xffL);
				int g = (int)((SeeOther >> 8) & 0xffL);
				int b = (int)((SeeOther >> 16) & 0xffL);

				StartLineKey = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, 
					"{0} {1} {2} {3} {4} {5}",
					Math.Max(r - 15, 0),
					Math.Min(r + 15, 255),
					Math.Max(g - 15, 0),
					Math.Min(g + 15, 255),
					Math.Max(b - 15, 0),
					Math.Min(b + 15, 255))
					+ TPdfTokens.GetString(TPdfToken.CloseArray);
			}
		}

		/// <summary>
		/// Decodes PNG data into deflated samples and sets size, depth, colour space, mask data and
		/// DecodeParms. 16-bit images and unknown colour types throw ErrInvalidPngImage. The cases
		/// follow PNG colour types: 0 grey, 2 RGB, 3 palette, 4 grey with alpha, 6 RGB with alpha;
		/// setap is the colour count, 3 for the RGB types and 1 otherwise.
		/// </summary>
		private void OnRemove(Stream Acknowledged, Boolean IsPInvokeImpl)
		{
			using(System.IO.MemoryStream memst = new System.IO.MemoryStream())
            {
				ObjMethod PngLoader = new ObjMethod(memst);
				TPdfPng.GetIndentLevel(Acknowledged, PngLoader);
				SYMBOLS = memst.ToArray();
				SchemeField = (int)PngLoader.Indexes;
				ListBox = (int)PngLoader.Hseparator4;
				AssetReference = PngLoader.NodeProvider;
				if (AssetReference == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                           	
				int setap = 1;
				switch(PngLoader.InvalidMd5)
				{
					case 0:
						KnownInfo = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						// A grey transparency entry becomes a Mask range holding one 16-bit
						// big-endian value twice. Example: bytes 0x01, 0x02 give [258 258].
						if (PngLoader.VariableA != null && PngLoader.VariableA.Length >= 2) 
							StartLineKey = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, 
								"{0} {0}",(PngLoader.VariableA[0] << 8) + PngLoader.VariableA[1]) + TPdfTokens.GetString(TPdfToken.CloseArray);
						break;
                    
					case 2:
						KnownInfo = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						setap = 3;

						// The same for RGB: three 16-bit values, each written as its own range.
						if (PngLoader.VariableA != null && PngLoader.VariableA.Length >= 6)
							StartLineKey = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, 
								"{0} {0} {1} {1} {2} {2}",(PngLoader.VariableA[0] << 8) + PngLoader.VariableA[1],
								(PngLoader.VariableA[2] << 8) + PngLoader.VariableA[3],
								(PngLoader.VariableA[4] << 8) + PngLoader.VariableA[5]) + TPdfTokens.GetString(TPdfToken.CloseArray);

						break;

					case 3: 
						// Palette images get an Indexed colour space, and a transparency table is
						// turned into mask bytes by TestArbiters.
						KnownInfo = BaseDirTest(PngLoader.ErrorMode);

						if (PngLoader.VariableA != null && PngLoader.VariableA.Length > 0)
							PngLoader.PtMinTrackSize = TPdfPng.TestArbiters(SYMBOLS, SchemeField, ListBox, PngLoader.VariableA, AssetReference); 
						break;

					case 4:
						KnownInfo = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						break;

					case 6:
						KnownInfo = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						setap = 3;
						break;

					default:
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;

				}
				// Mask bytes are kept only on request, so without the flag no mask object is
				// written.
				if (IsPInvokeImpl)
                {
					Ensures = PngLoader.PtMinTrackSize; 
				}

				Inflight = PngLoader.Effects;
				if (PngLoader.ProxyModule != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				ProxyFactory = TPdfTokens.GetString(TPdfToken.FlateDecodeName);
				// Predictor 15 selects PNG row predictors for the Flate data, with Colors,
				// BitsPerComponent and Columns matching the decoded rows.
				Sizeof = TPdfTokens.GetString(TPdfToken.StartDictionary) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", setap) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", AssetReference) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", SchemeField) +
					TPdfTokens.GetString(TPdfToken.EndDictionary);

				// The soft mask has the same width with one 8-bit channel.
				HistogramInput = TPdfTokens.GetString(TPdfToken.StartDictionary) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", SchemeField) +
					TPdfTokens.GetString(TPdfToken.EndDictionary);
			}						
		}

		/// <summary>
		/// Builds an Indexed colour space over DeviceRGB, with the palette as a hex string and the
		/// highest index equal to the entry count minus one. Example: six bytes FF 00 00 00 FF 00
		/// give a highest index of 1 and &lt;FF000000FF00&gt;.
		/// </summary>
		private static string BaseDirTest(byte[] NoSpellCheck)
		{
			string result = TPdfTokens.GetString(TPdfToken.OpenArray) + TPdfTokens.GetString(TPdfToken.IndexedName) + " " + TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " " +
				String.Format(CultureInfo.InvariantCulture, "{0}",(NoSpellCheck.Length/3) - 1) + " ";
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < NoSpellCheck.Length; i++)
			{
				sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", NoSpellCheck[i]));
			}

			return result + "<" + sb.ToString() + ">" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

        /// <summary>
        /// Writes the resource entry naming this image, ImgPrefix plus TrueStatement, followed by
        /// its reference. Object numbers are reserved here on first use, the mask's only when
        /// soft-mask bytes exist, so this must run before IsFullyTrusted.
        /// </summary>
        public void TryParseEnum(DockContainer UtcNow, DatabaseSchema Optimization)
        {
			Choice.GetValueAsLong(UtcNow, TPdfTokens.GetString(TPdfToken.ImgPrefix) + TrueStatement.ToString(CultureInfo.InvariantCulture)+ " ");
			if (NotStarted <= 0) NotStarted = Optimization.ToRoute();
			Notify.TestFalse(UtcNow, NotStarted);

			if (Ensures != null && NoMatch <= 0) NoMatch = Optimization.ToRoute();

		}

		/// <summary>
		/// Writes the Do operator that paints this image, using the same name as TryParseEnum.
		/// </summary>
		public void RemoveMark(DockContainer ImportFromFile)
		{
            Choice.BuildRoute(ImportFromFile, TPdfTokens.GetString(TPdfToken.ImgPrefix) + TrueStatement.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo));
		}

		/// <summary>
		/// Writes the image object and then, when soft-mask bytes exist, the mask object.
		/// </summary>
		public void IsFullyTrusted(DockContainer QuitMenuItem, DatabaseSchema Uptime)
		{
			ValidateFloat(QuitMenuItem, Uptime, false, NotStarted);
			if (Ensures != null) ValidateFloat(QuitMenuItem, Uptime, true, NoMatch);
		}
        
		/// <summary>
		/// Writes one image object, and IsNullableType selects the mask object instead of the main
		/// image. The main image refers to its mask through TheString1, adds a colour-key Mask when
		/// present, and its stream holds SYMBOLS. The mask object is either a 1-bit ImageMask from
		/// Inflight, when there is no colour key, or an 8-bit grey soft mask.
		/// </summary>
		private void ValidateFloat(DockContainer NotMapped2, DatabaseSchema HasPInvokeInfo, bool IsNullableType, int EndLine)
		{
			Notify.IsPathRooted(HasPInvokeInfo, NotMapped2, EndLine);
			Utilities.ArglistCall(NotMapped2);
			Utilities.FromRgbColor(NotMapped2, TPdfToken.TypeName, TPdfToken.XObjectName);
			Utilities.FromRgbColor(NotMapped2, TPdfToken.SubtypeName, TPdfToken.ImageName);
			Utilities.ForwardChar2(NotMapped2, TPdfToken.WidthName, SchemeField);
			Utilities.ForwardChar2(NotMapped2, TPdfToken.HeightName, ListBox);

			if (!IsNullableType)
			{
				Utilities.ForwardChar2(NotMapped2, TPdfToken.BitsPerComponentName, AssetReference);
				if (Ensures != null) Utilities.HasExtension(NotMapped2, TheString1, Notify.TryMasterJoin(NoMatch));
				if (StartLineKey != null) Utilities.HasExtension(NotMapped2, TPdfToken.MaskName, StartLineKey);
				Utilities.ForwardChar2(NotMapped2, TPdfToken.LengthName, SYMBOLS.Length);
				Utilities.HasExtension(NotMapped2, TPdfToken.ColorSpaceName, KnownInfo);
				if (Sizeof != null) Utilities.HasExtension(NotMapped2, TPdfToken.DecodeParmsName, Sizeof);
			}
			else if (Inflight != null && StartLineKey == null)
			{
				ExitCallback(NotMapped2);
			}
			else
			{
				Utilities.ForwardChar2(NotMapped2, TPdfToken.BitsPerComponentName, 8);
				Utilities.ForwardChar2(NotMapped2, TPdfToken.LengthName, Ensures.Length);
				Utilities.FromRgbColor(NotMapped2, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
				if (HistogramInput != null) Utilities.HasExtension(NotMapped2, TPdfToken.DecodeParmsName, HistogramInput);
			}

			Utilities.HasExtension(NotMapped2, TPdfToken.FilterName, ProxyFactory);
			Utilities.GetAssetUrls(NotMapped2);
			BlockingQueue.MakePinnedType(NotMapped2);
			if (!IsNullableType)
			{
				NotMapped2.GetModeMessage(SYMBOLS);
			}
			else
			{
				if (Inflight != null) NotMapped2.GetModeMessage(Inflight);
				else NotMapped2.GetModeMessage(Ensures);
			}
			BlockingQueue.ReadToEnd(NotMapped2);
			Notify.PassThruArray(NotMapped2);
		}

		/// <summary>
		/// Mask when the decoder supplied Inflight data, SMask otherwise.
		/// </summary>
		private TPdfToken TheString1
		{
            get
            {
				if (Inflight != null) return TPdfToken.MaskName; else return TPdfToken.SMaskName;
			}
		}

		/// <summary>
		/// Entries of a 1-bit stencil mask whose length is that of Inflight.
		/// </summary>
		private void ExitCallback(DockContainer Authenticator)
		{

			Utilities.ForwardChar2(Authenticator, TPdfToken.BitsPerComponentName, 1);
			Utilities.ForwardChar2(Authenticator, TPdfToken.LengthName, Inflight.Length);
			Utilities.FromRgbColor(Authenticator, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}

		#region Icomparable Members
		public int CompareTo(object Readable)
		{
			OptionValue p = Readable as OptionValue;
			if (p == null) return 1;

			int result;
			// The order compares length first, then bytes, then the colour space, then the colour key, then the soft
			// mask, with a missing mask sorting first. Image fields that do not affect the output
			// are ignored.
			result = SYMBOLS.Length.CompareTo(p.SYMBOLS.Length);
			if (result != 0) return result;

			for (int i = 0; i < SYMBOLS.Length; i++)
			{
				result = SYMBOLS[i].CompareTo(p.SYMBOLS[i]);
				if (result != 0) return result;
			}

			result = String.CompareOrdinal(KnownInfo, p.KnownInfo);
			if (result != 0) return result;

			// Identical pixels with different key colours stay distinct.
			result = SeeOther.CompareTo(p.SeeOther);
			if (result != 0) return result;


			if (Ensures == null)
			{
				if (p.Ensures != null) return -1;
				return 0;
			}

			if (p.Ensures == null) return 1;

			result = Ensures.Length.CompareTo(p.Ensures.Length);
			if (result != 0) return result;


			for (int i = 0; i < Ensures.Length; i++)
			{
				result = Ensures[i].CompareTo(p.Ensures[i]);
				if (result != 0) return result;
			}

			return 0;
		}
		#endregion
	}
	#endregion  
}
