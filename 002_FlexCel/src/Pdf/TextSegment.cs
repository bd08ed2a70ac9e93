/*
 * Shared base for providers backed by one parsed font, NoMatch. It scales font metrics to 1000
 * units, builds the font name with a subset tag, and converts text into encoded runs split at
 * kerning pairs. It also writes the font descriptor, with an optional font file reference and
 * glyph-bitmap stream. Subclasses supply the encoding through SetState, which can record used
 * characters, and the bitmap through StartScript. GetTwoArgs walks the fallback chain until
 * NoMatch.PositionMenu accepts a provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Base class for true type and type 1 fonts.
    /// </summary>
    internal abstract class TextSegment : SymbolProvider
    {

        #region Variables

        /// <summary>
        /// Taken from the FormattingMode passed in, like NoNamespace and ReadOnly. Metrics, glyph
        /// lookups and kerning pairs all come from it.
        /// </summary>
        [Borrower]
        protected WebParameter NoMatch;


        [Borrower]
        protected System.Collections.Generic.HashSet<int> NoNamespace;

        [Borrower]
        protected FormattingMode Middle;

        /// <summary>
        /// Passed to HandleSort and ImportString, and used as the writer's ParentHwnd while the
        /// bitmap stream is written.
        /// </summary>
        protected bool RawChunkBulk;
        /// <summary>
        /// Style returned by ShowAsPopup and used for the subset tag. It may differ from the
        /// requested style kept by the base class.
        /// </summary>
        protected TUIFontStyle StateMachine;
        #endregion

        #region Constructors
        protected TextSegment(TUIFont ButtonText, int ReferenceCount, bool ElseBlock, bool SwitchSections, FormattingMode DataForSpan, TUIFontStyle CorThread, ScriptCsArgs AcceptTypes)
            : base(ButtonText, ReferenceCount, SwitchSections, AcceptTypes)
        {
            RawChunkBulk = ElseBlock;
            Middle = DataForSpan;
            NoMatch = DataForSpan.TickPending;
            NoNamespace = DataForSpan.Policy;
            ReadOnly = DataForSpan.Button;
            StateMachine = CorThread;
        }
        #endregion

        #region Properties
        protected override TUIFontStyle ShowAsPopup
        {
            get { return StateMachine; }
        }

        /// <summary>
        /// ThreadPoolSize picks the TrueType file key in AddTopLevel; with neither flag set,
        /// AddTopLevel throws.
        /// </summary>
        public bool ThreadPoolSize
        {
            get { return NoMatch != null && NoMatch.TaskContentML; }
        }

        public bool IsExtracted
        {
            get { return NoMatch != null && NoMatch.TextAlignment; }
        }
        #endregion

        #region Privates

        /// <summary>
        /// Returns "/" followed by a subset tag when both flags are true, then the processed font
        /// name. The &amp; evaluates both operands but yields the same result as &amp;&amp;.
        /// </summary>
        protected string BIPowerOfTen(bool ShowEndOfLine, bool WeeklyToken)
        {
            string Result = "/";
            if (WeeklyToken & ShowEndOfLine)
                Result += OnPaused();
            return Result + CanvasPad.SetFinalize(NoMatch.Address1);
        }

        /// <summary>
        /// Each style combination has its own tag, so plain, bold and italic subsets of one font
        /// get distinct names.
        /// </summary>
        private string OnPaused()
        {
            if ((StateMachine & TUIFontStyle.Italic) != 0)
            {
                if ((StateMachine & TUIFontStyle.Bold) != 0)
                    return "ABGVBI+";
                else
                    return "ABGVAI+";
            }

            else if ((StateMachine & TUIFontStyle.Bold) != 0)
                return "ABGVAB+";
            else
                return "ABGVAA+";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every metric is multiplied by 1000 and divided by SecondItem: 1854 with 2048 gives about
        /// 905.3.
        /// </summary>
        public override double TestOneTwo()
        {
            return NoMatch.ZOrder * 1000.0 / NoMatch.SecondItem;
        }

        public override double Donate()
        {
            return NoMatch.LayoutName * 1000.0 / NoMatch.SecondItem;
        }

        public override double ClearBundles()
        {
            return NoMatch.FormattedPhone * 1000.0 / NoMatch.SecondItem;
        }

        public override double BindWhere()
        {
            return NoMatch.EndCount * 1000.0 / NoMatch.SecondItem;
        }

        public override double GetUsername()
        {
            return NoMatch.TildeToken * 1000.0 / NoMatch.SecondItem;
        }

        public override double FixHoleLinkage()
        {
            return NoMatch.EscChar * 1000.0 / NoMatch.SecondItem;
        }

        public override double GetParamProps()
        {
            return NoMatch.Squirrel * 1000.0 / NoMatch.SecondItem;
        }



        /// <summary>
        /// Writes the descriptor as object Int64Property. Embedding adds a reference to the font
        /// file object from Middle.ChangeItemKey, typed TrueType or Type1. Subsetting also
        /// references object MarkMap, and only when both hold does AppendResults write that stream,
        /// with Member1 holding its length.
        /// </summary>
        protected void AddTopLevel(AsyncAction CompletionTime, int Int64Property, int MarkMap, int Member1, Return RegisterMap, bool IsVisible, bool Shared)
        {
            if (!ThreadPoolSize && !IsExtracted)
                PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, CorModule);

            FadeInFunction.Unprocessed(RegisterMap, CompletionTime, Int64Property);
            DateAuto.GetUserState(CompletionTime);

            DateAuto.WriteIntPtr(CompletionTime, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
            DateAuto.Current(CompletionTime, TPdfToken.FontNameName, BIPowerOfTen(IsVisible, Shared));

            string FontBoundingBox = TPdfTokens.GetString(TPdfToken.OpenArray) + NoMatch.Information.ShouldBe(NoMatch.SecondItem) + TPdfTokens.GetString(TPdfToken.CloseArray);

            DateAuto.Current(CompletionTime, TPdfToken.FontBBoxName, FontBoundingBox);
            // The checked casts throw OverflowException when a scaled value does not fit an int,
            // including infinity or NaN from a zero SecondItem.
            DateAuto.Detect(CompletionTime, TPdfToken.FontAscentName, checked((int)Math.Round(NoMatch.LayoutName * 1000.0 / NoMatch.SecondItem)));
            DateAuto.Detect(CompletionTime, TPdfToken.FontDescentName, checked((int)Math.Round(NoMatch.FormattedPhone * 1000.0 / NoMatch.SecondItem)));
            DateAuto.Detect(CompletionTime, TPdfToken.CapHeightName, checked((int)Math.Round(NoMatch.IsPrimary * 1000.0 / NoMatch.SecondItem)));
            DateAuto.Current(CompletionTime, TPdfToken.ItalicAngleName, HmacAlgorithms.OnScrollEvent(NoMatch.Footer));
            DateAuto.Detect(CompletionTime, TPdfToken.StemVName, 80);
            DateAuto.Detect(CompletionTime, TPdfToken.FlagsName, NoMatch.ShowExpander); //We could use 1 << 18 (NonAdobe Symbolic), but this should be unneccessary, because Unicode to cmap is implicit. See notes on 9.6.6.4

            if (IsVisible)
            {
                TPdfToken FontType = ThreadPoolSize ? TPdfToken.TrueTypeName : TPdfToken.Type1Name;
                DateAuto.Current(CompletionTime, FontType, FadeInFunction.CommitChanges(Middle.ChangeItemKey(CompletionTime, RegisterMap)));

                if (Shared)
                    DateAuto.Current(CompletionTime, TPdfToken.CIDSetName, FadeInFunction.CommitChanges(MarkMap));
            }

            DateAuto.NestedGenerics(CompletionTime);
            FadeInFunction.PutAsString(CompletionTime);

            Middle.HandleSort(CompletionTime, RegisterMap, RawChunkBulk, BIPowerOfTen(IsVisible, Shared));

            if (IsVisible & Shared)
                AppendResults(CompletionTime, RegisterMap, MarkMap, Member1);
        }

        /// <summary>
        /// Length is measured from the writer's position before and after the data, not taken from
        /// Data.Length, and is written afterwards into object SomeBoolean. ParentHwnd is switched
        /// only for the data and is restored in finally even if writing throws.
        /// </summary>
        public void AppendResults(AsyncAction Italic, Return CrossStreet, int TopExpression, int SomeBoolean)
        {
            byte[] Data = StartScript();

            long Length;
            long Start;
            FadeInFunction.Unprocessed(CrossStreet, Italic, TopExpression); //object
            ArrayComparer.ImportString(Italic, SomeBoolean, RawChunkBulk); //generation
            Start = Italic.ClientSecret;
            bool PrevDev = Italic.ParentHwnd;
            try
            {
                Italic.ParentHwnd = RawChunkBulk;
                Italic.GetMagnitude(Data);
            }
            finally
            {
                Italic.ParentHwnd = PrevDev;
            }
            Length = Italic.ClientSecret - Start;
            ArrayComparer.TestIsEmpty(Italic);
            FadeInFunction.PutAsString(Italic); //obj
            FadeInFunction.Unprocessed(CrossStreet, Italic, SomeBoolean);//object
            Detail.Test3x1(Italic, Length.ToString(CultureInfo.InvariantCulture));
            FadeInFunction.PutAsString(Italic);
        }

        /// <summary>
        /// Asks CreateEvents for the provider at level Suffix and repeats with Suffix + 1 until one
        /// accepts, or returns null when none is available. Level 0 reuses the cached fallback.
        /// </summary>
        public override SymbolProvider GetTwoArgs(int OnError, int Suffix)
        {
            if (NoMatch.PositionMenu(OnError))
                return this;

            SymbolProvider NewSymbolClass = CreateEvents(Suffix);

            if (NewSymbolClass != null)
                return NewSymbolClass.GetTwoArgs(OnError, checked(Suffix + 1));

            return null;
        }

        /// <summary>
        /// With TrueExpr and at least one character, the text is split wherever a glyph pair is
        /// found in IsRootClass. Each run carries its width and the pair value scaled to 1000
        /// units, and the last run gets no adjustment. Example: three characters with a pair at j =
        /// 1 give runs [0] and [1..2].
        /// </summary>
        protected Thoroughfare KeyIsValid(NamedModule Participant, int ConcreteType, int Services, bool TrueExpr)
        {
            if (TrueExpr && Services > 0)
            {
                NoMatch.OnDrop();

                Thoroughfare Result = new Thoroughfare();
                int LastSplit = 0;
                double Width = 0;
                int GlyphIndex = NoMatch.Test1x2x1(Participant.ElementNames[ConcreteType], false, ReadOnly, NoNamespace);
                int OldGlyphIndex = 0;
                for (int j = 1; j < Services; j++)
                {
                    OldGlyphIndex = GlyphIndex;
                    GlyphIndex = NoMatch.Test1x2x1(Participant.ElementNames[ConcreteType + j], false, ReadOnly, NoNamespace);

                    // The width of the glyph before position j is added to the current run before
                    // the pair check, so each run's width covers exactly its own characters.
                    Width += NoMatch.BoolFromYaml(OldGlyphIndex);
                    UInt32 ck = AdalTokenCache.VisitText(GlyphIndex, OldGlyphIndex);
                    int Ps;
                    if (NoMatch.IsRootClass.TryGetValue(ck, out Ps))
                    {
                        Result.REFVALUE.Add(new ItemBase(CanvasPad.SomeMethod(checked(SetState(Participant.ElementNames, ConcreteType + LastSplit, j - LastSplit))), 0, 0, Width, ((double)Ps) * 1000.0 / NoMatch.SecondItem, 0, 0));
                        LastSplit = j;
                        Width = 0;
                    }
                }

                Width += NoMatch.BoolFromYaml(GlyphIndex);
                Result.REFVALUE.Add(new ItemBase(CanvasPad.SomeMethod(checked(SetState(Participant.ElementNames, ConcreteType + LastSplit, Services - LastSplit))), 0, 0, Width, 0, 0, 0));

                return Result;
            }

            // Also taken when Services is 0: one run holds all the bytes, with the width from
            // FlipVertical.
            return new Thoroughfare(CanvasPad.SomeMethod(SetState(Participant.ElementNames, ConcreteType, Services)), FlipVertical(Participant, TrueExpr, ConcreteType, Services));
        }

        public abstract byte[] StartScript();

        /// <summary>
        /// Encodes KbAnswer characters from EmailHash; implementations may record the characters
        /// they see.
        /// </summary>
        protected abstract byte[] SetState(string FormKey, int EmailHash, int KbAnswer);
        #endregion
    }
}
