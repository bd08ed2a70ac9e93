/*
 * Maps a UI font onto one of the standard PDF base families and measures and writes text for it.
 * The constructor reduces the font name to a spaceless, upper-case form and checks it against the
 * symbol, serif and fixed-width lists in that order; Symbol, Times, Courier or Helvetica (the
 * fallback) is chosen. The chosen family, Navigators, indexes the static metric tables. Together
 * with the style flags in TheHarness, it selects the width data (BuildClient) and, when NegPattern
 * is set, a table keyed by pairs of adjacent character codes (Openidnp). WriteDouble splits text
 * into runs at pairs found in that table, CopyUpTo measures text, and DELETE writes a Type1 font
 * dictionary.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class OrderStatus : ObservedChange
    {
        #region Variables

        /// <summary>
        /// Each metric table has four entries, one per family; the getters index them with
        /// (int)Navigators, so the SkipAttribute values used must convert to 0–3.
        /// </summary>
        private static readonly int[] UrlElement = new int[] { 683,718,693,629};
        private static readonly int[] ScopeDelimiter = new int[] { 217,207,216,157};
        private static readonly int[] Adress = new int[] { -100, -100, -100, -100};
        private static readonly int[] LoadFileSymbol = new int[] { 50, 50, 50, 50};
        private static readonly int[] LerpColors = new int[] { 150, 150, 150, 150};

		#endregion
		private SkipAttribute Navigators;
        private int[] BuildClient;
        private DynamicSchema Openidnp;
		public OrderStatus(TUIFont tf, int w, bool EmbeddedType1, OAuthWorkflow tfs) : base(tf, w, EmbeddedType1, tfs)
        {
			{
				// The semicolons are part of the search string, so only a list entry bounded by
				// semicolons can match, not a fragment of a longer name; "Arial Black" becomes
				// ";ARIALBLACK;".
				string sName = ";" + tf.Name.Replace(" ", String.Empty).ToUpperInvariant() + ";";
				// The first list that matches wins, so a name in both the symbol and the serif
				// lists maps to Symbol.
				if (BarResolver.GetMethodInfo(TPdfToken.StSymbolFonts).IndexOf(sName, StringComparison.Ordinal) >= 0)
				{
					KeyRole = BarResolver.GetMethodInfo(TPdfToken.PsSymbol);
					Navigators = SkipAttribute.IsSending;
				}
				else if (BarResolver.GetMethodInfo(TPdfToken.StSerifFonts).IndexOf(sName, StringComparison.Ordinal) >= 0)
				{
					KeyRole = BarResolver.GetMethodInfo(TPdfToken.PsTimes);
					Navigators = SkipAttribute.Lengths;
				}
				else if (BarResolver.GetMethodInfo(TPdfToken.StFixedFonts).IndexOf(sName, StringComparison.Ordinal) >= 0)
				{
					KeyRole = BarResolver.GetMethodInfo(TPdfToken.PsCourier);
					Navigators = SkipAttribute.Transport;
				}
				else
				{
					// Any name found in none of the lists falls back to Helvetica.
					KeyRole = BarResolver.GetMethodInfo(TPdfToken.PsHelvetica);
					Navigators = SkipAttribute.NdProperty;
				}
            }
            BuildClient = SybevoEncoder.AddOrOverwrite(Navigators, TheHarness);
            // The pair table is only built when NegPattern is set; WriteDouble and CopyUpTo then
            // look pairs up in it.
            if (NegPattern)
            {
                Openidnp = SybevoEncoder.ErrorMessage2(Navigators, TheHarness);
            }
        }


		/// <summary>
		/// With IsConnected and a positive count, walks the characters, summing widths into wcore.
		/// When the pair (i-1, i) is in Openidnp, it closes a run over characters corelen..i-1
		/// carrying that width and the pair value, then starts a new run at i. Example: 3
		/// characters where only pair (0,1) matches give run [0] with the pair value, then run
		/// [1,2] with value 0. Otherwise a single run with no numbers is returned.
		/// </summary>
		internal override WValue WriteDouble(MvxGeoLocation Caching, int ReadAs, int NameKey, bool IsConnected)
        {
            if (IsConnected && NameKey > 0)
            {
                WValue a = new WValue();
                int corelen = 0;
                double wcore = 0;
                for (int i = 1; i < NameKey; i++)
                {
                    wcore += PersistentList.AddUnwrapper(Caching.CommentTags[ReadAs + i - 1], BuildClient);
                    uint k = PersistentList.BuildAssembly(Caching.CommentTags[ReadAs + i - 1], Caching.CommentTags[ReadAs + i]);
                    int val;
                    if (Openidnp.TryGetValue(k, out val))
                    {
                        a.CurrentState.Add(new SendOverHttp(StreamHelpers.ReverseString(NullType.ReadRetType(Caching.CommentTags, ReadAs + corelen, i - corelen)),
                            0, 0, wcore, val, 0, 0));
                        corelen = i;
                        wcore = 0;
                    }
                }
                // The loop only adds widths up to character NameKey-2, so the last character's
                // width is added here before the final run is closed.
                wcore += PersistentList.AddUnwrapper(Caching.CommentTags[ReadAs + NameKey - 1], BuildClient);
                a.CurrentState.Add(new SendOverHttp(StreamHelpers.ReverseString(NullType.ReadRetType(Caching.CommentTags, ReadAs + corelen, NameKey - corelen)),
                    0, 0, wcore, 0, 0, 0));
                return a;
            }


            return new WValue(StreamHelpers.ReverseString(NullType.ReadRetType(Caching.CommentTags, ReadAs, NameKey)));
        }


        /// <summary>
        /// Builds "/" plus the base name with a style suffix. Compare starts at index 1 of iName to
        /// skip the slash when testing for the Times family. Times gets BoldItalic, Italic, Bold or
        /// Roman; the other families get BoldOblique, Oblique, Bold or no suffix at all for
        /// regular.
        /// </summary>
        private string GetCoClass()
        {
            string iName = "/" + KeyRole;
            if (string.Compare(iName, 1, BarResolver.GetMethodInfo(TPdfToken.PsTimes), 0, iName.Length, StringComparison.CurrentCulture) == 0)
            {
                if ((TheHarness & TUIFontStyle.Italic) != 0)
                {
                    if ((TheHarness & TUIFontStyle.Bold) != 0) iName += BarResolver.GetMethodInfo(TPdfToken.PsBoldItalic);
                    else iName += BarResolver.GetMethodInfo(TPdfToken.PsItalic);
                }
                else
                {
                    if ((TheHarness & TUIFontStyle.Bold) != 0) iName += BarResolver.GetMethodInfo(TPdfToken.PsBold);
                    else iName += BarResolver.GetMethodInfo(TPdfToken.PsRoman);
                }
            }
            else
            if ((TheHarness & TUIFontStyle.Italic) != 0)
            {
                if ((TheHarness & TUIFontStyle.Bold) != 0) iName += BarResolver.GetMethodInfo(TPdfToken.PsBoldOblique);
                else iName += BarResolver.GetMethodInfo(TPdfToken.PsOblique);
            }
            else
            {
                if ((TheHarness & TUIFontStyle.Bold) != 0) iName += BarResolver.GetMethodInfo(TPdfToken.PsBold);
            }
            return iName;
        }

        private static string BaseTypes()
        {
            return BarResolver.GetMethodInfo(TPdfToken.WinAnsiEncodingName);
        }

		public override ObservedChange GetLogoutUrl(int ChainIndex, int GlobalId)
        {
            // If AutoFromLoMdHi accepts the character, this font handles it. Otherwise the next
            // font from FixRootDest(GlobalId) is asked with GlobalId + 1, and null ends the chain
            // when none is left.
            if (NullType.AutoFromLoMdHi(ChainIndex)) return this;
			ObservedChange s = FixRootDest(GlobalId);
			if (s != null) return s.GetLogoutUrl(ChainIndex, GlobalId + 1);
			return null;
        }

        public override double CopyUpTo(MvxGeoLocation EnumProperty, bool AllFolders, int Executor, int DummyParameter)
        {
            byte[] WCodes = NullType.ReadRetType(EnumProperty.CommentTags, Executor, DummyParameter);

            // Each byte is widened to an int code; undefined stays all false, so no code is
            // flagged as missing.
            int[] codes = new int[WCodes.Length];
            bool[] undefined = new bool[WCodes.Length];
            for (int i = 0; i < WCodes.Length; i++)
            {
                codes[i] = WCodes[i];
            }
            return PersistentList.Cancel1(codes, AllFolders, BuildClient, Openidnp, 1000, undefined);
        }

        #region Properties

        public override double ToSingleLine()
        {
            return LerpColors[(int)Navigators];
        }

        public override double IfDelete()
        {
            return UrlElement[(int)Navigators];
        }

        public override double HashWith()
        {
            return ScopeDelimiter[(int)Navigators];
        }

        public override double ReadTableIndex()
        {
            return Adress[(int)Navigators];
        }

        public override double AsInt32()
        {
            return LoadFileSymbol[(int)Navigators];
        }

        /// <summary>
        /// BuildRoute and ReadScopedCode have no table and report 0 for every family.
        /// </summary>
        public override double BuildRoute()
        {
            return 0;
        }

        public override double ReadScopedCode()
        {
            return 0;
        }

        #endregion

        #region Serialization
		/// <summary>
		/// Writes one indirect object at TypeMaps: a dictionary with Type Font, Subtype Type1, the
		/// style-dependent BaseFont from GetCoClass and the encoding from BaseTypes, then closes
		/// the dictionary and the object.
		/// </summary>
		public override void DELETE(CatchClause Param2, XshdSpan ModulesFolder)
        {
            DockedPane.Calculate(ModulesFolder, Param2, TypeMaps);
            SqlCeDialect.EvenPow(Param2);
                SqlCeDialect.LoadCodeFor(Param2, TPdfToken.TypeName, TPdfToken.FontName); // Font
                SqlCeDialect.LoadCodeFor(Param2, TPdfToken.SubtypeName, TPdfToken.Type1Name);     //Type1
                SqlCeDialect.DetectFileType(Param2, TPdfToken.BaseFontName, GetCoClass());
                SqlCeDialect.DetectFileType(Param2, TPdfToken.EncodingName, BaseTypes());
            SqlCeDialect.AddUIElement(Param2);
            DockedPane.MergeImpl(Param2);
        }

        #endregion
    }
}
