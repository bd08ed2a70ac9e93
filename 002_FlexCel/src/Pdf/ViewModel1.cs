/*
 * Describes one gradient fill and writes it to PDF as a shading pattern. The shading's ShadingType
 * is 2 when LocalEnvVar is XAXIS and 3 otherwise, and Nickname chooses gray or RGB color. The
 * constructor turns the color blend into a color function at once, sharing equal functions through
 * a sorted list that the caller supplies. BracesInQuotes returns content-stream text that selects
 * the pattern and fills the rectangle, with Test1x2x1 as a callback that names the pattern's
 * object. ParseTimeSpan writes the pattern object itself, and CompareTo orders gradients so that
 * equal ones can be found.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class ViewModel1 : LoadData, IComparable
    {
        /// <summary>
        /// The fields are set before FindIndex runs. The blend passed as HasShopVerb gets sorted by
        /// MakeSingular, and Referer may gain a new function.
        /// </summary>
        public ViewModel1(int BaseClassValue, FieldFinder Logger, bool HasBeenSeeked, 
            TUIColorBlend HasShopVerb, TUIRectangle TheTextBox, 
            TPointF SecretColumn, TUIRectangle IsReuseSlot, string BackContent, 
            List<Future> Referer, 
            MethodPattern PolicyUrl) : base(BaseClassValue, TPdfToken.GradientPrefix)
        {
            InkOutline = SecretColumn;
            ThisProxy = TheTextBox;
            Fragments = IsReuseSlot;
            Readers = BackContent;
            LocalEnvVar = Logger;
            Nickname = HasBeenSeeked;
            GenericInst = FindIndex(HasShopVerb, Referer, PolicyUrl, Nickname);
        }

        private readonly FieldFinder LocalEnvVar;
        private readonly bool Nickname;
        [Borrower]
        private readonly Future GenericInst;

        private readonly TUIRectangle ThisProxy;
        private readonly TUIRectangle Fragments;

        /// <summary>
        /// The center used for the radial case; CompareTo looks at it only when LocalEnvVar is
        /// FRAMEDATA.
        /// </summary>
        private readonly TPointF InkOutline;
        /// <summary>
        /// Written verbatim as the pattern's Matrix entry.
        /// </summary>
        private readonly string Readers;

        /// <summary>
        /// Finds the new function in QueueEndpoint with the default comparer, which goes through
        /// Future.CompareTo, so the list must already be sorted. On a miss the function is inserted
        /// at ~index, which keeps the order. On a hit the existing equal instance is returned, so
        /// equal gradients share one function object and one object number. SupportsMeta, when
        /// given, is told about whichever instance is kept.
        /// </summary>
        private Future FindIndex(TUIColorBlend TheBool2, List<Future> QueueEndpoint, MethodPattern SupportsMeta, bool ExitFlag)
        {
            Future function = MakeSingular(TheBool2, QueueEndpoint, ExitFlag);
            int index = QueueEndpoint.BinarySearch(0, QueueEndpoint.Count, function, null);
            if (index < 0)
            {
                QueueEndpoint.Insert(~index, function);
            }
            else
            {
                function = QueueEndpoint[index];
            }

            if (SupportsMeta != null)
                SupportsMeta.HandleEvent(function);

            return function;
        }

        /// <summary>
        /// Chooses the function shape by stop count after sorting the stops by position. One stop
        /// gives a constant function, with C0 and C1 both set to that color. Two stops give a
        /// single linear function. Three or more evenly spaced stops give a sampled byte table. Any
        /// other set gives a Driver built from per-segment functions, bounds and encode arrays.
        /// </summary>
        private Future MakeSingular(TUIColorBlend BaseCodec, List<Future> Beaker, bool PointerAddress)
        {
            BaseCodec.SortAscending();
            if (BaseCodec.Count == 1)
            {
                return new SigType(new double[] { 0, 1 }, null,
                    EditSeat(BaseCodec, 0, PointerAddress),
                    EditSeat(BaseCodec, 0, PointerAddress),
                    1);
            }
            else if (BaseCodec.Count == 2)
            {
                // C0 takes the color of stop 1 and C1 the color of stop 0, so at domain 0 the
                // function gives the last stop's color. The sampled and segmented forms below run
                // in the same reversed direction.
                return new SigType(new double[] { 0, 1 }, null,
                    EditSeat(BaseCodec, 1, PointerAddress),
                    EditSeat(BaseCodec, 0, PointerAddress),
                    1);
            }
            if (HashSmall(BaseCodec))
            {
                // Stops are evenly spaced, so one sample per stop is enough. The range has one
                // pair per color component and the sample size is 8 bits.
                return new ValidateResult(new double[] { 0, 1 }, PointerAddress ? new double[] { 0, 1 } : new double[] { 0, 1, 0, 1, 0, 1},
                    AddProfileArgs(BaseCodec, PointerAddress), 
                    8,  new int[] { BaseCodec.Count });
            }

            return new Driver(new double[] { 0, 1 }, null,
                ThisExplicit(BaseCodec, Beaker, PointerAddress),
                AlsoListenTo(BaseCodec),
                Shorthands(BaseCodec));
        }

        /// <summary>
        /// Builds one linear function for each gap between neighbouring stops, running from stop i
        /// to stop i-1, each deduplicated through TheGuid2 as in FindIndex. Results are stored back
        /// to front: with stops 0 to 3, slot 0 holds the 3-to-2 segment and slot 2 holds the 1-to-0
        /// segment. This matches the mirrored bounds from AlsoListenTo.
        /// </summary>
        private static Future[] ThisExplicit(TUIColorBlend Mobile, List<Future> TheGuid2, bool AssemblyNames)
        {
            int count = Mobile.Count - 1;
            Future[] functions = new Future[count];
            for (int i = 1; i <= count; i++)
            {
                Future function = new SigType(new double[] { 0, 1 }, null,
                    EditSeat(Mobile, i, AssemblyNames),
                    EditSeat(Mobile, i - 1, AssemblyNames),
                    1);
                int index = TheGuid2.BinarySearch(0, TheGuid2.Count, function, null);
                if (index < 0)
                {
                    TheGuid2.Insert(~index, function);
                }
                else
                {
                    function = TheGuid2[index];
                }

                functions[count - i] = function;
            }

            return functions;
        }

        /// <summary>
        /// Produces the Count-2 inner boundaries, mirrored as 1 - position, in increasing order.
        /// With positions 0, 0.2, 0.5 and 1, i=2 writes 0.5 to slot 0 and i=1 writes 0.8 to slot 1.
        /// </summary>
        private static double[] AlsoListenTo(TUIColorBlend ValueOne)
        {
            double[] Bounds = new double[ValueOne.Count - 2];
            for (int i = ValueOne.Count - 2; i > 0; i--)
                Bounds[Bounds.Length - i] = 1 - ValueOne[i].Position;

            return Bounds;
        }

        /// <summary>
        /// Makes one 0,1 encode pair per segment, so each segment function runs over its whole
        /// domain; three stops give [0, 1, 0, 1].
        /// </summary>
        private double[] Shorthands(TUIColorBlend ForceLogLevel)
        {
            int count = ForceLogLevel.Count - 1;
            double[] Bounds = new double[2 * count];

            for (int i = 1; i < Bounds.Length; i += 2)
                Bounds[i] = 1;

            return Bounds;
        }

        /// <summary>
        /// Every gap must match the first gap within 0.0005. Positions 0, 0.5 and 1 pass; positions
        /// 0, 0.3 and 1 fail.
        /// </summary>
        private static bool HashSmall(TUIColorBlend FontColor)
        {
            int Count = FontColor.Count;
            if (Count <= 2)
                return true;
            double p1 = FontColor[1].Position - FontColor[0].Position;

            for (int i = 2; i < Count; i++)
            {
                double d = FontColor[i].Position - FontColor[i - 1].Position;
                if (!EatWhitespace(p1, d))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Packs one byte per component per stop, last stop first, to match the reversed direction.
        /// Gray stores only R, so three stops give 3 bytes in gray and 9 in RGB.
        /// </summary>
        private static byte[] AddProfileArgs(TUIColorBlend Accessor, bool Upsert)
        {
            int Count = Accessor.Count;
            int componentCount = Upsert ? 1 : 3;

            byte[] Data = new byte[Count * componentCount];
            int n = 0;

            for (int i = 0; i < Count; i++)
            {
                TUIColor c = Accessor[Count - i - 1].Color;
                Data[n] = (byte)c.R;
                n++;
                if (!Upsert)
                {
                    Data[n] = (byte)c.G;
                    n++;
                    Data[n] = (byte)c.B;
                    n++;
                }
            }

            return Data;
        }

        /// <summary>
        /// Scales 0-255 components to 0..1, and gray uses only R, so R=51 becomes [0.2].
        /// </summary>
        private static double[] EditSeat(TUIColorBlend ParentControl, int SeatInfoId, bool TagName)
        {
            TUIColor col3 = ParentControl[SeatInfoId].Color;
            if (TagName)
                return new double[] { (double)col3.R / 255 };
            return new double[] { (double)col3.R / 255, col3.G / 255d, col3.B / 255d };
        }

        private static bool EatWhitespace(double AsDouble, double SpanColor)
        {
            return Math.Abs(AsDouble - SpanColor) < 0.0005;
        }

        /// <summary>
        /// Coords for the axial case: the Fragments rectangle as Left, Top, Right, Bottom inside
        /// array tokens.
        /// </summary>
        private string TestFinalize()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
            sb.Append(OperationType.FromNewFormat(Fragments.Left));
            sb.Append(" ");
            sb.Append(OperationType.FromNewFormat(Fragments.Top));
            sb.Append(" ");
            sb.Append(OperationType.FromNewFormat(Fragments.Right));
            sb.Append(" ");
            sb.Append(OperationType.FromNewFormat(Fragments.Bottom));
            sb.Append(ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
            return sb.ToString();
        }

        /// <summary>
        /// Coords for the radial case: two circles share the center InkOutline, the first with
        /// radius 0 and the second reaching the ThisProxy corner farthest from the center. On each
        /// axis the farther edge wins. For x 0..100, y 0..50 and center (20, 10), the corner is
        /// (100, 50) and r = sqrt(80^2 + 40^2), about 89.4.
        /// </summary>
        private string HasValidClaims()
        {
            StringBuilder sb = new StringBuilder();
            double Xo = InkOutline.X;
            double Yo = InkOutline.Y;
            TPointF endP = ThisProxy.Location;
            if (Math.Abs(InkOutline.X - ThisProxy.X) < Math.Abs(InkOutline.X - ThisProxy.Right))
                endP.X = ThisProxy.Right;
            if (Math.Abs(InkOutline.Y - ThisProxy.Y) < Math.Abs(InkOutline.Y - ThisProxy.Bottom))
                endP.Y = ThisProxy.Bottom;
            double r = Math.Sqrt(Math.Pow(endP.X - InkOutline.X, 2) + Math.Pow(endP.Y - InkOutline.Y, 2));

            sb.Append(ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
            sb.Append(OperationType.FromNewFormat(Xo));
            sb.Append(" ");
            sb.Append(OperationType.FromNewFormat(Yo));
            sb.Append(" ");
            sb.Append(OperationType.FromNewFormat(0d));
            sb.Append(" ");
            sb.Append(OperationType.FromNewFormat(Xo));
            sb.Append(" ");
            sb.Append(OperationType.FromNewFormat(Yo));
            sb.Append(" ");
            sb.Append(OperationType.FromNewFormat(r));
            sb.Append(" ");
            sb.Append(ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
            return sb.ToString();
        }

        /// <summary>
        /// Writes the shading entries: type, color space, Extend true true, Coords for the chosen
        /// shape, and Function as a reference to the shared function's object number.
        /// </summary>
        private void PullAllWrapped(ResolveFlags CatchClauses, SetChannel HttpNotFound)
        {
            LocationRegion.PushBack(CatchClauses, ObjectPool.TryRemoveRule(TPdfToken.ShadingName));
            BadJob2.IsNextToMargin(CatchClauses);
            if (LocalEnvVar == FieldFinder.XAXIS)
                BadJob2.GetReadLock(CatchClauses, TPdfToken.ShadingTypeName, "2");
            else
                BadJob2.GetReadLock(CatchClauses, TPdfToken.ShadingTypeName, "3");

            if (Nickname)
                BadJob2.MatchArguments(CatchClauses, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
            else
                BadJob2.MatchArguments(CatchClauses, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);

            BadJob2.GetReadLock(CatchClauses, TPdfToken.ExtendName, ObjectPool.TryRemoveRule(TPdfToken.OpenArray) + "true true" + ObjectPool.TryRemoveRule(TPdfToken.CloseArray));

            if (LocalEnvVar == FieldFinder.XAXIS)
                BadJob2.GetReadLock(CatchClauses, TPdfToken.CoordsName, TestFinalize());
            else
                BadJob2.GetReadLock(CatchClauses, TPdfToken.CoordsName, HasValidClaims());
            

            // Gives the function an object number if it has none yet, so LastWord is non-zero
            // before it is written as a reference.
            GenericInst.UpdateSeat(HttpNotFound);
            BadJob2.GetReadLock(CatchClauses, TPdfToken.FunctionName, BytesFormatter.CreateHasher(GenericInst.LastWord));

            BadJob2.OnReconnecting(CatchClauses);
        }

        /// <summary>
        /// Writes the pattern object under number LiteralDouble: Type Pattern, PatternType 2, the
        /// Readers matrix, then the shading. It passes LiteralDouble as it stands; Test1x2x1 is the
        /// method that replaces a value of zero or less.
        /// </summary>
        public void ParseTimeSpan(ResolveFlags Mscorlib, SetChannel CurrentPage)
        {
            BytesFormatter.AddNullType(CurrentPage, Mscorlib, LiteralDouble);
            BadJob2.IsNextToMargin(Mscorlib);
            BadJob2.MatchArguments(Mscorlib, TPdfToken.TypeName, TPdfToken.PatternName);
            BadJob2.GetReadLock(Mscorlib, TPdfToken.PatternTypeName, "2");
            BadJob2.GetReadLock(Mscorlib, TPdfToken.MatrixName, Readers);
            PullAllWrapped(Mscorlib, CurrentPage);

            BadJob2.OnReconnecting(Mscorlib);

            BytesFormatter.MatchString(Mscorlib);
        }

        /// <summary>
        /// Emits only the operators that set this pattern as the fill color, Pattern with cs and
        /// then the pattern's name with scn, and draws nothing.
        /// </summary>
        public void WaitForResult(ResolveFlags IsMetaData)
        {
            LocationRegion.PushBack(
                IsMetaData,
                ObjectPool.TryRemoveRule(TPdfToken.PatternName) + " " + 
                ObjectPool.TryRemoveRule(TPdfToken.Commandcs) + " " + 
                ObjectPool.TryRemoveRule(TPdfToken.GradientPrefix) +
                Increment.ToString(CultureInfo.InvariantCulture) + " " +
                ObjectPool.TryRemoveRule(TPdfToken.Commandscn));
        }

        /// <summary>
        /// Uses the same color selection as WaitForResult, then adds the ThisProxy rectangle and
        /// the rectangle and fill operators. The VenuesResponse pairs this text with Test1x2x1.
        /// </summary>
        internal VenuesResponse BracesInQuotes()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ObjectPool.TryRemoveRule(TPdfToken.PatternName));
            sb.Append(" ");
            sb.Append(ObjectPool.TryRemoveRule(TPdfToken.Commandcs));
            sb.Append(" ");
            sb.Append(ObjectPool.TryRemoveRule(TPdfToken.GradientPrefix));
            sb.Append(Convert.ToString(Increment, CultureInfo.InvariantCulture));
            sb.Append(" ");
            sb.Append(ObjectPool.TryRemoveRule(TPdfToken.Commandscn));
            sb.Append(" ");
            sb.Append(OperationType.ExtractIconEx(ThisProxy, false));
            sb.Append(" ");
            sb.Append(ObjectPool.TryRemoveRule(TPdfToken.CommandRectangle));
            sb.Append(" ");
            sb.Append(ObjectPool.TryRemoveRule(TPdfToken.CommandFillPath));

            return new VenuesResponse(sb.ToString(), Test1x2x1);
        }

        /// <summary>
        /// Returns an entry that maps the pattern's name (GradientPrefix plus Increment) to its
        /// object number, inside Pattern and dictionary tokens. The number is taken from
        /// CurrentDomain on first use.
        /// </summary>
        private string Test1x2x1(ResolveFlags MaxLines, SetChannel CurrentDomain)
        {
            if (LiteralDouble <= 0)
            {
                LiteralDouble = CurrentDomain.ToGdkPoint();
            }
            return ObjectPool.TryRemoveRule(TPdfToken.PatternName) + ObjectPool.TryRemoveRule(TPdfToken.StartDictionary) + ObjectPool.TryRemoveRule(TPdfToken.GradientPrefix) +
                Convert.ToString(Increment, CultureInfo.InvariantCulture) +
                " " +
                BytesFormatter.CreateHasher(LiteralDouble) +
                ObjectPool.TryRemoveRule(TPdfToken.EndDictionary);
        }

        /// <summary>
        /// Orders by LocalEnvVar, then gray or RGB, then both rectangles, then the center (only for
        /// FRAMEDATA), then the function, then the matrix text compared ordinally. Since a
        /// non-ViewModel1 argument gets -1, such objects sort after this one.
        /// </summary>
        public int CompareTo(object Member1)
        {
            ViewModel1 p = Member1 as ViewModel1;
            if (p == null)
                return -1;

            int c = LocalEnvVar.CompareTo(p.LocalEnvVar);
            if (c != 0) return c;
            c = Nickname.CompareTo(p.Nickname);
            if (c != 0) return c;

            c = HasAssembly(ThisProxy, p.ThisProxy);
            if (c != 0) return c;

            c = HasAssembly(Fragments, p.Fragments);
            if (c != 0) return c;

            if (LocalEnvVar == FieldFinder.FRAMEDATA)
            {
                c = InkOutline.X.CompareTo(p.InkOutline.X);
                if (c != 0) return c;
                c = InkOutline.Y.CompareTo(p.InkOutline.Y);
                if (c != 0) return c;
            }

            // Future.CompareTo is used here, so separate but equal function objects still compare
            // equal.
            c = GenericInst.CompareTo(p.GenericInst);
            if (c != 0) return c;

            c = string.Compare(Readers, p.Readers, StringComparison.Ordinal);
            if (c != 0) return c;

            return 0;
        }

        /// <summary>
        /// Compares Left, Top, Right and Bottom in that order; the first edge that differs decides.
        /// </summary>
        private static int HasAssembly(TUIRectangle UpdateMD5, TUIRectangle Localities)
        {
            int c = UpdateMD5.Left.CompareTo(Localities.Left);
            if (c != 0) return c;
            c = UpdateMD5.Top.CompareTo(Localities.Top);
            if (c != 0) return c;
            c = UpdateMD5.Right.CompareTo(Localities.Right);
            if (c != 0) return c;
            c = UpdateMD5.Bottom.CompareTo(Localities.Bottom);
            if (c != 0) return c;

            return 0;
        }
    }
}
