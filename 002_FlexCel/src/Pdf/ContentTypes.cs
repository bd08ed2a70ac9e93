/*
 * Abstract base for the fonts used to write PDF text, with FromInt32 as the factory that picks the
 * concrete subclass. FromInt32 returns JsonBuffer when a standard font may stand in for the
 * requested one. Otherwise it gets metrics and a faux style from FindBy, checks the embedding
 * license and returns CastExpression or CompileSass, starting over with a replacement font when
 * the license check asks for one. LastError writes a font selection when it changes and, through
 * GetWindowTitle, records the bold and italic changes that InitMembers applies when it positions
 * the next text. GetILLabel supplies fallback fonts from ProtectionNone.
 */
using System;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class ContentTypes
    {
        /// <summary>
        /// Number appended to the font prefix token to form this font's name in AddAfterStop and
        /// LastError.
        /// </summary>
        protected int ThreadName;
        protected string SegmentSize;
        protected TUIFontStyle Prepares1;
        protected bool SourceType;
        /// <summary>
        /// Cached object id; zero or less means none has been taken yet, so AddAfterStop calls
        /// TestMin only once.
        /// </summary>
        protected int PopReceipt;
        protected TPdfType LpCommand;

        /// <summary>
        /// Level-zero fallback font, created by GetILLabel on first need and reused after that.
        /// </summary>
        [FlexCel.Core.LocalVariable()]
        protected ContentTypes ScoreProperty;
        protected RuntimeOS ProtectionNone;
        /// <summary>
        /// Becomes true the first time LastError runs and is never reset afterwards.
        /// </summary>
        internal bool PeekToken;

        /// <summary>
        /// Slant put into the text matrix for emulated italics; it must stay equal to the literal
        /// 0.3 that InitMembers uses to correct vertical moves.
        /// </summary>
        private const double NewLine = 0.3;
        
        #region TFont
        internal abstract TabTextElement SetVisualLines(LineEndingMode ImageFormats, int Latitude, int Artists, bool TestStreamName);
        public abstract ContentTypes WasObserved(int IsOther, int FileChunks);

        public abstract double RouteExecuting(LineEndingMode AllTasks, bool TitlebarHeight, int FriendlyDate, int NumberReturned);

        public abstract double AddRectangle();

        public abstract double PeekTriggers();

        public abstract double WriteChars();

        public abstract double HandleCancel();

        public abstract double TestReIndex();

        public abstract double AddRef();

        public abstract double GetEmbedLevel();

        public abstract void PassThruList(ComponentDTO SiteBase, CatchClause RegexType);

        public string Duration
        {
            get {return SegmentSize;}
        }

        protected abstract TUIFontStyle NextChar
        {
            get;
        }
        #endregion

        /// <summary>
        /// Spaces are removed from the name before it is compared, ignoring case under the current
        /// culture, with each listed standard name.
        /// </summary>
        private static bool ThrowFormat(string RelevantFormat)
        {
            RelevantFormat = RelevantFormat.Replace(" ", string.Empty);
            
            return 
                string.Equals(RelevantFormat, TGsubTable.IsVisible(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(RelevantFormat, TGsubTable.IsVisible(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(RelevantFormat, TGsubTable.IsVisible(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(RelevantFormat, TGsubTable.IsVisible(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(RelevantFormat, TGsubTable.IsVisible(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) ||  //Courier New
                string.Equals(RelevantFormat, TGsubTable.IsVisible(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(RelevantFormat, TGsubTable.IsVisible(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(RelevantFormat, TGsubTable.IsVisible(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase)    //Times New Roman
            ;
        }

        /// <summary>
        /// Levels above zero get a new font from ProtectionNone on every call. Level zero or below
        /// is created once, cached in ScoreProperty and handed to ProtectionNone.InjectYield on
        /// each call. The result is null when ProtectionNone is null and nothing is cached.
        /// </summary>
        protected ContentTypes GetILLabel(int IsEndOfStream)
        {
            if (IsEndOfStream > 0)
            {
                return ProtectionNone != null ? ProtectionNone.ResetBarrier(IsEndOfStream, Prepares1, SourceType) : null;
            }

            if (ScoreProperty == null && ProtectionNone != null)
            {
                ScoreProperty = ProtectionNone.ResetBarrier(IsEndOfStream, Prepares1, SourceType);
            }

            if (ProtectionNone != null && ScoreProperty != null)
            {
                ProtectionNone.InjectYield(ScoreProperty);
            }

            return ScoreProperty;
        }

        protected ContentTypes(TUIFont IsEmptyElement, int RecreateState, bool GenderEnum, RuntimeOS IsShiftMasked)
        {
            SegmentSize = IsEmptyElement.Name;
            SourceType = GenderEnum;
            Prepares1 = IsEmptyElement.Style;
            ProtectionNone = IsShiftMasked;
            ThreadName = RecreateState;
            PeekToken = false;
        }

        /// <summary>
        /// Recursive retries pass every argument through unchanged except two: the font becomes
        /// IsDeleted.EventPublished() at Session's size and style, and IsDeleted becomes
        /// Constructor.SpriteImages().
        /// </summary>
        internal static ContentTypes FromInt32(
                                        TFontMapping IpAddress, 
                                        TUIFont Session,
                                        bool InternalHttpIp,
                                        int Author,
                                        TFontEmbed SearchTexts,
                                        TFontSubset Picture,
                                        bool ServicePath,
                                        bool UnderlyingType,
                                        TPdfType Variables,
                                        ThingOne PaddingFactor,
                                        PathSegment FindBy,
                                        RuntimeOS CardText,
                                        Constructor IsDeleted)
        {
            // This check runs before any metrics lookup. For the Standard type without
            // InternalHttpIp, ReplaceAllFonts always gives JsonBuffer, and ReplaceStandardFonts
            // does so only for names that ThrowFormat accepts.
            if (Variables == TPdfType.Standard && !InternalHttpIp)
            {
                if (IpAddress == TFontMapping.ReplaceAllFonts || (IpAddress == TFontMapping.ReplaceStandardFonts && ThrowFormat(Session.Name)))
                {
                    return new JsonBuffer(Session, Author, UnderlyingType, CardText);
                }
            }

            TUIFontStyle FauxStyle;
            // A FauxStyle other than Regular is reported as a faux bold or italic warning, but
            // only while FlexCelTrace.DelegateType is on.
            LazyLogger LSample = FindBy.IsApplicable(Session, PaddingFactor, Picture == TFontSubset.Subset, Variables, out FauxStyle);
            if (FauxStyle != TUIFontStyle.Regular && FlexCelTrace.DelegateType)
            {
                FlexCelTrace.AsImage(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, Session.Name, InsertBefore(FauxStyle)), Session.Name, FauxStyle));
            }

            bool RemoveBlank;
            // In this branch the license is checked against Variables and the result is a
            // CastExpression, so the embed decision below is never reached.
            if (InternalHttpIp || LSample.Wheres.WithCount())
            {
                MaxLength(LSample.Wheres, Variables, Session.Name, IsDeleted.Global, out RemoveBlank);

                // Only the Replace license action sets RemoveBlank, and it makes the whole
                // creation start over with the replacement font.
                if (RemoveBlank)
                {
                    return FromInt32(IpAddress, TUIFont.Create(IsDeleted.EventPublished(), Session.SizeInPoints, Session.Style),
                        InternalHttpIp, Author,  SearchTexts, Picture, ServicePath, UnderlyingType, Variables, PaddingFactor, FindBy, CardText, Constructor.SpriteImages());                    
                }

                return new CastExpression(Session, Author, Picture, ServicePath, UnderlyingType, LSample, FauxStyle, CardText);
            }

            // Embedding starts out true when SearchTexts demands it or when Wheres.GetGacPath
            // returns true for that setting.
            bool Embed = SearchTexts == TFontEmbed.Embed || LSample.Wheres.GetGacPath(SearchTexts);

            // A registered handler may change the decision through FontEmbedEventArgs.Embed.
            if (PaddingFactor.Example())
            {
                FontEmbedEventArgs ea = new FontEmbedEventArgs(Session, Embed);
                PaddingFactor.Mixins(ea);
                Embed = ea.Embed;
            }

            // This runs after the event, so for any type other than Standard a handler cannot
            // switch embedding off.
            if (Variables != TPdfType.Standard) Embed = true;

            RemoveBlank = false;
            // Only embedded fonts are license-checked. This call passes LSample.Escape as the
            // type, so Ignore tolerates a missing license only when that value is Standard.
            if (Embed) 
            {
                MaxLength(LSample.Wheres, LSample.Escape, Session.Name, IsDeleted.Global, out RemoveBlank);
            }
            if (RemoveBlank) return FromInt32(IpAddress, TUIFont.Create(IsDeleted.EventPublished(), Session.SizeInPoints, Session.Style),
                                        InternalHttpIp, Author,  SearchTexts, Picture, ServicePath, UnderlyingType, Variables, PaddingFactor, FindBy, CardText, Constructor.SpriteImages());

            return new CompileSass(Session, Author, Embed, Picture, ServicePath, UnderlyingType, LSample, FauxStyle, CardText);
        }

        /// <summary>
        /// Does nothing unless Sparkplugs.StubFullUrl is true. Error and any unlisted action throw
        /// ErrFontNotLicensed. Replace logs a trace entry and sets Padding, so the caller retries
        /// with another font. Ignore logs and continues for the Standard type, but throws for any
        /// other type.
        /// </summary>
        private static void MaxLength(SampleWcf2 Sparkplugs, TPdfType RemovePrefix, string FindCoffeeShop, TUnlicensedFontAction AddressType, out bool Padding)
        {
            Padding = false;
            if (!Sparkplugs.StubFullUrl) return;

            switch (AddressType)
            {
                case TUnlicensedFontAction.Error:
                default:
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, FindCoffeeShop);
                    break;
                case TUnlicensedFontAction.Replace:
                    Padding = true;
                    if (FlexCelTrace.DelegateType) FlexCelTrace.AsImage(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, FindCoffeeShop), FindCoffeeShop));
                    break;
                case TUnlicensedFontAction.Ignore:
                    if (RemovePrefix == TPdfType.Standard)
                    {
                        if (FlexCelTrace.DelegateType) FlexCelTrace.AsImage(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, FindCoffeeShop), FindCoffeeShop));
                        break;
                    }
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, FindCoffeeShop);
                    break;
            }
        }

        /// <summary>
        /// Returns the name shown in the faux-style message; Bold together with Italic gives
        /// BoldItalic, and all other flags are ignored.
        /// </summary>
        private static string InsertBefore(TUIFontStyle GridFSSettings)
        {
            if ((GridFSSettings & TUIFontStyle.Bold) == TUIFontStyle.Bold)
            {
                if ((GridFSSettings & TUIFontStyle.Italic) == TUIFontStyle.Italic) return "BoldItalic";
                else return "Bold";
            }
            
            if ((GridFSSettings & TUIFontStyle.Italic) == TUIFontStyle.Italic)
                return "Italic";

            return "Regular";
        }

        /// <summary>
        /// Writes the font name (prefix token, ThreadName, a space) and then the object id. The id
        /// is fetched only on the first call, so every later call writes the same id.
        /// </summary>
        public virtual void AddAfterStop(ComponentDTO IsIterator, CatchClause BaseString)
        {
            SeatsReserved.ModifyBy(IsIterator, TGsubTable.IsVisible(TPdfToken.FontPrefix) + ThreadName.ToString(CultureInfo.InvariantCulture) + " ");

            if (PopReceipt <= 0)
            {
                PopReceipt = BaseString.TestMin(); 
            }

            GeneralDTO.GetJobNames(IsIterator, PopReceipt);
        }

        /// <summary>
        /// Selects this font at size CompleteCalled. If the new RegExNode equals Sharing, nothing
        /// is written. Otherwise the selection is written, bold and italic changes are recorded
        /// when IsDistinct is set, and Sharing is replaced. HandlesClause stays -1 unless
        /// GetWindowTitle changes bold emulation.
        /// </summary>
        public void LastError(ComponentDTO UrlOverride, double CompleteCalled, ref RegExNode Sharing, bool IsDistinct, out double HandlesClause)
        {
            // Set before the early return, so the font counts as used even when no command is
            // written.
            PeekToken = true;
            HandlesClause = -1;

            string n = TGsubTable.IsVisible(TPdfToken.FontPrefix) + ThreadName.ToString(CultureInfo.InvariantCulture) + " " + JsonSchemaNode.ValidateError(CompleteCalled) + " " + TGsubTable.IsVisible(TPdfToken.CommandFont);
            var New = new RegExNode(n, NextChar, CompleteCalled);

            if (Sharing == New) return;

            SeatsReserved.DeleteFold2(UrlOverride, New.GenericTask);

            if (IsDistinct) GetWindowTitle(UrlOverride, Sharing, New, ref HandlesClause);
            Sharing = New;
        }

        /// <summary>
        /// Starting emulated bold, or a change of FINALLY while bold, writes text rendering mode 2
        /// and sets IsImplicit to FINALLY / 35, so 14 gives 0.4. Ending bold writes mode 0 and sets
        /// IsImplicit to 0. When bold does not change, IsImplicit is left alone.
        /// </summary>
        private void GetWindowTitle(ComponentDTO ValuePlusOne, RegExNode BaseUri, RegExNode RecordCount, ref double IsImplicit)
        {
            bool NewBold = (RecordCount.XmlData2 & TUIFontStyle.Bold) == TUIFontStyle.Bold;
            bool OldBold = (BaseUri.XmlData2 & TUIFontStyle.Bold) == TUIFontStyle.Bold;
            if (NewBold)
            {
                if (!OldBold || BaseUri.FINALLY != RecordCount.FINALLY)
                {
                    SeatsReserved.ModifyBy(ValuePlusOne, "2 ");
                    SeatsReserved.ModifyBy(ValuePlusOne, TGsubTable.IsVisible(TPdfToken.CommandTextRendering));
                    SeatsReserved.ModifyBy(ValuePlusOne, " ");
                    IsImplicit = RecordCount.FINALLY / 35.0;
                }
            }
            else if (OldBold)
            {
                SeatsReserved.ModifyBy(ValuePlusOne, "0 ");
                SeatsReserved.ModifyBy(ValuePlusOne, TGsubTable.IsVisible(TPdfToken.CommandTextRendering));
                SeatsReserved.ModifyBy(ValuePlusOne, " ");
                IsImplicit = 0;
            }

            // SELECT holds whether the new state is italic; InitMembers reads it to correct moves
            // while the slant is active.
            SELECT = (RecordCount.XmlData2 & TUIFontStyle.Italic) == TUIFontStyle.Italic;
            // A new text matrix is needed only when the 0x02 bit changes. Invoking means italic
            // starts, Operations means it ends, and TransactionId means a plain relative move.
            if ((((int)RecordCount.XmlData2) & 0x02) != (((int)BaseUri.XmlData2) & 0x02))//Italic
            {
                if (SELECT)
                {
                    SetField = Installation.Invoking;
                }
                else
                {
                    SetField = Installation.Operations;
                }
            }
            else
            {
                SetField = Installation.TransactionId;
            }
        }

        /// <summary>
        /// Starts as CommitImmediately and is never set back to it, so RunStep1 reports whether
        /// GetWindowTitle has run.
        /// </summary>
        private Installation SetField = Installation.CommitImmediately;
        private bool SELECT = false;

        /// <summary>
        /// After an italic change, writes a full text matrix at ExitKindToken, NameSuffix.
        /// Otherwise writes a move by the difference from Friend, Counter6. While italic, the x
        /// part is reduced by 0.3 times the y part, because the slanted matrix turns each vertical
        /// unit into 0.3 horizontal units. For example, a move from (90, 60) to (100, 50) gives dy
        /// -10 and dx 10 + 3 = 13.
        /// </summary>
        public void InitMembers(ComponentDTO Combiner, double ExitKindToken, double NameSuffix, double Friend, double Counter6)
        {
            switch (SetField)
            {
                case Installation.Invoking:
                case Installation.Operations:
                    double[] SaveInstall;
                    SaveInstall = ReadNativeType(ExitKindToken, NameSuffix, SetField == Installation.Invoking);
                    SeatsReserved.ModifyBy(Combiner, JsonSchemaNode.InstallService(SaveInstall, false));

                    SeatsReserved.DeleteFold2(Combiner, " " + TGsubTable.IsVisible(TPdfToken.CommandTextMatrix));

                    // The matrix is written once; later calls use relative moves until the next
                    // style change.
                    SetField = Installation.TransactionId;
                    break;
                default:
                    double ItalicShear = SELECT ? -0.3 * (NameSuffix - Counter6) : 0;
                    SeatsReserved.DeleteFold2(Combiner, JsonSchemaNode.ValidateError(ExitKindToken - Friend + ItalicShear) + " " + JsonSchemaNode.ValidateError(NameSuffix - Counter6) + " " + TGsubTable.IsVisible(TPdfToken.CommandTextMove));
                    break;
            }
        }

        /// <summary>
        /// Returns the matrix 1 0 s 1 x y, where s is the 0.3 slant when slanting and 0 when
        /// upright.
        /// </summary>
        private double[] ReadNativeType(double UserStateId, double HasClrType, bool SimpleValue)
        {
            double ItalicShear = SimpleValue ? NewLine : 0;
            return new double[] { 1, 0, ItalicShear, 1, UserStateId, HasClrType };
        }

        public bool CommentUri
        {
            get
            {
                return ((Prepares1 & TUIFontStyle.Italic) == TUIFontStyle.Italic);
            }
        }

        public bool WriteTimeout
        {
            get
            {
                return ((Prepares1 & TUIFontStyle.Bold) == TUIFontStyle.Bold);
            }
        }

        public bool RunStep1()
        {
            return SetField != Installation.CommitImmediately;
        }
    }
}
