/*
 * Holds one format as indexes into shared font, number format, border and fill lists, plus packed
 * alignment, protection and linked-style flags. Constructors build it from a TFlxFormat, from
 * explicit values, or by decoding one of two packed layouts. RebuildTree and BoxIfNeeded pack it
 * into a 20-byte body, FindAssemblies writes another layout, and Calculate rebuilds a TFlxFormat.
 * Colors that are neither automatic nor indexed, along with gradients, font schemes and large
 * indents, are counted by GetParser, written after the body by AmIHealthyFork and read back by
 * FindTypeMapFor. Equals and a cached GetHashCode compare formats, and StringAndNull must follow
 * any change made after hashing.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
 
	internal class TwoSettings : ItemsSample
	{
		/// <summary>
		/// Record identifier set by every constructor through GetOutput. InterfaceName returns it,
		/// BoxIfNeeded writes it as the header id, and SetPluralizer carries it into clones.
		/// </summary>
		private int Chosen;
		/// <summary>
		/// Index into the font list (IsUnique on Model4). It is always read through MinusEq, which
		/// shifts indexes of 4 and up down by one and falls back to 0 when the result is out of
		/// range.
		/// </summary>
		private int ByKeywordRole;
		/// <summary>
		/// Number format index. It is set from TopExpression.RunFindTest or from the packed body,
		/// and RebuildTree writes it back unchanged.
		/// </summary>
		private int BadUri;
		/// <summary>
		/// Index into the shared border list. PrintInteger, FindTypeMapFor and the decoders replace
		/// it with whatever index the list returns for the border.
		/// </summary>
		private int CexTryCount;
		/// <summary>
		/// Index into the shared fill list, kept up to date the same way as CexTryCount.
		/// </summary>
		private int RelationalMask;
		/// <summary>
		/// Backing store for the alignment, rotation, indent, shrink and reading-order properties
		/// below.
		/// </summary>
		internal PushOperation UlRvaStart;
		/// <summary>
		/// Backing store for the two protection flags exposed as IsReadyForSend and KILOMETERS.
		/// </summary>
		internal SparkleSpinner InnerBinder;
		/// <summary>
		/// Copied from Lotus123Prefix and written at bit 3 of FoldersPath. The explicit-values
		/// constructor forces it false when the format is a style.
		/// </summary>
		private bool Shards;
		/// <summary>
		/// Read from and written to bit 14 of DeleteEmails; exposed as LabelText.
		/// </summary>
		private bool ReceiverMock;
		/// <summary>
		/// Flags saying which groups follow the parent style. DeleteEvent copies the flagged groups
		/// from the parent, and RebuildTree writes each flag inverted. Every constructor leaves
		/// AutomaticChoose false.
		/// </summary>
		private TLinkedStyle GridFS;
		/// <summary>
		/// True when the format is a style. The TFlxFormat and explicit-values constructors then
		/// set SmartPolicy to 0xFFF, and Calculate leaves ParentStyle null.
		/// </summary>
		private bool Preparing;
		/// <summary>
		/// Index of the parent style in Model4.LoginRequired. The decoders pass it through
		/// CanvasRenderer.Process2 unless the renderer is null or the format is a style.
		/// </summary>
		private int SmartPolicy;
		/// <summary>
		/// Cached hash. 0 means not yet computed, so a hash that happens to be 0 is recomputed on
		/// every call. FindTypeMapFor and StringAndNull reset it.
		/// </summary>
		private int Revision;
		/// <summary>
		/// Written as bit 5 of TitleCaps. ComputeHmac256 always sets it false, and it takes part in
		/// Equals and hashing.
		/// </summary>
		private bool NotResolved;
		/// <summary>
		/// Per-slot color caches. They are passed by reference to SendToAsync in RebuildTree and
		/// filled by GetByIndex in FindTypeMapFor. LiveUntil is the fill foreground, Immediate the
		/// fill background, PreviousPolicy the left, KeyServiceName the right, BinaryData the top,
		/// Occurs the bottom and LuisGeneral the diagonal border.
		/// </summary>
		private FlexCel.Core.NamedModule LiveUntil;
		private FlexCel.Core.NamedModule Immediate;
		private FlexCel.Core.NamedModule PreviousPolicy;
		private FlexCel.Core.NamedModule BinaryData;
		private FlexCel.Core.NamedModule KeyServiceName;
		private FlexCel.Core.NamedModule Occurs;
		private FlexCel.Core.NamedModule LuisGeneral;

		/// <summary>
		/// Updated only through ProcessOptions and compared in Equals. It is left out of
		/// GetHashCode, so equal objects still get equal hashes.
		/// </summary>
		internal LeafChar MainGrid;

		#region Contructor
		/// <summary>
		/// Decodes the first packed layout with ComputeHmac256, and IsOther becomes the record
		/// identifier. GetOutput must run first because it sets Chosen and an initial GridFS, which
		/// ComputeHmac256 then replaces.
		/// </summary>
		internal TwoSettings(int IsOther, byte[] ResetEmailSent, TSharedBorderList Combiner, ForeignKey OnLabel, CanvasRenderer DelegateToken)
		{
			GetOutput(IsOther);

			ComputeHmac256(ResetEmailSent, Combiner, OnLabel, DelegateToken);
		}

		/// <summary>
		/// Decodes the second packed layout through TestIndexOf. That layout places rotation and
		/// linked flags in byte 7 and reads borders through GetConverter.
		/// </summary>
		internal TwoSettings(int CssRule, byte[] AllowedMethods, TSharedBorderList CancelText, ForeignKey ImplClassName, CanvasRenderer BirthdayDT, System.Text.Encoding QueueLimit)
		{
			GetOutput(CssRule);

			TestIndexOf(AllowedMethods, CancelText, ImplClassName, BirthdayDT);
		}

		/// <summary>
		/// Resets the identifier and gives the object a new TLinkedStyle. SetPluralizer calls it on
		/// clones so they don't share the original's linked-style object.
		/// </summary>
		public void GetOutput(int AsBsonMaxKey)
		{
			Chosen = AsBsonMaxKey;
			GridFS = new TLinkedStyle();
			GridFS.AutomaticChoose = false;
		}

		/// <summary>
		/// Creates a parent style entry for a name that the String3 lookup did not find.
		/// ThingTwo.RequestRestart yields a token and an out value, and a negative token returns 0.
		/// Otherwise Model4.GetGcStats produces the index, and String3.AddIndexer records it under
		/// the name so the next ReadText for that name finds it.
		/// </summary>
		private static int ForJob(string FromAssetPath, Model4 WarningAssert)
		{
			int ResourceName;
			int GeneratedToken = ThingTwo.RequestRestart(FromAssetPath, out ResourceName);
			if (GeneratedToken < 0) return 0;
			int LineCountForVersions = WarningAssert.GetGcStats(ThingTwo.SetRequestSync(GeneratedToken, ResourceName), FromAssetPath);
			WarningAssert.String3.AddIndexer(FromAssetPath, LineCountForVersions);
			return LineCountForVersions;
		}

		/// <summary>
		/// Builds from a TFlxFormat. With DesiredValue the font goes to list position 0, added when
		/// the list is empty and replacing the entry otherwise; without it the font is added and
		/// its returned index kept. OptionTwo lets an unknown parent name be created through
		/// ForJob; without it the parent falls back to index 0.
		/// </summary>
		internal TwoSettings(TFlxFormat NIndexesWas, bool DesiredValue, Model4 ArrayItemCount, bool OptionTwo)
		{
			GetOutput(0xE0);
			if (DesiredValue)
			{
				ByKeywordRole = 0;
				if (ArrayItemCount.IsUnique.RestCMD == 0)
				{
					ArrayItemCount.IsUnique.UpdateRules(new UintParser(NIndexesWas.Font));
				}
				else
				{
					ArrayItemCount.IsUnique[0] = new UintParser(NIndexesWas.Font);
				}
			}
			else
			{
				ByKeywordRole = ArrayItemCount.IsUnique.AddFont(NIndexesWas.Font);
			}

			BadUri = ArrayItemCount.TopExpression.RunFindTest(NIndexesWas.Format);
			// Styles take 0xFFF as parent index, the same value RebuildTree writes for them.
			if (NIndexesWas.IsStyle) SmartPolicy = 0xFFF;
			else
			{
				// A lookup result below 0 or at or past RestCMD, for example -1 or the list count,
				// is treated as not found.
				SmartPolicy = ArrayItemCount.String3.ReadText(NIndexesWas.NotNullParentStyle);
				if (SmartPolicy < 0 || SmartPolicy >= ArrayItemCount.LoginRequired.RestCMD)
				{
					SmartPolicy = 0;
					if (OptionTwo) SmartPolicy = ForJob(NIndexesWas.NotNullParentStyle, ArrayItemCount);
				}
			}
			CexTryCount = ArrayItemCount.SettingName.CreateLocation(NIndexesWas.Borders);
			RelationalMask = ArrayItemCount.BrushWidth.VarWrapsVar(NIndexesWas.FillPattern);
			Preparing = NIndexesWas.IsStyle;

			// Alignment, protection and text settings are stored through the properties in
			// UlRvaStart and InnerBinder. Rotation and ReadingOrder are cast to byte outside a
			// checked block, unlike in the explicit-values constructor.
			ShowBaseTypes = NIndexesWas.HAlignment;
			FavoriteCheese = NIndexesWas.VAlignment;
			IsReadyForSend = NIndexesWas.Locked;
			KILOMETERS = NIndexesWas.Hidden;
			EventParsing = NIndexesWas.WrapText;
			LineContent = NIndexesWas.ShrinkToFit;
			Shards = NIndexesWas.Lotus123Prefix;
			Recover = (byte)NIndexesWas.Rotation;
			IncludeDeleted = (byte)NIndexesWas.ReadingOrder;
			BlobEndpoint = NIndexesWas.Indent;

			// Assign copies the source flags. When AutomaticChoose is set on a non-style, each
			// group is instead compared with the parent at LoginRequired[SmartPolicy] and marked
			// linked when it is equal. Borders and fills are compared by their list entries, not
			// by their indexes.
			GridFS.Assign(NIndexesWas.LinkedStyle);
			if (!NIndexesWas.IsStyle && NIndexesWas.LinkedStyle.AutomaticChoose)
			{
				TwoSettings Parent = ArrayItemCount.LoginRequired[SmartPolicy];
				GridFS.LinkedAlignment = ShowBaseTypes == Parent.ShowBaseTypes
					&& EventParsing == Parent.EventParsing
					&& FavoriteCheese == Parent.FavoriteCheese
					&& SelectedIndex == Parent.SelectedIndex
					&& Recover == Parent.Recover
					&& BlobEndpoint == Parent.BlobEndpoint
					&& LineContent == Parent.LineContent
					&& IncludeDeleted == Parent.IncludeDeleted;
				GridFS.LinkedBorder = ArrayItemCount.SettingName[CexTryCount].Equals(ArrayItemCount.SettingName[Parent.CexTryCount]);
				GridFS.LinkedFill = ArrayItemCount.BrushWidth[RelationalMask].Equals(ArrayItemCount.BrushWidth[Parent.RelationalMask]);
				GridFS.LinkedFont = ByKeywordRole == Parent.ByKeywordRole;
				GridFS.LinkedNumericFormat = BadUri == Parent.BadUri;
				GridFS.LinkedProtection = IsReadyForSend == Parent.IsReadyForSend && KILOMETERS == Parent.KILOMETERS;
			}
			GridFS.AutomaticChoose = false;
		}

		/// <summary>
		/// Builds from explicit values. Rotation, reading order and indent go through checked byte
		/// casts, so a value above 255 throws OverflowException. The passed TLinkedStyle replaces
		/// the one from GetOutput and has AutomaticChoose cleared.
		/// </summary>
		internal TwoSettings(int MyLookup, int SpaPackage2, int TargetPort, int ListDatabases, bool EmployerIds, int DoubleProperty, THFlxAlignment DebuggerCore, TVFlxAlignment DefaultCursor, bool ProviderTypes, bool NumPages, bool Features, bool IsCompiling, bool MagicDate, int Capabilities, TFlxReadingOrder BodyOnly, int ShowMinimized, bool IsRendering, TLinkedStyle OnExpression)
		{
			GetOutput(0xE0);
			
			ByKeywordRole = MyLookup;
			BadUri = SpaPackage2;
			RelationalMask = TargetPort;
			CexTryCount = ListDatabases;
			Preparing = EmployerIds;
			if (EmployerIds) SmartPolicy = 0xFFF;
			else SmartPolicy = DoubleProperty;
			ShowBaseTypes = DebuggerCore;
			FavoriteCheese = DefaultCursor;
			IsReadyForSend = ProviderTypes;
			KILOMETERS = NumPages;
			EventParsing = Features;
			LineContent = IsCompiling;
			Shards = EmployerIds ? false : MagicDate;
			Recover = checked((byte)Capabilities);
			IncludeDeleted = checked((byte)BodyOnly);
			BlobEndpoint = checked((byte)ShowMinimized);
			ReceiverMock = IsRendering;
			GridFS = OnExpression;
			GridFS.AutomaticChoose = false;
		}

		/// <summary>
		/// Moves the border and fill indexes from one pair of lists to another. The entry at the
		/// old index in the source list is looked up or added in the target list, and the returned
		/// index replaces the old one. Each old index is read before it is overwritten.
		/// </summary>
		internal void PrintInteger(TSharedBorderList RefundAmount, TSharedBorderList IsLaunchingNew, ForeignKey VisualElement, ForeignKey OriginalEvent)
		{
			CexTryCount = IsLaunchingNew.CreateLocation(RefundAmount[CexTryCount]);
			RelationalMask = OriginalEvent.VarWrapsVar(VisualElement[RelationalMask]);
		}

		/// <summary>
		/// Copies every group that GridFS marks as linked from the given parent; unlinked groups
		/// keep their own values. SelectedIndex moves together with the alignment group.
		/// </summary>
		internal void DeleteEvent (TwoSettings HasCreatorMaps)
		{
			if (GridFS.LinkedNumericFormat) BadUri = HasCreatorMaps.BadUri;
			if (GridFS.LinkedFont) ByKeywordRole = HasCreatorMaps.ByKeywordRole;
			if (GridFS.LinkedAlignment)
			{	
				ShowBaseTypes = HasCreatorMaps.ShowBaseTypes;
				EventParsing = HasCreatorMaps.EventParsing;
				FavoriteCheese = HasCreatorMaps.FavoriteCheese;
				SelectedIndex = HasCreatorMaps.SelectedIndex;
				Recover = HasCreatorMaps.Recover;
				BlobEndpoint = HasCreatorMaps.BlobEndpoint;
				LineContent = HasCreatorMaps.LineContent;
				IncludeDeleted = HasCreatorMaps.IncludeDeleted;
			}
			if (GridFS.LinkedBorder) CexTryCount = HasCreatorMaps.CexTryCount;
			if (GridFS.LinkedFill) RelationalMask = HasCreatorMaps.RelationalMask;
			if (GridFS.LinkedProtection)
			{
				IsReadyForSend = HasCreatorMaps.IsReadyForSend;
				KILOMETERS = HasCreatorMaps.KILOMETERS;
			}
		}
		
		/// <summary>
		/// MemberwiseClone copies every field, including the indexes. GetOutput then gives the copy
		/// a fresh TLinkedStyle, replaced by a clone of this one when present, so changing linked
		/// flags on the copy leaves the original unchanged.
		/// </summary>
		protected override ItemsSample SetPluralizer(CreateBug ShowSelection)
		{
			TwoSettings Result = (TwoSettings)this.MemberwiseClone();
			Result.GetOutput(Chosen);
			if (GridFS != null) Result.GridFS = (TLinkedStyle)this.GridFS.Clone();
			return Result;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Setters here do not clear Revision, so a hashed object needs StringAndNull after any
		/// change.
		/// </summary>
		public int SpecialFolders {get{return ByKeywordRole;} set {ByKeywordRole = value;}}
		public int CustomMapper {get{return BadUri;} set{BadUri = value;}}
		public int ModifierToken {get{return CexTryCount;} set{CexTryCount = value;}}
		public int DataSubtype {get{return RelationalMask;} set{RelationalMask = value;}}
		public bool RelSeqPos {get{return Preparing;}}
		public int IsRemoveOn {get{return SmartPolicy;} set{SmartPolicy = value;}}
		public THFlxAlignment ShowBaseTypes {get{return UlRvaStart.MouseHovering;} set{UlRvaStart.MouseHovering = value;}}
		public TVFlxAlignment FavoriteCheese {get{return UlRvaStart.SignedResource;} set{UlRvaStart.SignedResource = value;}}
		public byte Recover {get{return UlRvaStart.Hometown;} set{UlRvaStart.Hometown = value;}}
		public bool EventParsing {get{return UlRvaStart.ExecutingJobs;} set{UlRvaStart.ExecutingJobs = value;}}
		public byte BlobEndpoint {get{return UlRvaStart.Dialog;} set{UlRvaStart.Dialog = value;}}
		public bool SelectedIndex {get{return UlRvaStart.CurrentBlock;} set{UlRvaStart.CurrentBlock = value;}}
		public bool LineContent {get{return UlRvaStart.MdFamORAssem;} set{UlRvaStart.MdFamORAssem = value;}}
		public byte IncludeDeleted {get{ return UlRvaStart.Label1;} set{ UlRvaStart.Label1 = value;}}
		public bool IsReadyForSend {get{return InnerBinder.Isnested;} set{InnerBinder.Isnested = value;}}
		public bool KILOMETERS {get{return InnerBinder.Occupancy;} set{InnerBinder.Occupancy = value;}}
		public bool NameCache {get{return Shards;} set{Shards = value;}}
		public bool LabelText {get{return ReceiverMock;} set{ReceiverMock = value;}}
		public TLinkedStyle InnerValidator {get{return GridFS;}}
		/// <summary>
		/// Turns the stored font index into a position in the given list. Indexes of 4 and up drop
		/// by one, so 4 becomes 3 and 5 becomes 4. Any result outside 0 to RestCMD-1 becomes 0.
		/// </summary>
		internal int MinusEq(ArraySeq_char SourceTypeID)
		{
			int FontIndex = ByKeywordRole;
			if (FontIndex >= 4) FontIndex--;//The font at pos 4 (5 in XLSX) is unused but saved

			if (FontIndex < 0 || FontIndex >= SourceTypeID.RestCMD) FontIndex = 0;
			return FontIndex;
		}
 
		#endregion

		#region Private Methods
		/// <summary>
		/// Reports one color. DocumentScript, when given, receives its ARGB through the palette and
		/// whether it is indexed. An indexed color also marks its slot in the bool array, and
		/// indexes outside the array are ignored.
		/// </summary>
		private static void ReadMeta(bool[] MailAddress, TExcelColor ScheduledAt, DocumentScript DataForSpan, IFlexCelPalette WithTheSubject)
		{
			if (DataForSpan != null)
			{
				DataForSpan.IsMaxima(ScheduledAt.ToColor(WithTheSubject).ToArgb(), ScheduledAt.ColorType == TColorType.Indexed);
			}
			if (ScheduledAt.ColorType != TColorType.Indexed) return;
			int ColorIndex = ScheduledAt.Index;
			if (ColorIndex >= 0 && ColorIndex < MailAddress.Length) MailAddress[ColorIndex] = true;
		}

		/// <summary>
		/// Edges with style None are skipped, so their color is neither reported nor marked.
		/// </summary>
		private static void AutoFormatter(bool[] JsonResponses, TFlxOneBorder ContentFormat, DocumentScript Regular, IFlexCelPalette ClientState)
		{
			if (ContentFormat.Style == TFlxBorderStyle.None) return;
			ReadMeta(JsonResponses, ContentFormat.Color, Regular, ClientState);
		}

		/// <summary>
		/// Collects the colors this format actually shows: all five border edges, the fill colors
		/// the pattern draws, and the font color. A gradient reports only its first stop, a solid
		/// fill only its foreground, and pattern None nothing.
		/// </summary>
		internal void ComputeFlags(bool[] MobilePhone, ArraySeq_char FeatureArgs, TSharedBorderList ZoomComboBox, ForeignKey FciEnergy, DocumentScript IsValidCss, IFlexCelPalette KbAnswer)
		{
			TFlxBorders b = ZoomComboBox[CexTryCount];
			AutoFormatter(MobilePhone, b.Left, IsValidCss, KbAnswer);
			AutoFormatter(MobilePhone, b.Right, IsValidCss, KbAnswer);
			AutoFormatter(MobilePhone, b.Top, IsValidCss, KbAnswer);
			AutoFormatter(MobilePhone, b.Bottom, IsValidCss, KbAnswer);
			AutoFormatter(MobilePhone, b.Diagonal, IsValidCss, KbAnswer);

			TFlxFillPattern f = FciEnergy[RelationalMask];
			if (f.Pattern == TFlxPatternStyle.Gradient) 
			{
				if (f.Gradient.Stops.Length != 0) ReadMeta(MobilePhone, f.Gradient.Stops[0].Color, IsValidCss, KbAnswer);	
			}
			else if (f.Pattern != TFlxPatternStyle.None)
			{
				ReadMeta(MobilePhone, f.FgColor, IsValidCss, KbAnswer);	
				if (f.Pattern != TFlxPatternStyle.Solid) ReadMeta(MobilePhone, f.BgColor, IsValidCss, KbAnswer);	
			}

			// The font color comes through MinusEq, so an out-of-range font index reports the
			// color of font 0.
			ReadMeta(MobilePhone, FeatureArgs[MinusEq(FeatureArgs)].MaximumItems, IsValidCss, KbAnswer);
		}

		/// <summary>
		/// Packs the format into a 20-byte body through AddFilesTo7Zip, which writes into
		/// ReturnValue. IsInvalid, when given, maps parent indexes to the positions to write, and
		/// styles always write 0xFFF. Border and fill colors become palette indexes through
		/// SendToAsync, each using its matching cache field.
		/// </summary>
		public byte[] RebuildTree(AMapEntry DisposingField, int[] IsInvalid)
		{

			byte[] ReturnValue = new byte[20];
			AddFilesTo7Zip TempTensor = new AddFilesTo7Zip(ReturnValue);

			TempTensor.OmitRootObject = ByKeywordRole;
			TempTensor.TestStreamName = BadUri;
			int FormatIndex = 0xFFF;

			if (!RelSeqPos && IsInvalid != null)
			{
				FormatIndex = IsInvalid[SmartPolicy];
			}

			// Bit 0 holds IsReadyForSend, bit 1 KILOMETERS, bit 2 the style flag, bit 3 Shards,
			// and bits 4-15 the parent index. For example, a non-style with IsReadyForSend and
			// parent 3 gives 1 + 0x30 = 0x31, and a style with no other flags gives 0xFFF0 + 4 =
			// 0xFFF4.
			TempTensor.FoldersPath = FlexCel.Core.ByteArrayOps.FlagBit(IsReadyForSend, 0) +
				FlexCel.Core.ByteArrayOps.FlagBit(KILOMETERS, 1) +
				FlexCel.Core.ByteArrayOps.FlagBit(Shards, 3) + ((FormatIndex << 4) & 0xfff0);

			if (Preparing) TempTensor.FoldersPath += 4;

			// ShowBaseTypes starts at bit 0, EventParsing is bit 3, FavoriteCheese is shifted to
			// bit 4, SelectedIndex is bit 7 and Recover fills bits 8-15. A Recover of 90
			// contributes 0x5A00.
			TempTensor.ConfigLock = (int)ShowBaseTypes + FlexCel.Core.ByteArrayOps.FlagBit(EventParsing, 3) + ((int)FavoriteCheese << 4) +
				FlexCel.Core.ByteArrayOps.FlagBit(SelectedIndex, 7) + ((Recover << 8) & 0xff00);

			TFlxBorders DisposingEdges = DisposingField.Where[CexTryCount] ;
			// Each border style takes four bits: left 0-3, right 4-7, top 8-11, bottom 12-15.
			TempTensor.StartDateTime = (int)DisposingEdges.Left.Style +
			(
				((int)DisposingEdges.Right.Style << 4) +
				((int)DisposingEdges.Top.Style << 8) +
				((int)DisposingEdges.Bottom.Style << 12)
			);

			// Each color index is cut to seven bits, so 0x8A becomes 0x0A.
			int SpotIterator = DisposingEdges.Left.Color.SendToAsync(DisposingField.Resouces, TAutomaticColor.DefaultForeground, ref PreviousPolicy) & 0x7f;
			int BackPropagation = DisposingEdges.Right.Color.SendToAsync(DisposingField.Resouces, TAutomaticColor.DefaultForeground, ref KeyServiceName) & 0x7f;
			int CmdUpdate = DisposingEdges.Top.Color.SendToAsync(DisposingField.Resouces, TAutomaticColor.DefaultForeground, ref BinaryData) & 0x7f;
			int SelectorDepth = DisposingEdges.Bottom.Color.SendToAsync(DisposingField.Resouces, TAutomaticColor.DefaultForeground, ref Occurs) & 0x7f;
			int IndentDetermined = DisposingEdges.Diagonal.Color.SendToAsync(DisposingField.Resouces, TAutomaticColor.DefaultForeground, ref LuisGeneral) & 0x7f;

			// A drawn edge whose color came out as 0 is written as 64 instead, so a visible border
			// never carries 0.
			if (DisposingEdges.Left.Style != TFlxBorderStyle.None && SpotIterator == 0) SpotIterator = 64;
			if (DisposingEdges.Top.Style != TFlxBorderStyle.None && CmdUpdate == 0) CmdUpdate = 64;
			if (DisposingEdges.Bottom.Style != TFlxBorderStyle.None && SelectorDepth == 0) SelectorDepth = 64;
			if (DisposingEdges.Right.Style != TFlxBorderStyle.None && BackPropagation == 0) BackPropagation = 64;
			if (DisposingEdges.Diagonal.Style != TFlxBorderStyle.None && IndentDetermined == 0) IndentDetermined = 64;

			// Left color in bits 0-6, right color in bits 7-13, and DiagonalStyle from bit 14.
			TempTensor.DayEntryHTML = SpotIterator +
				(BackPropagation << 7) +
				((int)DisposingEdges.DiagonalStyle << 14);

			TFlxFillPattern DefaultValue = DisposingField.Expressions.BrushWidth[RelationalMask];
			// Gradients have no pattern code here, so they are written as Solid, and their colors
			// are taken from the first stop below.
			TFlxPatternStyle PatternOff = DefaultValue.Pattern == TFlxPatternStyle.Gradient ? TFlxPatternStyle.Solid : DefaultValue.Pattern;
			
			// Top color in bits 0-6, bottom in 7-13, diagonal color in 14-20 and diagonal style
			// from 21. Bit 25 is set when Create2DArray finds extra properties, never for styles.
			// The pattern minus one starts at bit 26, and the decoders add the one back.
			TempTensor.NotOrdered = CmdUpdate + (SelectorDepth << 7) + (IndentDetermined << 14) + ((int)DisposingEdges.Diagonal.Style << 21) 
				+ FlexCel.Core.ByteArrayOps.FlagBit (!RelSeqPos && Create2DArray(DisposingField.Expressions), 25) + (((int)PatternOff - 1) << 26);

			TExcelColor FontColor = DefaultValue.FgColor;
			TExcelColor BackColor = DefaultValue.BgColor;

			// For a gradient, the foreground takes the first stop's color when there is one and
			// the background is written as automatic.
			if (DefaultValue.Pattern == TFlxPatternStyle.Gradient) 
			{
				BackColor = TExcelColor.Automatic;
				if (DefaultValue.Gradient.Stops.Length != 0) FontColor = DefaultValue.Gradient.Stops[0].Color;	
			}

			// For Solid and Gradient the foreground is resolved against DefaultBackground and the
			// background against DefaultForeground. Every other pattern uses DefaultForeground for
			// the foreground and DefaultBackground for the background.
			TAutomaticColor FontRelativeTo = GetRevert(DefaultValue.Pattern);
			TAutomaticColor BackRelativeTo = ModifyWith(DefaultValue.Pattern);

			TempTensor.DeleteEmails = 
				(FontColor.SendToAsync(DisposingField.Resouces, BackRelativeTo, ref LiveUntil) & 0x7f) +
				((BackColor.SendToAsync(DisposingField.Resouces, FontRelativeTo, ref Immediate) & 0x7f) << 7) +
				FlexCel.Core.ByteArrayOps.FlagBit(ReceiverMock, 14);

			// Written inverted: a bit is set for a group that does not follow the parent. Bits
			// 10-15 hold number format, font, alignment, border, fill and protection, in that
			// order.
			TLinkedStyle linkedValues = GridFS;
			int linkedNumericFormat = linkedValues.LinkedNumericFormat ? 0 : 1 << 10;
			int linkedFont = linkedValues.LinkedFont ? 0 : 1 << 11;
			int linkedAlignment = linkedValues.LinkedAlignment ? 0 : 1 << 12;
			int linkedBorder = linkedValues.LinkedBorder ? 0 : 1 << 13;
			int linkedFill = linkedValues.LinkedFill ? 0 : 1 << 14;
			int linkedProtection = linkedValues.LinkedProtection ? 0 : 1 << 15;

			// Only four bits hold the indent, so values above 15 are written as 15 here. The full
			// value goes out through TrySetValue2 with the extra properties.
			int indent = BlobEndpoint;
			if (indent > 15) indent = 15;

			// Indent in bits 0-3, LineContent bit 4, NotResolved bit 5, IncludeDeleted bits 6-7
			// and linked flags bits 10-15. An IncludeDeleted of 2 adds 0x80, and values above 3
			// lose their high bits.
			TempTensor.TitleCaps = 
				(indent & 0xf) +
				FlexCel.Core.ByteArrayOps.FlagBit(LineContent, 4) +
				FlexCel.Core.ByteArrayOps.FlagBit(NotResolved, 5) +
				((IncludeDeleted << 6) & 0xC0) +
				linkedNumericFormat + linkedFont +
				linkedAlignment + linkedBorder +
				linkedFill + linkedProtection;

            return ReturnValue;
		}

		/// <summary>
		/// Solid and Gradient give DefaultForeground; every other pattern gives DefaultBackground.
		/// </summary>
		public static TAutomaticColor GetRevert(TFlxPatternStyle SpaceId)
		{
			switch (SpaceId)
			{
				case TFlxPatternStyle.Solid:
				case TFlxPatternStyle.Gradient:
					return TAutomaticColor.DefaultForeground;
				default:
					return TAutomaticColor.DefaultBackground;
			}
		}

		/// <summary>
		/// The opposite pairing to GetRevert: Solid and Gradient give DefaultBackground, and every
		/// other pattern gives DefaultForeground.
		/// </summary>
		public static TAutomaticColor ModifyWith(TFlxPatternStyle RealMethodName)
		{
			switch (RealMethodName)
			{
				case TFlxPatternStyle.Solid:
				case TFlxPatternStyle.Gradient:
					return TAutomaticColor.DefaultBackground;
				default:
					return TAutomaticColor.DefaultForeground;
			}
		}

		

		#endregion

		#region Format
		/// <summary>
		/// Reverses RebuildTree's bit layout. Borders go through OnHidden, and the fill is rebuilt
		/// from its packed pattern and colors and then registered, so only the returned list
		/// indexes are kept. Linked flags are read inverted, with a clear bit meaning linked.
		/// </summary>
		private void ComputeHmac256(byte[] Asserted, TSharedBorderList WordWrap, ForeignKey CamelCaseText, CanvasRenderer CurrentDomain)
		{
			AddFilesTo7Zip TempTensor = new AddFilesTo7Zip(Asserted);

			ByKeywordRole = TempTensor.OmitRootObject;
			OnHidden(WordWrap, TempTensor);
			BadUri = TempTensor.TestStreamName;

			TFlxFillPattern TempIf;
			TempIf = new TFlxFillPattern();
			TempIf.Pattern = (TFlxPatternStyle)(TempTensor.KbQuestion + 1);
			TempIf.FgColor = TExcelColor.CollectionName(TempTensor.IsInValidState);
			TempIf.BgColor = TExcelColor.CollectionName(TempTensor.TypeIsArray);
			RelationalMask = CamelCaseText.VarWrapsVar(TempIf);

			ReceiverMock = (TempTensor.DeleteEmails & 1 << 14) != 0;
			ShowBaseTypes = TempTensor.PropertyMapped;
			FavoriteCheese = TempTensor.RotateZoom;
			IsReadyForSend = (TempTensor.FoldersPath & 1) == 1;
			KILOMETERS = (TempTensor.FoldersPath & 1 << 1) == 1 << 1;
			Shards = (TempTensor.FoldersPath & 1 << 3) == 1 << 3;
			EventParsing = (TempTensor.ConfigLock & 1 << 3) == 1 << 3;
			SelectedIndex = (TempTensor.ConfigLock & 1 << 7) == 1 << 7;
			LineContent = (TempTensor.TitleCaps & 1 << 4) == 1 << 4;
			NotResolved = false;
			IncludeDeleted = (byte)((TempTensor.TitleCaps & 0xC0) >> 6);
			// Rotation is taken straight from byte 7 of the raw array rather than through
			// AddFilesTo7Zip.
			Recover = Asserted[7];
			BlobEndpoint = (byte)(TempTensor.TitleCaps & 0xf);
            Preparing = TempTensor.Nullreal;
			// The parent index is used as read for styles or when no CanvasRenderer is given;
			// otherwise Process2 maps it.
			SmartPolicy = CurrentDomain == null || Preparing? TempTensor.NotFor : CurrentDomain.Process2(TempTensor.NotFor);

			int linkedValues = TempTensor.TitleCaps;
			GridFS = new TLinkedStyle();
			GridFS.AutomaticChoose = false;
			GridFS.LinkedNumericFormat = (linkedValues & 1 << 10) == 0;
			GridFS.LinkedFont = (linkedValues & 1 << 11) == 0;
			GridFS.LinkedAlignment = (linkedValues & 1 << 12) == 0;
			GridFS.LinkedBorder = (linkedValues & 1 << 13) == 0;
			GridFS.LinkedFill = (linkedValues & 1 << 14) == 0;
			GridFS.LinkedProtection = (linkedValues & 1 << 15) == 0;

		}
		
		/// <summary>
		/// Rebuilds the four edges and the diagonal from packed fields via IsEmptyColor,
		/// TogglePause, JsonInputIs and DisableTimer. It then keeps the index that CreateLocation
		/// returns for the border.
		/// </summary>
		private void OnHidden(TSharedBorderList ShowExpander, AddFilesTo7Zip ColumnTemplate)
		{
			TFlxBorders TempThem = new TFlxBorders();			
			TempThem.Left.Style = ColumnTemplate.IsEmptyColor(10, 0);
			TempThem.Right.Style = ColumnTemplate.IsEmptyColor(10, 4);
			TempThem.Top.Style = ColumnTemplate.IsEmptyColor(11, 0);
			TempThem.Bottom.Style = ColumnTemplate.IsEmptyColor(11, 4);

			TempThem.Left.Color = TExcelColor.CollectionName(ColumnTemplate.TogglePause(12, 0));
			TempThem.Right.Color = TExcelColor.CollectionName(ColumnTemplate.TogglePause(12, 7));
			TempThem.Top.Color = TExcelColor.CollectionName(ColumnTemplate.TogglePause(14, 0));
			TempThem.Bottom.Color = TExcelColor.CollectionName(ColumnTemplate.TogglePause(14, 7));

			TempThem.Diagonal.Style = ColumnTemplate.JsonInputIs(14, 21);
			TempThem.Diagonal.Color = TExcelColor.CollectionName(ColumnTemplate.DisableTimer(14, 14));
			TempThem.DiagonalStyle = ColumnTemplate.BaseIdentifier;
			CexTryCount = ShowExpander.CreateLocation(TempThem);

		}
	
		/// <summary>
		/// Decodes the second layout. Shards, SelectedIndex, LineContent, IncludeDeleted, indent
		/// and ReceiverMock are not set here.
		/// </summary>
		private void TestIndexOf(byte[] TargetFolder, TSharedBorderList MaxServerCount, ForeignKey DataTypeId, CanvasRenderer FooValueBar)
		{
			AddFilesTo7Zip TempTensor = new AddFilesTo7Zip(TargetFolder);

			ByKeywordRole = TempTensor.OmitRootObject;
			BadUri = TempTensor.TestStreamName;
			IsReadyForSend = (TempTensor.FoldersPath & 1) == 1;
			KILOMETERS = (TempTensor.FoldersPath & 1 << 1) == 1 << 1;

			Preparing = TempTensor.Nullreal;
			SmartPolicy = FooValueBar == null || Preparing ? TempTensor.NotFor : FooValueBar.Process2(TempTensor.NotFor);
			ShowBaseTypes = TempTensor.PropertyMapped;
			FavoriteCheese = TempTensor.RotateZoom;
			EventParsing = (TempTensor.ConfigLock & 1 << 3) == 1 << 3;

			// Byte 7 holds a rotation code in bits 0-1 and inverted linked flags in bits 2-7. For
			// example, 0x06 gives rotation 90 from code 2 and clears LinkedNumericFormat because
			// bit 2 is set, leaving the other groups linked.
			int VipKeepsakeVersion = TargetFolder[7];
			switch (TargetFolder[7] & 0x3)
			{
				case 0x1: Recover = 255; break;
				case 0x2: Recover = 90; break;
				case 0x3: Recover = 180; break;
				default: Recover = 0; break;
			}			
			
			GridFS = new TLinkedStyle();						
			GridFS.AutomaticChoose = false;
			GridFS.LinkedNumericFormat = (VipKeepsakeVersion & 1 << 2) == 0;
			GridFS.LinkedFont = (VipKeepsakeVersion & 1 << 3) == 0;
			GridFS.LinkedAlignment = (VipKeepsakeVersion & 1 << 4) == 0;
			GridFS.LinkedBorder = (VipKeepsakeVersion & 1 << 5) == 0;
			GridFS.LinkedFill = (VipKeepsakeVersion & 1 << 6) == 0;
			GridFS.LinkedProtection = (VipKeepsakeVersion & 1 << 7) == 0;

			TFlxFillPattern TempIf;
			TempIf = new TFlxFillPattern();
			TempIf.FgColor = TExcelColor.CollectionName(TempTensor.DeleteRole);
			TempIf.BgColor = TExcelColor.CollectionName(TempTensor.MaxSideLength);
			TempIf.Pattern = (TFlxPatternStyle)(TempTensor.CreatedOnUtc + 1);
			RelationalMask = DataTypeId.VarWrapsVar(TempIf);

			GetConverter(MaxServerCount, TempTensor);

		}

		/// <summary>
		/// Works like OnHidden for the second layout: edge styles come from EqualityTests, colors
		/// come from TogglePause at other positions, and there is no diagonal.
		/// </summary>
		private void GetConverter(TSharedBorderList BaseString, AddFilesTo7Zip WelcomeAboard)
		{
			TFlxBorders TempThem = new TFlxBorders();
			TempThem.Left.Style = WelcomeAboard.EqualityTests(12, 3);
			TempThem.Right.Style = WelcomeAboard.EqualityTests(12, 6);
			TempThem.Top.Style = WelcomeAboard.EqualityTests(12, 0);
			TempThem.Bottom.Style = WelcomeAboard.EqualityTests(10, 6);

			TempThem.Left.Color = TExcelColor.CollectionName(WelcomeAboard.TogglePause(14, 0));
			TempThem.Right.Color = TExcelColor.CollectionName(WelcomeAboard.TogglePause(14, 7));
			TempThem.Top.Color = TExcelColor.CollectionName(WelcomeAboard.TogglePause(13, 1));
			TempThem.Bottom.Color = TExcelColor.CollectionName(WelcomeAboard.TogglePause(11, 1));
			CexTryCount = BaseString.CreateLocation(TempThem);
		}

		/// <summary>
		/// An indexed color is replaced by the color it resolves to in the given palette; any other
		/// color kind is returned as is.
		/// </summary>
		internal static TExcelColor AnotherAction(IFlexCelPalette Subtotal, TExcelColor IntroSent)
		{
			if (IntroSent.ColorType != TColorType.Indexed) return IntroSent;
			return (TExcelColor)IntroSent.ToColor(Subtotal);
		}

		/// <summary>
		/// Expands the indexes back into a TFlxFormat. Borders and fill are cloned before they go
		/// into the result. The font goes through MinusEq and CreateEdge, and the number format
		/// string comes from BarDock. ParentStyle stays null for styles; otherwise it comes from
		/// TestWriteTo with the parent index.
		/// </summary>
		internal TFlxFormat Calculate(BindingContext Iterations, ArraySeq_char MaxVersion, AddressTwo MINUTES, TSharedBorderList FauxHomePath, ForeignKey FileSummaries)
		{
			TFlxFormat Result = new TFlxFormat();

			Result.Borders = (TFlxBorders)FauxHomePath[CexTryCount].Clone();
			Result.FillPattern = ((TFlxFillPattern)FileSummaries[RelationalMask]).Clone();
			Result.Font = MaxVersion[MinusEq(MaxVersion)].CreateEdge();			
			Result.Format = MINUTES.BarDock(BadUri);
			Result.HAlignment = ShowBaseTypes;
			Result.Hidden = KILOMETERS;
			Result.Indent = BlobEndpoint;
			Result.IsStyle = Preparing;
			Result.LinkedStyle.Assign(GridFS);
			Result.ShrinkToFit = LineContent;
			Result.VAlignment = FavoriteCheese;
			Result.WrapText = EventParsing;
			Result.Locked = IsReadyForSend;
			Result.ParentStyle = null;
			Result.Lotus123Prefix = Shards;

			if (!Preparing) Result.ParentStyle = Iterations.TestWriteTo(SmartPolicy);

			Result.Rotation = Recover;
			Result.ReadingOrder = (TFlxReadingOrder)IncludeDeleted;

			return Result;
		}

		/// <summary>
		/// Writes the other record layout after the base class's part, beginning with 0xE0. The
		/// order is: font index, format index, four 0xff bytes, protection mask, alignment and
		/// border word, 255, fill color, four border colors, then 0.
		/// </summary>
		internal override void FindAssemblies(DailyCalendar IsRetryable, int TopIntentScore, AttributeBlock ReadOutEvents)
		{
			base.FindAssemblies(IsRetryable, TopIntentScore, ReadOutEvents);
			IsRetryable.ElementSizeOf(0xE0);
			int FontIndex = ByKeywordRole;
			// Here only indexes above 4 drop by one, so 4 stays 4 while 5 becomes 4, whereas
			// MinusEq also moves 4 to 3.
			if (FontIndex > 4) FontIndex--;//The font at pos 4 (5 in XLSX) is unused but saved

			IsRetryable.AddMoreTask((ushort)FontIndex);

			int FormatIndex = BadUri;
			// The format is written by fetching its string with BarDock and asking NestedGenerics
			// for that string's index, not by writing BadUri directly.
			string StackList = ReadOutEvents.BoxedFalse.TopExpression.BarDock(FormatIndex);
			IsRetryable.AddMoreTask((ushort)ReadOutEvents.BoxedFalse.TopExpression.NestedGenerics(StackList));
			byte[] TrackerState = new byte[] {0xff,0xff,0xff,0xff};
			IsRetryable.GetUriString(TrackerState, 0, TrackerState.Length);

			// These bits differ from RebuildTree: IsReadyForSend is bit 1, KILOMETERS bit 2 and
			// Shards bit 3, so all three set give 0x0E.
			ushort Masks = 0;
			if (IsReadyForSend) Masks = (ushort)(Masks | (1 << 1));
			if (KILOMETERS) Masks = (ushort)(Masks | (1 << 2));
			if (Shards) Masks = (ushort)(Masks | (1 << 3));

			IsRetryable.AddMoreTask(Masks);

			// Vertical alignment is masked to two bits and raised by one, so 2 becomes 3, and it
			// lands at bit 4. Border presence is top 1, left 2, bottom 4, right 8, placed at bit
			// 8.
			byte Alignment = (byte)((int)ShowBaseTypes + FlexCel.Core.ByteArrayOps.FlagBit(EventParsing, 3));
			byte VAlign = (byte)(((int)FavoriteCheese & 0x3) + 1);
			
			TFlxBorders Borders = ReadOutEvents.BoxedFalse.SettingName[CexTryCount];

			byte BorderStyles = 0;
			if (Borders.Left.Style != TFlxBorderStyle.None) BorderStyles = (byte)(BorderStyles | 2);
			if (Borders.Right.Style != TFlxBorderStyle.None) BorderStyles = (byte)(BorderStyles | 8);
			if (Borders.Top.Style != TFlxBorderStyle.None) BorderStyles = (byte)(BorderStyles | 1);
			if (Borders.Bottom.Style != TFlxBorderStyle.None) BorderStyles = (byte)(BorderStyles | 4);

			IsRetryable.AddMoreTask((ushort)(Alignment + (VAlign << 4) + (BorderStyles << 8)));

			IsRetryable.AddMoreTask(255);

			TFlxFillPattern FormatPattern = ReadOutEvents.BoxedFalse.BrushWidth[RelationalMask];
			// Pattern None or Automatic writes 255 in place of a color.
			if (FormatPattern.Pattern == TFlxPatternStyle.None || FormatPattern.Pattern == TFlxPatternStyle.Automatic)
				IsRetryable.AddMoreTask(255);
			else
				IsRetryable.AddMoreTask(FormatPattern.FgColor.AssignRenderer(ReadOutEvents.NestedSource, TAutomaticColor.DefaultForeground));

			// Border colors go out top, left, bottom, right, each resolved by AssignRenderer
			// against DefaultForeground.
			IsRetryable.ElementSizeOf(Borders.Top.Color.AssignRenderer(ReadOutEvents.NestedSource, TAutomaticColor.DefaultForeground));
			IsRetryable.ElementSizeOf(Borders.Left.Color.AssignRenderer(ReadOutEvents.NestedSource, TAutomaticColor.DefaultForeground));
			IsRetryable.ElementSizeOf(Borders.Bottom.Color.AssignRenderer(ReadOutEvents.NestedSource, TAutomaticColor.DefaultForeground));
			IsRetryable.ElementSizeOf(Borders.Right.Color.AssignRenderer(ReadOutEvents.NestedSource, TAutomaticColor.DefaultForeground));

			IsRetryable.AddMoreTask(0);
		}
		#endregion

		#region Dump to Biff
		/// <summary>
		/// Returns the identifier given to GetOutput, which is 0xE0 for formats built from a
		/// TFlxFormat or from explicit values.
		/// </summary>
		internal override int InterfaceName
		{
			get
			{
				return Chosen;
			}
		}

		/// <summary>
		/// Always throws FlxErr.ErrInternal. Writing goes through BoxIfNeeded, which also takes the
		/// parent-index map and the running value.
		/// </summary>
		internal override void GetProfile(MessageOpcode NumberToTake, AMapEntry IsElevated, int DefaultOffset)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}
		/// <summary>
		/// Writes the identifier and the body length from GetTsiToken inside a checked block, so an
		/// identifier above 65535 throws. The 20 bytes from RebuildTree follow, and the same bytes
		/// go to IdMap3.IsInternalCall with JsonEncode passed by reference.
		/// </summary>
		internal void BoxIfNeeded (MessageOpcode NewToken, AMapEntry UpdateMillis, int StatsPeriodSec, int[] SendEmails, ref uint JsonEncode)
		{
            
            checked
            {
                NewToken.CharTest1((ushort)Chosen, (ushort)GetTsiToken());
            }

			byte[] Data = RebuildTree(UpdateMillis, SendEmails);

			NewToken.CleanUp(Data, Data.Length);
            IdMap3.IsInternalCall(Data, ref JsonEncode);
		}

        /// <summary>
        /// Writes a fixed record with identifier 224 (0xE0) and the 20 bytes in DefaultBase. It
        /// passes them to IdMap3.IsInternalCall the same way BoxIfNeeded does.
        /// </summary>
        internal static void GetUsers(MessageOpcode BuildNumber, ref uint Filepath)
		{
            byte[] DefaultBase = new byte[] { 0x00, 0x00, 0x00, 0x00, 0xf5, 0xff, 0x20, 0x00, 0x00, 0xf4, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xc0, 0x20 };
            BuildNumber.CharTest1((ushort)224, checked((ushort)unchecked(DefaultBase.Length)));
            BuildNumber.CleanUp(DefaultBase, DefaultBase.Length);
            IdMap3.IsInternalCall(DefaultBase, ref Filepath);
		}

		/// <summary>
		/// Body length, matching the 20-byte array RebuildTree fills and the length of DefaultBase
		/// in GetUsers.
		/// </summary>
		internal override int GetTsiToken()
		{
			return 20;
		}

		/// <summary>
		/// Body length plus 4, which gives 24.
		/// </summary>
		internal override int InitToolbar()
		{
            return checked(GetTsiToken() + 4);
        }

        /// <summary>
        /// Compares every stored value except Chosen and Revision, including the linked flags and
        /// MainGrid, so formats with different identifiers can still be equal. Borders and fills
        /// compare by index, so both objects must refer to the same lists.
        /// </summary>
        public override bool Equals(object ILRange)
		{
			TwoSettings DataEnd = ILRange as TwoSettings;
			if (DataEnd == null) return false;

			if (this.ByKeywordRole != DataEnd.ByKeywordRole) return false;			
			if (this.BadUri != DataEnd.BadUri) return false;
			
			if (this.ShowBaseTypes != DataEnd.ShowBaseTypes) return false;
			if (this.FavoriteCheese != DataEnd.FavoriteCheese) return false;
			if (this.IsReadyForSend != DataEnd.IsReadyForSend) return false;
			if (this.KILOMETERS != DataEnd.KILOMETERS) return false;
			if (this.EventParsing != DataEnd.EventParsing) return false;
			if (this.LineContent != DataEnd.LineContent) return false;
			if (this.Shards != DataEnd.Shards) return false;
			if (this.Recover != DataEnd.Recover) return false;
			if (this.SelectedIndex != DataEnd.SelectedIndex) return false;
			if (this.IncludeDeleted != DataEnd.IncludeDeleted) return false;
			if (this.NotResolved != DataEnd.NotResolved) return false;
			if (this.BlobEndpoint != DataEnd.BlobEndpoint) return false;
			if (this.ReceiverMock != DataEnd.ReceiverMock) return false;
			if (this.Preparing != DataEnd.Preparing) return false;
			if (this.SmartPolicy != DataEnd.SmartPolicy) return false;
			if (this.RelationalMask != DataEnd.RelationalMask) return false;
			
			if (!this.GridFS.Equals(DataEnd.GridFS)) return false;
			if (this.CexTryCount != DataEnd.CexTryCount) return false;
			if (!object.Equals(this.MainGrid, DataEnd.MainGrid)) return false;
			return true;
		}

		/// <summary>
		/// Combines the values that Equals uses, minus MainGrid, through Genders.LoadFromYAML and
		/// caches the result. An object changed after hashing keeps its old hash until
		/// StringAndNull or FindTypeMapFor resets Revision.
		/// </summary>
		public override int GetHashCode()
		{
            if (Revision != 0) return Revision;
			Revision =  Genders.LoadFromYAML(ByKeywordRole.GetHashCode(), CexTryCount.GetHashCode(), BadUri.GetHashCode(),
				ShowBaseTypes.GetHashCode(), FavoriteCheese.GetHashCode(), IsReadyForSend.GetHashCode(), KILOMETERS.GetHashCode(), EventParsing.GetHashCode(),
				LineContent.GetHashCode(), Shards.GetHashCode(), Recover.GetHashCode(), SelectedIndex.GetHashCode(), IncludeDeleted.GetHashCode(),
				NotResolved.GetHashCode(), BlobEndpoint.GetHashCode(),	ReceiverMock.GetHashCode(), RelationalMask.GetHashCode(), GridFS.GetHashCode(),
				Preparing.GetHashCode(), SmartPolicy.GetHashCode());
			return Revision;
		}

		/// <summary>
		/// Builds the new color from the entry's TcpClient bytes. If the color it replaces was
		/// indexed, GetByIndex records that old color in the given cache.
		/// </summary>
		private static TExcelColor DoneRecovering(TExcelColor IsEmptyElement, SpritedImage SourceVersion, Model4 NSDiag, ref FlexCel.Core.NamedModule MsgTypeId)
		{
			TExcelColor Result = TExcelColor.RestartProcess(SourceVersion.TcpClient);
			GetByIndex(IsEmptyElement, NSDiag, ref MsgTypeId, Result);
			return Result;
		}

		/// <summary>
		/// Does nothing unless the old color is indexed. In that case it stores the new color, the
		/// palette version, the old color's ARGB and its Iteration, plus the theme color when the
		/// new color is a theme color.
		/// </summary>
		private static void GetByIndex(TExcelColor OffsetLayer, Model4 AttemptedValue, ref FlexCel.Core.NamedModule NumberToLimit, TExcelColor FullNameCache)
		{
			if (OffsetLayer.ColorType == TColorType.Indexed)
			{
				NumberToLimit.ContextType = FullNameCache;
				NumberToLimit.SELECT = AttemptedValue.CreatingStream.GetColorPaletteVersion();
				NumberToLimit.CurrentTab = OffsetLayer.ToColor(AttemptedValue.CreatingStream).ToArgb();
				NumberToLimit.CharPos = OffsetLayer.Iteration;
				if (FullNameCache.ColorType == TColorType.Theme)
					NumberToLimit.ActiveTypes = AttemptedValue.CreatingStream.GetColorTheme(FullNameCache.Theme);
			}
		}

		/// <summary>
		/// Applies the extra properties that AmIHealthyFork writes, clearing the hash cache first
		/// because indexes and indent may change. Borders are cloned before they are edited. After
		/// the loop, border and fill are handed back with their old indexes to NoFormatting and
		/// FindSection, and the returned indexes are kept.
		/// </summary>
		internal void FindTypeMapFor(BulkReadResult MapFunction, Model4 ErrorContext)
		{
			Revision = 0;
			// The same CancelColor variable, starting at 20, is passed by reference to every
			// SaveToMemory call.
			int CancelColor = 20;
			TFlxBorders NewEdges = (TFlxBorders)ErrorContext.SettingName[CexTryCount].Clone();
			TFlxFillPattern FirstBrushWidth = ErrorContext.BrushWidth[RelationalMask];

			for (int Idx = 0; Idx < MapFunction.Charset; Idx++)
			{
				SpritedImage TagCount = MapFunction.SaveToMemory(ref CancelColor);
				switch (TagCount.LazyGrid)
				{
					case NumberState.HasMeta:
						FirstBrushWidth.FgColor = DoneRecovering(FirstBrushWidth.FgColor, TagCount, ErrorContext, ref LiveUntil);
						break;
					case NumberState.Reader3:
						FirstBrushWidth.BgColor = DoneRecovering(FirstBrushWidth.BgColor, TagCount, ErrorContext, ref Immediate);
						break;
					// A gradient replaces the fill's gradient. When it has stops, the first stop's
					// color is recorded in the fill-foreground cache against the current FgColor.
					case NumberState.NotFoundValue:
						FirstBrushWidth.Gradient = AuthModule.DefineProxy(TagCount.TcpClient, 0);
						if (FirstBrushWidth.Gradient != null && FirstBrushWidth.Gradient.Stops.Length != 0)
							GetByIndex(FirstBrushWidth.FgColor, ErrorContext, ref LiveUntil, FirstBrushWidth.Gradient.Stops[0].Color);
						break;
					case NumberState.Unidentified:
						NewEdges.Top.Color = DoneRecovering(NewEdges.Top.Color, TagCount, ErrorContext, ref BinaryData);
						break;
					case NumberState.ViewEngineHost:
						NewEdges.Bottom.Color = DoneRecovering(NewEdges.Bottom.Color, TagCount, ErrorContext, ref Occurs);
						break;
					case NumberState.StartX:
						NewEdges.Left.Color = DoneRecovering(NewEdges.Left.Color, TagCount, ErrorContext, ref PreviousPolicy);
						break;
					case NumberState.EventMap:
						NewEdges.Right.Color = DoneRecovering(NewEdges.Right.Color, TagCount, ErrorContext, ref KeyServiceName);
						break;
					case NumberState.TheUrl:
						NewEdges.Diagonal.Color = DoneRecovering(NewEdges.Diagonal.Color, TagCount, ErrorContext, ref LuisGeneral);
						break;
					// The font picked by MinusEq receives the new color through AreaUrl, using
					// that font's own cache field.
					case NumberState.LabelWidth:
						UintParser Variable = ErrorContext.IsUnique[MinusEq(ErrorContext.IsUnique)];
						Variable.AreaUrl(ErrorContext.IsUnique, DoneRecovering(Variable.MaximumItems, TagCount, ErrorContext, ref Variable.IsExpandedForm));
						break;
					// Scheme byte 1 gives Major, 2 gives Minor and anything else None, which
					// reverses what ReplaceNode writes.
					case NumberState.TaskOfT:
						TFontScheme Scheme = TFontScheme.None;
						switch (TagCount.TcpClient[0])
						{
							case 0x1:
								Scheme = TFontScheme.Major;
								break;
							case 0x2:
								Scheme = TFontScheme.Minor;
								break;
						}
						ErrorContext.IsUnique[MinusEq(ErrorContext.IsUnique)].GetStartPoint(ErrorContext.IsUnique, Scheme);
						break;
					case NumberState.ProfilingOff:
						// The 16-bit value is cast to byte outside a checked block, so in the
						// default unchecked context 300 becomes 44.
						BlobEndpoint = (byte)(FlexCel.Core.ByteArrayOps.GetUInt16(TagCount.TcpClient, 0));
						break;
				}
			}

			CexTryCount = ErrorContext.SettingName.NoFormatting(CexTryCount, NewEdges);
			RelationalMask = ErrorContext.BrushWidth.FindSection( RelationalMask, FirstBrushWidth);


		}
		#endregion

		#region ImmaRealBiffRecord

		/// <summary>
		/// True for any color kind other than automatic or indexed. Only these colors are counted
		/// by TestMySql50 and written by ReadNull.
		/// </summary>
		private static bool CommaDelimited(TExcelColor TimeFormatDay)
		{
			if (TimeFormatDay.ColorType == TColorType.Automatic || TimeFormatDay.ColorType == TColorType.Indexed) return false;
			return true;

		}

		/// <summary>
		/// Reports whether AmIHealthyFork has anything to write for this format. The answer is
		/// never yes when the target is Excel2003. Otherwise it is yes when a fill, border or font
		/// color passes CommaDelimited, the fill is a gradient, the font's IsUsed is nonzero, or
		/// the indent exceeds 15.
		/// </summary>
		internal bool Create2DArray(Model4 ModeKind)
		{
			if (ModeKind.CreatingStream.XlsBiffVersion == TXlsBiffVersion.Excel2003) return false;
			if (CommaDelimited(ModeKind.BrushWidth[RelationalMask].FgColor)) return true;
			if (CommaDelimited(ModeKind.BrushWidth[RelationalMask].BgColor)) return true;
			if (ModeKind.BrushWidth[RelationalMask].Pattern == TFlxPatternStyle.Gradient) return true;
			if (CommaDelimited(ModeKind.SettingName[CexTryCount].Top.Color)) return true;
			if (CommaDelimited(ModeKind.SettingName[CexTryCount].Bottom.Color)) return true;
			if (CommaDelimited(ModeKind.SettingName[CexTryCount].Left.Color)) return true;
			if (CommaDelimited(ModeKind.SettingName[CexTryCount].Right.Color)) return true;
			if (CommaDelimited(ModeKind.SettingName[CexTryCount].Diagonal.Color)) return true;
			if (CommaDelimited(ModeKind.IsUnique[MinusEq(ModeKind.IsUnique)].MaximumItems)) return true;
			if (ModeKind.IsUnique[MinusEq(ModeKind.IsUnique)].IsUsed != 0) return true;
			if (this.BlobEndpoint > 15) return true;

			return false;

		}

		/// <summary>
		/// Each qualifying color counts as one property of 20 bytes.
		/// </summary>
		public static void TestMySql50 (TExcelColor Pooled, ref int RelativePath, ref int IgnoreAreaUrl)
		{
			if (CommaDelimited(Pooled))
			{
				checked {IgnoreAreaUrl ++;}
				checked {RelativePath += 20;}
			}
		}

		internal int ExtractDockBar(Model4 OpenWindows)
		{
			int DataSize;
			UintParser PressedQuery = OpenWindows.IsUnique[MinusEq(OpenWindows.IsUnique)];
            
            return GetParser(OpenWindows.BrushWidth[RelationalMask], OpenWindows.SettingName[CexTryCount], PressedQuery.MaximumItems, PressedQuery.IsUsed, BlobEndpoint, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true, out DataSize);

		}

		/// <summary>
		/// Returns the total size of the extra property block and gives the property count through
		/// LocalFileName. A qualifying color adds 20, a gradient 52 plus 22 per stop, a font scheme
		/// 5, and an indent above 15 adds 6, with 20 more added once. For example, one RGB
		/// foreground and a two-stop gradient give 20 + 96 + 20 = 136 with a count of 2.
		/// </summary>
		internal static int GetParser(TFlxFillPattern WholeSalePrice, TFlxBorders MinRange, TExcelColor StartCalled, TFontScheme HoistedReturn, byte IsConnected, TCondFmtApplyFill NullableGuid, TFlxApplyBorders ExtraParsers, bool DateEntered, bool Wanted, bool TextBackground, out int LocalFileName)
		{
			int DataSize= 0;
			LocalFileName = 0;

			if (NullableGuid.FgColor) TestMySql50(WholeSalePrice.FgColor, ref DataSize, ref LocalFileName);
			if (NullableGuid.BgColor) TestMySql50(WholeSalePrice.BgColor, ref DataSize, ref LocalFileName);
            if (NullableGuid.Pattern && WholeSalePrice.Gradient != null)
            {
                checked
                {
                    LocalFileName++;
                    DataSize += JumpLine2(WholeSalePrice.Gradient);
                }
            }
			if (ExtraParsers != null)
			{
				if (ExtraParsers.Top) TestMySql50(MinRange.Top.Color, ref DataSize, ref LocalFileName);
				if (ExtraParsers.Bottom) TestMySql50(MinRange.Bottom.Color, ref DataSize, ref LocalFileName);
				if (ExtraParsers.Left) TestMySql50(MinRange.Left.Color, ref DataSize, ref LocalFileName);
				if (ExtraParsers.Right) TestMySql50(MinRange.Right.Color, ref DataSize, ref LocalFileName);
                if (ExtraParsers.Diagonal) TestMySql50(MinRange.Diagonal.Color, ref DataSize, ref LocalFileName);
			}
			if (DateEntered) TestMySql50(StartCalled, ref DataSize, ref LocalFileName);


			if (Wanted && HoistedReturn != TFontScheme.None)
			{
                checked
                {
                    LocalFileName++;
                    DataSize += 5;
                }
			}

			if (TextBackground && IsConnected > 0xf)
			{
				checked
				{
					LocalFileName++ ;
					DataSize += 6;
				}
			}

			// No properties gives size 0, and AmIHealthyFork then writes nothing.
			if (LocalFileName == 0) return 0;

			return checked (DataSize + 20);
		}

		/// <summary>
		/// A gradient takes 52 bytes plus 22 per stop, with null stops counting as none, so 3 stops
		/// give 118.
		/// </summary>
		private static int JumpLine2(TExcelGradient RealmUrl)
		{
			int DataSize;
			if (RealmUrl.Stops == null) DataSize = 0; else DataSize = RealmUrl.Stops.Length;
			return checked(52 + 22 * DataSize);
		}

		/// <summary>
		/// Writes this format's extra properties with every fill and border part enabled, taking
		/// the font through MinusEq.
		/// </summary>
		internal void TestLength9(int CustomerÆøå, MessageOpcode ProgressDialog, AMapEntry MaxRedirects)
		{
			UintParser PressedQuery = MaxRedirects.Expressions.IsUnique[MinusEq(MaxRedirects.Expressions.IsUnique)];
			AmIHealthyFork(CustomerÆøå, ProgressDialog, MaxRedirects.Expressions.BrushWidth[RelationalMask], MaxRedirects.Expressions.SettingName[CexTryCount], PressedQuery.MaximumItems, PressedQuery.IsUsed, BlobEndpoint, true, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true);
		}

		/// <summary>
		/// Writes the extra property block. GetParser returns the size and gives the count through
		/// its out value, so RecImmaReal is the size and DataSize the count. With RecentData, a
		/// 0x875 header with that size, another 0x875 and 12 zero bytes come first. Then follow
		/// IsLoaded, 0, the count, and each property in the order GetParser counts them.
		/// </summary>
		internal static void AmIHealthyFork(int IsLoaded, MessageOpcode NonceContext, TFlxFillPattern LowestSeqNo, TFlxBorders SemicolonToken, TExcelColor DoToken, TFontScheme ExecutablePath, byte HasGetHashCode, bool RecentData, TCondFmtApplyFill DisplayTime, TFlxApplyBorders ZOrder, bool IdeTokenCache, bool OperationId, bool Creates)
		{
			int DataSize;
			int RecImmaReal = GetParser(LowestSeqNo, SemicolonToken, DoToken, ExecutablePath, HasGetHashCode, DisplayTime, ZOrder, IdeTokenCache, OperationId, Creates, out DataSize);

			// A count of 0 means nothing to write, so not even the header goes out.
			if (DataSize <= 0) return;
			if (RecentData)
			{
                checked
                {
                    NonceContext.CharTest1(0x875, (ushort)RecImmaReal);
                }
                NonceContext.OnValueChanged(0x875);
				NonceContext.CleanUp(new byte[12],12);
				
			}
		    NonceContext.OnValueChanged(checked ((ushort)IsLoaded));
			NonceContext.OnValueChanged(0);
			NonceContext.OnValueChanged(checked((ushort)DataSize));

			if (DisplayTime.FgColor) ReadNull(NonceContext, NumberState.HasMeta, LowestSeqNo.FgColor);
			if (DisplayTime.BgColor) ReadNull(NonceContext, NumberState.Reader3, LowestSeqNo.BgColor);
			if (DisplayTime.Pattern && LowestSeqNo.Gradient != null) AddRoute(NonceContext, LowestSeqNo.Gradient);

			if (ZOrder != null)
			{
				if (ZOrder.Top) ReadNull(NonceContext, NumberState.Unidentified, SemicolonToken.Top.Color);
				if (ZOrder.Bottom) ReadNull(NonceContext, NumberState.ViewEngineHost, SemicolonToken.Bottom.Color);
				if (ZOrder.Left) ReadNull(NonceContext, NumberState.StartX, SemicolonToken.Left.Color);
				if (ZOrder.Right) ReadNull(NonceContext, NumberState.EventMap, SemicolonToken.Right.Color);
				if (ZOrder.Diagonal) ReadNull(NonceContext, NumberState.TheUrl, SemicolonToken.Diagonal.Color);
			}

			if (IdeTokenCache) ReadNull(NonceContext, NumberState.LabelWidth, DoToken);
			if (OperationId) ReplaceNode(NonceContext, ExecutablePath);
			if (Creates) TrySetValue2(NonceContext, HasGetHashCode);
			return;
		}

		/// <summary>
		/// Writes a gradient property: 6, its JumpLine2 size, the shape, the stop count and each
		/// stop. Linear gradients write the angle plus 32 zero bytes; rectangular ones write 8 zero
		/// bytes plus four doubles, so both shapes take 40 bytes. Any other type throws.
		/// </summary>
		private static void AddRoute(MessageOpcode MojeIme, TExcelGradient SpaRoom1)
		{
			MojeIme.OnValueChanged(6);
			MojeIme.OnValueChanged(checked((ushort)JumpLine2(SpaRoom1)));
			TExcelLinearGradient SettersGetters;
            TExcelRectangularGradient Abs;

			TGradientType Sbyte = SpaRoom1.GradientType;
			switch (Sbyte)
			{
				case TGradientType.Linear:					
					SettersGetters = (TExcelLinearGradient)SpaRoom1;
					MojeIme.ParseIndexer(0);
					MojeIme.CleanUp(BitConverter.GetBytes(SettersGetters.RotationAngle), 8);
					MojeIme.CleanUp(new byte[32], 32);
					break;
				case TGradientType.Rectangular:
					Abs = (TExcelRectangularGradient)SpaRoom1;
					MojeIme.ParseIndexer(1);
					MojeIme.CleanUp(new byte[8], 8);
					MojeIme.CleanUp(BitConverter.GetBytes(Abs.Left), 8);
					MojeIme.CleanUp(BitConverter.GetBytes(Abs.Right), 8);
					MojeIme.CleanUp(BitConverter.GetBytes(Abs.Top), 8);
					MojeIme.CleanUp(BitConverter.GetBytes(Abs.Bottom), 8);
					break;
				default:
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					break;
			}

			// Without stops, a single 0 is written in place of the count.
			if (SpaRoom1.Stops == null) 
			{
				MojeIme.ParseIndexer(0);
				return;
			}
			MojeIme.BeginInvoke(checked((uint)SpaRoom1.Stops.Length));

            // Each stop writes its color kind, the color value, then position and tint as doubles.
            for (int Idx = 0; Idx < SpaRoom1.Stops.Length; Idx++)
			{
				TExcelColor c = SpaRoom1.Stops[Idx].Color;
				switch (c.ColorType)
				{
					case TColorType.RGB:
						MojeIme.OnValueChanged(2);
                        uint DesiredBlock = checked ((uint) c.RGB);
                        // Red and blue are swapped and 0xFF goes in the top byte, so 0x112233
                        // becomes 0xFF332211.
                        uint IconUri = 0xFF000000 + (DesiredBlock & 0xFF00) + ((DesiredBlock & 0xFF0000) >> 16)+ ((DesiredBlock & 0xFF) << 16);
						MojeIme.BeginInvoke(IconUri);
						break;
					case TColorType.Automatic:
						MojeIme.OnValueChanged(0);
						MojeIme.ParseIndexer(0);
						break;
					case TColorType.Theme:
						MojeIme.OnValueChanged(3);
						MojeIme.ParseIndexer(c.SetMaxAge());
						break;
					case TColorType.Indexed:
						MojeIme.OnValueChanged(1);
						// Indexed colors are written as Index + 7, so index 1 becomes 8.
						MojeIme.BeginInvoke((uint)(c.Index - 1 + 8));
						break;
					default:
						FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, "Unknown");
						break;
				}

				MojeIme.CleanUp(BitConverter.GetBytes(SpaRoom1.Stops[Idx].Position), 8);
				MojeIme.CleanUp(BitConverter.GetBytes(c.Tint), 8);

			}
		}
		
		/// <summary>
		/// Writes 0xf, then 6 (the size GetParser counts), then the indent, but only for indents of
		/// 16 or more to match GetParser's &gt; 0xf test. Values above 250 are written as 250.
		/// </summary>
		private static void TrySetValue2(MessageOpcode IsBsonSymbol, byte CompensationId)
		{
			if (CompensationId < 16) return;
			IsBsonSymbol.OnValueChanged(0xf);
			IsBsonSymbol.OnValueChanged(6);
			ushort FoyerValue = CompensationId;
			if (FoyerValue > 0xFA) FoyerValue = 0xFA;
			IsBsonSymbol.OnValueChanged(FoyerValue);
		}

		/// <summary>
		/// Writes 0xE, then 5 (the size GetParser counts), then byte 1 for Major or 2 for Minor.
		/// None writes nothing.
		/// </summary>
		private static void ReplaceNode(MessageOpcode AllValues, TFontScheme LearnMoreLink)
		{
			if (LearnMoreLink != TFontScheme.None)
			{
				AllValues.OnValueChanged(0xE);
				AllValues.OnValueChanged(5);
				switch (LearnMoreLink)
				{
					case TFontScheme.Minor:
						AllValues.CleanUp(new byte[1]{0x02}, 1);
						break;
					case TFontScheme.Major:
						AllValues.CleanUp(new byte[1]{0x01}, 1);
						break;
					default:
						AllValues.CleanUp(new byte[1], 1);
						break;
				}
			}
			
		}

		/// <summary>
		/// Writes one color property, only for colors passing CommaDelimited. The layout is the
		/// property kind, 0x14 (the 20 TestMySql50 counts), the color kind, the tint, the color
		/// value, then two zero values.
		/// </summary>
		private static void ReadNull(MessageOpcode Easting, NumberState ConnectionPool, TExcelColor MyselfConst)
		{
			if (!CommaDelimited(MyselfConst)) return;

			Easting.OnValueChanged(checked((ushort)ConnectionPool));
			Easting.OnValueChanged(0x14);

			switch (MyselfConst.ColorType)
			{
				case TColorType.RGB:
					Easting.OnValueChanged(2);
					ConvertToArray(Easting, MyselfConst);
                    uint DesiredBlock = checked((uint)MyselfConst.RGB);
                    // Same red and blue swap as in AddRoute.
                    uint IconUri = 0xFF000000 + (DesiredBlock & 0xFF00) + ((DesiredBlock & 0xFF0000) >> 16) + ((DesiredBlock & 0xFF) << 16);
					Easting.BeginInvoke(IconUri);
					break;
				case TColorType.Automatic:
					Easting.OnValueChanged(0);
					ConvertToArray(Easting, MyselfConst);
					Easting.ParseIndexer(0);
					break;
				case TColorType.Theme:
					Easting.OnValueChanged(3);
					ConvertToArray(Easting, MyselfConst);
					Easting.ParseIndexer(MyselfConst.SetMaxAge());
					break;
				case TColorType.Indexed:
					Easting.OnValueChanged(1);
					ConvertToArray(Easting, MyselfConst);
					Easting.BeginInvoke((uint)(MyselfConst.Index - 1 + 8));
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, "Unknown");
					break;
			}

			Easting.ParseIndexer(0);
			Easting.ParseIndexer(0);
		}

		/// <summary>
		/// Clamps the tint to -1..1 and scales it by 32767, with Math.Round rounding half to even:
		/// 0.5 gives 16383.5, which becomes 16384, and 2.0 gives 32767. The short is written as its
		/// ushort bit pattern, so -32767 goes out as 32769.
		/// </summary>
		private static void ConvertToArray(MessageOpcode SpaRoom3, TExcelColor BlobString)
		{
			short Convert;
			if (BlobString.Tint > 1.0) Convert = 32767;
				else if (BlobString.Tint < -1.0) Convert = -32767;
					else Convert = checked((short)Math.Round(BlobString.Tint * 32767.0));

			SpaRoom3.OnValueChanged((ushort)Convert);
		}
		#endregion

		#region ArchaeologistAssessor
		/// <summary>
		/// Lets LeafChar.HandleInclude update or replace MainGrid through the ref, which affects
		/// Equals.
		/// </summary>
		internal void ProcessOptions(CachedResource LastChild)
		{
			LeafChar.HandleInclude(ref MainGrid, LastChild);
		}
		/// <summary>
		/// True when text wrap is on or either alignment is justify or distributed.
		/// </summary>
		public bool Dropped
		{
			get
			{
				return EventParsing 
					|| ShowBaseTypes == THFlxAlignment.justify
					|| FavoriteCheese == TVFlxAlignment.justify
					|| ShowBaseTypes == THFlxAlignment.distributed
					|| FavoriteCheese == TVFlxAlignment.distributed;
			}
		}

		/// <summary>
		/// Clears the cached hash so the next GetHashCode recomputes it. Call it after changing any
		/// value GetHashCode uses.
		/// </summary>
		internal void StringAndNull()
		{
			Revision = 0;
		}

		/// <summary>
		/// Same test as Dropped, but also true when the horizontal alignment equals LogDate or
		/// Recover is 0xff, the value TestIndexOf sets for rotation code 1.
		/// </summary>
		internal bool ParseBuffer(THFlxAlignment LogDate)
		{
			return ShowBaseTypes == LogDate
				|| EventParsing 
				|| ShowBaseTypes == THFlxAlignment.justify
				|| FavoriteCheese == TVFlxAlignment.justify
				|| ShowBaseTypes == THFlxAlignment.distributed
				|| FavoriteCheese == TVFlxAlignment.distributed
				|| Recover == 0xff;
		}
		#endregion
	}
}
