/*
 * Maps a requested font name onto a symbol, serif, fixed or default family token and keeps the
 * family in InputBindings. That family picks the tables the measuring methods and metric getters
 * read. TestTwoMinKeys turns a text range into one segment, or, when CursorId is set, into
 * segments split at each character pair that LuisActions lists. StopEditing measures a range
 * through ValueSet.TestCNoId. WriteFile walks to other fonts when this one does not accept a
 * value. LogRoute writes the font object, with a BaseFont name built from the family token and the
 * style flags.
 */
using System;
using System.Drawing;

using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Represents a standard font to draw text on a pdf file.
    /// </summary>
    internal class IsPartial: AffectedEntity
    {
        /// <summary>
        /// These five tables have four entries each and are indexed by (int)InputBindings, so the
        /// LeafOEM2 values the constructor picks must cast to 0–3, and each table's entries follow
        /// that order.
        /// </summary>
        private static readonly int[] ExtraData = new int[] { (int)683, 718, 693, 629 };
        private static readonly int[] Property2 = new int[] { (int)217, 207, 216, 157 };

        private static readonly int[] SourceType = new int[] { (int)(-100), -100, -100, -100 };
        private static readonly int[] ItemIndex = new int[] { (int)50, 50, 50, 50 };

        private static readonly int[] RouteData = new int[] { (int)150, 150, 150, 150 };

        /// <summary>
        /// Family chosen by the constructor; it indexes every static table and is passed to
        /// EFunction when the per-font tables are built.
        /// </summary>
        private readonly LeafOEM2 InputBindings;
        /// <summary>
        /// Table from EFunction.TestCanLimit for this family and style, passed to ValueSet in both
        /// measuring paths.
        /// </summary>
        private readonly int[] AssemblyLinked;
        /// <summary>
        /// Pair-code table read by the split path of TestTwoMinKeys; it stays null when
        /// CommentParser is false at construction.
        /// </summary>
        [Borrower]
        private readonly ActionLog LuisActions;

        #region Constructors

        /// <summary>
        /// Creates a new standard font.
        /// </summary>
        public IsPartial(TUIFont PdfFont, int IsFileReadOnly, bool IsFirstPage, PoolFiber InKeyword)
            : base(PdfFont, IsFileReadOnly, IsFirstPage, InKeyword)
        {
            // For example, "Times New Roman" becomes ";TIMESNEWROMAN;"; the semicolons mean a name
            // matches only where the token string has it between semicolons, not inside a longer
            // name.
            string SearchKey = ";" + PdfFont.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";
            // The checks run symbol, serif, fixed, in that order, so a name in two lists takes the
            // first; a name in none goes to the last branch.
            if (CommandBinder.GetAccessToken(TPdfToken.StSymbolFonts).IndexOf(SearchKey, StringComparison.Ordinal) >= 0)
            {
                AutoMappers = CommandBinder.GetAccessToken(TPdfToken.PsSymbol); //this is usually overridden by the underlying font name of the font, but we better leave it just in case.
                InputBindings = LeafOEM2.BadRequest;
            }
            else if (CommandBinder.GetAccessToken(TPdfToken.StSerifFonts).IndexOf(SearchKey, StringComparison.Ordinal) >= 0)
            {
                AutoMappers = CommandBinder.GetAccessToken(TPdfToken.PsTimes);
                InputBindings = LeafOEM2.EventStore;
            }
            else if (CommandBinder.GetAccessToken(TPdfToken.StFixedFonts).IndexOf(SearchKey, StringComparison.Ordinal) >= 0)
            {
                AutoMappers = CommandBinder.GetAccessToken(TPdfToken.PsCourier);
                InputBindings = LeafOEM2.EmittedEvents;
            }
            else
            {
                AutoMappers = CommandBinder.GetAccessToken(TPdfToken.PsHelvetica);
                InputBindings = LeafOEM2.LinqKeywords;
            }

            // The base constructor has already run, so NoSubject and CommentParser hold whatever
            // it set; both tables are built after InputBindings is fixed.
            AssemblyLinked = EFunction.TestCanLimit(InputBindings, NoSubject);
            if (CommentParser) {LuisActions = EFunction.RemoveStart(InputBindings, NoSubject);}
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns FontStyle.Regular.
        /// </summary>
        protected override TUIFontStyle NewRangeStart
        {
            get
            {
                return TUIFontStyle.Regular;
            }
        }

        #endregion

        #region Other Methods

        internal override CSharp542 TestTwoMinKeys(TokenRegistry RenewalDate, int BTreeLocations, int Members, bool CursorId)
        {
            // In split mode, ThinChar sums ValueSet.AddBefore for each character of the current
            // segment. When the pair code of characters i-1 and i is in LuisActions, the segment
            // Begin..i-1 is emitted with that sum and the table value, and a new segment starts at
            // i. For example, "AVA" with only (A,V) listed gives "A" with its sum and the pair
            // value, then "VA".
            if (CursorId)
            {
                CSharp542 CorrectedPath = new CSharp542();
                int Begin = 0;
                double ThinChar = 0;
                for (int i = 1; i < Members; i++)
                {
                    ThinChar += ValueSet.AddBefore(RenewalDate.Hypothesis[BTreeLocations + i - 1], AssemblyLinked);

                    uint Code = ValueSet.SetModuleProps(RenewalDate.Hypothesis[BTreeLocations + i - 1], RenewalDate.Hypothesis[BTreeLocations + i]);

                    int newLineWidth;
                    if (LuisActions.TryGetValue(Code, out newLineWidth))
                    {
                        CorrectedPath.CustomPath.Add(new LogDelegate(
                            PropertyKey.VerifyNotRegex(EventSourced.CreateArgNames(RenewalDate.Hypothesis, BTreeLocations + Begin, i - Begin)),
                            0, 0, ThinChar, newLineWidth, 0, 0));
                        Begin = i;
                        ThinChar = 0;
                    }
                }

                // The last character has no right neighbour, so its amount is added here, and the
                // final segment carries 0 where the pair value went.
                ThinChar += ValueSet.AddBefore(RenewalDate.Hypothesis[BTreeLocations + Members - 1], AssemblyLinked);


                CorrectedPath.CustomPath.Add(new LogDelegate(
                    PropertyKey.VerifyNotRegex(EventSourced.CreateArgNames(RenewalDate.Hypothesis, BTreeLocations + Begin, Members - Begin)),
                    0, 0, ThinChar, 0, 0, 0));
                return CorrectedPath;
            }
            else
            {
                // Without splitting, the whole range becomes one segment, whose amount comes from
                // StopEditing.
                return new CSharp542(PropertyKey.VerifyNotRegex(EventSourced.CreateArgNames(RenewalDate.Hypothesis, BTreeLocations, Members)),
                    StopEditing(RenewalDate, CursorId, BTreeLocations, Members));
            }
        }

        private string SimplePInvoke()
        {
            // The leading "/" makes this a PDF name; the compare starts at index 1, so only
            // AutoMappers itself is tested against the Times token.
            string Name = "/" + AutoMappers;
            if (string.Compare(Name, 1, CommandBinder.GetAccessToken(TPdfToken.PsTimes), 0, Name.Length, StringComparison.Ordinal) == 0)
            {
                if ((NoSubject & TUIFontStyle.Italic) != 0)
                {
                    if ((NoSubject & TUIFontStyle.Bold) != 0)
                    {
                        Name = Name + CommandBinder.GetAccessToken(TPdfToken.PsBoldItalic);
                    }
                    else
                    {
                        Name = Name + CommandBinder.GetAccessToken(TPdfToken.PsItalic);
                    }
                }
                else
                {
                    if ((NoSubject & TUIFontStyle.Bold) != 0)
                    {
                        Name = Name + CommandBinder.GetAccessToken(TPdfToken.PsBold);
                    }
                    else
                    {
                        Name = Name + CommandBinder.GetAccessToken(TPdfToken.PsRoman);
                    }
                }
            }
            else
            {
                // Every non-Times family, the symbol one included, takes the Bold, Oblique or
                // BoldOblique suffix, and regular style adds nothing; Times always takes one of
                // four suffixes, Roman for regular.
                if ((NoSubject & TUIFontStyle.Italic) != 0)
                {
                    if ((NoSubject & TUIFontStyle.Bold) != 0)
                    {
                        Name = Name + CommandBinder.GetAccessToken(TPdfToken.PsBoldOblique);
                    }
                    else
                    {
                        Name = Name + CommandBinder.GetAccessToken(TPdfToken.PsOblique);
                    }
                }
                else
                {
                    if ((NoSubject & TUIFontStyle.Bold) != 0)
                    {
                        Name = Name + CommandBinder.GetAccessToken(TPdfToken.PsBold);
                    }
                }
            }

            return Name;
        }

        private static string GetSpan()
        {
            return CommandBinder.GetAccessToken(TPdfToken.WinAnsiEncodingName);
        }

        #endregion

        public override AffectedEntity WriteFile(int Posted, int HasChanged)
        {
            // Returns this font when EventSourced.ClampToByte accepts Posted. Otherwise it asks
            // Start2 for the font at level HasChanged and repeats the test there at the next
            // level, stopping at the first font that accepts or at null.
            if (EventSourced.ClampToByte(Posted)) { return this; }

            AffectedEntity AssignedVariable = Start2(HasChanged);
            if (AssignedVariable == null) { return null; }
            return AssignedVariable.WriteFile(Posted, HasChanged + 1);
        }

        public override double StopEditing(TokenRegistry HandlerEnd, bool HttpConflict, int LocationEvent, int IsAccepted)
        {
            byte[] Values = EventSourced.CreateArgNames(HandlerEnd.Hypothesis, LocationEvent, IsAccepted);
            // Bytes are widened to ints one to one; AdvRef stays all false, and LuisActions is
            // passed as is, null when CommentParser was false.
            int[] LoadAssembly = new int[Values.Length];
            bool[] AdvRef = new bool[Values.Length];

            for (int i = 0; i < Values.Length; i++)
            {
                LoadAssembly[i] = Values[i];
            }

            return ValueSet.TestCNoId(LoadAssembly, HttpConflict, AssemblyLinked, LuisActions, 1000, AdvRef);
        }





        public override double CommitMany()
        {
            // Each of these five getters returns this family's constant from its table, with no
            // other input.
            return RouteData[(int)InputBindings];
        }

        public override double RedirectAction()
        {
            return ExtraData[(int)InputBindings];
        }

        public override double TestAsBsonNull()
        {
            return Property2[(int)InputBindings];
        }

        public override double NameToCode()
        {
            return SourceType[(int)InputBindings];
        }

        public override double AddWidget()
        {
            return ItemIndex[(int)InputBindings];
        }



        public override double Orientation()
        {
            // Orientation and CreateQuery give 0 for every family.
            return 0;
        }

        public override double CreateQuery()
        {
            return 0;
        }

        public override void LogRoute(AbstractParser ShowVersion, LayerActions SessionMode)
        {
            // EndBreakLease with CloseText and SpeedTest enclose the object, and GetPort and
            // AddParameter enclose its Type, Subtype, BaseFont and Encoding entries; these pairs
            // must stay matched.
            Refund.EndBreakLease(SessionMode, ShowVersion, CloseText);

            NamingStyle.GetPort(ShowVersion);
            NamingStyle.GetBlobStorage(ShowVersion, TPdfToken.TypeName, TPdfToken.FontName);
            NamingStyle.GetBlobStorage(ShowVersion, TPdfToken.SubtypeName, TPdfToken.Type1Name);
            // SimplePInvoke runs at write time, so any later change to AutoMappers shows in
            // BaseFont; Encoding is always the WinAnsi token.
            NamingStyle.WriteName(ShowVersion, TPdfToken.BaseFontName, SimplePInvoke());
            NamingStyle.WriteName(ShowVersion, TPdfToken.EncodingName, GetSpan());
            NamingStyle.AddParameter(ShowVersion);
            Refund.SpeedTest(ShowVersion);
        }
    }
}
