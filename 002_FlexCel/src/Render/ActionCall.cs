/*
 * Wraps a drawing target held in JsonData and mirrors coordinates inside the Subject rectangle
 * before each draw call is passed on to it. Each EvalStarter governs one axis: when MoveBack is
 * true it handles X (SkipIf), otherwise Y (DrawGrid), and it only flips when StateDisplay is also
 * set. TestHelloWorld and TryLoad try the first starter and fall back to the second only if the
 * first did not claim that axis. The drawing methods run their positions through these helpers and
 * leave widths, heights, pens and brushes as given.
 */
using System.Xml.Serialization;

using FlexCel.Report;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
    internal sealed class ActionCall
    {
        internal TypedArraySeq JsonData;

        internal TUIRectangle Subject;
        internal TUIRectangle NewText;

        /// <summary>
        /// Stores the target and the two rectangles as passed; Subject is the area that all
        /// mirroring reflects within.
        /// </summary>
        internal ActionCall(TypedArraySeq EmptyTemplate, TUIRectangle IsFailed, TUIRectangle IsUserDefined)
        {
            JsonData = EmptyTemplate;
            Subject = IsFailed;
            NewText = IsUserDefined;
        }
        
        /// <summary>
        /// Measuring is not mirrored; the text and font go straight to the target.
        /// </summary>
        internal TUISize MyExCommand(string PopReceipt, TUIFont BreakToken)
        {
            return JsonData.VisitDocument(PopReceipt,BreakToken);
        }

        /// <summary>
        /// Returns true whenever the starter claims the X axis, even if it does not flip, so
        /// TestHelloWorld will not consult the second starter. The flip reflects the span [x, x+w]
        /// inside Subject: with Left 10, Right 110, x 20 and w 30 the result is 70, giving
        /// [70,100].
        /// </summary>
        internal bool SkipIf(EvalStarter WriterSettings, ref double UtcNow, double CreateDirs)
        {
            if (WriterSettings != null && WriterSettings.MoveBack)
            {
                if (WriterSettings.StateDisplay) UtcNow = Subject.Left + Subject.Right - UtcNow - CreateDirs;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null first starter, or one with MoveBack false, hands the X axis to the second; with
        /// neither claiming it, Writable comes back unchanged.
        /// </summary>
        internal double TestHelloWorld(EvalStarter DerivedPerson, EvalStarter CurrentOS, double Writable, double Dependency)
        {
            if (!SkipIf(DerivedPerson, ref Writable, Dependency)) SkipIf(CurrentOS, ref Writable, Dependency);
            return Writable;
        }

        /// <summary>
        /// Vertical counterpart of SkipIf, claiming starters with MoveBack false and reflecting
        /// within Top and Bottom.
        /// </summary>
        internal bool DrawGrid(EvalStarter AsBsonValue, ref double IsStaticCall, double RemovedText)
        {
            if (AsBsonValue != null && !AsBsonValue.MoveBack)
            {
                if (AsBsonValue.StateDisplay) IsStaticCall = Subject.Top + Subject.Bottom - IsStaticCall - RemovedText;
                return true;
            }
            return false;
        }

        internal double TryLoad(EvalStarter Orderings, EvalStarter IsRejected, double Matches, double IsDestructor)
        {
            if (!DrawGrid(Orderings,ref Matches,IsDestructor)) DrawGrid(IsRejected,ref Matches, IsDestructor);
            return Matches;
        }
        /// <summary>
        /// X is computed from Left and Y from Top, using the rectangle's own width and height as
        /// the span.
        /// </summary>
        internal void PerformDelete(EvalStarter IsGetter, EvalStarter AsRegex, ref TUIRectangle IgnoredIfNull)
        {
            IgnoredIfNull.X = TestHelloWorld(IsGetter, AsRegex, IgnoredIfNull.Left, IgnoredIfNull.Width);
            IgnoredIfNull.Y = TryLoad(IsGetter, AsRegex, IgnoredIfNull.Top, IgnoredIfNull.Height);
        }
        internal void GetCountBasic(EvalStarter MouseSelection, EvalStarter DefaultCursor, ref TUIRectangle PropInt, ref double[] Renderer, ref double[] Policies, EventNumber ExpectedUser, double MyProperty, double ViewModelType)
        {
            // The old Y is kept so that the vertical shift can be applied to the Policies offsets
            // as well.
            double oldY = PropInt.Y;

            PropInt.Y = TryLoad(MouseSelection, DefaultCursor, PropInt.Y, PropInt.Height);
            // Each entry moves by the same delta as the rectangle: if Y goes from 5 to 45, every
            // entry gains 40.
            for (int i = 0; i < Policies.Length; i++) Policies[i] = Policies[i] + PropInt.Y - oldY;

            // Each entry's span comes from the matching ExpectedUser item, so ExpectedUser must
            // have at least as many items as Renderer.
            for (int i = 0; i < Renderer.Length; i++)
                Renderer[i] = TestHelloWorld(MouseSelection, DefaultCursor, Renderer[i], ExpectedUser[i].Transform * ViewModelType - ExpectedUser[i].OriginalBounds * MyProperty);

            PropInt.X = TestHelloWorld(MouseSelection, DefaultCursor, PropInt.X, PropInt.Width);
        }

        internal void SetNewTime(EvalStarter ReadMode, EvalStarter LoadedScripts, TUIBrush JobInstance, TUIRectangle BirthMonth)
        {
            // Fills the rectangle at its mirrored corner with its original size.
            JsonData.FlushAsync(JobInstance, TestHelloWorld(ReadMode, LoadedScripts, BirthMonth.Left, BirthMonth.Width), TryLoad(ReadMode, LoadedScripts, BirthMonth.Top, BirthMonth.Height), BirthMonth.Width, BirthMonth.Height);
        }
        internal void AppendLabel(EvalStarter CorStepper, EvalStarter Session, TUIBrush DateTimeValue, double UpdateDelay, double IsProcessing, double RewriteHtml, double Typename)
        {
            JsonData.FlushAsync(DateTimeValue, TestHelloWorld(CorStepper, Session, UpdateDelay, RewriteHtml), TryLoad(CorStepper, Session, IsProcessing, Typename), RewriteHtml, Typename);
        }

        internal void ShowBalloon(EvalStarter SuperProp, EvalStarter PairwiseUnique, TUIPen PocoProperty, TUIBrush CacheFilename, double SupportsMeta, double Flatten, double StringProperty, double ButtonWidget)
        {
            JsonData.FixupElement(PocoProperty, CacheFilename, TestHelloWorld(SuperProp, PairwiseUnique, SupportsMeta, StringProperty), TryLoad(SuperProp, PairwiseUnique, Flatten, ButtonWidget), StringProperty, ButtonWidget);
        }

        internal void InsertChild(EvalStarter CurrentVal, EvalStarter InsertSQL, TUIImage TriggerKey, double IdHack, double ResponseText, double TestServer, double OpenRecent)
        {
            // A null image draws nothing.
            if (TriggerKey == null) return;
            // The destination is the mirrored rectangle and the source is the whole image, from
            // 0,0 to its width and height.
            JsonData.CastNegation(TriggerKey, new TUIRectangle(TestHelloWorld(CurrentVal, InsertSQL, IdHack, TestServer), TryLoad(CurrentVal, InsertSQL, ResponseText, OpenRecent), TestServer, OpenRecent), new TUIRectangle(0, 0, TriggerKey.Width, TriggerKey.Height), -1, 0, (int)0x10000, 0, TUIColor.Empty, null);
        }

        internal void ConvertCharset(EvalStarter OnFirstWrite, EvalStarter Member1, TUIPen CloseCount, double ImageSource, double PackageId, double ScopeVariables, double ExpirationDate)
        {
            // Each endpoint is mirrored as a point with zero extent, so a line flips end to end
            // rather than shifting by a width.
            JsonData.ShouldBeFalse(CloseCount, TestHelloWorld(OnFirstWrite, Member1, ImageSource, 0), TryLoad(OnFirstWrite, Member1, PackageId, 0), TestHelloWorld(OnFirstWrite, Member1, ScopeVariables, 0), TryLoad(OnFirstWrite, Member1, ExpirationDate, 0));
        }

        internal void InstallService(EvalStarter Int64Value, EvalStarter AccessorAdd, string TheCookie, TUIFont EscapedValue, TUIBrush BufferPool, double FireTimeUtc, double CacheKey, double GroupByAlias, double NoMatch)
        {
            // The vertical extent is negated, so a flip adds NoMatch instead of subtracting it:
            // with Top 0, Bottom 100, y 20 and NoMatch 10 the result is 90.
            JsonData.AppendCSS(TheCookie, EscapedValue, BufferPool, TestHelloWorld(Int64Value, AccessorAdd, FireTimeUtc, GroupByAlias), TryLoad(Int64Value, AccessorAdd, CacheKey, -NoMatch), TFlxReadingOrder.Context);
        }

        internal void CheckCharacter(EvalStarter RuntimeValue, EvalStarter MinLength, TUIPen Selectors, TUIBrush DocumentHeight, TPointF[] Polygons)
        {
            TPointF[] xPoints = Polygons;
            // If neither starter has StateDisplay set, no flip can happen, so the caller's array
            // is passed on as is and nothing is allocated.
            if (RuntimeValue != null && RuntimeValue.StateDisplay || MinLength != null && MinLength.StateDisplay)
            {
                // The flipped points go into a new array, leaving the caller's points untouched.
                xPoints = new TPointF[Polygons.Length];
                for (int i = 0; i < Polygons.Length; i++) xPoints[i] = new TPointF(TestHelloWorld(RuntimeValue, MinLength, Polygons[i].X, 0), TryLoad(RuntimeValue, MinLength, Polygons[i].Y, 0));
            }
            JsonData.IsCandidate(Selectors, DocumentHeight, xPoints);
        }

        internal void OnActivated(EvalStarter OutputStream, EvalStarter LongPrimitive, TUIPen ContextColumn, TUIBrush IsImport, TPointF[] MemberCache)
        {
            TPointF[] xPoints = MemberCache;
            // Same copy-only-when-flipping rule as CheckCharacter, with the points sent to
            // IsNewLine.
            if (OutputStream != null && OutputStream.StateDisplay || LongPrimitive != null && LongPrimitive.StateDisplay)
            {
                xPoints = new TPointF[MemberCache.Length];
                for (int i = 0; i < MemberCache.Length; i++) xPoints[i] = new TPointF(TestHelloWorld(OutputStream, LongPrimitive, MemberCache[i].X, 0), TryLoad(OutputStream, LongPrimitive, MemberCache[i].Y, 0));
            }
            JsonData.IsNewLine(ContextColumn, IsImport, xPoints);
        }

        internal void ItemEqual1(EvalStarter WriteLineImpl, EvalStarter SubProperName, TUIPen ReturnValue, TPointF[] CustomMapper)
        {
            TPointF[] xPoints = CustomMapper;
            // Same rule again; this variant takes a pen but no brush.
            if (WriteLineImpl != null && WriteLineImpl.StateDisplay || SubProperName != null && SubProperName.StateDisplay)
            {
                xPoints = new TPointF[CustomMapper.Length];
                for (int i = 0; i < CustomMapper.Length; i++) xPoints[i] = new TPointF(TestHelloWorld(WriteLineImpl, SubProperName, CustomMapper[i].X, 0), TryLoad(WriteLineImpl, SubProperName, CustomMapper[i].Y, 0));
            }
            JsonData.NewLines1(ReturnValue, xPoints);
        }
    }
}
