/*
 * Draws shapes, text and images onto the stored SourceWithList target, reflecting their
 * coordinates inside the stored rectangle TcpPortDescr when a Language asks for it. A Language
 * with TypeUri true rules the horizontal axis and one with TypeUri false rules the vertical axis.
 * Field0 on that Language decides whether the reflection is applied. Each drawing method is given
 * two Languages. For each axis, RecordLogging (horizontal) and IsValidPath (vertical) use the
 * first Language that rules that axis and fall back to the second, then pass the adjusted
 * coordinates on to the target.
 */
using FlexCel.Core;


namespace FlexCel.Render
{
    /// <summary>
    /// A class that implements a base to help draw controls, mirroring coordinates when needed.
    /// </summary>
    internal sealed class TypeIconCache
    {
        #region Privat Fields
        /// <summary>
        /// Drawing target that every drawing and measuring call is forwarded to.
        /// </summary>
        internal SourceWithList AccessToken;
        /// <summary>
        /// Reflection bounds: Left and Right for the horizontal axis, Top and Bottom for the
        /// vertical one.
        /// </summary>
        internal TUIRectangle TcpPortDescr;
        internal TUIRectangle InitArray;
        #endregion

        #region Constructors
        internal TypeIconCache(SourceWithList CtorParams, TUIRectangle SigningHost, TUIRectangle DatabaseName)
        {
            AccessToken = CtorParams;
            TcpPortDescr = SigningHost;
            InitArray = DatabaseName;
        }
        #endregion

        /// <summary>
        /// Measuring is forwarded unchanged, because reflection moves a shape but never resizes it.
        /// </summary>
        internal TUISize SetLoadedEvent(string Predecessors, TUIFont AdapterType)
        {
            return AccessToken.NumberTest(Predecessors, AdapterType);
        }

        /// <summary>
        /// Returns true when OpenImpl rules the horizontal axis, even if it leaves the value alone,
        /// so the caller knows not to consult another Language. When Field0 is set, the span [x,
        /// x+extent] is reflected within Left..Right. For example, Left 10, Right 110, x 20 and
        /// extent 30 give 10+110-20-30 = 70, so [20,50] becomes [70,100].
        /// </summary>
        internal bool GetHmacLength(Language OpenImpl, ref double AppSettings, double IsExplicit)
        {
            if (OpenImpl != null && OpenImpl.TypeUri)
            {
                if (OpenImpl.Field0)
                {
                    AppSettings = TcpPortDescr.Left + TcpPortDescr.Right - AppSettings - IsExplicit;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The second Language is consulted only when the first is null or rules the vertical axis,
        /// so at most one reflection is applied.
        /// </summary>
        internal double RecordLogging(Language CreatingStream, Language BeginLine, double Minimize, double IsVisible)
        {
            if (!GetHmacLength(CreatingStream, ref Minimize, IsVisible))
            {
                GetHmacLength(BeginLine, ref Minimize, IsVisible);
            }

            return Minimize;
        }


        /// <summary>
        /// Vertical counterpart of GetHmacLength, applied to Languages whose TypeUri is false. It
        /// reflects within Top..Bottom, for example Top 0, Bottom 200, y 50 and extent 20 give 130.
        /// </summary>
        internal bool ParseIndexer(Language MimeTypes, ref double Issued, double DefaultClosed)
        {
            if (MimeTypes != null && !MimeTypes.TypeUri)
            {
                if (MimeTypes.Field0)
                {
                    Issued = TcpPortDescr.Top + TcpPortDescr.Bottom - Issued - DefaultClosed;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries the first Language and then the second, in the same way as RecordLogging does for
        /// the horizontal axis.
        /// </summary>
        internal double IsValidPath(Language JobInstance, Language BindableWidth, double UtcIssued, double SQLite)
        {
            if (!ParseIndexer(JobInstance, ref UtcIssued, SQLite))
            {
                ParseIndexer(BindableWidth, ref UtcIssued, SQLite);
            }

            return UtcIssued;
        }


        /// <summary>
        /// Moves the rectangle in place and keeps its Width and Height.
        /// </summary>
        internal void CreateMultiple(Language ReflectedType, Language CurrentToken, ref TUIRectangle Translation)
        {
            Translation.X = RecordLogging(ReflectedType, CurrentToken, Translation.Left, Translation.Width);
            Translation.Y = IsValidPath(ReflectedType, CurrentToken, Translation.Top, Translation.Height);
        }

        /// <summary>
        /// The old Y is saved before the rectangle moves, so that every OuterSelector entry can be
        /// shifted by the same vertical offset instead of being reflected on its own.
        /// </summary>
        internal void LoadComments(Language SaveAll, Language RoutePattern, ref TUIRectangle SearchFor, ref double[] ExtraMembers, ref double[] OuterSelector, BsonChunkPool RequestGender, double GuidValue, double ToPath)
        {
            double OldTop = SearchFor.Y;
            SearchFor.Y = IsValidPath(SaveAll, RoutePattern, SearchFor.Y, SearchFor.Height);

            for (int i = 0; i < OuterSelector.Length; i++)
            {
                OuterSelector[i] = OuterSelector[i] + SearchFor.Y - OldTop;
            }

            // Each ExtraMembers entry is reflected horizontally with its own extent taken from
            // RequestGender[i], so RequestGender must hold at least as many entries as
            // ExtraMembers.
            for (int i = 0; i < ExtraMembers.Length; i++)
            {
                ExtraMembers[i] = RecordLogging(SaveAll, RoutePattern, ExtraMembers[i], (RequestGender[i].BorderColour * ToPath - RequestGender[i].ConfigLoaded * GuidValue));
            }

            // X is changed last, after the loops, which only read SearchFor.Y.
            SearchFor.X = RecordLogging(SaveAll, RoutePattern, SearchFor.X, SearchFor.Width);
        }

        /// <summary>
        /// Fills the rectangle at its reflected position, keeping its size.
        /// </summary>
        internal void RequestRead(Language Topics, Language SourceIds, TUIBrush Transient, TUIRectangle AccessorRemove)
        {
            AccessToken.VisitIndented(Transient, RecordLogging(Topics, SourceIds, AccessorRemove.Left, AccessorRemove.Width), IsValidPath(Topics, SourceIds, AccessorRemove.Top, AccessorRemove.Height), AccessorRemove.Width, AccessorRemove.Height);
        }

        internal void OfEventType(Language ImageFormats, Language CheckSum, TUIBrush LoggerOrdinal, double PathInfo, double ArrayProperty, double ContainerName, double ResponseType)
        {
            AccessToken.VisitIndented(LoggerOrdinal, RecordLogging(ImageFormats, CheckSum, PathInfo, ContainerName), IsValidPath(ImageFormats, CheckSum, ArrayProperty, ResponseType), ContainerName, ResponseType);
        }


        /// <summary>
        /// Draws with a pen and fills with a brush at the same reflected position.
        /// </summary>
        internal void TestFalseTrue(Language TabCount, Language NotLike, TUIPen MaximumValue, TUIBrush AnIEnumerable, double ElementName, double IsBsonDateTime, double AlphaOnly, double IntoIdentifier)
        {
            AccessToken.IDString(MaximumValue, AnIEnumerable, RecordLogging(TabCount, NotLike, ElementName, AlphaOnly), IsValidPath(TabCount, NotLike, IsBsonDateTime, IntoIdentifier), AlphaOnly, IntoIdentifier);
        }


        /// <summary>
        /// A null image draws nothing. The destination rectangle is reflected, while the source
        /// rectangle always covers the whole image.
        /// </summary>
        internal void RemoveAllLinks(Language DefaultLabel, Language ServiceUris, TUIImage FillText, double RunningVersion, double SomeStrings, double XapFile, double IsDesktopWin32)
        {
            if (FillText == null)
                return;

            AccessToken.AddInstruction(FillText,
                new TUIRectangle(RecordLogging(DefaultLabel, ServiceUris, RunningVersion, XapFile), IsValidPath(DefaultLabel, ServiceUris, SomeStrings, IsDesktopWin32), XapFile, IsDesktopWin32),
                new TUIRectangle(0, 0, FillText.Width, FillText.Height), -1L, 0, 65536, 0, TUIColor.Empty, null);
        }


        /// <summary>
        /// Each endpoint is reflected with a zero extent, so the points themselves are mirrored.
        /// </summary>
        internal void AdvanceStage(Language IssuedUtc, Language Relation, TUIPen MaxAge, double AutoCreate, double ForeignKeysSql, double TypeCount, double IsAbsoluteUrl)
        {
            AccessToken.AddUsageVector(MaxAge, RecordLogging(IssuedUtc, Relation, AutoCreate, 0), IsValidPath(IssuedUtc, Relation, ForeignKeysSql, 0),
                RecordLogging(IssuedUtc, Relation, TypeCount, 0), IsValidPath(IssuedUtc, Relation, IsAbsoluteUrl, 0));
        }

        /// <summary>
        /// The vertical extent is passed negated, so with Field0 set the result is
        /// Top+Bottom-y+AssemblyId. For example, Top 0, Bottom 100, y 40 and AssemblyId 10 give 70.
        /// </summary>
        internal void PullComments(Language FaultedReason, Language Downloadurl, string PreviewLink, TUIFont GenderEnum, TUIBrush DateTime3, double CustomErrors, double HttpResponse, double Md5HashRef, double AssemblyId)
        {
            AccessToken.TryMasterJoin(PreviewLink, GenderEnum, DateTime3, RecordLogging(FaultedReason, Downloadurl, CustomErrors, Md5HashRef), IsValidPath(FaultedReason, Downloadurl, HttpResponse, -AssemblyId), TFlxReadingOrder.Context);
        }

        /// <summary>
        /// The caller's array is passed through untouched when neither Language reflects. Otherwise
        /// a new array is built, so the input is never modified.
        /// </summary>
        internal void ToBoolean(Language IsPublished, Language PostProperty, TUIPen Groups, TUIBrush SomeCoolValues, TPointF[] AllowedMethods)
        {
            TPointF[] NewPoints = AllowedMethods;

            if ((IsPublished != null && IsPublished.Field0) || (PostProperty != null && PostProperty.Field0))
            {
                NewPoints = new TPointF[AllowedMethods.Length];
                for (int i = 0; i < AllowedMethods.Length; i++)
                {
                    NewPoints[i] = new TPointF(RecordLogging(IsPublished, PostProperty, AllowedMethods[i].X, 0), IsValidPath(IsPublished, PostProperty, AllowedMethods[i].Y, 0));
                }
            }

            AccessToken.GroupBy(Groups, SomeCoolValues, NewPoints);
        }


        /// <summary>
        /// Same copy-on-reflect handling of points as ToBoolean, sent to OnInlineNone instead.
        /// </summary>
        internal void FindValueIndex(Language NotMapped2, Language IsPointer, TUIPen FalseExpr, TUIBrush Servers, TPointF[] MainBundlePath)
        {
            TPointF[] NewPoints = MainBundlePath;

            if ((NotMapped2 != null && NotMapped2.Field0) || (IsPointer != null && IsPointer.Field0))
            {
                NewPoints = new TPointF[MainBundlePath.Length];
                for (int i = 0; i < MainBundlePath.Length; i++)
                {
                    NewPoints[i] = new TPointF(RecordLogging(NotMapped2, IsPointer, MainBundlePath[i].X, 0), IsValidPath(NotMapped2, IsPointer, MainBundlePath[i].Y, 0));
                }
            }

            AccessToken.OnInlineNone(FalseExpr, Servers, NewPoints);
        }

        /// <summary>
        /// Same point handling without a brush, sent to LayoutWidgets.
        /// </summary>
        internal void QueryCommits(Language TimeReporter, Language LocalIndex, TUIPen BoolPrimitiveN, TPointF[] IsSpecialName)
        {
            TPointF[] NewPoints = IsSpecialName;

            if ((TimeReporter != null && TimeReporter.Field0) || (LocalIndex != null && LocalIndex.Field0))
            {
                NewPoints = new TPointF[IsSpecialName.Length];
                for (int i = 0; i < IsSpecialName.Length; i++)
                {
                    NewPoints[i] = new TPointF(RecordLogging(TimeReporter, LocalIndex, IsSpecialName[i].X, 0), IsValidPath(TimeReporter, LocalIndex, IsSpecialName[i].Y, 0));
                }
            }

            AccessToken.LayoutWidgets(BoolPrimitiveN, NewPoints);
        }
    }
}
