/*
 * Writes the PDF content-stream commands that select this font and position its text, and keeps
 * the per-font state those commands depend on. TestFSync writes a font-selection command only when
 * the requested state differs from the caller's current one. When asked, it also calls MvxWrap,
 * which emits rendering-mode changes and records in ContentBuilder whether the next Start4 needs a
 * full text matrix or a plain relative move. Start4 consumes and resets that pending choice, so
 * TestFSync must run before the Start4 it should affect.
 */
using System.Globalization;
using System.Text;
using FlexCel.Core;
namespace FlexCel.Pdf
{
    internal partial class OptionsRoute
    {

        /// <summary>
        /// GroupDecrease starts false; TestFSync sets it once the font is actually selected.
        /// </summary>
        protected OptionsRoute(TUIFont Smiley, int Passwd, bool LineEnding, ContextStrings CounterType)
        {
            PixAutoHide = Smiley.Name;
            SourceUrl = LineEnding;
            WebSocketFunc = Smiley.Style;
            Pinned = CounterType;
            SetCount = Passwd;
            GroupDecrease = false;
        }

        


        public virtual void Test1x1x1(PortFinder ActualUri, SimpleMessage Tracking)
        {
            // The resource name is the font prefix token followed by SetCount, the same token and
            // number TestFSync uses in its selection command.
            _FILETIME.CharNoCast(ActualUri, TPdfTokens.GetString(TPdfToken.FontPrefix) + SetCount.ToString(CultureInfo.InvariantCulture) + " ");
            // The number from Tracking.GitLocalConfig() is taken only on the first call and kept
            // in LineItems, so repeated calls write the same reference instead of reserving a new
            // one.
            if (LineItems <= 0) LineItems = Tracking.GitLocalConfig();
            ZoomTool.BitXor(ActualUri, LineItems);
        }

        /// <summary>
        /// ArrayLength is the caller's current font state and is replaced by the new one.
        /// RetryCount stays -1 unless MvxWrap reports a value.
        /// </summary>
        public void TestFSync(PortFinder AnotherId, double NextStatement, ref JsonResponse ArrayLength, bool InfoLink, out double RetryCount)
        {
            GroupDecrease = true;

            RetryCount = -1;
            string fontCommand = TPdfTokens.GetString(TPdfToken.FontPrefix) + SetCount.ToString(CultureInfo.InvariantCulture) + " " + ParameterData.ToBsonDocument(NextStatement) + " " + TPdfTokens.GetString(TPdfToken.CommandFont);
            JsonResponse newFont = new JsonResponse(fontCommand, HeaderText, NextStatement);
            // When the new state compares equal to the current one, nothing is written and MvxWrap
            // is skipped, so the rendering mode and the pending matrix choice stay as they were.
            if (ArrayLength == newFont) return;

            _FILETIME.FromExpression(AnotherId, newFont.EventsCreate);
            if (InfoLink)
            {
                MvxWrap(AnotherId, ArrayLength, newFont, ref RetryCount);
            }

            ArrayLength = newFont;
        }

        /// <summary>
        /// Compares the previous (Applies) and new (Validators) state and writes PDF text rendering
        /// mode 2 (fill then stroke) when bold starts or Comparisons changes while bold, and mode 0
        /// (fill) when bold ends.
        /// </summary>
        private void MvxWrap(PortFinder EnumProperty, JsonResponse Applies, JsonResponse Validators, ref double SubProperty2)
        {
            bool validationAttribute = (Validators.Overlay & TUIFontStyle.Bold) != 0;
            bool validateNumbers = (Applies.Overlay & TUIFontStyle.Bold) != 0;

            if (validationAttribute)
            {
                if (!validateNumbers || Applies.Comparisons != Validators.Comparisons)
                {
                    _FILETIME.CharNoCast(EnumProperty, "2 ");
                    _FILETIME.CharNoCast(EnumProperty, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
                    _FILETIME.CharNoCast(EnumProperty, " ");
                    // Reported to the caller as Comparisons / 35, so 14 gives 0.4.
                    SubProperty2 = Validators.Comparisons / 35.0;
                }
            }
            else if (validateNumbers)
            {
                _FILETIME.CharNoCast(EnumProperty, "0 ");
                _FILETIME.CharNoCast(EnumProperty, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
                _FILETIME.CharNoCast(EnumProperty, " ");
                // Set to 0 after leaving bold, unlike the -1 left when nothing about bold changed.
                SubProperty2 = 0;
            }

            ClearJobs = (Validators.Overlay & TUIFontStyle.Italic) != 0;
            // Only when the bit with value 2 differs between old and new style does the next
            // Start4 write a full matrix: slanted (ShiftMask) if the new font is italic, upright
            // (CbLines) otherwise.
            if (((int)Validators.Overlay & 2) != ((int)Applies.Overlay & 2))
            {
                if (ClearJobs) ContentBuilder = ListExtensions.ShiftMask;
                else ContentBuilder = ListExtensions.CbLines;
            }
            else ContentBuilder = ListExtensions.IsOutOfBrowser;
        }

        public void Start4(PortFinder LookupIndex, double TargetKeyword, double IsUserDefined, double Numerator, double TargetForm)
        {
            switch (ContentBuilder)
            {
                // ShiftMask falls through to CbLines; both write an absolute matrix and differ
                // only in the slant passed to CheckExponent.
                case ListExtensions.ShiftMask:

                case ListExtensions.CbLines:
                    _FILETIME.CharNoCast(LookupIndex, ParameterData.DefaultSort(CheckExponent(TargetKeyword, IsUserDefined, ContentBuilder == ListExtensions.ShiftMask), false));
                    _FILETIME.FromExpression(LookupIndex, " " + TPdfTokens.GetString(TPdfToken.CommandTextMatrix));
                    // The pending choice is consumed here, so later positions use relative moves.
                    ContentBuilder = ListExtensions.IsOutOfBrowser;
                    break;

                default:
                    // Under a matrix whose c entry is 0.3, a relative move of dy also shifts x by
                    // 0.3*dy, so that amount is subtracted; dy = 10 gives pairedCb = -3.
                    double pairedCb = ClearJobs ? -EndElement * (IsUserDefined - TargetForm) : 0;

                    _FILETIME.FromExpression(LookupIndex, ParameterData.ToBsonDocument(TargetKeyword - Numerator + pairedCb) + " " + ParameterData.ToBsonDocument(IsUserDefined - TargetForm) + " " + TPdfTokens.GetString(TPdfToken.CommandTextMove));
                    break;
            }
        }

        /// <summary>
        /// Returns the six PDF text matrix entries [a b c d e f]: unit scale, c = 0.3 when
        /// IsDynamic, and the translation (CurrentPath, NaughtyStuff).
        /// </summary>
        private static double[] CheckExponent(double CurrentPath, double NaughtyStuff, bool IsDynamic)
        {
            double firstClose = IsDynamic ? EndElement : 0;
            double[] matrix = { 1, 0, firstClose, 1, CurrentPath, NaughtyStuff };
            return matrix;
        }

        
        #region Properties
        const double EndElement = 0.3;

        /// <summary>
        /// Both read the style the font was created with, not the last style given to TestFSync.
        /// </summary>
        public bool GetName { get { return ((WebSocketFunc & TUIFontStyle.Italic) != 0); } }
        public bool HasPInvokeInfo { get { return ((WebSocketFunc & TUIFontStyle.Bold) != 0); } }
        /// <summary>
        /// True while MvxWrap has queued a full matrix that Start4 has not yet written.
        /// </summary>
        public bool FindForwarder() { return ContentBuilder != ListExtensions.IsOutOfBrowser; }

        private ListExtensions ContentBuilder;
        private bool ClearJobs;

        #endregion
                
        protected int SetCount;
        protected string PixAutoHide;
        protected TUIFontStyle WebSocketFunc;
        protected bool SourceUrl;
        protected int LineItems;
        protected TPdfType BorderColour;
        [WeakRef]
        [Borrower]
        protected OptionsRoute ImageProperty;
        [Borrower]
        protected ContextStrings Pinned;
        internal bool GroupDecrease;
        public string Languages {get{return PixAutoHide;}}

    }
}
