/*
 * Builds a PDF shading pattern from a color blend and writes it out: an axial shading across a
 * rectangle, or a radial one centered on a point. The constructor turns the blend into a PDF
 * function. It keeps one shared instance of each distinct function in a sorted list the caller
 * passes in, so equal functions are reused. TestMinKey writes the pattern object with its nested
 * shading dictionary. LocalTimeTest and BoxArg emit the content-stream operators that select the
 * pattern as fill, and BoxArg also fills the rectangle. CompareTo orders patterns so equal ones
 * can be found and shared.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    ///     Represents a PDF shading.
    /// </summary>
    internal class ListItemFields : GraphVizGraph, IComparable
    {
        /// <summary>
        /// Shading kind. The default value gives an axial shading (ShadingType 2) with coordinates
        /// from BufferQ. Any other value gives a radial shading (ShadingType 3) centered on
        /// VersionName.
        /// </summary>
        private readonly Preferences OwnerTree; // PdfLinearGradientModel
        /// <summary>
        /// When true, the function carries one gray component per color and the shading uses
        /// DeviceGray. Otherwise it carries three RGB components and the shading uses DeviceRGB.
        /// </summary>
        private readonly bool ModifyRoutes;

        [Borrower]
        private readonly PushNegation SourceUrl;
        /// <summary>
        /// Area the radial shading must cover; it is also the rectangle BoxArg fills.
        /// </summary>
        private readonly TUIRectangle ConfigPrefix;
        /// <summary>
        /// Axial shading coordinates, written as the four edges in Left, Top, Right, Bottom order.
        /// </summary>
        private readonly TUIRectangle BufferQ;
        private readonly TPointF VersionName;
        /// <summary>
        /// Written unchanged as the pattern's Matrix entry.
        /// </summary>
        private readonly string SnXdata;

        public ListItemFields(
            int TextProvider, Preferences SomeField1,
            bool ActionName,
            TUIColorBlend TimeMinutes, TUIRectangle ParameterType, TPointF Unloaded, TUIRectangle Configurates, string GitCommitId,
            List<PushNegation> RepeatInterval, AppSettings PresetValues) : base(TextProvider, TPdfToken.GradientPrefix)
        {
            OwnerTree = SomeField1;
            ModifyRoutes = ActionName;
            // ModifyRoutes is assigned first because it is passed here and decides how many color
            // components the function carries.
            SourceUrl = HandleDeleted(TimeMinutes, RepeatInterval, PresetValues, ModifyRoutes);
            VersionName = Unloaded;
            ConfigPrefix = ParameterType;
            BufferQ = Configurates;
            SnXdata = GitCommitId;
        }

        /// <summary>
        /// Builds the function for the blend, then looks it up in IntProperty1, which stays sorted
        /// by PushNegation.CompareTo. A new function is inserted where BinarySearch reports
        /// (~index); an equal one already in the list is reused instead, so equal gradients share
        /// one function object.
        /// </summary>
        private PushNegation HandleDeleted(TUIColorBlend DomainWildcard, List<PushNegation> IntProperty1, AppSettings IsPolymorphic, bool LocalTime)
        {
            PushNegation Func = GetStreamHead(DomainWildcard, IntProperty1, LocalTime);

            int index = IntProperty1.BinarySearch(0, IntProperty1.Count, Func, null);
            if (index < 0)
                IntProperty1.Insert(~index, Func);
            else
                Func = IntProperty1[index];

            if (IsPolymorphic != null) IsPolymorphic.FindInContext(Func);
            return Func;
        }

        /// <summary>
        /// Chooses the function shape from the stop count. One or two stops give a single two-color
        /// interpolation. Three or more evenly spaced stops give one sampled function. Other cases
        /// get a function built from one interpolation per neighbouring pair. Stop order is
        /// reversed in every case, so parameter 0 takes the last stop's color.
        /// </summary>
        private PushNegation GetStreamHead(TUIColorBlend PrivateData, List<PushNegation> LineHeight, bool TagSets)
        {
            // Sorting first lets the index-based code below treat neighbouring entries as adjacent
            // stops.
            PrivateData.SortAscending();

            // With one stop, both ends get that color, giving a flat fill.
            if (PrivateData.Count == 1)
                return new TabGlyphRun(new double[] { 0, 1 }, null, ForwardTo(PrivateData, 0, TagSets), ForwardTo(PrivateData, 0, TagSets), 1);

            if (PrivateData.Count == 2)
                return new TabGlyphRun(new double[] { 0, 1 }, null, ForwardTo(PrivateData, 1, TagSets), ForwardTo(PrivateData, 0, TagSets), 1);

            // Evenly spaced stops are stored as equally spaced 8-bit samples, one per stop. The
            // Range holds one 0..1 pair per component: one pair for gray, three for RGB.
            if (IdsAre(PrivateData))
                return new EsDriveInfo(new double[] { 0, 1 }, TagSets ? new double[] { 0, 1 } : new double[] { 0, 1, 0, 1, 0, 1 }, Unread(PrivateData, TagSets), 8, new int[] { PrivateData.Count });

            return new HistogramRgb(new double[] { 0, 1 }, null, ReferenceClass(PrivateData, LineHeight, TagSets), StringEscaping(PrivateData), ReleaseChunk(PrivateData));
        }


        /// <summary>
        /// Builds one two-color interpolation per pair of neighbouring stops, each deduplicated in
        /// the shared list as in HandleDeleted. Pair f runs from stop f to stop f-1 and is stored
        /// at n - f, so the array goes from the last pair to the first. With 3 stops, n is 2: pair
        /// (2,1) lands at index 0 and pair (1,0) at index 1.
        /// </summary>
        private static PushNegation[] ReferenceClass(TUIColorBlend Replies, List<PushNegation> AcceptCharset, bool Spaces)
        {
            int n = Replies.Count - 1;
            PushNegation[] Funcs = new PushNegation[n];
            for (int f = 1; f <= n; f++)
            {
                PushNegation Func = new TabGlyphRun(new double[] { 0, 1 }, null, ForwardTo(Replies, f, Spaces), ForwardTo(Replies, f - 1, Spaces), 1);
                int index = AcceptCharset.BinarySearch(0, AcceptCharset.Count, Func, null);
                if (index < 0)
                    AcceptCharset.Insert(~index, Func);
                else
                    Func = AcceptCharset[index];

                Funcs[n - f] = Func;
            }
            return Funcs;
        }

        /// <summary>
        /// Split points between the per-pair functions, on the reversed scale. For stops at 0, 0.2,
        /// 0.7 and 1 the array has Count - 2 = 2 entries: s = 2 gives 1 - 0.7 = 0.3 at index 0, and
        /// s = 1 gives 1 - 0.2 = 0.8 at index 1. The first and last stops add no entry.
        /// </summary>
        private static double[] StringEscaping(TUIColorBlend SomeInt)
        {
            double[] domain = new double[SomeInt.Count - 2];

            for (int s = SomeInt.Count - 2; s > 0; s--)
            {
                domain[domain.Length - s] = 1 - SomeInt[s].Position;
            }
            return domain;
        }

        /// <summary>
        /// One 0..1 pair per sub-function, so each receives a full 0 to 1 input; four stops give
        /// [0, 1, 0, 1, 0, 1].
        /// </summary>
        private double[] ReleaseChunk(TUIColorBlend Version2)
        {
            int n = Version2.Count - 1;
            double[] range = new double[2 * n];
            for (int r = 1; r < range.Length; r += 2) range[r] = 1;

            return range;
        }

        /// <summary>
        /// True when every gap between neighbouring stops matches the first gap within
        /// TestNotSize's tolerance; for 0, 0.5, 1 both gaps are 0.5, so the result is true. Two or
        /// fewer stops always count as evenly spaced.
        /// </summary>
        private static bool IdsAre(TUIColorBlend GrantType)
        {
            int n = GrantType.Count;
            if (n <= 2) return true;

            double fD = GrantType[1].Position - GrantType[0].Position;
            for (int f = 2; f < n; f++)
            {
                double fD1 = GrantType[f].Position - GrantType[f - 1].Position;
                if (!TestNotSize(fD, fD1)) return false;
            }
            return true;
        }

        /// <summary>
        /// Packs the stop colors as sample bytes, last stop first to match the reversed domain: one
        /// byte (red) per stop for gray, three bytes (red, green, blue) for RGB.
        /// </summary>
        private static byte[] Unread(TUIColorBlend CompleteCalled, bool Exists)
        {
            int n = CompleteCalled.Count;
            int bytesPerColor = Exists ? 1 : 3;
            byte[] colors = new byte[n * bytesPerColor];
            int cp = 0;
            for (int c = 0; c < n; c++)
            {
                TUIColor cl = CompleteCalled[n - c - 1].Color;
                colors[cp] = cl.R; cp++;
                if (!Exists)
                {
                    colors[cp] = cl.G; cp++;
                    colors[cp] = cl.B; cp++;
                }
            }
            return colors;
        }

        /// <summary>
        /// Converts one stop's color to 0..1 components, so red 255 gives 1.0. In gray mode only
        /// the red channel is returned, as the single component.
        /// </summary>
        private static double[] ForwardTo(TUIColorBlend TypeOfToken, int ScopeVariables, bool ParentId)
        {
            TUIColor cl = TypeOfToken[ScopeVariables].Color;
            if (ParentId)
                return new[] { cl.R / 255.0 };

            return new[] { cl.R / 255.0, cl.G / 255.0, cl.B / 255.0 };
        }

        /// <summary>
        /// Treats two gaps as equal when they differ by less than 0.0005.
        /// </summary>
        private static bool TestNotSize(double IndentChar, double VisibilityMask)
        {
            return Math.Abs(IndentChar - VisibilityMask) < 0.0005;
        }

        /// <summary>
        /// Formats BufferQ as the four-number axial Coords array.
        /// </summary>
        private string FileCopy()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(TPdfToken.OpenArray.ParseUnicode());
            sb.Append(BufferQ.Left.AtomHat1());
            sb.Append(" ");
            sb.Append(BufferQ.Top.AtomHat1());
            sb.Append(" ");
            sb.Append(BufferQ.Right.AtomHat1());
            sb.Append(" ");
            sb.Append(BufferQ.Bottom.AtomHat1());
            sb.Append(TPdfToken.CloseArray.ParseUnicode());

            return sb.ToString();
        }

        /// <summary>
        /// Formats the radial Coords array. Both circles share the center VersionName; the start
        /// circle has radius 0 and the end circle reaches the ConfigPrefix corner farthest from the
        /// center, so it covers the whole rectangle.
        /// </summary>
        private string NextQueueHash()
        {
            StringBuilder sb = new StringBuilder();

            double fX0 = VersionName.X;
            double fY0 = VersionName.Y;

            TPointF pt1 = ConfigPrefix.Location;
            // Each axis takes the edge farther from the center. With X 0, Right 10 and center x 2,
            // the distance 2 to X is below the distance 8 to Right, so pt1.X becomes 10.
            if (Math.Abs(VersionName.X - ConfigPrefix.X) < Math.Abs(VersionName.X - ConfigPrefix.Right)) pt1.X = ConfigPrefix.Right;
            if (Math.Abs(VersionName.Y - ConfigPrefix.Y) < Math.Abs(VersionName.Y - ConfigPrefix.Bottom)) pt1.Y = ConfigPrefix.Bottom;

            double r = Math.Sqrt(Math.Pow(pt1.X - VersionName.X, 2) + Math.Pow(pt1.Y - VersionName.Y, 2));

            sb.Append(TPdfToken.OpenArray.ParseUnicode());
            sb.Append(fX0.AtomHat1());
            sb.Append(" ");
            sb.Append(fY0.AtomHat1());
            sb.Append(" ");
            sb.Append(0.0.AtomHat1());
            sb.Append(" ");
            sb.Append(fX0.AtomHat1());
            sb.Append(" ");
            sb.Append(fY0.AtomHat1());
            sb.Append(" ");
            sb.Append(r.AtomHat1());
            sb.Append(" ");
            sb.Append(TPdfToken.CloseArray.ParseUnicode());

            return sb.ToString();
        }

        /// <summary>
        /// Writes the nested shading dictionary under ShadingName. ShadingType, ColorSpace and
        /// Coords follow the same two switches that shaped the function in the constructor, so they
        /// must stay in step with it.
        /// </summary>
        private void CloseFigure(MD5Wrapper NonceLength, NilExpr ObjectType)
        {
            NonceLength.ToTimeSpan(TPdfToken.ShadingName.ParseUnicode());
            NonceLength.TryGetByFirst();

            if (OwnerTree == default(Preferences))
                NonceLength.AsInLastLine(TPdfToken.ShadingTypeName, "2");
            else
                NonceLength.AsInLastLine(TPdfToken.ShadingTypeName, "3");

            if (ModifyRoutes)
                NonceLength.GetStream(TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
            else
                NonceLength.GetStream(TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);

            // Extend [true true] continues the end colors beyond the start and end of the axis or
            // circles.
            NonceLength.AsInLastLine(TPdfToken.ExtendName, TPdfToken.OpenArray.ParseUnicode() + @"true true" + TPdfToken.CloseArray.ParseUnicode());

            if (OwnerTree == default(Preferences))
                NonceLength.AsInLastLine(TPdfToken.CoordsName, FileCopy());
            else
                NonceLength.AsInLastLine(TPdfToken.CoordsName, NextQueueHash());

            // The function needs an object number before a reference to it can be written.
            // OnCompletion assigns one only when none is set yet, so a function shared by several
            // patterns keeps a single number.
            SourceUrl.OnCompletion(ObjectType);
            NonceLength.AsInLastLine(TPdfToken.FunctionName, SourceUrl.GitHubBaseUri.WithSerializer());

            NonceLength.RollbackTo();
        }

        /// <summary>
        /// Writes the pattern object: PatternType 2 and the Matrix, then the shading dictionary
        /// inside it. TryGetByFirst and RollbackTo nest in pairs, and UndoLast comes last after
        /// AddKeyword, in the same order as PushNegation.FindOperator.
        /// </summary>
        public void TestMinKey(MD5Wrapper StartTag, NilExpr Weather)
        {
            Weather.AddKeyword(StartTag, AllVersion);
            StartTag.TryGetByFirst();

            StartTag.GetStream(TPdfToken.TypeName, TPdfToken.PatternName);
            StartTag.AsInLastLine(TPdfToken.PatternTypeName, "2");
            StartTag.AsInLastLine(TPdfToken.MatrixName, SnXdata);

            CloseFigure(StartTag, Weather);

            StartTag.RollbackTo();
            StartTag.UndoLast();
        }

        public void LocalTimeTest(MD5Wrapper PackageVersion)
        {
            // Emits the operators that switch the fill color space to Pattern and select this
            // pattern by its resource name, GradientPrefix followed by Md5HashRef.
            PackageVersion.ToTimeSpan(TPdfToken.PatternName.ParseUnicode() + " " + TPdfToken.Commandcs.ParseUnicode() + " " + TPdfToken.GradientPrefix.ParseUnicode() + Md5HashRef.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + TPdfToken.Commandscn.ParseUnicode());
        }

        /// <summary>
        /// Builds the same pattern-selection operators as LocalTimeTest plus a fill of the
        /// ConfigPrefix rectangle. It pairs them with SendCommand, which produces the matching
        /// Pattern resource entry.
        /// </summary>
        internal RegistryImport BoxArg()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(TPdfToken.PatternName.ParseUnicode());
            sb.Append(" ");
            sb.Append(TPdfToken.Commandcs.ParseUnicode());
            sb.Append(" ");
            sb.Append(TPdfToken.GradientPrefix.ParseUnicode());
            sb.Append(Convert.ToString(Md5HashRef, System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(" ");
            sb.Append(TPdfToken.Commandscn.ParseUnicode());
            sb.Append(" ");
            sb.Append(ConfigPrefix.GetLambda(false));
            sb.Append(" ");
            sb.Append(TPdfToken.CommandRectangle.ParseUnicode());
            sb.Append(" ");
            sb.Append(TPdfToken.CommandFillPath.ParseUnicode());

            return new RegistryImport(sb.ToString(), SendCommand);
        }

        private string SendCommand(MD5Wrapper ZoomIn, NilExpr FunctionToken)
        {
            // Takes an object number only while AllVersion is not yet positive, so repeated calls
            // reuse the same number.
            if (AllVersion <= 0) AllVersion = FunctionToken.ToHtmlString();
            return TPdfToken.PatternName.ParseUnicode() + TPdfToken.StartDictionary.ParseUnicode() + TPdfToken.GradientPrefix.ParseUnicode() + Convert.ToString(Md5HashRef, System.Globalization.CultureInfo.InvariantCulture) + " " + AllVersion.WithSerializer() + TPdfToken.EndDictionary.ParseUnicode();
        }

        #region IComparable Members

        /// <summary>
        ///     Compares 2 shading objects.
        /// </summary>
        /// <param name="IsResuming">Object to compare to.</param>
        /// <returns>0 if equal, a negative or positive number otherwise.</returns>
        public int CompareTo(object IsResuming)
        {
            ListItemFields sp = IsResuming as ListItemFields;
            if (sp == null) return -1;

            // Orders by shading kind, then gray flag, both rectangles, the center (radial only),
            // the function and finally the matrix text. A non-ListItemFields argument sorts as -1.
            int i = ((int)OwnerTree).CompareTo((int)sp.OwnerTree);
            if (i != 0) return i;

            i = ModifyRoutes.CompareTo(sp.ModifyRoutes);
            if (i != 0) return i;

            i = GetBlogDate(ConfigPrefix, sp.ConfigPrefix);
            if (i != 0) return i;

            i = GetBlogDate(BufferQ, sp.BufferQ);
            if (i != 0) return i;

            // The center only matters when OwnerTree is EnumeratorCtor, so other kinds ignore it.
            if (OwnerTree == Preferences.EnumeratorCtor)
            {
                i = VersionName.X.CompareTo(sp.VersionName.X);
                if (i != 0) return i;

                i = VersionName.Y.CompareTo(sp.VersionName.Y);
                if (i != 0) return i;
            }

            i = SourceUrl.CompareTo(sp.SourceUrl);
            if (i != 0) return i;

            i = string.Compare(SnXdata, sp.SnXdata, StringComparison.Ordinal);
            if (i != 0) return i;

            return 0;
        }


        /// <summary>
        /// Compares rectangles edge by edge in Left, Top, Right, Bottom order; the first differing
        /// edge decides.
        /// </summary>
        private static int GetBlogDate(TUIRectangle CountChanging, TUIRectangle TimeToLive)
        {
            int result = CountChanging.Left.CompareTo(TimeToLive.Left);
            if (result != 0) return result;

            result = CountChanging.Top.CompareTo(TimeToLive.Top);
            if (result != 0) return result;

            result = CountChanging.Right.CompareTo(TimeToLive.Right);
            if (result != 0) return result;

            result = CountChanging.Bottom.CompareTo(TimeToLive.Bottom);
            return result != 0 ? result : 0;
        }
        #endregion
    }
}
