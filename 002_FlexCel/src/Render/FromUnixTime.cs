/*
 * Wraps another ScaleFactor and, instead of drawing, records the axis-aligned extents of the text
 * that would be rendered. Drawing calls are accepted and ignored. Text calls (ReadCss and
 * OperatorNN) ask the wrapped factor for the text size, map the text box through the current
 * affine matrix and widen the stored bounds. The matrix is a six-element array that translate,
 * rotate and scale calls change, and a stack saves and restores it, so each push needs a matching
 * pop. AllSettings1 returns the accumulated rectangle once rendering is done.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
	///<summary>
	///Allows to measure the extents of what's being rendered.
	///</summary>
	internal class FromUnixTime:ScaleFactor
	{
        #region Private Members
        /// <summary>
        /// The wrapped factor supplies text sizes and the visible rectangle; the sizes it returns
        /// are untransformed and are mapped here.
        /// </summary>
        private ScaleFactor HostFactories;

        /// <summary>
        /// Left, top, right and bottom of the measured area. The -1 start values are replaced by
        /// the first measured text; if no text is ever measured, AllSettings1 returns a rectangle
        /// whose edges are all -1.
        /// </summary>
        double FlagNone;
        double MimeMapping;
        double Varpop;
        double PackageIds;
        bool HasBounds;

        /// <summary>
        /// Affine matrix [a, b, c, d, e, f] that maps x to a*x + c*y + e and y to b*x + d*y + f; it
        /// starts as the identity.
        /// </summary>
        double[] TryBlock = new double[] { 1, 0, 0, 1, 0, 0 };

        /// <summary>
        /// Saved matrix copies, pushed by Failure and popped by EndExecute.
        /// </summary>
        private Stack<double[]> DatabaseOpener = new Stack<double[]>();

        #endregion

        public FromUnixTime(ScaleFactor BlacklistHosts)
        {
            this.HostFactories = BlacklistHosts;

            this.FlagNone = -1;
            this.Varpop = -1;
            this.MimeMapping = -1;
            this.PackageIds = -1;
        }

        /// <summary>
        /// No brush, pen or clip state is tracked; only CausesDirty forwards to the wrapped factor.
        /// </summary>
        public TUIBrush SelectionLayer { get { return null; } }
        public TUIBrush Quantity { get { return null; } }
        public TUIRectangle CausesDirty { get { return HostFactories.CausesDirty; } }
        public int EpochNumber { get { return -1; } }

        public TUIPen SelectLambda { get { return null; } }

        public bool IsConnected { get { return false; } }

        /// <summary>
        /// Shape and image calls do nothing, so only text contributes to the measured extents.
        /// </summary>
        public void GetMessages(double LockHandler, double ApprovedScope, double IsPrimary, double Flags32, string NamespaceUri)
        {
        }

        public void ReadMeta(double AppInfo, double FooDependency, double ForumId, double Member1, string RemovedText, string LogEvent)
        {
        }

        public void TestAuthSource(double Master, double Pooled, double TimeMillis, double IsWindows, int IsUsed, double UseCheckpoints, double CursorPosition)
        {
        }

        public void GetConverter()
        {
        }

        public void FormatDocument()
        {
        }

        public void ReadContents(TUIPen AgeSpecified, TUIBrush Picture, TPointF[] Encodings)
        {
        }
        public void AsFound(TUIPen ErrorMessages, TUIBrush ExtraElements, TPointF[] IsExpando, TClippingStyle RChevronToken)
        {
        }

        public void CheckModifier(TUIPen IsNestedPublic, TUIBrush NonceStrength, TPointF[][] LBraceToken, TClippingStyle ReduceFunction)
        {
        }

        public void StreamCopyTo(TUIPen CommitPosition, TUIBrush SafePaths, TPointF[] OnceOnly)
        {
        }

        public void ShouldBeEmpty(TUIPen SpanColor, TUIBrush AddressLine1, TPointF[] InputBindings, TClippingStyle Value2fff)
        {
        }

        public void AddEntry(TUIPen HeadRevision, TUIBrush FavoriteCheese, double PathExample, double DefaultToken, double UseProperties, double AlphaOnly)
        {
        }

        public void TransformNode(TUIImage SourceIds, TUIRectangle Tolerance, TUIRectangle DebuggerCore, long SpecificName, int Timezone, int Configs, int TcpPort, TUIColor CursorID, Stream RawOptions)
        {
        }

        public void AnalyzeMethod(TUIPen AppGuid, double FilePattern, double GuidNull, double UserHeaders, double Virtual)
        {
        }

        public void WithHeaders(TUIPen IdentityInsert, TPointF[] WindowIsOpen)
        {
        }

        public void NewString(TUIPen UnsavedValue, double HasDefault, double InitialCatalog, double HasStrongName, double ContentLength)
        {
        }

        public void ReadCss(CV_PMFR32_NVMA HasClrType, TUIFont MarkerColor, TUITextDecoration FileSuffix, TUIBrush BodyHandler, ref double PrivateRead, double DefaultTag, bool IsInMemory, double EllipseOffset, CompiledMethod CreatedOnUtc)
        {
            // The text box rises from the baseline by its height. With PrivateRead 10, DefaultTag
            // 50 and a size of 30 by 12, the corners are (10,38), (10,50), (40,38) and (40,50).
            TUISize sz = HostFactories.GetNextFolding(HasClrType, MarkerColor, CreatedOnUtc);
            TPointF tl = new TPointF(PrivateRead, DefaultTag - sz.Height);
            TPointF bl = new TPointF(PrivateRead, DefaultTag);
            TPointF tr = new TPointF(PrivateRead + sz.Width, DefaultTag - sz.Height);
            TPointF br = new TPointF(PrivateRead + sz.Width, DefaultTag);

            // All four corners are mapped because, after a rotation, any of them can be the
            // extreme in x or y. The min/max below then gives the axis-aligned box that encloses
            // the rotated text.
            tl = PartialCycle(tl);
            bl = PartialCycle(bl);
            tr = PartialCycle(tr);
            br = PartialCycle(br);

            double l = Math.Min(Math.Min(Math.Min(tl.X, bl.X), tr.X), br.X);
            double t = Math.Min(Math.Min(Math.Min(tl.Y, bl.Y), tr.Y), br.Y);
            double r = Math.Max(Math.Max(Math.Max(tl.X, bl.X), tr.X), br.X);
            double b = Math.Max(Math.Max(Math.Max(tl.Y, bl.Y), tr.Y), br.Y);

            // The first measured text replaces all four edges instead of being merged.
            if (!HasBounds)
            {
                HasBounds = true;
                FlagNone = l;
                MimeMapping = t;
                Varpop = r;
                PackageIds = b;
            }
            else
            {
                if (l < FlagNone) FlagNone = l;
                if (t < MimeMapping) MimeMapping = t;
                if (r > Varpop) Varpop = r;
                if (b > PackageIds) PackageIds = b;
            }

            //We ignore EllipseOffset, as we want to measure the exact size of the glyphs.
            if (IsInMemory) PrivateRead += sz.Width;

        }

        /// <summary>
        /// The value is returned unchanged; reading order plays no part in measuring.
        /// </summary>
        public double AtomHat1(double DumbName, TFlxReadingOrder ConsumerId) {return DumbName;}

        private TUISize GetRepl(TUISize IsNegative)
        {
            // The size is mapped as a point and the mapped origin subtracted, so an offset does
            // not shift it.
            TPointF br = PartialCycle(new TPointF(IsNegative.Width, IsNegative.Height));
            TPointF o = PartialCycle(TPointF.Empty);
            return new TUISize(br.X - o.X, br.Y - o.Y);
        }

        public void OperatorNN(CV_PMFR32_NVMA BirthYear, TUIFont MagicDate, TUITextDecoration Unloaded, TUIPen TypeToValidate, TUIBrush MaxHistory, ref double TrueStatement, double MemberCache, bool DefaultStatus, double ModulesFolder, CompiledMethod IncludeNdc)
        {
            // Measurement is identical to ReadCss; the pen does not affect the bounds.
            ReadCss(BirthYear, MagicDate, Unloaded, MaxHistory, ref TrueStatement, MemberCache, DefaultStatus, ModulesFolder, IncludeNdc);
        }

        public void ReplaceSelect(TUIBrush IsConstrained, TUIRectangle ViewData)
        {
        }

        public void ShouldBeSelect(TUIBrush Readers, TUIRectangle HttpPort, TClippingStyle NumberToReturn)
        {
        }

        public void ParameterDesc(TUIBrush StatusUrl, double OtherId, double Emails, double SecondaryColor, double RunCommandFunc)
        {
        }

        /// <summary>
        /// Font metrics come straight from the font, untransformed by the current matrix.
        /// </summary>
        public double Combinator(TUIFont CodeColumn) { return CodeColumn.FontDescent(); }
        public double FindHandle(TUIFont ResetPalette) { return ResetPalette.FontLinespacing(); }

        /// <summary>
        /// This returns the live matrix array, not a copy, so a caller that edits it changes all
        /// later mapping.
        /// </summary>
        public double[] Successful() { return TryBlock; }

        public TUISize GetNextFolding(CV_PMFR32_NVMA ReqStream, TUIFont CloseAll, CompiledMethod LineItems)
        {
            return TryFindColumn(ReqStream, CloseAll, TPointF.Empty, LineItems);
        }

        public TUISize TryFindColumn(CV_PMFR32_NVMA FavoriteFlavor, TUIFont ReplaceMode, TPointF CairoColor, CompiledMethod TheString1)
		{
            // The wrapped factor measures in untransformed units, and GetRepl then applies the
            // linear part of the current matrix.
            return GetRepl(HostFactories.TryFindColumn(FavoriteFlavor, ReplaceMode, CairoColor, TheString1));
		}

        public TUISize RotateImageCCW(CV_PMFR32_NVMA LocalInstance, TUIFont TypExpression, CompiledMethod SwitchToken)
		{
            return GetRepl(HostFactories.RotateImageCCW(LocalInstance, TypExpression, SwitchToken));
        }

        public void TryGetMember() { }
        public void AppendDigit() { }

        public void GetForeground() { EndExecute(); }
        public void EndExecute()
        {
            // Restores the matrix saved by the latest Failure. Without a matching push, Pop on the
            // empty stack throws InvalidOperationException.
            TryBlock = DatabaseOpener.Pop();
        }
        
        public void CacheInMemory(double SortFly, double NewSaltLength, double LocalIndex)
        {
            // Rotation about the point (SortFly, NewSaltLength): translate there, rotate by the
            // negated angle, then translate back. Otherwise the rotation would pivot around the
            // current origin.
            GetTables(SortFly, NewSaltLength);
            CreateTopic(-LocalIndex);
            GetTables(-SortFly, -NewSaltLength);
        }

        private void GetTables(double Iterators, double ExpirationDate)
        {
            // The translation vector passes through the linear part, so it moves in local
            // coordinates. For example, after a scale of 2, translating by (3,4) adds (6,8) to e
            // and f.
            TryBlock[4] += Iterators * TryBlock[0] + ExpirationDate * TryBlock[2];
            TryBlock[5] += Iterators * TryBlock[1] + ExpirationDate * TryBlock[3];
        }

        private void CreateTopic(double Projector)
        {
            // Degrees are converted to radians. For 90 on the identity, cos is 0 and sin is 1, so
            // a, b, c, d become 0, 1, -1, 0, which maps (x,y) to (-y,x).
            double rad = Projector * Math.PI / 180;
            double cosangle = Math.Cos(rad);
            double sinangle = Math.Sin(rad);

            for (int i = 0; i < 2; i++)
            {
                // tmp holds the new first-column value because the second-column update below
                // still needs the old TryBlock[i].
                double tmp = TryBlock[i] * cosangle + TryBlock[2 + i] * sinangle;
                TryBlock[2 + i] = (-TryBlock[i] * sinangle + TryBlock[2 + i] * cosangle);
                TryBlock[i] = tmp;
            }
        }

        public void Failure()
        {
            // A clone is pushed because the matrix is changed in place afterwards; pushing the
            // array itself would let those changes alter the saved state.
            DatabaseOpener.Push((double[])TryBlock.Clone());
        }

        public void SwitchMode6()
        {
            Failure();
        }

        public void ParseDateTime(double LogOnMode, double Padding)
        {
            // x scales by LogOnMode and y by Padding in local coordinates; the translation e, f
            // stays as it is.
            TryBlock[0] *= LogOnMode;
            TryBlock[1] *= LogOnMode;
            TryBlock[2] *= Padding;
            TryBlock[3] *= Padding;
        }

        /// <summary>
        /// Clip calls do nothing, so clipped text still widens the bounds.
        /// </summary>
        public void WithOverrides(TUIRectangle BeginRegex)
        {
        }

        public void CreateGlobal(TUIRectangle WebRootUrl)
        {
        }

        public void AdjustForScale(int CssRule, int AsRegex)
        {
        }

        public void TestEndObject(AnnotationSym HmacLength, string HResult)
        {
        }

        public void GetArgNames()
        {
        }

        public void IsTypeNullable(int AttemptedValue, int PostRequest)
        {
        }

        public TPointF PartialCycle(TPointF ViewType)
        {
            // Maps a point from local coordinates to the measuring space through the current
            // matrix.
            return HasEvents(ViewType, TryBlock);
        }
        
        public TPointF HasEvents(TPointF OperatorName, double[] KeepDragging)
        {
            return new TPointF
                (
                    KeepDragging[0] * OperatorName.X + KeepDragging[2] * OperatorName.Y + KeepDragging[4],
                    KeepDragging[1] * OperatorName.X + KeepDragging[3] * OperatorName.Y + KeepDragging[5]
                );
        }
    
        internal TUIRectangle AllSettings1()
        {
            // If text was measured, the edges are the smallest left and top and the largest right
            // and bottom seen.
            return TUIRectangle.FromLTRB(FlagNone, MimeMapping, Varpop, PackageIds);
        }
    }
}
