/*
 * Turns font settings into the font objects a PDF writer emits, and writes their descriptors, font
 * programs and XMP metadata. GetMeanColor picks the concrete font class from the mapping mode,
 * embedding choice, licence check and PDF type, and may retry with a fallback font. DynamicUtils
 * writes a font descriptor and then hands the font bytes to its WriteDelete, which writes them
 * once together with a metadata stream. Object numbers come lazily from ChunkedCons.GetNestedType,
 * and -1 or 0 marks one not yet reserved. A stream's length is measured from the writer's
 * Partitions before and after the bytes go out, and that length is then written under a number
 * reserved earlier.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Resources;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// String-keyed map of ExitCommand instances; HandledEof stays null until TestDeleteBy runs,
	/// and each call replaces it with a new empty list.
	/// </summary>
	internal sealed class LeafShort: Dictionary<string, ExitCommand>
	{
		internal List<string> HandledEof;
		public LeafShort()
		{
		}

		internal void TestDeleteBy()
		{
			HandledEof = new List<string>();
		}
	}
	
	/// <summary>
	/// Pairs font data (SyntaxErrors) with an optional Extract (ContractType); Verify caches the
	/// reserved font-file number and NewPassword makes OpenBrace write at most once.
	/// </summary>
	internal class WriteDelete
	{
		private int Verify;
		private bool NewPassword;
		internal Extract ContractType;
		internal readonly CharLiteral SyntaxErrors;

		internal WriteDelete(bool ReaderId, CharLiteral KeyType)
		{
			// -1 means no number has been reserved, which makes OpenBrace a no-op until SetMaxSize
			// runs.
			Verify = - 1;
			// Only callers passing true get an Extract; GetURL depends on it, while GetItems and
			// EnumWindows fall back when it is null.
			if (ReaderId) {ContractType = new Extract(); ContractType.TrickyCast6(0, 0);}
			SyntaxErrors = KeyType;
			NewPassword = false;
		}

		/// <summary>
		/// Reserves a number on the first call only, so the descriptor entry that refers to the
		/// font file and the later OpenBrace write agree on the same number.
		/// </summary>
		internal int SetMaxSize(LeafVFTPath IsSecondary, ChunkedCons Greeting)
		{
			if (Verify == -1) Verify = Greeting.GetNestedType();
			return Verify;
		}

		/// <summary>
		/// Reserves two more numbers, one for the stream length written after the bytes and one for
		/// the metadata, and writes a dictionary whose Length1 is the buffer size and whose
		/// Metadata points to the second number.
		/// </summary>
		internal void OpenBrace(LeafVFTPath LockHandler, ChunkedCons TargetResult, bool IsUnsafe, string ExpiredMessage)
		{
			if (NewPassword || Verify == -1) return;
			NewPassword = true;

			int Local_lengthPos = TargetResult.GetNestedType();
			int Local_dataPos = TargetResult.GetNestedType();
			PortableServer.SetHeader(TargetResult, LockHandler, Verify);

			// The bytes come from TestFind with ContractType, which is null when the constructor
			// received ReaderId false.
			byte[] Local_Buffer = SyntaxErrors.TestFind(ContractType);

			SetupFixture.TestDropDups(LockHandler, Local_lengthPos, IsUnsafe, new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName }, new string[] { Local_Buffer.Length.ToString(CultureInfo.InvariantCulture), PortableServer.Unprotect(Local_dataPos) });
			
			// The stream length is the number of bytes actually written, e.g. Partitions 1000
			// before and 41000 after gives "40000", and it is only known here, hence the separate
			// length object.
			long Local_StartPos = LockHandler.Partitions;
			bool Local_isEnc = LockHandler.NodeView;
			// NodeView is switched only for this write and restored in finally, so an exception
			// leaves the writer's previous setting in place.
			try
			{
				LockHandler.NodeView = IsUnsafe;
				LockHandler.Benefits(Local_Buffer);
			}
			finally
			{
				LockHandler.NodeView = Local_isEnc;
			}
			long Local_EndPos = LockHandler.Partitions;

			SetupFixture.GetEngine(LockHandler);
			PortableServer.TryStart(LockHandler);
			// Starts the object reserved as Local_lengthPos and writes the measured byte count as
			// its content.
			PortableServer.SetHeader(TargetResult, LockHandler, Local_lengthPos);
			ImportExpr.AnimateShow(LockHandler, (Local_EndPos - Local_StartPos).ToString(CultureInfo.InvariantCulture));
			PortableServer.TryStart(LockHandler);
			// Writes the metadata under Local_dataPos, matching the Metadata reference written
			// above.
			CanInsert(LockHandler, TargetResult, Local_dataPos, ExpiredMessage);
		}

		/// <summary>
		/// Same reserve, write, measure and length pattern as OpenBrace, but NodeView is forced off
		/// for the XML regardless of the caller's flag.
		/// </summary>
		private void CanInsert(LeafVFTPath ZOrder, ChunkedCons AuthorSummary, int SizeOnDisk, string Religion)
		{
			PortableServer.SetHeader(AuthorSummary, ZOrder, SizeOnDisk);
			int AuthorAlias = AuthorSummary.GetNestedType();

			SetupFixture.TestDropDups(ZOrder, AuthorAlias, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName }, new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });
		
			long Local_StartPos = ZOrder.Partitions;
			bool Local_isEnc = ZOrder.NodeView;
			try
			{
				ZOrder.NodeView = false;
				CreatePrepared(ZOrder, Religion);
			}
			finally
			{
				ZOrder.NodeView = Local_isEnc;
			}
			long Local_EndPos = ZOrder.Partitions;

			SetupFixture.GetEngine(ZOrder);
			PortableServer.TryStart(ZOrder);
			PortableServer.SetHeader(AuthorSummary, ZOrder, AuthorAlias);
			ImportExpr.AnimateShow(ZOrder, (Local_EndPos - Local_StartPos).ToString(CultureInfo.InvariantCulture));
			PortableServer.TryStart(ZOrder);
		}

		/// <summary>
		/// Writes an XMP packet in which dc:title is the passed name and dc:rights, xmpRights Owner
		/// and UsageTerms come from the font data, with Marked set to True.
		/// </summary>
		private void CreatePrepared(LeafVFTPath Ignored, string QueueEndpoint)
		{
			using (XmlWriter Local_XmlWriter = LabelSym32.SerializeId(Ignored))
			{
				LabelSym32.WriteSByte(Local_XmlWriter);

				string ns_dc = null;
				ns_dc = LabelSym32.GetTaskID(Local_XmlWriter, "dc", "http://purl.org/dc/elements/1.1/");
				LabelSym32.GetForeignKeys(QueueEndpoint, "title", Local_XmlWriter, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", ns_dc);
				LabelSym32.GetForeignKeys(SyntaxErrors.InLock, "rights", Local_XmlWriter, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", ns_dc);
				// Closes the element opened by the dc GetTaskID call; each namespace block needs
				// its own matching WriteEndElement.
				Local_XmlWriter.WriteEndElement();

				string ns_xmpRights = null;
				ns_xmpRights = LabelSym32.GetTaskID(Local_XmlWriter, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
				Local_XmlWriter.WriteElementString("Marked", ns_xmpRights, "True");
				LabelSym32.FetchChildren(SyntaxErrors.FireInstanceId, "Owner", Local_XmlWriter, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", ns_xmpRights);
				LabelSym32.GetForeignKeys(SyntaxErrors.ByKeyword, "UsageTerms", Local_XmlWriter, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", ns_xmpRights);
				Local_XmlWriter.WriteEndElement();

				// These two closes balance elements still open from before the first namespace
				// block.
				Local_XmlWriter.WriteEndElement();
				Local_XmlWriter.WriteEndElement();
			}
			// Runs only after the using block has disposed the XmlWriter.
			LabelSym32.SetCheckSum(Ignored);
		}

		/// <summary>
		/// Returns 0 without an Extract; otherwise maps the value through IdForCall and registers
		/// it at ContractType.VisualLine when VerifyArgument reports it is not yet known.
		/// </summary>
		internal int GetItems(int ByteArray)
		{
			if (ContractType == null) return 0;
			int Local_Length = SyntaxErrors.IdForCall(ByteArray, true);
			if (!ContractType.VerifyArgument(Local_Length))
				ContractType.IsFailed(Local_Length, ContractType.VisualLine, ByteArray);
			return Local_Length;
		}

		/// <summary>
		/// Without an Extract the input is returned unchanged; a value already known returns its
		/// stored position, and a new one is recorded at VisualLine, e.g. VisualLine 5 makes the
		/// result 5.
		/// </summary>
		internal int EnumWindows(int HasDynamic, int ImageFormats)
		{
			if (ContractType == null) return HasDynamic;
			int Local_Result;
			if (ContractType.ForProperty(HasDynamic, out Local_Result)) return Local_Result;

			int Local_NewPos = ContractType.VisualLine;
			ContractType.IsFailed(HasDynamic, Local_NewPos, ImageFormats);
			return Local_NewPos;
		}

		/// <summary>
		/// Only usable when the instance was built with ReaderId true, because otherwise
		/// ContractType is null.
		/// </summary>
		internal int GetURL()
		{
			return ContractType.CanProcess();
		}
	}

	/// <summary>
	/// Base for all font kinds: NextPosition holds the name, Uimanager the number put in the font
	/// resource prefix, Details a lazily reserved object number, ListParent a cached fallback font,
	/// and OriginalChild is set once OutputType selects the font.
	/// </summary>
	internal abstract class ExitCommand
	{
		protected int Uimanager;
		protected string NextPosition;
		protected TUIFontStyle Second;
		protected bool ListenPrefixes;
		protected KeywordExpr ThisSym;
		protected int Details;
		protected ExitCommand ListParent;

		internal abstract byte[] SetClassLong(string CallbackUrl);
		public abstract ExitCommand AddToNamespace(int AbsolutePath, int LayoutProperty);
		public abstract double GenerateKey(string TestValue);
		public abstract PLCreator[] MethodCalls(string StepExpression);
		public abstract double TestUpdateInfo();
		public abstract double FixObjectType();
		public abstract double Log4JXmlTest();
		public abstract double IsReferenced();
		public abstract void EndOfWord4(LeafVFTPath HasParams, ChunkedCons TimedOut);
		public abstract void UpdateCurrent(string RetryToolTip);
		public abstract bool UpdateCache(int Combiner, int DelaySign);
		internal bool OriginalChild;

		protected ExitCommand(TUIFont MapValue, int WasSuccessful, bool WatermarkText, KeywordExpr CodeColumn)
		{
			NextPosition = MapValue.Name;
			ListenPrefixes = WatermarkText;
			// Underline is masked out, so Second keeps bold and italic but never underline.
			Second = MapValue.Style & ~TUIFontStyle.Underline;
			ThisSym = CodeColumn;
			Uimanager = WasSuccessful;
			OriginalChild = false;
		}

	    public string Priority
	    {
	        get { return NextPosition; }
	    }

	    #region StartB
	    /// <summary>
	    /// Spaces are stripped before a case-insensitive compare against eight standard font names,
	    /// so a name written with spaces still matches its spaceless token.
	    /// </summary>
	    private static bool LoadString(string OnceOnly)
	    {
			OnceOnly = OnceOnly.Replace(" ", string.Empty);
            return string.Equals(OnceOnly, TPdfTokens.GetString(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(OnceOnly, TPdfTokens.GetString(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(OnceOnly, TPdfTokens.GetString(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(OnceOnly, TPdfTokens.GetString(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(OnceOnly, TPdfTokens.GetString(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(OnceOnly, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(OnceOnly, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(OnceOnly, TPdfTokens.GetString(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);
        }
        #endregion

        /// <summary>
        /// For Origin &gt; 0 a fallback is requested fresh each call and not cached; for Origin
        /// &lt;= 0 it is requested once, cached in ListParent and passed to CallReadValue on every
        /// call.
        /// </summary>
        protected ExitCommand TestEqual(int Origin)
        {
            if (Origin > 0) 
				return ThisSym != null ? ThisSym.ValidateUrl(Origin, Second, ListenPrefixes) : null;

            if (ListParent == null && ThisSym != null)
				ListParent = ThisSym.ValidateUrl(Origin, Second, ListenPrefixes);

            if (ThisSym != null) 
				ThisSym.CallReadValue(ListParent);

			return ListParent;
        }

		#region StartC
		/// <summary>
		/// Builds the style word for the faux bold/italic warning, e.g. Bold|Italic gives
		/// "BoldItalic" and no flags gives "Regular".
		/// </summary>
		private static string GetCtorTypes(TUIFontStyle CaseSensitive)
		{
			if ((CaseSensitive & TUIFontStyle.Bold) != 0)
				if ((CaseSensitive & TUIFontStyle.Italic) != 0)
					return "BoldItalic";
				else
					return "Bold";
			else
				if ((CaseSensitive & TUIFontStyle.Italic) != 0)
					return "Italic";
				else
					return "Regular";
		}
		#endregion
		internal static ExitCommand GetMeanColor(TFontMapping ContextInfo, TUIFont Int64Property, bool BoundType, int SitePrecedence, TFontEmbed Average, TFontSubset BestFriend, bool SegmentsCount, bool CanonicalID, TPdfType Relations, Wireup UtcIssued, ErrorLogger TextWrapping, KeywordExpr Printer, PdbFile Access)
		{
			// A replacement font (RouteBuilder) is possible only for a plain PDF type and when
			// BoundType is false.
			if (Relations == TPdfType.None && BoundType == false)
			{
				// ReplaceAllFonts always replaces; ReplaceStandardFonts replaces only names
				// LoadString recognises.
				if (ContextInfo == TFontMapping.ReplaceAllFonts || (ContextInfo == TFontMapping.ReplaceStandardFonts && LoadString(Int64Property.Name)))
				{
					return new RouteBuilder(Int64Property, SitePrecedence, CanonicalID, Printer);
				}
			}

            TUIFontStyle Local_FauxBoldItalic;
			// The out flags list styles that must be simulated; any non-Regular value produces a
			// trace warning when tracing is on.
			WriteDelete Local_FontInfo = TextWrapping.AddDefine(Int64Property, UtcIssued, BestFriend == TFontSubset.Subset, CanonicalID, Relations, out Local_FauxBoldItalic);
			if (Local_FauxBoldItalic != TUIFontStyle.Regular && FlexCelTrace.DeletedSize)
				FlexCelTrace.TestSkipWhile(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, Int64Property.Name, GetCtorTypes(Local_FauxBoldItalic)), Int64Property.Name, Local_FauxBoldItalic));

            // This branch always runs the licence check and returns OneController unless the check
            // asks for a replacement.
            if (BoundType || Local_FontInfo.SyntaxErrors.OnLostFocus())
            {
				bool Local_KeepBold;
				MinimiseClick(Local_FontInfo.SyntaxErrors, Int64Property.Name, Access.TargetBinding, out Local_KeepBold);
				if (Local_KeepBold)
				{
					// Retries with the replacement name from Access at the same size and style,
					// passing PdbFile.TryGetVal() as the new Access for the next round.
					return GetMeanColor(ContextInfo, TUIFont.Create(Access.AddCompileUnit(), Int64Property.SizeInPoints, Int64Property.Style), BoundType, SitePrecedence, Average, BestFriend, SegmentsCount, 
						CanonicalID, Relations, UtcIssued, TextWrapping, Printer, PdbFile.TryGetVal());
				}
				return new OneController(Int64Property, SitePrecedence, BestFriend, SegmentsCount,
					CanonicalID, Local_FontInfo, Local_FauxBoldItalic, Printer);
			}

			bool Local_Embed = false;

			// Embedding is on when requested explicitly or when the font data's WriteObject says
			// so for this mode; an event handler may then change it.
			Local_Embed = Average == TFontEmbed.Embed || Local_FontInfo.SyntaxErrors.WriteObject(Average);
			if (UtcIssued.TestDistinctD())
			{
				FontEmbedEventArgs Local_Font = new FontEmbedEventArgs(Int64Property, Local_Embed);
				UtcIssued.DefaultProfile(Local_Font);
				Local_Embed = Local_Font.Embed;
			}

			// Applied after the event, so a non-None PDF type forces embedding even if the handler
			// cleared it.
			if (Relations != TPdfType.None) Local_Embed = true;
			bool Local_KeepBold2 = false;

			// The licence check runs only when the font will be embedded.
			if (Local_Embed) 
				MinimiseClick(Local_FontInfo.SyntaxErrors, Int64Property.Name, Access.TargetBinding, out Local_KeepBold2);

			if (Local_KeepBold2)
			{
				return GetMeanColor(ContextInfo, TUIFont.Create(Access.AddCompileUnit(), Int64Property.SizeInPoints, Int64Property.Style), BoundType, SitePrecedence, Average, BestFriend, SegmentsCount, 
					CanonicalID, Relations, UtcIssued, TextWrapping, Printer, PdbFile.TryGetVal());
			}

			return new SparkleRepo(Int64Property, SitePrecedence, Local_Embed, 
				BestFriend, SegmentsCount, CanonicalID, Local_FontInfo, Local_FauxBoldItalic, Printer);


        }

		/// <summary>
		/// Does nothing unless the font data reports a restriction (Require); Ignore warns and
		/// continues only when InternalTcp is None and otherwise throws, Replace warns and sets
		/// Between, and any other action throws.
		/// </summary>
		private static void MinimiseClick(CharLiteral InputType, string ExcludePaths, TUnlicensedFontAction CorAppDomain2, out bool Between)
		{
			Between = false;
            if (InputType.Require)
            {
                switch (CorAppDomain2)
                {
                    case TUnlicensedFontAction.Ignore:
                        if (InputType.InternalTcp == TTtVersion.None)
                        {
                            if (FlexCelTrace.DeletedSize)
                                FlexCelTrace.TestSkipWhile(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, ExcludePaths), ExcludePaths));
                            return;
                        }
                        FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, ExcludePaths);
                        break;
                    case TUnlicensedFontAction.Replace:
                        Between = true;
                        if (FlexCelTrace.DeletedSize)
                            FlexCelTrace.TestSkipWhile(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, ExcludePaths), ExcludePaths));
                        return;
                    default:
                        FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, ExcludePaths);
                        break;
                }
            }
		}
 
		/// <summary>
		/// Writes the font prefix plus the number as a name, reserves Details on first use (a value
		/// &lt;= 0 means none yet) and passes it to PutBlockAsync.
		/// </summary>
		public virtual void IndexExists(LeafVFTPath IsEmptyChanged, ChunkedCons UrlReferrer)
		{
			ImportExpr.AddAssemblies(IsEmptyChanged, TPdfTokens.GetString(TPdfToken.FontPrefix) + Uimanager.ToString(CultureInfo.InvariantCulture) + " ");
			if (Details <= 0) Details = UrlReferrer.GetNestedType();
			PortableServer.PutBlockAsync(IsEmptyChanged, Details);
		}

		/// <summary>
		/// Builds prefix, number, formatted size and the font command, e.g. number 3 at size 10
		/// gives prefix + "3 " + size text + " " + command; it is skipped when DetailColumn already
		/// holds it, and DetailColumn carries the last command between calls.
		/// </summary>
		public void OutputType(LeafVFTPath IsFolded, double AppGuid, ref string DetailColumn)
		{
			OriginalChild = true;
			string Local_NewTf = TPdfTokens.GetString(TPdfToken.FontPrefix) + Uimanager.ToString(CultureInfo.InvariantCulture) + " " + BigInt.IsHtmlResponse(AppGuid) + " " + TPdfTokens.GetString(TPdfToken.CommandFont);
			if (DetailColumn == Local_NewTf) return;
			DetailColumn = Local_NewTf;
			ImportExpr.AnimateShow(IsFolded, Local_NewTf);
		}

	    public bool CopiedFiles
	    {
            get { return (Second & TUIFontStyle.Italic) != 0; }
	    }

	    public bool CanEvaluate
	    {
            get { return (Second & TUIFontStyle.Bold) != 0; }
	    }
	}

    /// <summary>
    /// Adds the font data and its WriteDelete; Reconnecting is the NodeView setting used for font
    /// streams and Albatross the style used for the name suffix.
    /// </summary>
    internal abstract class DynamicUtils : ExitCommand
    {
        protected CharLiteral AspectCheckbox;
        protected WriteDelete Behaviors;
        protected bool Reconnecting;
        protected TUIFontStyle Albatross;

        protected DynamicUtils(TUIFont NavigateUri, int TimerService, bool Tooltip, bool BaseAdress, WriteDelete GuidNull, TUIFontStyle CacheHits, KeywordExpr SourcePath)
            : base(NavigateUri, TimerService, BaseAdress, SourcePath)
        {
            Reconnecting = Tooltip;
            Behaviors = GuidNull;
            AspectCheckbox = GuidNull.SyntaxErrors;
            Albatross = CacheHits;
        }

        /// <summary>
        /// Builds "/" plus an optional fixed prefix (only when both flags are true), the converted
        /// font name and a Bold, Italic or BoldItalic suffix; regular style adds nothing.
        /// </summary>
        protected string LayersChanged(bool DatabaseSchema, bool Journal)
        {
            string Local_FontName = "/";
            if (Journal && DatabaseSchema) 
				Local_FontName += "ABGVAA+";

            Local_FontName += SqlQuery.DestroyIcon(AspectCheckbox.EnumBraceStyle);

            if ((Albatross & TUIFontStyle.Italic) != 0) //It is FontIsItalic (odd that we are checking the style, not the actual font, but that seems to be what Acrobat do).
                if ((Albatross & TUIFontStyle.Bold) != 0)
					Local_FontName += TPdfTokens.GetString(TPdfToken.BoldItalic);
                else
					Local_FontName += TPdfTokens.GetString(TPdfToken.Italic);
            else
                if ((Albatross & TUIFontStyle.Bold) != 0)
					Local_FontName += TPdfTokens.GetString(TPdfToken.Bold);

            return Local_FontName;
        }


        #region ITTFile Members
        public abstract byte[] IsEndOfFile();

        /// <summary>
        /// Metrics are scaled to 1000 units per ModuleCompiled, e.g. 1638 with 2048 gives about
        /// 799.8.
        /// </summary>
        public override double TestUpdateInfo()
        {
            return AspectCheckbox.KeyValue * 1000.0 / AspectCheckbox.ModuleCompiled;
        }
        public override double FixObjectType()
        {
            return AspectCheckbox.Deletejob * 1000.0 / AspectCheckbox.ModuleCompiled;
        }

        public override double Log4JXmlTest()
        {
            return AspectCheckbox.EventNumber * 1000.0 / AspectCheckbox.ModuleCompiled;
        }

        public override double IsReferenced()
        {
            return AspectCheckbox.ToolName * 1000.0 / AspectCheckbox.ModuleCompiled;
        }
        #endregion

        /// <summary>
        /// Writes the descriptor dictionary under IsPassive; FontFile2 is added only when Metrics
        /// is true, and CIDSet only when both flags are true.
        /// </summary>
        protected void ValidateUser(LeafVFTPath Fragment, int IsPassive, int IdleWaitTime, int FoldersPath, ChunkedCons MaxVersion, bool Metrics, bool JustADouble)
        {
            PortableServer.SetHeader(MaxVersion, Fragment, IsPassive);
            PolicyServer.IsLower(Fragment);

            PolicyServer.CreateFrom(Fragment, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
            PolicyServer.EnterIdle(Fragment, TPdfToken.FontNameName, LayersChanged(Metrics, JustADouble));

            string Local_BBox = TPdfTokens.GetString(TPdfToken.OpenArray) + AspectCheckbox.AutoPostBack.SetEnabled(AspectCheckbox.ModuleCompiled) + TPdfTokens.GetString(TPdfToken.CloseArray);
            PolicyServer.EnterIdle(Fragment, TPdfToken.FontBBoxName, Local_BBox);

            // Ascent, descent and cap height use the same 1000-unit scaling, rounded to integers;
            // StemV is always 80.
            PolicyServer.RunTest(Fragment, TPdfToken.FontAscentName, (int)Math.Round(AspectCheckbox.Deletejob * 1000.0 / AspectCheckbox.ModuleCompiled));
            PolicyServer.RunTest(Fragment, TPdfToken.FontDescentName, (int)Math.Round(AspectCheckbox.EventNumber * 1000.0 / AspectCheckbox.ModuleCompiled));
            PolicyServer.RunTest(Fragment, TPdfToken.CapHeightName, (int)Math.Round(AspectCheckbox.AcceptCharset * 1000.0 / AspectCheckbox.ModuleCompiled));

            PolicyServer.EnterIdle(Fragment, TPdfToken.ItalicAngleName, BigInt.Substitute(AspectCheckbox.ScheduledItems));

            PolicyServer.RunTest(Fragment, TPdfToken.StemVName, 80);

            PolicyServer.RunTest(Fragment, TPdfToken.FlagsName, AspectCheckbox.ToolToolBar);

            if (Metrics)
            {
                // SetMaxSize reserves the font-file number here, which is what later allows
                // OpenBrace to write anything.
                PolicyServer.EnterIdle(Fragment, TPdfToken.FontFile2Name, PortableServer.Unprotect(Behaviors.SetMaxSize(Fragment, MaxVersion)));
                if (JustADouble) PolicyServer.EnterIdle(Fragment, TPdfToken.CIDSetName, PortableServer.Unprotect(IdleWaitTime));
            }
            PolicyServer.SendAll(Fragment);
            PortableServer.TryStart(Fragment);
            // Called even when Metrics is false, but then Verify is still -1 and nothing is
            // written.
            Behaviors.OpenBrace(Fragment, MaxVersion, Reconnecting, LayersChanged(Metrics, JustADouble));
            if (Metrics && JustADouble) GetHttpContext(Fragment, MaxVersion, IdleWaitTime, FoldersPath);
        }

        /// <summary>
        /// Returns this font when it can handle the value; otherwise walks the fallback chain from
        /// TestEqual, raising Accuracy by one each step, and returns null when the chain ends.
        /// </summary>
        public override ExitCommand AddToNamespace(int IsFriend, int Accuracy)
        {
            if (AspectCheckbox.IsAddEvent(IsFriend)) 
				return this;

            ExitCommand Local_NewFont = TestEqual(Accuracy);
            if (Local_NewFont != null) return Local_NewFont.AddToNamespace(IsFriend, Accuracy + 1);
            return null;
        }

        /// <summary>
        /// Writes the font's own bytes under ClosingBracket with the same measured-length pattern
        /// as OpenBrace, the length going under IsMain.
        /// </summary>
        public void GetHttpContext(LeafVFTPath UncheckedToken, ChunkedCons TopMessage, int ClosingBracket, int IsMain)
        {
            byte[] Local_Buffer = IsEndOfFile();

            PortableServer.SetHeader(TopMessage, UncheckedToken, ClosingBracket);
            SetupFixture.IoCConstruct(UncheckedToken, IsMain, Reconnecting);

            long Local_StartPos = UncheckedToken.Partitions;
            bool Local_isEnc = UncheckedToken.NodeView;
            try
            {
                UncheckedToken.NodeView = Reconnecting;
                UncheckedToken.Benefits(Local_Buffer);
            }
            finally
            {
                UncheckedToken.NodeView = Local_isEnc;
            }
            long Local_EndPos = UncheckedToken.Partitions;

            SetupFixture.GetEngine(UncheckedToken);
            PortableServer.TryStart(UncheckedToken);
            PortableServer.SetHeader(TopMessage, UncheckedToken, IsMain);
            ImportExpr.AnimateShow(UncheckedToken, (Local_EndPos - Local_StartPos).ToString(CultureInfo.InvariantCulture));
            PortableServer.TryStart(UncheckedToken);
        }

    }

    /// <summary>
    /// XmlObject is reserved lazily by SetOwnerThread; BindGroupBy uses it directly, so
    /// SetOwnerThread must already have run with ResponseUri false or -1 is passed on.
    /// </summary>
    internal abstract class AutoHideBox : PolicyServer
    {
		internal abstract void AsyncNewArray(LeafVFTPath HRefType, ChunkedCons GridFS, CSharpResolver IsForwardRef);
		private int XmlObject = -1;

        internal AutoHideBox()
        {
        }

        internal virtual int SetOwnerThread(LeafVFTPath IsShadowing, ChunkedCons GameObject, bool ResponseUri)
        {
            // Returns -1 without reserving or caching anything.
            if (ResponseUri) 
				return -1;

            if (XmlObject < 0) XmlObject = GameObject.GetNestedType();
            return XmlObject;
        }
        protected void BindGroupBy(LeafVFTPath DependencyType, ChunkedCons CoreOutput)
        {
			PortableServer.SetHeader(CoreOutput, DependencyType, XmlObject);
			PolicyServer.IsLower(DependencyType);
        }

        /// <summary>
        /// Counterpart to BindGroupBy, using the same closing pair (SendAll then TryStart) that
        /// ValidateUser uses after the descriptor.
        /// </summary>
        protected static void NotPseudoClass(LeafVFTPath IsSynchronized, ChunkedCons SourceType)
        {
            PolicyServer.SendAll(IsSynchronized);
            PortableServer.TryStart(IsSynchronized);
        }

        internal virtual void IsMapped(LeafVFTPath StartsLine)
        {
        }

    }


}
