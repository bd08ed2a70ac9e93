/*
 * Mirrors drawing coordinates inside a bounding rectangle before handing each shape to the wrapped
 * Action2 drawer. Every drawing method takes two ActionJackson settings: the first non-null one
 * whose Combobox is true governs the horizontal axis, and the first whose Combobox is false
 * governs the vertical. An axis is flipped only when its governing setting is Implicit. GetMatches
 * and Test2x2x0 do the per-axis work, and the other methods apply them to rectangles, points and
 * arrays before calling the drawer.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal sealed class PatternHelper
    {
        internal readonly Action2 Eventbox;
        /// <summary>
        /// Bounds that every flip mirrors across; the Left plus Right and Top plus Bottom sums
        /// decide where a coordinate lands.
        /// </summary>
        internal TUIRectangle DefaultMember;
        internal TUIRectangle Outgoing;
        internal TUIRectangle RequestScheme;
        private readonly double OutputStates;
        
        internal PatternHelper(Action2 DialogState, TUIRectangle Deletejob, TUIRectangle Something, TUIRectangle ActiveDocument, double LockOwners)
        {
            Eventbox = DialogState;
            DefaultMember = Deletejob;
            Outgoing = Something;
            RequestScheme = ActiveDocument;
            OutputStates = LockOwners;
        }

        internal TUISize TestIncLong(StubConnection ToplevelTypes, TUIFont PictureUrl, Service1 DataSubtypeId)
        {
            return Eventbox.Support(ToplevelTypes, PictureUrl, DataSubtypeId);
        }

        /// <summary>
        /// Returns whether this setting governs the horizontal axis. When it does and is Implicit,
        /// the start is reflected so the span keeps its width: bounds 0 to 100, X 10 and width 20
        /// give 70.
        /// </summary>
        internal bool SetModuleProps(ActionJackson QuotedValue, ref double WindowTitle, double IsRoot)
        {
            if (QuotedValue != null && QuotedValue.Combobox)
            {
                if (QuotedValue.Implicit)
                    WindowTitle = DefaultMember.Left + DefaultMember.Right - WindowTitle - IsRoot;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the first setting if it governs the horizontal axis, else tries the second; if
        /// neither does, the coordinate comes back unchanged.
        /// </summary>
        internal double GetMatches(ActionJackson GitRepoRoot, ActionJackson Symbols, double MinimumLength, double Country)
        {
            if (!SetModuleProps(GitRepoRoot, ref MinimumLength, Country))
                SetModuleProps(Symbols, ref MinimumLength, Country);

            return MinimumLength;
        }

        /// <summary>
        /// Vertical counterpart of SetModuleProps, chosen by Combobox being false and reflecting
        /// across Top plus Bottom.
        /// </summary>
        internal bool GetPixelSize(ActionJackson ImageSource, ref double OutStream, double InputProperty)
        {
            if (ImageSource != null && !ImageSource.Combobox)
            {
                if (ImageSource.Implicit)
                    OutStream = DefaultMember.Top + DefaultMember.Bottom - OutStream - InputProperty;

                return true;
            }
            return false;
        }

        internal double Test2x2x0(ActionJackson RoleName, ActionJackson AllMemberMaps, double Localization, double IsAlive)
        {
            if (!GetPixelSize(RoleName, ref Localization, IsAlive))
                GetPixelSize(AllMemberMaps, ref Localization, IsAlive);

            return Localization;
        }

        internal void AssertHasFile(ActionJackson Geometries, ActionJackson Interactivity, ref TUIRectangle Version2)
        {
            // Flips the rectangle in place; its size is untouched.
            Version2.X = GetMatches(Geometries, Interactivity, Version2.Left, Version2.Width);
            Version2.Y = Test2x2x0(Geometries, Interactivity, Version2.Top, Version2.Height);
        }

        internal void GetEndOffset(ActionJackson ExitKindToken, ActionJackson LastSegment, ref TUIRectangle SubType, ref double[] WhereKeyword, ref double[] ImageAlign, GuidController RequiredText, double Footer, double AlphaOnly)
        {
            // The old Y must be read before the flip so the same shift can move the ImageAlign
            // values along with the rectangle instead of mirroring them.
            double offset = SubType.Y;

            SubType.Y = Test2x2x0(ExitKindToken, LastSegment, SubType.Y, SubType.Height);

            for (int i = 0; i < ImageAlign.Length; i++)
                ImageAlign[i] += SubType.Y - offset;

            // Each WhereKeyword entry is mirrored horizontally as a span whose width comes from
            // the matching RequiredText entry, so RequiredText needs at least as many entries; for
            // example CbProlog 2, AlphaOnly 10, SelectPerson 1 and Footer 4 give width 16.
            for (int i = 0; i < WhereKeyword.Length; i++)
            {
                WhereKeyword[i] = GetMatches(ExitKindToken, LastSegment, WhereKeyword[i], RequiredText[i].CbProlog * AlphaOnly - RequiredText[i].SelectPerson * Footer);
            }

            SubType.X = GetMatches(ExitKindToken, LastSegment, SubType.X, SubType.Width);
        }

        internal void ParseBlobEntry(ActionJackson IsFirstPage, ActionJackson Mapped, TUIBrush SelectKeyword, TUIRectangle SendQueueSize)
        {
            // Fills the rectangle with the brush at its flipped position; width and height pass
            // through as given.
            Eventbox.TestFirebird(SelectKeyword, GetMatches(IsFirstPage, Mapped, SendQueueSize.Left, SendQueueSize.Width), Test2x2x0(IsFirstPage, Mapped, SendQueueSize.Top, SendQueueSize.Height),
               SendQueueSize.Width, SendQueueSize.Height);
        }

        internal void CreateSession(ActionJackson Engine, ActionJackson BinaryData, TUIBrush ContextType, double PrimalityTest, double HasYield, double CaretBlinkTime, double AuthorCountry)
        {
            Eventbox.TestFirebird(ContextType, this.GetMatches(Engine, BinaryData, PrimalityTest, CaretBlinkTime), 
                Test2x2x0(Engine, BinaryData, HasYield, AuthorCountry), CaretBlinkTime, AuthorCountry);
        }

        internal void TestEmpty(ActionJackson IsSprite, ActionJackson Locale, TUIPen UserId, TUIBrush IsOrganizer, double SerializeJson, double Algorithm, double UnexpectedType, double HoistedThis)
        {
            Eventbox.AcceptJson(UserId, IsOrganizer, GetMatches(IsSprite, Locale, SerializeJson, UnexpectedType), Test2x2x0(IsSprite, Locale, Algorithm, HoistedThis), UnexpectedType, HoistedThis);
        }

        internal void LogOutResponse(ActionJackson IsUnicodeClass, ActionJackson EndRegex, TUIImage CommandTexts, double DataTypeId, double OtherValue, double OverloadedData, double Customers)
        {
            if (CommandTexts == null) return;

            // The whole image, from 0,0 to its own width and height, is the source, drawn into the
            // flipped destination rectangle.
            Eventbox.UseSetting(CommandTexts, new TUIRectangle(
                    GetMatches(IsUnicodeClass, EndRegex, DataTypeId, OverloadedData), Test2x2x0(IsUnicodeClass, EndRegex, OtherValue, Customers),
                    OverloadedData, Customers), new TUIRectangle(0, 0, CommandTexts.Width, CommandTexts.Height), -1L, 0, 0x10000, 0, TUIColor.Empty, null);
        }

        internal void ParseInternal(ActionJackson TheString2, ActionJackson ChildNode, TUIPen UrlPathSegment, double ShowEndOfLine, double TodayLower, double MessageId, double NameToken)
        {
            // Each endpoint is flipped with zero width, so it reflects as a single point.
            Eventbox.TestPushAll(UrlPathSegment, GetMatches(TheString2, ChildNode, ShowEndOfLine, 0),
                Test2x2x0(TheString2, ChildNode, TodayLower, 0),
                GetMatches(TheString2, ChildNode, MessageId, 0),
                Test2x2x0(TheString2, ChildNode, NameToken, 0));
        }

        internal void EnsureIndexes(ActionJackson Member6, ActionJackson DocumentSize, TUIPen AutoCrop, TPointF[] NextCommandId)
        {
            // The caller's array is passed straight through when neither setting is Implicit;
            // otherwise the flipped points go into a new array so the input is not changed.
            TPointF[] points = NextCommandId;
            if ((Member6 != null && Member6.Implicit) || (DocumentSize != null && DocumentSize.Implicit))
            {
                points = new TPointF[NextCommandId.Length];
                for (int i = 0; i < NextCommandId.Length; i++)
                {
                    points[i] = new TPointF(GetMatches(Member6, DocumentSize, NextCommandId[i].X, 0), 
                        Test2x2x0(Member6, DocumentSize, NextCommandId[i].Y, 0));
                }
            }

            Eventbox.SetIsChecked(AutoCrop, points);
        }

        internal void ObjectEquals(ActionJackson IsError, ActionJackson PropertyNotSet, TUIPen WriterList, TUIBrush Disallow, TPointF[] PROMPT, bool SelectedFolder)
        {
            // Same copy-on-flip rule as EnsureIndexes, after which the points go to the drawer
            // with the pen, the brush and the flag.
            TPointF[] points = PROMPT;
            if ((IsError != null && IsError.Implicit) || (PropertyNotSet != null && PropertyNotSet.Implicit))
            {
                points = new TPointF[PROMPT.Length];
                for (int i = 0; i < PROMPT.Length; i++)
                {
                    points[i] = new TPointF(GetMatches(IsError, PropertyNotSet, PROMPT[i].X, 0),
                        Test2x2x0(IsError, PropertyNotSet, PROMPT[i].Y, 0));
                }
            }

            Eventbox.GetOperator(WriterList, Disallow, points, SelectedFolder);
        }

        internal void GetRecipients(ActionJackson IsBuffering, ActionJackson Flushes, TUIPen ShouldReset, TUIBrush FileReader, TPointF[] TypeFormat)
        {
            // Same copy-on-flip rule, used with a pen and a brush.
            TPointF[] points = TypeFormat;
            if ((IsBuffering != null && IsBuffering.Implicit) || (Flushes != null && Flushes.Implicit))
            {
                points = new TPointF[TypeFormat.Length];
                for (int i = 0; i < TypeFormat.Length; i++)
                {
                    points[i] = new TPointF(GetMatches(IsBuffering, Flushes, TypeFormat[i].X, 0),
                        Test2x2x0(IsBuffering, Flushes, TypeFormat[i].Y, 0));
                }
            }

            Eventbox.ConvertToSByte(ShouldReset, FileReader, points);
        }

        /// <summary>
        /// Passes straight to the drawer; no coordinates are involved.
        /// </summary>
        public void CheckedHandler() { Eventbox.MultipleItems(); }

        public void GetIdString() { Eventbox.CheckNotNull(); }
    }
}
