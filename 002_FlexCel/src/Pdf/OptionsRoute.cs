/*
 * Decides which kind of font object stands for a requested font in the PDF and provides the
 * fallback lookup its subclasses share. DoInsert may first swap the font for Consumer, then loads
 * the font data, reports faux bold or italic, and applies the embedding rules and license check.
 * It returns DiagObject when Yesterday is set or the font has a symbol cmap, and GsaslSession
 * otherwise. When the license action is Replace, it calls itself again with the replacement font
 * name.
 */
using System;

using System.Text;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    /// <summary>
    /// Base for the fonts written to a pdf file.
    /// Creates the font class that matches the mapping and embedding options.
    /// </summary>
    internal  abstract partial class OptionsRoute
    {
        protected abstract TUIFontStyle HeaderText { get; }

        internal abstract TPlacedGlyphsList LoadWordList(LaunchpadBase GenderEncoder, int PublicKey, int TextAlignment, bool SubNarf);
        public abstract OptionsRoute BeforeAfter(int GitVersion, int ProviderHelper);
        public abstract double TestDecimal(LaunchpadBase ILOffset, bool Md5HashRef, int IndexLocals, int Int64Property);
        public abstract double PersistChanges();
        public abstract double UpdateSize();
        public abstract double GetIndentLevel();
        public abstract double ChangeUserId();
        public abstract double TestCompareTo();
        public abstract double GetReason();
        public abstract double Exactly();
        public abstract void SaveToDisk(PortFinder OpenConnection, SimpleMessage CharacterSet);

        /// <summary>
        /// Spaces are removed before a case-insensitive compare, so "Courier New" and "couriernew"
        /// are treated alike.
        /// </summary>
        private static bool MediaBubbling4(string BlobStorage)
        {
            BlobStorage = BlobStorage.Replace(" ", string.Empty);

            return string.Equals(BlobStorage, TPdfTokens.GetString(TPdfToken.StHelvetica), StringComparison.OrdinalIgnoreCase)
                || string.Equals(BlobStorage, TPdfTokens.GetString(TPdfToken.StTimes), StringComparison.OrdinalIgnoreCase)
                || string.Equals(BlobStorage, TPdfTokens.GetString(TPdfToken.StArial), StringComparison.OrdinalIgnoreCase)
                || string.Equals(BlobStorage, TPdfTokens.GetString(TPdfToken.StCourier), StringComparison.OrdinalIgnoreCase)
                || string.Equals(BlobStorage, TPdfTokens.GetString(TPdfToken.StCourierNew), StringComparison.OrdinalIgnoreCase)
                || string.Equals(BlobStorage, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif), StringComparison.OrdinalIgnoreCase)
                || string.Equals(BlobStorage, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif), StringComparison.OrdinalIgnoreCase)
                || string.Equals(BlobStorage, TPdfTokens.GetString(TPdfToken.StTimesNewRoman), StringComparison.OrdinalIgnoreCase);
        }

        

        /// <summary>
        /// Levels above 0 ask Pinned on every call without caching. Level 0 is fetched once into
        /// ImageProperty, and Pinned.EnsureIsZero is called with it on every call. Returns null
        /// when Pinned is null and nothing is cached.
        /// </summary>
        protected OptionsRoute ParsePageRange(int AuthorCountry)
        {
            if (AuthorCountry > 0)
            {
                return Pinned != null ? Pinned.RequiresClaims(AuthorCountry, WebSocketFunc, SourceUrl) : null;
            }

            if (ImageProperty == null && Pinned != null)
            {
                ImageProperty = Pinned.RequiresClaims(AuthorCountry, WebSocketFunc, SourceUrl);
            }

            if (Pinned != null && ImageProperty != null)
            {
                Pinned.EnsureIsZero(ImageProperty);
            }

            return ImageProperty;
        }


        /// <summary>
        /// Turns the unmatched style bits into the word used in the faux-style message.
        /// </summary>
        private static string GetPushDelta(TUIFontStyle InitialCatalog)
        {
            if ((InitialCatalog & TUIFontStyle.Bold) != 0)
            {
                if ((InitialCatalog & TUIFontStyle.Italic) != 0) return "BoldItalic";
                return "Bold";
            }

            if ((InitialCatalog & TUIFontStyle.Italic) != 0)
            {
                return "Italic";
            }

            return "Regular";
        }


        internal static OptionsRoute DoInsert(TFontMapping ServiceCtor, TUIFont DefaultWidth, bool Yesterday, int SomeMethod, TFontEmbed AllowNullItems
            , TFontSubset Identifier, bool SkipPhrases, bool ValueDouble, TPdfType EndPointIndex, RareFields Columns, MockHelper Delete, ContextStrings IsStaticCache,
            MyBitVector IsReuseSlot)
        {
            // Consumer replacement applies only to Regular output with Yesterday false.
            if (EndPointIndex == TPdfType.Regular && !Yesterday)
            {
                // ReplaceStandardFonts swaps only the names listed in MediaBubbling4, while
                // ReplaceAllFonts swaps every font.
                if (ServiceCtor == TFontMapping.ReplaceAllFonts || (ServiceCtor == TFontMapping.ReplaceStandardFonts && MediaBubbling4(DefaultWidth.Name)))
                {
                    return new Consumer(DefaultWidth, SomeMethod, ValueDouble, IsStaticCache);
                }
            }

            TUIFontStyle wantsError;
            // wantsError receives the style bits the loaded data could not supply; Regular means
            // none.
            AjaxError fontData = Delete.GetOutput(DefaultWidth, Columns, Identifier == TFontSubset.Subset, EndPointIndex, out wantsError);

            if (wantsError != TUIFontStyle.Regular && FlexCelTrace.HasListeners)
            {
                FlexCelTrace.Write(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, DefaultWidth.Name, GetPushDelta(wantsError)), DefaultWidth.Name, wantsError));
            }

            bool canEmbed;
            // On this path the license check uses the requested PDF type and the result is always
            // DiagObject unless replacement is requested.
            if (Yesterday || fontData.Barrier.HasSymbolCmap())
            {
                ToJsonString(fontData.Barrier, EndPointIndex, DefaultWidth.Name, IsReuseSlot.BodyExpression, out canEmbed);
                if (canEmbed)
                {
                    // canEmbed true means the license action was Replace, so the same request is
                    // retried with the font named by IsReuseSlot.MatchIndexer(), keeping its size
                    // and style.
                    return DoInsert(ServiceCtor, TUIFont.Create(IsReuseSlot.MatchIndexer(), DefaultWidth.SizeInPoints, DefaultWidth.Style), Yesterday, SomeMethod, AllowNullItems,
                            Identifier, SkipPhrases, ValueDouble, EndPointIndex, Columns, Delete, IsStaticCache, MyBitVector.GetSnapshot());
                }

                return new DiagObject(DefaultWidth, SomeMethod, Identifier, SkipPhrases, ValueDouble, fontData, wantsError, IsStaticCache);
            }


            // Starts from the Embed option or the font data's answer for a symbol font. The
            // Columns event may then change it, and any non-Regular PDF type forces embedding.
            bool embed = AllowNullItems == TFontEmbed.Embed || fontData.Barrier.EmbedsAsSymbolFont(AllowNullItems);

            if (Columns.ColorLiterals())
            {
                FontEmbedEventArgs fa = new FontEmbedEventArgs(DefaultWidth, embed);
                Columns.TransformBlock(fa);
                embed = fa.Embed;
            }

            if (EndPointIndex != TPdfType.Regular)
            {
                embed = true;
            }

            canEmbed = false;
            if (embed)
            {
                // The license check runs only for embedded fonts and uses the PDF type stored in
                // the font data.
                ToJsonString(fontData.Barrier, fontData.CanBeReused, DefaultWidth.Name, IsReuseSlot.BodyExpression, out canEmbed);
            }

            if (canEmbed)
            {
                return DoInsert(ServiceCtor, TUIFont.Create(IsReuseSlot.MatchIndexer(), DefaultWidth.SizeInPoints, DefaultWidth.Style), Yesterday, SomeMethod,
                    AllowNullItems, Identifier, SkipPhrases, ValueDouble, EndPointIndex, Columns, Delete, IsStaticCache, MyBitVector.GetSnapshot());
            }

            return new GsaslSession(DefaultWidth, SomeMethod, embed, Identifier, SkipPhrases, ValueDouble, fontData, wantsError, IsStaticCache);
        }

        /// <summary>
        /// Addresses becomes true only when Timestamp is set and the action is Replace. Ignore only
        /// traces for Regular output and throws for other types; Error and any other value throw.
        /// </summary>
        private static void ToJsonString(TTrueTypeReader AcceptChanges, TPdfType Amounts, string DeleteRole, TUnlicensedFontAction ColorInHigh, out bool Addresses)
        {
            Addresses = false;
            // When Timestamp is false the check ends with no replacement and no message.
            if (AcceptChanges.Timestamp == false) return;

            switch (ColorInHigh)
            {
                
                case TUnlicensedFontAction.Replace:
                    Addresses = true;
                    if (FlexCelTrace.HasListeners)
                    {
                        FlexCelTrace.Write(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, DeleteRole), DeleteRole));
                    }
                    break;

                case TUnlicensedFontAction.Ignore:
                    if (Amounts == TPdfType.Regular)
                    {
                        if (FlexCelTrace.HasListeners)
                        {
                            FlexCelTrace.Write(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, DeleteRole), DeleteRole));
                        }
                        break;
                    }

                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, DeleteRole);
                    break;

                case TUnlicensedFontAction.Error:
                default:
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, DeleteRole);
                    break;
            }
        }
    }
}
