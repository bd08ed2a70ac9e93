/*
 * Builds SVG paint-server definitions (linear and radial gradients, image patterns and hatch
 * patterns) as element trees and hands back an id string for each. EndInvoke registers every
 * definition in both a list and a dictionary. A definition the dictionary already holds returns
 * its earlier id, and a new one gets the next 1-based number. The list keeps them in first-seen
 * order for RemoteTrim and the indexer. Each id is the prefix given at construction, followed by
 * "fill" and the number padded to two digits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class TagsSample
	{
        /// <summary>
        /// Prefix put before every id; the constructor stores an empty string instead of null.
        /// </summary>
        private readonly string Behaviors;
        /// <summary>
        /// Maps each registered definition to its 1-based id; LogFactory holds the same definitions
        /// with id minus one as the index.
        /// </summary>
        private readonly Dictionary<DebuggerTarget, int> NeedsRelayout = new Dictionary<DebuggerTarget, int>();
        private readonly List<DebuggerTarget> LogFactory = new List<DebuggerTarget>();

        internal TagsSample(string CompletionData)
		{
            if (CompletionData == null)
                Behaviors = string.Empty;
            else
                Behaviors = CompletionData;
		}

        /// <summary>
        /// Number of distinct definitions registered so far, which is also the highest id handed
        /// out.
        /// </summary>
        public int RemoteTrim
        {
            get { return LogFactory.Count; }
        }

        /// <summary>
        /// Looking up first keeps a repeated definition from being added twice. A new one is
        /// appended before the count is read, so the first gets id 1.
        /// </summary>
        private string EndInvoke(DebuggerTarget NumberToTake)
        {
            int k;
            if (NeedsRelayout.TryGetValue(NumberToTake, out k)) 
                return CompileLayout(k);

            LogFactory.Add(NumberToTake);
            NeedsRelayout[NumberToTake] = LogFactory.Count; //ID Starts in 1
            return CompileLayout(LogFactory.Count);
        }

        /// <summary>
        /// Turns a color blend into stop elements holding the offset, the color and the alpha as a
        /// 0 to 1 opacity; for example alpha 51 gives 0.2. With the flag set, each position becomes
        /// 1 minus itself and the order is reversed, so ascending input stays ascending: 0, 0.3, 1
        /// becomes 0, 0.7, 1.
        /// </summary>
        private AssignExpr[] ParsePaths(TUIColorBlend Stacktrace, bool Images)
        {
            AssignExpr[] gs = new AssignExpr[Stacktrace.Count];
            for (int i = 0; i < gs.Length; i++)
            {
                int p = Images ? gs.Length - i - 1 : i;

                gs[p] = new AssignExpr();
                gs[p].Notice = "stop";
                gs[p].Initializers = new FakeFile[3];

                double pos = Images ? 1 - Stacktrace[i].Position : Stacktrace[i].Position;

                gs[p].Initializers[0] = new FakeFile(LeafUShort.Refanyval, pos);
                gs[p].Initializers[1] = new FakeFile(LeafUShort.ReadonlyField, Stacktrace[i].Color);
                gs[p].Initializers[2] = new FakeFile(LeafUShort.BaseUri, Stacktrace[i].Color.A / 255.0);
            }
            return gs;
        }

        /// <summary>
        /// True when the first six entries differ from 1 0 0 1 0 0, the identity affine matrix, so
        /// callers add a transform only when it changes something. The array needs at least six
        /// entries.
        /// </summary>
        private bool SendAll(double[] SourceValue)
        {
            return
                SourceValue[0] != 1 ||
                SourceValue[1] != 0 ||
                SourceValue[2] != 0 ||
                SourceValue[3] != 1 ||
                SourceValue[4] != 0 ||
                SourceValue[5] != 0;
        }

        /// <summary>
        /// Writes the entries as a space-separated list inside matrix( ), with each number
        /// formatted by CInt64Id.ToBsonDocument.
        /// </summary>
        private string ForService(double[] IsCount)
        {
            StringBuilder sb = new StringBuilder("matrix(");
            for (int i = 0; i < IsCount.Length; i++)
            {
                if (i > 0) sb.Append(" ");
                sb.Append(CInt64Id.ToBsonDocument(IsCount[i]));
            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// The gradient runs left to right along the vertical middle of the rectangle in user
        /// space, carrying the transform when it is not the identity.
        /// </summary>
        internal string GetOptionParts(TUILinearGradientBrush Drawable)
        {
            DebuggerTarget h = new DebuggerTarget();
            h.ReportErrors = new AssignExpr();
            h.ReportErrors.Notice = "linearGradient";
            // Both branches fill slots 0 to 3 with the same start and end values. Only a
            // non-identity transform adds the matrix at slot 4, which moves the units from slot 4
            // to slot 5.
            if (SendAll(Drawable.TransformElements))
            {
                h.ReportErrors.Initializers = new FakeFile[6];
                double midy = (Drawable.Rectangle.Top + Drawable.Rectangle.Bottom) / 2;
                h.ReportErrors.Initializers[0] = new FakeFile(LeafUShort.HandlerMock, Drawable.Rectangle.Left);
                h.ReportErrors.Initializers[1] = new FakeFile(LeafUShort.Barrier, midy);
                h.ReportErrors.Initializers[2] = new FakeFile(LeafUShort.Adaptor, Drawable.Rectangle.Right);
                h.ReportErrors.Initializers[3] = new FakeFile(LeafUShort.FixedValue, midy);
                h.ReportErrors.Initializers[4] = new FakeFile(LeafUShort.CmdLineList, ForService(Drawable.TransformElements));
                h.ReportErrors.Initializers[5] = new FakeFile(LeafUShort.CsrfHookName, "userSpaceOnUse");
            }
            else
            {
                h.ReportErrors.Initializers = new FakeFile[5];
                double midy = (Drawable.Rectangle.Top + Drawable.Rectangle.Bottom) / 2;
                h.ReportErrors.Initializers[0] = new FakeFile(LeafUShort.HandlerMock, Drawable.Rectangle.Left);
                h.ReportErrors.Initializers[1] = new FakeFile(LeafUShort.Barrier, midy);
                h.ReportErrors.Initializers[2] = new FakeFile(LeafUShort.Adaptor, Drawable.Rectangle.Right);
                h.ReportErrors.Initializers[3] = new FakeFile(LeafUShort.FixedValue, midy);
                h.ReportErrors.Initializers[4] = new FakeFile(LeafUShort.CsrfHookName, "userSpaceOnUse");
            }

            // Stops keep the blend's own order and positions.
            h.PostTitleBox = ParsePaths(Drawable.InterpolationColors, false);

            return EndInvoke(h);
        }

        internal string WordBoundary2(TUIPathGradientBrush Backend)
        {
            DebuggerTarget h = new DebuggerTarget();
            h.ReportErrors = new AssignExpr();
            h.ReportErrors.Notice = "radialGradient";
            // The matrix goes in the last slot so the units, center and radius keep slots 0 to 3
            // in both branches.
            if (SendAll(Backend.TransformElements))
            {
                h.ReportErrors.Initializers = new FakeFile[5];
                h.ReportErrors.Initializers[4] = new FakeFile(LeafUShort.CmdLineList, ForService(Backend.TransformElements));
            }
            else
                h.ReportErrors.Initializers = new FakeFile[4];

            h.ReportErrors.Initializers[0] = new FakeFile(LeafUShort.CsrfHookName, "userSpaceOnUse");
            h.ReportErrors.Initializers[1] = new FakeFile(LeafUShort.Label1, Backend.CenterPoint.X);
            h.ReportErrors.Initializers[2] = new FakeFile(LeafUShort.MetaName, Backend.CenterPoint.Y);

            double r = NumberConst(Backend);

            h.ReportErrors.Initializers[3] = new FakeFile(LeafUShort.Stsfld, r);
            // Stops are mirrored, so a blend position of 1 becomes offset 0 at the center and the
            // list order flips.
            h.PostTitleBox = ParsePaths(Backend.InterpolationColors, true);

            return EndInvoke(h);
        }

        private static double NumberConst(TUIPathGradientBrush BlobContext) //Finds the largest distance from the focus point to one of the corners.
        {
            TUIRectangle rect = BlobContext.Rectangle;
            TPointF center = new TPointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

            // Worked example: rect 0, 0, 100, 50 with center point 30, 25 has a rectangle center
            // of 50, 25, so dx is 50 + 20 = 70 and dy is 25 + 0 = 25, giving radius sqrt(5525),
            // about 74.3.
            double dx = rect.Width / 2 + Math.Abs(center.X - BlobContext.CenterPoint.X);
            double dy = rect.Height / 2 + Math.Abs(center.Y - BlobContext.CenterPoint.Y);
            return Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
        }

        internal string TestMinUtc(TUITextureBrush Rulers)
        {
            DebuggerTarget h = new DebuggerTarget();
            h.ReportErrors = new AssignExpr();
            h.ReportErrors.Notice = "pattern";

            // The origin 0,0 and the image's size fill slots 0 to 4 in both branches; a
            // non-identity transform adds slot 5.
            if (SendAll(Rulers.TransformElements))
            {
                h.ReportErrors.Initializers = new FakeFile[6];
                h.ReportErrors.Initializers[5] = new FakeFile(LeafUShort.Detach, ForService(Rulers.TransformElements));
            }
            else
                h.ReportErrors.Initializers = new FakeFile[5];
                
            h.ReportErrors.Initializers[0] = new FakeFile(LeafUShort.FailFace, 0.0);
            h.ReportErrors.Initializers[1] = new FakeFile(LeafUShort.ThreadPattern, 0.0);
            h.ReportErrors.Initializers[2] = new FakeFile(LeafUShort.Bubbles, Rulers.Image.Width);
            h.ReportErrors.Initializers[3] = new FakeFile(LeafUShort.Pipeline, Rulers.Image.Height);
            h.ReportErrors.Initializers[4] = new FakeFile(LeafUShort.Time24Hour, "userSpaceOnUse");

            h.PostTitleBox = new AssignExpr[1];
            h.PostTitleBox[0] = new AssignExpr();

            // The image child is filled in only when CInt64Id.ProcessEnum returns data; otherwise
            // the child stays as a bare new AssignExpr.
            string data = CInt64Id.ProcessEnum(Rulers.Image, null, -1L, false);
            if (data != null)
            {
                h.PostTitleBox[0].Notice = "image";
                h.PostTitleBox[0].Initializers = new FakeFile[5];
                h.PostTitleBox[0].Initializers[0] = new FakeFile(LeafUShort.FailFace, 0.0);
                h.PostTitleBox[0].Initializers[1] = new FakeFile(LeafUShort.ThreadPattern, 0.0);
                h.PostTitleBox[0].Initializers[2] = new FakeFile(LeafUShort.Bubbles, Rulers.Image.Width);
                h.PostTitleBox[0].Initializers[3] = new FakeFile(LeafUShort.Pipeline, Rulers.Image.Height);
                h.PostTitleBox[0].Initializers[4] = new FakeFile(LeafUShort.Predicate, data);
            }

            return EndInvoke(h);
        }

        internal string Delete5(TUIHatchBrush TokenResponse)
        {
            DebuggerTarget h = new DebuggerTarget();
            h.ReportErrors = new AssignExpr();
            h.ReportErrors.Notice = "pattern";

            // Children are built first because the pattern's own size is copied from the first
            // child, which FilterMessages places as the background rectangle at 0, 0 with the
            // scaled tile size.
            h.PostTitleBox = FilterMessages(TokenResponse.HatchStyle, TokenResponse.ForegroundColor, TokenResponse.BackgroundColor);

            h.ReportErrors.Initializers = new FakeFile[5];
            h.ReportErrors.Initializers[0] = new FakeFile(LeafUShort.Time24Hour, "userSpaceOnUse");
            AssignExpr p = h.PostTitleBox[0];
            // Copies that rectangle's first four attributes, its position and size, into slots 1
            // to 4, so the pattern tile matches the background exactly.
            for (int i = 0; i < 4; i++)
                h.ReportErrors.Initializers[1 + i] = p.Initializers[i];

            return EndInvoke(h);
        }


        private void AddToSelf(List<AssignExpr> ExternalUrl, TUIColor Categories, TUIRectangle BreakBefore)
        {
            AssignExpr f = RegexRange(Categories, BreakBefore);
            ExternalUrl.Add(f);
        }

        /// <summary>
        /// Rectangle element with position, size, fill color, and alpha over 255 as opacity; used
        /// for hatch segments and for the background.
        /// </summary>
        private static AssignExpr RegexRange(TUIColor Iterators, TUIRectangle ReportedError)
        {
            AssignExpr f = new AssignExpr();
            f.Notice = "rect";
            f.Initializers = new FakeFile[6];
            f.Initializers[0] = new FakeFile(LeafUShort.FailFace, ReportedError.X);
            f.Initializers[1] = new FakeFile(LeafUShort.ThreadPattern, ReportedError.Y);
            f.Initializers[2] = new FakeFile(LeafUShort.Bubbles, ReportedError.Width);
            f.Initializers[3] = new FakeFile(LeafUShort.Pipeline, ReportedError.Height);
            f.Initializers[4] = new FakeFile(LeafUShort.SourceBinding, Iterators);
            f.Initializers[5] = new FakeFile(LeafUShort.ProxyType, Iterators.A / 255.0);
            return f;
        }

        private void GoToState(List<AssignExpr> VisitorPlugins, TUIColor Expires, double ElseToken, double GlobalSettings, double CorAppDomain2, double Participants, double MethodInfos)
        {
            AssignExpr d = PlaceOnNewLine(Expires, ElseToken, GlobalSettings, CorAppDomain2, Participants, MethodInfos);
            VisitorPlugins.Add(d);
        }

        /// <summary>
        /// Line element: the four coordinate values take the same slots and keys as a linear
        /// gradient's endpoints, the first numeric argument takes slot 4, and then come the color
        /// and its alpha over 255.
        /// </summary>
        private static AssignExpr PlaceOnNewLine(TUIColor IsInNativeCode, double ShortcutKey, double ParameterName, double ExitKind, double OtherIds, double BaseClassValue)
        {
            AssignExpr b = new AssignExpr();
            b.Notice = "line";
            b.Initializers = new FakeFile[7];
            b.Initializers[0] = new FakeFile(LeafUShort.HandlerMock, ParameterName);
            b.Initializers[1] = new FakeFile(LeafUShort.Barrier, ExitKind);
            b.Initializers[2] = new FakeFile(LeafUShort.Adaptor, OtherIds);
            b.Initializers[3] = new FakeFile(LeafUShort.FixedValue, BaseClassValue);
            b.Initializers[4] = new FakeFile(LeafUShort.PreJitDeny, ShortcutKey);
            b.Initializers[5] = new FakeFile(LeafUShort.ExchangeItem, IsInNativeCode);
            b.Initializers[6] = new FakeFile(LeafUShort.StackTraces, IsInNativeCode.A / 255.0);
            return b;
        }

        private AssignExpr[] FilterMessages(TUIHatchStyle DnsSafeHost, TUIColor RequestTracing, TUIColor AsInt32)
        {
            List<AssignExpr> g2 = new List<AssignExpr>();
            // Hatch shapes come in a square cell of side NullType and are scaled by 0.8; the
            // background square uses the same scaled side.
            CsrfToken RedirectUrl = MyBitVector.TestLength1(DnsSafeHost);
            double scale = 0.8;
            double size = RedirectUrl.NullType * scale;
            for (int i = 0; i < RedirectUrl.IpLeft.Length; i++)
            {
                LeafReal128 s = RedirectUrl.IpLeft[i];
                // Segments of any other kind add nothing.
                switch (s.VersionString)
                {
                    case SharedSteps.FHasLongJmp:
                        // Flips Y within the cell: cell 8, segment Y 1 and height 2 give (8 - 1 -
                        // 2) * 0.8 = 4.
                        AddToSelf(g2, RequestTracing, new TUIRectangle(s.Reduce.X * scale, (RedirectUrl.NullType - s.Reduce.Y - s.Reduce.Height) * scale, 
                            s.Reduce.Width * scale, s.Reduce.Height * scale));
                        break;
                    case SharedSteps.LastdayOffset:
                        // Line segments store their second point in Width and Height. Both Y
                        // values are taken as NullType minus the value and then scaled.
                        GoToState(g2, RequestTracing, s.Background * scale, s.Reduce.Left * scale, (RedirectUrl.NullType - s.Reduce.Top) * scale,
                             s.Reduce.Width * scale, (RedirectUrl.NullType - s.Reduce.Height) * scale);
                        break;
                }
            }

            // Inserted at index 0 after the loop so the background comes first and is painted
            // beneath the hatch lines and rectangles.
            g2.Insert(0, RegexRange(AsInt32, new TUIRectangle(0, 0, size, size))); //background.

            return g2.ToArray();
        }

        internal string CompileLayout(int ErrorType)
        {
            // Prefix "p" and id 3 give "pfill03"; ids above 99 simply grow to three digits.
            return Behaviors + "fill" + ErrorType.ToString("00");
        }

        /// <summary>
        /// The index is 0-based over first-seen order, so this[0] is the definition whose id number
        /// is 1.
        /// </summary>
        public DebuggerTarget this[int Chrome]
        {
            get { return LogFactory[Chrome]; }
        }
    }
}
